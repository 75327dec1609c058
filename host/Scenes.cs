// The scenes of the game, built as Unity's scene files would hold them: the GameObjects with the
// game's own components and the inspector values that the code needs to run (array sizes it
// indexes, references between components, prefabs, data assets, GUI layout in box sides). No game
// logic: what the objects do is the game's code.
using System;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Both scene builders share the static skin, mixer and mixer groups below. These are made on first
/// use and kept, so startGame and game are handed the very same GUISkin and AudioMixerGroup
/// objects.
/// </summary>
public static class Scenes
{
    // The data assets that the scenes reference in the inspector (Resources/<path>.json).
    public const string BasePlayerStatsPath = "Data/BasePlayerStats";

    /// <summary>
    /// Program.Main calls this before it loads startGame. Each call ties a scene name to the method
    /// that builds that scene's objects, so both names must be registered before either scene is
    /// loaded.
    /// </summary>
    public static void Register()
    {
        StandIn.RegisterScene("startGame", StartGame);
        StandIn.RegisterScene("game", Game);
    }

    // ---------------- shared assets ----------------
    static GUISkin skin;
    static AudioMixer mixer;
    /// <summary>
    /// All five groups are created together on the first Mixer call and then reused. A request for
    /// any name other than the first four returns gameGroup.
    /// </summary>
    static AudioMixerGroup master, ui, music, ambient, gameGroup;

    /// <summary>The game's GUI skin: one custom style per index the code uses
    /// (customStyles[(int)eGUIStyle.x] and customStyles[0..8]).</summary>
    public static GUISkin Skin
    {
        get
        {
            // The skin is built once and later reads return it, so every window in both scenes
            // draws with the same styles.
            if (skin == null)
            {
                skin = ScriptableObject.CreateInstance<GUISkin>();
                skin.name = "guiSkinIblis";
                // There are at least nine styles, or more when eGUIStyle has more names. With 12
                // names the array has 12 entries. With 5 names it still has 9, so indexes 0..8
                // stay valid.
                skin.customStyles = new GUIStyle[Math.Max(9, Enum.GetNames(typeof(eGUIStyle)).Length)];
                // Each slot needs its own GUIStyle here because FillScene never reaches into the
                // skin. A GUISkin is a UnityEngine.Object, which Inspector.Value returns
                // unchanged, so a null style would stay null.
                for (int i = 0; i < skin.customStyles.Length; i++) skin.customStyles[i] = new GUIStyle();
            }
            return skin;
        }
    }

    /// <summary>The mixer groups: Master, UI, Music, Ambient, Game.</summary>
    public static AudioMixerGroup Mixer(string group)
    {
        if (mixer == null)
        {
            // mixer must be assigned before the groups are made, because Group reads it to set
            // each group's audioMixer.
            mixer = new AudioMixer();
            mixer.name = "MainMixer";
            master = Group("Master");
            ui = Group("UI");
            music = Group("Music");
            ambient = Group("Ambient");
            gameGroup = Group("Game");
        }
        // The names are compared exactly and case-sensitively. "master", or any misspelling, falls
        // to the default and quietly returns the Game group instead of failing.
        switch (group)
        {
            case "Master": return master;
            case "UI": return ui;
            case "Music": return music;
            case "Ambient": return ambient;
            default: return gameGroup;
        }
    }

    static AudioMixerGroup Group(string name)
    {
        AudioMixerGroup g = new AudioMixerGroup();
        g.name = name;
        // This links the group to the mixer made in Mixer. Group is only called after mixer is
        // set, so the reference is not null here.
        g.audioMixer = mixer;
        return g;
    }

    public static BasePlayerStats PlayerStats
    {
        // Nothing is cached: each read of PlayerStats calls Resources.Load again. ShopPrefab reads
        // it once through its field and keeps the result in a local.
        get { return Resources.Load<BasePlayerStats>(BasePlayerStatsPath); }
    }

    static int Count<T>()
    {
        // This counts the enum's names, not its distinct values. Most array sizes in this file
        // come from it, giving one slot per named member.
        return Enum.GetNames(typeof(T)).Length;
    }

    static Rect R(float x, float y, float w, float h)
    {
        return new Rect(x, y, w, h);
    }

    // ---------------- startGame ----------------
    static void StartGame()
    {
        // the camera flight of the intro
        GameObject pilot = Inspector.Make("CameraPilot");
        CameraPilot cameraPilot = Inspector.Add<CameraPilot>(pilot);
        // The camera starts at (0, 3, -10), the same point as node0 below, so the flight begins
        // where the camera already is.
        GameObject cam = Inspector.Make("Main Camera");
        Inspector.Add<Camera>(cam);
        cam.transform.position = new Vector3(0f, 3f, -10f);
        cameraPilot.pilotTransform = cam.transform;
        cameraPilot.speed = 2f;
        cameraPilot.nodes = new Transform[4];
        // Make first puts each node at the pilot's origin, then the world position replaces that.
        // The nodes end up 8 apart along z: -10, -2, 6 and 14.
        for (int i = 0; i < cameraPilot.nodes.Length; i++)
        {
            GameObject node = Inspector.Make("node" + i, pilot.transform);
            node.transform.position = new Vector3(0f, 3f, -10f + 8f * i);
            cameraPilot.nodes[i] = node.transform;
        }

        // the ruins the flight passes, faded out behind the camera
        for (int i = 0; i < 2; i++)
        {
            // Mesh gives each ruin a MeshFilter and a MeshRenderer. FillScene skips those two as
            // engine types and fills only IntroFadeOut.
            GameObject ruin = Inspector.Mesh("IntroRuin" + i);
            // The two ruins stand at x 2, at z -2 and z 8, beside the path of the nodes.
            ruin.transform.position = new Vector3(2f, 0f, -2f + 10f * i);
            IntroFadeOut fade = Inspector.Add<IntroFadeOut>(ruin);
            // Both ruins get the same pair of distances, with the start (4) nearer than the end
            // (12).
            fade.distanceStartFade = 4f;
            fade.distanceEndFade = 12f;
        }

        // an intro enemy that wakes when the flight reaches its node
        GameObject enemy = Inspector.Make("IntroEnemy");
        enemy.transform.position = new Vector3(-2f, 0f, 8f);
        Inspector.Add<Animator>(enemy);
        EnemyRemote remote = Inspector.Add<EnemyRemote>(enemy);
        // activateOnNode indexes cameraPilot.nodes above, so 1 is the node at z -2.
        remote.activateOnNode = 1;
        remote.walkSpeed = 1f;
        remote.agroTime = 3f;

        GameObject highScore = Inspector.Make("HighScore");
        // No field is set here. FillScene gives HighScoreControl's public fields their defaults,
        // such as "" for strings and empty arrays for null arrays.
        Inspector.Add<HighScoreControl>(highScore);

        GameObject loadingScreen = Inspector.Mesh("LoadingScreen");
        // Loading is a child of LoadingScreen, so deactivating the screen object also hides the
        // loading mesh with it.
        GameObject loading = Inspector.Mesh("Loading", loadingScreen.transform);
        GameObject screen = Inspector.Mesh("Screen");
        // AlreadyStarted is a bare object with no components. Only its reference is handed to
        // startManager.
        GameObject alreadyStarted = Inspector.Make("AlreadyStarted");

        GameObject go = Inspector.Make("StartManager");
        startManager s = Inspector.Add<startManager>(go);
        // If Resources has no asset at this path, the field keeps whatever Resources.Load returns,
        // because FillScene leaves UnityEngine.Object references as they are.
        s.basePlayerStats = PlayerStats;
        s.guiSkinIblis = Skin;
        s.mixerMaster = Mixer("Master");
        s.mixerUI = Mixer("UI");
        s.mixerMusic = Mixer("Music");
        // ShopPrefab runs in the middle of this builder. Its GUI_shop is noted by Inspector.Add
        // and filled by the FillScene at the end of StartGame, like the scene's own components.
        s.prefabShop = ShopPrefab();
        s.prefabIAP = Inspector.Prefab("prefabIAP");
        // Inspector.Add notes Iap, so FillScene fills it even though the prefab sits under the
        // inactive holder.
        Inspector.Add<Iap>(s.prefabIAP);
        s.goGPGSManager = Inspector.Prefab("goGPGSManager");
        // PlayGamesManager is added the same way and is filled along with the rest of the scene.
        Inspector.Add<PlayGamesManager>(s.goGPGSManager);
        // goLoading is the child inside goLoadingScreen, not a second root object.
        s.goLoading = loading;
        s.goLoadingScreen = loadingScreen;
        s.goScreen = screen;
        s.alreadyStarted = alreadyStarted;

        // one language button per language file, in the order the code lists them
        int languages = Math.Max(1, FileIO.GetAvailableLanguages().Count);
        // languages is at least 1. With no language files the arrays still get one slot, which
        // holds "" and one texture.
        s.localizationText = new string[languages];
        // Slot i takes the i-th available language's name while i is below the list's count. A
        // slot past it, which happens only when the list is empty, gets "". The list is fetched
        // again for each slot.
        for (int i = 0; i < languages; i++)
            s.localizationText[i] = i < FileIO.GetAvailableLanguages().Count ? FileIO.GetAvailableLanguages()[i].ToString() : "";
        // The textures are named texLocalizationBt[0] to texLocalizationBt[n-1], 1 x 1 each, one
        // per localizationText entry, so both arrays index alike.
        s.texLocalizationBt = Inspector.Textures("texLocalizationBt", languages);
        s.texIconDifficulty = Inspector.Textures("texIconDifficulty", Count<eGameDifficulty>());
        // ON and OFF are the same length, one texture of each per eArcadeMode name, so index i
        // gives a matching pair.
        s.texBtArcadeMode_ON = Inspector.Textures("texBtArcadeMode_ON", Count<eArcadeMode>());
        s.texBtArcadeMode_OFF = Inspector.Textures("texBtArcadeMode_OFF", Count<eArcadeMode>());
        // the portrait is composed pixel by pixel over a 512 x 512 pin-up (startManager.CreatePinUps)
        s.defaultPinup = Inspector.Texture("defaultPinup", 512, 512);
        // The warrior, hunter and mask textures share defaultPinup's 512 x 512 size, so all four
        // cover the same pixel grid.
        s.texArcadePortraitWarrior = Inspector.Texture("texArcadePortraitWarrior", 512, 512);
        s.texArcadePortraitHunter = Inspector.Texture("texArcadePortraitHunter", 512, 512);
        s.texArcadePortraitMask = Inspector.Texture("texArcadePortraitMask", 512, 512);

        // layout, in box sides (a box is Screen.height / 8 on a 16:9 screen)
        s.posShowHiscoreBt = new Vector2(0f, 7f);
        // An x of -2.5 with a width of 5 spans -2.5 to 2.5 box sides, symmetric about zero.
        s.posHereticGods = R(-2.5f, 0f, 5f, 1.4f);
        // The news picture is 9 by 3 boxes, which is 1215 x 405 pixels where a box is 135.
        s.posNewsPic = R(4.5f, 1.6f, 9f, 3f);
        s.posVersion = new Vector2(5.5f, 7.6f);
        // Font sizes are in box sides too: 0.2 is 27 pixels where a box is 135.
        s.fontSizeVersion = 0.2f;
        s.colorVersion = Color.gray;
        s.posHeaderHeight = 1.5f;
        // The header x values rise from 1.2 (level) through name 3, stage 5.6 and arena 6.8 to
        // defend 7.6, so the columns run in that order.
        s.posHeaderLevel = 1.2f;
        s.posHeaderName = 3f;
        s.posHeaderStage = 5.6f;
        s.posHeaderArenaScore = 6.8f;
        s.posHeaderDefendScore = 7.6f;
        s.posHighScoreHeight = 2f;
        s.posHighScoreLineHeight = 0.55f;
        s.posHighScoreDifficulty = 0.2f;
        s.posHighScoreName = 1.5f;
        s.posHighScoreLvlTxt = 0.9f;
        s.posHighScoreLvl = 1.3f;
        s.posHighScoreStageTxt = 5.2f;
        s.posHighScoreStage = 5.8f;
        // The arena and defend scores sit at 7.3 and 7.6, under the header columns at 6.8 and 7.6.
        s.posArenaScore = 7.3f;
        s.posDefendScore = 7.6f;
        s.fontsizeHeaderText = 0.3f;
        s.fontsizeHighscoreText = 0.3f;
        s.fontsizeHighscoreInfo = 0.2f;
        s.fontsizeHighscoreNumber = 0.3f;
        s.fontsizeDifficulty = 0.3f;
        // The selected difficulty is drawn at 0.35 against 0.3 for the others, and also in yellow
        // instead of white.
        s.fontsizeDifficultySelected = 0.35f;
        s.fontsizeDifficultyText = 0.3f;
        s.colorHeaderText = Color.white;
        s.colorDifficulty = Color.white;
        s.colorDifficultySelected = Color.yellow;
        s.colorDifficultyText = Color.white;
        s.colorHighlight = Color.white;
        // The frame, background and energy colours are used for the delete control.
        s.colorDelFrame = Color.red;
        s.colorDelBG = Color.black;
        s.colorDelNRG = Color.red;
        s.colorFinished = Color.yellow;
        // the portrait column on the right: xMin is the distance from the right edge
        s.posArcadePortraitBG = R(5.5f, 0.5f, 4f, 4f);
        s.posArcadePortraitContinue = R(5.5f, 0.5f, 4f, 4f);
        // These rects have no width or height; only x and y are set. Their y values order them
        // text 2.3, name 4.6, level 5.0.
        s.posArcadePortraitName = R(3.5f, 4.6f, 0f, 0f);
        s.posArcadePortraitLvl = R(3.5f, 5f, 0f, 0f);
        s.posArcadePortraitText = R(3.5f, 2.3f, 0f, 0f);
        // The delete button is a 1 x 1 box at 1.3 from the right, near the top of the portrait.
        s.posArcadePortraitDelete = R(1.3f, 1f, 1f, 1f);
        s.fontsizePortraitText = 0.35f;
        s.fontsizePortraitLvl = 0.25f;
        s.fontsizePortraitInfo = 0.3f;
        s.posArcadeNewGameInfo = R(3.5f, 5.6f, 0f, 0f);
        // The 4 x 0.7 entry field at y 6 ends at 6.7, above the 2 x 1 button at 6.9, which ends at
        // 7.9, inside the 8-box height.
        s.posArcadeNewGameEnter = R(5.5f, 6f, 4f, 0.7f);
        s.posArcadeNewGameButton = R(4.5f, 6.9f, 2f, 1f);
        // the statement window
        s.posMessageWindow = R(0f, 0.3f, 10f, 7.4f);
        s.heightMessageHeader = 0.8f;
        s.posMessageText = new Vector2(-4.5f, 1.3f);
        // The accept counter and the button share the height 6.5.
        s.heightMessageButton = 6.5f;
        s.heightAcceptCounter = 6.5f;
        s.fontSizeHeaderText = 0.4f;
        s.fontSizeStandardText = 0.25f;
        s.colorStandardText = Color.white;
        // The three links sit in columns -4.5, -1 and 2.5, 3.5 apart. Each button is 0.3 below its
        // text.
        s.posLink1Text = new Vector2(-4.5f, 5f);
        s.posLink1Button = new Vector2(-4.5f, 5.3f);
        s.posLink2Text = new Vector2(-1f, 5f);
        s.posLink2Button = new Vector2(-1f, 5.3f);
        s.posLink3Text = new Vector2(2.5f, 5f);
        s.posLink3Button = new Vector2(2.5f, 5.3f);
        s.fontSizeLinkText = 0.25f;

        // This must stay the last statement. A component added after it would not be filled, and
        // the call clears the list and the prefab holder so the next scene starts with its own.
        Inspector.FillScene();
    }

