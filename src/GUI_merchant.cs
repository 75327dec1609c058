/// <summary>
/// Runs a merchant screen with Unity's immediate-mode GUI. It sells items from paged stock kept
/// separately for each merchant type, and offers that type's service: repair, potion refill,
/// identification, or a full heal on opening. Initialize must run first; it finds the other
/// controllers, creates one store per merchant type and lays out the rects. OpenStore picks
/// textures and item source for the NPC's type and restocks when the player level has risen. Update
/// turns presses into hold-for-info, drags and purchases, and OnGUI draws the stock and service
/// buttons. Both share merchantType, bagNumber, mouseItem and the mouse flags.
/// </summary>
public class GUI_merchant : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Filled once by the static constructor; only its length is used, to size storeList.
	/// </summary>
	private static readonly string[] eMerchantTypeNames;

	[UnityEngine.Header("Identify Cost")]
	public int[] identifyCostOne;

	/// <summary>
	/// Repair price multiplier, indexed by arcade difficulty in GetRepairCostPerDurability.
	/// </summary>
	public float[] repairOnDifMod;

	[UnityEngine.Header("Bitmap")]
	public UnityEngine.Texture2D texBlacksmith;

	public UnityEngine.Texture2D texHealer;

	public UnityEngine.Texture2D texTrader;

	public UnityEngine.Texture2D texCraft;

	public UnityEngine.Texture2D texBgIdentify;

	public UnityEngine.Texture2D texBgSlots;

	public UnityEngine.Texture2D texBgCraftSlots;

	/// <summary>
	/// Chosen per merchant type in OpenStore and drawn into rectHeader.
	/// </summary>
	private UnityEngine.Texture2D texTopWindow;

	private UnityEngine.Texture2D texBotWindow;

	public UnityEngine.Texture2D texBtCraft;

	public UnityEngine.Texture2D texBagSwitchLeft;

	public UnityEngine.Texture2D texBagSwitchRight;

	public UnityEngine.Texture2D texIdentifyAll;

	public UnityEngine.Texture2D texIdentify;

	public UnityEngine.Texture2D texIdentifyOn;

	private UnityEngine.Texture2D texIdentifyOne;

	public UnityEngine.Texture2D texFillPotion;

	public UnityEngine.Texture2D texRepair;

	public UnityEngine.Texture2D texRepairOn;

	private UnityEngine.Texture2D texRepairOne;

	public UnityEngine.Texture2D texRepairAll;

	public UnityEngine.Texture2D texDisabled;

	public UnityEngine.Texture2D texDisabledBig;

	public UnityEngine.Texture2D texBtInfo;

	public UnityEngine.Texture2D texBtInfoStrong;

	/// <summary>
	/// Help overlay for the current merchant type, drawn over 8x8 boxes while infoActive is set.
	/// </summary>
	private UnityEngine.Texture2D texInfo;

	public UnityEngine.Texture2D texInfoSmith;

	public UnityEngine.Texture2D texInfoIdentify;

	public UnityEngine.Texture2D texInfoHealer;

	public UnityEngine.Texture2D texInfoGambler;

	public UnityEngine.Texture2D texBlack;

	/// <summary>
	/// Set by pressing the top-left box; while set, Update skips all other input until the button
	/// is released.
	/// </summary>
	private bool infoActive;

	/// <summary>
	/// Overwritten by InitGUI with the left strip, 5 boxes wide and the full screen height.
	/// </summary>
	public UnityEngine.Rect rectWindow;

	/// <summary>
	/// Overwritten by InitGUI with the 5x6 slot grid that starts two boxes from the top.
	/// </summary>
	public UnityEngine.Rect rectWinBag;

	private UnityEngine.Rect rectHeader;

	private UnityEngine.Rect rectSlots;

	private UnityEngine.Rect rectCover;

	private UnityEngine.Rect rectBagSwitchLeft;

	private UnityEngine.Rect rectBagSwitchRight;

	private UnityEngine.Rect rectFunctionLeft;

	private UnityEngine.Rect rectFunctionRight;

	private UnityEngine.Rect rectFunctionCenter;

	/// <summary>
	/// Read in box units; only xMin, yMin and width are used, and width serves as both sides, so
	/// the buttons are square.
	/// </summary>
	public UnityEngine.Rect posBagSwitchLeft;

	public UnityEngine.Rect posBagSwitchRight;

	public UnityEngine.Rect posFunctionLeft;

	public UnityEngine.Rect posFunctionRight;

	public UnityEngine.Rect posFunctionCenter;

	/// <summary>
	/// Fraction of boxSide used as the font size of custom style 7.
	/// </summary>
	public float editFontSize;

	public float fontSsizeHeader;

	public UnityEngine.Color colorHeader;

	public UnityEngine.Vector2 posHeader;

	private UnityEngine.Rect rectTextFunctionLeft;

	private UnityEngine.Rect rectTextFunctionRight;

	public eMerchantType merchantType;

	/// <summary>
	/// The 30 cell rects of one page, in row-major order: index = row * 5 + column.
	/// </summary>
	private UnityEngine.Rect[] rectBag;

	/// <summary>
	/// One store per merchant type, indexed by (int)merchantType; each bag is a list of pages of 30
	/// cells.
	/// </summary>
	private StoreClass[] storeList;

	/// <summary>
	/// Page currently shown. Drop2Bag advances it while searching for space, so callers reset it
	/// afterwards.
	/// </summary>
	public int bagNumber;

	/// <summary>
	/// Side of one grid cell in pixels, the unit of the whole layout.
	/// </summary>
	private float boxSide;

	public UnityEngine.GUISkin guiSkinIblis;

	public bool guiActive;

	private floorLoot lootControl;

	private trade_control tradeControl;

	private item_info infoControl;

	private Game_Control gameControl;

	private GUI_Inventory inventoryControl;

	private item_control itemControl;

	public Player_Control playerControl;

	/// <summary>
	/// When set, Update ignores input until the left button is no longer held, so a click that
	/// began elsewhere cannot act on this screen.
	/// </summary>
	public bool waitMouseUp;

	private bool mouseDown;

	private bool mouseDrag;

	private UnityEngine.Vector2 initMousePos;

	private UnityEngine.Vector2 mousePos;

	/// <summary>
	/// Time of the last press, the base for both hold thresholds.
	/// </summary>
	private float mouseDownStart;

	/// <summary>
	/// Arms the info stage of a hold; once info is shown, the compare stage takes over.
	/// </summary>
	private bool waitForMouseDownInfo;

	private float mouseDownInfo;

	private bool waitForMouseDownCompare;

	private float mouseDownCompare;

	/// <summary>
	/// Mirrored into inventoryControl.repairMode whenever the repair button toggles it.
	/// </summary>
	public bool repairMode;

	/// <summary>
	/// Shown as the price label while repairMode is on, and turned red when it exceeds the player's
	/// gold.
	/// </summary>
	public int repair1Cost;

	/// <summary>
	/// Passed to ShowItemInfo: gambler for the gambler, merchant for every other handled type.
	/// </summary>
	private eItemFrom itemFrom;

	public bool identifyMode;

	/// <summary>
	/// The stock item under the current press or drag; OnGUI also uses it to pick the selected slot
	/// frame.
	/// </summary>
	public ItemClass mouseItem;

	/// <summary>
	/// Must run before OpenStore, Update and OnGUI, which all index storeList and use the
	/// controllers found here.
	/// </summary>
	public void Initialize()
	{
		this.inventoryControl = InstanceFinder.Find<GUI_Inventory>();
		this.gameControl = InstanceFinder.Find<Game_Control>();
		this.infoControl = InstanceFinder.Find<item_info>();
		this.lootControl = InstanceFinder.Find<floorLoot>();
		this.tradeControl = InstanceFinder.Find<trade_control>();
		this.itemControl = InstanceFinder.Find<item_control>();
		this.playerControl = InstanceFinder.Find<Player_Control>();
		// One store for each name of eMerchantType, so each type owns its own stock and restock
		// level.
		this.storeList = new StoreClass[GUI_merchant.eMerchantTypeNames.Length];
		for (int i = 0; i < this.storeList.Length; i++)
		{
			this.storeList[i] = new StoreClass();
			this.storeList[i].bag = new System.Collections.Generic.List<ItemClass[]>();
		}
		this.bagNumber = 0;
		// Called after gameControl is found, because the layout depends on gameControl.boxSideDiv.
		this.InitGUI();
		// The hold thresholds are copied once here, so later changes in gameControl are not picked
		// up.
		this.mouseDownInfo = this.gameControl.mouseDownDurationForInfo;
		this.mouseDownCompare = this.gameControl.mouseDownDurationForCompare;
	}


	public void OpenStore(NPC npc, int playerLevel)
	{
		this.merchantType = npc.merchant.type;
		// A type outside these four cases keeps the textures and item source left by the last
		// store opened.
		switch (this.merchantType)
		{
		case eMerchantType.blacksmith:
			this.texInfo = this.texInfoSmith;
			this.texTopWindow = this.texBlacksmith;
			this.itemFrom = eItemFrom.merchant;
			break;
		case eMerchantType.gambler:
			this.texInfo = this.texInfoGambler;
			this.texTopWindow = this.texTrader;
			this.itemFrom = eItemFrom.gambler;
			break;
		case eMerchantType.healer:
			this.texInfo = this.texInfoHealer;
			this.texTopWindow = this.texHealer;
			this.itemFrom = eItemFrom.merchant;
			break;
		case eMerchantType.identifier:
			this.texInfo = this.texInfoIdentify;
			this.texTopWindow = this.texBgIdentify;
			this.itemFrom = eItemFrom.merchant;
			break;
		}
		// Heals only when below maximum, so the heal sound plays only when something was actually
		// healed.
		if (this.merchantType == eMerchantType.healer && this.playerControl.life < this.playerControl.lifeMax)
		{
			this.playerControl.life = this.playerControl.lifeMax;
			this.gameControl.SfxPlay(eUIsoundType.fullHealing, eUIspeakerType.ambient, null);
		}
		// Restocks when the player level exceeds the level of the last restock, so reopening at
		// the same level keeps the old stock. That includes anything dropped back into the store.
		if (this.storeList[(int)this.merchantType].bag == null || this.storeList[(int)this.merchantType].level < playerLevel)
		{
			this.storeList[(int)this.merchantType].level = playerLevel;
			System.Collections.Generic.List<ItemClass> list = new System.Collections.Generic.List<ItemClass>();
			MerchantEditor merchant = npc.merchant;
			if (merchant.TC != null && merchant.TC.Length > 0)
			{
				for (int i = 0; i < merchant.TC.Length; i++)
				{
					TreasureClass[] treasureClasses = this.itemControl.treasureType[(int)merchant.TC[i].type];
					// Picks a treasure class by level, spread over 40 levels. With level 20, no
					// bonus and 10 classes: floor(20 / 40 * 10) = 5; level 40 or higher clamps to
					// index 9.
					int tcIndex = UnityEngine.Mathf.Clamp(UnityEngine.Mathf.FloorToInt((float)(this.storeList[(int)this.merchantType].level + merchant.itemLvlBonus) / 40f * (float)treasureClasses.Length), 0, treasureClasses.Length - 1);
					// Works on a copy, so setting fromStore does not change the shared treasure
					// class in itemControl.
					TreasureClass tc = this.CopyTC(treasureClasses[tcIndex]);
					tc.fromStore = true;
					// Each pick is a separate ItemDrop roll; rolls that return nothing add no
					// items.
					for (int j = 0; j < npc.merchant.TC[i].picks; j++)
					{
						System.Collections.Generic.List<ItemClass> collection = this.itemControl.ItemDrop(tc, this.storeList[(int)this.merchantType].level + merchant.itemLvlBonus, true, false);
						if (collection.Count > 0)
						{
							list.AddRange(collection);
						}
					}
				}
			}
			// Clears the old stock before refilling and starts with one empty first page.
			this.storeList[(int)this.merchantType].bag = new System.Collections.Generic.List<ItemClass[]>();
			this.storeList[(int)this.merchantType].bag.Add(new ItemClass[30]);
			this.bagNumber = 0;
			// Every stocked item starts at full durability and is flagged fromMerchant. Only the
			// gambler's stock stays unidentified, which keeps its priceGambler in use until it is
			// bought.
			for (int k = 0; k < list.Count; k++)
			{
				list[k].durability = list[k].maxDurability;
				list[k].fromMerchant = true;
				if (this.merchantType != eMerchantType.gambler)
				{
					this.itemControl.IdentifyItem(list[k], false);
				}
				// A default position makes Drop2Bag use its first-fit scan, which appends pages as
				// they fill.
				this.Drop2Bag(list[k], default(UnityEngine.Vector2));
			}
			// Returns to the first page after Drop2Bag may have advanced bagNumber.
			this.bagNumber = 0;
		}
	}

	private void Update()
	{
		if (!this.guiActive)
		{
			return;
		}
		// While the button is still held, the frame is skipped; the flag clears on the first frame
		// it is not held.
		if (this.waitMouseUp)
		{
			if (UnityEngine.Input.GetMouseButton(0))
			{
				if (UnityEngine.Input.GetMouseButtonUp(0))
				{
					this.waitMouseUp = false;
				}
				return;
			}
			this.waitMouseUp = false;
		}
		// Any release closes the help overlay, and the frame ends either way.
		if (this.infoActive)
		{
			if (UnityEngine.Input.GetMouseButtonUp(0))
			{
				this.infoActive = false;
			}
			return;
		}
		if (this.mouseDown || this.mouseDrag)
		{
			if (this.mouseDown)
			{
				// Both stages measure from the same press. Info appears after mouseDownInfo
				// seconds; the compare view appears after mouseDownCompare seconds, counted from
				// the press rather than from the info stage.
				if (this.waitForMouseDownInfo && UnityEngine.Time.time - this.mouseDownStart > this.mouseDownInfo)
				{
					this.waitForMouseDownInfo = false;
					this.waitForMouseDownCompare = true;
					this.infoControl.ShowItemInfo(this.mouseItem, this.itemFrom, false);
					this.infoControl.toggleInfo(true);
				}
				if (this.waitForMouseDownCompare && UnityEngine.Time.time - this.mouseDownStart > this.mouseDownCompare)
				{
					this.waitForMouseDownCompare = false;
					this.infoControl.ShowItemInfo(this.mouseItem, this.itemFrom, true);
					this.infoControl.toggleInfo(true);
				}
				// Moving more than half a box turns the press into a drag; with boxSide 80 that is
				// 40 pixels. Every cell holding the item is cleared, which frees both cells of a
				// big item.
				if (UnityEngine.Vector2.Distance(this.initMousePos, this.MousePosGUI()) > this.boxSide * 0.5f)
				{
					this.infoControl.toggleInfo(false);
					this.gameControl.SfxPlay(eUIsoundType.itemPickup, eUIspeakerType.ambient, null);
					for (int i = 0; i < this.storeList[(int)this.merchantType].bag[this.bagNumber].Length; i++)
					{
						if (this.storeList[(int)this.merchantType].bag[this.bagNumber][i] == this.mouseItem)
						{
							this.storeList[(int)this.merchantType].bag[this.bagNumber][i] = null;
						}
					}
					this.mouseDrag = true;
					this.mouseDown = false;
				}
			}
			if (UnityEngine.Input.GetMouseButtonUp(0))
			{
				if (this.mouseDrag)
				{
					// A purchase happens only when the drag ends over the inventory window;
					// anywhere else the item goes back to the store.
					if (this.inventoryControl.rectWindow.Contains(this.MousePosGUI()))
					{
						// Unidentified gambler items use priceGambler. Barter applies unless the
						// item is marked resold: priceBuy 100 with barter 0.9 costs 90.
						int price = this.mouseItem.priceBuy;
						if (this.merchantType == eMerchantType.gambler && !this.mouseItem.identified)
						{
							price = this.mouseItem.priceGambler;
						}
						if (!this.mouseItem.resold)
						{
							price = (int)((float)price * this.playerControl.barter);
						}
						if (this.inventoryControl.gold >= price)
						{
							this.inventoryControl.gold -= price;
							// Identifies on purchase, so a gambler item is revealed only after it
							// is paid for.
							this.itemControl.IdentifyItem(this.mouseItem, false);
							this.gameControl.SfxPlay(eUIsoundType.tradeBuy, eUIspeakerType.ambient, null);
							// Dropped on the body area, an item the player passes checkItem for
							// goes to Drop2Body. If that returns another item, the returned item
							// is passed to Drop2Body again and the bought item goes to the bag.
							// Every path that finds no bag space puts the item on the floor at the
							// player.
							if (this.inventoryControl.rectWinBody.Contains(this.MousePosGUI()))
							{
								if (this.playerControl.checkItem(this.mouseItem))
								{
									ItemClass itemClass = this.inventoryControl.Drop2Body(this.mouseItem);
									if (itemClass != null)
									{
										this.inventoryControl.Drop2Body(itemClass);
										if (!this.inventoryControl.Drop2Bag(this.mouseItem, UnityEngine.Vector2.zero))
										{
											this.gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient, null);
											this.lootControl.addToFloor(this.mouseItem, this.playerControl.transform.position, false);
										}
									}
									else
									{
										this.playerControl.AddItem(this.mouseItem, true);
									}
								}
								else if (!this.inventoryControl.Drop2Bag(this.mouseItem, UnityEngine.Vector2.zero))
								{
									this.gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient, null);
									this.lootControl.addToFloor(this.mouseItem, this.playerControl.transform.position, false);
								}
							}
							else if (this.inventoryControl.rectWinBag.Contains(this.MousePosGUI()))
							{
								if (!this.inventoryControl.Drop2Bag(this.mouseItem, this.MousePosGUI()))
								{
									this.gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient, null);
									this.lootControl.addToFloor(this.mouseItem, this.playerControl.transform.position, false);
								}
							}
							else if (!this.inventoryControl.Drop2Bag(this.mouseItem, UnityEngine.Vector2.zero))
							{
								this.gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient, null);
								this.lootControl.addToFloor(this.mouseItem, this.playerControl.transform.position, false);
							}
						}
						else
						{
							// The unaffordable item returns to the store through first fit, not to
							// the cell it came from.
							this.gameControl.SfxPlay(eUIsoundType.tradeNotEnoughMoney, eUIspeakerType.ambient, null);
							this.Drop2Bag(this.mouseItem, default(UnityEngine.Vector2));
						}
					}
					else
					{
						// Released outside the inventory, the item also returns through first fit,
						// possibly on another page.
						this.Drop2Bag(this.mouseItem, default(UnityEngine.Vector2));
					}
					// Every finished drag plays the item's own drop sound and clears the drag
					// state, whatever the outcome.
					this.gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.item, this.mouseItem.sfxDrop);
					this.mouseItem = null;
					this.mouseDrag = false;
					this.mouseDown = false;
					this.infoControl.toggleInfo(false);
					return;
				}
				// A release without a drag shows the plain info of the pressed item.
				if (this.mouseItem != null)
				{
					this.infoControl.ShowItemInfo(this.mouseItem, this.itemFrom, false);
					this.infoControl.toggleInfo(true);
				}
				this.mouseDrag = false;
				this.mouseDown = false;
			}
		}
		else if (UnityEngine.Input.GetMouseButtonDown(0))
		{
			// Each press restarts the hold timer and arms the info stage before hit testing.
			this.mouseDownStart = UnityEngine.Time.time;
			this.waitForMouseDownInfo = true;
			this.mousePos = this.MousePosGUI();
			if (this.rectWindow.Contains(this.mousePos))
			{
				// The top-left box of the window is the help button; pressing it opens the overlay
				// instead of selecting an item.
				UnityEngine.Rect rect = new UnityEngine.Rect(0f, 0f, this.boxSide, this.boxSide);
				if (rect.Contains(this.mousePos))
				{
					this.infoActive = true;
					this.infoControl.toggleInfo(false);
					this.mouseItem = null;
					return;
				}
				if (this.rectWinBag.Contains(this.mousePos))
				{
					// The grid begins two boxes down, so that offset is removed before dividing.
					// With boxSide 50 and the mouse at (120, 180): bagPos is (120, 80), column 2,
					// row 1, slot 7.
					UnityEngine.Vector2 bagPos = new UnityEngine.Vector2(this.mousePos.x, this.mousePos.y - 2f * this.boxSide);
					int slot = UnityEngine.Mathf.FloorToInt(bagPos.x / this.boxSide) + UnityEngine.Mathf.FloorToInt(bagPos.y / this.boxSide) * 5;
					// Both cells of a big item hold the same reference, so pressing either cell
					// picks it up.
					if (this.storeList[(int)this.merchantType].bag[this.bagNumber][slot] != null)
					{
						this.mouseItem = this.storeList[(int)this.merchantType].bag[this.bagNumber][slot];
						this.initMousePos = this.mousePos;
						this.mouseDown = true;
						return;
					}
					this.infoControl.toggleInfo(false);
					this.mouseItem = null;
					return;
				}
				this.mouseItem = null;
				return;
			}
			else if (this.inventoryControl.guiActive && this.inventoryControl.rectWindow.Contains(this.mousePos))
			{
				this.mouseItem = null;
				return;
			}
			else
			{
				// A press outside both windows closes the merchant and the inventory; in the hub
				// this also saves the game.
				this.mouseItem = null;
				this.gameControl.setGUI(eGuiMode.inventory, false);
				this.gameControl.setGUI(eGuiMode.merchant, false);
				this.infoControl.toggleInfo(false);
				if (this.gameControl.dungeon.type == eLevelType.hub)
				{
					this.gameControl.SaveGame();
				}
			}
		}
	}

	private UnityEngine.Vector2 MousePosGUI()
	{
		// Input.mousePosition counts y up from the bottom, while GUI rects count down from the
		// top, so y is flipped.
		return new UnityEngine.Vector2(UnityEngine.Input.mousePosition.x, (float)UnityEngine.Screen.height - UnityEngine.Input.mousePosition.y);
	}

	/// <summary>
	/// Places an item in the current store and returns whether it fit. A null item returns false
	/// and changes nothing.
	/// </summary>
	public bool Drop2Bag(ItemClass newItem, UnityEngine.Vector2 pos = default(UnityEngine.Vector2))
	{
		if (newItem == null)
		{
			return false;
		}
		// Guards stores that have no bag or no pages yet, so the indexing below always has a page.
		if (this.storeList[(int)this.merchantType].bag == null)
		{
			this.storeList[(int)this.merchantType].bag = new System.Collections.Generic.List<ItemClass[]>();
		}
		if (this.storeList[(int)this.merchantType].bag.Count == 0)
		{
			this.storeList[(int)this.merchantType].bag.Add(new ItemClass[30]);
		}
		// A positive position tries the cell under that point first. The default (0, 0) goes
		// straight to the scan.
		if (pos.x > 0f && pos.y > 0f)
		{
			pos.y -= 2f * this.boxSide;
			// Same cell mapping as Update: remove the two header rows, then row * 5 + column.
			int slot = UnityEngine.Mathf.FloorToInt(pos.x / this.boxSide) + UnityEngine.Mathf.FloorToInt(pos.y / this.boxSide) * 5;
			if (this.storeList[(int)this.merchantType].bag[this.bagNumber][slot] == null)
			{
				// A big item needs the cell below (slot under 25, not the bottom row) or else the
				// cell above (slot above 4, not the top row). Both cells get the same reference.
				if (!newItem.invBig)
				{
					this.storeList[(int)this.merchantType].bag[this.bagNumber][slot] = newItem;
					return true;
				}
				if (slot < 25 && this.storeList[(int)this.merchantType].bag[this.bagNumber][slot + 5] == null)
				{
					this.storeList[(int)this.merchantType].bag[this.bagNumber][slot] = newItem;
					this.storeList[(int)this.merchantType].bag[this.bagNumber][slot + 5] = newItem;
					return true;
				}
				if (slot > 4 && this.storeList[(int)this.merchantType].bag[this.bagNumber][slot - 5] == null)
				{
					this.storeList[(int)this.merchantType].bag[this.bagNumber][slot] = newItem;
					this.storeList[(int)this.merchantType].bag[this.bagNumber][slot - 5] = newItem;
					return true;
				}
			}
		}
		// First-fit scan in row-major order on the current page. Here a big item takes its cell
		// and the one below, never the one above. When the page is full, the search moves to the
		// next page index and an empty page is appended.
		int attempts = 0;
		do
		{
			for (int i = 0; i < 6; i++)
			{
				for (int j = 0; j < 5; j++)
				{
					if (this.storeList[(int)this.merchantType].bag[this.bagNumber][i * 5 + j] == null)
					{
						if (!newItem.invBig)
						{
							this.storeList[(int)this.merchantType].bag[this.bagNumber][i * 5 + j] = newItem;
							return true;
						}
						if (i < 5 && this.storeList[(int)this.merchantType].bag[this.bagNumber][(i + 1) * 5 + j] == null)
						{
							this.storeList[(int)this.merchantType].bag[this.bagNumber][i * 5 + j] = newItem;
							this.storeList[(int)this.merchantType].bag[this.bagNumber][(i + 1) * 5 + j] = newItem;
							return true;
						}
					}
				}
			}
			this.bagNumber++;
			this.storeList[(int)this.merchantType].bag.Add(new ItemClass[30]);
		}
		while (attempts < 10);
		return false;
	}

	private string GoldToString(int gold)
	{
		// Example outputs: 999 stays "999", 1500 becomes "1.5K", 1000 becomes "1K", and 2345678
		// becomes "2.3M"; the format keeps at most one decimal.
		string result = gold.ToString();
		if (gold > 999 && gold < 1000000)
		{
			result = string.Format("{0:0.#}K", (float)gold / 1000f);
		}
		else if (gold > 999999)
		{
			result = string.Format("{0:0.#}M", (float)gold / 1000000f);
		}
		return result;
	}

	private void OnGUI()
	{
		if (this.guiActive)
		{
			UnityEngine.GUI.skin = this.guiSkinIblis;
			UnityEngine.GUI.depth = 5;
			// While guiInfo entry 1 reports off, setGUI turns the inventory GUI on each frame, so
			// it stays open beside the store.
			if (!this.gameControl.guiInfo[1].on)
			{
				this.gameControl.setGUI(eGuiMode.inventory, true);
			}
			UnityEngine.GUI.color = UnityEngine.Color.white;
			// Drawn back to front: the black cover under the grid, then the slot background, then
			// the header.
			UnityEngine.GUI.DrawTexture(this.rectCover, this.texBlack, UnityEngine.ScaleMode.StretchToFill, true);
			UnityEngine.GUI.DrawTexture(this.rectSlots, this.texBgSlots, UnityEngine.ScaleMode.StretchToFill, true);
			UnityEngine.GUI.DrawTexture(this.rectHeader, this.texTopWindow, UnityEngine.ScaleMode.StretchToFill, true);
			UnityEngine.GUI.color = UnityEngine.Color.white;
			UnityEngine.GUI.skin.customStyles[7].fontSize = (int)(this.boxSide * this.editFontSize);
			if (this.merchantType == eMerchantType.identifier)
			{
				// The identify-all price is the count from inventoryControl times the per-item
				// cost at this difficulty. For example, 4 items at 50 cost 200, shown in red when
				// above the player's gold.
				int identifyCost = this.inventoryControl.GetCountIdentify() * this.identifyCostOne[(int)this.gameControl.arcade.difficulty];
				if (identifyCost > 0)
				{
					UnityEngine.GUI.color = UnityEngine.Color.white;
					if (identifyCost > this.inventoryControl.gold)
					{
						UnityEngine.GUI.color = UnityEngine.Color.red;
					}
					UnityEngine.GUI.Label(this.rectTextFunctionRight, this.GoldToString(identifyCost), "bold_center");
					UnityEngine.GUI.color = UnityEngine.Color.white;
					if (UnityEngine.GUI.Button(this.rectFunctionRight, this.texIdentifyAll, "button"))
					{
						this.IdentifyAll(false);
					}
				}
			}
			// Single identify toggles a mode shared with the inventory. identifyFromSkill is
			// cleared in both directions, marking paid identification.
			if (this.merchantType == eMerchantType.identifier && this.inventoryControl.GetCountIdentify() > 0)
			{
				if (!this.identifyMode)
				{
					if (UnityEngine.GUI.Button(this.rectFunctionLeft, this.texIdentify, "button"))
					{
						if (this.inventoryControl.gold > this.identifyCostOne[(int)this.gameControl.arcade.difficulty])
						{
							this.identifyMode = true;
							this.inventoryControl.identifyMode = true;
							this.inventoryControl.identifyFromSkill = false;
						}
						else
						{
							this.gameControl.SfxPlay(eUIsoundType.cannotDo, eUIspeakerType.ambient, null);
						}
					}
				}
				else
				{
					// While the mode is on, the per-item price is shown above the button.
					UnityEngine.GUI.Label(this.rectTextFunctionLeft, this.GoldToString(this.identifyCostOne[(int)this.gameControl.arcade.difficulty]), "bold_center");
					if (UnityEngine.GUI.Button(this.rectFunctionLeft, this.texIdentifyOn, "button"))
					{
						this.identifyMode = false;
						this.inventoryControl.identifyMode = false;
						this.inventoryControl.identifyFromSkill = false;
					}
				}
			}
			if (this.merchantType == eMerchantType.healer)
			{
				// The refill button appears only when GetCostFillPotion finds a missing amount to
				// pay for.
				int costFillPotion = this.GetCostFillPotion();
				if (costFillPotion > 0)
				{
					UnityEngine.GUI.color = UnityEngine.Color.white;
					if (costFillPotion > this.inventoryControl.gold)
					{
						UnityEngine.GUI.color = UnityEngine.Color.red;
					}
					UnityEngine.GUI.Label(this.rectTextFunctionRight, this.GoldToString(costFillPotion), "bold_center");
					UnityEngine.GUI.color = UnityEngine.Color.white;
					if (UnityEngine.GUI.Button(this.rectFunctionCenter, this.texFillPotion, "button"))
					{
						this.FillPotion();
						// The potion bar is refreshed after a refill so the HUD shows the new
						// amount.
						this.playerControl.updatePotionBar();
					}
				}
			}
			if (this.merchantType == eMerchantType.blacksmith)
			{
				// Repair-all uses the same price shown on the label. RepairAll may still repair
				// only part of it when gold runs short.
				int costRepairAll = this.GetCostRepairAll();
				if (costRepairAll > 0)
				{
					UnityEngine.GUI.color = UnityEngine.Color.white;
					if (costRepairAll > this.inventoryControl.gold)
					{
						UnityEngine.GUI.color = UnityEngine.Color.red;
					}
					UnityEngine.GUI.Label(this.rectTextFunctionRight, this.GoldToString(costRepairAll), "bold_center");
					UnityEngine.GUI.color = UnityEngine.Color.white;
					if (UnityEngine.GUI.Button(this.rectFunctionRight, this.texRepairAll, "button"))
					{
						this.RepairAll();
					}
				}
			}
			if (this.merchantType == eMerchantType.blacksmith)
			{
				// The repair mode toggle is mirrored into the inventory, like the identify mode.
				if (!this.repairMode)
				{
					if (UnityEngine.GUI.Button(this.rectFunctionLeft, this.texRepair, "button"))
					{
						this.repairMode = true;
						this.inventoryControl.repairMode = true;
					}
				}
				else
				{
					UnityEngine.GUI.color = UnityEngine.Color.white;
					if (this.repair1Cost > this.inventoryControl.gold)
					{
						UnityEngine.GUI.color = UnityEngine.Color.red;
					}
					UnityEngine.GUI.Label(this.rectTextFunctionLeft, this.GoldToString(this.repair1Cost), "bold_center");
					// The hint alpha pulses between 1/3 and 1, since sin lies between -1 and 1.
					UnityEngine.GUI.color = new UnityEngine.Color(0.8f, 0.8f, 0.8f, (UnityEngine.Mathf.Sin(UnityEngine.Time.time * 3f) + 2f) / 3f);
					// A zero-size rect places the centered label around that point.
					UnityEngine.GUI.Label(new UnityEngine.Rect(2.9f * this.boxSide, 0.5f * this.boxSide, 0f, 0f), "点击并按住物品修理", "bold_center");
					if (UnityEngine.GUI.Button(this.rectFunctionLeft, this.texRepairOn, "button"))
					{
						this.repairMode = false;
						this.inventoryControl.repairMode = false;
					}
					UnityEngine.GUI.color = UnityEngine.Color.white;
				}
			}
			// Arrows appear only when there is more than one page. Each appears only when a page
			// exists in its direction.
			if (this.storeList[(int)this.merchantType].bag.Count > 1)
			{
				if (this.bagNumber > 0)
				{
					if (UnityEngine.GUI.Button(this.rectBagSwitchLeft, this.texBagSwitchLeft, "button"))
					{
						this.gameControl.SfxPlay(eUIsoundType.bagChange, eUIspeakerType.ambient, null);
						this.bagNumber--;
					}
				}
			}
			if (this.storeList[(int)this.merchantType].bag.Count > 1 && this.bagNumber < this.storeList[(int)this.merchantType].bag.Count - 1 && UnityEngine.GUI.Button(this.rectBagSwitchRight, this.texBagSwitchRight, "button"))
			{
				this.gameControl.SfxPlay(eUIsoundType.bagChange, eUIspeakerType.ambient, null);
				this.bagNumber++;
			}
			// Draws every cell of the current page; each cell holding an item also gets its price
			// checked against the player's gold.
			for (int i = 0; i < 30; i++)
			{
				if (this.storeList[(int)this.merchantType].bag[this.bagNumber][i] != null)
				{
					// The grid price always applies barter, so for a resold item it can differ
					// from what is charged on purchase.
					int price = (int)((float)this.storeList[(int)this.merchantType].bag[this.bagNumber][i].priceBuy * this.playerControl.barter);
					if (this.merchantType == eMerchantType.gambler && !this.storeList[(int)this.merchantType].bag[this.bagNumber][i].identified)
					{
						price = (int)((float)this.storeList[(int)this.merchantType].bag[this.bagNumber][i].priceGambler * this.playerControl.barter);
					}
					// A big item is drawn once, two boxes tall, from its top cell, the cell whose
					// i + 5 holds the same item. The lower cell fails that test and draws nothing.
					if (this.storeList[(int)this.merchantType].bag[this.bagNumber][i].invBig)
					{
						if (i < 25 && this.storeList[(int)this.merchantType].bag[this.bagNumber][i + 5] == this.storeList[(int)this.merchantType].bag[this.bagNumber][i])
						{
							if (this.storeList[(int)this.merchantType].bag[this.bagNumber][i] == this.mouseItem)
							{
								UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(this.rectBag[i].x, this.rectBag[i].y, this.boxSide, this.boxSide * 2f), this.tradeControl.texSlotTypeBigSelected[(int)this.storeList[(int)this.merchantType].bag[this.bagNumber][i].quality]);
							}
							else
							{
								UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(this.rectBag[i].x, this.rectBag[i].y, this.boxSide, this.boxSide * 2f), this.tradeControl.texSlotTypeBig[(int)this.storeList[(int)this.merchantType].bag[this.bagNumber][i].quality]);
							}
							UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(this.rectBag[i].x, this.rectBag[i].y, this.boxSide, this.boxSide * 2f), this.storeList[(int)this.merchantType].bag[this.bagNumber][i].icon);
							if (this.storeList[(int)this.merchantType].bag[this.bagNumber][i].socketCount > 0)
							{
								this.inventoryControl.DrawSockets(this.storeList[(int)this.merchantType].bag[this.bagNumber][i], true, new UnityEngine.Rect(this.rectBag[i].x, this.rectBag[i].y, this.boxSide, this.boxSide * 2f), false);
							}
							if (!this.storeList[(int)this.merchantType].bag[this.bagNumber][i].identified)
							{
								// The unknown marker is offset half a box down, which centers it
								// on the two-box item.
								UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(this.rectBag[i].x, this.rectBag[i].y + this.boxSide / 2f, this.boxSide, this.boxSide), this.tradeControl.texUnknown);
							}
							// Items costing more than the player's gold get a disabled overlay.
							if (price > this.inventoryControl.gold)
							{
								UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(this.rectBag[i].x, this.rectBag[i].y, this.boxSide, this.boxSide * 2f), this.texDisabledBig);
							}
						}
					}
					else
					{
						if (this.storeList[(int)this.merchantType].bag[this.bagNumber][i] == this.mouseItem)
						{
							UnityEngine.GUI.DrawTexture(this.rectBag[i], this.tradeControl.texSlotTypeSelected[(int)this.storeList[(int)this.merchantType].bag[this.bagNumber][i].quality]);
						}
						else
						{
							UnityEngine.GUI.DrawTexture(this.rectBag[i], this.tradeControl.texSlotType[(int)this.storeList[(int)this.merchantType].bag[this.bagNumber][i].quality]);
						}
						UnityEngine.GUI.DrawTexture(this.rectBag[i], this.storeList[(int)this.merchantType].bag[this.bagNumber][i].icon);
						if (this.storeList[(int)this.merchantType].bag[this.bagNumber][i].socketCount > 0)
						{
							this.inventoryControl.DrawSockets(this.storeList[(int)this.merchantType].bag[this.bagNumber][i], false, this.rectBag[i], false);
						}
						if (!this.storeList[(int)this.merchantType].bag[this.bagNumber][i].identified)
						{
							UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(this.rectBag[i].x, this.rectBag[i].y, this.boxSide, this.boxSide), this.tradeControl.texUnknown);
						}
						if (price > this.inventoryControl.gold)
						{
							UnityEngine.GUI.DrawTexture(this.rectBag[i], this.texDisabled);
						}
					}
				}
			}
			if (this.gameControl.gameSettings.showHints)
			{
				// The hint button pulses in brightness between 1/3 and 1 while hints are enabled.
				float pulse = (UnityEngine.Mathf.Sin(UnityEngine.Time.time * 5f) + 2f) / 3f;
				UnityEngine.GUI.color = new UnityEngine.Color(pulse, pulse, pulse, 1f);
				UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(0f, 0f, this.boxSide, this.boxSide), this.texBtInfoStrong, UnityEngine.ScaleMode.StretchToFill, true);
			}
			else
			{
				UnityEngine.GUI.color = UnityEngine.Color.white;
				UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(0f, 0f, this.boxSide, this.boxSide), this.texBtInfo, UnityEngine.ScaleMode.StretchToFill, true);
			}
			UnityEngine.GUI.color = UnityEngine.Color.white;
			if (this.infoActive)
			{
				UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(0f, 0f, 8f * this.boxSide, 8f * this.boxSide), this.texInfo, UnityEngine.ScaleMode.StretchToFill, true);
			}
			if (this.mouseDrag)
			{
				// The dragged icon is drawn at depth 4 and centered on the cursor; a big item is
				// two boxes tall.
				UnityEngine.GUI.depth = 4;
				if (this.mouseItem.invBig)
				{
					UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(this.MousePosGUI().x - this.boxSide / 2f, this.MousePosGUI().y - this.boxSide, this.boxSide, this.boxSide * 2f), this.mouseItem.icon);
					return;
				}
				UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(this.MousePosGUI().x - this.boxSide / 2f, this.MousePosGUI().y - this.boxSide / 2f, this.boxSide, this.boxSide), this.mouseItem.icon);
			}
		}
	}

	/// <summary>
	/// With force, every counted unidentified inventory item is identified for free. Otherwise each
	/// costs identifyCostOne at the current difficulty.
	/// </summary>
	public void IdentifyAll(bool force = false)
	{
		if (force)
		{
			for (int i = 0; i < this.inventoryControl.bag.Count; i++)
			{
				for (int j = 0; j < this.inventoryControl.bag[i].Length; j++)
				{
					bool needsIdentify = false;
					if (this.inventoryControl.bag[i][j] != null)
					{
						// A big item is counted only at a cell whose j + 5 holds the same item,
						// limited to j below 10, so it is identified once.
						if (this.inventoryControl.bag[i][j].invBig)
						{
							if (j < 10 && this.inventoryControl.bag[i][j + 5] == this.inventoryControl.bag[i][j] && !this.inventoryControl.bag[i][j].identified)
							{
								needsIdentify = true;
							}
						}
						else if (!this.inventoryControl.bag[i][j].identified)
						{
							needsIdentify = true;
						}
					}
					if (needsIdentify)
					{
						this.itemControl.IdentifyItem(this.inventoryControl.bag[i][j], false);
					}
				}
			}
		}
		else
		{
			// Refuses with a sound when nothing needs identifying or the player cannot pay for
			// even one item.
			if (this.inventoryControl.GetCountIdentify() == 0 || this.inventoryControl.gold < this.identifyCostOne[(int)this.gameControl.arcade.difficulty])
			{
				this.gameControl.SfxPlay(eUIsoundType.cannotDo, eUIspeakerType.ambient, null);
				return;
			}
			for (int k = 0; k < this.inventoryControl.bag.Count; k++)
			{
				for (int l = 0; l < this.inventoryControl.bag[k].Length; l++)
				{
					bool needsIdentify = false;
					if (this.inventoryControl.bag[k][l] != null)
					{
						if (this.inventoryControl.bag[k][l].invBig)
						{
							if (l < 10 && this.inventoryControl.bag[k][l + 5] == this.inventoryControl.bag[k][l] && !this.inventoryControl.bag[k][l].identified)
							{
								needsIdentify = true;
							}
						}
						else if (!this.inventoryControl.bag[k][l].identified)
						{
							needsIdentify = true;
						}
					}
					if (needsIdentify)
					{
						// Stops as soon as gold runs short; items handled earlier stay identified
						// and paid for. For example, with a cost of 50, gold 120 and 3 items, two
						// are identified and 20 gold is left.
						if (this.inventoryControl.gold < this.identifyCostOne[(int)this.gameControl.arcade.difficulty])
						{
							this.gameControl.SfxPlay(eUIsoundType.identifyItem, eUIspeakerType.ambient, null);
							return;
						}
						this.itemControl.IdentifyItem(this.inventoryControl.bag[k][l], false);
						this.inventoryControl.gold -= this.identifyCostOne[(int)this.gameControl.arcade.difficulty];
					}
				}
			}
			this.gameControl.SfxPlay(eUIsoundType.identifyItem, eUIspeakerType.ambient, null);
		}
	}

	/// <summary>
	/// Returns 0 unless the equipped potion is below maximum; the item in body slot 3 sets the
	/// price per sip.
	/// </summary>
	private int GetCostFillPotion()
	{
		int result = 0;
		if (this.playerControl.potion.equiped && this.playerControl.potion.life < this.playerControl.potion.lifeMax)
		{
			ItemClass item = this.inventoryControl.body[3];
			int potionFillCostPerSip = this.GetPotionFillCostPerSip(item);
			// The number of sips rounds down, then adds one. With lifeMax 100, pullSize 4 and life
			// 30: 70 / 25 = 2.8, giving 2 + 1 = 3 sips.
			int sips = (int)((this.playerControl.potion.lifeMax - this.playerControl.potion.life) / (this.playerControl.potion.lifeMax / this.playerControl.potion.pullSize)) + 1;
			result = potionFillCostPerSip * sips;
		}
		return result;
	}

	private void FillPotion()
	{
		if (this.playerControl.potion.equiped && this.playerControl.potion.life < this.playerControl.potion.lifeMax)
		{
			bool filled = false;
			bool notEnoughMoney = false;
			ItemClass item = this.inventoryControl.body[3];
			int potionFillCostPerSip = this.GetPotionFillCostPerSip(item);
			int sips = (int)((this.playerControl.potion.lifeMax - this.playerControl.potion.life) / (this.playerControl.potion.lifeMax / this.playerControl.potion.pullSize)) + 1;
			// Each sip adds lifeMax / pullSize and charges one sip's price, stopping when gold
			// runs short. From 30 three sips reach 105, which the cap below cuts to 100.
			for (int i = 0; i < sips; i++)
			{
				if (this.inventoryControl.gold < potionFillCostPerSip)
				{
					notEnoughMoney = true;
					break;
				}
				this.playerControl.potion.life += this.playerControl.potion.lifeMax / this.playerControl.potion.pullSize;
				this.inventoryControl.gold -= potionFillCostPerSip;
				if (this.inventoryControl.gold < 0)
				{
					this.inventoryControl.gold = 0;
				}
				filled = true;
			}
			if (this.playerControl.potion.life > this.playerControl.potion.lifeMax)
			{
				this.playerControl.potion.life = this.playerControl.potion.lifeMax;
			}
			if (filled)
			{
				this.gameControl.SfxPlay(eUIsoundType.fillPotion, eUIspeakerType.ambient, null);
			}
			if (notEnoughMoney)
			{
				this.gameControl.SfxPlay(eUIsoundType.tradeNotEnoughMoney, eUIspeakerType.ambient, null);
			}
		}
	}

	/// <summary>
	/// Repairs one item a durability point at a time while gold lasts.
	/// </summary>
	public void RepairOne(ItemClass itemToRepair)
	{
		bool repaired = false;
		bool fullyRepaired = false;
		int repairCostPerDurability = this.GetRepairCostPerDurability(itemToRepair);
		// The missing amount is truncated and at least 1, so an item within one point of maximum
		// still costs one step. For example, max 50 and durability 47.5 take 2 steps to 49.5, then
		// completing sets it to 50.
		int missing = (int)(itemToRepair.maxDurability - itemToRepair.durability);
		if (missing == 0)
		{
			missing = 1;
		}
		for (int i = 0; i < missing; i++)
		{
			if (this.inventoryControl.gold >= repairCostPerDurability)
			{
				itemToRepair.durability += 1f;
				this.inventoryControl.gold -= repairCostPerDurability;
				if (this.inventoryControl.gold < 0)
				{
					this.inventoryControl.gold = 0;
				}
				repaired = true;
				if (i == missing - 1)
				{
					fullyRepaired = true;
				}
			}
			else
			{
				break;
			}
		}
		if (repaired)
		{
			this.gameControl.SfxPlay(eUIsoundType.repair, eUIspeakerType.ambient, null);
		}
		if (fullyRepaired)
		{
			itemToRepair.durability = itemToRepair.maxDurability;
		}
	}

	private int GetCostRepairAll()
	{
		int total = 0;
		// Body slots checked, in the same order RepairAll uses; items with zero max durability are
		// skipped.
		System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
		list.Add(5);
		list.Add(4);
		list.Add(10);
		list.Add(8);
		list.Add(2);
		list.Add(7);
		list.Add(6);
		for (int i = 0; i < list.Count; i++)
		{
			if (this.inventoryControl.body[list[i]] != null && this.inventoryControl.body[list[i]].maxDurability > 0f)
			{
				int repairCostPerDurability = this.GetRepairCostPerDurability(this.inventoryControl.body[list[i]]);
				// Truncated the same way as in RepairAll, so the label matches the price of a full
				// repair.
				int missing = (int)(this.inventoryControl.body[list[i]].maxDurability - this.inventoryControl.body[list[i]].durability);
				total += repairCostPerDurability * missing;
			}
		}
		return total;
	}

	private void RepairAll()
	{
		System.Collections.Generic.List<ItemClass> list = new System.Collections.Generic.List<ItemClass>();
		list.Add(this.inventoryControl.body[5]);
		list.Add(this.inventoryControl.body[4]);
		list.Add(this.inventoryControl.body[10]);
		list.Add(this.inventoryControl.body[8]);
		list.Add(this.inventoryControl.body[2]);
		list.Add(this.inventoryControl.body[7]);
		list.Add(this.inventoryControl.body[6]);
		bool repaired = false;
		bool notEnoughMoney = false;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null)
			{
				int repairCostPerDurability = this.GetRepairCostPerDurability(list[i]);
				int missing = (int)(list[i].maxDurability - list[i].durability);
				// Running out of gold ends only this item's loop. Later, cheaper items can still
				// be repaired.
				for (int j = 0; j < missing; j++)
				{
					if (this.inventoryControl.gold < repairCostPerDurability)
					{
						notEnoughMoney = true;
						break;
					}
					list[i].durability += 1f;
					this.inventoryControl.gold -= repairCostPerDurability;
					if (this.inventoryControl.gold < 0)
					{
						this.inventoryControl.gold = 0;
					}
					repaired = true;
					// The last step snaps durability to maximum, covering the fraction lost to
					// truncation.
					if (j == missing - 1)
					{
						list[i].durability = list[i].maxDurability;
					}
				}
			}
		}
		if (repaired)
		{
			this.gameControl.SfxPlay(eUIsoundType.repairAll, eUIspeakerType.ambient, null);
		}
		if (notEnoughMoney)
		{
			this.gameControl.SfxPlay(eUIsoundType.tradeNotEnoughMoney, eUIspeakerType.ambient, null);
		}
	}

	public int GetRepairCostPerDurability(ItemClass item)
	{
		// Items without durability cost nothing, which also avoids dividing by zero below.
		if (item.maxDurability == 0f)
		{
			return 0;
		}
		// The price per point is 80% of the sell price, scaled by difficulty and spread over max
		// durability, and at least 1. For example, priceSell 1000 with modifier 1 and max 40 gives
		// 20.
		return (int)UnityEngine.Mathf.Clamp(item.priceSell * (0.8f * this.repairOnDifMod[(int)this.gameControl.arcade.difficulty]) / item.maxDurability, 1f, 100000f);
	}

	private int GetPotionFillCostPerSip(ItemClass item)
	{
		// A tenth share per sip: priceSell 100 with 4 sips gives 100 * 0.2 / 4 = 5, and never less
		// than 1.
		return (int)UnityEngine.Mathf.Clamp(item.priceSell * 0.2f / item.potionPullSize, 1f, 100000f);
	}

	private void InitGUI()
	{
		// Every rect is a multiple of boxSide; with a 1080-pixel screen and boxSideDiv 12, boxSide
		// is 90.
		this.boxSide = (float)UnityEngine.Screen.height / this.gameControl.boxSideDiv;
		this.rectWindow = new UnityEngine.Rect(0f, 0f, 5f * this.boxSide, (float)UnityEngine.Screen.height);
		this.rectHeader = new UnityEngine.Rect(0f, 0f, 5f * this.boxSide, 5f * this.boxSide);
		this.rectSlots = new UnityEngine.Rect(0f, 3f * this.boxSide, 5f * this.boxSide, 5f * this.boxSide);
		this.rectCover = new UnityEngine.Rect(0f, 8f * this.boxSide, 5f * this.boxSide, 5f * this.boxSide);
		this.rectWinBag = new UnityEngine.Rect(0f, 2f * this.boxSide, 5f * this.boxSide, 6f * this.boxSide);
		this.rectBagSwitchLeft = new UnityEngine.Rect(this.posBagSwitchLeft.xMin * this.boxSide, this.posBagSwitchLeft.yMin * this.boxSide, this.posBagSwitchLeft.width * this.boxSide, this.posBagSwitchLeft.width * this.boxSide);
		this.rectBagSwitchRight = new UnityEngine.Rect(this.posBagSwitchRight.xMin * this.boxSide, this.posBagSwitchRight.yMin * this.boxSide, this.posBagSwitchRight.width * this.boxSide, this.posBagSwitchRight.width * this.boxSide);
		this.rectFunctionLeft = new UnityEngine.Rect(this.posFunctionLeft.xMin * this.boxSide, this.posFunctionLeft.yMin * this.boxSide, this.posFunctionLeft.width * this.boxSide, this.posFunctionLeft.width * this.boxSide);
		this.rectFunctionRight = new UnityEngine.Rect(this.posFunctionRight.xMin * this.boxSide, this.posFunctionRight.yMin * this.boxSide, this.posFunctionRight.width * this.boxSide, this.posFunctionRight.width * this.boxSide);
		this.rectFunctionCenter = new UnityEngine.Rect(this.posFunctionCenter.xMin * this.boxSide, this.posFunctionCenter.yMin * this.boxSide, this.posFunctionCenter.width * this.boxSide, this.posFunctionCenter.width * this.boxSide);
		// The price text rects sit 0.2 box above their buttons.
		this.rectTextFunctionLeft = new UnityEngine.Rect(this.posFunctionLeft.xMin * this.boxSide, this.posFunctionLeft.yMin * this.boxSide - 0.2f * this.boxSide, this.posFunctionLeft.width * this.boxSide, this.posFunctionLeft.width * this.boxSide);
		this.rectTextFunctionRight = new UnityEngine.Rect(this.posFunctionRight.xMin * this.boxSide, this.posFunctionRight.yMin * this.boxSide - 0.2f * this.boxSide, this.posFunctionRight.width * this.boxSide, this.posFunctionRight.width * this.boxSide);
		this.rectBag = new UnityEngine.Rect[30];
		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				// Cell rects begin at row 2, matching the offset removed in Update and Drop2Bag.
				this.rectBag[i * 5 + j] = new UnityEngine.Rect((float)j * this.boxSide, (float)(i + 2) * this.boxSide, this.boxSide, this.boxSide);
			}
		}
	}

	/// <summary>
	/// Builds a new instance with the listed fields copied, so OpenStore can set fromStore without
	/// touching the source class.
	/// </summary>
	private TreasureClass CopyTC(TreasureClass oldTC)
	{
		TreasureClass treasureClass = UnityEngine.ScriptableObject.CreateInstance<TreasureClass>();
		treasureClass.name = oldTC.name;
		treasureClass.id = oldTC.id;
		treasureClass.nameID = oldTC.nameID;
		treasureClass.group = oldTC.group;
		treasureClass.lvl = oldTC.lvl;
		treasureClass.picks = oldTC.picks;
		treasureClass.chanceUnique = oldTC.chanceUnique;
		treasureClass.chanceSet = oldTC.chanceSet;
		treasureClass.chanceRare = oldTC.chanceRare;
		treasureClass.chanceMagic = oldTC.chanceMagic;
		treasureClass.chanceNodrop = oldTC.chanceNodrop;
		treasureClass.gold = oldTC.gold;
		treasureClass.goldChance = oldTC.goldChance;
		treasureClass.treasure = oldTC.treasure;
		treasureClass.chanceTreasure = oldTC.chanceTreasure;
		treasureClass.Qlvl = oldTC.Qlvl;
		treasureClass.autoTcType = oldTC.autoTcType;
		treasureClass.fromStore = oldTC.fromStore;
		return treasureClass;
	}

	/// <summary>
	/// Reads the enum names once, before any instance can size its storeList from them.
	/// </summary>
	static GUI_merchant()
	{
		GUI_merchant.eMerchantTypeNames = System.Enum.GetNames(typeof(eMerchantType));
	}
}
