/*
 * Loads and saves the game's cloud data through Google Play Games saved games, and reports
 * progress to a startManager that it looks up at each call. Sign-in, either automatic from
 * Initialize or on request, starts three independent asynchronous reads: settings, stash and every
 * per-player file. Each read tries the JSON file first. When that file cannot be opened, it falls
 * back to an older BinaryFormatter file, which on success is rewritten as JSON under the new name;
 * the old file is deleted once that write succeeds. Waiting code learns progress from startManager
 * fields: loadDataSettingsCompleted and loadDataStashCompleted end up true, and
 * cloudPlayerDataCount is set to the number of player files and decremented as each player read
 * ends.
 */
using UnityEngine;

using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.BasicApi;
using System;
using System.Text;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using Newtonsoft.Json;

using UnityEngine.Analytics;

public class PlayGamesManager : MonoBehaviour
{
    /// <summary>
    /// Assigned only in Start, so it stays null until this component's Start has run; if there are
    /// several instances, the last one to start replaces the others.
    /// </summary>
    public static PlayGamesManager Instance { get; private set; }

    private void Start()
    {
        Instance = this;
    }

    /// <summary>
    /// Must run before the other methods, because they cast Social.Active to PlayGamesPlatform,
    /// which Activate makes the active platform. EnableSavedGames is what makes the SavedGame
    /// client usable.
    /// </summary>
    public void Initialize()
    {
        startManager startControl = InstanceFinder.Find<startManager>();
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();

        if (startControl != null && startControl.gameSettings.autoSignIn)
        {
            this.SignIn();
        }
        else if (startControl != null)
        {
            // Without sign-in nothing will be read, so both load flags are completed and the
            // player count is zeroed here. Anything watching these fields then stops waiting for
            // reads that never start.
            startControl.loadDataSettingsCompleted = true;
            startControl.loadDataStashCompleted = true;
            startControl.loadDataMessage = "auto sign in off (GooglePlayGames)";
            Debug.Log("GPG.AutoSignIn disabled");
            startControl.cloudPlayerDataCount = 0;
        }
    }

    /// <summary>
    /// Clears the sign-in state kept on startManager. startControl is used without a null check, so
    /// a startManager must exist when this is called.
    /// </summary>
    public void SignOut()
    {
        startManager startControl = InstanceFinder.Find<startManager>();
        PlayGamesPlatform.Instance.SignOut();
        startControl.gpgSignedIn = false;
        startControl.gpgLocalUserName = string.Empty;
    }

    public void SignIn()
    {
        // startControl is used on the next line without a null check, so a startManager must exist
        // when sign-in starts.
        startManager startControl = InstanceFinder.Find<startManager>();
        startControl.loadDataMessage = "start signing in (GooglePlayGames)";
        // Authentication finishes asynchronously, and the callback decides what is loaded. On
        // success the settings, stash and player-data loads are started one after another without
        // waiting for each other, so they can finish in any order; each one reports into its own
        // startManager fields.
        Social.localUser.Authenticate((bool success) => {
            // handle success or failure
            Debug.Log("GooglePlayGames.Authenticate.User: " + success);
            if (success)
            {
                startControl.loadDataMessage = Social.localUser.userName + " signed in (GooglePlayGames)";
                startControl.gpgSignedIn = true;
                startControl.gpgLocalUserName = Social.localUser.userName;
                OpenSettings();
                OpenStash();
                OpenAllPlayerData();
            } else
            {
                // Same outcome as auto sign-in being off in Initialize: both flags are true and
                // the count is zero, so nothing keeps waiting for cloud data that will not arrive.
                if (startControl != null)
                {
                    startControl.loadDataSettingsCompleted = true;
                    startControl.loadDataStashCompleted = true;
                    startControl.loadDataMessage = "failed to sign in (GooglePlayGames)";
                    Debug.Log("GPG.SignIn failed");
                    startControl.cloudPlayerDataCount = 0;
                }
            }
        });
    }

    /// <summary>
    /// Deleting needs an opened file's metadata, so the file is opened first and removed in
    /// OnCloudDataOpenedForDelete. When nobody is signed in, the method does nothing and logs
    /// nothing.
    /// </summary>
    public static void DeleteCloudData(string fileName)
    {
        if (Social.localUser.authenticated)
        {
            Debug.Log("GPG.DeleteCloudFile: " + fileName);
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(fileName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseMostRecentlySaved, OnCloudDataOpenedForDelete);
        }
    }