    // The persistent shop (startManager instantiates it once and names it SHOP).
    static GameObject ShopPrefab()
    {
        // The shop lives under the inactive prefab holder, so only the copy that startManager
        // instantiates ever runs.
        GameObject go = Inspector.Prefab("prefabShop");
        GUI_shop shop = Inspector.Add<GUI_shop>(go);
        shop.guiSkinIblis = Skin;
        shop.baseplayerStats = PlayerStats;
        shop.mixerUI = Mixer("UI");
        // one button per product kind: vip, atrium, purgatory, inferno (GUI_shop.CreateIapItem)
        shop.texProductItem = Inspector.Textures("texProductItem", 4);
        // There are eight textures in each of the three bonus sets, named like texBonusGold[0] to
        // texBonusGold[7].
        shop.texBonusBurst = Inspector.Textures("texBonusBurst", 8);
        shop.texBonusGold = Inspector.Textures("texBonusGold", 8);
        shop.texBonusShow = Inspector.Textures("texBonusShow", 8);
        // the reward frame per item quality, indexed by quality - 1
        shop.texItemSlotBig = Inspector.Textures("texItemSlotBig", Count<eItemQuality>());
        shop.texItemSlot = Inspector.Textures("texItemSlot", Count<eItemQuality>());

        // the products, indexed by eProductID: the vip raises the cap to the maximum, the upgrades
        // to the cap of their difficulty
        BasePlayerStats stats = shop.baseplayerStats;
        // The cap is the sum of the asset's two fields, for example startCap 20 + maxCap 30 = 50.
        // Without the asset it is 0, so a vip product gets cap 0.
        int maxCap = stats == null ? 0 : stats.startCap + stats.maxCap;
        // There is one entry per eProductID name, filled by position.
        shop.productInfo = new GUI_shop.ProductWeight[Count<eProductID>()];
        for (int i = 0; i < shop.productInfo.Length; i++)
        {
            // The cast needs eProductID's values to run 0, 1, 2 in name order. Then entry i
            // describes that product.
            eProductID pid = (eProductID)i;
            string name = pid.ToString();
            // productInfo holds structs, so productInfo[i].pid writes into the array element
            // itself rather than into a copy.
            shop.productInfo[i].pid = pid;
            // eProductType names only VIP and ShowAd; an upgrade is neither
            shop.productInfo[i].type = name.StartsWith("vip") ? eProductType.VIP : (eProductType)Count<eProductType>();
            // The tests run in order, so a name starting with "vip" wins before any substring
            // test. Then "atrium" gives 25 and "purgatory" 35. Every other name gives 45,
            // including any name that matches none of the tests.
            shop.productInfo[i].levelCap = name.StartsWith("vip") ? maxCap : name.Contains("atrium") ? 25 : name.Contains("purgatory") ? 35 : 45;
        }

        // the free gifts, indexed by the number already taken (0..10)
        shop.freeSpAmount = new int[11];
        shop.freeSpDelay = new int[11];
        shop.freeTreasureLevel = new int[11];
        shop.freeTreasureDelay = new int[11];
        for (int i = 0; i <= 10; i++)
        {
            shop.freeSpAmount[i] = 50;
            // The delay grows by 60 per gift taken: 0 before the first, 120 after two, 600 after
            // ten.
            shop.freeSpDelay[i] = 60 * i;
            // The treasure level starts at 5 and climbs by 3: 5, 8, 11, and so on up to 35 at
            // index 10.
            shop.freeTreasureLevel[i] = 5 + 3 * i;
            shop.freeTreasureDelay[i] = 60 * i;
        }
        // These are the soul point rewards for a dungeon (100), a boss (50) and the final (500).
        shop.soulPointDungeonReward = 100;
        shop.soulPointBossReward = 50;
        shop.soulPointFinalReward = 500;
        shop.slideSpeed = 24f;

        // layout, in box sides
        shop.heightWindow = 8f;
        shop.heightWindowPart = 2f;
        shop.heightWindowFull = 0f;
        shop.heightTitle = 0.4f;
        shop.xMinProductButton = 1f;
        // six products (the reward shop) fit the 14 boxes of a 16:9 screen, a gap between buttons
        shop.distanceProductButton = 2.2f;
        // Buttons 2 wide placed every 2.2 leave a 0.2 gap. Starting at 1, the sixth starts at 1 +
        // 5 x 2.2 = 12 and ends at 14.
        shop.sizeProductButton = new Vector2(2f, 2f);
        shop.heightProductButton = 3.2f;
        shop.posPointerOffset = new Vector2(0.6f, -0.4f);   // the free tag of the last product stays on the screen
        shop.heightProductPrice = 5.6f;
        shop.heightProductInfo = 6.2f;
        shop.heightSpBonus = 3.6f;
        shop.heightTreasureLevel = 3.6f;
        shop.offsetShadow = 0.02f;
        // The pointer is a 1 x 1 box centred on its x, from -0.5 to 0.5.
        shop.posPointer = R(-0.5f, 1.9f, 1f, 1f);
        shop.posBar = new Vector2(-4f, 1.2f);
        shop.posBarActive = new Vector2(-4f, 1.2f);
        shop.posCapLevel = 0.3f;
        // The two blend positions are 8 apart, at -8 and 0, on the bar's row y 1.2.
        shop.posBlendLeft = new Vector2(-8f, 1.2f);
        shop.posBlendRight = new Vector2(0f, 1.2f);
        shop.posSoulpoints = new Vector2(0f, 2.4f);
        shop.posSoulpointsBonus = new Vector2(1.5f, 2.4f);
        shop.posSoulpointsText = new Vector2(0f, 2.1f);
        shop.posCloseShopText = new Vector2(1f, 6.6f);
        shop.posCloseShopButton = new Vector2(2f, 7f);
        // The 8 x 4 message window from y 2 ends at 6. The header, text and button heights of 2.6,
        // 3.6 and 4.8 all fall inside it.
        shop.posMessageWindow = R(0f, 2f, 8f, 4f);
        shop.heightMessageHeader = 2.6f;
        shop.heightMessageText = 3.6f;
        shop.heightMessageButton = 4.8f;
        // The gift window runs from y 0.5 to 7.5. Its header 0.8, text 5.2 and button 6.2 lie
        // inside it.
        shop.posTreasureGiftWindow = R(0f, 0.5f, 8f, 7f);
        // The 2 x 4 icon from x -1 to 1 is centred, running from y 1 to 5.
        shop.posTreasureGiftIcon = R(-1f, 1f, 2f, 4f);
        shop.heightTreasureGiftHeader = 0.8f;
        shop.heightTreasureGiftText = 5.2f;
        shop.heightTreasureGiftButton = 6.2f;
        shop.fontSizeTitle = 0.45f;
        shop.fontSizeSoulpoints = 0.4f;
        shop.fontSizeSoulpointsText = 0.25f;
        shop.fontSizeCapNumber = 0.35f;
        shop.fontSizeCapText = 0.2f;
        shop.fontSizeShopPrice = 0.3f;
        shop.fontSizeShopInfo = 0.2f;
        shop.fontSizeHeaderText = 0.35f;
        shop.fontSizeStandardText = 0.25f;
        shop.fontSizeFreeSoulpoints = 0.4f;
        shop.fontSizeFreeTreasureLevel = 0.3f;
        shop.colorTitle = Color.white;
        // Soul points and their bonus share cyan; their label text is white.
        shop.colorSoulpoints = Color.cyan;
        shop.colorSoulpointsBonus = Color.cyan;
        shop.colorSoulpointsText = Color.white;
        shop.colorShopPrice = Color.white;
        shop.colorShopInfo = Color.white;
        shop.colorHeaderText = Color.white;
        shop.colorStandardText = Color.white;
        return go;
    }

