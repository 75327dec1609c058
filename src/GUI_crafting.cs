/*
 * Runs a five-column, three-row crafting grid drawn with Unity's immediate-mode GUI. Items dropped
 * into the grid are indexed by kind: gems by type and quality, runes by type, and everything else
 * in a plain list. Every change re-runs an ordered list of recipes, and the first match becomes
 * the preview and the craft button. Update works the mouse as a state machine (press, hold for
 * info, drag, release onto a target), and OnGUI draws the window and applies a craft when the
 * button is pressed. Initialize must run first, because it allocates the indexes, finds the other
 * controllers and lays out the rectangles.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

public class GUI_crafting : MonoBehaviour {

	public AudioClip[]	clipSheep;
	public AudioClip	clipSheepMagic;
	public AudioMixerGroup	mixerUI;
	/// <summary>
	/// Created and configured in Initialize; plays the sheep sound each time an item lands in the
	/// grid.
	/// </summary>
	AudioSource	thisAudio;

	/// <summary>
	/// Passed unchanged to every recipe's DoRecipe.
	/// </summary>
	public structCraftScale[] craftScale;

	public Texture2D texWindow;
	public Texture2D texSlots;
	public Texture2D texBtInfo;
	public Texture2D texBtInfoStrong;
	public Texture2D texInfo;
	public Texture2D texBlack;
	/// <summary>
	/// Set when the top-left info box is pressed; while true, Update only waits for the mouse
	/// release that hides the overlay.
	/// </summary>
	bool infoActive;
	public Texture2D texBtCraft;
	public Texture2D texCompareA;
	public Texture2D texCompareB;
	public Texture2D texCompareArrow;
	public Texture2D texCompareArrowFull;
	public Texture2D texGold;

	public bool guiActive;
	public bool mouseDrag;

	public Color colorHeader;

	private Vector2 initMousePos;
	private ItemClass mouseItem;
	private bool mouseDown;
	/// <summary>
	/// While true, Update ignores all input until the left button is released, then clears it.
	/// </summary>
	public bool waitMouseUp;

	private string charArrow = "|";
	private string charArrowEnd = "^";
	private string charArrowFull = "▲";
	private float boxSide;
	public  Rect rectWindow;
	public  Rect rectWinBag;
	private Rect rectHeader;
	private Rect rectSlots;
	private Rect rectCover;
	private Rect rectFunctionCenter;
	private Rect[] rectBag;
	private float mouseDownStart;
	private bool waitForMouseDownInfo;
	private float mouseDownInfo;
	private bool waitForMouseDownCompare;
	private float mouseDownCompare;

	/// <summary>
	/// The outcome of the first matching recipe. A default value has a null item, so OnGUI shows no
	/// craft button and no preview.
	/// </summary>
	public struct structRecipe{
		public int qLvl;
		public int mLvl;

		public eItemType itemType;
		public eItemQuality quality;
		public eWeaponType weaponType;
		public bool twoHand;

		public Texture2D icon;
		public bool invBig;
		public ItemClass item;

		public bool magicFind;
		public int goldRefund;
		public bool keepSocketItems;
		public bool keepItems;
		public int addSockets;
		public bool clearSockets;
		public bool compareItems;
	}

	/// <summary>
	/// Fifteen slots indexed as column + row*5. A two-slot (invBig) item is stored in two
	/// vertically adjacent slots that hold the same reference.
	/// </summary>
	public ItemClass[] bag;
	/// <summary>
	/// Only non-socket items; socket items are indexed in gemItems and runeItems instead, and the
	/// recipes read these three collections rather than bag.
	/// </summary>
	private List<ItemClass> bagItems;
	private structRecipe craftedItem;
	private List<ItemClass>[,] gemItems;
	private List<ItemClass>[] runeItems;

	trade_control tradeControl;
	item_control itemControl;
	item_info infoControl;
	GUI_Inventory inventoryControl;
	Game_Control gameControl;
	floorLoot lootControl;
	public Player_Control playerControl;

	public GUISkin guiSkinIblis;

	[System.Serializable]
	public struct structCraftScale{
		public eItemQuality quality;		//which quality
		public int qualityScale;
		public int qualityTable;
		public int lvlBonus;
		public int monLvlBonus;
	};

	private CraftingRecipe.IngredientToCraft ingredientToCraft;
	private List<CraftingRecipe> craftingRecipes;

	public void Initialize(){
		// Filled so that every type/quality cell holds an empty list; AddGem and the recipes index
		// into these cells without null checks.
		gemItems = new List<ItemClass>[EnumLength.eSocketGemType,EnumLength.eSocketQuality];
		for(int i = 0; i < gemItems.GetLength(0); i++){
			for(int j = 0; j < gemItems.GetLength(1); j++){
				gemItems[i,j] = new List<ItemClass>();
			}
		}
		runeItems = new List<ItemClass>[EnumLength.eSocketRuneType];
		for(int i = 0; i < runeItems.Length; i++){
			runeItems[i] = new List<ItemClass>();
		}
		// List order is priority: CraftItem takes the first recipe whose CheckRecipe passes, so
		// moving an entry changes which craft wins when several match.
		craftingRecipes = new List<CraftingRecipe>{
			new UpgradeGemRecipe(),
			new UpgradeRandomGemRecipe(3, 0),
			new UpgradeRandomGemRecipe(6, 1),
			new UpgradeRandomItemRecipe(),
			new AddSocketToMagicItemRecipe(),
			new AddSocketToRareItemRecipe(),
			new UpgradeWhiteAndAddSocketRecipe(),
			new ClearSocketsFromItemRecipe(),
			new UpgradeRuneRecipe(),
			new RemoveRuneFromItemRecipe(),
			new CopyAllStatsRareItemRecipe(),
			new CopyAllStatsMagicItemRecipe(),
			new CopyOneStatsRareItemRecipe()
		};
		ingredientToCraft = new CraftingRecipe.IngredientToCraft();

		thisAudio = gameObject.AddComponent<AudioSource>();
		thisAudio.spatialBlend = 0f;
		thisAudio.playOnAwake = false;
		thisAudio.loop = false;
		thisAudio.outputAudioMixerGroup = mixerUI;

		tradeControl = InstanceFinder.Find<trade_control>();
		itemControl = InstanceFinder.Find<item_control>();
		playerControl = InstanceFinder.Find<Player_Control>();
		infoControl = InstanceFinder.Find<item_info>();
		inventoryControl = InstanceFinder.Find<GUI_Inventory>();
		lootControl = InstanceFinder.Find<floorLoot>();
		gameControl = InstanceFinder.Find<Game_Control>();

		bag = new ItemClass[15];
		rectBag = new Rect[15];

		bagItems = new List<ItemClass>();

		initGUI();

		// These thresholds are read once, so later changes in gameControl are not picked up.
		mouseDownInfo = gameControl.mouseDownDurationForInfo;
		mouseDownCompare = gameControl.mouseDownDurationForCompare;
	}
	void ClearGemItems(){
		for(int type = 0; type < gemItems.GetLength(0); type++){
			for(int quality = 0; quality < gemItems.GetLength(1); quality++){
				gemItems[type,quality].Clear();
			}
		}
	}
	/// <summary>
	/// Puts a gem into the cell for its gem type and socket quality; runes and non-socket items are
	/// ignored here.
	/// </summary>
	void AddGem(ItemClass newItem){	
		if(newItem.type == eItemType.socket){
			if(newItem.socketType == eSocketType.gem ){
				gemItems[(int)newItem.gemType,(int)newItem.socketQuality].Add(newItem);
			}
		}
	}
	/// <summary>
	/// Contains is checked before Remove, so removing an item that was never indexed does nothing.
	/// </summary>
	void RemoveGem(ItemClass newItem){
		if(newItem.type == eItemType.socket){
			if(newItem.socketType == eSocketType.gem ){
				if(gemItems[(int)newItem.gemType,(int)newItem.socketQuality].Contains(newItem)){
					gemItems[(int)newItem.gemType,(int)newItem.socketQuality].Remove(newItem);
				}
			}
		}
	}
	void ClearRuneItems(){
		for(int type = 0; type < runeItems.Length; type++){
			runeItems[type].Clear();
		}
	}
	void AddRune(ItemClass newItem){
		if(newItem.type == eItemType.socket){
			if(newItem.socketType == eSocketType.rune ){
				runeItems[(int)newItem.runeType].Add(newItem);
			}
		}
	}
	void RemoveRune(ItemClass newItem){
		if(newItem.type == eItemType.socket){
			if(newItem.socketType == eSocketType.rune ){
				if(runeItems[(int)newItem.runeType].Contains(newItem)){
					runeItems[(int)newItem.runeType].Remove(newItem);
				}
			}
		}
	}
	/// <summary>
	/// Each frame checks four states in order: waiting for release, info overlay shown, an item
	/// pressed or dragged, and idle waiting for a new press.
	/// </summary>
	void Update(){
		if(guiActive){
			if(waitMouseUp){
				if(Input.GetMouseButtonUp(0)){
					waitMouseUp = false;
				}
			} else {
				if(infoActive){
					if(Input.GetMouseButtonUp(0)){
						infoActive = false;
						return;
					}
				} else {
					if(mouseDown || mouseDrag){
						if(mouseDown){
							// Holding past mouseDownInfo seconds shows plain info. That step arms
							// the compare wait, so the compare view can only follow it, once
							// mouseDownCompare has also passed.
							if(waitForMouseDownInfo && Time.time-mouseDownStart > mouseDownInfo){
								waitForMouseDownInfo = false;
								waitForMouseDownCompare = true;
								infoControl.ShowItemInfo(mouseItem, eItemFrom.loot , false);
								infoControl.toggleInfo(true);
							}
							if(waitForMouseDownCompare && Time.time-mouseDownStart > mouseDownCompare){
								waitForMouseDownCompare = false;
								infoControl.ShowItemInfo(mouseItem, eItemFrom.loot , true);
								infoControl.toggleInfo(true);
							}
							// Moving more than 30% of a box from the press point turns the press
							// into a drag and lifts the item out of the grid and its index.
							if(Vector2.Distance(initMousePos, mousePosGUI()) > boxSide*0.3f){
								infoControl.toggleInfo(false);
								craftedItem.compareItems = false;

								Vector2 mousePos = new Vector2(
									initMousePos.x,
									initMousePos.y - 2f*boxSide 
								);

								// Rows start two boxes down, so y is shifted before dividing. With
								// boxSide 100, a press at (230, 350) becomes (230, 150), which
								// gives column 2 and row 1, so slot 2 + 5 = 7.
								int bagPos = Mathf.FloorToInt(mousePos.x/boxSide) + Mathf.FloorToInt(mousePos.y/boxSide)*5; 
								gameControl.SfxPlay(eUIsoundType.itemPickup, eUIspeakerType.ambient);
								if(bag[bagPos].type == eItemType.socket){
									if(bag[bagPos].socketType == eSocketType.gem ){
										RemoveGem(bag[bagPos]);
									} else if(bag[bagPos].socketType == eSocketType.rune ){
										RemoveRune(bag[bagPos]);
									}
								} else {
									bagItems.Remove(bag[bagPos]);
								}
								// The recipe is recomputed from the lists, which have already had
								// this item removed, so the preview reflects the remaining
								// ingredients.
								CraftItem();
								bag[bagPos] = null;
								// A two-slot item also occupies the slot directly above or below,
								// and that partner slot is cleared as well.
								if(mouseItem.invBig){
									if(bagPos > 4 && bag[bagPos-5] == mouseItem){
										bag[bagPos-5] = null;
									} else if(bagPos < 30 && bag[bagPos+5] == mouseItem){
										bag[bagPos+5] = null;
									}
								}
								mouseDrag = true;
								mouseDown = false;
							}
						} 
						// On release the targets are tried in order: equipment area, inventory
						// bag, this grid, the rest of this window (back to the original slot), and
						// otherwise the floor.
						if(Input.GetMouseButtonUp(0)){
							if(mouseDrag){
								if(inventoryControl.rectWinBody.Contains(mousePosGUI())){
									if(playerControl.checkItem(mouseItem)){
										// Drop2Body returns any item it displaces. That item is
										// handed back to Drop2Body, and the dragged item is sent
										// to the inventory bag instead, or back to its original
										// grid slot if the bag has no room.
										ItemClass lostItem = inventoryControl.Drop2Body(mouseItem);
										if( lostItem != null){
											inventoryControl.Drop2Body(lostItem);
											if(inventoryControl.Drop2Bag(mouseItem,Vector2.zero)){
											} else {
												gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient);
												drop2Bag(mouseItem, initMousePos);
											}
										} else {
											playerControl.AddItem(mouseItem, true);
										}
									} else {
										if(inventoryControl.Drop2Bag(mouseItem,Vector2.zero)){
										} else {
											gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient);
											drop2Bag(mouseItem, initMousePos);
										}
									}
								} else if(inventoryControl.rectWinBag.Contains(mousePosGUI())){
									if(inventoryControl.Drop2Bag(mouseItem,mousePosGUI())){
									} else {
										gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient);
										drop2Bag(mouseItem, initMousePos);
									}
								} else if(rectWinBag.Contains(mousePosGUI())){
									drop2Bag(mouseItem, mousePosGUI());
								} else if(rectWindow.Contains(mousePosGUI())){
									drop2Bag(mouseItem, initMousePos);
								} else {
									lootControl.addToFloor(mouseItem , playerControl.transform.position, false);
									mouseItem = null;
									mouseDrag = false;
									mouseDown = false;
									infoControl.toggleInfo(false);
									// Returning early skips the drop sound and field resets below,
									// which this branch has already done itself.
									return;
								}
								gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.item, mouseItem.sfxDrop);
								infoControl.toggleInfo(false);
								mouseDrag = false;
								mouseDown = false;
								mouseItem = null;
							} else if(mouseItem != null){
								infoControl.ShowItemInfo(mouseItem, eItemFrom.loot , false);
								infoControl.toggleInfo(true);
							} 
							mouseDown = false;
						}
					} else {
						if(Input.GetMouseButtonDown(0)){
							// The top-left box is the info button; pressing it opens the help
							// overlay instead of picking up an item.
							Rect rectInfo = new Rect(
								0,
								0, 
								boxSide,
								boxSide
							);
							if(rectInfo.Contains(mousePosGUI())){
								infoActive = true;
								infoControl.toggleInfo(false);
								mouseItem = null;
							} else {
								mouseDownStart = Time.time;
								waitForMouseDownInfo = true;
								initMousePos = mousePosGUI();
								if(rectWinBag.Contains(initMousePos)){
									Vector2 mousePos = new Vector2(
										initMousePos.x,
										initMousePos.y - 2f*boxSide 
									);
									// Same slot mapping as in the drag branch, used here to choose
									// which item the press holds.
									int bagPos = Mathf.FloorToInt(mousePos.x/boxSide) + Mathf.FloorToInt(mousePos.y/boxSide)*5; 
									if(bag[bagPos] == null){			
										mouseItem = null;
										infoControl.toggleInfo(false);
									} else {
										mouseItem = bag[bagPos];
										mouseDown = true;
									}
								} else if(inventoryControl.rectWindow.Contains(initMousePos) || rectWindow.Contains(initMousePos)){
									mouseItem = null;
								} else {
									// A press outside both windows closes crafting. All grid items
									// go back to the player (equipment, bag or floor), the indexes
									// and preview are cleared, and the game is saved.
									EmptyBag(false, false, true);
									bagItems.Clear();
									ClearGemItems();
									ClearRuneItems();
									craftedItem = new structRecipe();

									gameControl.setGUI(eGuiMode.crafting , false);
									gameControl.setGUI(eGuiMode.inventory , false);
									infoControl.toggleInfo(false);
									gameControl.SaveGame();
								}
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Input.mousePosition counts y from the bottom of the screen while GUI rects count from the
	/// top, so y is flipped. With a screen height of 1080 and a mouse y of 100, the GUI y is 980.
	/// </summary>
	public Vector2 mousePosGUI(){
		return new Vector2(Input.mousePosition.x,Screen.height-Input.mousePosition.y);
	}
	/// <summary>
	/// keepSocket skips socket items and keepItem skips all others. Cleared items are not removed
	/// from the index lists, so callers clear those themselves.
	/// </summary>
	void EmptyBag(bool keepSocket = false, bool keepItem = false, bool drop = false){
		for(int b = 0; b < 15; b++){
			if(bag[b] != null){
				if(keepSocket && bag[b].type == eItemType.socket) continue;
				if(keepItem && bag[b].type != eItemType.socket) continue;
				ItemClass lostItem = bag[b]; 
				// The loop meets a two-slot item first at its upper slot, so only the partner at
				// b+5 needs clearing.
				if(lostItem.invBig){
					if(b < 10 && bag[b+5] == lostItem){
						bag[b+5] = null;
					}
				}
				bag[b] = null;
				// With drop, each item is equipped if the player can use it, otherwise put into
				// the inventory bag; if neither has room it falls to the floor at the player.
				if(drop){
					if(playerControl.checkItem(lostItem)){
						ItemClass lostItem2 = inventoryControl.Drop2Body(lostItem);
						if( lostItem2 != null){
							inventoryControl.Drop2Body(lostItem2);
							if(inventoryControl.Drop2Bag(lostItem,Vector2.zero)){
							} else {
								lootControl.addToFloor(lostItem , playerControl.transform.position, false);
							}
						} else {
							playerControl.AddItem(lostItem, true);
						}
					} else {
						if(inventoryControl.Drop2Bag(lostItem,Vector2.zero)){
						} else {
							lootControl.addToFloor(lostItem , playerControl.transform.position, false);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Tries the slot under pos first, then the first free place in row-major order. If anything
	/// was placed it indexes the item, re-runs the recipes and plays a sound, and it returns
	/// whether the item was placed.
	/// </summary>
	public bool drop2Bag(ItemClass newItem, Vector2 pos){
		if(newItem == null){
			return false;
		}
		bool added = false;
		// Zero or negative coordinates skip the targeted attempt and go straight to the scan.
		// Vector2.zero therefore always means 'anywhere'.
		if(pos.x > 0 && pos.y > 0){
			pos.y = pos.y - boxSide*2f;
			int bagPos = Mathf.FloorToInt(pos.x/boxSide) + Mathf.FloorToInt(pos.y/boxSide)*5; 
			if(bag[bagPos] == null){
				// A two-slot item takes the slot above if that is free, otherwise the one below;
				// if both are taken, the targeted attempt fails and the scan runs.
				if(newItem.invBig){
					if(bagPos > 4 && bag[bagPos-5] == null){
						bag[bagPos] = newItem;
						bag[bagPos-5] = newItem;
						added = true;
					} else if(bagPos < 10 && bag[bagPos+5] == null){
						bag[bagPos] = newItem;
						bag[bagPos+5] = newItem;
						added = true;
					}
				} else {
					bag[bagPos] = newItem;
					added = true;
				}
			}
		} 
		if(!added && newItem != null){
			// x is the row and y the column, so x*5+y fills row by row. A two-slot item needs the
			// same column in the next row free, which is why x < 2.
			for(int x = 0; x < 3; x++){
				for(int y = 0; y < 5; y++){
					if(bag[x*5+y] == null){
						if(newItem.invBig ){
							if(x < 2 && bag[(x+1)*5+y] == null){
								bag[x*5+y] = newItem;
								bag[(x+1)*5+y] = newItem;
								added = true;
							}
						} else {
							bag[x*5+y] = newItem;
							added = true;
						}
					}
					if(added){
						break;
					}
				}
				if(added){
					break;
				}
			}
		}	
		if(added){
			if(newItem.type == eItemType.socket){
				if(newItem.socketType == eSocketType.gem){
					AddGem(newItem);
				} else if(newItem.socketType == eSocketType.rune){
					AddRune(newItem);
				}
			} else {
				bagItems.Add(newItem);
			}

			CraftItem();

			bool sheepMagic = false;
			// On the last arcade stage, while sgOpen is false, an item whose property has
			// findMagic as its first component gets the special sheep clip instead of a random
			// one.
			if(gameControl.arcade.stageIndex == gameControl.arcade.maxStage && !gameControl.arcade.sgOpen){
				if(newItem.property != null && newItem.property.Count > 0){
					foreach(PropertyClassNew testProp in newItem.property){
						if(testProp.totalComponent != null && testProp.totalComponent.Count > 0){
							if(testProp.totalComponent[0] == eCompType.findMagic){
								sheepMagic = true;
							}
						}
					}
				}
			}
			if(sheepMagic){
				thisAudio.clip = clipSheepMagic;
			} else {
				thisAudio.clip = clipSheep[Random.Range(0, clipSheep.Length)];
			}
			thisAudio.Play();	
		}
		return added;
	}
	/// <summary>
	/// Maps a slot index to a screen point measured from the right screen edge, with rows starting
	/// five boxes down. For slot 7 that is x = width - 3*boxSide and y = 6*boxSide.
	/// </summary>
	public Vector2 Bag2Pos(int bagPos){
		Vector2 pos;
		pos = new Vector2(
			Screen.width - (5-bagPos%5)*boxSide,
			5f * boxSide	+ bagPos/5 * boxSide
		);
		return pos;
	}
	/// <summary>
	/// Also opens the inventory, unless guiInfo[1] already reports it on.
	/// </summary>
	public void EnableGUI(){
		gameControl.setGUI(eGuiMode.crafting, true);
		if(!gameControl.guiInfo[1].on){
			gameControl.setGUI(eGuiMode.inventory, true);
		}
	}
	/// <summary>
	/// Fills ingredientToCraft with totals and the extreme qualities and rune types present, which
	/// the recipes check. With no gems, gemCount stays 0 and the starting bounds are left as they
	/// are.
	/// </summary>
	void CheckGemItemsForUpgrade(){
		ingredientToCraft.gemCount = 0;
		ingredientToCraft.lowestQuality = eSocketQuality.perfect;
		ingredientToCraft.highestQuality = eSocketQuality.cracked;

		for(int type = 0; type < gemItems.GetLength(0); type++){
			for(int quality = 0; quality < gemItems.GetLength(1); quality++){
				if(gemItems[type,quality].Count > 0){
					if(quality < (int)ingredientToCraft.lowestQuality ){
						ingredientToCraft.lowestQuality = (eSocketQuality)quality;
					}
					if(quality > (int)ingredientToCraft.highestQuality ){
						ingredientToCraft.highestQuality = (eSocketQuality)quality;
					}
					ingredientToCraft.gemCount += gemItems[type,quality].Count;
				}
			}
		}


		ingredientToCraft.runeCount = 0;
		ingredientToCraft.lowestRune = eSocketRuneType.Tiwaz;
		ingredientToCraft.highestRune = eSocketRuneType.Ihwa;

		for(int type = 0; type < runeItems.Length; type++){
			if(runeItems[type].Count > 0){
				if(type < (int)ingredientToCraft.lowestRune ){
					ingredientToCraft.lowestRune = (eSocketRuneType)type;
				}
				if(type > (int)ingredientToCraft.highestRune ){
					ingredientToCraft.highestRune = (eSocketRuneType)type;
				}
				ingredientToCraft.runeCount += runeItems[type].Count;
			}
		}
	}
	/// <summary>
	/// Resets the preview first, so when no recipe matches, craftedItem keeps a null item and the
	/// craft button disappears.
	/// </summary>
	void CraftItem(){
		CheckGemItemsForUpgrade();

		craftedItem = new structRecipe();
		foreach(CraftingRecipe recipe in craftingRecipes){
			if(recipe.CheckRecipe(bagItems, gemItems, runeItems, ingredientToCraft)){
				craftedItem = recipe.DoRecipe(bagItems, gemItems, runeItems, ingredientToCraft, itemControl, craftScale);
				return;
			}
		}
	}
	void OnGUI(){
		if(guiActive){
			GUI.depth = 5;
			GUI.skin = guiSkinIblis;

			GUI.color = Color.white;
			GUI.DrawTexture(rectCover,texBlack,ScaleMode.StretchToFill,true);					
			GUI.DrawTexture(rectSlots,texSlots,ScaleMode.StretchToFill,true);					
			GUI.DrawTexture(rectHeader,texWindow,ScaleMode.StretchToFill,true);					
			GUI.color = Color.white;
			// The button exists only while a recipe has produced an item; pressing it applies that
			// recipe's side effects to the ingredients.
			if(craftedItem.item != null){
				if(GUI.Button(rectFunctionCenter,texBtCraft,"button")){
					bool sheepReward = false;

					// The crafted item keeps its new socket total; the preview adds addSockets on
					// top of socketCount only while it is unapplied.
					craftedItem.item.socketCount = craftedItem.item.socketCount + craftedItem.addSockets;
					if(craftedItem.clearSockets){
						itemControl.ResetItemProperties(craftedItem.item);
						itemControl.ResetSocketProperties(craftedItem.item);
						itemControl.UpdateItemStats(craftedItem.item);

						craftedItem.item.insertedSocketItem.Clear();
						craftedItem.item.propertyFromSocket.Clear();
					}

					// Ingredients are removed from the grid unless the recipe's keep flags protect
					// them; kept items stay in both the grid and their index lists.
					bool tmpKeepItems = craftedItem.keepItems;

					EmptyBag(craftedItem.keepSocketItems, tmpKeepItems);
					if(!craftedItem.keepItems){
						bagItems.Clear();
					}

					if(!craftedItem.keepSocketItems){
						ClearGemItems();
						ClearRuneItems();
					}

					// A refund above one million sets gold to a fixed 666 instead of adding. Other
					// refunds are added and clamped to the range 0 to maxGold.
					if(craftedItem.goldRefund > 1000000){
						inventoryControl.gold = 666;
					} else {
						inventoryControl.gold = Mathf.Clamp(inventoryControl.gold + craftedItem.goldRefund,0 , inventoryControl.maxGold);
					}

					// On the last arcade stage, a magic-find craft opens sgOpen once and triggers
					// the switch event, then closes the window further down.
					if(gameControl.arcade.stageIndex == gameControl.arcade.maxStage && craftedItem.magicFind && !gameControl.arcade.sgOpen){
						sheepReward = true;
						gameControl.arcade.sgOpen = true;
						InstanceFinder.Find<SwitchObjects>().EnableSwitch(true, true);
						gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.select, gameControl.sfxDungeonEvent[0]);
					}

					drop2Bag(craftedItem.item , new Vector2(2.5f*boxSide,3.5f*boxSide));
					gameControl.SfxPlay(eUIsoundType.dismantle, eUIspeakerType.ambient);

					if(sheepReward){
						EmptyBag(false, false, true);
						bagItems.Clear();
						ClearGemItems();
						ClearRuneItems();

						gameControl.setGUI(eGuiMode.crafting , false);
						gameControl.setGUI(eGuiMode.inventory , false);
						infoControl.toggleInfo(false);
						gameControl.SaveGame();
						
					}

					craftedItem = new structRecipe();
				}
			} 
			GUI.color = Color.white;
			// Compare mode draws ItemA in column 1, an arrow in column 2 and ItemB in column 3,
			// all on the row at six boxes.
			if(craftedItem.compareItems){
				if(ingredientToCraft.ItemA != null && ingredientToCraft.ItemB != null){
					//DRAW Item A
					if(ingredientToCraft.ItemA.invBig){
						// Two-slot icons are drawn two boxes tall and raised by 0.6 of a box so
						// that they stay roughly centred on the row.
						GUI.DrawTexture(new Rect(
							1 * boxSide,
							6 * boxSide-0.6f*boxSide,
							boxSide,
							boxSide*2f
						),tradeControl.texSlotTypeBigSelected[(int)ingredientToCraft.ItemA.quality]);
						GUI.DrawTexture(new Rect(
							1 * boxSide,
							6 * boxSide-0.6f*boxSide,
							boxSide,
							boxSide*2f
						),ingredientToCraft.ItemA.icon);
						// Socket overlay textures are indexed by socket count minus one, so 1
						// socket uses entry 0.
						if(craftedItem.addSockets+ingredientToCraft.ItemA.socketCount > 0){
							GUI.DrawTexture(new Rect(
								1 * boxSide,
								6 * boxSide-0.6f*boxSide,
								boxSide,
								boxSide*2f
							),tradeControl.texSocketBig[craftedItem.addSockets+ingredientToCraft.ItemA.socketCount-1]);
						}
					} else {
						GUI.DrawTexture(new Rect(
							1 * boxSide,
							6 * boxSide,
							boxSide,
							boxSide
						),tradeControl.texSlotTypeSelected[(int)ingredientToCraft.ItemA.quality]);
						GUI.DrawTexture(new Rect(
							1 * boxSide,
							6 * boxSide,
							boxSide,
							boxSide
						),ingredientToCraft.ItemA.icon);
						if(craftedItem.addSockets+ingredientToCraft.ItemA.socketCount > 0){
							GUI.DrawTexture(new Rect(
								1 * boxSide,
								6 * boxSide,
								boxSide,
								boxSide
							),tradeControl.texSocketSmall[craftedItem.addSockets+ingredientToCraft.ItemA.socketCount-1]);
						}
					}
					GUI.DrawTexture(new Rect(
						1 * boxSide,
						6 * boxSide,
						boxSide,
						boxSide
					),texCompareA);

					//DRAW ARROW
					if(bagItems.Count > 2){
						GUI.DrawTexture(new Rect(
							2 * boxSide,
							6 * boxSide,
							boxSide,
							boxSide
						),texCompareArrowFull);
					} else {
						GUI.DrawTexture(new Rect(
							2 * boxSide,
							6 * boxSide,
							boxSide,
							boxSide
						),texCompareArrow);
					}

					//DRAW Item B
					if(ingredientToCraft.ItemB.invBig){
						GUI.DrawTexture(new Rect(
							3 * boxSide,
							6 * boxSide-0.6f*boxSide,
							boxSide,
							boxSide*2f
						),tradeControl.texSlotTypeBigSelected[(int)ingredientToCraft.ItemB.quality]);
						GUI.DrawTexture(new Rect(
							3 * boxSide,
							6 * boxSide-0.6f*boxSide,
							boxSide,
							boxSide*2f
						),ingredientToCraft.ItemB.icon);
						if(craftedItem.addSockets+ingredientToCraft.ItemB.socketCount > 0){
							GUI.DrawTexture(new Rect(
								3 * boxSide,
								6 * boxSide-0.6f*boxSide,
								boxSide,
								boxSide*2f
							),tradeControl.texSocketBig[craftedItem.addSockets+ingredientToCraft.ItemB.socketCount-1]);
						}
					} else {
						GUI.DrawTexture(new Rect(
							3 * boxSide,
							6 * boxSide,
							boxSide,
							boxSide
						),tradeControl.texSlotTypeSelected[(int)ingredientToCraft.ItemB.quality]);
						GUI.DrawTexture(new Rect(
							3 * boxSide,
							6 * boxSide,
							boxSide,
							boxSide
						),ingredientToCraft.ItemB.icon);
						if(craftedItem.addSockets+ingredientToCraft.ItemB.socketCount > 0){
							GUI.DrawTexture(new Rect(
								3 * boxSide,
								6 * boxSide,
								boxSide,
								boxSide
							),tradeControl.texSocketSmall[craftedItem.addSockets+ingredientToCraft.ItemB.socketCount-1]);
						}
					}
					GUI.DrawTexture(new Rect(
						3 * boxSide,
						6 * boxSide,
						boxSide,
						boxSide
					),texCompareB);

				}
			} else {
				// Without compare mode, shows the result's name coloured by quality, then its icon
				// in column 2.
				if(craftedItem.item != null){

					// draw name of the item
					GUI.skin.customStyles[7].fontSize = (int)(boxSide*0.26f);
					GUI.color = new Color(0.8f,0.8f,0.8f);
					string qualityColor = "You get: ";
					switch(craftedItem.item.quality){
						case eItemQuality.highQ:
						case eItemQuality.normalQ:
						case eItemQuality.lowQ:
							qualityColor += "<color=#ffffff>";
							break;
						case eItemQuality.magic:
							qualityColor += "<color=#5190F6>";
							break;
						case eItemQuality.rare:
							qualityColor += "<color=#CEB22D>";
							break;
						case eItemQuality.set:
							qualityColor += "<color=#00FF00>";
							break;
						case eItemQuality.unique:
							qualityColor += "<color=#FF00FF>";
							break;
					}
					// The rich-text colour tag opened above is closed here. The {1:n0} format adds
					// group separators to the gold amount, for example 1500 becomes 1,500 in an
					// English culture.
					if(craftedItem.goldRefund > 0){
						qualityColor += "{0}</color> + {1:n0} Gold";	
						GUI.Label(new Rect(
							2.5f * boxSide,
							5.08f * boxSide,
							0,
							0
						),string.Format(qualityColor,craftedItem.item.nameID , craftedItem.goldRefund), "bold_center");
					} else {
						qualityColor += "{0}</color>";	
						GUI.Label(new Rect(
							2.5f * boxSide,
							5.08f * boxSide,
							0,
							0
						),string.Format(qualityColor,craftedItem.item.nameID), "bold_center");
					}

					// draw preview of the item + the socket count - if any
					if(craftedItem.item.invBig){
						GUI.DrawTexture(new Rect(
							2 * boxSide,
							6 * boxSide-0.6f*boxSide,
							boxSide,
							boxSide*2f
						),tradeControl.texSlotTypeBigSelected[(int)craftedItem.item.quality]);
						GUI.DrawTexture(new Rect(
							2 * boxSide,
							6 * boxSide-0.6f*boxSide,
							boxSide,
							boxSide*2f
						),craftedItem.item.icon);
						if(craftedItem.addSockets+craftedItem.item.socketCount > 0){
							GUI.DrawTexture(new Rect(
								2 * boxSide,
								6 * boxSide-0.6f*boxSide,
								boxSide,
								boxSide*2f
							),tradeControl.texSocketBig[craftedItem.addSockets+craftedItem.item.socketCount-1]);
						}
					} else {
						GUI.DrawTexture(new Rect(
							2 * boxSide,
							6 * boxSide,
							boxSide,
							boxSide
						),tradeControl.texSlotTypeSelected[(int)craftedItem.item.quality]);
						GUI.DrawTexture(new Rect(
							2 * boxSide,
							6 * boxSide,
							boxSide,
							boxSide
						),craftedItem.item.icon);
						if(craftedItem.addSockets+craftedItem.item.socketCount > 0){
							GUI.DrawTexture(new Rect(
								2 * boxSide,
								6 * boxSide,
								boxSide,
								boxSide
							),tradeControl.texSocketSmall[craftedItem.addSockets+craftedItem.item.socketCount-1]);
						}
					}

					// draw magic find of the item - if any
					if((int)craftedItem.item.quality < (int)eItemQuality.magic ){
						if(craftedItem.mLvl > craftedItem.qLvl){
							GUI.skin.customStyles[7].fontSize = (int)(boxSide*0.26f);
							for(int i = 0; i < craftedItem.mLvl-craftedItem.qLvl; i++){
								GUI.color = new Color(0.5f + (float)i/18f,0,0,1f);
								if(i+1 < craftedItem.mLvl - craftedItem.qLvl){
									GUI.Label(new Rect(
										3.2f * boxSide,
										6.8f * boxSide - (float)i/10f * boxSide,
										0,
										0
									), charArrow, "bold_center");
								} else {
									// The top marker is charArrowEnd for differences below 9 and
									// charArrowFull otherwise.
									if((craftedItem.mLvl - craftedItem.qLvl) < 9){
										GUI.Label(new Rect(
											3.2f * boxSide,
											6.8f * boxSide - (float)i/10f * boxSide,
											0,
											0
										), charArrowEnd, "bold_center");
									} else {
										GUI.Label(new Rect(
											3.2f * boxSide,
											6.8f * boxSide - (float)i/10f * boxSide,
											0,
											0
										), charArrowFull, "bold_center");
									}
								}
							}
							GUI.color = Color.white;
						}
					}
				}
			}
			// Both slots of a two-slot item hold the same reference, so it is drawn only from its
			// upper slot (b < 10 with a matching b+5); the lower slot draws nothing.
			for(int b = 0; b < 15; b++){
				if(bag[b]!= null){
					if(bag[b].invBig){
						if(b < 10){
							if(bag[b+5] == bag[b]){
								if(bag[b] == mouseItem){
									GUI.DrawTexture(new Rect(
										rectBag[b].x,
										rectBag[b].y,
										boxSide,
										boxSide*2
									),tradeControl.texSlotTypeBigSelected[(int)bag[b].quality]);
								} else {
									GUI.DrawTexture(new Rect(
										rectBag[b].x,
										rectBag[b].y,
										boxSide,
										boxSide*2
									),tradeControl.texSlotTypeBig[(int)bag[b].quality]);
								}
								GUI.DrawTexture(new Rect(
									rectBag[b].x,
									rectBag[b].y,
									boxSide,
									boxSide*2
								),bag[b].icon);
								if(bag[b].socketCount > 0){
									inventoryControl.DrawSockets(bag[b],true, new Rect(
										rectBag[b].x,
										rectBag[b].y,
										boxSide,
										boxSide*2
									), false);		
								}
								if(craftedItem.compareItems){
									if(bag[b] == ingredientToCraft.ItemA){
										GUI.DrawTexture(new Rect(
											rectBag[b].x,
											rectBag[b].y+0.5f*boxSide,
											boxSide,
											boxSide
										),texCompareA);
									} else if(bag[b] == ingredientToCraft.ItemB){
										GUI.DrawTexture(new Rect(
											rectBag[b].x,
											rectBag[b].y+0.5f*boxSide,
											boxSide,
											boxSide
										),texCompareB);
									}
								}
							}
						}
					} else {
						if(bag[b] == mouseItem){
							GUI.DrawTexture(rectBag[b],tradeControl.texSlotTypeSelected[(int)bag[b].quality]);
						} else {					
							GUI.DrawTexture(rectBag[b],tradeControl.texSlotType[(int)bag[b].quality]);
						}
						GUI.DrawTexture( rectBag[b] , bag[b].icon);
						if(bag[b].socketCount > 0){
							inventoryControl.DrawSockets(bag[b],false, rectBag[b], false);		
						}
						if(craftedItem.compareItems){
							if(bag[b] == ingredientToCraft.ItemA){
								GUI.DrawTexture(rectBag[b],texCompareA);
							} else if(bag[b] == ingredientToCraft.ItemB){
								GUI.DrawTexture(rectBag[b],texCompareB);
							}
						}
					}
				}
			}



			if(gameControl.gameSettings.showHints){
				// Sin plus 2 ranges from 1 to 3, so dividing by 3 pulses the hint button's
				// brightness between one third and full.
				float sinTime = Mathf.Sin(Time.time*5)+2f; 
				sinTime = sinTime/3f;
				GUI.color = new Color(sinTime,sinTime,sinTime,1f);
				GUI.DrawTexture(new Rect(0,0,boxSide,boxSide),texBtInfoStrong,ScaleMode.StretchToFill,true);					
			} else {
				GUI.color = Color.white;
				GUI.DrawTexture(new Rect(0,0,boxSide,boxSide),texBtInfo,ScaleMode.StretchToFill,true);					
			}
			GUI.color = Color.white;

			if(infoActive){
				GUI.DrawTexture(new Rect(
					0,
					0,
					boxSide*8,
					boxSide*8
				),texInfo,ScaleMode.StretchToFill,true);	
			}

			if(mouseDrag){
				GUI.depth = 4;
				
				// The dragged icon grows with distance from the press point, clamped at half a
				// box, so its scale runs from 1 to 1.5.
				float distFromMouseDown = Vector2.Distance(mousePosGUI(), initMousePos);
				distFromMouseDown = Mathf.Clamp(distFromMouseDown, 0, boxSide*0.5f);
				float scaleFromDistance = 1f + distFromMouseDown/boxSide;
				GUI.color = Color.white;
				if(mouseItem.invBig){
					Vector2 mousePos = mousePosGUI();
					GUI.DrawTexture(new Rect(
						mousePos.x - boxSide/2f,
						mousePosGUI().y-boxSide,
						boxSide*scaleFromDistance,
						boxSide*2f*scaleFromDistance
					),mouseItem.icon);
				} else {
					Vector2 mousePos = mousePosGUI();
					GUI.DrawTexture(new Rect(
						mousePos.x-boxSide/2f,
						mousePosGUI().y-boxSide/2f,
						boxSide*scaleFromDistance,
						boxSide*scaleFromDistance
					),mouseItem.icon);
				}
			}
		}
	}

	/// <summary>
	/// All layout is in multiples of boxSide and is computed once, when Initialize runs.
	/// </summary>
	void initGUI(){
		boxSide = Screen.height/gameControl.boxSideDiv;
		rectWindow = new Rect(
			0,
			0, 
			boxSide*5.0f, 
			Screen.height
		);
		// Covers exactly the three grid rows below the two-box header, matching rectBag and the
		// slot math in Update and drop2Bag.
		rectWinBag = new Rect(
			0,
			2f*boxSide, 
			boxSide*5, 
			boxSide*3
		);

		rectHeader = new Rect(
			0,
			0,
	 		boxSide*5f, 
			boxSide*5f
		);
		rectSlots = new Rect(
			0,
			(3f)*boxSide,
			boxSide*5, 
			boxSide*5f
		);
		rectCover = new Rect(
			0,
			(8)*boxSide,
			boxSide*5,
			boxSide*5f
		);

		rectFunctionCenter = new Rect(
			2 * boxSide,
			0.86f * boxSide,
			boxSide,
			boxSide
		);

		// Slot i sits at column i%5 and row 2 + i/5; for example slot 7 is at (2, 3) boxes.
		for(int i = 0; i < 15; i ++){
			rectBag[i] = new Rect(
				(i%5)*boxSide,
				(2+i/5)*boxSide,
				boxSide,
				boxSide
			);
		}
	}
}