    static void OnCloudDataOpenedForDelete(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        // Delete is called only after a successful open; any other status is just logged and the
        // file is left in place.
        switch (status)
        {
            case SavedGameRequestStatus.Success:
                ((PlayGamesPlatform)Social.Active).SavedGame.Delete(game);
                Debug.Log("GPG.DeleteCloudFile: " + game.Filename + " .. deleted");
                break;
            default:
                Debug.Log("GPG.DeleteCloudFile: " + status.ToString());
                break;
        }
    }

    /// <summary>
    /// Writes objectData as JSON to fileName. A migration names the old file in oldFileName; it is
    /// deleted only once the write has succeeded.
    /// </summary>
    public static void WriteCloudData(string fileName, object objectData, string oldFileName = null)
    {
        // When nobody is signed in the data is not written, and the log line is the only sign of
        // that. objectData must not be null, because its type is read for the log messages.
        if (Social.localUser.authenticated)
        {
            // The lambda carries objectData and oldFileName into the open callback, whose own
            // signature provides only the status and the metadata.
            Debug.Log("GPG.WriteCloudData(" + objectData.GetType().ToString() + ") .... initiated");
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(fileName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseMostRecentlySaved, (status, game) =>
            {
                OnCloudDataOpenedForWrite(status, game, objectData, oldFileName);
            });
        }
        else
        {
            Debug.Log("GPG.WriteCloudData failed (" + objectData.GetType().ToString() + ").... not connected");
        }
    }

    /// <summary>
    /// Serialises objectData with Json.NET to UTF-8 bytes and commits them with an empty metadata
    /// update, so only the file contents are replaced. A failed open ends here, with the log line
    /// above as the only trace.
    /// </summary>
    static void OnCloudDataOpenedForWrite(SavedGameRequestStatus status, ISavedGameMetadata game, object objectData, string oldFileName)
    {
        Debug.Log("GPG.OnCloudDataOpenedForWrite(" + objectData.GetType().ToString() + ") .... " + status.ToString());
        switch (status)
        {
            case SavedGameRequestStatus.Success:
                var stringified = JsonConvert.SerializeObject(objectData);
                var rawData = Encoding.UTF8.GetBytes(stringified);
                Debug.Log("GPG.settings serialized");
                // The old file is deleted only when the commit reports Success, so a failed write
                // never removes the old copy. For example, migrating the stash writes
                // StashData.hgd and only then deletes Stash.igd.
                SavedGameMetadataUpdate update = new SavedGameMetadataUpdate.Builder().Build();
                ((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(game, update, rawData, (writeStatus, writtenGame) =>
                {
                    OnCloudDataWritten(writeStatus, writtenGame);
                    if (oldFileName != null && writeStatus == SavedGameRequestStatus.Success) DeleteCloudData(oldFileName);
                });
                break;
            default: break;
        }
    }

    

    /// <summary>
    /// Logs the commit result only; both branches are empty, so a failed write has no effect beyond
    /// this log line.
    /// </summary>
    static void OnCloudDataWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        Debug.Log("GPG.OnCloudDataWritten" + game.Filename + " .... " + status.ToString());
        switch (status)
        {
            case SavedGameRequestStatus.Success:
                break;
            default: break;
        }
    }

    /// <summary>
    /// Starts the settings read from settingsData.hgd, and the result arrives in
    /// OnSettingsOpenedForRead. When nobody is signed in, the settings flag is completed at once
    /// and the stash load is left alone.
    /// </summary>
    public static void OpenSettings()
    {
        startManager startControl = InstanceFinder.Find<startManager>();
        if (Social.localUser.authenticated)
        {
            Debug.Log("GPG.OpenSettings .... initiated");
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution("settingsData.hgd", DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseMostRecentlySaved, OnSettingsOpenedForRead);
        }
        else
        {
            Debug.Log("GPG.OpenSettings failed .... not connected");
            if (startControl != null)
            {
                startControl.loadDataSettingsCompleted = true;
                Debug.Log("GPG: loadDataSettingsCompleted set to " + startControl.loadDataSettingsCompleted);
            }
        }
    }

    static void OnSettingsOpenedForRead(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        Debug.Log("GPG.OnSettingsOpenedForRead .... " + status.ToString());
        switch (status)
        {
            case SavedGameRequestStatus.Success:
                ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, OnSettingsRead);
                break;
            // Any failed open is treated as there being no new-format file, and the older
            // settings.igd is tried instead.
            default:
                OpenOldSettings();
                break;
        }
    }

