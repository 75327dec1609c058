using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The local save files in Application.persistentDataPath: settingsData.hgd, StashData.hgd,
/// one &lt;player name&gt;.hgp per character, &lt;player name&gt;_pinup.png and debugLog.txt. The data
/// files hold the same JSON that PlayGamesManager writes to the cloud, and every save is also
/// handed to PlayGamesManager, which writes it to the cloud only while signed in.
/// </summary>
public static class FileIO
{
    private const string settingsFile = "settingsData.hgd";
    private const string stashFile = "StashData.hgd";
    private const string playerExtension = ".hgp";
    private const string debugLogFile = "debugLog.txt";

    private static StreamWriter debugLogWriter;

    private static string GetPath(string fileName)
    {
        return Path.Combine(Application.persistentDataPath, fileName);
    }

    private static void WriteData(string fileName, object data)
    {
        File.WriteAllBytes(GetPath(fileName), Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data)));
    }

    /// <summary>
    /// A missing file, or one that does not parse, gives null.
    /// </summary>
    private static T ReadData<T>(string fileName) where T : class
    {
        string path = GetPath(fileName);
        if (!File.Exists(path)) { return null; }
        try
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(File.ReadAllBytes(path)));
        }
        catch (Exception e)
        {
            Debug.Log("FileIO: reading " + fileName + " failed: " + e.Message);
            return null;
        }
    }

    //----- settings -----------------------------------------------------

    public static GameSettings LoadGameSettings()
    {
        return ReadData<GameSettings>(settingsFile);
    }

    /// <summary>
    /// toCloud false keeps the save local (startManager.Start saves its corrections this way,
    /// before the cloud copy has been compared).
    /// </summary>
    public static void SaveGameSettings(GameSettings settings, bool toCloud = true)
    {
        WriteData(settingsFile, settings);
        if (toCloud) { PlayGamesManager.WriteCloudData(settingsFile, settings); }
    }

    //----- stash -----------------------------------------------------

    public static StoryData LoadStash()
    {
        return ReadData<StoryData>(stashFile);
    }

    public static void SaveStash(StoryData stash)
    {
        WriteData(stashFile, stash);
        PlayGamesManager.WriteCloudData(stashFile, stash);
    }

    //----- characters -----------------------------------------------------

    public static ArcadeData LoadArcadeGame(string playerName)
    {
        return ReadData<ArcadeData>(playerName + playerExtension);
    }

    public static void SaveArcadeGame(ArcadeData data)
    {
        WriteData(data.player_name + playerExtension, data);
        PlayGamesManager.WriteCloudData(data.player_name + playerExtension, data);
    }

    /// <summary>
    /// Every readable .hgp file in name order; unreadable ones are left out.
    /// </summary>
    public static List<ArcadeData> LoadAllArcadeGames()
    {
        List<ArcadeData> games = new List<ArcadeData>();
        string[] files = Directory.GetFiles(Application.persistentDataPath, "*" + playerExtension);
        Array.Sort(files, StringComparer.Ordinal);
        foreach (string file in files)
        {
            ArcadeData game = ReadData<ArcadeData>(Path.GetFileName(file));
            if (game != null) { games.Add(game); }
        }
        return games;
    }

    /// <summary>
    /// fileName includes its extension, e.g. "Name.hgp".
    /// </summary>
    public static void DeleteFileData(string fileName)
    {
        File.Delete(GetPath(fileName));
        PlayGamesManager.DeleteCloudData(fileName);
    }

    //----- pin-up pictures -----------------------------------------------------

    public static void DeletePinUp(string playerName)
    {
        File.Delete(GetPath(playerName + "_pinup.png"));
    }

    /// <summary>
    /// Copies the render texture into a texture of its size and writes it as &lt;fileName&gt;.png.
    /// </summary>
    public static void SaveTextureToPNG(RenderTexture renderTexture, string fileName)
    {
        RenderTexture oldActive = RenderTexture.active;
        RenderTexture.active = renderTexture;
        Texture2D texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
        texture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        texture.Apply();
        RenderTexture.active = oldActive;
        File.WriteAllBytes(GetPath(fileName + ".png"), texture.EncodeToPNG());
    }

    /// <summary>
    /// path is the full file path. A missing or unreadable picture gives null.
    /// </summary>
    public static Texture2D LoadTextureFromPNG(string path)
    {
        if (!File.Exists(path)) { return null; }
        Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
        if (!texture.LoadImage(File.ReadAllBytes(path))) { return null; }
        return texture;
    }

    //----- languages -----------------------------------------------------

    /// <summary>
    /// The languages that have a file &lt;Language&gt;.csv under StreamingAssets/Localizations, in
    /// SystemLanguage order.
    /// </summary>
    public static List<SystemLanguage> GetAvailableLanguages()
    {
        List<SystemLanguage> languages = new List<SystemLanguage>();
        foreach (SystemLanguage language in Enum.GetValues(typeof(SystemLanguage)))
        {
            if (File.Exists(Localization.GetLanguagePath(language))) { languages.Add(language); }
        }
        return languages;
    }

    //----- debug log -----------------------------------------------------

    /// <summary>
    /// Opens debugLog.txt for appending, so the sessions follow one another.
    /// </summary>
    public static void OpenDebugLogForWrite()
    {
        CloseDebugLog();
        try
        {
            debugLogWriter = new StreamWriter(GetPath(debugLogFile), true);
        }
        catch (Exception)
        {
            debugLogWriter = null;
        }
    }

    /// <summary>
    /// Returns "" when every line was written, otherwise the error text (nothing is logged here,
    /// because the caller runs inside the log callback).
    /// </summary>
    public static string WriteDebugLog(List<string> lines)
    {
        if (debugLogWriter == null) { return "debugLog.txt is not open"; }
        try
        {
            foreach (string line in lines) { debugLogWriter.WriteLine(line); }
            debugLogWriter.Flush();
            return "";
        }
        catch (Exception e)
        {
            return e.Message;
        }
    }

    public static void CloseDebugLog()
    {
        if (debugLogWriter != null)
        {
            debugLogWriter.Dispose();
            debugLogWriter = null;
        }
    }
}