    // ---------------- game ----------------
    // The rush levels that the arcade tables point at (Game_Control.InitializeLevels_rush loads the
    // same folder; a level's index is its place in that list).
    const string RushLevels = "Game/Levels Rush";
    public const string EnemyQualityPath = "Data/EnemyQuality/";      // + eEnemyQualityType name
    public const string MonsterStandardPath = "Data/Monster/Standard"; // every MonsterClass there
    public const string MonsterUniquePath = "Data/Monster/Unique";
    public const string EnemyAuraPrefixPath = "Data/EnemyAuraPrefix";
    public const string EnemyStatsPath = "Data/EnemyStats";

    /// <summary>
    /// The rig and HUD are built first, then one child of Managers per component, then
    /// Game_Control. HUD objects made early are handed to the managers by reference.
    /// </summary>
    static void Game()
    {
        // ----- camera rig, HUD (3D, in front of the camera) -----
        GameObject rig = Inspector.Make("CameraRig");
        CameraMovement cameraMovement = Inspector.Add<CameraMovement>(rig);
        // Make leaves GameCam at the rig's origin. The next lines lift it 12 up and 8 back, then
        // tilt it 55 degrees about x. World and local rotation agree because the rig is at the
        // root and unturned.
        GameObject gameCam = Inspector.Make("GameCam", rig.transform);
        Inspector.Add<Camera>(gameCam);
        gameCam.transform.localPosition = new Vector3(0f, 12f, -8f);
        gameCam.transform.rotation = Quaternion.Euler(55f, 0f, 0f);

        GameObject hud = Inspector.Make("HUD", gameCam.transform);
        hud.transform.localPosition = Vector3.zero;
        GameObject leftHUD = Inspector.Make("leftHUD", hud.transform);
        GameObject rightHUD = Inspector.Make("rightHUD", hud.transform);
        GameObject controlsHUD = Inspector.Make("controlsHUD", hud.transform);
        // the buttons along the top: loot, stats, skills, quests, portal (Game_Control moves them)
        GameObject topBar = Inspector.Make("topBar", hud.transform);
        GameObject lootHUD = Inspector.Make("lootHUD", topBar.transform);
        GameObject statsHUD = Inspector.Make("statsHUD", topBar.transform);
        GameObject skillHUD = Inspector.Make("skillHUD", topBar.transform);
        GameObject questHUD = Inspector.Make("questHUD", topBar.transform);
        GameObject portalHUD = Inspector.Make("portalHUD", topBar.transform);
        // Each button's parent is a child of topBar, so HudMesh places it at (0, 0, 0) in that
        // child rather than on the HUD plane. All five start at one point.
        GameObject lootButton = HudButton("LootButton", lootHUD, 0f, 0f);
        GameObject statsButton = HudButton("StatsButton", statsHUD, 0f, 0f);
        GameObject skillButton = HudButton("SkillButton", skillHUD, 0f, 0f);
        GameObject questButton = HudButton("QuestButton", questHUD, 0f, 0f);
        GameObject portalButton = HudButton("PortalButton", portalHUD, 0f, 0f);
        // topBar is placed after its buttons are made. Moving it carries all five, since they sit
        // at its origin.
        topBar.transform.localPosition = Place(-0.9f, 0.45f);
        // MenuButton's parent is rightHUD, whose parent is HUD, so it lands at Place(0.9, 0.45):
        // (0.9, 0.45, 1).
        HudButton("MenuButton", rightHUD, 0.9f, 0.45f);
        // left: life, flask, joystick, experience, death screen
        HudMesh("lifeBarFX", leftHUD, -0.8f, -0.4f);
        // lifeBarFX and forceShieldFX share one spot, and the flask's background, effect and
        // button share another, so each group is stacked.
        HudMesh("forceShieldFX", leftHUD, -0.8f, -0.4f);
        HudMesh("flask_bg", leftHUD, -0.6f, -0.45f);
        HudMesh("flask_fx", leftHUD, -0.6f, -0.45f);
        HudButton("FlaskControl", leftHUD, -0.6f, -0.45f);
        // The joystick's collider object and its button mesh share (-0.85, -0.2). Only the
        // collider object gets a BoxCollider on layer 10.
        GameObject joystickCol = HudButton("JoystickCol", controlsHUD, -0.85f, -0.2f);
        GameObject joystickButton = HudMesh("JoystickButton", controlsHUD, -0.85f, -0.2f);
        // Both meshes are direct children of hud, so HudMesh's test on the parent name "HUD"
        // places them on the HUD plane.
        HudMesh("xpBar_fx", hud, 0f, -0.55f);
        HudMesh("deathScreen", hud, 0f, 0f);
        // right: the five skill buttons
        GameObject[] skillButtons = new GameObject[5];
        // x steps left by 0.17 from 0.9, giving 0.9, 0.73, 0.56, 0.39 and 0.22, all at y -0.45.
        // The buttons are named SkillButton00 to SkillButton04.
        for (int i = 0; i < 5; i++) skillButtons[i] = HudButton("SkillButton0" + i, rightHUD, 0.9f - 0.17f * i, -0.45f);
        // the minimap, top right
        GameObject minimapGO = HudMesh("Minimap", rightHUD, 0.75f, 0.3f);
        // MinimapControl shares the object with the minimap mesh, so it sits at (0.75, 0.3, 1) on
        // the HUD plane.
        MinimapControl minimap = Inspector.Add<MinimapControl>(minimapGO);
        // the fog of war is cleared with this stamp, centred on the player with FoWShape.width / 2
        // (integer division: an even size is centred); 4 cells reach the cells around his own
        minimap.FoWShape = Inspector.Texture("FoWShape", 4, 4);
        Color[] sight = new Color[16];
        for (int i = 0; i < sight.Length; i++) sight[i] = Color.white;
        // SetPixels with a whole-texture array needs exactly width x height colours, 16 for 4 x 4.
        // FillScene keeps this texture because the field is already set.
        minimap.FoWShape.SetPixels(sight);

        GameObject lights = Inspector.Make("Lights");
        // Light is an engine type, so FillScene skips these components; only the references are
        // passed on to Game_Control.
        Light ambientLight = Inspector.Add<Light>(Inspector.Make("AmbientLight", lights.transform));
        Light torchLight = Inspector.Add<Light>(Inspector.Make("TorchLight", lights.transform));

        // ----- managers -----
        GameObject managers = Inspector.Make("Managers");

        Dungeon_Control dungeon = Inspector.Add<Dungeon_Control>(Inspector.Make("DungeonControl", managers.transform));
        // LevelGenerator shares one object with Dungeon_Control.
        Inspector.Add<LevelGenerator>(dungeon.gameObject);
        // The entries start as nulls. FillScene turns each into a blank Material named
        // debugMat[0], debugMat[1] and so on, because the element type is Material.
        dungeon.debugMat = new Material[Count<eDebugTile>()];
        dungeon.prefabPortal = Inspector.Prefab("prefabPortal");
        // PortalClass is added and its closeDuration set in one expression. The BoxCollider after
        // it is an engine type that FillScene skips.
        Inspector.Add<PortalClass>(dungeon.prefabPortal).closeDuration = 1f;
        Inspector.Add<BoxCollider>(dungeon.prefabPortal);
        dungeon.prefabPortal.layer = 17;
        // The bait model is a prefab carrying only an Animator and an AudioSource.
        dungeon.baitModel = Inspector.Prefab("baitModel");
        Inspector.Add<Animator>(dungeon.baitModel);
        Inspector.Add<AudioSource>(dungeon.baitModel);
        dungeon.baitParticle = Effect("baitParticle");
        dungeon.baitExplosionParticle = Effect("baitExplosionParticle");
        // the shrine prefabs of each sector set, one per eShrineType
        dungeon.setPrefabs = new Dungeon_Control.structSectorSetPrefabs[Math.Max(1, Count<eSectorSet>())];
        for (int set = 0; set < dungeon.setPrefabs.Length; set++)
        {
            // setPrefabs holds structs, so the indexed write fills the element in place. A shrine
            // that Resources does not find stays null, since FillScene leaves GameObject
            // references alone.
            dungeon.setPrefabs[set].prefabShrine = new GameObject[Count<eShrineType>()];
            for (int i = 0; i < Count<eShrineType>(); i++)
                dungeon.setPrefabs[set].prefabShrine[i] = Resources.Load<GameObject>("models/trigger/shrine/shrine_" + (eShrineType)i);
        }

        Spawn_Control spawn = Inspector.Add<Spawn_Control>(Inspector.Make("SpawnControl", managers.transform));
        spawn.maxTargetable = 6;
        // HeroPrefab runs inside this builder, so its Player_Control is filled by this scene's
        // FillScene.
        spawn.prefabHero = HeroPrefab();
        // A quality asset missing from Resources leaves its slot null. Resources.Load only returns
        // UnityEngine.Object types, which FillScene never replaces.
        spawn.enemyQuality = new EnemyQualityClass[Count<eEnemyQualityType>()];
        for (int i = 0; i < spawn.enemyQuality.Length; i++)
            spawn.enemyQuality[i] = Resources.Load<EnemyQualityClass>(EnemyQualityPath + (eEnemyQualityType)i);
        // LoadAll gathers every MonsterClass under the folder, and the arrays are as long as what
        // it finds.
        spawn.monClassStandard = Resources.LoadAll<MonsterClass>(MonsterStandardPath);
        spawn.monClassUnique = Resources.LoadAll<MonsterClass>(MonsterUniquePath);
        spawn.enemyAuraPrefix = Resources.Load<EnemyAuraPrefix>(EnemyAuraPrefixPath);
        spawn.enemyStatTable = Resources.Load<EnemyStats>(EnemyStatsPath);
        spawn.frozenDeadFX = Effect("frozenDeadFX");
        // Both slots start null; FillScene turns them into clips named frozenDeadSFX[0] and
        // frozenDeadSFX[1].
        spawn.frozenDeadSFX = new AudioClip[2];
        // one buff effect per eEnemyBuffFX, each a particle system
        spawn.buffFX = new GameObject[Count<eEnemyBuffFX>()];
        // Each buff effect is its own prefab named buffFX_ followed by the enum name, with a
        // ParticleSystem.
        for (int i = 0; i < spawn.buffFX.Length; i++) spawn.buffFX[i] = Effect("buffFX_" + (eEnemyBuffFX)i);
        // The matching sound array is left with nulls, which FillScene names buffSFX[0] and so on,
        // one per eEnemyBuffFX name.
        spawn.buffSFX = new AudioClip[Count<eEnemyBuffFX>()];
        spawn.lootPlane = Inspector.Prefab("lootPlane");
        // lootPlane gets a MeshRenderer alone, without the MeshFilter that Inspector.Mesh would
        // add.
        Inspector.Add<MeshRenderer>(spawn.lootPlane);
        spawn.uniqueItemBeam = Effect("uniqueItemBeam");
        // enemy strength per difficulty (indexed by eGameDifficulty)
        int difficulties = Count<eGameDifficulty>();
        // Each array is as long as eGameDifficulty has names. The given values fill the first
        // slots, and the last value repeats for any further ones (see PerDifficulty).
        spawn.enemyHpBonusOnDiff = PerDifficulty(1f, 2f, 4f);
        spawn.enemyDamBonusOnDiff = PerDifficulty(1f, 1.8f, 3f);
        spawn.enemyAttackBonusOnDiff = PerDifficulty(1f, 1.5f, 2f);
        spawn.enemyDefenseBonusOnDiff = PerDifficulty(1f, 1.5f, 2f);
        // Resistances begin at 0 on the first difficulty.
        spawn.enemyPoisonResOnDiff = PerDifficulty(0f, 0.2f, 0.4f);
        spawn.enemyFireResOnDiff = PerDifficulty(0f, 0.2f, 0.4f);
        spawn.enemyIceResOnDiff = PerDifficulty(0f, 0.2f, 0.4f);
        spawn.enemyPhysResOnDiff = PerDifficulty(0f, 0.1f, 0.2f);

        Trigger_Manager triggers = Inspector.Add<Trigger_Manager>(Inspector.Make("TriggerManager", managers.transform));

        item_control items = Inspector.Add<item_control>(Inspector.Make("ItemControl", managers.transform));
        items.minFactorFire = 0.5f;
        items.minFactorIce = 0.5f;
        items.minFactorLightning = 0.1f;
        items.goldBase = 10f;
        // unique, set, rare, magic (RollItemQualityFromTC), then highQ and normalQ (SetBaseQualityValues)
        items.itemRatio = new item_control.ItemRatio[6];
        // Row i feeds itemRatio[i], with the columns quality, max and EMF. Row 3 gives quality 15,
        // max 0.6 and EMF 1. Rows 4 and 5 have EMF 0.
        float[,] ratio = { { 400f, 0.05f, 0.5f }, { 500f, 0.05f, 0.5f }, { 80f, 0.2f, 0.6f }, { 15f, 0.6f, 1f }, { 10f, 0.3f, 0f }, { 3f, 0.6f, 0f } };
        for (int i = 0; i < 6; i++)
        {
            items.itemRatio[i].quality = ratio[i, 0];
            items.itemRatio[i].max = ratio[i, 1];
            items.itemRatio[i].EMF = ratio[i, 2];
        }
        items.propertyBaseCost = 10f;
        // This Fill is Scenes.Fill, which builds a float array of one value, not Inspector.Fill.
        // Every quality starts at 1 and the six named ones are raised below.
        items.qualityCostFactor = Fill(Count<eItemQuality>(), 1f);
        items.qualityCostFactor[(int)eItemQuality.unique] = 5f;
        items.qualityCostFactor[(int)eItemQuality.set] = 4f;
        items.qualityCostFactor[(int)eItemQuality.rare] = 3f;
        items.qualityCostFactor[(int)eItemQuality.magic] = 2f;
        items.qualityCostFactor[(int)eItemQuality.highQ] = 1.5f;
        items.qualityCostFactor[(int)eItemQuality.normalQ] = 1.2f;
        items.itemTypeBaseCost = Fill(Count<eItemType>(), 0.5f);
        // Every item type costs 0.5 and every weapon type 0.6 as a base, with no exceptions set.
        items.weaponTypeBaseCost = Fill(Count<eWeaponType>(), 0.6f);
        items.twoHandMultiplier = 1.5f;
        items.overallScaleFactor = 1f;
        items.merchantCharge = 4f;
        items.GamblerCharge = 6f;
        // This sets twelve sound arrays by field name through reflection, two null clips each,
        // which FillScene names like sfxBlockArrow[0]. A name without a public field makes
        // GetField return null and SetValue throw, which stops the build.
        foreach (string name in new[] { "sfxBlockArrow", "sfxBlockBlade", "sfxBlockBlunt", "sfxBlockStab", "sfxImpactArrow", "sfxImpactBlade",
            "sfxImpactBlunt", "sfxImpactStab", "sfxAttackArrow", "sfxAttackSmall", "sfxAttackMedium", "sfxAttackLarge" })
            typeof(item_control).GetField(name).SetValue(items, new AudioClip[2]);

        floorLoot loot = Inspector.Add<floorLoot>(Inspector.Make("FloorLoot", managers.transform));
        loot.fallTime = 0.5f;
        // The magic and rare colours are the same values that the reward window and item_info get
        // below.
        loot.colorMagic = new Color(0.3f, 0.5f, 1f);
        loot.colorRare = Color.yellow;
        loot.colorSet = new Color(0.2f, 0.9f, 0.2f);
        loot.colorUnique = new Color(0.8f, 0.5f, 0.2f);
        // The glow goes under lootHUD, whose parent is topBar, so HudMesh puts it at (0, 0, 0) on
        // top of LootButton, at the same 0.1 scale.
        loot.goButtonGlow = HudMesh("LootButtonGlow", lootHUD, 0f, 0f);

        trade_control trade = Inspector.Add<trade_control>(Inspector.Make("TradeControl", managers.transform));
        trade.guiSkinIblis = Skin;
        // SlotTextures also sets the swipe hint rect along with the slot and socket textures.
        SlotTextures(trade);
        trade.colorHeader = Color.white;

        // the stash takes a press outside its window (and saves) before the inventory closes it
        GUI_stash stash = Inspector.Add<GUI_stash>(Inspector.Make("Stash", managers.transform));
        stash.guiSkinIblis = Skin;
        // The three bag numbers are named texBagNumber[0] to texBagNumber[2].
        stash.texBagNumber = Inspector.Textures("texBagNumber", 3);

        GUI_Inventory inventory = Inspector.Add<GUI_Inventory>(Inspector.Make("Inventory", managers.transform));
        InventoryLayout(inventory);

        GUI_crafting crafting = Inspector.Add<GUI_crafting>(Inspector.Make("Crafting", managers.transform));
        crafting.guiSkinIblis = Skin;
        crafting.mixerUI = Mixer("UI");
        // Three null clips, which FillScene names clipSheep[0] to clipSheep[2].
        crafting.clipSheep = new AudioClip[3];
        crafting.colorHeader = Color.white;
        // one entry per eItemQuality (UpgradeRandomItemRecipe scores the inputs and looks up the result)
        crafting.craftScale = new GUI_crafting.structCraftScale[Count<eItemQuality>()];
        for (int i = 0; i < crafting.craftScale.Length; i++)
        {
            crafting.craftScale[i].quality = (eItemQuality)i;
            // qualityScale falls by 10 per index: with 8 qualities, index 0 gets 80 and index 7
            // gets 10.
            crafting.craftScale[i].qualityScale = 10 * (Count<eItemQuality>() - i);
            // Index 0 gives 15 x 8 = 120 and index 2 gives 90. Index 7 and above stay at 15,
            // because Math.Min caps i at 7.
            crafting.craftScale[i].qualityTable = 15 * (8 - Math.Min(i, 7));   // the recipe walks down from "all": the better the quality, the higher its threshold
            crafting.craftScale[i].lvlBonus = 1;
            crafting.craftScale[i].monLvlBonus = 2;
        }

        GUI_merchant merchant = Inspector.Add<GUI_merchant>(Inspector.Make("Merchant", managers.transform));
        merchant.guiSkinIblis = Skin;
        merchant.identifyCostOne = new int[difficulties];
        // Costs are 100, 200, 300 and so on by difficulty index.
        for (int i = 0; i < difficulties; i++) merchant.identifyCostOne[i] = 100 * (i + 1);
        merchant.repairOnDifMod = PerDifficulty(1f, 2f, 4f);
        merchant.editFontSize = 0.25f;
        merchant.fontSsizeHeader = 0.35f;
        merchant.colorHeader = Color.white;
        // the function and page buttons in the row above the store's slots (the info button is at 0, 0)
        merchant.posFunctionLeft = R(0f, 1f, 1f, 1f);
        merchant.posFunctionCenter = R(1f, 1f, 1f, 1f);
        merchant.posFunctionRight = R(2f, 1f, 1f, 1f);
        merchant.posBagSwitchLeft = R(3f, 1f, 1f, 1f);
        merchant.posBagSwitchRight = R(4f, 1f, 1f, 1f);

        GUI_Skilltree skills = Inspector.Add<GUI_Skilltree>(Inspector.Make("Skilltree", managers.transform));
        SkilltreeLayout(skills);

        GUI_DungeonReward reward = Inspector.Add<GUI_DungeonReward>(Inspector.Make("DungeonReward", managers.transform));
        reward.guiSkinIblis = Skin;
        reward.texSlotType = Inspector.Textures("texSlotType", Count<eItemQuality>());
        reward.texSlotTypeBig = Inspector.Textures("texSlotTypeBig", Count<eItemQuality>());
        // There is one entry per eTierupType name, tagged with its own type by position.
        reward.tierUpWeight = new GUI_DungeonReward.structTierUpWeight[Count<eTierupType>()];
        for (int i = 0; i < reward.tierUpWeight.Length; i++)
        {
            reward.tierUpWeight[i].type = (eTierupType)i;
            // The first tier-up type gets weight 0 and every other type 10.
            reward.tierUpWeight[i].weight = i == 0 ? 0 : 10;
        }
        reward.damStatMeleeWeight = 1f;
        reward.damStatRangedWeight = 1f;
        reward.rareLimit = 0.8f;
        reward.statsLine = 0.6f;   // the stats rows below the dungeon's name
        // x from the middle of the screen: the player's lines on the left below the rating bar and
        // the line, the reward item on the right
        reward.posLine = 2.8f;
        // The player lines step down by 0.35, from y 3.1 to 4.25, all at x 4.
        reward.posPlayername = new Vector2(4f, 3.1f);
        reward.posPlayerLvl = new Vector2(4f, 3.55f);
        reward.posPlayerGold = new Vector2(4f, 3.9f);
        reward.posLevelCap = new Vector2(4f, 4.25f);
        reward.posRewardIcon = new Vector2(2.5f, 3f);
        reward.posRewardItem = new Vector2(2.3f, 3.5f);
        reward.posRewardText = new Vector2(3f, 5.1f);
        reward.fontSizeTierupDungeonName = 0.4f;
        reward.fontSizeWinGold = 0.3f;
        reward.fontSizeRating = 0.25f;
        reward.fontSizeInfo = 0.25f;
        reward.fontSizePlayer = 0.35f;
        reward.fontSizePlayerInfo = 0.25f;
        reward.fontSizeRewardText = 0.2f;
        reward.colorTierupDungeonName = Color.white;
        reward.colorWinGold = Color.yellow;
        reward.colorRatingTitle = Color.gray;
        reward.colorRatingResult = Color.white;
        reward.colorInfo = Color.white;
        reward.colorPlayerInfo = Color.white;
        reward.colorLevelCap = Color.white;
        reward.colorMagic = new Color(0.3f, 0.5f, 1f);
        reward.colorRare = Color.yellow;

        GUI_GameSettings options = Inspector.Add<GUI_GameSettings>(Inspector.Make("GameSettings", managers.transform));
        OptionsLayout(options);

        GUI_target target = Inspector.Add<GUI_target>(Inspector.Make("TargetInfo", managers.transform));
        target.guiSkinIblis = Skin;
        // Background, life and frame meshes are stacked at (0, 0.5) on the HUD plane.
        target.goEnemyInfoBg = HudMesh("EnemyInfoBg", hud, 0f, 0.5f);
        target.goEnemyInfoLife = HudMesh("EnemyInfoLife", hud, 0f, 0.5f);
        target.goEnemyInfoFrame = HudMesh("EnemyInfoFrame", hud, 0f, 0.5f);
        target.goDoT = new GameObject[3];
        // The three damage-over-time marks sit at x -0.2, -0.1 and 0, at y 0.45.
        for (int i = 0; i < 3; i++) target.goDoT[i] = HudMesh("EnemyInfoDoT" + i, hud, -0.2f + 0.1f * i, 0.45f);
        target.goRes = new GameObject[4];
        // The four resistance marks sit at x 0.05, 0.15, 0.25 and 0.35, to the right of the
        // damage-over-time marks on the same row.
        for (int i = 0; i < 4; i++) target.goRes[i] = HudMesh("EnemyInfoRes" + i, hud, 0.05f + 0.1f * i, 0.45f);
        // panel materials per enemy quality, resistance symbols per damage type
        target.matEnemyInfoBg = new Material[Count<eEnemyQualityType>()];
        // Null material arrays like these are filled by FillScene with blank materials named
        // matEnemyInfoLife[0] and so on.
        target.matEnemyInfoLife = new Material[Count<eEnemyQualityType>()];
        target.matEnemyInfoFrame = new Material[Count<eEnemyQualityType>()];
        target.matResWeak = new Material[Count<eDamageType>()];
        target.matResSmall = new Material[Count<eDamageType>()];
        target.matResBig = new Material[Count<eDamageType>()];
        target.posEnemyInfoName = R(0f, 0.1f, 4f, 0.4f);
        target.posEnemyInfoLvl = R(0f, 0.5f, 2f, 0.3f);
        target.fontSizeName = 0.3f;
        target.fontSizeLvl = 0.2f;

        item_info info = Inspector.Add<item_info>(Inspector.Make("ItemInfo", managers.transform));
        info.guiSkinIblis = Skin;
        info.colorItemQuality = new Color[Count<eItemQuality>()];
        // Every quality starts white. Only the four set below change, so normalQ, highQ and any
        // other quality stay white.
        for (int i = 0; i < info.colorItemQuality.Length; i++) info.colorItemQuality[i] = Color.white;
        info.colorItemQuality[(int)eItemQuality.unique] = new Color(0.8f, 0.5f, 0.2f);
        info.colorItemQuality[(int)eItemQuality.set] = new Color(0.2f, 0.9f, 0.2f);
        info.colorItemQuality[(int)eItemQuality.rare] = Color.yellow;
        info.colorItemQuality[(int)eItemQuality.magic] = new Color(0.3f, 0.5f, 1f);
        // DamageColors builds a new array on each call, so item_info and Game_Control get separate
        // arrays with equal values.
        info.colorDamageType = DamageColors();
        info.colorText = Color.white;
        info.colorAttribute = Color.white;
        info.colorRequirement = Color.red;   // a requirement the player does not meet
        info.colorReactionProp = Color.cyan;
        // Color is a struct, so colorSet copies the value out of the array. Later edits to the
        // array would not change it or the two fields copied from it.
        info.colorSet = info.colorItemQuality[(int)eItemQuality.set];
        info.colorSetReaction = info.colorSet;
        info.colorSetItemEquiped = info.colorSet;
        info.colorSetItem = Color.gray;      // a piece of the set not worn
        // the hint for an unidentified item, below its lines (x from the window's middle)
        info.posUnidentifiedText = new Vector2(0f, 2.2f);
        // The 2 x 2 box runs from x -1 to 1 around the middle, starting 0.3 below the hint text.
        info.posUnidentified = R(-1f, 2.5f, 2f, 2f);
        info.fontSizeText = 0.2f;
        info.fontSizeHeader = 0.3f;
        info.heightHeader = 0.5f;
        info.heightHeaderline = 0.3f;
        info.heightInfo = 0.3f;
        info.heightInfoLine = 0.25f;

        Quest_Manager quests = Inspector.Add<Quest_Manager>(Inspector.Make("QuestManager", managers.transform));
        quests.guiSkinIblis = Skin;
        // questButton is the button made under questHUD in the top bar.
        quests.goButtonQuest = questButton;
        quests.dragSpeed = 0.5f;   // a drag of half a box steps the journal by one quest

        EventControl events = Inspector.Add<EventControl>(Inspector.Make("EventControl", managers.transform));
        events.defaultDuration = 10f;
        // goEvent is made with Make, not HudMesh, so its place on the HUD plane is set by hand on
        // the next line, one unit in front like the HudMesh objects.
        events.goEvent = Inspector.Make("Event", hud.transform);
        events.goEvent.transform.localPosition = Place(0f, 0.35f);
        // These Mesh children sit at goEvent's origin, unscaled.
        events.meshIcon = Inspector.Mesh("EventIcon", events.goEvent.transform);
        events.meshLifeBar = Inspector.Mesh("EventLifeBar", events.goEvent.transform);
        // posHideIcon's y of 10 lies far outside the -0.6 to 0.6 of the HUD plane.
        events.posHideIcon = V4(0f, 10f, 1f, 0.1f);
        events.posPresentIcon = V4(0f, 0f, 1f, 0.2f);
        events.posShowIcon = V4(0.3f, 0.45f, 1f, 0.1f);

        Input_Control input = Inspector.Add<Input_Control>(Inspector.Make("InputControl", managers.transform));
        input.joystickCol = joystickCol;
        input.joystickButton = joystickButton;
        input.goButtonPortal = portalButton;
        input.joystickSensitivity = 10;

        missileControl missiles = Inspector.Add<missileControl>(Inspector.Make("MissileControl", managers.transform));
        // one missile per eMissFX: its body, hit effect and sounds
        missiles.missile = new missileControl.structMissile[Count<eMissFX>()];
        for (int i = 0; i < missiles.missile.Length; i++)
        {
            missiles.missile[i].type = (eMissFX)i;
            // Each body is its own prefab named missile_ followed by the enum name, with a
            // MeshRenderer but no MeshFilter.
            missiles.missile[i].body = Inspector.Prefab("missile_" + (eMissFX)i);
            Inspector.Add<MeshRenderer>(missiles.missile[i].body);
            missiles.missile[i].hitRadius = 0.5f;
            missiles.missile[i].hitFxParticle = Effect("missileHit_" + (eMissFX)i);
            // These are one-slot clip arrays inside the struct. When the struct is a
            // [Serializable] game type, FillScene names the clips by their path, for example
            // missile[0].hitFxAudioclip[0].
            missiles.missile[i].hitFxAudioclip = new AudioClip[1];
            missiles.missile[i].sfxAudioclip = new AudioClip[1];
        }
        missiles.sfxSplinter = new AudioClip[2];

        Grenade_Control grenades = Inspector.Add<Grenade_Control>(Inspector.Make("GrenadeControl", managers.transform));
        // grenadeTypes sizes four parallel arrays, so index i means the same grenade type in each.
        int grenadeTypes = Count<eGrenadeType>();
        grenades.grenadeBody = new GameObject[grenadeTypes];
        grenades.particleFX = new GameObject[grenadeTypes];
        grenades.particleExplodeFX = new GameObject[grenadeTypes];
        // The three GameObject arrays are filled in the loop, because FillScene leaves null
        // GameObjects null. sfx is left with nulls for FillScene to name.
        grenades.sfx = new AudioClip[grenadeTypes];
        for (int i = 0; i < grenadeTypes; i++)
        {
            grenades.grenadeBody[i] = Inspector.Prefab("grenade_" + (eGrenadeType)i);
            Inspector.Add<MeshRenderer>(grenades.grenadeBody[i]);
            grenades.particleFX[i] = Effect("grenadeFX_" + (eGrenadeType)i);
            grenades.particleExplodeFX[i] = Effect("grenadeExplodeFX_" + (eGrenadeType)i);
        }

        Skillbutton_Control skillButtonControl = Inspector.Add<Skillbutton_Control>(Inspector.Make("SkillbuttonControl", managers.transform));
        skillButtonControl.gameCam = gameCam;
        // This is the same array built for the HUD, so buttonGO[i] is the button at x 0.9 - 0.17 *
        // i.
        skillButtonControl.buttonGO = skillButtons;
        skillButtonControl.iconObject = new GameObject[5];
        skillButtonControl.fxObject = new GameObject[5];
        skillButtonControl.overlayObject = new GameObject[5];
        skillButtonControl.disabledObject = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            Transform b = skillButtons[i].transform;
            // Mesh puts each child at its button's origin. The four share one spot and differ only
            // in name and in the field that holds them.
            skillButtonControl.iconObject[i] = Inspector.Mesh("icon", b);
            skillButtonControl.fxObject[i] = Inspector.Mesh("fx", b);
            skillButtonControl.overlayObject[i] = Inspector.Mesh("overlay", b);
            skillButtonControl.disabledObject[i] = Inspector.Mesh("disabled", b);
        }

