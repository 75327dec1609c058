/*
 * Runs FileIO's save and load calls against a temporary folder set as the data path, in the order
 * startManager and Game_Control use them. xUnit builds a new instance for each test, so each test
 * starts with an empty folder of its own, which Dispose deletes afterwards. The data path is
 * shared static state, and xUnit runs test classes in the same "persistentDataPath" collection one
 * at a time rather than in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The local saves through FileIO, called as startManager and Game_Control call it, in a temp
/// folder set as Application.persistentDataPath.
/// </summary>
[Collection("persistentDataPath")]
public class FileIOTests : IDisposable
{
    readonly string folder;

    public FileIOTests()
    {
        // A fresh GUID per instance keeps one test's files from being seen by another.
        folder = Path.Combine(Path.GetTempPath(), "fileio-test-" + Guid.NewGuid().ToString("N"));
        StandIn.SetDataPath(folder);
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    [Fact]
    public void CharacterIsSavedLoadedAndDeleted()
    {
        // startManager: a new character
        ArcadeData newCharacter = new ArcadeData();
        newCharacter.player_name = "Hero";
        newCharacter.player_lvl = 1;
        // 696 in hexadecimal is 2*256 + 11*16 + 8, so the string stored is "2B8", which the load
        // check expects.
        newCharacter.setresHex = (696).ToString("X");
        newCharacter.difficulty = eGameDifficulty.Atrium;
        newCharacter.gold = 250;
        FileIO.SaveArcadeGame(newCharacter);

        Assert.True(File.Exists(Path.Combine(folder, "Hero.hgp")));
        List<ArcadeData> localPlayerData = new List<ArcadeData>();
        localPlayerData.AddRange(FileIO.LoadAllArcadeGames());
        Assert.Single(localPlayerData);
        Assert.Equal("Hero", localPlayerData[0].player_name);

        // Game_Control: continue the character named in the settings
        ArcadeData ad = FileIO.LoadArcadeGame("Hero");
        Assert.Equal(1, ad.player_lvl);
        Assert.Equal("2B8", ad.setresHex);
        Assert.Equal(250, ad.gold);
        // A name with no matching .hgp file loads as null rather than throwing.
        Assert.Null(FileIO.LoadArcadeGame("Nobody"));

        FileIO.DeleteFileData("Hero.hgp");
        FileIO.DeletePinUp("Hero");
        // After the delete calls, the folder holds no character file.
        Assert.Empty(FileIO.LoadAllArcadeGames());
    }

    [Fact]
    public void SettingsAreSavedAsTheCloudJsonAndLoaded()
    {
        // With the folder still empty, loading settings gives null.
        Assert.Null(FileIO.LoadGameSettings());

        GameSettings gameSettings = new GameSettings();
        gameSettings.gameToPlay = "Hero";
        gameSettings.graphicsQuality = 2;
        gameSettings.audioMute = new bool[] { false, true };
        FileIO.SaveGameSettings(gameSettings, false);
        gameSettings.continueArcadeSession = true;
        // The file must match the settings as they stand after this second save, including
        // continueArcadeSession set after the first.
        FileIO.SaveGameSettings(gameSettings);

        string json = File.ReadAllText(Path.Combine(folder, "settingsData.hgd"));
        Assert.Equal(JsonConvert.SerializeObject(gameSettings), json);
        GameSettings loaded = FileIO.LoadGameSettings();
        Assert.Equal("Hero", loaded.gameToPlay);
        Assert.Equal(2, loaded.graphicsQuality);
        Assert.True(loaded.continueArcadeSession);
        Assert.Equal(new bool[] { false, true }, loaded.audioMute);
    }

    [Fact]
    public void StashIsSavedAndLoaded()
    {
        Assert.Null(FileIO.LoadStash());

        StoryData stashData = new StoryData { inventoryItem = new List<List<StoryData.ItemSave>>() };
        // Only the middle list gets an item, so the load must keep both the empty inner lists and
        // the count of three.
        for (int i = 0; i < 3; i++) { stashData.inventoryItem.Add(new List<StoryData.ItemSave>()); }
        stashData.inventoryItem[1].Add(new StoryData.ItemSave { itemIndex = 7, serial = "A1" });
        FileIO.SaveStash(stashData);

        StoryData loaded = FileIO.LoadStash();
        Assert.Equal(3, loaded.inventoryItem.Count);
        Assert.Equal(7, loaded.inventoryItem[1][0].itemIndex);
        Assert.Equal("A1", loaded.inventoryItem[1][0].serial);
    }

    [Fact]
    public void UnreadableFilesGiveNull()
    {
        File.WriteAllText(Path.Combine(folder, "settingsData.hgd"), "{ not json");
        File.WriteAllText(Path.Combine(folder, "Broken.hgp"), "<<<");
        // Malformed text in either file must load as null, or as an empty list, rather than
        // throwing.
        Assert.Null(FileIO.LoadGameSettings());
        Assert.Null(FileIO.LoadArcadeGame("Broken"));
        Assert.Empty(FileIO.LoadAllArcadeGames());
    }
}
