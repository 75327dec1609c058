/*
 * Draws a slide-in OnGUI shop panel showing the player's soul points, a level-cap progress bar,
 * in-app purchase buttons and ad-based free rewards. Initialize must run first: it builds
 * translated text, boxSide-scaled rects, audio sources and the starting ShopInfo, and it applies
 * purchase flags that PurchaseSuccess buffered before initialization. InitShop starts a slide up,
 * and Update moves heightWindow each frame until StartShop runs. StartShop computes points and any
 * bonus, and a small state machine in Update then counts that bonus in, raising the level cap and
 * saving gameSettings through FileIO. CreateShopItems rebuilds the shopItem row whenever
 * purchases, the cap or free-reward indices change, and OnGUI draws that row and handles its
 * clicks. Soul points are derived from purchased products or the spEarned lists, and the cap from
 * the threshold table in baseplayerStats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;

public class GUI_shop : MonoBehaviour
{
	/// <summary>
	/// Translates every UI string once, when Initialize constructs it. OnGUI and the ad and reward
	/// handlers read keyword, so those paths need Initialize to have run. The avaliableIn text is
	/// used as a format string that receives minutes and seconds as its two arguments.
	/// </summary>
	class Key
	{
		// Internationalization
		public string vipMember = Localization.Translate ("startcontrol.vipMember");
		public string raiseLevelCap = Localization.Translate ("shop.header.raiseLevelCap");
		public string maxLevelCap = Localization.Translate ("shop.header.maxLevelCap");
		public string levelCapNow = Localization.Translate ("shop.levelCapNow");
		public string levelCapNext = Localization.Translate ("shop.levelCapNext");
		public string soulPoints = Localization.Translate ("shop.soulPoints");
		public string dailyGift = Localization.Translate ("shop.dailyGift");
		public string watchAdd = Localization.Translate ("shop.watchAdd");
		public string avaliableIn = Localization.Translate ("shop.avaliableIn");
		public string waitConnection = Localization.Translate ("shop.waitConnection");
		public string plzWait = Localization.Translate ("shop.plzWait");
		public string closeShop = Localization.Translate ("shop.closeShop");
		public string restorePurchase = Localization.Translate ("shop.restorePurchase");
		public string videoNotReady = Localization.Translate ("shop.videoNotReady");
		public string caching = Localization.Translate ("shop.caching");
		public string networkNotReady = Localization.Translate ("shop.networkNotReady");
		public string networkNotFound = Localization.Translate ("shop.networkNotFound");
		public string failedShowVideo = Localization.Translate ("shop.failedShowVideo");
		public string checkConnection = Localization.Translate ("shop.checkConnection");

		/// <summary>
		/// Body text of the treasure gift popup that CreateRewardItem fills.
		/// </summary>
		public string dropped = Localization.Translate ("reward.droppedToFloor");
	}
	Key keyword;



	//----- Structs -----------------------------------------------------
	private struct strInitShop
	{
		/// <summary>
		/// Where the shop was opened from. It picks showAdAllowed in InitShop, whether a bonus
		/// count runs in StartShop, which free items CreateShopItems offers, and what the close
		/// button does.
		/// </summary>
		public eShopFrom from;
		/// <summary>
		/// Run result, clamped to zero or more by InitShop; StartShop multiplies it by
		/// soulPointDungeonReward, so 0.5 with a reward of 400 gives a bonus of 200.
		/// </summary>
		public float result;
		/// <summary>
		/// Extra points added to the bonus only when opened from eShopFrom.reward while the cap is
		/// below the maximum.
		/// </summary>
		public int bonusPoints;
	}

	/// <summary>
	/// Per-product data; productInfo is indexed by (int)eProductID, so its order must follow the
	/// enum. IsVip checks type, and GetSoulpoints takes the highest levelCap among purchased
	/// products.
	/// </summary>
	[Serializable]
	public struct ProductWeight
	{
		public eProductID	pid;
		public eProductType type;
		public int			levelCap;
		public int			levelCapAdd;
	}

	/// <summary>
	/// Live values behind the soul point display and the cap bar. Initialize and StartShop replace
	/// it with a fresh struct built from saved settings, and Update's count-up changes it frame by
	/// frame.
	/// </summary>
	[Serializable]
	public struct ShopInfo
	{
		/// <summary>
		/// Kept as float so the count-up can add fractional amounts each frame; OnGUI rounds it
		/// with {0:0}.
		/// </summary>
		public float	soulpoints;
		/// <summary>
		/// Bonus still waiting to be counted in; OnGUI shows it as +N while it is above zero.
		/// </summary>
		public float	soulpointBonus;
		/// <summary>
		/// Whole bonus frozen when the transfer starts, recorded into spEarned.game when spFromGame
		/// is set.
		/// </summary>
		public int		soulpointsAdded;
		public int		finalSoulpoints;
		/// <summary>
		/// Transfer rate per second: the bonus divided by the transfer duration.
		/// </summary>
		public float	countBonus;
		/// <summary>
		/// Progress from the current cap's threshold toward the next one, 0 at the threshold and
		/// nearing 1 just below the next; 0 at the last table entry.
		/// </summary>
		public float	capPosRelative;
		public float	capPosX;
		/// <summary>
		/// Soul point total at which Update raises levelCap by one.
		/// </summary>
		public int		nextCapSoulpoints;
		public int		levelCap;
		public bool 	vip;
		/// <summary>
		/// Selects where a counted bonus is recorded: true adds it to spEarned.game, false logs a
		/// free soul point gift in vid1 and advances freeSoulpointsIndex.
		/// </summary>
		public bool		spFromGame;
	}

	/// <summary>
	/// One button in the shop row. IAP entries use price, info and purchased, while ShowAd entries
	/// use showAdType, freeText and the pointer tag. All rects stay empty until CreateShopItems
	/// lays out the row.
	/// </summary>
	[Serializable]
	public struct ShopItem
	{
		public eProductType	type;
		public eProductID	pid;
		/// <summary>
		/// A purchased item gets the overlay texture and no clickable button.
		/// </summary>
		public bool			purchased;
		public Texture2D	texButton;
		public Rect			rectButton;
		public string		price;
		public Rect			rectPrice;
		public Rect			rectPriceShadow;
		public string		info;
		public Rect			rectInfo;
		//-showAd
		public eShowAdType	showAdType;
		public string		freeText;
		public Rect			rectFreeText;
		public int			freeSoulpoints;
		public int			freeTreasureLevel;
		public int			showAdBonus;
		public Texture2D	texPointer;
		public Rect			rectPointer;
	}

	/// <summary>
	/// Persisted soul point history inside gameSettings. The three lists are summed only while no
	/// owned product has a cap of 25 or more; in that case spOffset is added to the product-derived
	/// points instead.
	/// </summary>
	[Serializable]
	public struct SpEarned
	{
		public List<int>	vid1;
		public List<int>	vid2;
		public List<int>	game;
		/// <summary>
		/// Difference between the shown total and the product-only total. It is saved after each
		/// count-up and reset to 0 by PurchaseSuccess.
		/// </summary>
		public int			spOffset;
	}

	//-- bridge to android shop: constant array string building ------------------

	private static readonly string[] eProductIDNames = Enum.GetNames(typeof(eProductID));

	//----- GUI -----------------------------------------------------
	[Header("GUI")]
	public	GUISkin		guiSkinIblis;

	[Header("Bitmaps")]
	public	Texture2D 	texPointer;
	public	Texture2D 	texBar;
	public	Texture2D 	texBarActive;
	public	Texture2D 	texCap;
	public	Texture2D 	texCapActive;
	public	Texture2D 	texBtContinue;
	public	Texture2D 	texBtClose;
	public	Texture2D 	texBlendLeft;
	public	Texture2D 	texBlendRight;
	/// <summary>
	/// Button faces by tier, picked in CreateIapItem: 0 for VIP, 1 for atrium, 2 for purgatory and
	/// 3 for inferno products.
	/// </summary>
	public	Texture2D[] texProductItem;

	public	Texture2D	texFreeSP;
	public	Texture2D	texFreeTreasure;

	public	Texture2D	texOverlayPurchased;
	public Texture2D	texReAskBG;
	public Texture2D 	texBlack;
	public Texture2D	texBtRestore;
	public Texture2D	texFreeTag;
	/// <summary>
	/// Frame sequences for the three bursts, chosen by InitBonusBurst's animSet 0, 1 and 2.
	/// </summary>
	public Texture2D[]	texBonusBurst;
	public Texture2D[]	texBonusGold;
	public Texture2D[]	texBonusShow;
	/// <summary>
	/// Item frames indexed by (int)item.quality - 1 in CreateRewardItem; the big set is used for
	/// items flagged invBig.
	/// </summary>
	public Texture2D[]	texItemSlotBig;
	public Texture2D[]	texItemSlot;

	/// <summary>
	/// Points at whichever burst array InitBonusBurst chose; OnGUI reads frames from it.
	/// </summary>
	private Texture2D[]	texBonusAnim;

	private Rect 	rectPointer;
	private Rect 	rectBar;
	private Rect 	rectBarActive;
	/// <summary>
	/// Three cap markers with their level numbers plus two captions. They are allocated in
	/// Initialize and repositioned by UpdateCapPos.
	/// </summary>
	private Rect[]	rectCap;
	private Rect[] 	rectCapText;
	private Rect[] 	rectCapLevel;
	private Rect 	rectBlendLeft;
	private Rect	rectBlendRight;
	private Rect 	rectSoulpoints;
	private Rect 	rectSoulpointsBonus;
	private Rect	rectSoulpointsText;
	private Rect 	rectTitle;
	private Rect 	rectCloseShopText;
	private Rect	rectCloseShopButton;
	private Rect	rectMessageWindow;
	private Rect	rectMessageHeader;
	private Rect	rectMessageText;
	private Rect	rectMessageButton;
	private Rect	rectTreasureGiftWindow;
	private Rect	rectTreasureGiftIcon;
	private Rect	rectTreasureGiftHeader;
	private Rect	rectTreasureGiftText;
	private Rect	rectTreasureGiftButton;
	private Rect	rectBonusAnim;
	private Rect 	rectRestoreButton;
	private Rect 	rectRestoreText;

	/// <summary>
	/// Positioning values are in units of boxSide, mostly measured from screen centre. heightWindow
	/// is the live vertical offset of the whole panel: Screen.height hides it, and Update moves it
	/// toward slideGoal.
	/// </summary>
	[Header("Positioning")]
	public float	heightWindow;
	public float	heightWindowPart;
	/// <summary>
	/// Slide target used by every InitShop source, multiplied by boxSide.
	/// </summary>
	public float	heightWindowFull;
	public float	heightTitle;
	public float	xMinProductButton;
	public float	distanceProductButton;
	public Vector2	sizeProductButton;
	public float	heightProductButton;
	public Vector2	posPointerOffset;
	public float	heightProductPrice;
	public float	heightProductInfo;
	public float	heightSpBonus;
	public float	heightTreasureLevel;
	public float	offsetShadow;
	public Rect		posPointer;
	public Vector2	posBar;
	public Vector2	posBarActive;	
	public float	posCapLevel;
	public Vector2	posBlendLeft;
	public Vector2	posBlendRight;
	public Vector2	posSoulpoints;
	public Vector2 	posSoulpointsBonus;
	public Vector2 	posSoulpointsText;
	public Vector2	posCloseShopText;
	public Vector2	posCloseShopButton;
	public Rect		posMessageWindow;
	public float	heightMessageHeader;
	public float	heightMessageText;
	public float	heightMessageButton;
	public Rect		posTreasureGiftWindow;
	public Rect		posTreasureGiftIcon;
	public float	heightTreasureGiftHeader;
	public float	heightTreasureGiftText;
	public float	heightTreasureGiftButton;

	/// <summary>
	/// Font sizes are multiplied by boxSide and written into the skin's custom styles just before
	/// each label is drawn.
	/// </summary>
	[Header("FontSize")]
	public float 	fontSizeTitle;
	public float 	fontSizeSoulpoints;
	public float	fontSizeSoulpointsText;
	public float	fontSizeCapNumber;
	public float	fontSizeCapText;
	public float	fontSizeShopPrice;
	public float	fontSizeShopInfo;
	public float	fontSizeHeaderText;
	public float	fontSizeStandardText;
	public float	fontSizeFreeSoulpoints;
	public float	fontSizeFreeTreasureLevel;

	[Header("Color")]
	public Color	colorTitle;
	public Color	colorSoulpoints;
	public Color	colorSoulpointsBonus;
	public Color	colorSoulpointsText;
	public Color	colorShopPrice;
	public Color	colorShopInfo;
	public Color	colorHeaderText;
	public Color	colorStandardText;
	/// <summary>
	/// Tint for the running burst, set per animSet.
	/// </summary>
	private Color  	colorBonusAnim;

	//----- Data -----------------------------------------------------
	[Header("Data")]
	public bool 			isActive = false;
	public BasePlayerStats 	baseplayerStats;
	public GameSettings		gameSettings;
	/// <summary>
	/// Layout unit, Screen.height / boxSideDiv. Every rect and font size scales by it; for example,
	/// 1080 / 12 gives 90 pixels.
	/// </summary>
	private float			boxSide;
	/// <summary>
	/// OnGUI draws nothing while this is false. InitShop sets it, and the end of the slide-down
	/// clears it.
	/// </summary>
	public bool 			guiActive;
	public int[]			showAdBonus;
	public int[]			showAdDelay;
	/// <summary>
	/// Free soul point amounts indexed by freeSoulpointsIndex. The item is offered while the index
	/// is at most 10, so indices 0 to 10 are read.
	/// </summary>
	public int[]			freeSpAmount;
	/// <summary>
	/// Cooldown in seconds after showAdLastTime[0] before the next free soul point gift, indexed
	/// the same way.
	/// </summary>
	public int[]			freeSpDelay;
	/// <summary>
	/// Base treasure level per freeTreasureIndex; freeTreasureDelay gives the cooldown after
	/// showAdLastTime[1].
	/// </summary>
	public int[]			freeTreasureLevel;
	public int[]			freeTreasureDelay;
	private string[]		infoProduct;
	/// <summary>
	/// Multiplier that turns the run result into bonus soul points in StartShop.
	/// </summary>
	public int 				soulPointDungeonReward;
	public int 				soulPointBossReward;
	public int				soulPointFinalReward;
	/// <summary>
	/// Start and length of the current phase; Update compares Time.time - startTime against
	/// duration.
	/// </summary>
	private float			startTime;
	private float			duration;
	/// <summary>
	/// Count-up phase: none, showBonus while the bonus is announced, and addBonus while it is
	/// transferred.
	/// </summary>
	private eShopState		state;
	private bool			bonusAnim;
	/// <summary>
	/// Fractional frame index. Its speed equals the frame count, so each burst lasts about one
	/// second.
	/// </summary>
	private float			bonusAnimIndex;
	private float			bonusAnimSpeed;
	private	int				bonusAnimSet;
	/// <summary>
	/// Target for heightWindow; Update stops the slide and acts when it is reached.
	/// </summary>
	private float			slideGoal;
	private bool 			slideUp;
	private bool 			slideDown;
	public float			slideSpeed;
	/// <summary>
	/// ShowAd items take their own drawing path only while this is true. It is cleared once a
	/// start-menu count-up reaches the maximum cap.
	/// </summary>
	private bool			showAdAllowed;
	/// <summary>
	/// While set, every shop button is disabled and a wait message covers the panel.
	/// </summary>
	public bool 			waitPanel = false;
	public bool 			showMessageWindow;
	private string			messageText;
	private string			messageHeaderText;
	public bool 			showTreasureGift;
	private string			treasureGiftText;
	private string			treasureGiftHeaderText;
	private Texture2D		treasureGiftIcon;
	private Texture2D		treasureGiftFrame;
	private bool			treasureGiftIconBig;
	private DateTime		videoTimerLast;

	public string[] 		productPriceString;
	/// <summary>
	/// Set at the end of Initialize; before then PurchaseSuccess only buffers flags.
	/// </summary>
	public bool				isInitialized		= false;

    /// <summary>
    /// Marks that playStoreProduct holds flags received before initialization, for Initialize to
    /// apply.
    /// </summary>
    private	bool			havePlaystoreData = false;
    private strInitShop		shopInit;
	/// <summary>
	/// Rebuilt by CreateShopItems. OnGUI loops over it, so it must exist before guiActive is set,
	/// which InitShop ensures.
	/// </summary>
	public List<ShopItem>	shopItem;
	/// <summary>
	/// Localized product descriptions aligned with eProductIDNames and looked up by (int)pid.
	/// </summary>
	private string[]		shopItemNote;
	/// <summary>
	/// Read with the same indices as gameSettings.pidPurchased in IsVip, GetSoulpoints and
	/// CreateShopItems, so it needs at least as many entries.
	/// </summary>
	public ProductWeight[]	productInfo;
	/// <summary>
	/// Owned flags per product index, filled by PurchaseSuccess before initialization.
	/// </summary>
	public bool[] 			playStoreProduct;
	private	int				playStoreLevelCap;
	public ShopInfo			shopInfo;

	//---- Audio -----------------------------------------------------
	[Header("Audio")]
	public AudioMixerGroup	mixerUI;
	public AudioClip		sfxCountup1;
	public AudioClip		sfxCountup3;
	public AudioClip		sfxCountup5;
	public AudioClip		sfxRaiseLevel;
	public AudioClip		sfxClickButton;
	public AudioClip		sfxVip;
	public AudioClip		sfxShowBonus;
	public AudioClip		sfxFail;
	public AudioClip		sfxSlide;
	public AudioClip		sfxGold;
	/// <summary>
	/// Two separate sources let a count-up or slide sound play together with a click or level-up
	/// effect; both are added in Initialize.
	/// </summary>
	private	AudioSource		thisAudioCount;
	private	AudioSource		thisAudioFX;

	//----- debug -----------------------------------------------------
	private List<string> debugLog;

	//----- ad -----------------------------------------------------
	private bool adStatus;
    private string placementId = "rewardedVideo";

	/// <summary>
	/// Opens the debug log file and hooks Unity's log event for as long as this component is
	/// enabled. The ad status is read once per enable and later only gates the pulsing pointer tag.
	/// </summary>
	void OnEnable()
	{
		debugLog = new List<string>();

		FileIO.OpenDebugLogForWrite();
		Application.logMessageReceived += CaptureLogMessage;

		debugLog.Add("##############################################");
		debugLog.Add("NEW SESSION: HereticGods " + Application.version + ", on " + DateTime.Now);
		debugLog.Add("##############################################");

        adStatus = ADHelper.Instance.GetADStatus();
	}

	/// <summary>
	/// Unhooks before closing, so no captured message is written to a closed log.
	/// </summary>
	void OnDisable()
	{
		Application.logMessageReceived -= CaptureLogMessage;
		FileIO.CloseDebugLog ();
	}

	/// <summary>
	/// Receives every Unity log message. Each becomes a type-prefixed line, with the stack trace
	/// added for anything but a plain log. All buffered lines are written together. A non-empty
	/// return is an error text, so the lines are kept with a note and written again with the next
	/// message; otherwise the buffer is emptied.
	/// </summary>
	void CaptureLogMessage(string condition, string stackTrace, LogType type)
	{
		debugLog.Add(type.ToString() + ": " + condition);
		// plain log messages get no callstack
		if (type != LogType.Log)
			debugLog.Add(stackTrace);
		string returnVal = FileIO.WriteDebugLog (debugLog);
		if (returnVal.Length > 0) {
			debugLog.Add (returnVal + " writing to debugLog.txt failed");
		} else {
			debugLog.Clear ();
		}
	}

	//----- Engine Calls -------------------------------------
	void Start()
	{
		// Hosts ADMonoBehaviour on a new GameObject of its own rather than on the shop's.
		GameObject advertMono = new GameObject ();
		advertMono.AddComponent<ADMonoBehaviour> ();
	}

	/// <summary>
	/// Must run before InitShop or any drawing. It builds the translated text, product notes,
	/// layout, cap arrays and audio sources, and applies purchase flags buffered by
	/// PurchaseSuccess. It then sets the starting ShopInfo and marks the shop initialized.
	/// </summary>
	public void Initialize( GameSettings sceneSettings, float boxSideDiv ) 
	{
		keyword = new Key ();

		CreateLocalizedPriceString();
		CreateShopItemNotes();

		this.gameSettings = sceneSettings;
		// Example: a 1080 pixel tall screen with boxSideDiv 12 gives boxSide 90.
		this.boxSide = Screen.height / boxSideDiv;
		// InitGUI scales everything by boxSide, so it has to follow the line above.
		InitGUI();

		this.state = eShopState.none;
		// UpdateCapPos writes three markers, three level numbers and two captions, so these sizes
		// must stay in step with it.
		this.rectCap		= new Rect[3];
		this.rectCapLevel	= new Rect[3];
		this.rectCapText	= new Rect[2];

		thisAudioCount	= gameObject.AddComponent<AudioSource>();
		thisAudioFX 	= gameObject.AddComponent<AudioSource>();
		thisAudioCount.outputAudioMixerGroup = this.mixerUI;
		thisAudioFX.outputAudioMixerGroup = this.mixerUI;

		// this can happen after the iap had outstanding purchases and the iap callbacks were fired before the shop was initialized
		if (havePlaystoreData && playStoreProduct != null && playStoreProduct.Length > 0) {
			Debug.Log ("Got callbacks from google-purchased items");
			havePlaystoreData = false;
            bool changesFound = false;
            for (int i = 0; i < playStoreProduct.Length; i++)
            {
                Debug.Log ("product " + ((eProductID)i).ToString () + " owned: " + playStoreProduct[i]);
				// Each index is compared, so a buffered false, which every unreported product
				// holds, also clears a local purchase.
				if (gameSettings.pidPurchased [i] != playStoreProduct[i]) {
                    changesFound = true;
					gameSettings.pidPurchased [i] = playStoreProduct[i];
					Debug.Log ("product " + ((eProductID)i).ToString () + " reset to: " + playStoreProduct[i]);
                    gameSettings.alreadyPlayed = true;
                }
            }
            if (changesFound) {
				Debug.Log ("found differences between local and google purchases");
                shopInfo.soulpoints	= GetSoulpoints ();
                shopInfo.levelCap = GetLevelCap ();
                shopInfo.vip = IsVip ();
            }
            // Settings are saved whether or not anything changed.
            FileIO.SaveGameSettings (gameSettings, true);
        }

        // Built from saved data after any replay above, so it reflects the corrected purchases;
        // fields not set here start at zero.
        this.shopInfo = new ShopInfo {
			soulpoints 	= GetSoulpoints(false),
			levelCap 	= GetLevelCap(),
			vip			= IsVip()
		};
		// Needs the cap arrays allocated above and the boxSide computed earlier.
		UpdateCapPos();
        isInitialized = true;
    }

    /// <summary>
    /// pid must be the exact name of an eProductID value; Enum.Parse throws otherwise. Before
    /// initialization the flag is only buffered. Afterwards the product's cap, or the maximum cap
    /// for VIP, sets soul points to that cap's threshold and clears the bonus and spOffset. The
    /// method then saves, shows a thank-you message and rebuilds the items.
    /// </summary>
    public void PurchaseSuccess ( string pid )
	{
		// this is the call, where the google playstore confirms a purchase was made, or an IAP was restored
		eProductID newProduct = (eProductID)Enum.Parse(typeof(eProductID), pid);
		if (!isInitialized)
        {
            // do not change anything on local setting, but add a bool to the googleproduct array, which makes it possible to update the
            // config when the initialization has been completed
            // so now we need to know how many entries the purchase array has
            if (playStoreProduct == null || playStoreProduct.Length < eProductIDNames.Length)
            {
                // Sized to the whole enum so any product index fits. It is only replaced when
                // missing or too short, so flags buffered earlier are kept.
                playStoreProduct = new bool[eProductIDNames.Length];
            }
            playStoreProduct[(int)newProduct] = true;
            havePlaystoreData = true;
            Debug.Log ("IAP call for product: " + pid);
			InstanceFinder.Find<startManager>().AddMessagePrompt("restore .... " + pid + " from Google.playstore", false);
			return;
        }

        int playerLevelCap = productInfo[(int)newProduct].levelCap;
        string purTitle = "你的等级上限提升到 " + playerLevelCap;
        if (productInfo[(int)newProduct].type == eProductType.VIP) 
		{
            // this is a very special item. It also adds an extra inventory slot and permanently raises the level cap to the maximum
            playerLevelCap = baseplayerStats.startCap + baseplayerStats.maxCap;
			purTitle = "现在你是VIP会员了\n你的等级上限将会提升到最高级\n你的背包扩大了1个槽\n";
            shopInfo.vip = true;
            // The extra bag slot is granted only if a GUI_stash can be found at this moment.
            if (InstanceFinder.Find<GUI_stash>() != null) {
                InstanceFinder.Find<GUI_stash>().bagNumberMax++;
            }
        }
        // Example: with startCap 8, a cap of 25 reads soulPoints[17] times soulPointsPerCost.
        shopInfo.soulpoints			= GetSoulpointsFromLevelCap(playerLevelCap);
        shopInfo.levelCap			= playerLevelCap;
        shopInfo.soulpointBonus		= 0;
		gameSettings.pidPurchased[(int)newProduct]	= true;
		// Product-derived points replace any earned offset from here on.
		gameSettings.spEarned.spOffset = 0;
        FileIO.SaveGameSettings (gameSettings, true);
        UpdateCapPos();
        InitShowMessage ("感谢您的购买 !", purTitle);
        // Rebuilt so the bought item shows as purchased and the offers move to the new tier.
        CreateShopItems();
    }

	/// <summary>
	/// Coroutine that shows the wait panel, asks Iap for the owned state of every product name and
	/// waits a second. It then writes any differences into pidPurchased, saves and lists the
	/// changed names in a message. If Advertisement is not initialized, it restarts ads and
	/// purchasing and reports a connection failure instead.
	/// </summary>
	private IEnumerator RestorePurchases ()
	{
		ShowWaitPanel ();
		if (Advertisement.isInitialized) 
		{
			Debug.Log ("Restore Purchases initiated by user");

			// The result is aligned with eProductIDNames, so index i is (eProductID)i.
			bool[] productPurchased = InstanceFinder.Find<Iap>().GetProductPurchaseState (eProductIDNames);
            yield return new WaitForSeconds(1);
            HideWaitPanel();
			// A null or short result counts as a failed connection.
			if (productPurchased == null || productPurchased.Length < eProductIDNames.Length)
			{
                Debug.Log("... failed, no callback from google");
                InitShowMessage("Network connection fail !", "Failed to connect to servers\ncheck your internet-connection and restart game.");
			}
			else
			{
				CreateLocalizedPriceString();
				CreateShopItemNotes();
				bool changesFound = false;
				string productInfos = string.Empty;
				for (int i = 0; i < productPurchased.Length; i++)
				{
					Debug.Log ("product " + eProductIDNames[i] + " owned: " + productPurchased[i]);
					if (gameSettings.pidPurchased [i] != productPurchased[i]) {
                        changesFound = true;
                        gameSettings.pidPurchased [i] = productPurchased[i];
						Debug.Log ("product " + ((eProductID)i).ToString () + " reset to: " + productPurchased[i]);
						productInfos += eProductIDNames [i] + "\n";
					}
                }
                // With no differences no message is shown; the wait panel simply closes.
                if (changesFound) {
					Debug.Log ("found differences between local and google purchases");

					HideWaitPanel();
                    shopInfo.soulpoints	= GetSoulpoints(false);
                    shopInfo.levelCap = GetLevelCap ();
                    shopInfo.vip = IsVip ();
                    UpdateCapPos();
                    FileIO.SaveGameSettings (gameSettings, true);
                    InitShowMessage("Restore successful!", productInfos);
                    CreateShopItems();
                }
            }
		}
		else
		{
            Advertisement.Initialize ("YOUR_UNITY_ADS_GAME_ID");
            InstanceFinder.Find<Iap> ().InitializePurchasing ();
			InitShowMessage ("Network connection fail !", "Failed to connect to servers\ncheck your internet-connection and try again.");
		}

		HideWaitPanel();
		yield break;
	}

	/// <summary>
	/// Plays the click and asks PayHelper to buy the store SKU for the item's tier. Every VIP
	/// variant maps to one SKU and each upgrade tier to one; for example, upgrade_2_inferno_android
	/// buys upgrade_3_inferno_android. The outcome of the purchase is not handled in this method.
	/// </summary>
	private void ExecuteIapButton(ShopItem newProduct)
	{
		thisAudioFX.clip = sfxClickButton;
		thisAudioFX.Play();
        string sku = "";
        switch (newProduct.pid) {
        case eProductID.vip_android:
        case eProductID.vip_25_android:
        case eProductID.vip_35_android:
        case eProductID.vip_45_android:
            // this is a very special item. It also adds an extra inventory slot and permanently raises the level cap to the maximum
			sku = "vip_android";
            break;
        case eProductID.upgrade_1_atrium_android:
            // this product updates to raise the playerlevel to maxLevelCap
			sku = "upgrade_1_atrium_android";
            break;
        case eProductID.upgrade_1_purgatory_android:
        case eProductID.upgrade_2_purgatory_android:
            // this product updates to raise the playerlevel to maxLevelCap
			sku = "upgrade_2_purgatory_android";
            break;
        case eProductID.upgrade_1_inferno_android:
        case eProductID.upgrade_2_inferno_android:
        case eProductID.upgrade_3_inferno_android:
            // this product updates to raise the playerlevel to maxLevelCap
			sku = "upgrade_3_inferno_android";
            break;
        }

        PayHelper.Instance.Buy(sku);
    }

    private void CreateLocalizedPriceString()
    {
    }

    /// <summary>
    /// Loads localized descriptions aligned with eProductIDNames. A null answer becomes an array of
    /// empty strings of the same length, so CreateShopItems can always index it by pid.
    /// </summary>
    private void CreateShopItemNotes()
    {
        Iap myShop = InstanceFinder.Find<Iap>();

        shopItemNote = myShop.GetProductLocalizedDescription(eProductIDNames);
        if (shopItemNote == null)
        {
            shopItemNote = new string[eProductIDNames.Length];
            for (int i = 0; i < shopItemNote.Length; i++)
            {
                shopItemNote[i] = "";
            }
        }
    }


	/// <summary>
	/// Picks the frame set and tint for animSet 0 (level cap reached), 1 (gold) or 2 (bonus count)
	/// and starts the burst. The rect is 3 by 3 boxSide centred on newPos, with x relative to
	/// screen centre. For example, newPos (0, 2.5) with boxSide 90 on a 1920 wide screen gives x
	/// 825, y 90 and size 270.
	/// </summary>
	private void InitBonusBurst(int animSet, Vector2 newPos)
	{
		switch (animSet) {
		case 0: // levelcap reached, burst
                texBonusAnim = texBonusBurst;
                // Built from the cyan components with full opacity.
                this.colorBonusAnim = new Color(Color.cyan.r, Color.cyan.g, Color.cyan.b);
				break;
		case 1: // gold reward on death, does not change the item initialization
                texBonusAnim = texBonusGold;
                this.colorBonusAnim = Color.white;
				break;
		case 2: // soulscore count up
                texBonusAnim = texBonusShow;
                this.colorBonusAnim = colorSoulpointsBonus;
				break;
		}
		rectBonusAnim = new Rect(Screen.width / 2 + (newPos.x - 1.5f) * boxSide, (newPos.y - 1.5f) * boxSide, 3f*boxSide, 3f*boxSide);
		this.bonusAnimIndex		= 0;
		this.bonusAnimSpeed		= texBonusAnim.Length;
		this.bonusAnim			= true;
	}

	/// <summary>
	/// True when any purchased product's productInfo entry is of type VIP; it loops over
	/// pidPurchased and indexes productInfo the same way.
	/// </summary>
	public bool IsVip ()
	{
		for (int i = 0; i < gameSettings.pidPurchased.Length; i++) 
		{
            if (productInfo[i].type == eProductType.VIP && gameSettings.pidPurchased[i])
                return true;
        }
        return false;
	}

    /// <summary>
    /// Derives the cap from the total soul points, never below 8. GetLevelCapFromSoulpoints returns
    /// startCap - 1 below the first threshold, which this floor lifts.
    /// </summary>
    public int GetLevelCap()
	{
		int levelCap = GetLevelCapFromSoulpoints(GetSoulpoints(false));
		
        if (levelCap < 8)
            levelCap = 8;

        return levelCap;
    }

	/// <summary>
	/// Works in two modes. If the highest cap among purchased products is 25 or more, points are
	/// that cap's threshold plus spOffset, or the threshold alone with iapOnly. A cap above
	/// startCap + maxCap is clamped and returned without spOffset in either mode. Otherwise points
	/// are the sum of the game, vid1 and vid2 lists, and iapOnly gives 0. Example: owning a 35 cap
	/// with startCap 8 returns soulPoints[27] * soulPointsPerCost + spOffset.
	/// </summary>
	public int GetSoulpoints(bool iapOnly=false)
	{
		int sp = 0;
		int pidLevelCap = 0;
		for (int i = 0; i < gameSettings.pidPurchased.Length; i++)
		{
			if (gameSettings.pidPurchased [i] && pidLevelCap<productInfo[i].levelCap)
				pidLevelCap = productInfo[i].levelCap;
		}
		if (pidLevelCap >= 25)
		{
			if (pidLevelCap > baseplayerStats.startCap+baseplayerStats.maxCap)
			{
				pidLevelCap = baseplayerStats.startCap + baseplayerStats.maxCap;
				return GetSoulpointsFromLevelCap (pidLevelCap);
			}

			sp = sp + GetSoulpointsFromLevelCap (pidLevelCap);
			if (iapOnly)
				return sp;
			return sp + gameSettings.spEarned.spOffset;
		}
		else
		{
			if (iapOnly)
				return 0;
			// All three lists must be non-null here, because foreach over a null list throws.
			foreach (int i in gameSettings.spEarned.game) sp = sp + i;
			foreach (int i in gameSettings.spEarned.vid1) sp = sp + i;
			foreach (int i in gameSettings.spEarned.vid2) sp = sp + i;
			return sp;
		}
	}

	/// <summary>
	/// Rebuilds the item row in order: one VIP entry (or every owned VIP product), upgrade entries
	/// for the current cap tier, then free ad items. It finally computes each item's rects. It is
	/// called from InitShop, after purchases and restores, on cap raises and after treasure gifts.
	/// </summary>
	private void CreateShopItems()
	{
		shopItem = new List<ShopItem>();

        //vip
        int ourLevelCap = GetLevelCap();

        if (IsVip())
		{
            //add vip items, in case more than one was bought
			for (int i=0; i<gameSettings.pidPurchased.Length; i++)
			{
				if (gameSettings.pidPurchased[i] && productInfo[i].type==eProductType.VIP)
					shopItem.Add (CreateIapItem ((eProductID)i, true));
			}
		}
        else
        {
            // When not VIP, one VIP offer is chosen by cap tier; for example, a cap of 30 offers
            // vip_25_android.
            if (ourLevelCap < 25)
                shopItem.Add(CreateIapItem(eProductID.vip_android, false));
            else if (ourLevelCap < 35)
                shopItem.Add(CreateIapItem(eProductID.vip_25_android, false));
            else if (ourLevelCap < 45)
                shopItem.Add(CreateIapItem(eProductID.vip_35_android, false));
            else
                shopItem.Add(CreateIapItem(eProductID.vip_45_android, false));
        }

		// Below 25 all three upgrades are offered. From 25 to 34 and from 35 to 44, an owned lower
		// upgrade is shown as purchased and the remaining higher ones are offered. From 45 on only
		// owned upgrades are shown, at most one per tier through the else-if pairs.
		if (ourLevelCap < 25)
		{
            shopItem.Add (CreateIapItem (eProductID.upgrade_1_atrium_android));
            shopItem.Add (CreateIapItem (eProductID.upgrade_2_purgatory_android));
            shopItem.Add (CreateIapItem (eProductID.upgrade_3_inferno_android));
		}
		else if (ourLevelCap < 35)
		{
            if (gameSettings.pidPurchased[(int)eProductID.upgrade_1_atrium_android])
                shopItem.Add (CreateIapItem (eProductID.upgrade_1_atrium_android, true));
            shopItem.Add (CreateIapItem (eProductID.upgrade_1_purgatory_android, false));
            shopItem.Add (CreateIapItem (eProductID.upgrade_2_inferno_android, false));
		}
        else if (ourLevelCap < 45)
        {
            if (gameSettings.pidPurchased[(int)eProductID.upgrade_1_atrium_android])
                shopItem.Add (CreateIapItem (eProductID.upgrade_1_atrium_android, true));
            if (gameSettings.pidPurchased[(int)eProductID.upgrade_1_purgatory_android])
                shopItem.Add (CreateIapItem (eProductID.upgrade_1_purgatory_android, true));
            if (gameSettings.pidPurchased[(int)eProductID.upgrade_2_purgatory_android])
                shopItem.Add (CreateIapItem (eProductID.upgrade_2_purgatory_android, true));
            shopItem.Add (CreateIapItem (eProductID.upgrade_1_inferno_android, false));
        }
        else
        {
            if (gameSettings.pidPurchased[(int)eProductID.upgrade_1_atrium_android])
                shopItem.Add (CreateIapItem (eProductID.upgrade_1_atrium_android, true));
            else if (gameSettings.pidPurchased[(int)eProductID.upgrade_2_purgatory_android])
                shopItem.Add (CreateIapItem (eProductID.upgrade_2_purgatory_android, true));
            if (gameSettings.pidPurchased[(int)eProductID.upgrade_1_purgatory_android])
                shopItem.Add (CreateIapItem (eProductID.upgrade_1_purgatory_android, true));
            else if (gameSettings.pidPurchased[(int)eProductID.upgrade_2_inferno_android])
                shopItem.Add (CreateIapItem (eProductID.upgrade_2_inferno_android, true));
            if (gameSettings.pidPurchased[(int)eProductID.upgrade_1_inferno_android])
                shopItem.Add (CreateIapItem (eProductID.upgrade_1_inferno_android, true));
            else if (gameSettings.pidPurchased[(int)eProductID.upgrade_3_inferno_android])
                shopItem.Add (CreateIapItem (eProductID.upgrade_3_inferno_android, true));
        }

		// The start menu offers only free soul points, while other sources add free treasure too.
		// Each needs its index at 10 or less, and free soul points also need the cap below the
		// maximum.
		if (shopInit.from == eShopFrom.startMenue)
		{
			if (gameSettings.freeSoulpointsIndex <= 10 && ourLevelCap < baseplayerStats.startCap+baseplayerStats.maxCap)
				shopItem.Add (CreateFreeItem(eShowAdType.freeSoulpoints));
		}
		else
		{
			if (gameSettings.freeSoulpointsIndex <= 10 && ourLevelCap < baseplayerStats.startCap+baseplayerStats.maxCap)
				shopItem.Add (CreateFreeItem (eShowAdType.freeSoulpoints));
			if (gameSettings.freeTreasureIndex <= 10)
				shopItem.Add (CreateFreeItem (eShowAdType.freeTreasure));
		}

        if (shopItem.Count > 0)
        {
            ShopItem newProduct;
            // Centres the row. With 3 items, distanceProductButton 4, sizeProductButton.y 3 and
            // boxSide 90 on a 1920 wide screen, startPosX = 960 - (4*2 + 3)/2*90 = 465, and the
            // buttons sit 360 pixels apart.
            float startPosX = Screen.width / 2 - (distanceProductButton * (shopItem.Count - 1) + sizeProductButton.y) / 2f * boxSide;
            // Labels get zero size at the button's horizontal middle, so their placement rests on
            // the alignment of the style they are drawn with.
            float startPosTextX = startPosX + sizeProductButton.x / 2f * boxSide;
            for (int i = 0; i < shopItem.Count; i++)
            {
                newProduct = shopItem[i];
                newProduct.rectButton = new Rect(startPosX + distanceProductButton * i * boxSide, heightProductButton * boxSide, sizeProductButton.x * boxSide, sizeProductButton.y * boxSide);
                newProduct.rectPrice = new Rect(startPosTextX + distanceProductButton * i * boxSide, heightProductPrice * boxSide, 0, 0);
                newProduct.rectPriceShadow = new Rect(startPosTextX + distanceProductButton * i * boxSide + offsetShadow * boxSide, heightProductPrice * boxSide + offsetShadow * boxSide, 0, 0);
                // IAP items take their description by pid. ShowAd items, whose pid is left at its
                // default, get the pointer and free text rects instead.
                if (newProduct.type != eProductType.ShowAd)
                {
                    newProduct.info = shopItemNote[(int)newProduct.pid];
                    newProduct.rectInfo = new Rect(startPosTextX + distanceProductButton * i * boxSide, heightProductInfo * boxSide, 0, 0);
                }
                else
                {
                    newProduct.rectPointer = new Rect(startPosX + distanceProductButton * i * boxSide + posPointerOffset.x * boxSide, heightProductButton * boxSide + posPointerOffset.y * boxSide, 2f * boxSide, 2f * boxSide);
                    if (newProduct.showAdType == eShowAdType.freeSoulpoints)
                        newProduct.rectFreeText = new Rect(startPosTextX + distanceProductButton * i * boxSide, heightSpBonus * boxSide, 0, 0);
					else
						newProduct.rectFreeText = new Rect(startPosTextX + distanceProductButton * i * boxSide, heightTreasureLevel * boxSide, 0, 0);
                }
                // List indexing returns a copy of the struct, so the edited copy must be stored
                // back.
                shopItem[i] = newProduct;
            }
        }
	}

	/// <summary>
	/// Builds an IAP entry that is not yet laid out: type from productInfo, texture and fixed price
	/// text by tier, and empty rects and info for CreateShopItems to fill.
	/// </summary>
	private ShopItem CreateIapItem(eProductID pid, bool purchased = false)
	{
		ShopItem result = new ShopItem();
		result.pid = pid;
		result.type = productInfo[(int)pid].type;
		switch (pid) {
		case eProductID.vip_android:
        case eProductID.vip_25_android:
        case eProductID.vip_35_android:
        case eProductID.vip_45_android:
            // this is a very special item. It also adds an extra inventory slot and permanently raises the level cap to the maximum
			result.texButton = texProductItem[0];
			result.price = "98元";
			break;
		case eProductID.upgrade_1_atrium_android:
            // this product updates to raise the playerlevel to maxLevelCap
			result.texButton = texProductItem[1];
			result.price = "6元";
			break;
		case eProductID.upgrade_1_purgatory_android:
		case eProductID.upgrade_2_purgatory_android:
            // this product updates to raise the playerlevel to maxLevelCap
			result.texButton = texProductItem[2];
			result.price = "12元";
			break;
		case eProductID.upgrade_1_inferno_android:
		case eProductID.upgrade_2_inferno_android:
		case eProductID.upgrade_3_inferno_android:
            // this product updates to raise the playerlevel to maxLevelCap
			result.texButton = texProductItem[3];
			result.price = "30元";
			break;
		}
		result.purchased = purchased;
		result.rectButton = new Rect();
		result.rectPrice = new Rect();
		result.rectPriceShadow = new Rect();
		result.info = string.Empty;
		result.rectInfo = new Rect();
		return result;
	}

	/// <summary>
	/// Builds a ShowAd entry that is not yet laid out. Soul point items carry freeSpAmount at the
	/// current index as both amount and label. Treasure items carry the level at the current index
	/// and the label Tier with the index plus one, so index 2 reads Tier 3.
	/// </summary>
	private ShopItem CreateFreeItem(eShowAdType type)
	{
		ShopItem result = new ShopItem();
		result.type = eProductType.ShowAd;
		result.rectButton = new Rect ();
		result.rectPrice = new Rect ();
		result.rectPriceShadow = new Rect ();
		result.info = string.Empty;
		result.rectInfo = new Rect ();
		if (type == eShowAdType.freeSoulpoints)
		{
			result.texButton = texFreeSP;
            result.showAdType = eShowAdType.freeSoulpoints;
            result.freeSoulpoints = freeSpAmount[gameSettings.freeSoulpointsIndex];
            result.freeText = freeSpAmount[gameSettings.freeSoulpointsIndex] + "";
        }
        else if (type == eShowAdType.freeTreasure)
		{
			result.texButton = texFreeTreasure;
			result.showAdType = eShowAdType.freeTreasure;
			result.freeTreasureLevel = freeTreasureLevel[gameSettings.freeTreasureIndex];
			result.freeText = "Tier "+(gameSettings.freeTreasureIndex+1);
		}
		result.rectFreeText = new Rect ();
		result.texPointer = texFreeTag;
		result.rectPointer = new Rect ();
		return result;
	}

	//-- GUI split function -------------------------------------
	public Vector2 mousePosGUI()
	{
		// Input measures y from the bottom and GUI from the top, so y is flipped: a mouse y of
		// 1000 on a 1080 screen becomes 80.
		Vector3 mousePos = Input.mousePosition;
		return new Vector2(mousePos.x, Screen.height - Input.mousePosition.y);
	}

	/// <summary>
	/// Starts the one second showBonus phase with its sound and a bonus-count burst placed just
	/// right of and below the bonus label. Update then moves on to addBonus.
	/// </summary>
	private void InitBonusCount()
	{
		startTime	= Time.time;
		duration	= 1f;
		state		= eShopState.showBonus;
		thisAudioCount.clip = sfxShowBonus;
		thisAudioCount.Play();
		InitBonusBurst(2, new Vector2 (posSoulpointsBonus.x+0.3f, posSoulpointsBonus.y+0.2f));
	}

    //-- update ------------------------------------------------
    void Update()
	{
		// heightWindow falls by slideSpeed boxSides per second. On reaching the goal it snaps, and
		// StartShop runs once per InitShop.
		if (slideUp)
		{
			this.heightWindow -= slideSpeed*boxSide*Time.deltaTime;
			if (heightWindow <= slideGoal)
			{
				this.slideUp = false;
				this.heightWindow = slideGoal;
				StartShop();
			}
		}

		// On the way down heightWindow is not snapped; clearing guiActive stops the drawing.
		if (slideDown)
		{
			this.heightWindow += slideSpeed*boxSide*Time.deltaTime;
			if (heightWindow >= slideGoal)
			{
				this.slideDown = false;
				guiActive = false;
			}
		}

		// The count-up only runs once the panel has stopped sliding.
		if( state != eShopState.none && !slideUp && !slideDown )
		{
            switch( state )
			{
			// After the announcement second, this sets up a one second transfer. A bonus of 300
			// gives countBonus of 300 per second, and finalSoulpoints is the truncated sum of
			// points and bonus.
			case eShopState.showBonus:
				if( Time.time - startTime > duration )
				{
					this.startTime	= Time.time;
					this.duration	= 1.0f;
					this.thisAudioCount.clip = sfxCountup1;
					this.thisAudioCount.Play();
					shopInfo.countBonus			= shopInfo.soulpointBonus / duration;
					shopInfo.finalSoulpoints	= (int)(shopInfo.soulpoints + shopInfo.soulpointBonus);
					shopInfo.soulpointsAdded	= (int)shopInfo.soulpointBonus;
					this.state					= eShopState.addBonus;
                }
                break;

			case eShopState.addBonus:
                // At the end of the transfer, points snap to the final total and the cap rises at
                // most once, even if the snap crossed more than one threshold.
                if ( Time.time - startTime > duration )
				{
                    shopInfo.soulpoints = shopInfo.finalSoulpoints;
					if( shopInfo.soulpoints >= shopInfo.nextCapSoulpoints )
					{
						shopInfo.levelCap ++;
						thisAudioFX.clip = sfxRaiseLevel;
						thisAudioFX.Play();
						InitBonusBurst(0, new Vector2 (0f, 2.5f));

						if (shopInit.from == eShopFrom.startMenue && shopInfo.levelCap >= baseplayerStats.maxCap + baseplayerStats.startCap)
						{
							showAdAllowed = false;
						}
                    }
					// Game bonuses are folded into the first entry of spEarned.game, creating the
					// list if it is missing or empty.
					if (shopInfo.spFromGame)
                    {
                        if (gameSettings.spEarned.game != null && gameSettings.spEarned.game.Count > 0)
                            gameSettings.spEarned.game[0] += shopInfo.soulpointsAdded;
                        else
                        {
                            gameSettings.spEarned.game = new List<int>();
                            gameSettings.spEarned.game.Add(shopInfo.soulpointsAdded);
                        }
                    }
                    else
                    {
                        // A free gift records its amount in vid1 and moves to the next index,
                        // which also selects the next cooldown and amount.
                        gameSettings.spEarned.vid1.Add(freeSpAmount[gameSettings.freeSoulpointsIndex]);
                        gameSettings.freeSoulpointsIndex++;
					}
                    // Example: 5200 shown with 4000 from products saves an offset of 1200. With no
                    // 25+ product the product-only part is 0, so the offset is the whole total.
                    gameSettings.spEarned.spOffset = (int)shopInfo.soulpoints - GetSoulpoints(true);
                    FileIO.SaveGameSettings (gameSettings, true);
                    shopInfo.soulpointBonus = 0;
                    CreateShopItems();
                    state = eShopState.none;
				}
				else
				{
                    // Mid-transfer, countBonus*deltaTime moves from bonus to points each frame,
                    // and the cap rises whenever the next threshold is crossed.
                    shopInfo.soulpoints	    += shopInfo.countBonus*Time.deltaTime;
					shopInfo.soulpointBonus	-= shopInfo.countBonus*Time.deltaTime;
					if( shopInfo.soulpoints >= shopInfo.nextCapSoulpoints )
					{
						shopInfo.levelCap ++;
						thisAudioFX.clip = sfxRaiseLevel;
						thisAudioFX.Play();
						InitBonusBurst(0, new Vector2 (0f, 2.5f));

						// At the maximum cap the transfer ends on the next frame, with duration 0
						// and the final total pinned to the last threshold.
						if (shopInfo.levelCap >= baseplayerStats.maxCap + baseplayerStats.startCap)
						{
							duration = 0;
                            shopInfo.finalSoulpoints = (int)baseplayerStats.soulPoints[baseplayerStats.soulPoints.Length - 1] * baseplayerStats.soulPointsPerCost;
							if (shopInit.from == eShopFrom.startMenue)
							{
								showAdAllowed = false;
							}
						}
                        // Offers depend on the cap, so the row is rebuilt on every raise.
                        CreateShopItems();
                    }
				}
				break;
			default:
				break;
			}
			// Keeps the bar and markers in step with the changing points and cap.
			UpdateCapPos();
		}
	}

	/// <summary>
	/// Returns the cap for a total by finding the first threshold the total is below and returning
	/// one level lower. Example: thresholds 0, 100 and 250 with soulPointsPerCost 10, and 1200
	/// points, stop at index 2, giving startCap + 1. Below the first threshold the result is
	/// startCap - 1, and past every threshold it is startCap + maxCap.
	/// </summary>
	private int GetLevelCapFromSoulpoints( int soulpoints )
	{
		for( int i = 0; i < baseplayerStats.soulPoints.Length; i++ )
		{
            if (soulpoints < baseplayerStats.soulPoints[i] * baseplayerStats.soulPointsPerCost)
                return i - 1 + baseplayerStats.startCap;
		}
        return baseplayerStats.startCap+baseplayerStats.maxCap;
	}

	/// <summary>
	/// Threshold for a cap, read at index levelCap - startCap; the table value is cast to int
	/// before multiplying by soulPointsPerCost. An index outside the table is caught and logged,
	/// and 0 is returned.
	/// </summary>
	public int GetSoulpointsFromLevelCap(int levelCap )
	{
		try
		{
			return (int)baseplayerStats.soulPoints[ levelCap - baseplayerStats.startCap ]*baseplayerStats.soulPointsPerCost;
		}
		catch(Exception e)
		{
			Debug.Log ("read basePlayerStats.soulpounts["+levelCap+"] -> "+ e.ToString());
			return 0;
		}
	}

	/// <summary>
	/// Sets the next threshold and the fractional progress, then places the cap markers. Example:
	/// thresholds 1000 and 2500 with 1375 points give (1375 - 1000) / 1500 = 0.25. At the last
	/// table entry the next threshold is the current one + 100 and progress is 0.
	/// </summary>
	private void UpdateCapPos()
	{
        int capPos = shopInfo.levelCap - baseplayerStats.startCap;
        if (capPos < baseplayerStats.soulPoints.Length -1)
        {
            shopInfo.nextCapSoulpoints	= (int)baseplayerStats.soulPoints[capPos + 1]*baseplayerStats.soulPointsPerCost;
            shopInfo.capPosRelative = (shopInfo.soulpoints - baseplayerStats.soulPoints[capPos] * baseplayerStats.soulPointsPerCost) / (baseplayerStats.soulPoints[capPos+1] * baseplayerStats.soulPointsPerCost - baseplayerStats.soulPoints[capPos] * baseplayerStats.soulPointsPerCost);
        }
        else
        {
            shopInfo.nextCapSoulpoints = (int)baseplayerStats.soulPoints[capPos] * baseplayerStats.soulPointsPerCost + 100;
            shopInfo.capPosRelative = 0;
        }

        // Markers slide left by up to 4 boxSide as progress grows. Progress 0.25 with boxSide 90
        // on a 1920 wide screen puts them at 960 - 90 - 45 = 825.
        shopInfo.capPosX		= Screen.width/2 - 4*boxSide*shopInfo.capPosRelative - 0.5f*boxSide;
		// Up to half way, the markers show the previous, current and next cap. Past half way the
		// set shifts to current, next and the one after, matching OnGUI's two layouts.
		if( shopInfo.capPosRelative <= 0.5 )
		{
			rectCap[0]		= new Rect(shopInfo.capPosX - 4*boxSide, posBar.y*boxSide, boxSide, boxSide);
			rectCap[1]		= new Rect(shopInfo.capPosX, posBar.y*boxSide, boxSide, boxSide);
			rectCap[2]		= new Rect(shopInfo.capPosX + 4*boxSide, posBar.y*boxSide, boxSide, boxSide);
			rectCapText[0] 	= new Rect(rectCap[1].xMin, posBar.y*boxSide, 0,0);
			rectCapText[1] 	= new Rect(rectCap[2].xMin, posBar.y*boxSide, 0,0);
		}
		else
		{
			rectCap[0]		= new Rect(shopInfo.capPosX, posBar.y*boxSide, boxSide, boxSide);
			rectCap[1]		= new Rect(shopInfo.capPosX + 4*boxSide, posBar.y*boxSide, boxSide, boxSide);
			rectCap[2]		= new Rect(shopInfo.capPosX + 8*boxSide, posBar.y*boxSide, boxSide, boxSide);
			rectCapText[0] 	= new Rect(rectCap[0].xMin + boxSide, posBar.y*boxSide, 0,0);
			rectCapText[1] 	= new Rect(rectCap[1].xMin + boxSide, posBar.y*boxSide, 0,0);
		}

		// Each level number sits half a box right of its marker's left edge, posCapLevel boxes
		// lower.
		for (int i = 0; i < rectCapLevel.Length; i++)
		{
			rectCapLevel[i]	= new Rect(rectCap[i].xMin + 0.5f*boxSide, rectCap[i].yMin+ posCapLevel*boxSide, 0,0);
		}
	}

	//-- client load function -----------------------------------
	public void InitShop( eShopFrom from, float result, int bonusPoints=0 )
	{
		//faster than creating a new shop
		this.shopInit.from			= from;
		// Opens the shop from a source. Negative result and bonus values are clamped to zero. The
		// panel starts just below the screen and slides up, and the item row is built now so OnGUI
		// has it while sliding; StartShop follows when the slide ends.
		if (result < 0)
			result = 0;
		shopInit.result			= result;

		if (bonusPoints < 0)
			bonusPoints = 0;
		shopInit.bonusPoints	= bonusPoints;

		this.guiActive			= true;
		this.heightWindow		= Screen.height;
		this.slideUp			= true;
		this.state				= eShopState.none;
		this.thisAudioCount.clip = sfxSlide;
		this.thisAudioCount.Play();

		// Ads are allowed from every source except the start menu, where only a non-VIP player
		// below the maximum cap gets them.
		this.showAdAllowed 		= true;
		switch(from)
		{
		case eShopFrom.menue: 
			slideGoal			= heightWindowFull*boxSide;
			break;
		case eShopFrom.startMenue:
			showAdAllowed 		= false;
			slideGoal			= heightWindowFull*boxSide;

			if (!shopInfo.vip && shopInfo.levelCap < baseplayerStats.maxCap+baseplayerStats.startCap)
			{
				showAdAllowed 	= true;
			}
			break;
		case eShopFrom.death: 
			slideGoal			= heightWindowFull*boxSide;
			break;
		case eShopFrom.reward:
			slideGoal			= heightWindowFull*boxSide;
			break;
		}
		CreateShopItems();
	}

	/// <summary>
	/// Runs when the slide-up ends. It rebuilds ShopInfo from saved data with the scaled run bonus,
	/// places the bar and marks the shop active. Death and reward sources below the maximum cap
	/// start the count-up, with reward adding bonusPoints; at the maximum the bonus is dropped.
	/// Menu sources start no count-up.
	/// </summary>
	private void StartShop()
	{
		// during shop-init only the soulscoreBonus is read. The other variables are taken from the replay and will be ignored
        shopInfo = new ShopInfo
        {
            soulpoints = GetSoulpoints(false),
            levelCap = GetLevelCap(),
            vip = IsVip(),
            soulpointBonus = (int)(shopInit.result * soulPointDungeonReward)
        };
		UpdateCapPos();
		isActive = true;

		switch (shopInit.from)
		{
		case eShopFrom.menue:
		case eShopFrom.startMenue:
			state = eShopState.none;
			break;
		case eShopFrom.death:
			if (shopInfo.levelCap < baseplayerStats.startCap+baseplayerStats.maxCap)
			{
                shopInfo.spFromGame = true;
                InitBonusCount ();
			}
			else
			{
				shopInfo.soulpointBonus = 0;
				state = eShopState.none;
			}
			break;
		case eShopFrom.reward:
			if (shopInfo.levelCap < baseplayerStats.startCap+baseplayerStats.maxCap)
			{
				shopInfo.soulpointBonus += shopInit.bonusPoints;
				shopInfo.spFromGame = true;
				InitBonusCount ();
			}
			else
			{
				shopInfo.soulpointBonus = 0;
				state = eShopState.none;
			}
			break;
		}
	}

    /// <summary>
    /// Draws the panel inside a group shifted down by heightWindow, so everything slides together:
    /// background, title, cap bar, soul points, items and burst. The overlays and the close button
    /// are drawn afterwards in screen coordinates, and only while the shop is idle.
    /// </summary>
    void OnGUI()
	{
		if( guiActive )
		{
			GUI.skin 		= guiSkinIblis;
			GUI.depth 		= 0;
			GUI.BeginGroup( new Rect( 0, this.heightWindow, Screen.width, Screen.height ));
			GUI.color 		= Color.white;
			GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), texBlack, ScaleMode.StretchToFill );

			GUI.color 		= colorTitle;
			GUI.skin.customStyles[1].fontSize = (int)(boxSide*fontSizeTitle);
			// The VIP title comes first; otherwise the raise-cap title shows below the maximum and
			// the max-cap title at it.
			if (shopInfo.vip)	GUI.Label( rectTitle, keyword.vipMember, "header_center" );
			else if (shopInfo.levelCap < baseplayerStats.maxCap+baseplayerStats.startCap)	GUI.Label( rectTitle, keyword.raiseLevelCap, "header_center" );
			else			    GUI.Label( rectTitle, keyword.maxLevelCap, "header_center" );
			GUI.color		= Color.white;
			GUI.DrawTexture( rectBarActive, texBarActive, ScaleMode.ScaleToFit );
			GUI.DrawTexture( rectBar, texBar, ScaleMode.ScaleToFit );
			GUI.DrawTexture( rectPointer, texPointer, ScaleMode.ScaleToFit );

			// Mirrors the two marker layouts of UpdateCapPos. The previous marker is hidden at
			// startCap and the furthest one at the maximum cap.
			if (shopInfo.capPosRelative <= 0.5f)
			{
				GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeCapNumber);
				GUI.color = Color.white;
				if (shopInfo.levelCap>baseplayerStats.startCap)
					GUI.DrawTexture( rectCap[0], texCapActive, ScaleMode.ScaleToFit );
				GUI.DrawTexture( rectCap[1], texCapActive, ScaleMode.ScaleToFit );
				if (shopInfo.levelCap < baseplayerStats.maxCap+baseplayerStats.startCap)
					GUI.DrawTexture( rectCap[2], texCap, ScaleMode.ScaleToFit );
				GUI.color = Color.black;
				if (shopInfo.levelCap>baseplayerStats.startCap)
					GUI.Label( rectCapLevel[0], string.Format("{0:0}", shopInfo.levelCap - 1 ), "bold_center" );
				GUI.Label( rectCapLevel[1], string.Format("{0:0}",shopInfo.levelCap), "bold_center" );
				if (shopInfo.levelCap < baseplayerStats.maxCap+baseplayerStats.startCap)
					GUI.Label( rectCapLevel[2], string.Format("{0:0}",shopInfo.levelCap + 1), "bold_center" );
				GUI.skin.customStyles[5].fontSize = (int)(boxSide * fontSizeCapText);
				GUI.color = colorSoulpoints;
				GUI.Label( rectCapText[0], keyword.levelCapNow, "normal_right" );
				if (shopInfo.levelCap < baseplayerStats.maxCap+baseplayerStats.startCap)
				{
					GUI.color = colorSoulpointsText;
					GUI.Label( rectCapText[1], keyword.levelCapNext, "normal_right" );
				}
			}
			else
			{
				GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeCapNumber);
				GUI.color = Color.white;
				GUI.DrawTexture( rectCap[0], texCapActive, ScaleMode.ScaleToFit );
				GUI.DrawTexture( rectCap[1], texCap, ScaleMode.ScaleToFit );
				if (shopInfo.levelCap < baseplayerStats.maxCap+baseplayerStats.startCap)
					GUI.DrawTexture( rectCap[2], texCap, ScaleMode.ScaleToFit );
				GUI.color = Color.black;
				GUI.Label( rectCapLevel[0], string.Format("{0:0}",shopInfo.levelCap), "bold_center" );
				GUI.Label( rectCapLevel[1], string.Format("{0:0}",shopInfo.levelCap+1), "bold_center" );
				if (shopInfo.levelCap < baseplayerStats.maxCap+baseplayerStats.startCap)
					GUI.Label( rectCapLevel[2], string.Format("{0:0}",shopInfo.levelCap+2), "bold_center" );
				GUI.skin.customStyles[3].fontSize = (int)(boxSide * fontSizeCapText);
				GUI.color = colorSoulpoints;
				GUI.Label( rectCapText[0], keyword.levelCapNow, "normal_left" );
				GUI.color = colorSoulpointsText;
				GUI.Label( rectCapText[1], keyword.levelCapNext, "normal_left" );
			}

			GUI.color = Color.white;
			GUI.DrawTexture( rectBlendLeft, texBlendLeft, ScaleMode.ScaleToFit );
			GUI.DrawTexture( rectBlendRight, texBlendRight, ScaleMode.ScaleToFit );
			GUI.color = colorSoulpointsText;
			GUI.skin.customStyles[8].fontSize = (int)(boxSide * fontSizeSoulpointsText);
			GUI.Label( rectSoulpointsText, keyword.soulPoints ,"bold_right" );
			GUI.color = colorSoulpoints;
			GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeSoulpoints);
			// Shows the float total rounded to whole points.
			GUI.Label( rectSoulpoints, string.Format(""+"{0:0}",shopInfo.soulpoints) ,"bold_center" );
			if( shopInfo.soulpointBonus > 0 )
			{
				GUI.color = colorSoulpointsBonus;
				GUI.skin.customStyles[6].fontSize = (int)(boxSide * fontSizeSoulpoints);
				GUI.Label( rectSoulpointsBonus, string.Format("+"+"{0:0}",shopInfo.soulpointBonus), "bold_left" );
			}

			GUI.color		= colorShopInfo;
			GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeShopInfo); //12
			for( int i = 0; i < shopItem.Count; i++ )
			{
				GUI.color = Color.white;
				// ShowAd items take this branch only while showAdAllowed.
				if (shopItem[i].type == eProductType.ShowAd && showAdAllowed)
				{
					if (shopItem[i].showAdType == eShowAdType.freeSoulpoints && gameSettings.freeSoulpointsIndex <= 10)
					{
						// Index 0 is a first free gift granted on click without an ad; it credits
						// points and stamps the cooldown at once.
						if (gameSettings.freeSoulpointsIndex == 0)
						{
							GUI.color = new Color(1,1,1,(Mathf.Sin(Time.time*4)+2)/3);
							GUI.DrawTexture (shopItem[i].rectPointer, shopItem[i].texPointer, ScaleMode.ScaleToFit);
							GUI.color = Color.white;
							GUI.DrawTexture( shopItem[i].rectButton, shopItem[i].texButton, ScaleMode.ScaleToFit ); 
							// Buttons accept clicks only when no count-up, popup, slide or wait
							// panel is active. Each button is drawn fully transparent over the
							// visible texture.
							if( state == eShopState.none && !showTreasureGift && !showMessageWindow && !slideUp && !slideDown && !waitPanel)
							{
								GUI.color = new Color (1, 1, 1, 0);
								if( GUI.Button( shopItem[i].rectButton,shopItem[i].texButton, "button" ))
								{
									shopInfo.soulpoints			= GetSoulpoints(false);
									shopInfo.soulpointBonus		= freeSpAmount [gameSettings.freeSoulpointsIndex];
									shopInfo.spFromGame			= false;
									InitBonusCount ();
	                                gameSettings.showAdLastTime[0] = DateTime.Now;
									FileIO.SaveGameSettings (gameSettings, true);

                                    Debug.Log("daily Soulpoints completed");
                                } 
                                GUI.color = Color.white;
                            }
							GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeFreeSoulpoints);
							GUI.color = Color.white;
							GUI.Label( shopItem[i].rectFreeText, shopItem[i].freeText ,"bold_center" );
							GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeShopPrice);
							GUI.color = Color.black;
							GUI.Label( shopItem[i].rectPriceShadow, " \n"+keyword.dailyGift ,"bold_center" );
							GUI.color = colorShopPrice;
							GUI.Label( shopItem[i].rectPrice, " \n"+keyword.dailyGift ,"bold_center" );
						}
                        else
                        {
                            // The pulsing tag shows only when the cooldown has passed and ads were
                            // reported available.
                            if (DateTime.Now > gameSettings.showAdLastTime[0].AddSeconds(freeSpDelay[gameSettings.freeSoulpointsIndex]) && adStatus)
							{
								GUI.color = new Color(1,1,1,(Mathf.Sin(Time.time*4)+2)/3);
								GUI.DrawTexture (shopItem[i].rectPointer, shopItem[i].texPointer, ScaleMode.ScaleToFit);
								GUI.color = Color.white;
							}
							GUI.DrawTexture( shopItem[i].rectButton, shopItem[i].texButton, ScaleMode.ScaleToFit ); 
							// After the cooldown, a click requests a reward video; the reward is
							// applied when AdCallBack receives Soulpoints.
							if( DateTime.Now > gameSettings.showAdLastTime[0].AddSeconds(freeSpDelay[gameSettings.freeSoulpointsIndex]))
							{
								if( state == eShopState.none && !showTreasureGift && !showMessageWindow && !slideUp && !slideDown && !waitPanel )
								{
		                            GUI.color = new Color (1, 1, 1, 0);
		                            if( GUI.Button( shopItem[i].rectButton,shopItem[i].texButton, "button" ))
		                            {
		                                ShowAdSoulpoints();
		                            } 
		                            GUI.color = Color.white;
		                        }
								GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeFreeSoulpoints);
								GUI.color = Color.white;
								GUI.Label( shopItem[i].rectFreeText, shopItem[i].freeText ,"bold_center" );
								GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeShopPrice);
								GUI.color = Color.black;
								GUI.Label( shopItem[i].rectPriceShadow, " \n"+keyword.watchAdd ,"bold_center" );
								GUI.color = colorShopPrice;
								GUI.Label( shopItem[i].rectPrice, " \n"+keyword.watchAdd ,"bold_center" );
							}
							else
							{
								GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeFreeSoulpoints);
								GUI.color = Color.white;
								GUI.Label( shopItem[i].rectFreeText, shopItem[i].freeText ,"bold_center" );
								GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeShopPrice);
								// Remaining cooldown, shown through avaliableIn with its minutes
								// and seconds parts.
								TimeSpan newSpan = gameSettings.showAdLastTime[0].AddSeconds(freeSpDelay[gameSettings.freeSoulpointsIndex]).Subtract(DateTime.Now);
								GUI.color = Color.black;
								GUI.Label( shopItem[i].rectPriceShadow, string.Format(keyword.avaliableIn,newSpan.Minutes,newSpan.Seconds) ,"bold_center" );
								GUI.color = colorShopPrice;
								GUI.Label( shopItem[i].rectPrice, string.Format(keyword.avaliableIn,newSpan.Minutes,newSpan.Seconds) ,"bold_center" );
							}
						}
					} 

					// Same pattern for free treasure, using showAdLastTime[1], freeTreasureDelay
					// and freeTreasureIndex.
					if( shopItem[i].showAdType == eShowAdType.freeTreasure && gameSettings.freeTreasureIndex <= 10 )
					{
						if (gameSettings.freeTreasureIndex == 0)
						{
							GUI.color = new Color(1,1,1,(Mathf.Sin(Time.time*4)+2)/3);
							GUI.DrawTexture (shopItem[i].rectPointer, shopItem[i].texPointer, ScaleMode.ScaleToFit);
							GUI.color = Color.white;
							GUI.DrawTexture( shopItem[i].rectButton, shopItem[i].texButton, ScaleMode.ScaleToFit ); 
							if( state == eShopState.none && !showMessageWindow && !showTreasureGift && !slideUp && !slideDown && !waitPanel)
							{
								GUI.color = new Color (1, 1, 1, 0);
								if( GUI.Button( shopItem[i].rectButton,shopItem[i].texButton, "button" ))
								{
									// The first treasure is created directly with good set to
									// false, so it cannot roll unique or set quality.
									CreateRewardItem (freeTreasureLevel [gameSettings.freeTreasureIndex], false);
									gameSettings.freeTreasureIndex++;
									gameSettings.showAdLastTime[1] = DateTime.Now;
									FileIO.SaveGameSettings (gameSettings, true);

                                    Debug.Log("daily Treasure completed");
                                    CreateShopItems();
								}
                                GUI.color = Color.white;
                            }
							GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeFreeTreasureLevel);
							GUI.color = Color.white;
							GUI.Label( shopItem[i].rectFreeText, "" ,"bold_center" );
							GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeShopPrice);
							GUI.color = Color.black;
							GUI.Label( shopItem[i].rectPriceShadow, " \n"+keyword.dailyGift ,"bold_center" );
							GUI.color = colorShopPrice;
							GUI.Label( shopItem[i].rectPrice, " \n"+keyword.dailyGift ,"bold_center" );
						}
                        else
                        {
                            if (DateTime.Now > gameSettings.showAdLastTime[1].AddSeconds(freeTreasureDelay[gameSettings.freeTreasureIndex]) && adStatus)
							{
								GUI.color = new Color(1,1,1,(Mathf.Sin(Time.time*4)+2)/3);
								GUI.DrawTexture (shopItem[i].rectPointer, shopItem[i].texPointer, ScaleMode.ScaleToFit);
								GUI.color = Color.white;
							}
							GUI.DrawTexture( shopItem[i].rectButton, shopItem[i].texButton, ScaleMode.ScaleToFit ); 
							if( DateTime.Now > gameSettings.showAdLastTime[1].AddSeconds(freeTreasureDelay[gameSettings.freeTreasureIndex]) && state == eShopState.none && !showTreasureGift && !showMessageWindow && !slideUp && !slideDown && !waitPanel)
							{
								GUI.color = new Color (1, 1, 1, 0);
								if( GUI.Button( shopItem[i].rectButton,shopItem[i].texButton, "button" ))
								{
                                    ShowAdTreasure();
                                } 
                                GUI.color = Color.white;
                            }
							if( DateTime.Now > gameSettings.showAdLastTime[1].AddSeconds(freeTreasureDelay[gameSettings.freeTreasureIndex]) )
							{
								GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeFreeTreasureLevel);
								GUI.color = Color.white;
								GUI.Label( shopItem[i].rectFreeText, "" ,"bold_center" );
								GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeShopPrice);
								GUI.color = Color.black;
								GUI.Label( shopItem[i].rectPriceShadow, " \n"+keyword.watchAdd ,"bold_center" );
								GUI.color = colorShopPrice;
								GUI.Label( shopItem[i].rectPrice, " \n"+keyword.watchAdd ,"bold_center" );
							}
							else
							{
								GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeFreeTreasureLevel);
								GUI.color = Color.white;
								GUI.Label( shopItem[i].rectFreeText, "" ,"bold_center" );
								GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeShopPrice);
								TimeSpan newSpan = gameSettings.showAdLastTime[1].AddSeconds(freeTreasureDelay[gameSettings.freeTreasureIndex]).Subtract(DateTime.Now);
								GUI.color = Color.black;
								GUI.Label( shopItem[i].rectPriceShadow, string.Format(keyword.avaliableIn,newSpan.Minutes,newSpan.Seconds) ,"bold_center" );
								GUI.color = colorShopPrice;
								GUI.Label( shopItem[i].rectPrice, string.Format(keyword.avaliableIn,newSpan.Minutes,newSpan.Seconds) ,"bold_center" );
							}
						}
					}
                }
                else
                {
                    // Drawn with price, note and the purchased overlay; a click is possible only
                    // for items not yet purchased.
                    GUI.DrawTexture(shopItem[i].rectButton, shopItem[i].texButton, ScaleMode.ScaleToFit);
                    if (state == eShopState.none && !showTreasureGift && !showMessageWindow &&!slideUp && !slideDown && !waitPanel && !shopItem[i].purchased)
					{
						GUI.color = new Color (1, 1, 1, 0);
						if( GUI.Button( shopItem[i].rectButton,shopItem[i].texButton,"button" ) )
						{
							ExecuteIapButton(shopItem[i]);
                        }
                        GUI.color = Color.white;
                    }
                    GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeShopPrice);
                    GUI.color = Color.black;
                    GUI.Label(shopItem[i].rectPriceShadow, shopItem[i].price, "bold_center");
                    GUI.color = colorShopPrice;
                    GUI.Label(shopItem[i].rectPrice, shopItem[i].price, "bold_center");
                    GUI.color = colorShopInfo;
                    GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontSizeShopInfo);
                    GUI.Label(shopItem[i].rectInfo, shopItem[i].info, "normal_center");
					GUI.color = Color.white;
					if (shopItem[i].purchased)
						GUI.DrawTexture (shopItem[i].rectButton, texOverlayPurchased, ScaleMode.ScaleToFit);
				}
			}

			if (bonusAnim)
			{
				// The frame index advances by bonusAnimSpeed*deltaTime on each OnGUI call, and the
				// burst stops after its last frame.
				int index = (int)bonusAnimIndex;
				if (index < texBonusAnim.Length)
				{
					GUI.color = colorBonusAnim;
					GUI.DrawTexture(rectBonusAnim, texBonusAnim[index], ScaleMode.ScaleToFit);
					this.bonusAnimIndex += bonusAnimSpeed*Time.deltaTime;
				}
				else
				{
					bonusAnim = false;
				}
			}
			GUI.EndGroup();

			// Only one overlay shows at a time, in this priority: wait panel, message window,
			// treasure gift, otherwise the close button.
			if( state == eShopState.none && !slideDown && !slideUp )
			{
				if( waitPanel )
				{
					GUI.color		= new Color(1, 1, 1, 0.8f);
					GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), texBlack, ScaleMode.StretchToFill );
					GUI.color		= Color.white;
					GUI.DrawTexture( rectMessageWindow, texReAskBG, ScaleMode.ScaleToFit );
					GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeHeaderText);
					GUI.color = colorHeaderText;
					GUI.Label( rectMessageHeader, keyword.waitConnection, "bold_center" );
					GUI.color = colorStandardText;
					GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontSizeStandardText);
					GUI.Label( rectMessageText, keyword.plzWait, "normal_center" );
				}
				else if( showMessageWindow )
				{
					GUI.color		= new Color(1, 1, 1, 0.8f);
					GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), texBlack, ScaleMode.StretchToFill );
					GUI.color		= Color.white;
					GUI.DrawTexture( rectMessageWindow, texReAskBG, ScaleMode.ScaleToFit );
					GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeHeaderText);
					GUI.color = colorHeaderText;
					GUI.Label( rectMessageHeader, messageHeaderText, "bold_center" );
					GUI.color = colorStandardText;
					GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontSizeStandardText);
					GUI.Label( rectMessageText, messageText, "normal_center" );
					GUI.color		= Color.white;
					// Continue only hides the window; nothing else is undone or saved.
					if( GUI.Button( rectMessageButton, texBtContinue, "button" ))
					{
						thisAudioFX.clip = sfxClickButton;
						thisAudioFX.Play();
						showMessageWindow = false;
					}
				}
				else if( showTreasureGift )
				{
					GUI.color		= new Color(1, 1, 1, 0.8f);
					GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), texBlack, ScaleMode.StretchToFill );
					GUI.color		= Color.white;
					GUI.DrawTexture( rectTreasureGiftWindow, texReAskBG, ScaleMode.ScaleToFit );
					GUI.DrawTexture( rectTreasureGiftIcon, treasureGiftFrame, ScaleMode.ScaleToFit );
					GUI.DrawTexture( rectTreasureGiftIcon, treasureGiftIcon, ScaleMode.ScaleToFit );
					GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeHeaderText);
					GUI.color = Color.white;
					GUI.Label( rectTreasureGiftHeader, treasureGiftHeaderText, "bold_center" );
					GUI.color = colorStandardText;
					GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontSizeStandardText);
					GUI.Label( rectTreasureGiftText, treasureGiftText, "normal_center" );
					GUI.color		= Color.white;
					if( GUI.Button( rectTreasureGiftButton, texBtContinue, "button" ))
					{
						thisAudioFX.clip = sfxClickButton;
						thisAudioFX.Play();
						showTreasureGift = false;
					}
				}
				else
				{
					GUI.color = colorShopInfo;
					GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeShopInfo);
					GUI.Label( rectCloseShopText, keyword.closeShop, "bold_center" );
					GUI.color = Color.white;
					// Closing slides the panel down to Screen.height. From the in-game menu it
					// also loads the arcade game and starts loading the hub, spawning at the
					// hellgate when the current dungeon is of hell type. From a dungeon reward it
					// sets backFromShop.
					if( GUI.Button( rectCloseShopButton, texBtClose, "button" ))
					{
						isActive = false;
						thisAudioFX.clip = sfxClickButton;
						thisAudioFX.Play();
						this.slideDown = true;
						this.slideGoal = Screen.height;
						this.thisAudioCount.clip = sfxSlide;
						this.thisAudioCount.Play();

						if (shopInit.from == eShopFrom.menue)
						{
							Game_Control game = InstanceFinder.Find<Game_Control> ();
							InstanceFinder.Find<GUI_GameSettings> ().LoadArcadeGame (game.playerName);
							if (game.dungeon.type == eLevelType.hell)
								game.LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerHellgate;
							else
								game.LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerEntry;
							game.LevelLoadingEvent.stage = eLoadLevelStage.clean_dungeon;
							game.SfxPlay (eUIsoundType.user, eUIspeakerType.select, game.sfxDungeonEvent [1]);
							game.InitLoadDungeon (eLevelType.hub);
						}
						else if (shopInit.from == eShopFrom.reward)
						{
							GUI_DungeonReward reward = InstanceFinder.Find<GUI_DungeonReward> ();
							reward.backFromShop = true;
						}
					}
				}
			}
		}
	}

	//-- menue action functions -------------------------------------
	public void InitShowMessage( string header, string text )
	{
		// The window appears once the shop is idle and the wait panel is hidden; Continue closes
		// it.
		this.messageHeaderText	= header;
		this.messageText			= text;
		this.showMessageWindow		= true;
	}

    //-- ad calls --------------------------------------------
    public void ShowWaitPanel()
	{
		this.waitPanel = true;
	}
	public void HideWaitPanel()
	{
		this.waitPanel = false;
	}

	
	/// <summary>
	/// The Soulpoints tag is what AdCallBack checks to credit free soul points.
	/// </summary>
	private void ShowAdSoulpoints()
	{
		ADHelper.Instance.ShowRewardVideo ("Soulpoints");
	}
	
	/// <summary>
	/// Handles a video result. A finished video credits points the same way AdCallBack does, a skip
	/// only logs, and a failure plays sfxFail and shows a connection message.
	/// </summary>
	void HandleShowResultUnitySoulpoints (ShowResult result)
	{
		HideWaitPanel ();
		if (result == ShowResult.Finished) 
		{
			shopInfo.soulpoints				= GetSoulpoints (false);
			shopInfo.soulpointBonus			= freeSpAmount [gameSettings.freeSoulpointsIndex];
			shopInfo.spFromGame				= false;
			InitBonusCount ();
			gameSettings.showAdLastTime[0]	= DateTime.Now;
			FileIO.SaveGameSettings (gameSettings, true);
			Debug.Log ("SoulpointsVideo completed");
		}
		else if (result == ShowResult.Skipped)
		{
			Debug.LogWarning ("Video was skipped");
		} 
		else if (result == ShowResult.Failed)
		{
			Debug.LogError ("Video failed to show");
			thisAudioFX.clip = sfxFail;
			thisAudioFX.Play();
			InitShowMessage( keyword.failedShowVideo, keyword.checkConnection );
		}
	}

	/// <summary>
	/// The Treasure tag matches AdCallBack's treasure branch.
	/// </summary>
	private void ShowAdTreasure()
	{
		ADHelper.Instance.ShowRewardVideo ("Treasure");
	}

	/// <summary>
	/// A finished video stamps the treasure cooldown, creates a good item, advances the index,
	/// saves and rebuilds the row. A skip only logs, and a failure plays sfxFail and shows a
	/// message.
	/// </summary>
	void HandleShowResultUnityTreasure (ShowResult result)
	{
		HideWaitPanel ();
		if (result == ShowResult.Finished) 
		{
			gameSettings.showAdLastTime[1] = DateTime.Now;
			CreateRewardItem (freeTreasureLevel [gameSettings.freeTreasureIndex], true);
			gameSettings.freeTreasureIndex++;
			FileIO.SaveGameSettings (gameSettings, true);
			Debug.Log ("TreasureVideo completed");
			this.CreateShopItems ();
		} 
		else if (result == ShowResult.Skipped) 
		{
			Debug.LogWarning ("Video was skipped");
		} 
		else if (result == ShowResult.Failed) 
		{
			Debug.LogError ("Video failed to show");
			thisAudioFX.clip = sfxFail;
			thisAudioFX.Play();
			InitShowMessage( keyword.failedShowVideo, keyword.checkConnection );
		}
	}

	/// <summary>
	/// Rolls a gift item and shows it in the treasure popup. Good items first try unique, then set,
	/// each with chance 0.002*(difficulty*5 + 1), which is 0.022 at difficulty 2. Otherwise the
	/// item is rare with chance 0.4*(difficulty + 1), which is certain from difficulty 2 up, else
	/// magic. The item level is treasureLevel plus five per difficulty step.
	/// </summary>
	private void CreateRewardItem (int treasureLevel, bool good=false)
	{
		Game_Control game				= InstanceFinder.Find<Game_Control> ();
		GUI_DungeonReward reward		= InstanceFinder.Find<GUI_DungeonReward> ();
		eItemQuality quality			= eItemQuality.none;
		if (good && UnityEngine.Random.value < 0.002f*((int)game.arcade.difficulty*5+1))
		{
			quality = eItemQuality.unique;
		}
		else if (good && UnityEngine.Random.value < 0.002f*((int)game.arcade.difficulty*5+1))
		{
			quality = eItemQuality.set;
		}
		else if (UnityEngine.Random.value < 0.4f*((int)game.arcade.difficulty+1))
		{
			quality = eItemQuality.rare;
		}
		else
		{
			quality = eItemQuality.magic;
		}
		int itemLevelMin				= treasureLevel + (int)game.arcade.difficulty*5;
		int itemLevelMax				= itemLevelMin;
		ItemClass item					= null;
		eItemType iType					= eItemType.melee;
		eWeaponType wType				= eWeaponType.axe;
		bool twoHanded					= false;
		// Retries until GetItem returns an item, stepping unique down to set and set down to rare
		// after each failure. Rare and magic retry at the same quality with a fresh type roll.
		do
		{
			// A third of rolls are weapons. Of those, a third become a two-handed bow, a quarter
			// of which turn into a spear. The rest are axe, mace or sword (Range's upper bound is
			// exclusive), made two-handed a third of the time and replaced by a spear a tenth of
			// the time.
			if (UnityEngine.Random.value < 0.33f)
			{
				if (UnityEngine.Random.value < 0.33f)
				{
					iType = eItemType.ranged;
					wType = eWeaponType.bow;
					if (UnityEngine.Random.value < 0.25f)
					{
						iType = eItemType.melee;
						wType = eWeaponType.spear;
					}
					twoHanded = true;
				}
				else
				{
					iType = eItemType.melee;
					switch (UnityEngine.Random.Range (0, 3))
					{
					case 0:
						wType = eWeaponType.axe;
						break;
					case 1:
						wType = eWeaponType.mace;
						break;
					case 2:
						wType = eWeaponType.sword;
						break;
					}
					if (UnityEngine.Random.value < 0.33f)
					{
						twoHanded = true;
					}
					if (UnityEngine.Random.value < 0.1f)
					{
						wType = eWeaponType.spear;
						twoHanded = true;
					}
				}
			}
			else
			{
				// Non-weapons pick evenly among nine item types, 0 to 8.
				switch (UnityEngine.Random.Range (0, 9))
				{
				case 0:
					iType = eItemType.amulet;
					break;
				case 1:
					iType = eItemType.armor;
					break;
				case 2:
					iType = eItemType.boots;
					break;
				case 3:
					iType = eItemType.gloves;
					break;
				case 4:
					iType = eItemType.helm;
					break;
				case 5:
					iType = eItemType.potion;
					break;
				case 6:
					iType = eItemType.relic;
					break;
				case 7:
					iType = eItemType.ring;
					break;
				case 8:
					iType = eItemType.shield;
					break;
				}
			}
			item = InstanceFinder.Find<item_control> ().GetItem (iType, quality, itemLevelMin, wType, twoHanded, itemLevelMax, true, eSocketType.gem, eSocketGemType.Amber, eSocketRuneType.Fehu, eSocketQuality.cracked);
			if (item == null)
			{
				if (quality == eItemQuality.unique)
				{
					quality = eItemQuality.set;
				}
				else if (quality == eItemQuality.set)
				{
					quality = eItemQuality.rare;
				}
			}
		} while (item == null);

		// Big items get a 2 by 4 boxSide icon starting one box down; others get 2 by 2 starting
		// two boxes down.
		if (item.invBig)
		{
			treasureGiftFrame = texItemSlotBig [(int)item.quality - 1];
			rectTreasureGiftIcon = new Rect (Screen.width / 2 - boxSide, 1 * boxSide, 2 * boxSide, 4 * boxSide);
		}
		else
		{
			treasureGiftFrame = texItemSlot [(int)item.quality - 1];
			rectTreasureGiftIcon = new Rect (Screen.width / 2 - boxSide, 2 * boxSide, 2 * boxSide, 2 * boxSide);
		}
		string newHeaderText = string.Empty;

		// Rich-text colour by quality; any other quality gets no opening tag.
		switch (item.quality)
		{
		case eItemQuality.magic:
			newHeaderText += "<color=#5190F6>";
			break;
		case eItemQuality.rare:
			newHeaderText += "<color=#CEB22D>";
			break;
		case eItemQuality.set:
			newHeaderText += "<color=#00ff00>";
			break;
		case eItemQuality.unique:
			newHeaderText += "<color=#ff00ff>";
			break;
		}
		treasureGiftHeaderText = newHeaderText+item.strPrefix+" "+item.nameID+" "+item.strSuffix+"</color>";
		treasureGiftText = keyword.dropped;
		treasureGiftIcon = item.icon;
		treasureGiftIconBig = item.invBig;
		showTreasureGift = true;
		// The item is not placed now but queued on GUI_DungeonReward for the next hub.
		reward.itemsToDropInNextHUB.Add(item);
		game.SfxPlay (eUIsoundType.user, eUIspeakerType.select, item.sfxDrop);
	}

    //-- GUI ----------------------------------------------
    private void InitGUI()
    {
		// Computed once from boxSide during Initialize. Most x positions are offsets from screen
		// centre, the close and restore controls are measured from the right edge, and zero-size
		// rects serve as label anchors.
		rectPointer 			= new Rect (Screen.width / 2 + posPointer.xMin * boxSide, posPointer.yMin * boxSide, posPointer.width * boxSide, posPointer.height * boxSide);
        rectBar 				= new Rect( Screen.width/2 + posBar.x*boxSide, posBar.y*boxSide, 8f*boxSide, 1f*boxSide );
        rectBarActive 			= new Rect( Screen.width/2 + posBarActive.x*boxSide, posBarActive.y*boxSide, 8f*boxSide, 1f*boxSide );
		rectBlendLeft			= new Rect( Screen.width / 2 + posBlendLeft.x*boxSide, posBlendLeft.y*boxSide, 8f*boxSide, 1f*boxSide );
		rectBlendRight			= new Rect( Screen.width / 2 + posBlendRight.x*boxSide, posBlendRight.y*boxSide, 8f*boxSide, 1f*boxSide );
        rectSoulpoints 			= new Rect( Screen.width/2 + posSoulpoints.x*boxSide, posSoulpoints.y*boxSide, 0,0 );
		rectSoulpointsBonus 	= new Rect( Screen.width/2 + posSoulpointsBonus.x*boxSide, posSoulpointsBonus.y*boxSide, 0,0 );
		rectSoulpointsText 		= new Rect( Screen.width/2 + posSoulpointsText.x*boxSide, posSoulpointsText.y*boxSide, 0,0 );
        rectTitle 				= new Rect( Screen.width/2, heightTitle*boxSide, 0, 0 );
        rectCloseShopText 		= new Rect( Screen.width-posCloseShopText.x*boxSide, posCloseShopText.y*boxSide, 0,0 );
		rectCloseShopButton 	= new Rect( Screen.width-posCloseShopButton.x*boxSide, posCloseShopButton.y*boxSide, 2f*boxSide, 1f*boxSide );
        rectMessageWindow 		= new Rect( Screen.width/2 - posMessageWindow.width/2f*boxSide, posMessageWindow.yMin*boxSide, posMessageWindow.width*boxSide, posMessageWindow.height*boxSide );
        rectMessageHeader 		= new Rect( Screen.width/2, heightMessageHeader*boxSide, 0, 0 );
        rectMessageText 		= new Rect( Screen.width/2, heightMessageText*boxSide, 0, 0 );
        rectMessageButton 		= new Rect( Screen.width/2-boxSide, heightMessageButton*boxSide, 2f*boxSide, 1f*boxSide );
        rectTreasureGiftWindow 	= new Rect( Screen.width/2 - posTreasureGiftWindow.width/2f*boxSide, posTreasureGiftWindow.yMin*boxSide, posTreasureGiftWindow.width*boxSide, posTreasureGiftWindow.height*boxSide );
        rectTreasureGiftHeader 	= new Rect( Screen.width/2, heightTreasureGiftHeader*boxSide, 0, 0 );
        rectTreasureGiftText 	= new Rect( Screen.width/2, heightTreasureGiftText*boxSide, 0, 0 );
        rectTreasureGiftButton 	= new Rect( Screen.width/2-boxSide, heightTreasureGiftButton*boxSide, 2f*boxSide, 1f*boxSide );
		rectRestoreButton 		= new Rect( Screen.width - 2f*boxSide, 0, 2f*boxSide, 1f*boxSide );
		rectRestoreText 		= new Rect( Screen.width - 1f*boxSide, boxSide, 0, 0 );
	}

    /// <summary>
    /// Reward dispatcher keyed by the tag given to ShowRewardVideo. Soulpoints resets the points
    /// from saved data, sets the bonus to the current free amount and starts the count-up; the
    /// index advances when Update finishes it. Treasure stamps the cooldown, creates a good item,
    /// advances the index, saves and rebuilds the row. Any other tag only logs.
    /// </summary>
    public void AdCallBack(string type)
    {
        if (type == "Soulpoints")
        {
			shopInfo.soulpoints				= GetSoulpoints (false);
			shopInfo.soulpointBonus			= freeSpAmount [gameSettings.freeSoulpointsIndex];
			shopInfo.spFromGame				= false;
			InitBonusCount ();
			gameSettings.showAdLastTime[0]	= DateTime.Now;
			FileIO.SaveGameSettings (gameSettings, true);
			Debug.Log ("SoulpointsVideo completed");
        }
        else if (type == "Treasure")
        {
			gameSettings.showAdLastTime[1] = DateTime.Now;
			CreateRewardItem (freeTreasureLevel [gameSettings.freeTreasureIndex], true);
			gameSettings.freeTreasureIndex++;
			FileIO.SaveGameSettings (gameSettings, true);
			Debug.Log ("TreasureVideo completed");
			CreateShopItems ();
		}
        else
        {
            Debug.Log("Video completed");
        }
    }
}