    /// <summary>
    /// Every path ends with loadDataSettingsCompleted true, and cloudSettings is set only when the
    /// JSON is parsed. A parse error is caught and reported through loadDataMessage instead of
    /// escaping the callback. Json.NET returns null for the JSON text null, and that null would be
    /// stored as cloudSettings as it is.
    /// </summary>
    static void OnSettingsRead(SavedGameRequestStatus status, byte[] cloudData)
    {
        Debug.Log("GPG.OnSettingsRead .... " + status.ToString());
        startManager startControl = InstanceFinder.Find<startManager>();
        switch (status)
        {
            case SavedGameRequestStatus.Success:

                try
                {
                    var stringified = System.Text.Encoding.UTF8.GetString(cloudData);
                    GameSettings cloudSettings = JsonConvert.DeserializeObject<GameSettings>(stringified);
                    Debug.Log("GPG.deserialize Json cloudSettings .... success");
                    if (startControl != null)
                    {
                        startControl.cloudSettings = cloudSettings;
                        startControl.loadDataSettingsCompleted = true;
                        startControl.loadDataMessage = "load settings completed (GooglePlayGames)";
                        Debug.Log("GPG: loadDataSettingsCompleted set to " + startControl.loadDataSettingsCompleted);
                    }
                } catch (Exception e)
                {
                    Debug.Log("GPG.deserialize cloudSettings .... failed: " + e);
                    if (startControl != null)
                    {
                        startControl.loadDataSettingsCompleted = true;
                        startControl.loadDataMessage = "load settings failed (GooglePlayGames)";
                        Debug.Log("GPG: loadDataSettingsCompleted set to " + startControl.loadDataSettingsCompleted);
                    }
                }
                // Returning here skips the fallback block after the switch, which only handles a
                // failed read status.
                return;
            default: break;
        }
        if (startControl != null)
        {
            startControl.loadDataSettingsCompleted = true;
            Debug.Log("GPG: loadDataSettingsCompleted set to " + startControl.loadDataSettingsCompleted);
        }
    }

    /// <summary>
    /// Reached only from a failed open of settingsData.hgd, which itself needed a signed-in user,
    /// so this method does not check sign-in again.
    /// </summary>
    static void OpenOldSettings()
    {
        Debug.Log("GPG.OpenOldSettings .... initiated");
        ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution("settings.igd", DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseMostRecentlySaved, OnOldSettingsOpenedForRead);
    }