        minimap.scaleFoW = 32;
        minimap.minimapScale = 300f;
        // A new Material set here directly; FillScene keeps it as it is and gives it no
        // placeholder name.
        minimap.blitMat = new Material();

        TileEffect_Control tileEffects = Inspector.Add<TileEffect_Control>(Inspector.Make("TileEffectControl", managers.transform));
        tileEffects.tickInterval = 0.5f;
        // one visible floor effect per eDamageType
        tileEffects.prefabTileEffect = new GameObject[Count<eDamageType>()];
        for (int i = 0; i < tileEffects.prefabTileEffect.Length; i++) tileEffects.prefabTileEffect[i] = Effect("tileEffect_" + (eDamageType)i);

        playerStats stats = Inspector.Add<playerStats>(Inspector.Make("PlayerStats", managers.transform));
        stats.guiSkinIblis = Skin;

        // ----- the game control, last: its Start initializes the managers above -----
        GameObject gameGO = Inspector.Make("GameControl");
        Game_Control game = Inspector.Add<Game_Control>(gameGO);
        game.guiSkinIblis = Skin;
        game.basePlayerStats = PlayerStats;
        game.gameCam = gameCam;
        // This is the minimap's GameObject, not its MinimapControl.
        game.minimap = minimapGO;
        game.HUD = hud;
        game.leftHUD = leftHUD;
        game.rightHUD = rightHUD;
        game.controlsHUD = controlsHUD;
        game.lootHUD = lootHUD;
        game.statsHUD = statsHUD;
        game.skillHUD = skillHUD;
        game.questHUD = questHUD;
        game.portalHUD = portalHUD;
        // the marks on the skill and stats buttons that show new points after a level up
        game.goSkillButton = HudMesh("SkillButtonNew", skillHUD, 0f, 0.05f);
        game.goStatsButton = HudMesh("StatsButtonNew", statsHUD, 0f, 0.05f);
        game.ambientLight = ambientLight;
        game.torchLight = torchLight;
        game.ambientColorDark = new Color(0.3f, 0.3f, 0.4f);
        game.ambientColorLight = new Color(0.6f, 0.6f, 0.7f);
        // Mixer hands back the same five groups that StartGame used, since they are kept in static
        // fields.
        game.mixerMaster = Mixer("Master");
        game.mixerUI = Mixer("UI");
        game.mixerMusic = Mixer("Music");
        game.mixerAmbient = Mixer("Ambient");
        game.mixerGame = Mixer("Game");
        game.musicFadeSpeed = 0.5f;
        game.colorDamageType = DamageColors();
        game.colorMiss = Color.gray;
        game.colorBlock = Color.white;
        // This is a separate null array from dungeon.debugMat, filled by FillScene with its own
        // placeholders.
        game.debugMat = new Material[Count<eDebugTile>()];
        // With four aura names the array has three slots, and aura 1 reads slot 0.
        game.auraType = new Material[Count<eAuraType>() - 1];   // indexed by aura - 1 (none has none)
        game.editFontSizeDamage = 0.3f;
        // The 8 matches the Screen.height / 8 box that the layout values in this file are given
        // in.
        game.boxSideDiv = 8f;
        // the tutorial hints: Game_Control.Start fills the texts of 14
        game.tutorial = new Tutorial[14];
        for (int i = 0; i < game.tutorial.Length; i++)
        {
            // Each entry is created here and given its layout; FillScene then only fills whatever
            // this leaves unset.
            game.tutorial[i] = new Tutorial();
            game.tutorial[i].orientation = 1;
            game.tutorial[i].posTexture = R(-2f, 2f, 4f, 2f);
            // The texture runs 4 x 2 from y 2 to 4, and the text starts 0.2 below it, at 4.2.
            game.tutorial[i].posText = R(-1f, 4.2f, 2f, 0.6f);
            game.tutorial[i].delay = 1f;
        }
        // the arcade tables: per difficulty the level (its place in Game/Levels Rush) of each kind
        game.arcade.maxStage = 15;
        game.arcade.startGold = 100;
        game.arcade.resultScoreScale = 1000f;
        game.arcade.findMagicBonusOnDifficulty = PerDifficulty(0f, 50f, 100f);
        LevelEditor[] levels = Resources.LoadAll<LevelEditor>(RushLevels);
        // The three tables use the same loaded array, so an index means the same level in each.
        game.arcade.dungeonIndexOnDifficulty = LevelsOfType(levels, eLevelType.standard);
        game.arcade.hubIndexOnDifficulty = LevelsOfType(levels, eLevelType.hub);
        game.arcade.hellIndexOnDifficulty = LevelsOfType(levels, eLevelType.hell);
        // arena score per killed enemy quality and aura
        game.arenaScore_enemy = new int[Count<eEnemyQualityType>()];
        // Scores are 10, 20, 30 and so on, by quality index.
        for (int i = 0; i < game.arenaScore_enemy.Length; i++) game.arenaScore_enemy[i] = 10 * (i + 1);
        // a wave's goal time is its spawn time at the highest stress (the stress factor stretches the
        // spawn interval up to 3 times); each second under it scores timeBonus; an action event at
        // most every eventInterval seconds
        game.arenaControl.spawnIntervalMulti = 3f;
        game.arenaControl.timeBonus = 10;
        game.arenaControl.eventInterval = 20f;
        game.arenaScore_aura = new int[Count<eAuraType>()];
        // Aura 0 scores 0 and each following aura 5 more.
        for (int i = 0; i < game.arenaScore_aura.Length; i++) game.arenaScore_aura[i] = 5 * i;
        game.particle_multiplier = Inspector.Add<ParticleSystem>(Inspector.Make("particle_multiplier", hud.transform));
        game.particle_hiscore_big = Inspector.Add<ParticleSystem>(Inspector.Make("particle_hiscore_big", hud.transform));
        // the particle effects that StartParticleFX places, one per eParticleFX
        game.particleFX = new Game_Control.strParticleFX[Count<eParticleFX>()];
        // Each go is a prefab named particleFX_ followed by the enum name, carrying a
        // ParticleSystem.
        for (int i = 0; i < game.particleFX.Length; i++) game.particleFX[i].go = Effect("particleFX_" + (eParticleFX)i);
        // one entry per eUIsoundType: the speaker it plays on and its clips
        game.soundClip = new Game_Control.strSoundClip[Count<eUIsoundType>()];
        for (int i = 0; i < game.soundClip.Length; i++)
        {
            game.soundClip[i].soundType = (eUIsoundType)i;
            // Speaker decides by the sound's enum name; any name it does not recognise plays on
            // the item speaker.
            game.soundClip[i].speakerType = Speaker((eUIsoundType)i);
            game.soundClip[i].clip = new AudioClip[1];
        }
        game.sfxDungeonEvent = new AudioClip[5];
        // the kill-streak meter: a push per enemy quality, four stages
        game.skillBoost.killPush = new float[Count<eEnemyQualityType>()];
        // The push grows by 0.05 per quality index: 0.05, 0.10, 0.15 and so on.
        for (int i = 0; i < game.skillBoost.killPush.Length; i++) game.skillBoost.killPush[i] = 0.05f * (i + 1);
        game.skillBoost.drainBase = 0.05f;
        game.skillBoost.drainMax = 0.2f;
        // The five stage arrays have four entries each, index i meaning stage i. triggerValue
        // rises from 0.25 to 0.95.
        game.skillBoost.triggerValue = new[] { 0.25f, 0.5f, 0.75f, 0.95f };
        game.skillBoost.drainModStage = new[] { 1f, 1.5f, 2f, 3f };
        game.skillBoost.attackSpeed = new[] { 5, 10, 15, 20 };
        game.skillBoost.critChance = new[] { 0, 5, 10, 15 };
        game.skillBoost.attackRating = new[] { 10, 20, 30, 50 };
        game.skillBoost.goEnergy = HudMesh("SkillBoostEnergy", leftHUD, -0.95f, -0.1f);
        game.skillBoost.goGlow = new GameObject[4];
        // The four glows are stacked at the energy mesh's spot on leftHUD.
        for (int i = 0; i < 4; i++) game.skillBoost.goGlow[i] = HudMesh("SkillBoostGlow" + i, leftHUD, -0.95f, -0.1f);
        // goEnergy now carries a ParticleSystem as well as the MeshFilter and MeshRenderer from
        // HudMesh.
        game.skillBoost.particle = Inspector.Add<ParticleSystem>(game.skillBoost.goEnergy);
        game.skillBoost.clip = new AudioClip[4];
        // the on-screen message
        game.message.colorHeader = Color.yellow;
        game.message.colorText = Color.white;
        game.message.colorInfo = Color.gray;
        game.message.fontSizeHeader = 0.45f;
        game.message.fontSizeText = 0.3f;
        game.message.fontSizeRank = 0.3f;
        // Fade in 0.3, stay 2 and fade out 0.5 add up to 2.8.
        game.message.fadeInDuration = 0.3f;
        game.message.fadeOutDuration = 0.5f;
        game.message.stayDuration = 2f;
        // layout, in box sides
        game.posMinimapName = R(12.5f, 0.2f, 0f, 0f);
        game.fontSizeMinimap = 0.25f;
        game.colorMinimapName = Color.white;
        game.posArcadeScore = R(0.3f, 1.2f, 0f, 0f);
        game.posArcadeScoreMulti = R(0.3f, 1.7f, 0f, 0f);
        game.posArcadeText = R(0.3f, 0.9f, 0f, 0f);
        game.posDungeonClearedText = R(4f, 0.4f, 0f, 0f);
        game.fontSizeArcadeScore = 0.45f;
        game.fontSizeArcadeText = 0.25f;
        game.colorArcadeScore = Color.white;
        game.colorArcadeText = Color.white;

