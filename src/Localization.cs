/*
 * Loads one language file from streaming assets into a static key-to-text table and answers
 * lookups from it. Load empties the table, falls back to the Chinese file when the requested file
 * does not exist, and hands each line to ParseLocalization. Translate then returns the stored
 * text, and on a missing key logs it and returns a readable fallback. Lookups made before Load, or
 * after a failed load, find nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Localization
{
    //localized language strings
    private static readonly Dictionary<string, string> sTranslations = new Dictionary<string, string>();

    //sanitizing starting point
    public const string enumItemType = "enum.itemType.";
    public const string enumWeaponType = "enum.weaponType.";
    public const string enumOptionsMenu = "enum.optionsMenuNames.";
    public const string enumAudioMixerType = "enum.audioMixerType.";
    public const string enumSocketType = "enum.socket.type.";
    public const string enumSocketGemType = "enum.socket.gemType.";
    public const string enumSocketRuneType = "enum.socket.runeType.";
    public const string enumSocketQuality = "enum.socket.quality.";
    public const string enumSocketItemType = "enum.socket.itemType.";
    public const string enumDifficulty = "enum.difficulty.";
    
    public static string Translate(string key, params object[] parameters)
    {
        if (string.IsNullOrEmpty(key)) return "Invalid Key!";
        string outValue;
        if (sTranslations.TryGetValue(key, out outValue))
        {
            // Unlike the one-argument overload, literal \n sequences are not turned into line
            // breaks here.
            return string.Format(outValue, parameters);
        }
        Debug.Log("Translation Error! " + key);
        // A missing key yields the text after its last dot, so "enum.difficulty.hard" returns
        // "hard".
        return key.Substring(key.LastIndexOf('.') + 1);
    }

    public static string Translate(string key)
    {
        if (string.IsNullOrEmpty(key)) return "Invalid Key!";
        string outValue;
        if (sTranslations.TryGetValue(key, out outValue))
        {
            return outValue.Replace(@"\n", "\n");
        }
        Debug.Log("Translation Error! " + key);
        return key.Substring(key.LastIndexOf('.') + 1);
    }

    public static void Load(SystemLanguage language)
    {
        sTranslations.Clear();
        string languagePath = GetLanguagePath(language);
        if (!File.Exists(languagePath))
        {
            languagePath = GetLanguagePath(SystemLanguage.Chinese);
        }

        try
        {
            string[] localization = File.ReadAllLines(languagePath);
            ParseLocalization(localization);
        }
        catch (Exception)
        {

        }
    }

    public static void ParseLocalization(string[] localizationList)
    {
        for (int i = 0; i < localizationList.Length; i++)
        {
            string loc = localizationList[i];
            // The key ends at the first semicolon and the value keeps the rest, so "a;b;c" stores
            // "b;c" under "a". A line without a semicolon or a repeated key throws and stops
            // parsing there.
            string key = loc.Substring(0, loc.IndexOf(";"));
            string val = loc.Substring(key.Length + 1);    
            sTranslations.Add(key, val);
        }
    }

    public static string GetLanguagePath(SystemLanguage language)
    {
        // The enum name forms the file name, so SystemLanguage.English gives
        // ".../Localizations/English.csv".
        return BasePath + language + ".csv";
    }

    public static string BasePath
    {
        get
        {
            return Application.streamingAssetsPath + "/Localizations/";
        }
    }
}