    static void OnOldSettingsOpenedForRead(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        Debug.Log("GPG.OnOldSettingsOpenedForRead .... " + status.ToString());
        switch (status)
        {
            case SavedGameRequestStatus.Success:
                ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, OnOldSettingsRead);
                break;
            // When neither settings file can be opened, the flag is completed and cloudSettings is
            // left untouched.
            default:
                startManager startControl = InstanceFinder.Find<startManager>();
                if (startControl != null)
                {
                    startControl.loadDataSettingsCompleted = true;
                    Debug.Log("GPG: loadDataSettingsCompleted set to " + startControl.loadDataSettingsCompleted);
                }
                break;
        }
    }

    /// <summary>
    /// Reads the older binary format. On success the settings are first handed to startManager and
    /// then rewritten as JSON to settingsData.hgd, with settings.igd named for deletion after that
    /// write succeeds. Once that has happened, later sign-ins read the JSON file directly. A
    /// decoding failure leaves the old file in place.
    /// </summary>
    static void OnOldSettingsRead(SavedGameRequestStatus status, byte[] cloudData)
    {
        Debug.Log("GPG.OnSettingsRead .... " + status.ToString());
        startManager startControl = InstanceFinder.Find<startManager>();
        switch (status)
        {
            case SavedGameRequestStatus.Success:

                BinaryFormatter bf = new BinaryFormatter();
                MemoryStream ms = new MemoryStream(cloudData);
                try
                {
                    // The cast throws if the stream holds a different type, and the catch treats
                    // that like any other decoding error.
                    GameSettings cloudSettings = (GameSettings)bf.Deserialize(ms);
                    Debug.Log("GPG.deserialize bf cloudSettings .... success");
                    if (startControl != null)
                    {
                        startControl.cloudSettings = cloudSettings;
                        startControl.loadDataSettingsCompleted = true;
                        Debug.Log("GPG: loadDataSettingsCompleted set to " + startControl.loadDataSettingsCompleted);
                    }
                    WriteCloudData("settingsData.hgd", cloudSettings, "settings.igd");
                }
                catch (Exception e)
                {
                    Debug.Log("GPG.deserialize cloudSettings .... failed: " + e);
                    if (startControl != null)
                    {
                        startControl.loadDataSettingsCompleted = true;
                        Debug.Log("GPG: loadDataSettingsCompleted set to " + startControl.loadDataSettingsCompleted);
                    }
                }
                return;
            default: break;
        }
        if (startControl != null)
        {
            startControl.loadDataSettingsCompleted = true;
            Debug.Log("GPG: loadDataSettingsCompleted set to " + startControl.loadDataSettingsCompleted);
        }
    }

    
    /// <summary>
    /// Follows the same chain as the settings load, but for StashData.hgd holding a StoryData; it
    /// reports through loadDataStashCompleted and cloudStashData.
    /// </summary>
    public static void OpenStash()
    {
        if (Social.localUser.authenticated)
        {
            Debug.Log("GPG.OpenStash .... initiated");
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution("StashData.hgd", DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseMostRecentlySaved, OnStashOpenedForRead);
        }
        else
        {
            Debug.Log("GPG.OpenStash failed .... not connected");
            startManager startControl = InstanceFinder.Find<startManager>();
            if (startControl != null)
            {
                startControl.loadDataStashCompleted = true;
                Debug.Log("GPG.loadDataStashCompleted set to " + startControl.loadDataStashCompleted);
            }
        }
    }

    static void OnStashOpenedForRead(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        Debug.Log("GPG.OnStashOpenedForRead .... " + status.ToString());
        switch (status)
        {
            case SavedGameRequestStatus.Success:
                ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, OnStashRead);
                break;
            // A failed open falls back to the older Stash.igd.
            default:
                OpenOldStash();
                break;
        }
    }

    /// <summary>
    /// Works like OnSettingsRead: the stash flag is completed on every path, and cloudStashData is
    /// set only when the JSON is parsed.
    /// </summary>
    static void OnStashRead(SavedGameRequestStatus status, byte[] cloudData)
    {
        Debug.Log("GPG.OnStashRead .... " + status.ToString());
        startManager startControl = InstanceFinder.Find<startManager>();
        switch (status)
        {
            case SavedGameRequestStatus.Success:
                try
                {
                    var stringified = System.Text.Encoding.UTF8.GetString(cloudData);
                    StoryData cloudStashData = JsonConvert.DeserializeObject<StoryData>(stringified);
                    Debug.Log("GPG.deserialize Json stashData .... success");
                    if (startControl != null)
                    {
                        startControl.cloudStashData = cloudStashData;
                        startControl.loadDataStashCompleted = true;
                        startControl.loadDataMessage = "load stash completed (GooglePlayGames)";
                        Debug.Log("GPG: loadDataStashCompleted set to " + startControl.loadDataStashCompleted);
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("GPG.deserialize stashData failed.... " + e);
                    if (startControl != null)
                    {
                        startControl.loadDataStashCompleted = true;
                        startControl.loadDataMessage = "load stash failed (GooglePlayGames)";
                        Debug.Log("GPG.loadDataStashCompleted set to " + startControl.loadDataStashCompleted);
                    }
                }
                return;
            default: break;
        }
        if (startControl != null)
        {
            startControl.loadDataStashCompleted = true;
            Debug.Log("GPG.loadDataStashCompleted set to " + startControl.loadDataStashCompleted);
        }
    }

    /// <summary>
    /// Called only from a failed open of StashData.hgd, so it does no sign-in check of its own.
    /// </summary>
    static void OpenOldStash()
    {
        Debug.Log("GPG.OpenStash .... initiated");
        ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution("Stash.igd", DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseMostRecentlySaved, OnOldStashOpenedForRead);
    }

    static void OnOldStashOpenedForRead(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        Debug.Log("GPG.OnStashOpenedForRead .... " + status.ToString());
        switch (status)
        {
            case SavedGameRequestStatus.Success:
                ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, OnOldStashRead);
                break;
            // When neither stash file can be opened, the flag is completed and cloudStashData is
            // left unchanged.
            default:
                startManager startControl = InstanceFinder.Find<startManager>();
                if (startControl != null)
                {
                    startControl.loadDataStashCompleted = true;
                    Debug.Log("GPG.loadDataStashCompleted set to " + startControl.loadDataStashCompleted);
                }
                break;
        }
    }

    static void OnOldStashRead(SavedGameRequestStatus status, byte[] cloudData)
    {
        Debug.Log("GPG.OnStashRead .... " + status.ToString());
        startManager startControl = InstanceFinder.Find<startManager>();
        switch (status)
        {
            case SavedGameRequestStatus.Success:
                BinaryFormatter bf = new BinaryFormatter();
                MemoryStream ms = new MemoryStream(cloudData);
                try
                {
                    // After a successful binary read, the stash is stored and rewritten as
                    // StashData.hgd, and Stash.igd is deleted only after that write succeeds.
                    StoryData cloudStashData = (StoryData)bf.Deserialize(ms);
                    Debug.Log("GPG.deserialize bf stashData .... success");
                    if (startControl != null)
                    {
                        startControl.cloudStashData = cloudStashData;
                        startControl.loadDataStashCompleted = true;
                        Debug.Log("GPG: loadDataStashCompleted set to " + startControl.loadDataStashCompleted);
                    }
                    WriteCloudData("StashData.hgd", cloudStashData, "Stash.igd");
                }
                catch (Exception e)
                {
                    Debug.Log("GPG.deserialize stashData failed.... " + e);
                    if (startControl != null)
                    {
                        startControl.loadDataStashCompleted = true;
                        Debug.Log("GPG.loadDataStashCompleted set to " + startControl.loadDataStashCompleted);
                    }
                }
                return;
            default: break;
        }
        if (startControl != null)
        {
            startControl.loadDataStashCompleted = true;
            Debug.Log("GPG.loadDataStashCompleted set to " + startControl.loadDataStashCompleted);
        }
    }
    

    /// <summary>
    /// Takes a bare player name and appends .hgp to get the JSON file name.
    /// OnPlayerDataOpenedForRead later derives the older file name from the opened file's name.
    /// </summary>
    public static void OpenPlayerData(string playerName)
    {
        if (Social.localUser.authenticated)
        {
            playerName += ".hgp";
            Debug.Log("GPG.OpenPlayerData(" + playerName + ") .... initiated");
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(playerName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseMostRecentlySaved, OnPlayerDataOpenedForRead);
        }
        else
        {
            Debug.Log("GPG.OpenPlayerData(" + playerName + ") failed .... not connected");
        }
    }

    static void OnPlayerDataOpenedForRead(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        Debug.Log("GPG.OnPlayerDataOpenedForRead(" + (game != null ? game.Filename : "null") + ") .... " + status.ToString());
        switch (status)
        {
            case SavedGameRequestStatus.Success:
                ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, OnPlayerDataRead);
                break;
            default:
                // Without metadata there is no file name to derive the older name from, so this
                // player's read ends here and the pending count is decremented.
                if (game == null)
                {
                    startManager failedControl = InstanceFinder.Find<startManager>();
                    if (failedControl != null)
                    {
                        failedControl.cloudPlayerDataCount--;
                        Debug.Log("GPG.decrease cloudPlayerDataCount to " + failedControl.cloudPlayerDataCount);
                    }
                    break;
                }
                // Drops the four-character extension and adds the older one, so "Hero.hgp" becomes
                // "Hero" and then "Hero.agd". The file name must be at least four characters long
                // for the Substring call.
                string playerName = game.Filename.Substring(0, game.Filename.Length - 4);
                playerName += ".agd";
                Debug.Log("GPG.OpenPlayerData(" + playerName + ") .... initiated");
                ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(playerName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseMostRecentlySaved, OnOldPlayerDataOpenedForRead);
                break;
        }
    }

    /// <summary>
    /// Every finished read, good or bad, decrements cloudPlayerDataCount exactly once, so the count
    /// falls by one per player file handled. Only successfully parsed data is appended to
    /// startControl.cloudPlayerData.
    /// </summary>
    static void OnPlayerDataRead(SavedGameRequestStatus status, byte[] cloudData)
    {
        Debug.Log("GPG.read playerdata .... " + status.ToString());
        startManager startControl = InstanceFinder.Find<startManager>();
        switch (status)
        {
            case SavedGameRequestStatus.Success:
                try
                {
                    var stringified = System.Text.Encoding.UTF8.GetString(cloudData);
                    ArcadeData cloudPlayerData = JsonConvert.DeserializeObject<ArcadeData>(stringified);
                    // Json.NET returns null for the text null rather than throwing, so a null
                    // result is turned into an exception that goes through the same failure path.
                    // The message carries at most the first 100 characters: a 40-character payload
                    // is shown whole, and a 300-character one is cut at 100.
                    if (cloudPlayerData == null)
                    {
                        throw new System.NullReferenceException("cloudPlayerData == null [" + stringified.Substring(0, Math.Min(100, stringified.Length)) + "]");
                    }
                    Debug.Log("GPG.Deserialize(" + cloudPlayerData.player_name + ") .... success");
                    if (startControl != null)
                    {
                        startControl.cloudPlayerData.Add(cloudPlayerData);
                        startControl.cloudPlayerDataCount--;
                        startControl.loadDataMessage = "load " + cloudPlayerData.player_name + " completed (GooglePlayGames)";
                        Debug.Log("GPG.decrease cloudPlayerDataCount to " + startControl.cloudPlayerDataCount);
                    }
                }
                catch (Exception e)
                {
                    if (startControl != null)
                    {
                        Debug.Log("GPG.Deserialize failed: " + e);
                        startControl.cloudPlayerDataCount--;
                        startControl.loadDataMessage = "load playerdata failed (GooglePlayGames)";
                        Debug.Log("GPG.decrease cloudPlayerDataCount to " + startControl.cloudPlayerDataCount);
                    }
                }
                return;
            default: break;
        }
        if (startControl != null)
        {
            startControl.cloudPlayerDataCount--;
            Debug.Log("GPG.decrease cloudPlayerDataCount to " + startControl.cloudPlayerDataCount);
        }
    }

    static void OnOldPlayerDataOpenedForRead(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        Debug.Log("GPG.OnPlayerDataOpenedForRead(" + (game != null ? game.Filename : "null") + ") .... " + status.ToString());
        switch (status)
        {
            case SavedGameRequestStatus.Success:
                ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, OnOldPlayerDataRead);
                break;
            default:
                startManager startControl = InstanceFinder.Find<startManager>();
                if (startControl != null)
                {
                    startControl.cloudPlayerDataCount--;
                    Debug.Log("GPG.decrease cloudPlayerDataCount to " + startControl.cloudPlayerDataCount);
                }
                break;
        }
    }

    /// <summary>
    /// Reads an older binary ArcadeData, brings its skill arrays into the current shape, stores it,
    /// and rewrites it as player_name plus .hgp, deleting player_name plus .agd only after that
    /// write succeeds. The new and old file names come from player_name inside the data, not from
    /// the name of the file that was opened.
    /// </summary>
    static void OnOldPlayerDataRead(SavedGameRequestStatus status, byte[] cloudData)
    {
        Debug.Log("GPG.read playerdata .... " + status.ToString());
        startManager startControl = InstanceFinder.Find<startManager>();
        switch (status)
        {
            case SavedGameRequestStatus.Success:
                BinaryFormatter bf = new BinaryFormatter();
                MemoryStream ms = new MemoryStream(cloudData);
                // Created before the try so that the catch block can log player_name; after a
                // failed Deserialize it is still this fresh object.
                ArcadeData cloudPlayerData = new ArcadeData();
                try
                {
                    cloudPlayerData = (ArcadeData)bf.Deserialize(ms);
                    Debug.Log("GPG.Deserialize bf (" + cloudPlayerData.player_name + ") .... success");
                    // When there are fewer than five entries, or none, the whole array is replaced
                    // with five default Vector2Int values and the existing entries are dropped: a
                    // length-3 array becomes five (0,0) pairs. Arrays of five or more entries are
                    // kept as they are.
                    if (cloudPlayerData.skillsEquip == null || cloudPlayerData.skillsEquip.Length < 5)
                    {
                        cloudPlayerData.skillsEquip = new Vector2Int[5];
                    }
                    // skillsEquipX and skillsEquipY are rebuilt as parallel arrays of the same
                    // length, with entry i holding skillsEquip[i].x and .y. For example, (2,7) at
                    // index 1 gives skillsEquipX[1] = 2 and skillsEquipY[1] = 7.
                    cloudPlayerData.skillsEquipX = new int[cloudPlayerData.skillsEquip.Length];
                    cloudPlayerData.skillsEquipY = new int[cloudPlayerData.skillsEquip.Length];
                    for (int i = 0; i < cloudPlayerData.skillsEquip.Length; i++)
                    {
                        cloudPlayerData.skillsEquipX[i] = cloudPlayerData.skillsEquip[i].x;
                        cloudPlayerData.skillsEquipY[i] = cloudPlayerData.skillsEquip[i].y;
                    }
                    if (startControl != null)
                    {
                        startControl.cloudPlayerData.Add(cloudPlayerData);
                        startControl.cloudPlayerDataCount--;
                        Debug.Log("GPG.decrease cloudPlayerDataCount to " + startControl.cloudPlayerDataCount);
                    }
                    // The JSON rewrite is issued even when no startManager was found.
                    WriteCloudData(cloudPlayerData.player_name + ".hgp", cloudPlayerData, cloudPlayerData.player_name + ".agd");
                }
                catch (Exception e)
                {
                    if (startControl != null)
                    {
                        Debug.Log("GPG.Deserialize bf (" + cloudPlayerData.player_name + ")failed .... " + e);
                        startControl.cloudPlayerDataCount--;
                        Debug.Log("GPG.decrease cloudPlayerDataCount to " + startControl.cloudPlayerDataCount);
                    }
                }
                return;
            default: break;
        }            
        if (startControl != null)
        {
            startControl.cloudPlayerDataCount--;
            Debug.Log("GPG.decrease cloudPlayerDataCount to " + startControl.cloudPlayerDataCount);
        }
    }

    /// <summary>
    /// Lists all of the signed-in user's saved games instead of opening a fixed file, because
    /// player files carry the player's name. When nobody is signed in there are no player reads, so
    /// the count is zeroed.
    /// </summary>
    void OpenAllPlayerData()
    {
        if (Social.localUser.authenticated)
        {
            Debug.Log("GPG.OpenAllPlayerData .... initiated");
            ((PlayGamesPlatform)Social.Active).SavedGame.FetchAllSavedGames(DataSource.ReadCacheOrNetwork,
                OnAllPlayerDataOpenedForRead);
        } else
        {
            Debug.Log("GPG.OpenAllPlayerData failed .... not connected");
            startManager startControl = InstanceFinder.Find<startManager>();
            if (startControl != null)
            {
                startControl.cloudPlayerDataCount = 0;
            }
        }
    }

    /// <summary>
    /// Collects distinct player names from files ending in .hgp or .agd and starts one
    /// OpenPlayerData call per name. Other files, such as the settings and stash files, only appear
    /// in the log.
    /// </summary>
    void OnAllPlayerDataOpenedForRead(SavedGameRequestStatus status, List<ISavedGameMetadata> files)
    {
        Debug.Log("GPG.OpenAllPlayerData .... " + status.ToString());
        startManager startControl = InstanceFinder.Find<startManager>();
        switch (status)
        {
            case SavedGameRequestStatus.Success:
                int playerDataCount = 0;
                string fileNames = "no files found, ";
                if (files.Count > 0)
                {
                    fileNames = string.Empty;
                    List<string> playerDataNames = new List<string>();
                    foreach (ISavedGameMetadata file in files)
                    {
                        fileNames += file.Filename + ", ";
                        if (file.Filename.EndsWith(".hgp") || file.Filename.EndsWith(".agd"))
                        {
                            // A player with both files counts once: "Hero.hgp" and "Hero.agd" both
                            // give "Hero", so playerDataCount is 1 and only Hero.hgp is requested.
                            // Hero.agd is reached through the fallback only if that open fails.
                            string playerDataName = file.Filename.Substring(0, file.Filename.Length - 4);
                            if (!playerDataNames.Contains(playerDataName))
                            {
                                playerDataNames.Add(playerDataName);
                            }
                        }
                    }
                    // Each name is both counted and opened in this loop, so playerDataCount equals
                    // the number of reads started.
                    foreach (string dataName in playerDataNames)
                    {
                        playerDataCount++;
                        OpenPlayerData(dataName);
                    }
                }

                Debug.Log("GPG.Files: " + fileNames + "(playerDataCount: " + playerDataCount + ")");
                if (startControl != null)
                {
                    // The per-file callbacks decrement cloudPlayerDataCount, starting from this
                    // value. A list with no player files leaves it at 0.
                    startControl.cloudPlayerDataCount = playerDataCount;
                }
                return;
            default: break;
        }
        // A failed listing is treated as having no player files.
        if (startControl != null)
        {
            startControl.cloudPlayerDataCount = 0;
        }
    }
}
