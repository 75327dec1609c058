/*
 * Runs the game scene's top-level lifecycle. On start it loads saved settings, restores or begins
 * an arcade session, and fits the HUD to the screen's aspect ratio. It then gives each UI speaker
 * type its own 2D AudioSource, finds the scene's controllers, initializes them, builds the levels
 * for rush or arena mode and starts loading the first dungeon. Each frame, Update either advances
 * level loading or, once the dungeon is ready, drives arena logic, the FPS counter, skill boost
 * and random ambient sounds; particle effects and the event-music crossfade run in every state.
 * Start fills shared fields such as gameSettings, arcade, LevelLoadingEvent and soundPlayer before
 * Update relies on them, and playerDataBroken halts Update when saved arcade data fails to load.
 * Settings, and in hub or hell levels the game and stash, are saved on pause and on quit.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using System;

public partial class Game_Control : MonoBehaviour {

	/// <summary>
	/// Enum names cached once per type. Only their Length is read here, to size per-enum arrays and
	/// loops, so each array index equals the integer of the matching enum value.
	/// </summary>
	private static readonly string[]	eUIspeakerTypeNames		= Enum.GetNames(typeof(eUIspeakerType));
	private static readonly string[]	eGuiModeNames			= Enum.GetNames(typeof(eGuiMode));
	private static readonly string[]	eEnemyQualityTypeNames	= Enum.GetNames(typeof(eEnemyQualityType));
	private static readonly string[]	eItemTypeNames			= Enum.GetNames(typeof(eItemType));
	private static readonly string[]	eLootTypeNames			= Enum.GetNames(typeof(eLootType));

	//----------------------------------
	//---------In Unity modified--------
	//----------------------------------
	private Key keyword;

	public Color[]				colorDamageType;
	public Color				colorMiss;
	public Color				colorBlock;
	public Material[]			debugMat;
	/// <summary>
	/// Start writes fourteen localized texts into indices 0 to 13, so this array needs at least
	/// fourteen entries or Start throws an IndexOutOfRangeException.
	/// </summary>
	public Tutorial[]			tutorial;

	public eArcadeMode			gameMode;
	public Arcade_Mode			arcade;

	[Header("GUI")]
	public Texture2D			texLoadingBarBG;
	public Texture2D			texLoadingBarFill;
	public Texture2D			texLoadingBarFrame;
	public Texture2D			black;
	private Rect				rectLoadingBar;
	private Rect				rectLoadingBarFill;
	public GUISkin				guiSkinIblis;
	private float				boxSide;
	private Rect				rectFPS;
	private Rect				rectFPSbg;
	private Rect				rectArcadeScore;
	private Rect				rectArcadeScoreMulti;
	public Rect					posArcadeScore;
	public Rect					posArcadeScoreMulti;

	private Rect				rectArcadeText;
	public Rect					posArcadeText;
	private Rect				rectArcadeInfo;
	public Rect					posDungeonClearedText;

	public float				fontSizeArcadeScore;
	public float				fontSizeArcadeText;
	public Color				colorArcadeScore;
	public Color				colorArcadeText;

	private Rect				rectMinimapName;
	public Rect					posMinimapName;
	public float				fontSizeMinimap;
	public Color				colorMinimapName;
	public Texture2D			loadingScreen;
	public Texture2D			texCheatLine;	// Used to separate the categories of cheats
	public Texture2D			texCheatHelp;

	private bool				showLoadingScreen;
	private float				loadingBarScale;

	/// <summary>
	/// Start forces this false in the Windows editor and true on Android and iPhone; on every other
	/// platform the inspector value stays.
	/// </summary>
	public bool					isTouchScreen;

	[Header ("Dungeon Stats")]
	public DungeonStatistics[]	stats;

	[Header ("Cheat")]
	public bool					debugTiles;
	public bool					allEnemiesSleep;
	public bool					sleepCheat;
	public string				command;
	private string				lastCommand;
	public Rect					rectTargetable = new Rect (-0.3f, -0.3f, 1.6f, 1.6f);
	public Rect					rectMissiles = new Rect (-0.05f, -0.05f, 1.05f, 1.05f);
	public Rect					rectOnScreen = new Rect( 0.1f, 0.1f, 0.8f, 0.8f);
	private string				cheatHelpText;
	public bool					guiCheatActive;
	public bool					showEnemyList;

	[Header ("GameObjects")]
	public GameObject			gameCam;
	private Camera				gameCamera;
	public GameObject			minimap;
	public Shader				shaderBlit;
	public GameObject			leftHUD;
	public GameObject			rightHUD;
	public GameObject			controlsHUD;
	public GameObject			lootHUD;
	public GameObject			statsHUD;
	public GameObject			skillHUD;
	public GameObject			questHUD;
	public GameObject			portalHUD;
	public GameObject			HUD;
	public Light				ambientLight;
	public Light				torchLight;
	private Fog_Control[]		sectorFog;
	public Color				ambientColorDark;
	public Color				ambientColorLight;
	private Particle_Control[]	sectorParticle;

	public BasePlayerStats		basePlayerStats;
	public SkillBoost				skillBoost;

	/// <summary>
	/// Start replaces this with a new instance before InitGUI, so any inspector value is discarded.
	/// Update reads inProgress and dungeonIsReadyToPlay to pick its branch.
	/// </summary>
	public LoadLevelClass		LevelLoadingEvent;

	public LevelClass			dungeon;
	/// <summary>
	/// Filled by InitializeLevels_rush. Start indexes it through arcade.dungeonIndexOnDifficulty
	/// for the current difficulty to count tiers, so that call must come first.
	/// </summary>
	private LevelClass[] gameLevel;

	[Header("Level-Control")]
	public string				playerName;

	/// <summary>
	/// Crossfade flags read by Update. startEventMusic is tested first, so when both are set the
	/// fade toward speaker 9 runs, and stopEventMusic waits until that fade clears its flag.
	/// </summary>
	private bool				stopEventMusic;
	private bool				startEventMusic;
	/// <summary>
	/// Volume change per second of scaled time; at 0.5, a full crossfade from 0 to 1 takes two
	/// seconds.
	/// </summary>
	public float				musicFadeSpeed;

	private List<strParticleFX>	activeParticleFX;
	public strParticleFX[]		particleFX;

	private RemoteScript remote;

	[Header("GUI-System")]
	public GUIInfo[]			guiInfo;
	[Header("Click timings")]
	public float				mouseDownDurationForInfo;
	public float				mouseDownDurationForCompare;

	[Header("Audio Mixer")]
	public AudioMixerGroup		mixerMaster;
	public AudioMixerGroup		mixerUI;
	public AudioMixerGroup		mixerMusic;
	public AudioMixerGroup		mixerAmbient;
	public AudioMixerGroup		mixerGame;
	/// <summary>
	/// Index n holds the speaker for eUIspeakerType value n. Update reaches two of them by the
	/// fixed indices 6 and 9.
	/// </summary>
	private structSoundPlayer[]	soundPlayer;

	[Header("Audio Clips/SoundType")]
	public strSoundClip[]		soundClip;

	[Header("Audio Dungeon-Events")]
	public AudioClip[]			sfxDungeonEvent;

	private AudioSource			ambientLoopSpeaker;
	private AudioSource			ambientSpeaker;
	private List<AudioClip>		ambientClips;
	/// <summary>
	/// Update plays a clip once Time.time - ambientLastTime exceeds ambientRandomDelay. That delay
	/// starts at 0, so the first clip plays in the first ready frame that has clips.
	/// </summary>
	private float				ambientLastTime;
	private float				ambientRandomDelay;
	/// <summary>
	/// Base interval for ambient one-shots. Each wait is drawn from 75% to 125% of it, so 20 gives
	/// 15 to 25 seconds.
	/// </summary>
	private float				ambientDelay;

	[Header("Aura Materials")]
	public Material[]			auraType;

	public GameObject			goSkillButton;
	public GameObject			goStatsButton;

	public GameSettings			gameSettings;

	/// <summary>
	/// Frames counted since fpsLastTime are turned into lastFpsCount about every 0.2 seconds of
	/// real time.
	/// </summary>
	private float				fpsLastTime;
	private int					fpsCount;
	public int					lastFpsCount;

	public bool					hintsLockScreenTouch;

	private bool				hintsActive;
	public Texture2D			texOkButton;
	public Texture2D			texCancelButton;
	public Texture2D			texTutorialBG;

	private List<strDamageMessage>	damageList;
	[Header("Damage Visualisation")]
	public float						editFontSizeDamage;

	[Header("Message-System")]
	public MessageClass					message;
	/// <summary>
	/// Start sets this from the aspect ratio (11, 10, 9 or 8) and passes it to the shop's
	/// Initialize.
	/// </summary>
	public float						boxSideDiv;
	private List<string>				messagePrompter;
	private float						messagePrompterLastStartTime;
	public bool							gotPointReset;

	/// <summary>
	/// Set when saved arcade data can't be loaded. Update then returns at once, because Start
	/// stopped before creating LevelLoadingEvent and the other state that Update uses.
	/// </summary>
	private bool						playerDataBroken;
	private int							addStageOnDeath;
	private float						lastTimeLowMemWarning;

	[Header("Arena")]
	public ArenaControl					arenaControl;
	public int[]						arenaScore_enemy;
	public int[]						arenaScore_aura;
	//----------------------------------
	//-------------Rest Code------------
	//----------------------------------
	private Vector3						leftHudPos;
	private Vector3						rightHudPos;
	private List<string>				arenaMessage = new List<string>();
	public List<Vector2>				arenaMultiplierPos = new List<Vector2>();
	public ParticleSystem				particle_multiplier;
	public ParticleSystem				particle_hiscore_big;

	//----------------------------------
	//---------Functions----------------
	//----------------------------------
	IEnumerator asyncLoad (string sceneName ) {
		// Waits one frame before the load request is made.
		yield return null;

		// With allowSceneActivation false, Unity loads the scene in the background but holds the
		// switch until activation is allowed again.
		AsyncOperation ao = SceneManager.LoadSceneAsync( sceneName);
		ao.allowSceneActivation = false;

		// Held progress stops at 0.9, so the loop ends there, and dividing by 0.9 maps it to 0..1;
		// for example, 0.45 shows as 0.5.
		while (ao.progress < 0.9f) {
			LevelLoadingEvent.bar.size = Vector2.one;
			LevelLoadingEvent.progress = ao.progress / 0.9f;
			yield return null;
		}

		ao.allowSceneActivation = true;
	}

	void OnEnable() { 
		// Subscribed on enable and removed on disable, so the static Application.lowMemory event
		// stops calling this component once it is disabled.
		Application.lowMemory += OnLowMemory;
	}

	void OnDisable() {
		Application.lowMemory -= OnLowMemory;
	}

	void OnLowMemory() {
		// Shows at most one warning per 60 seconds of game time. Because lastTimeLowMemWarning
		// starts at 0, a callback before Time.time passes 60 shows nothing.
		if (Time.time - lastTimeLowMemWarning > 60f) {
			lastTimeLowMemWarning = Time.time;
			InitOnScreenMessage(eMessageType.lowMemWarning, null, eMessagePos.up, 2f, 0, 0);
		}
	}

	void OnApplicationPause(bool state) {
		// Only the pausing call (true) saves anything; resuming does nothing.
		if (state == true) {
			//very important at level increases otherwise you can lose points
			FileIO.SaveGameSettings(gameSettings, true);
			if (dungeon.type == eLevelType.hub || dungeon.type == eLevelType.hell) {//only store at hub allows to play forever without worries
				SaveGame();
				SaveStash();
			}
		}
	}

	void OnApplicationQuit() {
		FileIO.SaveGameSettings(gameSettings, true);
		if (dungeon.type == eLevelType.hub || dungeon.type == eLevelType.hell) {//only store at hub allows to play forever without worries
			SaveGame();
			SaveStash();
		}
	}
	
	/// <summary>
	/// Converts Input.mousePosition, whose origin is bottom-left, into GUI coordinates with a
	/// top-left origin by flipping y; on a 1080-pixel-high screen, a mouse at y=1000 becomes 80. z
	/// is dropped.
	/// </summary>
	public Vector2 mousePosGUI() {
		Vector3 mousePos3d = Input.mousePosition;
		return new Vector2( mousePos3d.x, Screen.height - Input.mousePosition.y);
	}

	void Start() {
	keyword = new Key();
		tutorial[0].text = keyword.tutorial_00;
		tutorial[1].text = keyword.tutorial_01;
		tutorial[2].text = keyword.tutorial_02;
		tutorial[3].text = keyword.tutorial_03;
		tutorial[4].text = keyword.tutorial_04;
		tutorial[5].text = keyword.tutorial_05;
		tutorial[6].text = keyword.tutorial_06;
		tutorial[7].text = keyword.tutorial_07;
		tutorial[8].text = keyword.tutorial_08;
		tutorial[9].text = keyword.tutorial_09;
		tutorial[10].text = keyword.tutorial_10;
		tutorial[11].text = keyword.tutorial_11;
		tutorial[12].text = keyword.tutorial_12;
		tutorial[13].text = keyword.tutorial_13;

		// Gives enumDifficulty one translated name per eGameDifficulty value. Casting n picks the
		// right name only when the values run from 0 to size-1.
		Int32 size = Enum.GetNames( typeof( eGameDifficulty ) ).Length;
		keyword.enumDifficulty = new string[size];

		for( Int32 n = 0; n < size; n++ ) {
			keyword.enumDifficulty[n] = Localization.Translate("enum.difficulty." +((eGameDifficulty) n).ToString());
		}
		
		messagePrompter = new List<string>();
		
		gameCamera = gameCam.GetComponent<Camera>();
		damageList = new List<strDamageMessage>();
		
		if (Application.platform == RuntimePlatform.WindowsEditor) {
			isTouchScreen = false;
		}
		else if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			isTouchScreen = true;
		}
		
		Vector2 screenRes = new Vector2( Screen.width, Screen.height);
		// Aspect ratio of the current resolution, width over height.
		float ratio = screenRes.x / screenRes.y;
		//adjust huds
		float d = (1.777777f-ratio )*0.75f;
		leftHudPos = new Vector3(d, 0, 0); leftHUD.transform.localPosition = leftHudPos;
		rightHudPos = new Vector3(-d, 0, 0); rightHUD.transform.localPosition = rightHudPos;
		Debug.Log ("Start Game with Resolution: "+screenRes+", Ratio: "+ratio);

		ADHelper.Instance.ShowBanner( "" );

		// Examples: 5:4 (1.25) gives 11, 4:3 (1.333) gives 10, 16:10 (1.6) gives 9, and 16:9
		// (1.778) gives 8.
		if( ratio < 1.3f) {
			boxSideDiv = 11;
		}
		else if( ratio < 1.55f) {
			boxSideDiv = 10;
		}
		else if( ratio < 1.61f) {
			boxSideDiv = 9;
		}
		else boxSideDiv = 8;

		// Loaded before the session branch, since that branch reads continueArcadeSession,
		// gameToPlay and arcadeMode.
		gameSettings = FileIO.LoadGameSettings();
		gameSettings.lastTimePlayed = DateTime.Now;


		if (gameSettings.continueArcadeSession) {
			ArcadeData ad = FileIO.LoadArcadeGame(gameSettings.gameToPlay);
			// Missing or unreadable save: the start scene is loaded and the flag stops Update. The
			// return skips everything below, so no speakers, controllers or LevelLoadingEvent are
			// created.
			if (ad == null) {
				//ERROR: ArcadeData is missing or corrupt
				SceneManager.LoadScene("startGame");
				playerDataBroken = true;
				return;
			}
			else {
				playerName = ad.player_name;

				arcade.difficulty = ad.difficulty;

				arcade.playTime = ad.playTime;

				arcade.damTotalMelee = ad.damTotalMelee;
				arcade.damTotalRanged = ad.damTotalRanged;

				arcade.stageIndex = ad.stageIndex;

				// Clamps a stored stage above maxStage down to maxStage.
				if (arcade.stageIndex > arcade.maxStage) {
					arcade.stageIndex = arcade.maxStage;
				}

				arcade.deflowered = ad.deflowered;

				arcade.sgOpen = ad.sgOpen;

				// Stage index and score are stored as hexadecimal text, then parsed, offset and
				// integer-divided. An empty value is replaced by the offset's own hex text, so the
				// parse yields 0. The score is read only when the stage index is above 0;
				// otherwise arenaControl.score keeps its current value.
				if (gameSettings.arcadeMode == eArcadeMode.arena) { //Arena Code
					if (string.IsNullOrEmpty(ad.a_sSt)) {
						ad.a_sSt = 6377.ToString("X");
					}
					arenaControl.stageIndex = (Int32.Parse(ad.a_sSt, System.Globalization.NumberStyles.HexNumber ) - 6377 ) / 2814;
					if (arenaControl.stageIndex > 0) {
						if (string.IsNullOrEmpty(ad.a_sSc)) {
							ad.a_sSc = 3698.ToString("X");
						}
						arenaControl.score = (Int32.Parse( ad.a_sSc, System.Globalization.NumberStyles.HexNumber) - 3698) / 2584;
					}
					// Five spawn points, each starting at (0, 0).
					arenaControl.spawnPoint = new Vector2Int[5];
					for (Int32 n = 0; n < arenaControl.spawnPoint.Length; n++) {
					 	arenaControl.spawnPoint[n] = new Vector2Int();
					}
					arenaControl.wavePrepareDuration = 10; 
					arenaControl.lootDuration = 30;
				}
			}
		}
		else {
			// New session: the name and difficulty come straight from settings.
			playerName = gameSettings.gameToPlay;
			arcade.difficulty = gameSettings.difficultyToPlay;
		}

		goSkillButton.SetActive(false);
		goStatsButton.SetActive(false);

		// Loot, stats and skill HUDs sit side by side, while the quest and portal HUDs are placed
		// far away at x 10.
		lootHUD.transform.localPosition = new Vector3(0.18f, 0, 0);
		statsHUD.transform.localPosition = new Vector3(0.44f, 0, 0);
		skillHUD.transform.localPosition = new Vector3(0.7f, 0, 0);
		questHUD.transform.localPosition = new Vector3(10f, 0, 0);
		portalHUD.transform.localPosition = new Vector3(10f, 0, 0);

		// Renderer.material gives this renderer its own material instance, so resetting _vOffset
		// leaves the shared asset untouched. isActive always holds four flags, whatever goGlow's
		// length.
		skillBoost.matEnergy = skillBoost.goEnergy.transform.GetComponent<Renderer>().material;
		skillBoost.matEnergy.SetFloat("_vOffset", 0f);
		skillBoost.isActive = new bool[4];
		for (Int32 n = 0; n < skillBoost.goGlow.Length; n++) {
			skillBoost.goGlow[n].SetActive(false);
		}

		// Must exist before InitGUI runs and before Update reads it.
		LevelLoadingEvent = new LoadLevelClass();
		LevelLoadingEvent.dungeonIsReadyToPlay = false;

		InitGUI();

		activeParticleFX = new List<strParticleFX>();

		// Each speaker is its own AudioSource on this GameObject: fully 2D, not playing on awake,
		// and routed to a mixer group by type.
		soundPlayer = new structSoundPlayer[eUIspeakerTypeNames.Length];
		for (Int32 n = 0; n < eUIspeakerTypeNames.Length; n++) {
			soundPlayer[n].speakerType = (eUIspeakerType) n;
			soundPlayer[n].speaker = gameObject.AddComponent<AudioSource>();
			soundPlayer[n].speaker.spatialBlend = 0f;
			soundPlayer[n].speaker.playOnAwake = false;

			switch (soundPlayer[n].speakerType) {
			case eUIspeakerType.window:
			case eUIspeakerType.select:
			case eUIspeakerType.item:
			case eUIspeakerType.effect:
			case eUIspeakerType.speak:
			case eUIspeakerType.buff:
			case eUIspeakerType.unique:
			case eUIspeakerType.skillBoost:
				soundPlayer[n].speaker.outputAudioMixerGroup = mixerUI;
				break;
			case eUIspeakerType.ambient:
				soundPlayer[n].speaker.outputAudioMixerGroup = mixerAmbient;
				soundPlayer[n].speaker.loop = false;
				break;
			// Both music types loop: regular music goes to the music group and event music to the
			// ambient group.
			case eUIspeakerType.music:
				soundPlayer[n].speaker.outputAudioMixerGroup = mixerMusic;
				soundPlayer[n].speaker.loop = true;
				break;
			case eUIspeakerType.musicEvent:
				soundPlayer[n].speaker.outputAudioMixerGroup = mixerAmbient;
				soundPlayer[n].speaker.loop = true;
				break;
			}
		}

		// Two extra ambient speakers: one for a looping background clip, and one for the one-shots
		// Update picks at random from ambientClips.
		ambientLoopSpeaker = gameObject.AddComponent<AudioSource>();
		ambientLoopSpeaker.outputAudioMixerGroup = mixerAmbient;
		ambientLoopSpeaker.loop = true;
		ambientLoopSpeaker.spatialBlend = 0f;
		ambientLoopSpeaker.playOnAwake = false;

		ambientSpeaker = gameObject.AddComponent<AudioSource>();
		ambientSpeaker.outputAudioMixerGroup = mixerAmbient;
		ambientSpeaker.loop = false;
		ambientSpeaker.spatialBlend = 0f;
		ambientSpeaker.playOnAwake = false;

		ambientClips = new List<AudioClip>();

		mouseDownDurationForInfo = 0.1f;
		mouseDownDurationForCompare = 0.3f;

		guiInfo = new GUIInfo[eGuiModeNames.Length];
		for (Int32 n = 0; n < eGuiModeNames.Length; n++) {
			guiInfo[n].mode = (eGuiMode) n;
		}
		guiInfo[0].on = true;

		// Each controller is found once here. The first group is initialized before the levels are
		// built and the dungeon load starts; the shop needs settings and boxSideDiv.
		remote.shopControl			= InstanceFinder.Find<GUI_shop>();
		remote.lootControl			= InstanceFinder.Find<floorLoot>();
		remote.tradeControl			= InstanceFinder.Find<trade_control>();
		remote.statControl			= InstanceFinder.Find<playerStats>();
		remote.inventoryControl		= InstanceFinder.Find<GUI_Inventory>();
		remote.skillControl			= InstanceFinder.Find<GUI_Skilltree>();
		remote.dungeonControl		= InstanceFinder.Find<Dungeon_Control>();
		remote.spawnControl			= InstanceFinder.Find<Spawn_Control>();
		remote.questControl			= InstanceFinder.Find<Quest_Manager>();
		remote.gameSettingsControl	= InstanceFinder.Find<GUI_GameSettings>();
		remote.itemControl			= InstanceFinder.Find<item_control>();
		remote.inputControl			= InstanceFinder.Find<Input_Control>();
		remote.missileControl		= InstanceFinder.Find<missileControl>();
		remote.grenadeControl		= InstanceFinder.Find<Grenade_Control>();
		remote.skillButtonControl	= InstanceFinder.Find<Skillbutton_Control>();
		remote.cameraControl		= InstanceFinder.Find<CameraMovement>();
		remote.stashControl			= InstanceFinder.Find<GUI_stash>();
		remote.merchantControl		= InstanceFinder.Find<GUI_merchant>();
		remote.craftingControl		= InstanceFinder.Find<GUI_crafting>();
		remote.tileEffectControl	= InstanceFinder.Find<TileEffect_Control>();
		remote.rewardControl		= InstanceFinder.Find<GUI_DungeonReward>();
		remote.itemInfoControl		= InstanceFinder.Find<item_info>();
		remote.minimapControl		= InstanceFinder.Find<MinimapControl>();
		remote.triggerControl		= InstanceFinder.Find<Trigger_Manager>();
		remote.targetInfoControl	= InstanceFinder.Find<GUI_target>();
		remote.eventControl			= InstanceFinder.Find<EventControl>();

		remote.shopControl.Initialize(gameSettings, boxSideDiv);
		remote.dungeonControl.Initialize();
		remote.minimapControl.Initialize();
		remote.missileControl.Initialize();
		remote.grenadeControl.Initialize();
		remote.tileEffectControl.Initialize();
		remote.spawnControl.Initialize();
		remote.questControl.Initialize();
		remote.rewardControl.Initialize();
		remote.itemInfoControl.Initialize();

		if (gameSettings.arcadeMode == eArcadeMode.rush) {
			InitializeLevels_rush();
			// Tier count of the level picked for the current difficulty.
			Int32 tierCount = gameLevel[arcade.dungeonIndexOnDifficulty[(int) arcade.difficulty]].tier.tierList.Count;
			// stats gets tierCount + 1 entries while stageCleared and bossKilled get tierCount.
			// Each stats entry holds one killed and one total counter per enemy quality.
			stats = new DungeonStatistics[tierCount + 1];
			for (Int32 n = 0; n < stats.Length; n++) {
				stats[n] = new DungeonStatistics();
				stats[n].killedEnemies = new int[eEnemyQualityTypeNames.Length];
				stats[n].totalEnemies = new int[eEnemyQualityTypeNames.Length];
			}
			arcade.stageCleared = new bool[tierCount];
			arcade.bossKilled = new bool[tierCount];

			// A new session, or a continued one that is not deflowered, starts in a standard
			// dungeon; only a continued, deflowered session starts in the hub.
			if (!gameSettings.continueArcadeSession || !arcade.deflowered) {
				InitLoadDungeon(eLevelType.standard);
			}
			else {
				InitLoadDungeon(eLevelType.hub);
			}
		}
		else if (gameSettings.arcadeMode == eArcadeMode.arena) {
			// eventControl is initialized only in arena mode. One stats entry covers the whole
			// arena.
			remote.eventControl.Initialize();
			InitializeLevel_arena(gameSettings.difficultyToPlay);
			stats = new DungeonStatistics[1];
			stats[0] = new DungeonStatistics();
			stats[0].killedEnemies = new int[eEnemyQualityTypeNames.Length];
			stats[0].totalEnemies = new int[eEnemyQualityTypeNames.Length];
			InitLoadDungeon(eLevelType.arena);
		}
		// The quests that continue no other quest open once their levels exist; follow-ups open from ExecQuest.
		foreach (QuestEditor quest in Resources.LoadAll<QuestEditor>("Game/Quests")) if (string.IsNullOrEmpty(quest.rootQuestID)) remote.questControl.CreateQuest(quest);

		// The second group is initialized after the dungeon load has started and the root quests
		// exist.
		remote.inputControl.Initialize();
		remote.lootControl.Initialize();
		remote.tradeControl.Initialize();
		remote.craftingControl.Initialize();
		remote.statControl.Initialize();
		remote.inventoryControl.Initialize();
		remote.skillControl.Initialize();
		remote.stashControl.Initialize();
		remote.merchantControl.Initialize();
		remote.itemControl.Initialize();
		remote.gameSettingsControl.Initialize();

		InitCheatData();
	}

	void Update() {
		// Set by Start when arcade data failed to load; much of the state below was never created.
		if (playerDataBroken) {
			return;
		}

		// While loading, only the loading event advances; arena, FPS, skill boost and ambient
		// logic wait until the dungeon is ready.
		if (LevelLoadingEvent.inProgress) {
			ManageLevelLoadingEvent();
		}
		else if (LevelLoadingEvent.dungeonIsReadyToPlay) {
			if (gameSettings.arcadeMode == eArcadeMode.arena) {
				ManageArenaControl();
			}

			// Frames per real-time window: 12 frames over 0.2 seconds gives 12 × 5 = 60.
			// realtimeSinceStartup is unaffected by Time.timeScale.
			if (gameSettings.showFps || guiInfo[6].on) {
				fpsCount++;
				if (Time.realtimeSinceStartup - fpsLastTime >= 0.2f) {
					lastFpsCount = (int)(fpsCount * (1f / (Time.realtimeSinceStartup - fpsLastTime)));
					fpsLastTime = Time.realtimeSinceStartup;
					fpsCount = 0;
				}
			}

			if (skillBoost.value > 0f) {
				ManageSkillBoost();
			}

			// Picks a random clip, then draws the next wait from 75% to 125% of ambientDelay.
			if (ambientClips.Count > 0 && Time.time - ambientLastTime > ambientRandomDelay) {
				ambientRandomDelay = UnityEngine.Random.Range(ambientDelay * 0.75f, ambientDelay * 1.25f);
				ambientLastTime = Time.time;
				ambientSpeaker.clip = ambientClips[UnityEngine.Random.Range(0, ambientClips.Count)];
				ambientSpeaker.Play();
			}
		}

		// Runs in every state, including while a level loads.
		if (activeParticleFX.Count > 0) {
			ManageParticleFX();
		}

		// Fades speaker 6 down and speaker 9 up. A step can overshoot or stop short of a bound, so
		// once both are at their limits they are set to exactly 0 and 1 and the flag is cleared.
		if (startEventMusic) {
			if (soundPlayer[6].speaker.volume > 0f) {
				soundPlayer[6].speaker.volume -= musicFadeSpeed * Time.deltaTime;
			}
			if (soundPlayer[9].speaker.volume < 1f) {
				soundPlayer[9].speaker.volume += musicFadeSpeed * Time.deltaTime;
			}
			if (soundPlayer[6].speaker.volume <= 0f && soundPlayer[9].speaker.volume >= 1f) {
				startEventMusic = false;
				soundPlayer[6].speaker.volume = 0f;
				soundPlayer[9].speaker.volume = 1f;
			}
		}
		else if (stopEventMusic) {
			if (soundPlayer[6].speaker.volume < 1f) {
				soundPlayer[6].speaker.volume += musicFadeSpeed * Time.deltaTime;
			}
			if (soundPlayer[9].speaker.volume > 0f) {
				soundPlayer[9].speaker.volume -= musicFadeSpeed * Time.deltaTime;
			}
			if (soundPlayer[6].speaker.volume >= 1f && soundPlayer[9].speaker.volume <= 0f) {
				stopEventMusic = false;
				soundPlayer[6].speaker.volume = 1f;
				soundPlayer[9].speaker.volume = 0f;
			}
		}
	}
}
