/*
 * Runs the start scene. It loads, repairs and saves the game settings, the stash data and the list
 * of arcade save profiles, and draws the whole immediate-mode GUI: intro, language picker,
 * early-access statement, loading overlay, profile table and game-mode dialog. Start sets up audio
 * and then picks a path: on first launch it creates the persistent GPG, SHOP and IAP objects and
 * loads a language; when a SHOP object already exists it returns straight to the menu. Flags such
 * as guiIntro, guiStatement, setupDataFirstStart, setupDataStartMenu, guiStartMenuActive and
 * guiCheckArcadeStart choose the stage that Update and OnGUI act on. localPlayerData and
 * arcadePinUp are kept in the same sort order, so one selection index addresses both. Starting a
 * game saves the chosen profile name in gameSettings and loads the "game" scene asynchronously.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class startManager : MonoBehaviour {

    /// <summary>
    /// Holds the localized UI strings. TranslateKeywords fills it, and OnGUI reads from it on every
    /// frame once the intro has been skipped.
    /// </summary>
    class Key {
        /// <summary>
        /// Several of these strings are format patterns used with String.Format, such as levelCap,
        /// soulpoints and portraitLevel, so a translation has to keep the {0} placeholder.
        /// </summary>
        public string defaultNameGPG, loadSettings, loadedSettings, loadStash, loadedStash, loadPlayer, finalizing, defaultNewPlName
                , eaHeader, eaText, youtubeText, discordText, eaVersion, levelCap, maxedOut, soulpoints, levelShort, stage, finalStageName
                , holdToDelete, noSaveGames, portraitPlay, portraitLevel, startNew, slotsFull
                , modeRushUnderline, modeArenaUnderline, modeDefenseUnderline, modeArcadeStart, modeArenaImpossible, modeArenaImpossibleReset, modeDefendImpossible
                , rushName, arenaName, defendName, nameText, vipMember, msg_playerReset00, msg_playerReset01;
    }
    /// <summary>
    /// Null until SkipIntro calls TranslateKeywords. Any GUI stage that reads keyword must
    /// therefore only become active after that call.
    /// </summary>
    Key keyword;
    /// <summary>
    /// Cached enum name arrays. Only their Length is used, as the expected size of the per-product,
    /// per-mixer and per-ad-type arrays inside GameSettings.
    /// </summary>
    static readonly string[] eProductIDNames = Enum.GetNames(typeof(eProductID));
    static readonly string[] eAudioMixerTypeNames = Enum.GetNames(typeof(eAudioMixerType));
    static readonly string[] eShowAdTypeNames = Enum.GetNames(typeof(eShowAdType));
    static readonly System.Text.RegularExpressions.Regex selectedArcadeGameVerification = new System.Text.RegularExpressions.Regex("[^a-zA-Z0-9\\u4e00-\\u9fa5]");
    /// <summary>
    /// Starts at int.MaxValue. In this class it is only written to the log when the user skips a
    /// slow load.
    /// </summary>
    [NonSerialized]
    public int cloudPlayerDataCount = int.MaxValue;

    public Texture2D texBtHighscore;
    Rect rectShowHiscoreButton;
    public Vector2 posShowHiscoreBt;
    public Texture2D[] texLocalizationBt;
    public string[] localizationText;
    public Texture2D texBtTrans256;
    public Texture2D texBtChangeLanguage;
    public Texture2D texBtDiscord;
    public Texture2D texBtForum;
    public Texture2D texBtVideo;
    public Texture2D texLocalizationActive;
    public Texture2D texLocalizationInactive;
    /// <summary>
    /// Border drawn around each language flag in the picker. OnGUI swaps it between the active and
    /// inactive textures for each entry.
    /// </summary>
    Texture2D localizationBorder;
    public BasePlayerStats basePlayerStats;
    public AudioClip buttonClick;
    public AudioClip startGame;
    public AudioClip deleteGame;
    int selectedDifficulty;
    public Texture2D defaultPinup;
    public GameObject alreadyStarted;
    public GameObject prefabIAP;
    public GameObject prefabShop;
    public GameObject goLoading;
    public GameObject goLoadingScreen;
    public GameObject goScreen;
    public GameObject goGPGSManager;
    public Texture2D texBtSkipIntro;
    public Texture2D texBtStart;
    public Texture2D texBtStartNew;
    public Texture2D texBtStartNewOff;
    public Texture2D texBtCancel;
    public Texture2D texBtDeleteOff;
    public Texture2D texBtDeleteOn;
    public Texture2D texGameLogo;
    public Texture2D[] texIconDifficulty;
    public Texture2D[] texBtArcadeMode_ON;
    public Texture2D[] texBtArcadeMode_OFF;
    public Texture2D texInputBg;
    public Texture2D texBlack;
    public Texture2D texDifficultyBG;
    public Texture2D texMuteAudio;
    public Texture2D texUnMuteAudio;
    public Texture2D texBtShop;
    public Texture2D texInfo;
    public Texture2D texBtInfo;
    public Texture2D texBtInfoStrong;
    public Texture2D texMessage;
    public Texture2D texBtAgree;
    public Texture2D texBtSignIn;
    public Texture2D texBtSignOut;
    public Texture2D texBtGPGskip;
    [Header("Arcade GameTable")]
    public Texture2D texSelectionHighlight;
    public Texture2D texSelectionDelFrame;
    public Texture2D texSelectionDelBG;
    public Texture2D texSelectionDelNRG;
    public Texture2D texNewsPic;
    Texture2D texDelButton;
    Rect rectHereticGods;
    public Rect posHereticGods;
    Rect rectVersion;
    public Rect posNewsPic;
    Rect rectNewsPic;
    public Vector2 posVersion;
    public float fontSizeVersion;
    public Color colorVersion;
    public float posHeaderHeight;
    public float posHeaderLevel;
    public float posHeaderName;
    public float posHeaderStage;
    public float posHeaderArenaScore;
    public float posHeaderDefendScore;
    public float posHighScoreHeight;
    public float posHighScoreLineHeight;
    public float posHighScoreDifficulty;
    public float posHighScoreName;
    public float posHighScoreLvlTxt;
    public float posHighScoreLvl;
    public float posHighScoreStageTxt;
    public float posHighScoreStage;
    public float posArenaScore;
    public float posDefendScore;
    public float fontsizeHeaderText;
    public float fontsizeHighscoreText;
    public float fontsizeHighscoreInfo;
    public float fontsizeHighscoreNumber;
    public float fontsizeDifficulty;
    public float fontsizeDifficultySelected;
    public float fontsizeDifficultyText;
    public Color colorHeaderText;
    public Color colorDifficulty;
    public Color colorDifficultySelected;
    public Color colorDifficultyText;
    public Color colorHighlight;
    public Color colorDelFrame;
    public Color colorDelBG;
    public Color colorDelNRG;
    public Color colorFinished;
    [Header("Arcade Portrait")]
    public Texture2D texArcadePortraitWarrior;
    public Texture2D texArcadePortraitHunter;
    public Texture2D texArcadePortraitMask;
    Texture2D texArcadePortraitBG;
    Rect rectArcadePortraitBG;
    public Rect posArcadePortraitBG;
    Rect rectArcadePortraitName;
    public Rect posArcadePortraitName;
    Rect rectArcadePortraitLvl;
    public Rect posArcadePortraitLvl;
    Rect rectArcadePortraitText;
    public Rect posArcadePortraitText;
    Rect rectArcadePortraitContinue;
    public Rect posArcadePortraitContinue;
    Rect rectDeleteButton;
    public Rect posArcadePortraitDelete;
    public float fontsizePortraitText;
    public float fontsizePortraitLvl;
    public float fontsizePortraitInfo;
    [Header("Arcade NewGame")]
    public Rect posArcadeNewGameInfo;
    public Rect posArcadeNewGameEnter;
    public Rect posArcadeNewGameButton;
    public Rect posMessageWindow;
    public float heightMessageHeader;
    public Vector2 posMessageText;
    public float heightMessageButton;
    public float heightAcceptCounter;
    public float fontSizeHeaderText;
    public float fontSizeStandardText;
    public Color colorStandardText;
    Rect rectArcadeNewGameInfo;
    Rect rectArcadeNewGameEnter;
    Rect rectArcadeNewGameButton;
    Rect rectBtGPGsign;
    Rect rectMessageWindow;
    Rect rectMessageHeader;
    Rect rectMessageText;
    Rect rectLink1Text;
    Rect rectLink1Button;
    Rect rectLink2Text;
    Rect rectLink2Button;
    Rect rectLink3Text;
    Rect rectLink3Button;
    public Vector2 posLink1Text;
    public Vector2 posLink1Button;
    public Vector2 posLink2Text;
    public Vector2 posLink2Button;
    public Vector2 posLink3Text;
    public Vector2 posLink3Button;
    public float fontSizeLinkText;
    Rect rectMessageButton;
    Rect rectAcceptCounter;
    /// <summary>
    /// True while the delete button is held down. Update deletes the selected profile once
    /// deleteModeDuration has passed, or cancels on mouse release.
    /// </summary>
    bool deleteModeActive;
    /// <summary>
    /// Time.time when the delete press began. OnGUI also uses it to draw the progress bar that
    /// fills over deleteModeDuration.
    /// </summary>
    float deleteModeStartTime;
    /// <summary>
    /// Set to 2 seconds in Start. This is how long the delete button must be held.
    /// </summary>
    float deleteModeDuration;
    /// <summary>
    /// Base GUI unit in pixels, equal to Screen.height / boxSideDiv. Nearly every rect and font
    /// size is a multiple of it.
    /// </summary>
    float boxSide;
    /// <summary>
    /// Set when a game is about to launch. Update waits 0.1 s after timestamp, then saves settings
    /// and loads the game scene.
    /// </summary>
    bool startGameMode;
    bool guiIntro;
    bool guiStartMenuActive;
    bool guiStatement;
    /// <summary>
    /// Shows the rush/arena mode dialog. While it is open, guiButtonsActive is false so the profile
    /// table underneath ignores clicks.
    /// </summary>
    bool guiCheckArcadeStart;
    bool audioMuted;
    public GUISkin guiSkinIblis;
    bool textModeArcade;
    /// <summary>
    /// Name bound to the new-profile text field. When a game starts, Update copies it into
    /// gameSettings.gameToPlay, so continuing a profile first overwrites it with that profile's
    /// name.
    /// </summary>
    string selectedArcadePlayer;
    /// <summary>
    /// Index into both localPlayerData and arcadePinUp. Both lists are sorted the same way, so one
    /// index picks a row and its portrait.
    /// </summary>
    int selectionIndexArcade;
    /// <summary>
    /// Time.time when startGameMode was set. It is the reference for the 0.1 s launch delay in
    /// Update.
    /// </summary>
    float timestamp;
    public List<Texture2D> arcadePinUp;
    AudioSource thisAudioMusic;
    AudioSource thisAudioInterface;
    public AudioClip musicClip;
    public AudioClip clipMenuLoop;
    public AudioMixerGroup mixerMaster;
    public AudioMixerGroup mixerUI;
    public AudioMixerGroup mixerMusic;
    /// <summary>
    /// True only on the launch that instantiated the persistent objects. It decides whether
    /// SkipIntro shows the statement screen, and it is sent with the analytics events.
    /// </summary>
    bool firstSession;
    bool noGameSettingsFound;

    /// <summary>
    /// Unity passes true when the app goes to the background. Settings are repaired and saved then,
    /// because a paused mobile app may be killed without OnApplicationQuit.
    /// </summary>
    void OnApplicationPause(bool state) {
        if (state) {
            if (gameSettings != null) { FileIO.SaveGameSettings(CheckGameSettings(gameSettings)); }
        }
    }

    /// <summary>
    /// CheckGameSettings replaces a null gameSettings with defaults, so this save always has an
    /// object to write.
    /// </summary>
    void OnApplicationQuit() {
        gameSettings = CheckGameSettings(gameSettings);
        FileIO.SaveGameSettings(gameSettings);
    }

    /// <summary>
    /// Subscribes to Unity's low-memory callback; OnDisable removes it so no event points at a
    /// disabled component.
    /// </summary>
    void OnEnable() {
        Application.lowMemory += OnLowMemory; // lowMemory
    }

    void OnDisable() {
        Application.lowMemory -= OnLowMemory;
    }

    /// <summary>
    /// Puts a red warning line into the on-screen message list and also logs it.
    /// </summary>
    void OnLowMemory() {
        AddMessagePrompt("Low Memory warning!", true);
        Debug.Log("Low Memory warning!");
    }

    /// <summary>
    /// Only switches when the level differs. The true argument lets Unity apply expensive changes
    /// such as anti-aliasing at once.
    /// </summary>
    void SetGrapicsQuality(int quality) {
        string[] names = QualitySettings.names;
        if (QualitySettings.GetQualityLevel() != quality) { QualitySettings.SetQualityLevel(quality, true); }
    }

    /// <summary>
    /// Builds a new Key every call, so calling it again after Localization.ParseLocalization
    /// refreshes every string for the newly loaded language.
    /// </summary>
    void TranslateKeywords() {
        keyword = new Key();
        keyword.defaultNameGPG = Localization.Translate("startcontrol.defaultNameGPG");
        keyword.loadSettings = Localization.Translate("startcontrol.loadSettings");
        keyword.loadedSettings = Localization.Translate("startcontrol.loadedSettings");
        keyword.loadStash = Localization.Translate("startcontrol.loadStash");
        keyword.loadedStash = Localization.Translate("startcontrol.loadedStash");
        keyword.loadPlayer = Localization.Translate("startcontrol.loadPlayer");
        keyword.finalizing = Localization.Translate("startcontrol.finalizing");
        keyword.defaultNewPlName = Localization.Translate("startcontrol.defaultNewPlayerName");
        keyword.eaHeader = Localization.Translate("startcontrol.earlyAccess.header");
        keyword.eaText = Localization.Translate("startcontrol.earlyAccess.text");
        keyword.youtubeText = Localization.Translate("startcontrol.youtube.text");
        keyword.discordText = Localization.Translate("startcontrol.discord.text");
        keyword.eaVersion = Localization.Translate("startcontrol.earlyAccess.version");
        keyword.levelCap = Localization.Translate("startcontrol.levelCap");
        keyword.maxedOut = Localization.Translate("startcontrol.maxedOut");
        keyword.soulpoints = Localization.Translate("startcontrol.soulpoints");
        keyword.levelShort = Localization.Translate("startcontrol.level.short");
        keyword.stage = Localization.Translate("startcontrol.stage");
        keyword.finalStageName = Localization.Translate("startcontrol.finalStage.name");
        keyword.holdToDelete = Localization.Translate("startcontrol.holdToDelete");
        keyword.noSaveGames = Localization.Translate("startcontrol.noSaveGames");
        keyword.portraitPlay = Localization.Translate("startcontrol.portrait.play");
        keyword.portraitLevel = Localization.Translate("startcontrol.portrait.level");
        keyword.startNew = Localization.Translate("startcontrol.toStartNewGameType");
        keyword.slotsFull = Localization.Translate("startcontrol.slotsFullText");
        keyword.nameText = Localization.Translate("startcontrol.name");
        keyword.rushName = Localization.Translate("startcontrol.mode.arcade_rush.name");
        keyword.arenaName = Localization.Translate("startcontrol.mode.arcade_arena.name");
        keyword.defendName = Localization.Translate("startcontrol.mode.arcade_defend.name");
        keyword.modeRushUnderline = Localization.Translate("startcontrol.mode.arcade_rush.underline");
        keyword.modeArenaUnderline = Localization.Translate("startcontrol.mode.arcade_arena.underline");
        keyword.modeDefenseUnderline = Localization.Translate("startcontrol.mode.arcade_defend.underline");
        keyword.modeArcadeStart = Localization.Translate("startcontrol.mode.arcade.start");
        keyword.modeArenaImpossible = Localization.Translate("startcontrol.mode.arcade_arena.impossible");
        keyword.modeArenaImpossibleReset = Localization.Translate("startcontrol.mode.arcade_arena.impossible2");
        keyword.modeDefendImpossible = Localization.Translate("startcontrol.mode.arcade_defend.impossible");
        keyword.vipMember = Localization.Translate("startcontrol.vipMember");
        keyword.msg_playerReset00 = Localization.Translate("message.playerReset.00");
        keyword.msg_playerReset01 = Localization.Translate("message.playerReset.03");
    }

    /// <summary>
    /// Startup order matters here. CalculateAspectRatio must run before InitGUI because InitGUI
    /// divides Screen.height by boxSideDiv, and settings must be loaded before SetGrapicsQuality
    /// and the audio mute check read them.
    /// </summary>
    void Start() {
        // The high-score component is found and initialized first, before any settings exist.
        hiscoreControl = InstanceFinder.Find<HighScoreControl>();
        hiscoreControl.Initialize();

        // The message list must exist before AddMessagePrompt is first called further down in
        // Start.
        messagePrompter = new List<string>();
        CalculateAspectRatio();
        guiButtonsActive = true;
        // Returns null when no saved settings exist, and defaults are then created in memory. A
        // loaded file is cleaned up and saved again at once.
        gameSettings = FileIO.LoadGameSettings();
        if (gameSettings == null) {
            gameSettings = CreateDefaultGameSettings();
        } else {
            // check settings for negative values
            if (gameSettings.spEarned.game != null && gameSettings.spEarned.game.Count > 0) {
                // If the stored game soulpoint entries add up to a negative total, the whole list
                // is dropped. For example, entries 50 and -80 sum to -30, so the list is cleared.
                int sumGameSp = 0;
                foreach (int item in gameSettings.spEarned.game) { sumGameSp += item; }
                if (sumGameSp < 0) { gameSettings.spEarned.game.Clear(); }
            }
            // A negative offset is clamped to 0 so soulpoint totals built on it cannot go below
            // their earned sum.
            if (gameSettings.spEarned.spOffset < 0) { gameSettings.spEarned.spOffset = 0; }
            // The second argument is false here, unlike the other SaveGameSettings calls. What
            // that flag changes is decided inside FileIO.
            FileIO.SaveGameSettings(gameSettings, false);
        }

        // LANGUAGE
        gameSettings.selectedLanguage = SystemLanguage.Chinese;
        // The language is forced to Chinese just above, so the copy taken here starts as Chinese
        // on every launch; the picker can change it later.
        selectedLanguage = gameSettings.selectedLanguage;

        // SETTINGS
        SetGrapicsQuality(gameSettings.graphicsQuality);
        // The delete button starts in its released look; Update swaps it while the button is held.
        texDelButton = texBtDeleteOff;
        goLoadingScreen.SetActive(false);
        goLoading.SetActive(false);
        // Hold time needed to delete a profile, in seconds.
        deleteModeDuration = 2f;

        // GUI
        InitGUI();

        // AUDIO
        // StartScreen: master(0), Music(-10), UI(-10)
        thisAudioMusic = gameObject.AddComponent<AudioSource>();
        // The music source loops the intro clip, and SkipIntro later swaps it to the menu loop
        // clip.
        thisAudioMusic.loop = true;
        thisAudioMusic.clip = musicClip;
        thisAudioMusic.outputAudioMixerGroup = mixerMusic;
        // The exposed mixer parameters are set in decibels: master at 0 dB, music and UI at -10
        // dB.
        mixerMaster.audioMixer.SetFloat("VolumeMaster", 0f);
        thisAudioMusic.outputAudioMixerGroup.audioMixer.SetFloat("VolumeMusic", -10f);

        // A second AudioSource carries the one-shot interface sounds, so clicks never interrupt
        // the music.
        thisAudioInterface = gameObject.AddComponent<AudioSource>();
        thisAudioInterface.outputAudioMixerGroup = mixerUI;
        thisAudioInterface.outputAudioMixerGroup.audioMixer.SetFloat("VolumeUI", -10f);

        // Music stays paused if either the master or the music channel is muted. audioMuted also
        // silences every PlaySfx call.
        if (gameSettings.audioMute[(int)eAudioMixerType.Master] || gameSettings.audioMute[(int)eAudioMixerType.Music]) {
            thisAudioMusic.Pause();
            audioMuted = true;
        }

        // IAP and ADS
        GameObject payhelperObj = new GameObject();
        // The PayMonoBehaviour object is created before the IAP prefab, which InstantiateIAP
        // spawns 0.6 s later.
        payhelperObj.AddComponent<PayMonoBehaviour>();

        // SHOP is kept across scenes with DontDestroyOnLoad, so finding it means the player came
        // back from the game scene. The intro and first-launch setup are then skipped.
        GameObject shopObj = GameObject.Find("SHOP");
        if (shopObj) {
            firstSession = false;
            SkipIntro();
        } else {
            // The language list and index are only built on first launch. The picker that uses
            // them is drawn only while guiIntro is true.
            availableLanguages = FileIO.GetAvailableLanguages();
            languageIndex = GetIndexFromLanguage(selectedLanguage);

            // On first launch, SkipIntro shows the statement screen instead of reloading the menu
            // directly.
            firstSession = true;

            // load GPG Manager
            GameObject gpgObject = (GameObject)Instantiate(goGPGSManager);
            // The GPG, SHOP and IAP objects are marked DontDestroyOnLoad, so they outlive this
            // scene. Their presence is exactly what the SHOP check above looks for.
            gpgObject.name = "GPG";
            DontDestroyOnLoad(gpgObject.gameObject);
            AddMessagePrompt("gpg instantiated");

            // load Shop Control
            GameObject shopContObject = (GameObject)Instantiate(prefabShop);
            shopContObject.name = "SHOP";
            DontDestroyOnLoad(shopContObject.gameObject);
            AddMessagePrompt("shop instantiated");

            // IAP creation is delayed by a coroutine rather than done here; see InstantiateIAP.
            StartCoroutine(InstantiateIAP());

            // Initialize core intro
            guiIntro = true;
            // The camera flight starts the intro. camflightStartTime gates the skip button, which
            // OnGUI shows after 3 s.
            InstanceFinder.Find<CameraPilot>().StartFlight();
            if (!audioMuted) { thisAudioMusic.Play(); }
            camflightStartTime = Time.time;
            // FinishIntro runs straight away and starts the language download. LoadLanguage calls
            // SkipIntro when the download finishes, so the intro lasts only as long as that
            // download.
            FinishIntro();
        }
    }

    /// <summary>
    /// Linear search over availableLanguages. Returns 0, the first entry, when the language is
    /// missing, so the picker still has a valid index.
    /// </summary>
    int GetIndexFromLanguage(SystemLanguage language) {
        for (int i = 0; i < availableLanguages.Count; i++) {
            if (language == availableLanguages[i]) { return i; }
        }
        Debug.Log("Error: cannot find index for " + language.ToString());
        return 0;
    }

    /// <summary>
    /// Picks which GameSettings to use. Cloud data counts only when the user is signed in, its game
    /// and vid1 lists exist and alreadyPlayed is set. When both sides qualify, the side with the
    /// higher game+vid1 soulpoint sum wins.
    /// </summary>
    GameSettings CompareSettingsData() {
        Debug.Log("Compare GameSettings:");
        // Cloud settings need both lists and alreadyPlayed; otherwise they are treated as absent
        // and only the local branch below can apply.
        if (Social.localUser.authenticated && cloudSettings != null && cloudSettings.spEarned.game != null && cloudSettings.spEarned.vid1 != null
                    && cloudSettings.alreadyPlayed) {
            // A non-null local copy is compared even if its lists are null. The null lists then
            // simply add 0 to localSum.
            if (localSettings != null) {
                int cloudSum = 0;
                foreach (int item in cloudSettings.spEarned.game) { cloudSum += item; }
                foreach (int item in cloudSettings.spEarned.vid1) { cloudSum += item; }
                int localSum = 0;
                if (localSettings.spEarned.game != null) { foreach (int item in localSettings.spEarned.game) { localSum += item; } }
                if (localSettings.spEarned.vid1 != null) { foreach (int item in localSettings.spEarned.vid1) { localSum += item; } }
                // Ties go to local. For example, local 300 against cloud 300 returns
                // localSettings, and cloud wins only at 301 or more.
                if (localSum >= cloudSum) { // prefer Local on CloudGame version differenze
                    Debug.Log("use local GameSettings (Soulpoints " + localSum + ":" + cloudSum + ")");
                    return localSettings;
                } else {
                    Debug.Log("use cloud GameSettings (Soulpoints " + cloudSum + ":" + localSum + ")");
                    return cloudSettings;
                }
            } else {
                Debug.Log("use cloud GameSettings (no local)");
                return cloudSettings;
            }
        } else if (localSettings != null && localSettings.spEarned.game != null && localSettings.spEarned.vid1 != null && localSettings.alreadyPlayed) {
            Debug.Log("use local GameSettings (no cloud)");
            return localSettings;
        }
        Debug.Log("create new GameSettings (no cloud/local)");
        return CreateDefaultGameSettings();
    }

    /// <summary>
    /// Picks the stash to use. Any non-null local stash with an item list is returned at once, and
    /// the cloud count only matters when no local stash is usable.
    /// </summary>
    StoryData CompareStashData() {
        Debug.Log("Compare StashData:");
        int cloudCount = 0;
        int i;
        // Cloud items are counted across every inner list, for example lists of 3 and 5 items give
        // 8.
        if (Social.localUser.authenticated && cloudStashData != null && cloudStashData.inventoryItem != null) {
            for (i = 0; i < cloudStashData.inventoryItem.Count; i++) { cloudCount += cloudStashData.inventoryItem[i].Count; }
            Debug.Log("cloudStash: " + cloudCount + " Items)");
        }
        int localCount = 0;
        // The local stash takes priority whenever it exists, whatever the cloud count is.
        if (localStashData != null && localStashData.inventoryItem != null) {
            for (i = 0; i < localStashData.inventoryItem.Count; i++) { localCount += localStashData.inventoryItem[i].Count; }
            Debug.Log("use localStash: " + localCount + " Items)");
            return localStashData;
        } else {
            Debug.Log("NO LOCAL STASHDATA FOUND !!" + localPlayerData.Count);
            // When neither side has any items, a new empty stash is created instead of returning
            // null.
            if ((cloudCount + localCount) > 0) {
                if (cloudCount > localCount) {
                    Debug.Log("use cloud StashData");
                    return cloudStashData;
                } else if (cloudCount <= localCount) {
                    Debug.Log("use local StashData");
                    return localStashData;
                }
            } else {
                Debug.Log("no StashData avaliable, create empty StashData");
                return CreateEmptyStashData();
            }
        }
        return null;
    }

    /// <summary>
    /// Ignores versionString and returns 11000 for any input. ComparePlayerData compares that
    /// result against 10820.
    /// </summary>
    int GetIntFromVersion(string versionString) {
        return 11000;
    }

    /// <summary>
    /// Merges local and cloud profile lists into localPlayerData, overwrites out-of-range profiles,
    /// rebuilds stage flags, raises the difficulty limit and computes minLevelCap. Each profile is
    /// written back to disk.
    /// </summary>
    void ComparePlayerData() {
        Debug.Log("Compare PlayerData:");
        // verify local DataList
        if (localPlayerData != null && localPlayerData.Count > 0) {
            // Walks backwards so RemoveAt does not shift entries that are still to be checked.
            // Null profiles and profiles without a name are dropped.
            for (int i = localPlayerData.Count - 1; i >= 0; i--) {
                if (localPlayerData[i] == null || String.IsNullOrEmpty(localPlayerData[i].player_name)) { localPlayerData.RemoveAt(i); }
            }
            Debug.Log("local PlayerData.Count: " + localPlayerData.Count);
        } else {
            Debug.Log("NO LOCAL PLAYERDATA FOUND !!" + localPlayerData.Count);
            localPlayerData = new List<ArcadeData>();
        }

        // verify cloud DataList
        if (Social.localUser.authenticated && cloudPlayerData != null && cloudPlayerData.Count > 0) {
            // The same backwards cleanup is applied to the cloud list, which is only used when
            // signed in; otherwise it is replaced by an empty list.
            for (int i = cloudPlayerData.Count - 1; i >= 0; i--) {
                if (cloudPlayerData[i] == null || String.IsNullOrEmpty(cloudPlayerData[i].player_name)) { cloudPlayerData.RemoveAt(i); }
            }
            Debug.Log("cloud PlayerData.Count: " + cloudPlayerData.Count);
        } else {
            cloudPlayerData = new List<ArcadeData>();
        }

        // With no local profiles, the whole cleaned cloud list is taken over as local.
        if (localPlayerData.Count == 0 && cloudPlayerData.Count > 0) { // probably new device or reinstall
            localPlayerData = cloudPlayerData;
        } else if (localPlayerData.Count > 0 && cloudPlayerData.Count > 0) {
            // Profiles are matched by exact, case-sensitive player_name. A match keeps whichever
            // side has more player_exp, and unmatched cloud profiles are collected to be added
            // afterwards.
            var onlyInCloud = new List<ArcadeData>();
            for (int i = 0; i < cloudPlayerData.Count; i++) {
                var foundInLocal = false;
                for (int j = 0; j < localPlayerData.Count; j++) {
                    if (localPlayerData[j].player_name == cloudPlayerData[i].player_name) {
                        foundInLocal = true;
                        // Cloud replaces local only with strictly more experience, so equal
                        // experience keeps the local object.
                        if (cloudPlayerData[i].player_exp > localPlayerData[j].player_exp) { localPlayerData[j] = cloudPlayerData[i]; }
                    }
                }
                if (!foundInLocal) { onlyInCloud.Add(cloudPlayerData[i]); }
            }
            // add new from cloud, if room is avaliable
            foreach (var item in onlyInCloud) {
                // Cloud-only profiles are appended only while fewer than 10 local profiles exist,
                // the same limit OnGUI uses to allow new games.
                if (localPlayerData.Count < 10) { localPlayerData.Add(item); }
            }
        }

        // minLevelCap is the maximum, over all profiles, of the level implied by spent stat
        // points, by spent skill points and by the stored level.
        minLevelCap = 0;
        if (localPlayerData.Count > 0) {
            // Sorted with ArcadeData.CompareScore before validation, so the list order on disk
            // writes and in the table is the sorted one.
            sortPlayerDataList(localPlayerData);
            // Set whenever a profile changes gameSettings, so the settings are saved once after
            // the loop rather than once per profile.
            bool updateGameSettings = false;

            // verify all local player
            foreach (var player in localPlayerData) {
                // A profile above the max level, above max gold, or with less experience than the
                // table entry for its level is overwritten with the fixed values below and logged
                // as an error. The table is indexed by player_lvl - 1.
                if (player.player_lvl > basePlayerStats.PlayerMaxLevel || player.gold > basePlayerStats.maxGold || player.player_exp < basePlayerStats.experience[player.player_lvl - 1]) {
                    player.setresHex = (666).ToString("X");
                    player.difficulty = eGameDifficulty.Atrium;
                    player.stageIndex = 2;
                    player.player_lvl = 2;
                    player.player_exp = 666;
                    player.player_statPointsAvaliable = 0;
                    player.player_str = 0;
                    player.player_dex = 0;
                    player.player_vit = 0;
                    player.player_spi = 0;
                    player.player_skillPointsAvaliable = 0;
                    player.player_skillPointsUsed = 0;
                    player.gold = 666;
                    Debug.LogError("Invalid PlayerData.Exception: 666");
                }

                // fix stageCleared and bossKilled data
                if (player.stageCleared == null || player.stageCleared.Length < player.stageIndex + 1) {
                    // Both flag arrays are grown to stageIndex + 1 entries when missing or short.
                    // For stageIndex 4, that is 5 entries, indexes 0 to 4.
                    player.stageCleared = new bool[player.stageIndex + 1];
                }
                if (player.bossKilled == null || player.bossKilled.Length < player.stageIndex + 1) {
                    player.bossKilled = new bool[player.stageIndex + 1];
                }
                // Every stage up to and including the current one is marked cleared and its boss
                // killed.
                for (int i = 0; i <= player.stageIndex; i++) {
                    player.stageCleared[i] = true;
                    player.bossKilled[i] = true;
                }

                // check difficultyLimit
                if (player.difficulty > gameSettings.difficultyLimit) {
                    // The global difficulty limit is raised to the highest difficulty found on any
                    // profile.
                    updateGameSettings = true;
                    gameSettings.difficultyLimit = player.difficulty;
                }
                // check mysteryTile status
                if (player.stageIndex == 11) {
                    // A profile on stageIndex 11 unlocks the next difficulty: Atrium moves the
                    // limit to Purgatory, and Purgatory moves it up to Inferno if it is below
                    // that.
                    if (player.difficulty == eGameDifficulty.Atrium && gameSettings.difficultyLimit == eGameDifficulty.Atrium) {
                        updateGameSettings = true;
                        gameSettings.difficultyLimit = eGameDifficulty.Purgatory;
                    } else if (player.difficulty == eGameDifficulty.Purgatory && gameSettings.difficultyLimit < eGameDifficulty.Inferno) {
                        updateGameSettings = true;
                        gameSettings.difficultyLimit = eGameDifficulty.Inferno;
                    }
                }

                int playerVersion = GetIntFromVersion(player.version);
                // versionReset shows the reset notice in OnGUI, and it is cleared only by that
                // notice's agree button.
                if (playerVersion <= 10820) { versionReset = true; }
                // fix arena bug
                if (playerVersion <= 10820) {
                    // getReset marks the profile so the arena mode dialog refuses to start arena
                    // for it. guiButtonsActive is turned off until the notice is acknowledged.
                    player.getReset = true;
                    guiButtonsActive = false;
                    Debug.Log("Reset Arena Scores");
                    // The arena fields are stored as hex strings made by Encrypt. Each pair of
                    // constants has to match the pair OnGUI passes to Decrypt.
                    player.a_hSc = Encrypt(0, 1234, 4321);
                    player.a_hSt = Encrypt(0, 1253, 1234);
                    player.a_sSc = Encrypt(0, 2584, 3698);
                    player.a_sSt = Encrypt(0, 2814, 6377);
                    updateGameSettings = true;
                } else {
                    player.getReset = false;
                }
                // Every profile is written back, including ones that were only repaired.
                FileIO.SaveArcadeGame(player);

                // calculate level Cap from spent stats
                int statSum = player.player_str + player.player_dex + player.player_vit + player.player_spi;
                // Integer division. For example, 25 spent stat points at 5 per level give 25 / 5 +
                // 2 = 7.
                if (minLevelCap < (statSum / basePlayerStats.statPointPerLevel) + 2) { minLevelCap = (statSum / basePlayerStats.statPointPerLevel) + 2; }
                if (minLevelCap < (player.player_skillPointsUsed / basePlayerStats.skillPointPerLevel) + 2) {
                    minLevelCap = (player.player_skillPointsUsed / basePlayerStats.skillPointPerLevel) + 2;
                }
                // The stored level counts only when it does not exceed PlayerMaxLevel.
                if (minLevelCap < player.player_lvl && player.player_lvl <= basePlayerStats.PlayerMaxLevel) {
                    minLevelCap = player.player_lvl;
                }
            }
            // The repaired settings are written once after all profiles are processed.
            if (updateGameSettings) {
                FileIO.SaveGameSettings(gameSettings);
            }
        }
    }

    /// <summary>
    /// Finds the profile row for a name, compared case-sensitively. An unknown name, such as the
    /// empty default lastGamePlayed, or an empty list gives index 0.
    /// </summary>
    int GetPlayerDataListIndexForLastGame(string playerName) {
        if (localPlayerData != null && localPlayerData.Count > 0) {
            for (int i = 0; i < localPlayerData.Count; i++) {
                if (localPlayerData[i].player_name == playerName) { return i; }
            }
        }
        return 0;
    }

    /// <summary>
    /// Drives the loading stages and the mouse-based actions that are not GUI buttons. The stages
    /// are checked in order: shop open, first-start load, return-to-menu reload, then info, game
    /// launch, delete hold and new clicks.
    /// </summary>
    void Update() {
        // While the shop overlay is open, the menu neither loads nor reacts to input; OnGUI
        // returns early the same way.
        if (shopControl != null && shopControl.isActive) { return; }

        // Set by the statement's agree button. The loadDataPending guard starts LoadLocalData only
        // once, and returning here keeps input disabled until the coroutine clears the flag.
        if (setupDataFirstStart) {
            if (!loadDataPending) {
                StartCoroutine(LoadLocalData());
            }
            return;
        } else if (setupDataStartMenu) {
            // One-shot path taken when coming back from the game scene. The flag is cleared at
            // once so the reload runs only once.
            Debug.Log("####################");
            Debug.Log("Return to StartMenue " + Application.version + ", on " + DateTime.Now);
            setupDataStartMenu = false;

            // PREFERENCES
            gameSettings = FileIO.LoadGameSettings();
            // When no settings file exists, defaults are created. Otherwise the loaded settings
            // are repaired, then the free-gift timers are refreshed and everything is saved.
            if (gameSettings == null) {
                Debug.Log("local GameSettings NOT found");
                gameSettings = CreateDefaultGameSettings();
            } else {
                gameSettings = CheckGameSettings(gameSettings);
            }
            UpdateFreeGiftDate();
            FileIO.SaveGameSettings(gameSettings);

            // PLAYER GAMES
            localPlayerData = new List<ArcadeData>();
            // The list is created just above, so the null test below never fires; the count test
            // only logs.
            localPlayerData.AddRange(FileIO.LoadAllArcadeGames());
            if (localPlayerData == null || localPlayerData.Count == 0) {
                Debug.Log("local PlayerData NOT found");
            }
            // Pinups are rebuilt here, and CreatePinUps sorts localPlayerData in place so both
            // lists share indexes.
            arcadePinUp = CreatePinUps(localPlayerData);

            // SHOP
            shopControl = InstanceFinder.Find<GUI_shop>();
            // The shop is initialized with the current settings and the layout divisor, then the
            // last played profile is preselected.
            shopControl.Initialize(gameSettings, boxSideDiv);
            // Falls back to row 0 if the last played name is no longer in the list.
            selectionIndexArcade = GetPlayerDataListIndexForLastGame(gameSettings.lastGamePlayed);

            // Initialize StartMenu
            guiStartMenuActive = true;

            // GPG initialize data && handshake
            if (Social.localUser.authenticated) {
                // When signed in, settings, stash and every profile are saved again after the name
                // is recorded. What FileIO does beyond the local write depends on FileIO.
                gpgSignedIn = true;
                gpgLocalUserName = Social.localUser.userName;
                FileIO.SaveGameSettings(gameSettings);
                FileIO.SaveStash(FileIO.LoadStash());

                foreach (var playerItem in localPlayerData) { FileIO.SaveArcadeGame(playerItem); }
            } else {
                Debug.Log("not signed in to GooglePlayGames");
            }
        }

        // An open info panel swallows input until the next mouse release closes it.
        if (infoActive) {
            if (Input.GetMouseButtonUp(0)) { infoActive = false; }
        } else if (startGameMode) {
            // The 0.1 s wait lets the frame that set startGameMode finish before the loading
            // screen appears.
            if (Time.time - timestamp > 0.1f) {
                startGameMode = false;
                guiStartMenuActive = false;
                goLoadingScreen.SetActive(true);
                goLoading.SetActive(true);
                // The game scene learns which profile to run through gameToPlay, so it must be
                // saved before the scene load starts.
                gameSettings.gameToPlay = selectedArcadePlayer;
                FileIO.SaveGameSettings(gameSettings);
                StartCoroutine(asyncLoad("game"));
            }
        } else if (deleteModeActive) {
            // finished delete
            if ((Time.time - deleteModeStartTime) > deleteModeDuration) {
                texDelButton = texBtDeleteOff;
                deleteModeActive = false;
                FileIO.DeleteFileData(localPlayerData[selectionIndexArcade].player_name + ".hgp");
                FileIO.DeletePinUp(localPlayerData[selectionIndexArcade].player_name);
                localPlayerData.RemoveAt(selectionIndexArcade);
                arcadePinUp.RemoveAt(selectionIndexArcade);
                // Selection resets to row 0 because the deleted index may now be past the end of
                // the list.
                selectionIndexArcade = 0;
                thisAudioInterface.clip = deleteGame;
                thisAudioInterface.Play();
            } else if (Input.GetMouseButtonUp(0)) {
                // cancelled delete
                texDelButton = texBtDeleteOff;
                // Releasing early cancels the delete and leaves the profile untouched.
                deleteModeActive = false;
            }
        } else if (Input.GetMouseButtonDown(0) && guiStartMenuActive && guiButtonsActive) {
            // Presses are only handled while the menu is active and buttons are enabled.
            // rectDeleteButton is compared in GUI coordinates, hence mousePosGUI.
            if (rectDeleteButton.Contains(mousePosGUI())) {
                deleteModeActive = true;
                deleteModeStartTime = Time.time;
                texDelButton = texBtDeleteOn;
                thisAudioInterface.clip = buttonClick;
                thisAudioInterface.Play();
            } else if (new Rect(Screen.width - boxSide, 0, boxSide, boxSide).Contains(mousePosGUI())) {
                // The top-right square of side boxSide is the info button; OnGUI draws the panel
                // while infoActive is set.
                infoActive = true;
            }
        }
    }

    void UpdateFreeGiftDate() {
        // An array longer than one entry per eShowAdType is replaced and both free-gift counters reset.
        // Otherwise each counter resets once 12 hours have passed since its last ad time.
        if (gameSettings.showAdLastTime.Length > eShowAdTypeNames.Length) {
            // The new array has one entry per eShowAdType, and only the first two entries are
            // stamped with the current time.
            gameSettings.showAdLastTime = new DateTime[eShowAdTypeNames.Length];
            gameSettings.showAdLastTime[0] = DateTime.Now;
            gameSettings.showAdLastTime[1] = DateTime.Now;
            gameSettings.freeSoulpointsIndex = 0;
            gameSettings.freeTreasureIndex = 0;
        } else {
            // For example, an ad last shown at 08:00 lets freeSoulpointsIndex reset after 20:00 on
            // the same day.
            if (gameSettings.freeSoulpointsIndex > 0 && DateTime.Now > gameSettings.showAdLastTime[0].AddHours(12f)) { gameSettings.freeSoulpointsIndex = 0; }
            if (gameSettings.freeTreasureIndex > 0 && DateTime.Now > gameSettings.showAdLastTime[1].AddHours(12f)) { gameSettings.freeTreasureIndex = 0; }
        }
    }

    /// <summary>
    /// Sums the game and vid1 soulpoint lists, treating a null list or null settings as 0. Used
    /// only for log output here.
    /// </summary>
    int GetSoulpointsFromSettingsData(GameSettings data) {
        int res = 0;
        if (data != null) {
            if (data.spEarned.game != null) { foreach (int item in data.spEarned.game) { res += item; } }
            if (data.spEarned.vid1 != null) { foreach (int item in data.spEarned.vid1) { res += item; } }
        }
        return res;
    }

    /// <summary>
    /// The load path used after the statement screen and when the user skips a slow load. Each step
    /// waits 0.6 s so the overlay can show its progress message, and the whole run takes about 6 s.
    /// </summary>
    IEnumerator LoadLocalData() {
        Debug.Log("###########################");
        Debug.Log("First Start (not signed in or offline)");
        // loadDataPending is set before the first yield, so Update and the skip button cannot
        // start a second run in the meantime.
        loadDataMessage = "Cannot connected to GooglePlayGames";
        loadDataPending = true;
        yield return null;

        // PREFERENCES load from local
        loadDataMessage = keyword.loadSettings;
        gameSettings = FileIO.LoadGameSettings();
        // Yields only pace the overlay. The data is already loaded synchronously on the line
        // before.
        yield return new WaitForSeconds(0.6f);

        // As in Start, a missing file gives defaults, and a loaded file is repaired by
        // CheckGameSettings before it is used.
        if (gameSettings == null) {
            gameSettings = CreateDefaultGameSettings();
            Debug.Log("local GameSettings NOT found, create default");
        } else {
            Debug.Log("local GameSettings before Check: " + GetSoulpointsFromSettingsData(gameSettings) + " soulpoints");
            gameSettings = CheckGameSettings(gameSettings);
            Debug.Log("local GameSettings after Check: " + GetSoulpointsFromSettingsData(gameSettings) + " soulpoints");
        }
        // The free-gift timers are refreshed after the repair, so showAdLastTime is known to be
        // non-null.
        UpdateFreeGiftDate();
        FileIO.SaveGameSettings(gameSettings);
        loadDataMessage = keyword.loadedSettings;
        yield return new WaitForSeconds(0.6f);

        // STASH load from local
        loadDataMessage = keyword.loadStash;
        // A missing stash is replaced by an empty one and saved, so a stash file exists
        // afterwards.
        stashData = FileIO.LoadStash();
        yield return new WaitForSeconds(0.6f);
        if (stashData == null) {
            stashData = CreateEmptyStashData();
            Debug.Log("local StashData NOT found, create default");
        }
        FileIO.SaveStash(stashData);
        loadDataMessage = keyword.loadedStash;
        yield return new WaitForSeconds(0.6f);

        // PLAYER GAMES load from local
        loadDataMessage = keyword.loadPlayer;
        yield return new WaitForSeconds(0.6f);
        // The shop is looked up before ComparePlayerData and initialized later, because soulpoint
        // recovery below needs GetSoulpointsFromLevelCap.
        shopControl = InstanceFinder.Find<GUI_shop>();
        localPlayerData = new List<ArcadeData>();
        localPlayerData.AddRange(FileIO.LoadAllArcadeGames());
        yield return new WaitForSeconds(0.6f);
        // Merges, repairs and sorts the profiles and sets minLevelCap, which the recovery step
        // below reads.
        ComparePlayerData();

        // determine if PlayerData or FirstStart
        yield return new WaitForSeconds(0.6f);
        // Any surviving profile marks the settings as alreadyPlayed, which also unlocks the shop
        // button in OnGUI.
        if (localPlayerData != null && localPlayerData.Count > 0) {
            Debug.Log("PlayerData found: " + localPlayerData.Count + ", with minLevelCap: " + minLevelCap);
            gameSettings.alreadyPlayed = true;
            // If no game soulpoints are stored but the profiles imply a level cap from 9 to 99,
            // the shop converts that cap into soulpoints and one entry is added.
            if (gameSettings.spEarned.game.Count == 0 && minLevelCap > 8 && minLevelCap <= 99) { // recover soulpoints
                Debug.Log("fix soulpoints from minLevelCap: " + minLevelCap);
                int sp = shopControl.GetSoulpointsFromLevelCap(minLevelCap);
                gameSettings.spEarned.game.Add(sp);
                Debug.Log("soulpoints recovered: " + sp);
            }
            Debug.Log("create PinUps");
            // Pinups are only built when profiles exist; with none, arcadePinUp keeps its previous
            // value, but OnGUI reads it only when profiles exist.
            arcadePinUp = CreatePinUps(localPlayerData);
            selectionIndexArcade = GetPlayerDataListIndexForLastGame(gameSettings.lastGamePlayed);
            yield return null;
        } else {
            Debug.Log("PlayerData NOT found");
        }
        // The shop is initialized after the soulpoint recovery so it sees the added entry.
        shopControl.Initialize(gameSettings, boxSideDiv);
        loadDataMessage = keyword.finalizing;
        yield return new WaitForSeconds(0.6f);

        // Initialize StartMenu
        guiStartMenuActive = true;
        // Clearing setupDataFirstStart hides the loading overlay, and clearing loadDataPending
        // allows a later restart through the skip button.
        setupDataFirstStart = false;
        loadDataPending = false;
        // The analytics event is sent only when no profile was found and the player has never
        // played.
        if (!gameSettings.alreadyPlayed) { Analytics.CustomEvent("defloration"); }
        Debug.Log("load local Data completed");
        // Owned purchases are restored last, after the settings the shop depends on are ready.
        PayHelper.Instance.StartOwnedPurchases();
    }

    /// <summary>
    /// Signed-in variant of LoadLocalData. It uses 0.3 s steps and runs CompareSettingsData and
    /// CompareStashData so cloud copies can win. It expects cloudSettings, cloudStashData and
    /// cloudPlayerData to be set before it starts.
    /// </summary>
    IEnumerator LoadWithCloudData() {
        Debug.Log("###########################");
        Debug.Log("First Start (signed in or online)");
        loadDataPending = true;
        // PREFERENCES load from local
        loadDataMessage = keyword.loadSettings;
        // Only local settings are read here. CompareSettingsData then chooses between
        // localSettings and cloudSettings.
        localSettings = FileIO.LoadGameSettings();
        yield return new WaitForSeconds(0.3f);

        // compare SettingsData
        gameSettings = CompareSettingsData();
        yield return new WaitForSeconds(0.3f);
        // CompareSettingsData falls back to defaults rather than null, so the repair-and-save
        // branch is the one taken.
        if (gameSettings != null) {
            gameSettings = CheckGameSettings(gameSettings);
            // Save updates from opening app
            FileIO.SaveGameSettings(gameSettings);
            loadDataMessage = keyword.loadedSettings;
            Debug.Log("GameSettings: " + GetSoulpointsFromSettingsData(gameSettings) + " soulpoints");
        } else {
            loadDataMessage = "gamesettings not found";
        }
        // Runs after CheckGameSettings has made sure showAdLastTime is present.
        UpdateFreeGiftDate();
        yield return new WaitForSeconds(0.3f);

        // STASH load from local
        loadDataMessage = keyword.loadStash;
        yield return new WaitForSeconds(0.3f);
        // The local stash is read into localStashData, and CompareStashData chooses the stash that
        // is used.
        localStashData = FileIO.LoadStash();
        yield return new WaitForSeconds(0.3f);

        // compare StashData
        stashData = CompareStashData();
        yield return new WaitForSeconds(0.3f);
        // The chosen stash is saved only when it is not null.
        if (stashData != null) { FileIO.SaveStash(stashData); }
        loadDataMessage = keyword.loadPlayer;
        yield return new WaitForSeconds(0.3f);
        shopControl = InstanceFinder.Find<GUI_shop>();
        localPlayerData = new List<ArcadeData>();
        localPlayerData.AddRange(FileIO.LoadAllArcadeGames());
        yield return new WaitForSeconds(0.3f);

        // Merges the local profiles read above with cloudPlayerData, which must already hold the
        // cloud list when signed in.
        ComparePlayerData();
        yield return new WaitForSeconds(0.3f);

        // determine if PlayerData or FirstStart
        if (localPlayerData != null && localPlayerData.Count > 0) {
            Debug.Log("PlayerData found: " + localPlayerData.Count + ", with minLevelCap: " + minLevelCap);
            gameSettings.alreadyPlayed = true;
            // Same soulpoint recovery as in LoadLocalData, bounded to level caps 9 to 99.
            if (gameSettings.spEarned.game.Count == 0 && minLevelCap > 8 && minLevelCap <= 99) { // recover soulpoints
                Debug.Log("fix soulpoints from minLevelCap: " + minLevelCap);
                int sp = shopControl.GetSoulpointsFromLevelCap(minLevelCap);
                gameSettings.spEarned.game.Add(sp);
                Debug.Log("soulpoints recovered: " + sp);
            }
            arcadePinUp = CreatePinUps(localPlayerData);
            loadDataMessage = "player-pinups created";
            selectionIndexArcade = GetPlayerDataListIndexForLastGame(gameSettings.lastGamePlayed);
            yield return null;
        } else {
            Debug.Log("PlayerData NOT found");
        }
        // The shop is initialized after recovery so its soulpoint totals include the recovered
        // entry.
        shopControl.Initialize(gameSettings, boxSideDiv);
        yield return new WaitForSeconds(0.3f);

        // Initialize StartMenu
        guiStartMenuActive = true;
        // Clearing these flags ends the loading overlay and re-enables the menu.
        setupDataFirstStart = false;
        loadDataPending = false;
        // Unlike LoadLocalData, this path does not start owned-purchase restoration.
        if (!gameSettings.alreadyPlayed) { Analytics.CustomEvent("defloration"); }
    }

    /// <summary>
    /// Converts the mouse position to GUI space. Input.mousePosition has its origin at the bottom
    /// left and GUI at the top left, so y is flipped: on a 1080-pixel screen, mouse y 1000 becomes
    /// GUI y 80.
    /// </summary>
    public Vector2 mousePosGUI() {
        Vector3 wMPos = Input.mousePosition;
        return new Vector2(wMPos.x, Screen.height - Input.mousePosition.y);
    }

    /// <summary>
    /// Downloads the language file for selectedLanguage, retries with the Chinese file if that
    /// fails, and parses it on success. It ends the intro with SkipIntro whether or not any file
    /// loaded.
    /// </summary>
    IEnumerator LoadLanguage() {
        WWW www = new WWW(Localization.GetLanguagePath(selectedLanguage));
        yield return www;
        // A non-empty error string means the request failed, so the Chinese file is requested
        // instead.
        if (!String.IsNullOrEmpty(www.error)) {
            www = new WWW(Localization.GetLanguagePath(SystemLanguage.Chinese));
            yield return www;
        }
        if (String.IsNullOrEmpty(www.error)) {
            // Splits on both newline characters and drops empty entries, so files with either line
            // ending give one array item per text line.
            string[] data = www.text.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            Localization.ParseLocalization(data);
        }
        // SkipIntro translates the keywords, so it must run after ParseLocalization for the new
        // language to take effect.
        SkipIntro();
    }

    /// <summary>
    /// Ends the intro. It translates all keywords, swaps to the menu music and starts either the
    /// statement screen (first launch) or the return-to-menu reload.
    /// </summary>
    public void SkipIntro() {
        TranslateKeywords();
        // The GPG user name starts as the translated default; the signed-in branch in Update
        // replaces it with the real user name.
        gpgLocalUserName = keyword.defaultNameGPG; // timeout with no reponse from soc.loc.user
        guiIntro = false;
        // The text field starts with the default name, and the start button stays disabled until
        // the player types something else.
        selectedArcadePlayer = keyword.defaultNewPlName;
        InstanceFinder.Find<CameraPilot>().StopFlight();
        thisAudioMusic.clip = clipMenuLoop;
        if (!audioMuted) { thisAudioMusic.Play(); }
        // firstSession decides whether OnGUI shows the statement screen or Update runs the
        // setupDataStartMenu reload.
        if (firstSession) {
            guiStatement = true;
            agreeStartTime = Time.time;
        } else {
            setupDataStartMenu = true;
            loadDataStartTime = Time.time;
        }
    }

    /// <summary>
    /// Adds a line to the on-screen message list. A line equal to an existing one, compared before
    /// any "§" suffix, is not added again; its "§n" counter is raised instead.
    /// </summary>
    public void AddMessagePrompt(string newText, bool warning = false) {
        // Warnings are wrapped in a color tag before the duplicate check, so a warning and a plain
        // message with the same text count separately.
        if (warning) { newText = "<color=#cc3300>" + newText + "</color>"; }
        int multiplyerIndex = -1;
        for (int i = 0; i < messagePrompter.Count; i++) {
            string aItem = messagePrompter[i];
            // Only a "§" after position 0 counts as a counter suffix. A line starting with "§" is
            // compared whole.
            if (aItem.IndexOf("§") > 0) { aItem = aItem.Substring(0, aItem.IndexOf("§")); }
            if (aItem == newText) { multiplyerIndex = i; break; }
        }
        if (multiplyerIndex >= 0) {
            string aItem = messagePrompter[multiplyerIndex];
            // The first repeat appends "§1" and then adds one. For example, "gpg" becomes "gpg§2",
            // and a third call gives "gpg§3".
            if (aItem.IndexOf("§") <= 0) { aItem += "§1"; }
            // int.Parse reads everything after the first "§", so that text must be a plain number.
            aItem = aItem.Substring(0, aItem.IndexOf("§") + 1) + (int.Parse(aItem.Substring(aItem.IndexOf("§") + 1)) + 1).ToString();
            messagePrompter[multiplyerIndex] = aItem;
        } else {
            messagePrompter.Add(newText);
        }
        // The time of the last add is what MessagePrompter waits 15 s from before it starts
        // dropping lines.
        messagePrompterLastStartTime = Time.time;
    }

    /// <summary>
    /// Called from Start and from the skip button. Saves a changed language choice, then starts
    /// LoadLanguage, which ends the intro.
    /// </summary>
    public void FinishIntro() {
        // Only a language that differs from the stored one is saved.
        if (gameSettings.selectedLanguage != selectedLanguage) {
            // switch and save input selection
            gameSettings.selectedLanguage = selectedLanguage;
            FileIO.SaveGameSettings(gameSettings);
        }
        StartCoroutine(LoadLanguage());
    }

    /// <summary>
    /// Reverses Encrypt: parses hex, subtracts add, divides by multi with integer division. An
    /// empty or null string gives 0. For example, "10E1" with 1234 and 4321 gives (4321 - 4321) /
    /// 1234 = 0.
    /// </summary>
    int Decrypt(string value, int multi, int add) {
        if (String.IsNullOrEmpty(value)) { return 0; }
        return (int.Parse(value, System.Globalization.NumberStyles.HexNumber) - add) / multi;
    }

    /// <summary>
    /// Stores value * multi + add as uppercase hex. For example, 5 with 1234 and 4321 gives 10491,
    /// written "28FB"; 0 gives 4321, written "10E1".
    /// </summary>
    string Encrypt(int value, int multi, int add) {
        return ((value * multi) + add).ToString("X");
    }

    /// <summary>
    /// Draws every GUI stage in a fixed order: intro, statement, loading overlay, mute button,
    /// start menu, version-reset notice, mode dialog. Later stages draw on top of earlier ones in
    /// the same frame.
    /// </summary>
    void OnGUI() {
        // The custom skin is assigned on every call because the font-size changes below write into
        // the shared skin's styles.
        GUI.skin = guiSkinIblis;
        GUI.depth = (int)eGUIDepth.startMenuPanel;

        // Nothing is drawn while the shop overlay is active, matching the early return in Update.
        if (shopControl != null && shopControl.isActive) { return; }

        if (guiIntro) {
            // The skip button appears 3 s after the camera flight started, and is hidden while the
            // language grid is open.
            if (Time.time - camflightStartTime > 3f && !editLanguage) {
                GUI.color = Color.white;
                if (GUI.Button(new Rect(Screen.width / 2 - boxSide, Screen.height - boxSide, 2f * boxSide, boxSide), texBtSkipIntro, "button")) {
                    FinishIntro();
                    PlaySfx("click");
                }
            }

            GUI.color = Color.white;
            // Font sizes scale with boxSide, for example 0.26 * 135 = 35 px on a 1080-pixel-high
            // 16:9 screen.
            GUI.skin.customStyles[(int)eGUIStyle.boldRight].fontSize = (int)(boxSide * 0.26f);
            // Collapsed picker: current flag plus a large transparent button that opens the grid.
            if (editLanguage == false) {
                GUI.Label(new Rect((Screen.width - 1f * boxSide), 0.3f * boxSide, 0, 0), localizationText[languageIndex], "bold_right");
                GUI.DrawTexture(new Rect(Screen.width - boxSide, 0f, boxSide, boxSide), texLocalizationBt[languageIndex]);
                GUI.DrawTexture(new Rect(Screen.width - boxSide, 0f, boxSide, boxSide), texLocalizationActive);
                GUI.DrawTexture(new Rect(Screen.width - (2f * boxSide), boxSide, 2f * boxSide, boxSide), texBtChangeLanguage);
                if (GUI.Button(new Rect(Screen.width - (2f * boxSide), 0f, 2f * boxSide, 2f * boxSide), texBtTrans256, "button")) {
                    editLanguage = true;
                    PlaySfx("click");
                }
            } else {
                // The grid is drawn on a black backdrop that reaches further left for each extra
                // column.
                GUI.color = new Color(1f, 1f, 1f, 0.8f);
                // Each column is 3 boxSide wide, and the count of extra columns is
                // availableLanguages.Count / 8 using integer division.
                GUI.DrawTexture(new Rect(Screen.width - (2.5f * boxSide) - ((availableLanguages.Count / 8) * 3 * boxSide), 0f, Screen.width, Screen.height), texBlack);
                GUI.color = Color.white;
                // Languages are laid out in columns of 8. With 10 languages, column 0 holds
                // entries 0 to 7 and column 1 holds 8 and 9, moved 3 boxSide left and back up by 8
                // rows.
                for (int i = 0; i <= (availableLanguages.Count / 8); i++) {
                    for (int j = i * 8; j < Mathf.Min((i * 8) + 8, availableLanguages.Count); j++) {
                        // The selected language is drawn in full color with the active border; the
                        // others are grey with the inactive border.
                        if (selectedLanguage == availableLanguages[j]) {
                            GUI.color = Color.white;
                            localizationBorder = texLocalizationActive;
                        } else {
                            GUI.color = Color.grey;
                            localizationBorder = texLocalizationInactive;
                        }
                        GUI.Label(new Rect(Screen.width - (1f * boxSide) - (i * 3 * boxSide), (boxSide * j) + (0.3f * boxSide) - (i * 8 * boxSide), 0, 0), localizationText[j],
                                "bold_right");
                        GUI.DrawTexture(new Rect(Screen.width - boxSide - (i * 3 * boxSide), (boxSide * j) - (i * 8 * boxSide), boxSide, boxSide), texLocalizationBt[j]);
                        GUI.DrawTexture(new Rect(Screen.width - boxSide - (i * 3 * boxSide), (boxSide * j) - (i * 8 * boxSide), boxSide, boxSide), localizationBorder);
                        // Entries whose label ends in "(0%)" get no button, so they cannot be
                        // selected.
                        if (!localizationText[j].EndsWith("(0%)"))
                            if (GUI.Button(new Rect(Screen.width - boxSide - (i * 3 * boxSide), (boxSide * j) - (i * 8 * boxSide), boxSide, boxSide), texBtTrans256, "button")) {
                                editLanguage = false;
                                selectedLanguage = availableLanguages[j];
                                languageIndex = j;
                                PlaySfx("click");
                            }
                    }
                }
            }
        }

        // The early-access statement shown once per first launch. Agreeing starts the first-start
        // data load.
        if (guiStatement) {
            GUI.color = new Color(1f, 1f, 1f, 0.8f);
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), texBlack);
            GUI.color = Color.white;
            GUI.DrawTexture(rectMessageWindow, texMessage);
            GUI.color = Color.white;
            GUI.DrawTexture(rectNewsPic, texNewsPic);
            GUI.skin.customStyles[(int)eGUIStyle.brownHeaderCenter].fontSize = (int)(boxSide * fontSizeHeaderText);
            GUI.color = colorStandardText;
            GUI.Label(rectMessageHeader, "<color=#33ccff>" + keyword.eaHeader + "</color>", "bold_center");
            GUI.skin.customStyles[(int)eGUIStyle.normalLeft].fontSize = (int)(boxSide * fontSizeStandardText);
            GUI.Label(rectMessageText, keyword.eaText, "normal_left");

            GUI.skin.customStyles[(int)eGUIStyle.brownHeaderCenter].fontSize = (int)(boxSide * fontSizeLinkText);

            GUI.color = Color.white;
            // The agree button appears only 3 s after the statement opened.
            if (Time.time - agreeStartTime > 3f) {
                GUI.color = Color.white;
                if (GUI.Button(rectMessageButton, texBtAgree, "button")) {
                    Debug.Log("http://updates.example/update/" + gameSettings.selectedLanguage.ToString().ToLower() + ".txt");
                    PlaySfx("click");
                    guiStatement = false;
                    setupDataFirstStart = true;
                    loadDataStartTime = Time.time;
                }
            } else {
                GUI.color = Color.gray;
                GUI.skin.customStyles[(int)eGUIStyle.normalCenter].fontSize = (int)(boxSide * fontSizeStandardText);
                // Until then a row of dots grows at 4 per second, for example 8 dots after 2 s.
                string counter = new string('•', (int)((Time.time - agreeStartTime) * 4f));
                GUI.Label(rectAcceptCounter, counter, "normal_center");
            }
        }

        // Loading overlay, drawn for both the first-start and the return-to-menu load.
        if (setupDataFirstStart || setupDataStartMenu) {
            GUI.color = Color.white;
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), texBlack);
            GUI.DrawTexture(new Rect(Screen.width / 2 - 5f * boxSide, Screen.height / 2 - 1f * boxSide, 10f * boxSide, 2f * boxSide), texMessage);
            GUI.skin.customStyles[(int)eGUIStyle.brownHeaderCenter].fontSize = (int)(boxSide * fontSizeHeaderText);
            GUI.color = colorStandardText;

            // Seconds since loading began; agreeing on the statement and SkipIntro set
            // loadDataStartTime.
            float loadTime = Time.time - loadDataStartTime;

            // Countdown from 10 formatted with no decimals, for example "(7)" after about 3 s.
            // Past 10 s it shows negative numbers.
            string datamessage = "(" + (10f - loadTime).ToString("0") + ") <color=#33ccff>" + loadDataMessage + "</color>";
            GUI.Label(new Rect(Screen.width / 2, Screen.height / 2 - 0.7f * boxSide, 0, 0), datamessage, "bold_center");

            // The dot count pulses between 4 and 12 as the sine moves between -1 and 1.
            string counter = new string('•', (int)((Mathf.Sin(Time.time * 10) + 2f) * 4));
            GUI.skin.customStyles[(int)eGUIStyle.normalCenter].fontSize = (int)(boxSide * fontSizeStandardText);
            GUI.Label(new Rect(Screen.width / 2, Screen.height / 2, 0, 0), counter, "normal_center");

            // After 10 s, and only when no load is running, a skip button restarts the data load
            // with LoadLocalData.
            if (loadTime > 10f && !loadDataPending) {
                if (GUI.Button(new Rect(Screen.width / 2 - boxSide, Screen.height / 2 + 2f * boxSide, 2f * boxSide, boxSide), texBtGPGskip, "button")) {
                    Debug.Log("**********************************");
                    Debug.Log("User-Interrupt loading from cloud!");
                    Debug.Log("SettingsData found: " + loadDataSettingsCompleted);
                    Debug.Log("StashData found: " + loadDataStashCompleted);
                    Debug.Log("PlayerData to load: " + cloudPlayerDataCount);
                    StartCoroutine(LoadLocalData());
                }
            }
        }

        // SOUND
        if (audioMuted) {
            // The mute button toggles by pausing the music source rather than stopping it, so
            // music resumes where it left off. The click sound is played directly, bypassing
            // PlaySfx.
            GUI.color = Color.white;
            if (GUI.Button(new Rect(0f, 0f, boxSide, boxSide), texUnMuteAudio, "button")) {
                thisAudioMusic.UnPause();
                thisAudioInterface.clip = buttonClick;
                thisAudioInterface.Play();
                audioMuted = false;
            }
        } else {
            GUI.color = Color.white;
            if (GUI.Button(new Rect(0f, 0f, boxSide, boxSide), texMuteAudio, "button")) {
                thisAudioMusic.Pause();
                thisAudioInterface.clip = buttonClick;
                thisAudioInterface.Play();
                audioMuted = true;
            }
        }

        // STARTMENU
        if (guiStartMenuActive) {
            // Start menu: logo, version, shop state, profile table, selected portrait, new-profile
            // entry and info panel.
            GUI.color = Color.white;
            GUI.DrawTexture(rectHereticGods, texGameLogo);

            GUI.color = colorVersion;
            GUI.skin.customStyles[(int)eGUIStyle.brownHeaderCenter].fontSize = (int)(fontSizeVersion * boxSide);
            GUI.Label(rectVersion, keyword.eaVersion, "bold_center");

            GUI.skin.customStyles[(int)eGUIStyle.arcadeNewGameLabel].fontSize = (int)(fontsizePortraitLvl * boxSide);
            // The shop button and soulpoint info are shown only for players who have played before
            // and are not VIP.
            if (gameSettings.alreadyPlayed && !shopControl.IsVip()) {
                GUI.color = Color.white;
                if (guiButtonsActive && GUI.Button(new Rect(1f * boxSide, 0f, 2f * boxSide, boxSide), texBtShop, "button")) {
                    PlaySfx("click");
                    shopControl.InitShop(eShopFrom.startMenue, 0f);
                }
                // The level cap line is shown once any soulpoints exist. The second line becomes
                // the maxed-out text when the cap reaches maxCap + startCap.
                if (shopControl.GetSoulpoints(false) > 0) {
                    GUI.color = colorFinished;
                    GUI.Label(new Rect(0.1f * boxSide, 1f * boxSide, 0, 0), String.Format(keyword.levelCap, shopControl.shopInfo.levelCap), "bold_left");
                    if (shopControl.shopInfo.levelCap >= basePlayerStats.maxCap + basePlayerStats.startCap) {
                        GUI.Label(new Rect(0.1f * boxSide, 1.3f * boxSide, 0, 0), keyword.maxedOut, "bold_left");
                    } else {
                        GUI.Label(new Rect(0.1f * boxSide, 1.3f * boxSide, 0, 0), String.Format(keyword.soulpoints, shopControl.shopInfo.soulpoints), "bold_left");
                    }
                }
            }
            // VIP players get the VIP label in the place where the level cap line otherwise goes.
            if (shopControl.IsVip()) {
                GUI.color = colorFinished;
                GUI.Label(new Rect(0.1f * boxSide, 1f * boxSide, 0, 0), keyword.vipMember, "bold_left");
            }

            GUI.skin.customStyles[(int)eGUIStyle.brownHeaderCenter].fontSize = (int)(fontsizeHeaderText * boxSide);
            GUI.color = colorHeaderText;
            GUI.Label(new Rect(posHeaderLevel * boxSide, posHeaderHeight * boxSide, 0, 0), keyword.levelShort, "bold_center");
            GUI.Label(new Rect(posHeaderName * boxSide, posHeaderHeight * boxSide, 0, 0), keyword.nameText, "bold_center");
            GUI.Label(new Rect(posHeaderStage * boxSide, posHeaderHeight * boxSide, 0, 0), keyword.stage, "bold_center");
            GUI.Label(new Rect(posHeaderArenaScore * boxSide, posHeaderHeight * boxSide, 0, 0), keyword.arenaName, "bold_center");

            GUI.skin.customStyles[(int)eGUIStyle.headerLeft].fontSize = (int)(fontsizeHighscoreText * boxSide);
            GUI.skin.customStyles[(int)eGUIStyle.normalLeft].fontSize = (int)(fontsizeHighscoreInfo * boxSide);
            GUI.skin.customStyles[(int)eGUIStyle.arcadeNewGameLabel].fontSize = (int)(fontsizeHighscoreNumber * boxSide);
            GUI.skin.customStyles[(int)eGUIStyle.boldRight].fontSize = (int)(fontsizeHighscoreNumber * boxSide);
            // Always 10 rows. Rows past the profile count show a placeholder, with the first empty
            // row showing the no-saves text.
            for (int i = 0; i < 10; i++) {
                // The null check is for frames before the first load has assigned localPlayerData.
                if (localPlayerData != null && localPlayerData.Count > i) {
                    // The selection highlight is hidden while a delete is in progress, when the
                    // delete bar is drawn instead.
                    if (i == selectionIndexArcade && !deleteModeActive) {
                        GUI.color = colorHighlight;
                        // Row y is posHighScoreHeight plus posHighScoreLineHeight per row index,
                        // in boxSide units. The extra 1.01 factor moves the highlight down
                        // slightly.
                        GUI.DrawTexture(new Rect(0.1f * boxSide, (posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide) * 1.01f, Screen.width * 0.55f,
                                0.5f * boxSide), texSelectionHighlight);
                    }

                    GUI.color = Color.white;
                    GUI.DrawTexture(new Rect(posHighScoreDifficulty * boxSide, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, 0.5f * boxSide, 0.5f * boxSide),
                            texIconDifficulty[(int)localPlayerData[i].difficulty]);
                    GUI.Label(new Rect(posHighScoreLvl * boxSide, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, 0, 0), string.Format("{0}", localPlayerData[i].player_lvl), "bold_right");
                    GUI.Label(new Rect(posHighScoreName * boxSide, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, 0, 0), localPlayerData[i].player_name, "bold_left");
                    // Profiles at stageIndex 15 or above get the finished color for their stage
                    // number, which is shown 1-based.
                    if (localPlayerData[i].stageIndex < 15) {
                        GUI.color = Color.white;
                    } else {
                        GUI.color = colorFinished;
                    }
                    GUI.Label(new Rect(posHighScoreStage * boxSide, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, 0, 0), string.Format("{0}",
                            localPlayerData[i].stageIndex + 1), "bold_right");
                    // Missing arena values are filled in with an encoded 0 before decoding, so
                    // Decrypt gets a valid string.
                    if (string.IsNullOrEmpty(localPlayerData[i].a_hSc)) { localPlayerData[i].a_hSc = Encrypt(0, 1234, 4321); }
                    // The constants here must match the ones used when the values were encoded.
                    int a_hSc = Decrypt(localPlayerData[i].a_hSc, 1234, 4321);
                    if (string.IsNullOrEmpty(localPlayerData[i].a_hSt)) { localPlayerData[i].a_hSt = Encrypt(0, 1253, 1234); }
                    int a_hSt = Decrypt(localPlayerData[i].a_hSt, 1253, 1234);
                    // The arena column is drawn only for a positive score, as the score with
                    // thousands separators followed by the 1-based stage, for example "12,500/3".
                    if (a_hSc > 0) {
                        GUI.color = Color.white;
                        GUI.Label(new Rect(posArenaScore * boxSide, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, 0, 0), string.Format("{0:##,#}/{1:0}",
                                a_hSc, (a_hSt + 1)), "bold_right");
                    }
                    // Each row is an invisible button that selects the profile, but only while no
                    // delete is running and buttons are enabled.
                    if (!deleteModeActive) {
                        if (guiButtonsActive && GUI.Button(new Rect(0f, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, Screen.width * 0.52f,
                                posHighScoreLineHeight * boxSide), "", "button")) {
                            selectionIndexArcade = i;
                            PlaySfx("click");
                        }
                    } else if (i == selectionIndexArcade) {
                        // During a delete, the selected row shows a bar whose width grows with the
                        // elapsed share of deleteModeDuration, for example 60% of 0.6 screen width
                        // after 1.2 s of 2.
                        GUI.color = colorDelBG;
                        GUI.DrawTexture(new Rect(0.1f * boxSide, (posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide) * 1.01f, Screen.width * 0.6f,
                                posHighScoreLineHeight * boxSide * 1.05f), texSelectionDelBG);
                        GUI.color = colorDelNRG;
                        GUI.DrawTexture(new Rect(0.1f * boxSide, (posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide) * 1.01f,
                                Screen.width * 0.6f * ((Time.time - deleteModeStartTime) / deleteModeDuration), posHighScoreLineHeight * boxSide * 1.05f), texSelectionDelNRG);
                        GUI.color = colorDelFrame;
                        GUI.DrawTexture(new Rect(0.1f * boxSide, (posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide) * 1.01f, Screen.width * 0.6f,
                                posHighScoreLineHeight * boxSide * 1.05f), texSelectionDelFrame);

                        GUI.skin.customStyles[(int)eGUIStyle.arcadeNewGameLabel].fontSize = (int)(boxSide * fontsizeHighscoreNumber);
                        GUI.color = Color.white;
                        GUI.Label(new Rect(posHighScoreName * boxSide, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, 0, 0), keyword.holdToDelete + " <" +
                                localPlayerData[i].player_name + ">", "header_left");
                    }
                } else {
                    // Empty rows are drawn in grey.
                    GUI.color = Color.grey;
                    // The first empty row shows the no-saves text, and later ones show dashes.
                    if (i == 0) {
                        GUI.Label(new Rect(posHighScoreName * boxSide, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, 0, 0), keyword.noSaveGames, "header_left");
                    } else {
                        GUI.Label(new Rect(posHighScoreName * boxSide, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, 0, 0), "----------", "header_left");
                    }
                }
            }

            // The portrait panel and continue button exist only when profiles do.
            if (localPlayerData != null && localPlayerData.Count > 0) {
                GUI.color = Color.white;
                // Portrait and row share selectionIndexArcade, which relies on CreatePinUps having
                // sorted localPlayerData in the same order.
                if (arcadePinUp[selectionIndexArcade] != null) {
                    GUI.DrawTexture(rectArcadePortraitBG, arcadePinUp[selectionIndexArcade]);
                }
                // The pulsing "play" hint fades between alpha 0 and 1 three times per 2π seconds.
                if (guiButtonsActive && !deleteModeActive) {
                    GUI.color = new Color(1f, 1f, 1f, ((Mathf.Sin(Time.time * 3f) + 1f) / 2f));
                    GUI.skin.customStyles[(int)eGUIStyle.brownHeaderCenter].fontSize = (int)(fontsizePortraitInfo * boxSide);
                    GUI.Label(rectArcadePortraitText, keyword.portraitPlay, "bold_center");
                }
                GUI.color = Color.yellow;
                GUI.skin.customStyles[(int)eGUIStyle.brownHeaderLeft].fontSize = (int)(fontsizePortraitText * boxSide);
                GUI.Label(rectArcadePortraitName, localPlayerData[selectionIndexArcade].player_name, "header_center");
                GUI.color = Color.white;
                GUI.skin.customStyles[(int)eGUIStyle.normalCenter].fontSize = (int)(fontsizePortraitLvl * boxSide);
                GUI.Label(rectArcadePortraitLvl, string.Format(keyword.portraitLevel, localPlayerData[selectionIndexArcade].player_lvl), "normal_center");
                GUI.DrawTexture(rectDeleteButton, texDelButton);

                // The continue button does not start the game directly. It opens the mode dialog
                // and disables the menu buttons behind it.
                if (guiButtonsActive && !deleteModeActive && GUI.Button(rectArcadePortraitContinue, "", "button")) {
                    guiCheckArcadeStart = true;
                    guiButtonsActive = false;
                }
            }

            // New profiles can only be created while fewer than 10 exist; otherwise the slots-full
            // text is shown.
            if (localPlayerData != null && localPlayerData.Count < 10) {
                GUI.color = Color.gray;
                GUI.skin.customStyles[(int)eGUIStyle.normalCenter].fontSize = (int)(fontsizePortraitLvl * boxSide);
                GUI.Label(rectArcadeNewGameInfo, keyword.startNew, "normal_center");
                GUI.DrawTexture(rectArcadeNewGameEnter, texInputBg);

                GUI.skin.customStyles[(int)eGUIStyle.brownHeaderLeft].fontSize = (int)(fontsizePortraitText * boxSide);
                if (guiButtonsActive) {
                    // The text field's yellow tint pulses between alpha 1/3 and 1.
                    GUI.color = new Color(1f, 1f, 0f, (Mathf.Sin(Time.time * 10f) + 2f) / 3f);
                    GUI.SetNextControlName("arcadeInput");
                    // The field is named so that FocusControl can return focus to it after a
                    // rejected duplicate name.
                    string newPlayerName = GUI.TextField(rectArcadeNewGameEnter, selectedArcadePlayer, 12, "header_center"); // limits textfield to a maximum number of characters
                    // strip every character that isn't alphanumeric
                    if (newPlayerName != selectedArcadePlayer) {
                        // The filtered name is stored only when the text changed, so each edit is
                        // cleaned once.
                        selectedArcadePlayer = selectedArcadeGameVerification.Replace(newPlayerName, "");
                    }
                } else {
                    GUI.color = new Color(1f, 1f, 0, 1f);
                    GUI.Label(rectArcadeNewGameEnter, selectedArcadePlayer, "header_center");
                }
                GUI.color = Color.white;
                // The start button works only for a non-empty name that differs from the default
                // text; otherwise a greyed-out image is drawn.
                if (guiButtonsActive && !String.IsNullOrEmpty(selectedArcadePlayer) && selectedArcadePlayer != keyword.defaultNewPlName) {
                    if (GUI.Button(rectArcadeNewGameButton, texBtStartNew, "button")) {
                        // Despite its name, this flag is true while the name is unused. It is
                        // cleared when any existing profile matches ignoring case, for example
                        // "bob" against "Bob".
                        bool nameAlreadyGiven = true;
                        foreach (var item in localPlayerData) {
                            if (String.Equals(selectedArcadePlayer, item.player_name, StringComparison.OrdinalIgnoreCase)) { nameAlreadyGiven = false; }
                        }
                        // A duplicate resets the field to the default name, refocuses it and plays
                        // the negative sound.
                        if (!nameAlreadyGiven) {
                            GUI.FocusControl("arcadeInput");
                            selectedArcadePlayer = keyword.defaultNewPlName;
                            PlaySfx("negative");
                        } else {
                            PlaySfx("start");

                            // create file
                            ArcadeData newCharacter = new ArcadeData();
                            // A new profile starts at level 1 on Atrium and is saved at once,
                            // before the scene load that startGameMode triggers in Update.
                            newCharacter.player_name = selectedArcadePlayer;
                            newCharacter.player_lvl = 1;
                            // setresHex is written as hex, here "2B8", from the fixed value on
                            // this line.
                            newCharacter.setresHex = (696).ToString("X");
                            newCharacter.difficulty = eGameDifficulty.Atrium;
                            FileIO.SaveArcadeGame(newCharacter);
                            startGameMode = true;
                            timestamp = Time.time;
                            // New profiles always start in rush mode with continueArcadeSession
                            // false.
                            gameSettings.arcadeMode = eArcadeMode.rush;
                            gameSettings.alreadyPlayed = true;
                            gameSettings.continueArcadeSession = false;
                            gameSettings.difficultyToPlay = eGameDifficulty.Atrium;

                            // Analytics records the difficulty, the profile count from before the
                            // new profile, and whether this is the first session.
                            Analytics.CustomEvent("newGame", new Dictionary<string, object> { { "difficulty", newCharacter.difficulty }, { "savedGames", localPlayerData.Count },
                                    { "firstSession", firstSession }, });
                        }
                    }
                } else {
                    // The disabled start image is shown whenever the name is empty, still the
                    // default, or buttons are disabled.
                    GUI.DrawTexture(rectArcadeNewGameButton, texBtStartNewOff);
                }
            } else { // info for max number of profiles reached
                // Shown instead of the entry field once 10 profiles exist.
                GUI.color = Color.gray;
                GUI.skin.customStyles[(int)eGUIStyle.normalCenter].fontSize = (int)(fontsizePortraitLvl * boxSide);
                GUI.Label(rectArcadeNewGameInfo, keyword.slotsFull, "normal_center");
            }

            // INFO
            if (!gameSettings.showHints) {
                // The info icon pulses between brightness 1/3 and 1 while showHints is on.
                // Clicking it is handled in Update, not here.
                GUI.color = Color.white;
                GUI.DrawTexture(new Rect(Screen.width - boxSide, 0f, boxSide, boxSide), texBtInfo, ScaleMode.StretchToFill, true);
            } else {
                float sinAlpha = (Mathf.Sin(Time.time * 5f) + 2f) / 3f;
                GUI.color = new Color(sinAlpha, sinAlpha, sinAlpha, 1f);
                GUI.DrawTexture(new Rect(Screen.width - boxSide, 0f, boxSide, boxSide), texBtInfoStrong, ScaleMode.StretchToFill, true);
            }
            GUI.color = Color.white;
            // The info panel is 16 by 8 boxSide at the top right and closes on the next mouse
            // release, handled in Update.
            if (infoActive) {
                GUI.color = Color.white;
                GUI.DrawTexture(new Rect(Screen.width - 16f * boxSide, 0f, 16f * boxSide, 8f * boxSide), texInfo, ScaleMode.StretchToFill, true);
            }
        }

        // check for version change
        if (versionReset) {
            // Reset notice for profiles flagged in ComparePlayerData. Its agree button clears
            // versionReset and re-enables the menu buttons.
            GUI.color = new Color(1f, 1f, 1f, 0.8f);
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), texBlack);
            GUI.color = Color.white;
            GUI.DrawTexture(new Rect(Screen.width / 2 - 5f * boxSide, Screen.height / 2 - 2f * boxSide, 10f * boxSide, 3f * boxSide), texMessage);
            GUI.color = colorDifficultyText;
            GUI.skin.customStyles[(int)eGUIStyle.brownHeaderLeft].fontSize = (int)(boxSide * fontsizeDifficulty);
            GUI.Label(new Rect(Screen.width / 2, Screen.height / 2 - 1.5f * boxSide, 0, 0), keyword.msg_playerReset00 + "\n\n" + keyword.msg_playerReset01, "header_center");
            GUI.color = Color.white;
            // Only this button turns guiButtonsActive back on after ComparePlayerData turned it
            // off.
            if (GUI.Button(new Rect(Screen.width / 2 - boxSide, Screen.height / 2 + 0 * boxSide, 2f * boxSide, 1f * boxSide), texBtAgree, "button")) {
                versionReset = false;
                guiButtonsActive = true;
                PlaySfx("click");
            }
        }

        // GUI RUSH or ARENA
        if (guiCheckArcadeStart) {
            // Mode dialog: shows a button for each arcade mode except defend, explains whether the
            // highlighted mode can start, and offers start and cancel.
            GUI.color = new Color(1f, 1f, 1f, 0.8f);
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), texBlack);
            GUI.color = Color.white;
            GUI.DrawTexture(new Rect(Screen.width / 2 - 3.5f * boxSide, Screen.height / 2 - 2f * boxSide, 8f * boxSide, 4f * boxSide), texDifficultyBG);
            string gameModeText = string.Empty;
            bool modeStart = false;
            // Loops over every eArcadeMode value by index, so the texture arrays must have an
            // entry for each mode index.
            for (int i = 0; i < Enum.GetNames(typeof(eArcadeMode)).Length; i++) {
                GUI.color = Color.white;
                string gameMode = string.Empty;
                // Defend gets an empty caption and is never drawn, because of the check below.
                switch ((eArcadeMode)i) {
                case eArcadeMode.rush:
                    gameMode = keyword.rushName;
                    break;
                case eArcadeMode.arena:
                    gameMode = keyword.arenaName;
                    break;
                case eArcadeMode.defend:
                    gameMode = "";
                    break;
                }
                // Button x is offset 2 boxSide per mode index, so rush and arena sit 2 boxSide
                // apart.
                if ((eArcadeMode)i != eArcadeMode.defend) {
                    // The selected mode gets the ON texture and decides the message and whether
                    // starting is allowed. Unselected modes get a clickable OFF button.
                    if (selectedArcadeMode == (eArcadeMode)i) {
                        GUI.DrawTexture(new Rect(Screen.width / 2 - 2.5f * boxSide + i * 2 * boxSide, Screen.height / 2 - 1f * boxSide, boxSide, boxSide), texBtArcadeMode_ON[i]);
                        GUI.color = colorDifficultySelected;
                        GUI.skin.customStyles[(int)eGUIStyle.brownHeaderLeft].fontSize = (int)(boxSide * fontsizeDifficultySelected);
                        switch ((eArcadeMode)i) {
                        case eArcadeMode.arena:
                            // Arena is only available to a profile at stageIndex 15 that is not
                            // flagged by the arena score reset.
                            if (localPlayerData[selectionIndexArcade].stageIndex == 15) {
                                // A profile flagged with getReset is refused arena and shown the
                                // reset-specific text.
                                if (localPlayerData[selectionIndexArcade].getReset) {
                                    modeStart = false;
                                    gameModeText = keyword.modeArenaImpossibleReset; // check for fighting restricted by bugfix
                                } else {
                                    modeStart = true;
                                    gameModeText = keyword.modeArcadeStart + " " + keyword.arenaName + "?";
                                }
                            } else {
                                modeStart = false;
                                gameModeText = keyword.modeArenaImpossible;
                            }
                            break;
                        case eArcadeMode.rush:
                            gameModeText = keyword.modeArcadeStart + " " + keyword.rushName + "?";
                            modeStart = true;
                            break;
                        case eArcadeMode.defend:
                            gameModeText = keyword.modeDefendImpossible;
                            modeStart = false;
                            break;
                        }
                    } else {
                        // Clicking an unselected mode only changes selectedArcadeMode. The message
                        // and start permission update on the next GUI pass.
                        GUI.DrawTexture(new Rect(Screen.width / 2 - 2.5f * boxSide + i * 2 * boxSide, Screen.height / 2 - 1f * boxSide, boxSide, boxSide), texBtArcadeMode_OFF[i]);
                        if (GUI.Button(new Rect(Screen.width / 2 - 2.5f * boxSide + i * 2 * boxSide, Screen.height / 2 - 1f * boxSide, boxSide, boxSide), texBtTrans256, "button")) {
                            PlaySfx("click");
                            selectedArcadeMode = (eArcadeMode)i;
                        }
                        GUI.color = colorDifficultyText;
                        GUI.skin.customStyles[(int)eGUIStyle.brownHeaderLeft].fontSize = (int)(boxSide * fontsizeDifficulty);
                    }
                    GUI.Label(new Rect(Screen.width / 2 - 2f * boxSide + i * 2 * boxSide, Screen.height / 2 - 2f * boxSide, 0, 0), gameMode, "header_center");
                }
            }
            // The message for the selected mode is drawn under the buttons. It stays empty when no
            // drawn mode is selected.
            GUI.color = colorDifficultyText;
            GUI.skin.customStyles[(int)eGUIStyle.brownHeaderLeft].fontSize = (int)(boxSide * fontsizeDifficulty);
            GUI.Label(new Rect(Screen.width / 2, Screen.height / 2 + 0.3f * boxSide, 0, 0), gameModeText, "header_center");

            // Start is clickable only when the selected mode allowed it; otherwise a faded start
            // image is drawn.
            if (modeStart) {
                GUI.color = Color.white;
                if (GUI.Button(new Rect(Screen.width / 2 - 2.5f * boxSide, Screen.height / 2 + 1f * boxSide, 2f * boxSide, 1f * boxSide), texBtStart, "button")) {
                    // Continuing sets continueArcadeSession and the profile's own difficulty,
                    // unlike a new game.
                    gameSettings.arcadeMode = selectedArcadeMode;
                    gameSettings.continueArcadeSession = true;
                    gameSettings.difficultyToPlay = localPlayerData[selectionIndexArcade].difficulty;
                    guiCheckArcadeStart = false;
                    guiButtonsActive = true;
                    selectedArcadePlayer = localPlayerData[selectionIndexArcade].player_name;
                    // The profile name is copied into selectedArcadePlayer because Update saves
                    // that field as gameToPlay.
                    startGameMode = true;
                    timestamp = Time.time;
                    PlaySfx("start");

                    // Rush and arena send the same analytics event with the same data.
                    if (selectedArcadeMode == eArcadeMode.arena) {
                        Analytics.CustomEvent("continueGame", new Dictionary<string, object> { { "difficulty", localPlayerData[selectionIndexArcade].difficulty }, { "level",
                                localPlayerData[selectionIndexArcade].player_lvl }, { "stage", localPlayerData[selectionIndexArcade].stageIndex + 1 }, { "savedGames", localPlayerData.Count }
                                , { "firstSession", firstSession }, });
                    } else if (selectedArcadeMode == eArcadeMode.rush) {
                        Analytics.CustomEvent("continueGame", new Dictionary<string, object> { { "difficulty", localPlayerData[selectionIndexArcade].difficulty }, { "level",
                                localPlayerData[selectionIndexArcade].player_lvl }, { "stage", localPlayerData[selectionIndexArcade].stageIndex + 1 }, { "savedGames", localPlayerData.Count }
                                , { "firstSession", firstSession }, });
                    }
                }
            } else {
                // Faded, non-clickable start image drawn at the same place as the start button.
                GUI.color = new Color(1f, 1f, 1f, 0.3f);
                GUI.DrawTexture(new Rect(Screen.width / 2 - 2.5f * boxSide, Screen.height / 2 + 1f * boxSide, 2f * boxSide, 1f * boxSide), texBtStart);
            }
            GUI.color = Color.white;
            // Cancel closes the dialog and re-enables the menu without changing any settings.
            if (GUI.Button(new Rect(Screen.width / 2 + 0.5f * boxSide, Screen.height / 2 + 1f * boxSide, 2f * boxSide, 1f * boxSide), texBtCancel, "button")) {
                guiCheckArcadeStart = false;
                guiButtonsActive = true;
                PlaySfx("negative");
            }
        }
    }

    /// <summary>
    /// Plays one of three interface clips by case-insensitive name. An unknown name only logs an
    /// error and replays whatever clip is already on the source.
    /// </summary>
    void PlaySfx(string mode) {
        if (!audioMuted) {
            // ToLower makes "Click" and "click" behave the same.
            switch (mode.ToLower()) {
            case "negative":
                thisAudioInterface.clip = deleteGame;
                break;
            case "start":
                thisAudioInterface.clip = startGame;
                break;
            case "click":
                thisAudioInterface.clip = buttonClick;
                break;
            default:
                Debug.LogError("PlaySfx string <" + mode + "> not found!");
                break;
            }
            // Plays after the switch even for an unknown name, using the previously assigned clip.
            thisAudioInterface.Play();
        }
    }

    /// <summary>
    /// Draws the message list bottom-up from the screen's lower edge, with one 0.3-boxSide line per
    /// message.
    /// </summary>
    public void MessagePrompter() {
        if (messagePrompter.Count > 0) {
            GUI.color = Color.gray;
            GUI.skin.customStyles[(int)eGUIStyle.arcadeNewGameLabel].fontSize = (int)(0.28f * boxSide);
            for (int i = 0; i < messagePrompter.Count; i++) {
                // The first message is drawn highest, so newer messages appear lower.
                GUI.Label(new Rect(0f, Screen.height - (messagePrompter.Count * 0.3f * boxSide) + (i * 0.3f * boxSide), 0, 0), "> " + messagePrompter[i], "bold_left");
            }
            // The last-add time is not updated when a line is removed, so once 15 s pass, each
            // call drops one line until the list is empty or a new message arrives.
            if (Time.time - messagePrompterLastStartTime > 15f) { messagePrompter.RemoveAt(0); }
        }
    }

    /// <summary>
    /// Converts the inspector layouts, given in boxSide units, into pixel rects for the current
    /// screen. Must run after CalculateAspectRatio has set boxSideDiv.
    /// </summary>
    private void InitGUI() {
        // For example, a 1080-pixel-high screen with boxSideDiv 8 gives boxSide 135.
        boxSide = Screen.height / boxSideDiv;

        // The news picture is placed relative to the screen centre, with xMin measured to the left
        // of it.
        rectNewsPic = new Rect(Screen.width / 2 - (posNewsPic.xMin * boxSide), posNewsPic.yMin * boxSide, posNewsPic.width * boxSide, posNewsPic.height * boxSide);

        // Portrait and new-game rects measure xMin leftward from the right edge. For example, xMin
        // 5 with boxSide 135 on a 1920-pixel screen puts the left edge at 1920 - 675 = 1245.
        rectArcadePortraitBG = new Rect(Screen.width - (posArcadePortraitBG.xMin * boxSide), posArcadePortraitBG.yMin * boxSide, posArcadePortraitBG.width * boxSide, posArcadePortraitBG
                .height * boxSide);
        rectArcadePortraitName = new Rect(Screen.width - (posArcadePortraitName.xMin * boxSide), posArcadePortraitName.yMin * boxSide, posArcadePortraitName.width * boxSide,
                posArcadePortraitName.height * boxSide);
        rectArcadePortraitLvl = new Rect(Screen.width - (posArcadePortraitLvl.xMin * boxSide), posArcadePortraitLvl.yMin * boxSide, posArcadePortraitLvl.width * boxSide, posArcadePortraitLvl.height *
                boxSide);
        rectArcadePortraitText = new Rect(Screen.width - (posArcadePortraitText.xMin * boxSide), posArcadePortraitText.yMin * boxSide, posArcadePortraitText.width * boxSide, posArcadePortraitText
                .height * boxSide);
        rectArcadePortraitContinue = new Rect(Screen.width - (posArcadePortraitContinue.xMin * boxSide), posArcadePortraitContinue.yMin * boxSide, posArcadePortraitContinue.width * boxSide,
                posArcadePortraitContinue.height * boxSide);
        rectDeleteButton = new Rect(Screen.width - (posArcadePortraitDelete.xMin * boxSide), posArcadePortraitDelete.yMin * boxSide, posArcadePortraitDelete.width * boxSide, posArcadePortraitDelete
                .height * boxSide);

        rectArcadeNewGameInfo = new Rect(Screen.width - (posArcadeNewGameInfo.xMin * boxSide), posArcadeNewGameInfo.yMin * boxSide, posArcadeNewGameInfo.width * boxSide, posArcadeNewGameInfo.height *
                boxSide);
        rectArcadeNewGameEnter = new Rect(Screen.width - (posArcadeNewGameEnter.xMin * boxSide), posArcadeNewGameEnter.yMin * boxSide, posArcadeNewGameEnter.width * boxSide, posArcadeNewGameEnter
                .height * boxSide);
        rectArcadeNewGameButton = new Rect(Screen.width - (posArcadeNewGameButton.xMin * boxSide), posArcadeNewGameButton.yMin * boxSide, posArcadeNewGameButton.width * boxSide, posArcadeNewGameButton
                .height * boxSide);

        // The message window is centred horizontally, using half its width in boxSide units.
        rectMessageWindow = new Rect((Screen.width / 2) - (posMessageWindow.width / 2f * boxSide), posMessageWindow.yMin * boxSide, posMessageWindow.width * boxSide, posMessageWindow
                .height * boxSide);
        rectMessageHeader = new Rect(Screen.width / 2, heightMessageHeader * boxSide, 0, 0);
        rectMessageText = new Rect((Screen.width / 2) + posMessageText.x * boxSide, posMessageText.y * boxSide, 0, 0);
        rectLink1Text = new Rect(Screen.width / 2 + posLink1Text.x * boxSide, posLink1Text.y * boxSide, 0, 0);
        rectLink1Button = new Rect(Screen.width / 2 + posLink1Button.x * boxSide, posLink1Button.y * boxSide, 2f * boxSide, 1f * boxSide);
        rectLink2Text = new Rect(Screen.width / 2 + posLink2Text.x * boxSide, posLink2Text.y * boxSide, 0, 0);
        rectLink2Button = new Rect(Screen.width / 2 + posLink2Button.x * boxSide, posLink2Button.y * boxSide, 2f * boxSide, 1f * boxSide);
        rectLink3Text = new Rect(Screen.width / 2 + posLink3Text.x * boxSide, posLink3Text.y * boxSide, 0, 0);
        rectLink3Button = new Rect(Screen.width / 2 + posLink3Button.x * boxSide, posLink3Button.y * boxSide, 2f * boxSide, 1f * boxSide);
        rectMessageButton = new Rect((Screen.width / 2) - boxSide, heightMessageButton * boxSide, 2f * boxSide, 1f * boxSide);
        rectAcceptCounter = new Rect((Screen.width / 2) - boxSide, heightAcceptCounter * boxSide, 2f * boxSide, 1f * boxSide);

        // The logo and version label are offset from the screen centre.
        rectHereticGods = new Rect(Screen.width / 2 + posHereticGods.xMin * boxSide, posHereticGods.yMin * boxSide, posHereticGods.width * boxSide, posHereticGods.height * boxSide);
        rectVersion = new Rect(Screen.width / 2 + posVersion.x * boxSide, posVersion.y * boxSide, 0, 0);
        rectBtGPGsign = new Rect(3f * boxSide, 0f, 2f * boxSide, boxSide);

        // Square of one boxSide placed in boxSide units from the top left.
        rectShowHiscoreButton = new Rect(posShowHiscoreBt.x * boxSide, posShowHiscoreBt.y * boxSide, 1 * boxSide, 1 * boxSide);
    }

    /// <summary>
    /// Chooses how many boxSide units fit the screen height from the width/height ratio, so wider
    /// screens get larger units.
    /// </summary>
    private void CalculateAspectRatio() {
        Vector2 resolution = new Vector2(Screen.width, Screen.height);
        // For example, 1920x1080 gives 1.78, so boxSideDiv is 8; 1024x768 gives 1.33, so it is 10.
        float resolutionAspectRatio = resolution.x / resolution.y;
        // Below 1.3 the divisor is 11, below 1.55 it is 10, below 1.61 it is 9, and from 1.61 up
        // it is 8.
        if (resolutionAspectRatio < 1.3f) {
            boxSideDiv = 11f;
        } else if (resolutionAspectRatio < 1.55f) {
            boxSideDiv = 10f;
        } else if (resolutionAspectRatio < 1.61f) {
            boxSideDiv = 9f;
        } else {
            boxSideDiv = 8f;
        }
    }

    /// <summary>
    /// Routes every Unity log message into the on-screen message list through LogMessageReceived.
    /// </summary>
    void CaptureDebugLog() {
        Application.logMessageReceived += LogMessageReceived;
    }

    /// <summary>
    /// Adds the log type and message as one line, then each stack trace line separately. Exceptions
    /// are shown in the warning color.
    /// </summary>
    void LogMessageReceived(string condition, string stackTrace, LogType type) {
        AddMessagePrompt(type.ToString() + ": " + condition, (type == LogType.Exception));
        // Each trace line goes through AddMessagePrompt, so repeated lines collapse into "§n"
        // counters.
        string[] tracelines = stackTrace.Split(new char[] { '\n' });
        foreach (var item in tracelines) { AddMessagePrompt(item, (type == LogType.Exception));
        }
    }

    /// <summary>
    /// Reference times for the statement's 3 s agree delay and the intro's 3 s skip delay.
    /// </summary>
    float agreeStartTime, camflightStartTime;

    // WINDOW
    public float boxSideDiv;

    /// <summary>
    /// True while the info panel is open; Update opens it and closes it on the next mouse release.
    /// </summary>
    bool infoActive;
    /// <summary>
    /// Created in Start before the first AddMessagePrompt call. Entries may carry a "§n" repeat
    /// counter.
    /// </summary>
    List<string> messagePrompter;
    /// <summary>
    /// Time of the latest AddMessagePrompt; MessagePrompter waits 15 s from it before it starts
    /// removing lines.
    /// </summary>
    float messagePrompterLastStartTime;

    /// <summary>
    /// Spawns the persistent IAP object after a short delay and names it "IAP".
    /// </summary>
    IEnumerator InstantiateIAP() {
        yield return new WaitForSeconds(0.6f); // buffer init for payhelper
        // The prefab comes from the inspector and is created only on first launch.
        GameObject iapObject = (GameObject)Instantiate(prefabIAP);
        iapObject.name = "IAP";
        // Kept across scene loads like the GPG and SHOP objects.
        DontDestroyOnLoad(iapObject.gameObject);
        AddMessagePrompt("iap instantiated");
    }

    // GAMESTART

    public bool shopOpen;
    /// <summary>
    /// Found and initialized at the start of Start.
    /// </summary>
    HighScoreControl hiscoreControl;
    /// <summary>
    /// Looked up when data loading begins. Update and OnGUI treat null as "no shop overlay", and
    /// OnGUI's menu stage needs it non-null.
    /// </summary>
    GUI_shop shopControl;

    // GameSettings
    [Header("Data")]
    public GameSettings gameSettings;
    /// <summary>
    /// Only read by CompareSettingsData, which needs it together with a signed-in user.
    /// </summary>
    public GameSettings cloudSettings;
    public GameSettings localSettings;
    // GameSave
    public List<ArcadeData> localPlayerData;
    /// <summary>
    /// Replaced by an empty list in ComparePlayerData when not signed in, so it is never null after
    /// that call.
    /// </summary>
    public List<ArcadeData> cloudPlayerData;
    // GameStash
    public StoryData stashData;
    /// <summary>
    /// Read from disk in LoadWithCloudData, then chosen between by CompareStashData.
    /// </summary>
    public StoryData localStashData;
    /// <summary>
    /// Used by CompareStashData only when signed in and only if no local stash exists.
    /// </summary>
    public StoryData cloudStashData;
    // other
    public bool setupDataFirstStart, setupDataStartMenu, loadDataSettingsCompleted, loadDataStashCompleted;
    /// <summary>
    /// Set when a loading stage begins; drives the overlay countdown and the 10 s skip button.
    /// </summary>
    float loadDataStartTime;
    /// <summary>
    /// Guards against starting a second load coroutine while one is still running.
    /// </summary>
    bool loadDataPending;

    // GPG
    public bool gpgSignedIn;
    /// <summary>
    /// Starts as the translated default name from SkipIntro and is replaced by the social user name
    /// when signed in.
    /// </summary>
    public string gpgLocalUserName;
    /// <summary>
    /// Set by ComparePlayerData and read by the soulpoint recovery in the load coroutines.
    /// </summary>
    int minLevelCap;
    /// <summary>
    /// Progress text shown in the loading overlay; each load step overwrites it.
    /// </summary>
    public string loadDataMessage;

    // LanguageSwitch
    List<SystemLanguage> availableLanguages;
    /// <summary>
    /// Index into availableLanguages, localizationText and texLocalizationBt, which must all list
    /// languages in the same order.
    /// </summary>
    int languageIndex;
    /// <summary>
    /// The picker's current choice. FinishIntro copies it into gameSettings and LoadLanguage
    /// downloads it.
    /// </summary>
    SystemLanguage selectedLanguage;
    /// <summary>
    /// True while the full language grid is open instead of the single flag.
    /// </summary>
    bool editLanguage;

    /// <summary>
    /// Persists between openings of the mode dialog, so it reopens on the last mode picked.
    /// </summary>
    eArcadeMode selectedArcadeMode;
    /// <summary>
    /// Shows the reset notice until the player agrees.
    /// </summary>
    bool versionReset;
    /// <summary>
    /// Master switch for the menu's clickable rows and buttons; turned off while a dialog or notice
    /// is open.
    /// </summary>
    public bool guiButtonsActive;

    /// <summary>
    /// Sorts in place with ArcadeData.CompareScore. Callers rely on this so that localPlayerData
    /// and the pinup list share indexes.
    /// </summary>
    public void sortPlayerDataList(List<ArcadeData> data) { Comparison<ArcadeData> sortScore = ArcadeData.CompareScore; data.Sort(sortScore); }

    public startManager() {
    }

    /// <summary>
    /// Repairs loaded settings so every array matches its current enum size and every soulpoint
    /// list exists. A wrong-length array is replaced by a zeroed one, so stored purchases or
    /// volumes in it are lost.
    /// </summary>
    private GameSettings CheckGameSettings(GameSettings oldSettings) {
        // Null input becomes full defaults, which already pass all the checks below.
        if (oldSettings == null) { oldSettings = CreateDefaultGameSettings(); }
        // PURCHASED PRODUCTS
        if (oldSettings.pidPurchased == null || oldSettings.pidPurchased.Length != eProductIDNames.Length) { oldSettings.pidPurchased = new bool[eProductIDNames.Length]; }
        // SP Data
        if (oldSettings.spEarned.vid1 == null) { oldSettings.spEarned.vid1 = new List<int>(); }
        // Each soulpoint list is created empty only when missing; existing entries are kept.
        if (oldSettings.spEarned.vid2 == null) { oldSettings.spEarned.vid2 = new List<int>(); }
        if (oldSettings.spEarned.game == null) { oldSettings.spEarned.game = new List<int>(); }
        // AUDIO
        if (oldSettings.audioVolume == null || oldSettings.audioVolume.Length != eAudioMixerTypeNames.Length) { oldSettings.audioVolume = new float[eAudioMixerTypeNames.Length]; }
        // Volume, saved volume and mute arrays are checked separately, so one wrong length resets
        // only that array.
        if (oldSettings.audioVolumeSave == null || oldSettings.audioVolumeSave.Length != eAudioMixerTypeNames.Length) { oldSettings.audioVolumeSave = new float[eAudioMixerTypeNames.Length]; }
        // A reset mute array means every channel is unmuted.
        if (oldSettings.audioMute == null || oldSettings.audioMute.Length != eAudioMixerTypeNames.Length) { oldSettings.audioMute = new bool[eAudioMixerTypeNames.Length]; }
        // SHOWAD
        if (oldSettings.showAdLastTime == null || (oldSettings.showAdLastTime.Length < eShowAdTypeNames.Length)) {
            // Only a too-short or missing array is replaced here. An over-long one is left for
            // UpdateFreeGiftDate, which replaces it and resets the gift counters.
            oldSettings.showAdLastTime = new DateTime[eShowAdTypeNames.Length];
            oldSettings.showAdLastTime[(int)eShowAdType.soulpoints] = DateTime.Now;
            oldSettings.showAdLastTime[(int)eShowAdType.gold] = DateTime.Now;
        }

        // The same object is returned, changed in place, so callers may ignore the return value
        // for non-null input.
        return oldSettings;
    }

    /// <summary>
    /// Builds first-launch settings: empty soulpoint lists, per-channel audio volumes, combat,
    /// video and hint defaults, and ad timestamps set to now.
    /// </summary>
    private GameSettings CreateDefaultGameSettings() {
        GameSettings gsLocal = new GameSettings {
                version = Application.version,
                alreadyPlayed = false,
                lastGamePlayed = string.Empty,
                difficultyLimit = eGameDifficulty.Atrium,
                pidPurchased = new bool[eProductIDNames.Length]
        };
        // All soulpoint lists start empty, so CheckGameSettings has nothing to repair in fresh
        // settings.
        gsLocal.spEarned = new GUI_shop.SpEarned();
        gsLocal.spEarned.vid1 = new List<int>();
        gsLocal.spEarned.vid2 = new List<int>();
        gsLocal.spEarned.game = new List<int>();
        gsLocal.spEarned.spOffset = 0;

        // AUDIO
        int aTypeLength = eAudioMixerTypeNames.Length;
        // Arrays are sized from the enum names so they pass CheckGameSettings' length checks.
        gsLocal.audioVolume = new float[aTypeLength];
        gsLocal.audioVolumeSave = new float[aTypeLength];
        gsLocal.audioMute = new bool[aTypeLength];
        // Every channel starts unmuted, with its own starting volume and a saved volume of 0.
        gsLocal.audioVolume[(int)eAudioMixerType.Master] = 0.8f;
        gsLocal.audioVolumeSave[(int)eAudioMixerType.Master] = 0f;
        gsLocal.audioMute[(int)eAudioMixerType.Master] = false;
        gsLocal.audioVolume[(int)eAudioMixerType.Music] = 0.58f;
        gsLocal.audioVolumeSave[(int)eAudioMixerType.Music] = 0f;
        gsLocal.audioMute[(int)eAudioMixerType.Music] = false;
        gsLocal.audioVolume[(int)eAudioMixerType.UI] = 0.72f;
        gsLocal.audioVolumeSave[(int)eAudioMixerType.UI] = 0f;
        gsLocal.audioMute[(int)eAudioMixerType.UI] = false;
        gsLocal.audioVolume[(int)eAudioMixerType.Ambient] = 0.61f;
        gsLocal.audioVolumeSave[(int)eAudioMixerType.Ambient] = 0f;
        gsLocal.audioMute[(int)eAudioMixerType.Ambient] = false;
        gsLocal.audioVolume[(int)eAudioMixerType.Action] = 0.67f;
        gsLocal.audioVolumeSave[(int)eAudioMixerType.Action] = 0f;
        gsLocal.audioMute[(int)eAudioMixerType.Action] = false;

        // COMBAT
        // minimap - map visual help for mapping your way through dungeons by displaying it in the passing dock
        gsLocal.showMinimap = true;
        gsLocal.minimapValue = 0.75f;
        // autofight - player control bool, to enforce autotargeting and turn-lock toward vicinity enemies based on affix-reference-vectors
        gsLocal.autofight = true;
        gsLocal.autofightValue = 0.5f;
        // autheal - player control bool, to enforce health flask usage on urgent conditions (effect is stoped, when flask cd is active)
        gsLocal.autoheal = false;
        gsLocal.autohealValue = 0.5f;
        gsLocal.autoOpenChests = false;
        // autoOpenShrines - as expected, everything has to be opened
        gsLocal.autoOpenShrines = false;
        // damage numbers - hide to declutter, have to take a look at the player infomcard
        gsLocal.showDamageNumbers = true;
        // coloured reference circle around attackable enemies
        gsLocal.showTargetVisualisation = true;
        // text forward information, press && keep holding/close button
        gsLocal.showHints = true;
        // show increased regenerations, damages and such on the player bubble
        gsLocal.adjustStatsForItems = false;

        // VIDEO
        gsLocal.graphicsQuality = 3;
        // not-opaqued, horziontal mapped vfx
        gsLocal.showFogMesh = true;
        // off optimize more performance capacity
        gsLocal.showWeatherParticles = true;
        // framerate display
        gsLocal.showFps = false;
        // tile-generated shadows
        gsLocal.renderShadows = true;
        // for lower setting
        gsLocal.lightQualityHigh = true;
        // may obscure arrow-orientation when needed, but especially the rockets for the living rock golam
        gsLocal.showFloorLoot = true;

        // GENERAL
        gsLocal.showAdLastTime = new DateTime[eShowAdTypeNames.Length];
        gsLocal.showAdLastTime[(int)eShowAdType.soulpoints] = DateTime.Now;
        gsLocal.showAdLastTime[(int)eShowAdType.gold] = DateTime.Now;
        gsLocal.lastTimePlayed = DateTime.Now;

        // Matches the Chinese language that Start forces on each launch.
        gsLocal.selectedLanguage = SystemLanguage.Chinese;

        // The returned settings are in memory only; callers decide when to save them.
        return gsLocal;


    }

    /// <summary>
    /// Builds one portrait texture per profile by blending its saved pinup onto a warrior or hunter
    /// background through a mask. It sorts newPlayerData in place first, so the result is in the
    /// same order as the list.
    /// </summary>
    private List<Texture2D> CreatePinUps(List<ArcadeData> newPlayerData) {
        List<Texture2D> pinUp = new List<Texture2D>();
        // An empty list yields an empty result without touching any texture.
        if (newPlayerData.Count > 0) {
            // This sort is what keeps arcadePinUp and localPlayerData in the same order.
            sortPlayerDataList(newPlayerData);

            // The mask's red channel is the blend weight for each pixel. It is read once and
            // shared by all profiles.
            Color[] txArrMask = texArcadePortraitMask.GetPixels();
            // Pixels exactly equal to opaque magenta in the loaded image are skipped, so the
            // background shows through there.
            Color keyMagneta = new Color(1, 0, 1, 1);
            foreach (var item in newPlayerData) {
                // A fresh copy of the background pixels is taken for each profile, so one
                // portrait's blend does not leak into the next.
                Color[] etxArrBG = texArcadePortraitWarrior.GetPixels();
                // Looks for "<name>_pinup.png" in persistentDataPath; the default pinup is used
                // when it is missing.
                Texture2D texLoadPinup = FileIO.LoadTextureFromPNG(Application.persistentDataPath + "/" + item.player_name + "_pinup.png");
                // The hunter background is only chosen when a saved pinup exists and the profile's
                // ranged damage exceeds its melee damage.
                if (texLoadPinup == null) {
                    texLoadPinup = defaultPinup;
                } else {
                    if (item.damTotalRanged > item.damTotalMelee) {
                        etxArrBG = texArcadePortraitHunter.GetPixels();
                    }
                }

                // The loop runs over the loaded pixel count and indexes the mask and background
                // the same way, so all three textures need the same size and layout.
                Color[] txArrLoad = texLoadPinup.GetPixels();

                // The output is fixed at 512x512, so SetPixels expects the background pixel array
                // to fit that size.
                Texture2D txCompleted = new Texture2D(512, 512, TextureFormat.ARGB32, false);
                for (int i = 0; i < txArrLoad.Length; i++) {
                    if (txArrLoad[i] != keyMagneta) {
                        // Linear blend by the mask's red value. With red 0.25, a pixel becomes 25%
                        // pinup and 75% background.
                        etxArrBG[i] = (txArrLoad[i] * txArrMask[i].r) + (etxArrBG[i] * (1f - txArrMask[i].r));
                    }
                }
                // Apply uploads the changed pixels to the GPU; without it the texture would not
                // show the blend.
                txCompleted.SetPixels(etxArrBG);
                txCompleted.Apply();
                txCompleted.name = "pinup_" + item.player_name;

                // One texture per profile is added, so the list's count equals the profile count.
                pinUp.Add(txCompleted);
            }
        }
        return pinUp;
    }

    /// <summary>
    /// Loads a scene asynchronously and spins the loading icon until the load reports done.
    /// </summary>
    private IEnumerator asyncLoad(string sceneName) {
        // Uses the older Application.LoadLevelAsync API, addressing the scene by name.
        AsyncOperation async = Application.LoadLevelAsync(sceneName);
        while (!async.isDone) {
            // Rotates 200 degrees per second around Z, frame-rate independent through
            // Time.deltaTime.
            goLoading.transform.Rotate(new Vector3(0f, 0f, 1f), 200f * Time.deltaTime, Space.Self);
            yield return null;
        }
    }

    /// <summary>
    /// Creates a stash whose item list exists but is empty, so item counts over it are 0 instead of
    /// failing on null.
    /// </summary>
    private StoryData CreateEmptyStashData() {
        StoryData newStash = new StoryData {
                inventoryItem = new List<List<StoryData.ItemSave>>()
        };
        return newStash;
    }
}
