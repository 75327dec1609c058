/*
 * Tests Google Play sign-in and saved games through PlayGamesManager, and the keys of
 * Localization.Translate. The Cloud class is an in-memory saved-game client and local user. One
 * test swaps it into Social.localUser and PlayGamesPlatform.Instance.SavedGame and restores both
 * in a finally block. PutOld writes BinaryFormatter bytes in the old save format, and Json reads
 * back what the game committed. The localization tests scan every source file under src for keys
 * passed to Translate and check each against the language file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

#pragma warning disable SYSLIB0011

/// <summary>
/// Google Play sign-in and cloud saves (PlayGamesManager) and Localization.Translate.
/// </summary>
public class ServicesTests
{
    // ---------------- Google Play ----------------

    [Fact]
    public void NobodySignsInAndTheLocalFilesAreKept()
    {
        // Play.Begin returns the folder the local save files go to.
        string folder = Play.Begin();
        // A local character is saved first, so the test can check that the local file survives.
        FileIO.SaveArcadeGame(StartMenuTests.Character("Keeper"));
        Play.Frames(2);

        // the GPG object's sign-in (nothing in the game calls Initialize: its entry point)
        startManager start = Play.Find<startManager>();
        // autoSignIn makes Initialize attempt a sign-in.
        start.gameSettings.autoSignIn = true;
        Assert.NotNull(PlayGamesManager.Instance);
        PlayGamesManager.Instance.Initialize();
        // No user signs in, so no cloud player data is counted.
        Assert.False(start.gpgSignedIn);
        Assert.Equal(0, start.cloudPlayerDataCount);
        // Both loads report completed, so the start menu does not wait on the cloud.
        Assert.True(start.loadDataSettingsCompleted && start.loadDataStashCompleted);

        // the data comes from the local files, which stay
        StartMenuTests.AgreeAndLoad();
        Assert.True(StartMenuTests.Shows("Keeper"), StandIn.ScreenText());
        Assert.True(File.Exists(Path.Combine(folder, "Keeper.hgp")));
        Assert.True(File.Exists(Path.Combine(folder, "settingsData.hgd")));
        Assert.Empty(StandIn.errors);
    }

    /// <summary>A signed-in player's cloud: files by name. Opening a file that isn't there
    /// creates it empty and reports failure (nothing to read); the next open succeeds.</summary>
    class Cloud : ISavedGameClient, ILocalUser
    {
        /// <summary>
        /// Saved files are keyed by filename. Open, Read, Commit and Delete all act on this one
        /// dictionary.
        /// </summary>
        public Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        class Meta : ISavedGameMetadata
        {
            public string Filename { get; set; }
        }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            bool there = files.ContainsKey(filename);
            if (!there) files[filename] = new byte[0];
            // The callback runs inline, so every PlayGamesManager call on this client finishes
            // before it returns.
            callback(there ? SavedGameRequestStatus.Success : SavedGameRequestStatus.AuthenticationError, new Meta { Filename = filename });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            // Reading a name that is not in the dictionary throws, as Dictionary's indexer does.
            completedCallback(SavedGameRequestStatus.Success, files[metadata.Filename]);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            // A commit replaces the file's bytes outright.
            files[metadata.Filename] = updatedBinaryData;
            callback(SavedGameRequestStatus.Success, metadata);
        }

        public void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback)
        {
            throw new NotImplementedException();
        }

        public void Delete(ISavedGameMetadata metadata)
        {
            files.Remove(metadata.Filename);
        }

        public void Authenticate(Action<bool> callback)
        {
            // Authentication always succeeds at once.
            callback(true);
        }

        public bool authenticated { get { return true; } }
        public string userName { get { return "Tester"; } }

        public void PutOld(string name, object data)
        {
            MemoryStream ms = new MemoryStream();
            // Old saves were BinaryFormatter streams of the save object.
            new BinaryFormatter().Serialize(ms, data);
            files[name] = ms.ToArray();
        }

        public T Json<T>(string name)
        {
            // New saves are JSON text in UTF-8.
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(files[name]));
        }
    }

    [Fact]
    public void OldBinaryCloudSavesAreMigratedToJsonWhenRead()
    {
        Play.Begin();
        Play.Frames(2);
        startManager start = Play.Find<startManager>();

        Cloud cloud = new Cloud();
        GameSettings oldSettings = new GameSettings();
        oldSettings.alreadyPlayed = true;
        oldSettings.spEarned.vid1 = new List<int> { 30 };
        cloud.PutOld("settings.igd", oldSettings);
        StoryData oldStash = new StoryData { inventoryItem = new List<List<StoryData.ItemSave>>() };
        oldStash.inventoryItem.Add(new List<StoryData.ItemSave> { new StoryData.ItemSave { itemIndex = 4, serial = "S1" } });
        cloud.PutOld("Stash.igd", oldStash);
        ArcadeData oldPlayer = StartMenuTests.Character("Keeper");
        oldPlayer.player_lvl = 6;
        cloud.PutOld("Keeper.agd", oldPlayer);
        // Three bytes that are no BinaryFormatter stream, standing for an unreadable old save.
        cloud.files["Broken.agd"] = new byte[] { 1, 2, 3 };

        ILocalUser user = Social.localUser;
        // The real user and client are kept, so the finally block can put them back even if an
        // open throws.
        ISavedGameClient client = PlayGamesPlatform.Instance.SavedGame;
        try
        {
            Social.localUser = cloud;
            PlayGamesPlatform.Instance.SavedGame = cloud;
            PlayGamesPlatform.Activate();
            // Two player files are expected. Each processed file, readable or not, brings the
            // count down, which the test expects to reach zero.
            start.cloudPlayerDataCount = 2;

            PlayGamesManager.OpenSettings();
            PlayGamesManager.OpenStash();
            PlayGamesManager.OpenPlayerData("Keeper");
            PlayGamesManager.OpenPlayerData("Broken");
        }
        finally
        {
            Social.localUser = user;
            PlayGamesPlatform.Instance.SavedGame = client;
        }

        // read for the start menu, written back as JSON under the new names, the old files deleted
        Assert.Equal(new List<int> { 30 }, start.cloudSettings.spEarned.vid1);
        // The migrated settings are written back under the new name.
        Assert.Equal(new List<int> { 30 }, cloud.Json<GameSettings>("settingsData.hgd").spEarned.vid1);
        Assert.Equal("S1", start.cloudStashData.inventoryItem[0][0].serial);
        Assert.Equal(4, cloud.Json<StoryData>("StashData.hgd").inventoryItem[0][0].itemIndex);
        Assert.Equal(6, start.cloudPlayerData.Find(p => p.player_name == "Keeper").player_lvl);
        ArcadeData migrated = cloud.Json<ArcadeData>("Keeper.hgp");
        Assert.Equal(6, migrated.player_lvl);
        // A migrated player gets a five-element skillsEquipX of zeros.
        Assert.Equal(new int[5], migrated.skillsEquipX);
        Assert.False(cloud.files.ContainsKey("settings.igd") || cloud.files.ContainsKey("Stash.igd") || cloud.files.ContainsKey("Keeper.agd"));

        // an unreadable old save is counted as done and left alone
        Assert.Equal(0, start.cloudPlayerDataCount);
        // The new name exists but is empty: only the Cloud's first open created it, and nothing
        // was committed.
        Assert.Empty(cloud.files["Broken.hgp"]);
        // The broken old file is not deleted.
        Assert.True(cloud.files.ContainsKey("Broken.agd"));
    }

    // ---------------- Localization ----------------

    [Fact]
    public void TranslateFallsBackToTheLastPartOfAnUnknownKey()
    {
        Play.Begin();
        Play.Frames(2);

        // Known keys return the translation, with the value filled in.
        Assert.Equal("+7 力量", Localization.Translate("prop.Strength", 7));
        Assert.Equal("击退 {0}", Localization.Translate("prop.KnockBackOnStrike"));
        // An unknown key falls back to its last dotted part, whether or not values are passed.
        Assert.Equal("Hard", Localization.Translate("enum.difficulty.Hard"));
        Assert.Equal("Hard", Localization.Translate("enum.difficulty.Hard", 3));
        Assert.Equal("plain", Localization.Translate("plain"));
        // An empty key gets its own message instead of the fallback.
        Assert.Equal("Invalid Key!", Localization.Translate(""));
    }

    /// <summary>Each key written in the code (Translate("...")) is in the language file, so no screen
    /// shows the fallback (the key's last part), and each key that the code fills with values
    /// (string.Format on its translation) has its placeholder: the fallback drops the value.</summary>
    [Fact]
    public void EveryKeyWrittenInTheCodeIsInTheLanguageFile()
    {
        Play.Begin();
        Play.Frames(2);
        string[] files = Directory.GetFiles(Path.Combine(StandIn.root, "src"), "*.cs");
        // All sources are joined into one text, so a keyword field can be found in another file of
        // the same class.
        string all = string.Join("\n", Array.ConvertAll(files, File.ReadAllText));
        int formats = 0, literals = 0;
        foreach (string file in files)
        {
            string code = File.ReadAllText(file);
            // Matches Translate calls whose only argument is a string literal.
            foreach (Match m in Regex.Matches(code, @"Translate\s*\(\s*""([^""]+)""\s*\)"))
            {
                string key = m.Groups[1].Value;
                // The fallback is the part after the last dot, or the whole key when it has no
                // dot, because LastIndexOf gives -1 and +1 makes 0. A result equal to that
                // fallback means the key is missing.
                Assert.True(Localization.Translate(key) != key.Substring(key.LastIndexOf('.') + 1), key + " in " + Path.GetFileName(file));
                literals++;
            }
            // Matches string.Format or String.Format, optionally wrapped in AddStringColor, whose
            // format is either a keyword field (group 1) or a Translate literal (group 2).
            foreach (Match m in Regex.Matches(code, @"[Ss]tring\.Format\s*\(\s*(?:AddStringColor\s*\(\s*)?(?:keyword\.(\w+)|Localization\.Translate\s*\(\s*""([^""]+)""\s*\))"))
            {
                string key = m.Groups[2].Value;
                // An empty group 2 means the format came from a keyword field.
                if (key.Length == 0)
                {
                    // the keyword field's key, in the same file or in another part of the class
                    string field = @"\b" + m.Groups[1].Value + @"\s*=\s*Localization\.Translate\s*\(\s*""([^""]+)""";
                    Match def = Regex.Match(code, field);
                    // The field's assignment is looked for in the same file first, then in all
                    // sources joined.
                    key = (def.Success ? def : Regex.Match(all, field)).Groups[1].Value;
                }
                // With 7 passed for both placeholders, a "7" appears only if the translation keeps
                // a placeholder. The fallback text has none.
                Assert.True(Localization.Translate(key, 7, 7).Contains("7"), key + " in " + Path.GetFileName(file));
                formats++;
            }
        }
        // Minimum counts make sure the regexes still find calls at all, so the test cannot pass on
        // zero matches.
        Assert.True(formats > 40);
        Assert.True(literals > 200);
    }
}