        // As in StartGame, this must be the last step of the builder.
        Inspector.FillScene();
    }

    // A position on the HUD plane: x from -1 (left edge) to 1 (right edge), y from -0.6 (bottom)
    // to 0.6 (top) on a 16:9 screen, one unit in front of the camera.
    static Vector3 Place(float x, float y)
    {
        // z 1 puts the point one unit along the parent's forward axis. x and y are passed through
        // unchanged.
        return new Vector3(x, y, 1f);
    }

    static GameObject HudMesh(string name, GameObject parent, float x, float y)
    {
        GameObject go = Inspector.Mesh(name, parent.transform);
        // Place is used when the parent is a root, is named HUD, or is a direct child of HUD.
        // Otherwise the mesh lies flat in its parent at z 0. leftHUD's child gets (x, y, 1), while
        // lootHUD's child, under topBar, gets (x, y, 0).
        go.transform.localPosition = parent.transform.parent == null || parent.name == "HUD" || parent.transform.parent.name == "HUD" ? Place(x, y) : new Vector3(x, y, 0f);
        // Every HUD mesh is shrunk to a tenth in its parent's space.
        go.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        return go;
    }

    // A HUD button: a box collider on layer 10 (GUI), which Input_Control finds by name.
    static GameObject HudButton(string name, GameObject parent, float x, float y)
    {
        GameObject go = HudMesh(name, parent, x, y);
        // HudMesh runs first, so the button keeps its MeshFilter and MeshRenderer and gains the
        // collider on top.
        Inspector.Add<BoxCollider>(go);
        go.layer = 10;
        return go;
    }

    // A particle effect prefab.
    static GameObject Effect(string name)
    {
        GameObject go = Inspector.Prefab(name);
        // The ParticleSystem is the prefab's only added component; its parent is the inactive
        // holder.
        Inspector.Add<ParticleSystem>(go);
        return go;
    }

    // x, y, z: a place on the HUD, w: the icon's size
    static Vector4 V4(float x, float y, float z, float w)
    {
        // The struct is filled field by field. All four fields must be set before v is returned,
        // or C# rejects the use of an unassigned local.
        Vector4 v;
        v.x = x;
        v.y = y;
        v.z = z;
        v.w = w;
        return v;
    }

    static float[] PerDifficulty(params float[] values)
    {
        float[] a = new float[Count<eGameDifficulty>()];
        // Missing values repeat the last one. With five difficulties, (1, 2, 4) gives {1, 2, 4, 4,
        // 4}; with two it gives {1, 2}. At least one value is needed, or the index -1 throws.
        for (int i = 0; i < a.Length; i++) a[i] = values[Math.Min(i, values.Length - 1)];
        return a;
    }

    static float[] Fill(int n, float value)
    {
        // n of 0 gives an empty array; a negative n throws.
        float[] a = new float[n];
        for (int i = 0; i < n; i++) a[i] = value;
        return a;
    }

    // The place in `levels` of the level of `type` for each difficulty: the n-th level of that
    // type for difficulty n, the last one where there are fewer.
    static int[] LevelsOfType(LevelEditor[] levels, eLevelType type)
    {
        System.Collections.Generic.List<int> found = new System.Collections.Generic.List<int>();
        // found keeps the matching indexes in the order of levels.
        for (int i = 0; i < levels.Length; i++)
            if (levels[i].type == type) found.Add(i);
        int[] a = new int[Count<eGameDifficulty>()];
        // With levels [hub, standard, standard, hell] and three difficulties, standard gives {1,
        // 2, 2} and hell {3, 3, 3}. A type with no match gives all zeros.
        for (int d = 0; d < a.Length; d++) a[d] = found.Count == 0 ? 0 : found[Math.Min(d, found.Count - 1)];
        return a;
    }

    static Color[] DamageColors()
    {
        Color[] c = new Color[Count<eDamageType>()];
        // Every damage type starts white, and the six named below are recoloured; any other type
        // stays white.
        for (int i = 0; i < c.Length; i++) c[i] = Color.white;
        c[(int)eDamageType.fire] = new Color(1f, 0.4f, 0f);
        c[(int)eDamageType.ice] = Color.cyan;
        c[(int)eDamageType.lightning] = Color.yellow;
        c[(int)eDamageType.poison] = new Color(0.2f, 0.9f, 0.2f);
        c[(int)eDamageType.magic] = new Color(1f, 0.2f, 1f);
        c[(int)eDamageType.bleeding] = Color.red;
        return c;
    }

    // The speaker each UI sound plays on.
    static eUIspeakerType Speaker(eUIsoundType sound)
    {
        string n = sound.ToString();
        // The tests run in order and the first match wins. eventMusicLoading is picked out by
        // value before any name test.
        if (sound == eUIsoundType.eventMusicLoading) return eUIspeakerType.musicEvent;
        if (n.StartsWith("window")) return eUIspeakerType.window;
        if (n.StartsWith("quest") || n.StartsWith("cannot")) return eUIspeakerType.speak;
        // Five examples: buttonClick goes to select, fullHealing to buff, levelUp to unique and
        // respawn to effect. A name matching none of the tests goes to item.
        if (n.StartsWith("skill") || n.StartsWith("checkBox") || n == "buttonClick" || n == "listScroll" || n == "countUp") return eUIspeakerType.select;
        if (n.StartsWith("buff") || n == "fullHealing") return eUIspeakerType.buff;
        if (n.StartsWith("tierIntro") || n == "levelUp") return eUIspeakerType.unique;
        if (n == "bait_explosion" || n == "corpseExplosion" || n == "malfunction" || n == "respawn") return eUIspeakerType.effect;
        return eUIspeakerType.item;
    }

    // The slot frames by item quality and the socket overlays by socket count (1..6), shared by
    // the trade window and the windows that borrow them.
    static void SlotTextures(trade_control trade)
    {
        // Four texture sets have one texture per quality; the two socket sets have six each, for
        // one to six sockets.
        trade.texSlotType = Inspector.Textures("texSlotType", Count<eItemQuality>());
        trade.texSlotTypeBig = Inspector.Textures("texSlotTypeBig", Count<eItemQuality>());
        trade.texSlotTypeSelected = Inspector.Textures("texSlotTypeSelected", Count<eItemQuality>());
        trade.texSlotTypeBigSelected = Inspector.Textures("texSlotTypeBigSelected", Count<eItemQuality>());
        trade.texSocketSmall = Inspector.Textures("texSocketSmall", 6);
        trade.texSocketBig = Inspector.Textures("texSocketBig", 6);
        trade.posHintSwipe = R(1f, 3f, 3f, 1f);
    }

    static void InventoryLayout(GUI_Inventory inv)
    {
        inv.guiSkinIblis = Skin;
        // socket positions by socket count (1..6), in box sides within a slot
        inv.socketPlacementSmall = new GUI_Inventory.SocketPlacement[6];
        inv.socketPlacementBig = new GUI_Inventory.SocketPlacement[6];
        for (int n = 0; n < 6; n++)
        {
            // Entry n is for n + 1 sockets, so entry 0 holds one position and entry 5 holds six.
            inv.socketPlacementSmall[n].pos = new Vector2[n + 1];
            inv.socketPlacementBig[n].pos = new Vector2[n + 1];
            for (int k = 0; k <= n; k++)
            {
                // k % 2 picks the column and k / 2, integer division, the row. Five sockets give
                // (0, 0), (0.25, 0), (0, 0.25), (0.25, 0.25) and (0, 0.5). The big slot doubles
                // each step.
                inv.socketPlacementSmall[n].pos[k] = new Vector2(0.25f * (k % 2), 0.25f * (k / 2));
                inv.socketPlacementBig[n].pos[k] = new Vector2(0.5f * (k % 2), 0.5f * (k / 2));
            }
        }
        // gem pictures by gem type and quality, rune pictures by rune type
        inv.gemTex = new GUI_Inventory.SocketBitmap[Count<eSocketGemType>()];
        // gemTex holds structs, so the indexed write sets each element's tex in place, one texture
        // per socket quality.
        for (int i = 0; i < inv.gemTex.Length; i++) inv.gemTex[i].tex = Inspector.Textures("gemTex_" + (eSocketGemType)i, Count<eSocketQuality>());
        inv.runeTex = Inspector.Textures("runeTex", Count<eSocketRuneType>());
        // bag switch pictures: by number of bags (3..6) and by the bag shown (0..5)
        inv.texBagSwitchBG = Inspector.Textures("texBagSwitchBG", 4);
        inv.texBagSwitchSelect = Inspector.Textures("texBagSwitchSelect", 6);
        // the identify cooldown in 20 frames
        inv.texIdentifyStage = Inspector.Textures("texIdentifyStage", 20);
        // the worn items that lose durability, their weight and warning icon
        eInvBodyItem[] worn = { eInvBodyItem.helm, eInvBodyItem.armor, eInvBodyItem.gloves, eInvBodyItem.boots, eInvBodyItem.shield, eInvBodyItem.melee, eInvBodyItem.ranged };
        // There is one entry per worn slot, in the order of the worn array above.
        inv.durabilityItems = new GUI_Inventory.strDurabilityItems[worn.Length];
        for (int i = 0; i < worn.Length; i++)
        {
            inv.durabilityItems[i].type = worn[i];
            inv.durabilityItems[i].damageWeight = 1f;
            // x steps by 0.4, from 1.0 for the helm to 3.4 for the ranged weapon at index 6.
            inv.durabilityItems[i].pos = new Vector2(1f + 0.4f * i, 1.2f);
        }
        inv.durabilityItemSize = 0.35f;
        inv.posDurabilityWarning = new Vector2(3f, 1.6f);
        inv.colorDurabilityDamaged = Color.yellow;
        inv.colorDurabilityHardDamaged = Color.red;
        // the body slots, in box sides within the window (5 x 5 above the bag)
        inv.posRelic = R(0f, 0f, 1f, 1f);
        inv.posAmulet = R(3f, 0f, 1f, 1f);   // (4, 0) is the help box
        inv.posHelm = R(2f, 0f, 1f, 1f);
        inv.posPotion = R(0f, 4f, 1f, 1f);
        // The ranged and melee slots take the outer columns 0 and 4, and the armor and shield
        // columns 2 and 3, all two boxes tall from row 1.
        inv.posRanged = R(0f, 1f, 1f, 2f);
        inv.posMelee = R(4f, 1f, 1f, 2f);
        inv.posArmor = R(2f, 1f, 1f, 2f);
        inv.posShield = R(3f, 1f, 1f, 2f);
        // Rings and boots share row 3, at columns 1, 2 and 3.
        inv.posRingLeft = R(1f, 3f, 1f, 1f);
        inv.posGloves = R(1f, 1f, 1f, 1f);
        inv.posBoots = R(2f, 3f, 1f, 1f);
        inv.posRingRight = R(3f, 3f, 1f, 1f);
        inv.posGold = R(2.5f, 4.3f, 0f, 0f);
        // The bag switch, identify and interact-all buttons share row 4 with the potion at column
        // 0.
        inv.posBagSwitch = R(4f, 4f, 1f, 1f);
        inv.posIdentify = R(1f, 4f, 1f, 1f);
        inv.posInteractAll = R(3f, 4f, 1f, 1f);
    }

    // The options window: one row per setting (text, checkbox, slider), in box sides from the
    // middle of the screen.
    static void OptionsLayout(GUI_GameSettings o)
    {
        o.guiSkinIblis = Skin;
        o.testClip = new AudioClip[Count<eAudioMixerType>()];
        o.posMenuMarkerHeight = 0f;
        o.posMenuTextHeight = 0.5f;
        o.fontSizeMenuText = 0.3f;
        o.colorMenuText = Color.gray;
        o.colorMenuTextSelected = Color.white;
        // Each row lists the names whose fields share that row. The first seven rows belong to the
        // game tab and the rest to the video tab.
        string[][] rows = {
            // game tab
            new[] { "Minimap" }, new[] { "Autofight" }, new[] { "Autoheal" }, new[] { "AutoOpen", "AutoOpen1", "AutoOpen2" },
            new[] { "Show", "ShowDamage", "ShowTargetOutline" }, new[] { "AutoStat" }, new[] { "Tutorial" },
            // video tab
            new[] { "GraphicsQuality" }, new[] { "ChangeWarning" }, new[] { "ShowFPS" }, new[] { "Particles" }, new[] { "Fog" },
            new[] { "Shadows" }, new[] { "LightQualityHigh" }, new[] { "ShowLoot" } };
        for (int r = 0; r < rows.Length; r++)
        {
            // The game tab spaces rows 0.85 apart from 1.4. The video tab restarts at 1.4 with a
            // 0.7 step: row 3 is at 3.95 and row 9 at 2.8.
            float y = r < 7 ? 1.4f + 0.85f * r : 1.4f + 0.7f * (r - 7);
            for (int k = 0; k < rows[r].Length; k++)
            {
                // The columns within a row sit 3.5 apart: x -5.5, -2 and 1.5.
                float x = -5.5f + 3.5f * k;
                // Each name tries five field names. SetRect skips any field that is missing or is
                // not a Rect, so only the ones that exist are set.
                SetRect(o, "pos" + rows[r][k] + "Text", R(x, y, 2.5f, 0.6f));
                SetRect(o, "pos" + rows[r][k] + "Checkbox", R(x + 2.5f, y - 0.1f, 0.8f, 0.8f));
                // Bar and Energy do not depend on k, so every name in a row aims them at the same
                // slider place, x -1.5 and 5 wide.
                SetRect(o, "pos" + rows[r][k] + "Bar", R(-1.5f, y, 5f, 0.6f));
                SetRect(o, "pos" + rows[r][k] + "Energy", R(-1.5f, y, 5f, 0.6f));
                SetRect(o, "pos" + rows[r][k] + "Header", R(1f, y - 0.4f, 0f, 0f));
            }
        }
        o.posChangeWarning = R(1f, 1f, 0f, 0f);   // above the graphics quality bar
        o.posGraphicsQualityName = new Rect[5];
        o.posGraphicsQualityNameSelected = new Rect[5];
        for (int i = 0; i < 5; i++)
        {
            // The name and its selected version share five points, a box apart, from x -1 to 3.
            o.posGraphicsQualityName[i] = R(-1f + 1f * i, 2.1f, 0f, 0f);
            o.posGraphicsQualityNameSelected[i] = R(-1f + 1f * i, 2.1f, 0f, 0f);
        }
        // the audio tab: five rows from posAudioBar down
        o.posAudioBar = R(-4f, 1.5f, 8f, 1f);
        // The energy bar is the inner 6 of the 8-wide bar: -3 to 3 inside -4 to 4.
        o.posAudioBarEnergy = R(-3f, 1.5f, 6f, 1f);
        o.posAudioButtonSlide = R(-0.5f, 1.5f, 1f, 1f);
        // The mute button is the first box of the bar, at its left end.
        o.posButtonMute = R(-4f, 1.5f, 1f, 1f);
        o.posAudioText = R(3f, 1.8f, 0f, 0f);
        o.fontSizeAudioText = 0.25f;
        o.colorAudioText = Color.white;
        o.colorBarFrame = Color.white;
        o.colorBarBg = Color.gray;
        o.colorBarEnergyOn = Color.yellow;
        o.colorBarEnergyOff = Color.gray;
    }

    static void SetRect(object target, string field, Rect value)
    {
        System.Reflection.FieldInfo f = target.GetType().GetField(field);
        // GetField finds only public instance fields by their exact name. A missing field, or one
        // of another type, is skipped without error.
        if (f != null && f.FieldType == typeof(Rect)) f.SetValue(target, value);
    }

    static void SkilltreeLayout(GUI_Skilltree tree)
    {
        tree.guiSkinIblis = Skin;
        tree.cooldownMulti = 1f;
        // the tier thresholds of each tree (five rising steps)
        tree.tier = new GUI_Skilltree.structTier[Count<eSkillTreeType>()];
        // A new threshold array is made for each tree, so the trees do not share one array.
        for (int i = 0; i < tree.tier.Length; i++) tree.tier[i].skillPointsOnTier = new[] { 5, 10, 15, 20, 25 };
        // the selection animation (9 frames) and the level marks (quote 0..12)
        tree.texSkillSelected = Inspector.Textures("texSkillSelected", 9);
        tree.texPassiveSelected = Inspector.Textures("texPassiveSelected", 9);
        // There are thirteen level textures each, named texSkillLevel[0] to texSkillLevel[12].
        tree.texSkillLevel = Inspector.Textures("texSkillLevel", 13);
        tree.texPassiveLevel = Inspector.Textures("texPassiveLevel", 13);
        tree.skillSelectionSpeed = 9f;
        tree.baseCostReset = 1000;
        tree.posTreeButton = new Rect[Count<eSkillTreeType>()];
        tree.posTreeName = new Rect[Count<eSkillTreeType>()];
        for (int i = 0; i < tree.posTreeButton.Length; i++)
        {
            // Tree buttons sit 1.2 apart from x 0.2, and each name is 0.5 further right, under its
            // button.
            tree.posTreeButton[i] = R(0.2f + 1.2f * i, 0.1f, 1f, 1f);
            tree.posTreeName[i] = R(0.7f + 1.2f * i, 1.1f, 0f, 0f);
        }
        tree.posSkillParamText = new Rect[4];
        tree.posSkillParamValue = new Rect[4];
        for (int i = 0; i < 4; i++)
        {
            // The four parameter rows are at y 4, 4.4, 4.8 and 5.2.
            tree.posSkillParamText[i] = R(4.5f, 4f + 0.4f * i, 0f, 0f);
            tree.posSkillParamValue[i] = R(1f, 4f + 0.4f * i, 0f, 0f);
        }
        tree.posSkillsEquip = new Rect[5];
        // The equip buttons run from x 0.2 to 4.6. The last ends at 5.6, inside the 5.8-wide
        // posEquipedSkillsBg.
        for (int i = 0; i < 5; i++) tree.posSkillsEquip[i] = R(0.2f + 1.1f * i, 6.8f, 1f, 1f);
        // the tier column on the left (bars stack upward from y 6.5), the skills beside it, the
        // selected skill's text on the right (x from the right edge), the equipped row at the bottom
        tree.posTierFrame = R(0.2f, 1.5f, 1f, 5f);
        tree.posTierEnergy = R(0.3f, 6.5f, 0.8f, 5f);
        tree.posTierHideEnergy = R(0.2f, 1.5f, 1f, 5f);
        tree.posTierDot = R(0.4f, 6.5f, 0.6f, 0.6f);
        tree.posTierNumbers = R(1.2f, 6.5f, 0f, 0f);
        tree.posTierUp = R(0.2f, 1.2f, 1f, 0.5f);
        tree.posSkillButtonCorrection = R(2f, -1.5f, 0f, 0f);
        tree.posSkillName = R(3f, 1.5f, 0f, 0f);
        tree.posSkillInfo1 = R(5.5f, 2f, 5f, 0.4f);
        tree.posSkillInfo2 = R(5.5f, 2.4f, 5f, 0.4f);
        tree.posSkillInfo3 = R(5.5f, 2.8f, 5f, 0.4f);
        tree.posSkillInfo4 = R(5.5f, 3.2f, 5f, 0.4f);
        tree.posSkillLevel = R(3f, 3.7f, 0f, 0f);
        tree.posButtonLvlUp = R(4f, 5.8f, 2f, 1f);
        tree.posLvlUpText = R(3f, 5.5f, 0f, 0f);
        tree.posSkillPointsAvaliable = R(0f, 6.3f, 0f, 0f);
        tree.posSkillPointsAvaliableText = R(0f, 6.0f, 0f, 0f);
        tree.posEquipedSkillsBg = R(0f, 6.7f, 5.8f, 1.2f);
        tree.posResetButton = R(6.5f, 6.8f, 2f, 1f);
        tree.posResetText = new Vector2(7.5f, 6.6f);
        tree.posInfoIconText = R(1f, 0.3f, 0f, 0f);
        tree.posHeaderLine = R(14f, 1.1f, 14f, 0.1f);   // x from the right edge
        tree.posWinSecureCheck = R(3f, 2f, 6f, 4f);
        tree.posTextSecureCheck = new Vector2(0f, 1f);
        // The continue and cancel buttons are 3 apart, both 1 above the reference point.
        tree.posBtContinue = new Vector2(2.5f, -1f);
        tree.posBtCancel = new Vector2(-0.5f, -1f);
        tree.fontsizeTreeName = 0.3f;
        tree.fontsizeSkillName = 0.35f;
        tree.fontSizeText = 0.22f;
        tree.fontsizeTierNumbers = 0.25f;
        tree.fontSizeTextSecureCheck = 0.3f;
        // the selected skill's cooldown and induction: icon and number in the row of its level
        tree.posIconCooldown = R(5.5f, 3.5f, 0.5f, 0.5f);
        tree.posFrameInitCooldown = R(5.5f, 3.5f, 0.5f, 0.5f);
        tree.posCoolDown = R(4.7f, 3.75f, 0f, 0f);
        tree.posIconInduction = R(1.5f, 3.5f, 0.5f, 0.5f);
        tree.posInduction = R(0.7f, 3.75f, 0f, 0f);
        tree.colorTierNumbers = Color.white;
        tree.colorTierEnergy = Color.white;
        tree.colorSelectedSkill = Color.white;
        tree.colorSkillActive = Color.white;
        tree.colorSkillPassive = Color.white;
        tree.colorSkillLevel = Color.white;
        tree.colorTreeName = Color.gray;
        tree.colorTreeNameSelected = Color.white;
        tree.colorSkillName = Color.white;
        tree.colorText = Color.white;
        tree.colorParamText = Color.white;
        tree.colorParamValue = Color.white;
        tree.colorParamNorm = Color.white;
        tree.colorParamNext = new Color(0f, 1f, 0f);   // the value at the next level
        tree.colorFrameInitCooldown = Color.white;
        tree.colorCoolDown = Color.white;
        tree.colorInduction = Color.white;
        tree.colorTextSecureCheck = Color.white;
    }

    // The hero that Spawn_Control instantiates: Player_Control with its animator, the pivots and
    // effect objects it shows and hides, and the children it finds by name.
    static GameObject HeroPrefab()
    {
        GameObject hero = Inspector.Prefab("prefabHero");
        Inspector.Add<Animator>(hero);
        CapsuleCollider body = Inspector.Add<CapsuleCollider>(hero);
        // The capsule's centre is raised 1 unit above the hero's origin.
        body.center = new Vector3(0f, 1f, 0f);
        Player_Control player = Inspector.Add<Player_Control>(hero);
        player.init = PlayerStats;
        GameObject symbols = Inspector.Make("powerUpSymbols", hero.transform);
        foreach (string name in Enum.GetNames(typeof(ePowerUp)))
            if (name != "none") Inspector.Mesh(name, symbols.transform);
        Inspector.Mesh("bubble", hero.transform);
        player.meshWildBlow = Inspector.Mesh("meshWildBlow", hero.transform);
        player.moveFX = Inspector.Mesh("moveFX", hero.transform);
        player.bodyHitFX = new ParticleSystem[2];
        // The two particle systems are on child objects bodyHitFX0 and bodyHitFX1.
        for (int i = 0; i < player.bodyHitFX.Length; i++) player.bodyHitFX[i] = Inspector.Add<ParticleSystem>(Inspector.Make("bodyHitFX" + i, hero.transform));
        // weapon pivots in hand and on the back: one hand, two hand, spear, bow (eEquipType)
        player.handWeapon = new GameObject[4];
        player.holsterWeapon = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            // Pivots 0 to 3 are named hand_ or holster_ followed by the eEquipType name for that
            // index.
            player.handWeapon[i] = Inspector.Make("hand_" + (eEquipType)i, hero.transform);
            player.holsterWeapon[i] = Inspector.Make("holster_" + (eEquipType)i, hero.transform);
        }
        player.handShield = Inspector.Make("hand_shield", hero.transform);
        player.holsterShield = Inspector.Make("holster_shield", hero.transform);
        player.helmet = Inspector.Make("helmet", hero.transform);
        // the armour models a base item names by its armorSlot
        player.armorSlot = new GameObject[4];
        // The four armour meshes are named armor0 to armor3.
        for (int i = 0; i < player.armorSlot.Length; i++) player.armorSlot[i] = Inspector.Mesh("armor" + i, hero.transform);
        // the camera that takes the pin-up for the start menu
        player.faceCam = Inspector.Make("faceCam", hero.transform);
        // The Camera sits on a child of faceCam, not on faceCam itself.
        Inspector.Add<Camera>(Inspector.Make("faceCamera", player.faceCam.transform));
        // faceCam's own active flag is cleared, so Instantiate's copies keep it off even while the
        // copy itself is active. The holder's inactivity does not carry into copies.
        player.faceCam.SetActive(false);
        // There is one clip per ePowerUp name, "none" included, each filled by FillScene with a
        // placeholder named powerUpClip[i].
        player.powerUpClip = new AudioClip[Count<ePowerUp>()];
        return hero;
    }
}
