/*
 * Runs the player's inventory window: a list of 15-slot bags, each 3 rows by 5 columns, plus a
 * body array of equipped items indexed by eInvBodyItem. Initialize must run first: it finds the
 * other controllers, builds the bags and the 12-entry body, and calls InitGUI to lay out every
 * rectangle from boxSide. Update is a mouse state machine. A press picks an item, holding it shows
 * info and then repairs or identifies it, moving it lifts it out of its slot, and releasing it
 * drops it on the body, bag, stash, merchant, crafting window or floor. OnGUI draws either the
 * durability warnings or the open window from the same bag and body state. Drop2Bag and Drop2Body
 * are the shared placement routines, and every equip change is reported to playerControl through
 * AddItem and RemoveItem.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUI_Inventory : MonoBehaviour {

	/// <summary>
	/// One entry per set asset loaded in Initialize; setItemID lists the IDs of that set's pieces
	/// now equipped, with no duplicates, and its count decides which bonuses GetSetProperties
	/// returns.
	/// </summary>
	[System.Serializable] public struct structEquipedSets {
		public SetItemClass set;
		public List<string> setItemID;
	}
	[HeaderAttribute("equiped Sets")] public structEquipedSets[] equipedSets;

	/// <summary>
	/// Indexed by socketCount-1; pos holds, in insertion order, each inserted socket item's offset
	/// in box units inside the slot, so an entry needs at least as many positions as its socket
	/// count.
	/// </summary>
	[System.Serializable] public struct SocketPlacement {
		public Vector2[] pos;
	}
	public SocketPlacement[] socketPlacementSmall;
	public SocketPlacement[] socketPlacementBig;

	/// <summary>
	/// gemTex is indexed by the gem's type, and tex inside it by the gem's quality; runeTex below
	/// is indexed by rune type.
	/// </summary>
	[System.Serializable] public struct SocketBitmap {
		public Texture2D[] tex;
	}
	public SocketBitmap[] gemTex;
	public Texture2D[] runeTex;
	[HeaderAttribute("Graphics")]
	public Texture2D texBagSwitchBt;
	/// <summary>
	/// texBagSwitchBG is indexed by bagNumberMax-3 and texBagSwitchSelect by the current bagNumber
	/// when the switch button is drawn.
	/// </summary>
	public Texture2D[] texBagSwitchBG;
	public Texture2D[] texBagSwitchSelect;
	public Texture2D texWindow;
	public Texture2D texIdentifyOn, texIdentifyOff, texIdentifyInactive, texSellAll, texCraftAll, texShiftAll, texDropAll, texBtInfo, texBtInfoStrong, texInfo, texBlack;
	/// <summary>
	/// Reassigned in OnGUI before each interact-all button to the texture for sell, drop, shift or
	/// craft.
	/// </summary>
	Texture2D texInteractAll;
	/// <summary>
	/// Cooldown frames for the identify button; OnGUI picks index 0 to 19 from the elapsed share of
	/// the cooldown, so 20 entries are read.
	/// </summary>
	public Texture2D[] texIdentifyStage;

	/// <summary>
	/// Set when a press lands on the one-box area at the top right of the screen; Update then
	/// ignores input until the button is released, and OnGUI draws texInfo meanwhile.
	/// </summary>
	private bool infoActive = false;

	[HideInInspector] 
	public List<ItemClass[]> bag ; // 15 slots 3 rows 5 cols

	/// <summary>
	/// Bag currently shown and targeted by drops made with a position; it wraps to 0 on reaching
	/// bagNumberMax and moves as a side effect of Drop2Bag searching.
	/// </summary>
	public int bagNumber;
	/// <summary>
	/// Number of bags the switch button and Drop2Bag cycle through; Initialize sets 3 while
	/// creating six arrays.
	/// </summary>
	public int bagNumberMax;

	[HideInInspector] 
	public ItemClass[] body;
	/// <summary>
	/// Sales clamp gold to the range 0 to maxGold.
	/// </summary>
	public int gold;
	public int maxGold;

	/// <summary>
	/// Set once in Initialize: makeDamDurFactor is the wear per weapon use before weaponFactor, and
	/// getDamDurFactor scales wear from damage taken.
	/// </summary>
	float makeDamDurFactor, getDamDurFactor;

	[System.Serializable]public struct strDurabilityItems {
		public eInvBodyItem type;
		public float damageWeight;
		public Texture2D texture;
		public Vector2 pos;
	}
	/// <summary>
	/// Body slots that wear when the player is hit, each with a wear weight, a warning icon and a
	/// screen offset in boxes from the right edge; InitGUI fills seven rectangles, so at least
	/// seven entries are needed.
	/// </summary>
	public strDurabilityItems[] durabilityItems;
	public Color colorDurabilityDamaged, colorDurabilityHardDamaged;

	/// <summary>
	/// Recomputed on every repaint from the current durabilities.
	/// </summary>
	bool drawDurabilityWarning = false;
	public float durabilityItemSize;
	public Vector2 posDurabilityWarning;

	/// <summary>
	/// Side of one grid box in pixels; every rectangle here and every slot hit test is a multiple
	/// of it.
	/// </summary>
	float boxSide;

	[HideInInspector]
	public Rect rectWindow;
	public Rect rectCover;
	Rect rectBagSwitch;
	Rect rectIdentify;
	Rect rectInteractAll;

	public Rect rectWinBody, rectWinBag;
	/// <summary>
	/// rectBody and rectBag are relative to the window group (x starts at 0), so hit tests first
	/// subtract the window's left edge, Screen.width - 5*boxSide.
	/// </summary>
	Rect[] rectBody, rectBag, rectDurabilityItem;
	Rect rectDurabilityWarning;

	/// <summary>
	/// While set, the second long-press threshold in Update repairs or identifies the pressed item
	/// instead of only reshowing its info; clicks on empty slots or outside every window clear
	/// both.
	/// </summary>
	public bool repairMode;
	public bool identifyMode;

	public GUISkin guiSkinIblis;

	/// <summary>
	/// Layout in box units; InitGUI multiplies each field by boxSide.
	/// </summary>
	public Rect posBagSwitch;
	public Rect posIdentify;
	public Rect posInteractAll;
	public Rect posRelic;
	public Rect posAmulet;
	public Rect posHelm;
	public Rect posPotion;
	public Rect posRanged;
	public Rect posMelee;
	public Rect posArmor;
	public Rect posShield;
	public Rect posRingLeft;
	public Rect posGloves;
	public Rect posBoots;
	public Rect posRingRight;
	public Rect posGold;

	/// <summary>
	/// While false, Update does nothing and OnGUI can draw only the durability warnings.
	/// </summary>
	public bool guiActive = false;

	public Player_Control playerControl;
	floorLoot lootControl;
	trade_control tradeControl;
	item_info infoControl;
	Game_Control gameControl;
	playerStats statControl;
	GUI_stash stashControl;
	GUI_merchant merchantControl;
	GUI_crafting craftingControl;
	item_control itemControl;

	/// <summary>
	/// While true, Update does nothing but wait for the left button release, then clears the flag.
	/// </summary>
	public bool waitMouseUp = false;

	/// <summary>
	/// mouseDown means a press rests on an item not yet lifted; mouseDrag means the item has left
	/// its slot and follows the cursor; the lift step turns the first into the second.
	/// </summary>
	bool mouseDown = false;
	float mouseDownStart;
	/// <summary>
	/// Two timed stages of a held press, with thresholds copied from gameControl: passing the first
	/// shows info, passing the second repairs, identifies or reshows info.
	/// </summary>
	bool waitForMouseDownInfo = false;
	float mouseDownInfo;
	bool waitForMouseDownCompare = false;
	float mouseDownCompare;
	/// <summary>
	/// Where mouseItem came from, used to put it back or to swap the two ring slots.
	/// </summary>
	bool mouseFromBody;
	int mouseFromBodyPos;
	bool mouseDrag = false;
	/// <summary>
	/// initMousePos is the press position; when the press started in the bag, drops that pass it to
	/// Drop2Bag put a displaced item into the slot the dragged item came from.
	/// </summary>
	Vector2 initMousePos, mousePos;
	ItemClass mouseItem;
	/// <summary>
	/// identifySkillReady turns true in Update once cooldownIdentify seconds have passed since
	/// identifySkillLastTime; identifyFromSkill marks identify mode started from the skill button
	/// rather than the merchant.
	/// </summary>
	public bool identifySkillReady;
	public bool identifyFromSkill;
	public float identifySkillLastTime;
	/// <summary>
	/// Processes one frame of left-button input while the window is open; the order of checks gives
	/// waitMouseUp priority over the info screen, which has priority over item handling.
	/// </summary>
	void Update() {
		if (guiActive) {
			if (gold > maxGold) {
				gold = (int)(Random.value*maxGold);
			}

			if(!identifySkillReady && Time.time-identifySkillLastTime > playerControl.cooldownIdentify){ identifySkillReady = true;}

			if (waitMouseUp) {
				if (Input.GetMouseButtonUp (0)) {
					waitMouseUp = false;
				}
			} else {

				if (infoActive) {
					if (Input.GetMouseButtonUp (0)) {
						infoActive = false;
					}
				} else {
					if (mouseDown || mouseDrag) {
						if (mouseDown) {
							// First hold threshold passed: arms the second threshold and shows the
							// item's info. With a blacksmith merchant, repair1Cost is missing
							// durability times cost per point, e.g. (40 - 25) * 2 = 30.
							if (waitForMouseDownInfo && (Time.time - mouseDownStart > mouseDownInfo)) {
								waitForMouseDownInfo = false;
								waitForMouseDownCompare = true;
								if (gameControl.guiInfo [8].on && merchantControl.merchantType == eMerchantType.blacksmith) {
									merchantControl.repair1Cost = (int)((mouseItem.maxDurability - mouseItem.durability) * merchantControl.GetRepairCostPerDurability (mouseItem));
								}
								if (mouseFromBody) {
									infoControl.ShowItemInfo (mouseItem, eItemFrom.body, true);
								} else {
									infoControl.ShowItemInfo (mouseItem, eItemFrom.inventory, false);
								}
								infoControl.toggleInfo (true);
							}
							// Second threshold: repair a damaged item in repair mode, else
							// identify an unidentified one in identify mode, else reshow info with
							// the third argument true.
							if (waitForMouseDownCompare && (Time.time - mouseDownStart > mouseDownCompare)) {
								waitForMouseDownCompare = false;
								if (repairMode && (mouseItem.durability < mouseItem.maxDurability)) {
									merchantControl.RepairOne (mouseItem);
									if (gameControl.guiInfo [8].on && merchantControl.merchantType == eMerchantType.blacksmith) {
										merchantControl.repair1Cost = 0;
									}
									if (mouseFromBody) {
										infoControl.ShowItemInfo (mouseItem, eItemFrom.body, false);
									} else {
										infoControl.ShowItemInfo (mouseItem, eItemFrom.inventory, false);
									}
								} else {
									if (identifyMode && (mouseItem.identified == false)) {
										// Merchant identify is charged identifyCostOne for the
										// current difficulty and leaves both identify modes once
										// GetCountIdentify reports nothing left; without merchant
										// mode or enough gold, only skill identify can run.
										if (gameControl.guiInfo [8].on && merchantControl.identifyMode && gold >= merchantControl.identifyCostOne[(int)gameControl.arcade.difficulty]) {
											itemControl.IdentifyItem (mouseItem, false);
											gameControl.SfxPlay (eUIsoundType.identifyItem, eUIspeakerType.ambient, null);
											gold -= merchantControl.identifyCostOne[(int)gameControl.arcade.difficulty];

											if (GetCountIdentify () == 0) {
												identifyMode = false;
												if (gameControl.guiInfo [8].on && merchantControl.identifyMode) {
													merchantControl.identifyMode = false;
												}
											}

										} else {
											// Skill identify works on one item, then ends the mode
											// and restarts the cooldown from now.
											if (identifyFromSkill) {
												itemControl.IdentifyItem (mouseItem, false);
												gameControl.SfxPlay (eUIsoundType.identifyItem, eUIspeakerType.ambient, null);
												identifyMode = false;
												identifyFromSkill = false;
												identifySkillLastTime = Time.time;
												identifySkillReady = false;
											}
										}
										infoControl.ShowItemInfo (mouseItem, eItemFrom.inventory, false);
									} else {
										if (mouseFromBody) {
											infoControl.ShowItemInfo (mouseItem, eItemFrom.body, true);
										} else {
											infoControl.ShowItemInfo (mouseItem, eItemFrom.inventory, true);
										}
									}
								}


								infoControl.toggleInfo (true);
							}

							// Moving more than a fifth of a box from the press point lifts the
							// item, e.g. over 12 pixels when boxSide is 60. The body slot is
							// emptied with RemoveItem, or every bag slot holding it is nulled,
							// which clears both halves of a big item.
							if (Vector2.Distance (initMousePos, mousePosGUI ()) > boxSide / 5) {
								if (gameControl.guiInfo [8].on && merchantControl.merchantType == eMerchantType.blacksmith) {
									merchantControl.repair1Cost = 0;
								}

								if (mouseItem.type == eItemType.socket) {
									// Makes DrawSockets pulse items that still have free sockets
									// while a socket item is carried.
									mouseItemIsSocketItem = true;
								}

								infoControl.toggleInfo (false);
								gameControl.SfxPlay (eUIsoundType.itemPickup, eUIspeakerType.ambient, null);
								if (mouseFromBody) {
									body [mouseFromBodyPos] = null;
									playerControl.RemoveItem (mouseItem, true);
								} else {
									for (int i = 0; i < bag [bagNumber].Length; i++) {
										if (bag [bagNumber] [i] == mouseItem) {
											bag [bagNumber] [i] = null;
										}
									}
								}
								mouseDrag = true;
								mouseDown = false;
							}
						}
						// Release: a lifted item is placed by where the cursor is; a press that
						// never lifted acts as a click and shows info at once.
						if (Input.GetMouseButtonUp (0)) {
							if (gameControl.guiInfo [8].on && merchantControl.merchantType == eMerchantType.blacksmith) {
								merchantControl.repair1Cost = 0;
							}
							if (mouseDrag) {
								// Drop onto the equipment area. An item from the bag must pass
								// checkItem, or else TryFitItem, before it can be equipped.
								if (rectWinBody.Contains (mousePosGUI ())) {
									if (mouseFromBody == false) {
										bool passedCheckItem = playerControl.checkItem (mouseItem);
										if (!passedCheckItem) {
											passedCheckItem = playerControl.TryFitItem(mouseItem);
										}
										if (passedCheckItem) {
											if (mouseItem.type == eItemType.ring) {
												// Converts to window coordinates; over rectBody 11
												// the ring goes to ringRight, over rectBody 9 to
												// ringLeft, and a ring already there goes back to
												// the bag at the dragged ring's starting slot;
												// anywhere else Drop2Body chooses the slot.
												Vector2 mousePosGUIfixed = mousePosGUI ();
												mousePosGUIfixed.x -= (Screen.width - 5 * boxSide);
													if (rectBody [11].Contains (mousePosGUIfixed)) {
													if (body [(int)eInvBodyItem.ringRight] != null) {
														Drop2Bag (body [(int)eInvBodyItem.ringRight], initMousePos);
														playerControl.RemoveItem (body [(int)eInvBodyItem.ringRight], false);
													}
													body [(int)eInvBodyItem.ringRight] = mouseItem;
													playerControl.AddItem (mouseItem, true);
													} else if (rectBody [9].Contains (mousePosGUIfixed)) {
														if (body [(int)eInvBodyItem.ringLeft] != null) {
														Drop2Bag (body [(int)eInvBodyItem.ringLeft], initMousePos);
														playerControl.RemoveItem (body [(int)eInvBodyItem.ringLeft], false);
														}
													body [(int)eInvBodyItem.ringLeft] = mouseItem;
													playerControl.AddItem (mouseItem, true);
												} else {
													ItemClass swapItem = Drop2Body (mouseItem);
													if (swapItem != null) {
														playerControl.RemoveItem (swapItem, true);
														Drop2Bag (swapItem, initMousePos);
													}
													playerControl.AddItem (mouseItem, true);
												}
											} else {
												// Non-ring items replace whatever fills their slot.
												// If the replaced item cannot fit in the bag, the
												// swap is undone: the dragged item returns to the
												// bag, the old one returns to the body, and the
												// cannotCarry sound plays.
												ItemClass swapItem = Drop2Body (mouseItem);
												if (swapItem != null) {
													if (!Drop2Bag (swapItem, initMousePos)) {
														Drop2Bag (mouseItem, initMousePos);
														Drop2Body (swapItem);
														gameControl.SfxPlay (eUIsoundType.cannotCarry, eUIspeakerType.ambient, null);
													} else {
														playerControl.RemoveItem (swapItem, false);
														playerControl.AddItem (mouseItem, true);
													}
												} else {
													playerControl.AddItem (mouseItem, true);
												}
											}
										} else {
											// Failing requirements sends the item back to the bag
											// at its starting slot.
											Drop2Bag (mouseItem, initMousePos);
											gameControl.SfxPlay (eUIsoundType.cannotEquip, eUIspeakerType.ambient, null);
										}
									} else {
										// Dragging a body item onto the body: a ring moves to the
										// other ring slot and that slot's content (possibly null)
										// takes its old place; other items return to their own
										// slot, which was emptied when lifted, so Drop2Body swaps
										// nothing.
										if (mouseItem.type == eItemType.ring) {
											if (mouseFromBodyPos == (int)eInvBodyItem.ringLeft) {
												body [(int)eInvBodyItem.ringLeft] = body [(int)eInvBodyItem.ringRight];
												body [(int)eInvBodyItem.ringRight] = mouseItem;
												playerControl.AddItem (mouseItem, true);
											} else {
												body [(int)eInvBodyItem.ringRight] = body [(int)eInvBodyItem.ringLeft];
												body [(int)eInvBodyItem.ringLeft] = mouseItem;
												playerControl.AddItem (mouseItem, true);
											}
										} else {
											Drop2Body (mouseItem);
											playerControl.AddItem (mouseItem, true);
										}
									}

								} else if (rectWinBag.Contains (mousePosGUI())) {
									// From the body, a failed bag drop re-equips the item and
									// plays cannotCarry.
									if (mouseFromBody) {
										if (!Drop2Bag (mouseItem, mousePosGUI())) {
											Drop2Body (mouseItem);
											playerControl.AddItem (mouseItem, true);
											gameControl.SfxPlay (eUIsoundType.cannotCarry, eUIspeakerType.ambient, null);
										}
									} else {
										Drop2Bag (mouseItem, mousePosGUI());
									}
								} else if (rectCover.Contains (mousePosGUI())) {
									if (mouseFromBody) {
										if (!Drop2Bag (mouseItem)) {
											Drop2Body (mouseItem);
											playerControl.AddItem (mouseItem, true);
											gameControl.SfxPlay (eUIsoundType.cannotCarry, eUIspeakerType.ambient, null);
										}
									} else {
										Drop2Bag (mouseItem);
									}
								} else if (stashControl.guiActive && stashControl.rectWindow.Contains (mousePosGUI())) {
									if (!stashControl.Drop2Bag (mouseItem, mousePosGUI())) {
										if (mouseFromBody) {
											Drop2Body (mouseItem);
											playerControl.AddItem (mouseItem, true);
										} else {
											Drop2Bag (mouseItem);
										}
										gameControl.SfxPlay (eUIsoundType.cannotCarry, eUIspeakerType.ambient, null);
									}
								} else if (merchantControl.guiActive && merchantControl.rectWindow.Contains (mousePosGUI())) {

									// Selling: buy and gambler prices become the sell price before
									// the merchant takes the item, and gold rises by GetSellValue
									// clamped to maxGold, e.g. 9950 + 120 with maxGold 10000 gives
									// 10000.
									mouseItem.priceBuy = mouseItem.priceSell;
									mouseItem.priceGambler = mouseItem.priceSell;
									mouseItem.resold = true;
									merchantControl.Drop2Bag (mouseItem, Vector2.zero);
									gold = Mathf.Clamp (gold + GetSellValue (mouseItem), 0, maxGold);
									gameControl.SfxPlay (eUIsoundType.tradeSell, eUIspeakerType.ambient, null);
								} else if (craftingControl.guiActive && craftingControl.rectWindow.Contains (mousePosGUI())) {
									// If crafting rejects the item, it returns to its origin the
									// same way as with the stash.
									if (!craftingControl.drop2Bag (mouseItem, Vector2.zero)) {
										if (mouseFromBody) {
											Drop2Body (mouseItem);
											playerControl.AddItem (mouseItem, true);
										} else {
											Drop2Bag (mouseItem);
										}
										gameControl.SfxPlay (eUIsoundType.cannotCarry, eUIspeakerType.ambient, null);
									}
								} else {
										// Anywhere else drops the item on the floor at the player;
										// the early return skips the drop sound and the flag reset
										// below, so the state is cleared here.
										lootControl.addToFloor (mouseItem, playerControl.transform.position, false);
										mouseItem = null;
										mouseItemIsSocketItem = false;
										mouseDrag = false;
										mouseDown = false;
										infoControl.toggleInfo (false);
										return;
								}

								gameControl.SfxPlay (eUIsoundType.user, eUIspeakerType.item, mouseItem.sfxDrop);
								mouseItem = null;
								mouseItemIsSocketItem = false;

							} else {
								// A click without a drag shows info immediately, with the same
								// repair cost preview as a long press.
								if (mouseItem != null) {
									mouseItemIsSocketItem = false;
									if (gameControl.guiInfo [8].on && merchantControl.merchantType == eMerchantType.blacksmith) {
										merchantControl.repair1Cost = (int)((mouseItem.maxDurability - mouseItem.durability) * merchantControl.GetRepairCostPerDurability (mouseItem));
									}
									if (mouseFromBody) {
										infoControl.ShowItemInfo (mouseItem, eItemFrom.body, true);
									} else {
										infoControl.ShowItemInfo (mouseItem, eItemFrom.inventory, false);
									}
									infoControl.toggleInfo (true);
								}
							}

							// Reached for every release path except the floor drop, leaving no
							// item pressed or lifted.
							mouseDrag = false;
							mouseDown = false;
						}
					} else {
						if (Input.GetMouseButtonDown (0)) {
							// A press in the top-right box opens the info screen instead of
							// starting an item press.
							Rect infoRect = new Rect (Screen.width - boxSide, 0, boxSide, boxSide);
							if (infoRect.Contains (mousePosGUI ())) {
								infoActive = true;
								infoControl.toggleInfo (false);
								mouseItem = null;
							} else {
								mouseDownStart = Time.time;
								waitForMouseDownInfo = true;
								mousePos = mousePosGUI ();
								mouseItem = null;

								// Scans body rectangles in window coordinates; the first occupied
								// slot under the cursor wins.
								if (rectWinBody.Contains (mousePos)) {
									Vector2 mousePosFixed = new Vector2 (mousePos.x - (Screen.width - boxSide * 5), mousePos.y);
									for (int i = 0; i < body.Length; i++) {
										if (rectBody [i].Contains (mousePosFixed)) {
											if (body [i] != null) {
												mouseItem = body [i];
												mouseFromBodyPos = i;
												break;
											}
										}
									}
									// Empty slot or an item with no nameID: clears repair and
									// merchant identify modes and hides info; identify mode
									// survives only when the press is on the identify button
									// itself.
									if ((mouseItem == null) || (string.IsNullOrEmpty (mouseItem.nameID))) {
										Vector2 posWindowIdentify = new Vector2 (mousePos.x - (Screen.width - 5 * boxSide), mousePos.y);
										if (!rectIdentify.Contains (posWindowIdentify)) {
											identifyFromSkill = false;
											identifyMode = false;
										}
										merchantControl.identifyMode = false;
										repairMode = false;
										merchantControl.repairMode = false;
										mouseItem = null;
										infoControl.toggleInfo (false);
										return;
									} else {
										// Pressing a body item ends skill identify.
										if (identifyFromSkill) {
											identifyFromSkill = false;
											identifyMode = false;
										}
										initMousePos = mousePos;
										mouseFromBody = true;
										mouseDown = true;
									}
								} else if (rectWinBag.Contains (mousePos)) {
									Vector2 mousePosFixed = new Vector2 (mousePos.x - (Screen.width - 5 * boxSide), mousePos.y - (5 * boxSide));
									// Slot from window coordinates, e.g. width 1920, boxSide 60,
									// click (1750, 400): x 130 gives col 2, y 100 gives row 1,
									// index 7. Both halves of a big item hold the same object, so
									// either half selects it.
									int index = Mathf.FloorToInt (mousePosFixed.x / boxSide) + (Mathf.FloorToInt (mousePosFixed.y / boxSide) * 5);
									if (bag [bagNumber] [index] != null) {
										if (identifyFromSkill) {
											// Pressing an already identified item ends skill
											// identify, while an unidentified one keeps it so the
											// long press can identify it.
											if (bag [bagNumber] [index].identified) {
												identifyFromSkill = false;
												identifyMode = false;
											}
										}
										mouseItem = bag [bagNumber] [index];
										initMousePos = mousePos;
										mouseFromBody = false;
										mouseDown = true;
									} else {
										// An empty bag slot clears every mode and hides info.
										identifyFromSkill = false;
										identifyMode = false;
										merchantControl.identifyMode = false;
										repairMode = false;
										merchantControl.repairMode = false;
										mouseItem = null;
										infoControl.toggleInfo (false);
										return;
									}

								} else {
									// Presses elsewhere in this window do nothing; presses on
									// another open window only end skill identify, and the stats
									// window also hides info.
									if (rectWindow.Contains (mousePos)) {
										// do nothing
									} else if (tradeControl.guiActive && (tradeControl.rectWindow.Contains (mousePos))) {
										if (identifyFromSkill) {
											identifyFromSkill = false;
											identifyMode = false;
										}
										mouseItem = null;
									} else if (stashControl.guiActive && (stashControl.rectWindow.Contains (mousePos))) {
										if (identifyFromSkill) {
											identifyFromSkill = false;
											identifyMode = false;
										}
										mouseItem = null;
									} else if (craftingControl.guiActive && (craftingControl.rectWindow.Contains (mousePos))) {
										if (identifyFromSkill) {
											identifyFromSkill = false;
											identifyMode = false;
										}
										mouseItem = null;
									} else if (merchantControl.guiActive && (merchantControl.rectWindow.Contains (mousePos))) {
										if (identifyFromSkill) {
											identifyFromSkill = false;
											identifyMode = false;
										}
										mouseItem = null;
									} else if (statControl.guiActive && (statControl.rectWindow.Contains (mousePos))) {
										if (identifyFromSkill) {
											identifyFromSkill = false;
											identifyMode = false;
										}
										infoControl.toggleInfo (false);
										mouseItem = null;
									} else {
											// A press outside every window clears all modes,
											// closes the inventory, trade, stats, stash and
											// merchant windows, and saves when the dungeon type is
											// hub.
											identifyFromSkill = false;
											identifyMode = false;
											repairMode = false;
											merchantControl.repairMode = false;
											merchantControl.identifyMode = false;
											mouseItem = null;
											statControl.showLevelCapIsLow = false;
											gameControl.setGUI (eGuiMode.inventory, false);
											gameControl.setGUI (eGuiMode.trade, false);
											gameControl.setGUI (eGuiMode.stats, false);
											gameControl.setGUI (eGuiMode.stash, false);
											gameControl.setGUI (eGuiMode.merchant, false);
											infoControl.toggleInfo (false);
										if (gameControl.dungeon.type == eLevelType.hub) {
											gameControl.SaveGame ();
										}
									}
								}
							}
						}
					}
				}
			}

		}
	}

	/// <summary>
	/// Input.mousePosition counts y up from the bottom and GUI counts down from the top, so y is
	/// flipped, e.g. height 1080 and mouse y 1000 give 80.
	/// </summary>
	Vector2 mousePosGUI(){
		Vector3 mousePos3 = Input.mousePosition;
		return new Vector2 (mousePos3.x, Screen.height - Input.mousePosition.y);
	}

	/// <summary>
	/// Logs an item's base stats, then its components, then its properties; a property is listed
	/// only if it has hit or strike chance or at least one item or total component, and the first
	/// such component labels it.
	/// </summary>
	void DebugShowItem(ItemClass item, string msg){
		Debug.Log (msg);
		Debug.Log ("baseDamage: " +  item.baseDamMin + " ," + item.baseDamMax);
		Debug.Log ("baseAttackRating: " +  item.baseAttackRating);
		Debug.Log ("fireDamage: " +  item.fireDamage + " ," + item.fireDamageMax);
		Debug.Log ("iceDamage: " +  item.iceDamage + " ," + item.iceDamageMax);
		Debug.Log ("poisonDamage: " +  item.poisonDamage);
		Debug.Log ("lightningDamage: " +  item.lightningDamage + " ," + item.lightningDamageMax);
		Debug.Log ("magicDamage: " +  item.magicDamage);
		Debug.Log ("baseAttSpeed: " +  item.baseAttSpeed);
		Debug.Log ("baseMaxDurability: " +  item.baseMaxDurability);

		string tempComp = "components: ";
		int i;
		for (i = 0; i < item.component.Count; i++) {
			tempComp = tempComp + ", " + item.component [i].type + ": " + item.component [i].value + ", " + item.component [i].value2;
		}
		Debug.Log (tempComp);

		string tempProps = "props: ";
		for (int i2 = 0; i2 < item.property.Count; i2++) {
			if (item.property [i2].chanceOnHit + item.property [i2].chanceOnStrike > 0) {
				tempProps = tempProps + ", " + item.property [i2].powerUpEffect + ": " + item.property [i2].value + ", " + item.property [i2].value2;
			} else if (item.property [i2].itemComponent.Count > 0) {
				tempProps = tempProps + ", " + item.property [i2].itemComponent [0] + ": " + item.property [i2].value + ", " + item.property [i2].value2;
			} else if (item.property [i2].totalComponent.Count > 0) {
				tempProps = tempProps + ", " + item.property [i2].totalComponent [0] + ": " + item.property [i2].value + ", " + item.property [i2].value2;
			}
		}
		Debug.Log (tempProps);
	}

	/// <summary>
	/// Puts the item in the body slot for its type and returns the previous occupant or null. Rings
	/// fill left, then right; with both full the new ring replaces the left one, which is returned.
	/// Types not in the switch use index 0.
	/// </summary>
	public ItemClass Drop2Body(ItemClass newItem){
		ItemClass swapItem = null;
		if (newItem.type == eItemType.ring) {
			if (body [(int)eInvBodyItem.ringLeft] != null) {
				if (body [(int)eInvBodyItem.ringRight] != null) {
					swapItem = body [(int)eInvBodyItem.ringLeft];
					body [(int)eInvBodyItem.ringLeft] = newItem;
				} else {
					body [(int)eInvBodyItem.ringRight] = newItem;	
				}
			} else {
				body [(int)eInvBodyItem.ringLeft] = newItem;
			}

		} else {
			int equipIndex = 0;
			switch (newItem.type) {
			case eItemType.amulet:
				equipIndex = (int)eInvBodyItem.amulet;
				break;
			case eItemType.helm:
				equipIndex = (int)eInvBodyItem.helm;
				break;	
			case eItemType.ranged:
				equipIndex = (int)eInvBodyItem.ranged;
				break;
			case eItemType.melee:
				equipIndex = (int)eInvBodyItem.melee;
				break;
			case eItemType.armor:
				equipIndex = (int)eInvBodyItem.armor;
				break;
			case eItemType.shield:
				equipIndex = (int)eInvBodyItem.shield;
				break;
			case eItemType.relic:
				equipIndex = (int)eInvBodyItem.relic;
				break;
			case eItemType.potion:
				equipIndex = (int)eInvBodyItem.potion;
				break;
			case eItemType.gloves:
				equipIndex = (int)eInvBodyItem.gloves;
				break;
			case eItemType.boots:
				equipIndex = (int)eInvBodyItem.boots;
				break;
			}
			if (body [equipIndex] != null) {
				swapItem = body [equipIndex];
				body [equipIndex] = newItem;
			} else {
				body [equipIndex] = newItem;
			}
		}
		return swapItem;
	}

	/// <summary>
	/// Screen position of a bag slot's top-left corner, e.g. width 1920, boxSide 60, bagPos 7: x =
	/// 1920 - 3*60 = 1740, y = 300 + 60 = 360.
	/// </summary>
	Vector2 Bag2Pos(int bagPos){
		Vector2 res = new Vector2(Screen.width - (5-bagPos%5)*boxSide,  5*boxSide + ((bagPos/5)*boxSide));

		return res;
	}

	/// <summary>
	/// Empties one bag, nulling both halves of big items; items go to the floor only while
	/// playerControl.AI.dead is false and the level reports it is ready, and otherwise they are
	/// just removed.
	/// </summary>
	public void DropBagToFloor(int bagIndex){
		if ((bag != null) && (bag.Count > bagIndex)){
			for (int i = 0; i < bag[bagIndex].Length; i++) {
				ItemClass item = bag [bagIndex] [i];
				if (item != null) {
					if (item.invBig) {
						bag [bagIndex] [i + 5] = null;
					}
					bag [bagIndex] [i] = null;
					if (!playerControl.AI.dead && gameControl.LevelLoadingEvent.dungeonIsReadyToPlay) {
						lootControl.addToFloor (item, playerControl.transform.position, true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Places an item in the bags and reports whether it found room. A positive screen position is
	/// tried first; the default zero position skips straight to searching. The search also moves
	/// bagNumber, leaving it on the bag that received the item.
	/// </summary>
	public bool Drop2Bag(ItemClass newItem, Vector2 pos = default(Vector2)){
		if (newItem == null) {
			return false;
		}
		if ((pos.x > 0) && (pos.y > 0)) {
			pos.x -= (Screen.width - 5 * boxSide);
			pos.y -= (5 * boxSide);
			// An empty target slot takes a small item; a big item takes the slot below (top two
			// rows) or else the one above (lower two rows). A socket item dropped on an item that
			// accepts it is inserted instead. Any failure falls through to the search.
			int index = Mathf.FloorToInt(pos.x/boxSide) + (Mathf.FloorToInt(pos.y/boxSide) *5);

			if (bag [bagNumber] [index] == null) {
				if (newItem.invBig) {
					if (index < 10) {
						if (bag [bagNumber] [index + 5] == null) {
							bag [bagNumber] [index] = newItem;
							bag [bagNumber] [index + 5] = newItem;
							return true;
						}
					}
					if (index > 4) {
						if (bag [bagNumber] [index - 5] == null) {
							bag [bagNumber] [index] = newItem;
							bag [bagNumber] [index - 5] = newItem;
							return true;
						}
					} 
				} else {
					bag [bagNumber] [index] = newItem;
					return true;
				}
			} else {
				if (newItem.type == eItemType.socket) {
					if (bag [bagNumber] [index].canAddSocketItem) {
						itemControl.AddSocketItem (bag [bagNumber] [index], newItem);
						return true;
					}
				}
			}
		}

		// Row-major search of the current bag; a big item needs the slot below free too, so only
		// rows 0 and 1 can hold its top. Full bags advance bagNumber with wrap, adding arrays as
		// needed; after bagNumberMax full bags it returns false with bagNumber back at its start.
		for (int w = 0; w < bagNumberMax; w++) {
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < 5; j++) {
					if (bag [bagNumber] [i * 5 + j] == null) {
						if (newItem.invBig) {
							if (i < 2) {
								if (bag [bagNumber] [(i + 1) * 5 + j] == null) {
									bag [bagNumber] [i * 5 + j] = newItem;
									bag [bagNumber] [(i + 1) * 5 + j] = newItem;
									return true;
								}
							} 
						} else {
							bag [bagNumber] [i * 5 + j] = newItem;
							return true;
						}
					}
				}
			}
			bagNumber++;
			if (bagNumber == bagNumberMax) {
				bagNumber = 0;
			}
			if (bag.Count < bagNumber + 1) {
				bag.Add (new ItemClass[15]);
			}
		}
		return false;
	}

	/// <summary>
	/// Counts unidentified items in all bags, counting a big item once, at the top slot whose
	/// index+5 holds the same object.
	/// </summary>
	public int GetCountIdentify () {
		int count = 0;
		for (int w = 0; w < bag.Count; w++) {
			for (int i = 0; i < bag [w].Length; i++) {
				if (bag [w] [i] != null) {
					if (bag [w] [i].invBig) {
						if ((i < 10) && (bag [w] [i + 5] == bag [w] [i]) && !(bag [w] [i].identified)) {
							count++;
						}
					} else if (!(bag [w] [i].identified)) {
						count++;
					}
				}
			}
		}
		return count;
	}

	/// <summary>
	/// On repaint with the level ready and guiInfo entry 0 on, only durability warnings are drawn,
	/// even while the window is open; otherwise the open window is drawn.
	/// </summary>
	void OnGUI(){
		if (gameControl.LevelLoadingEvent.dungeonIsReadyToPlay && gameControl.guiInfo [0].on && Event.current.type == EventType.Repaint) {
			GUI.skin = guiSkinIblis;
			GUI.depth = 5;
			drawDurabilityWarning = false;
			for (int i = 0; i < durabilityItems.Length; i++) {
				// Equipped items with durability at or below 3 are tinted; at 1.5 and above they
				// get the damaged color, below that they pulse and raise the "Repair Item" label,
				// e.g. durability 1.2 pulses. Items with maxDurability 0 are skipped.
				if ((body [(int)durabilityItems [i].type] != null) && body [(int)durabilityItems [i].type].maxDurability > 0 && (body [(int)durabilityItems [i].type].durability <= 3f)) {
					if (body [(int)durabilityItems [i].type].durability >= 1.5f) {
						GUI.color = colorDurabilityDamaged;
					} else {
						// (sin + 2) / 3 moves alpha between 1/3 and 1.
						GUI.color = colorDurabilityHardDamaged * new Color (1, 1, 1, (Mathf.Sin (Time.time * 5) + 2) / 3);
						drawDurabilityWarning = true;
					}
					GUI.DrawTexture (rectDurabilityItem [i], durabilityItems [i].texture);
				}
			}
			if (drawDurabilityWarning) {
				GUI.skin.customStyles [7].fontSize = (int)(boxSide * 0.26f);
				GUI.color = colorDurabilityHardDamaged * new Color (1, 1, 1, (Mathf.Sin (Time.time * 5) + 2) / 3);
				GUI.Label (rectDurabilityWarning, "Repair Item", "bold_center");
			}
		} else if (guiActive) {
				
				GUI.skin = guiSkinIblis;
				GUI.depth = 5;

				// main wrap
				GUI.BeginGroup (rectWindow);
				GUI.color = Color.white;
				// Black fills the area below the bag, from 8 boxes down; the window texture covers
				// the top 8 boxes.
				GUI.DrawTexture (new Rect (0, 8 * boxSide, 5 * boxSide, 5 * boxSide), texBlack, ScaleMode.StretchToFill, true);
				GUI.DrawTexture (new Rect (0, 0, 5 * boxSide, 8 * boxSide), texWindow, ScaleMode.StretchToFill, true);
						
				GUI.DrawTexture (rectBagSwitch, texBagSwitchBt, ScaleMode.StretchToFill, true);
				GUI.DrawTexture (rectBagSwitch, texBagSwitchBG[bagNumberMax-3], ScaleMode.StretchToFill, true);
				// The button only works with more than one bag; it cycles bagNumber and creates
				// the array if the list is too short.
				if ((bagNumberMax > 1) && GUI.Button (rectBagSwitch, texBagSwitchSelect [bagNumber], "button")) {
					gameControl.SfxPlay(eUIsoundType.bagChange, eUIspeakerType.ambient, null);
					bagNumber += 1;
					if (bagNumber == bagNumberMax) {
						bagNumber = 0;
					}
					if (bag.Count < bagNumber + 1) {
						bag.Add (new ItemClass[15]);
					}
				}
				if (identifySkillReady) {
					if (GetCountIdentify () > 0) {
						// Brightness pulses between 0.75 and 1; the button toggles skill identify,
						// and shows the inactive texture when nothing is left to identify.
						float identifyPulse = ((Mathf.Sin (Time.time * 6) / 8) + 0.875f);
						GUI.color = new Color (identifyPulse, identifyPulse, identifyPulse, 1);
						if (identifyFromSkill) {
							if (GUI.Button (rectIdentify, texIdentifyOn, "button")) {
								identifyFromSkill = false;
								identifyMode = false;
							}
						} else {
							if (GUI.Button (rectIdentify, texIdentifyOff, "button")) {
								identifyFromSkill = true;
								identifyMode = true;
							}
						}
					} else {
						GUI.Button (rectIdentify, texIdentifyInactive, "button");
					}
				} else{
					// Cooldown frame, e.g. cooldown 10 s and 4 s elapsed gives stage 8; capped at
					// 19 so a late frame stays in range.
					float stage = (Time.time-identifySkillLastTime)/(playerControl.cooldownIdentify)*20;
					if(stage > 19){ stage = 19; }
					GUI.color = Color.white;
					GUI.DrawTexture(rectIdentify, texIdentifyStage[(int)stage]);
				}

				GUI.color = Color.white;
				if (gameControl.guiInfo [8].on) {
					texInteractAll = texSellAll;
					// Sell all: each item goes to the merchant and adds its sell value to gold;
					// nulling i+5 for big items keeps the lower half from being sold again.
					if (GUI.Button (rectInteractAll, texInteractAll, "button")) {
						for (int w = 0; w < bag.Count; w++) {
							for (int i = 0; i < bag [w].Length; i++) {
								if (bag [w] [i] != null) {
										merchantControl.Drop2Bag (bag [w] [i]);
										gold = Mathf.Clamp (gold + GetSellValue (bag [w] [i]), 0, maxGold);
										bag [w] [i].priceBuy = bag [w] [i].priceSell;
										bag [w] [i].priceGambler = bag [w] [i].priceSell;
										bag [w] [i].resold = true;
										gameControl.SfxPlay (eUIsoundType.tradeSell, eUIspeakerType.ambient, null);
										if (bag [w] [i].invBig) {
											bag [w] [i + 5] = null;
										}
										bag [w] [i] = null;
								}
							}
						}
					}
				}
				// Drop all runs only when guiInfo entries 8, 10 and 7 are all off; shift all and
				// craft all below remove only items the stash or crafting window accepted.
				if (!gameControl.guiInfo [8].on && !gameControl.guiInfo [10].on && !gameControl.guiInfo[7].on) {
					texInteractAll = texDropAll;
					if (GUI.Button (rectInteractAll, texInteractAll, "button")) {
						for (int w = 0; w < bag.Count; w++) {
							for (int i = 0; i < bag [w].Length; i++) {
								if (bag [w] [i] != null) {
									lootControl.addToFloor (bag [w] [i], playerControl.transform.position, false);
									if (bag [w] [i].invBig) {
										bag [w] [i + 5] = null;
									}
									bag [w] [i] = null;
								}
							}
						}
					}
				}
				if (gameControl.guiInfo[7].on) {
					texInteractAll = texShiftAll;
					if (GUI.Button (rectInteractAll, texInteractAll, "button")) {
						for (int w = 0; w < bag.Count; w++) {
							for (int i = 0; i < bag [w].Length; i++) {
								if (bag [w] [i] != null) {
									if (stashControl.Drop2Bag (bag [w] [i], Vector2.zero)) {
										if (bag [w] [i].invBig) {
											bag [w] [i + 5] = null;
										}
										bag [w] [i] = null;
									}
								}
							}
						}
					}
				}

				texInteractAll = texCraftAll;
				if (gameControl.guiInfo [10].on && GUI.Button (rectInteractAll, texInteractAll, "button")) {
					for (int w = 0; w < bag.Count; w++) {
						for (int i = 0; i < bag [w].Length; i++) {
							if (bag [w] [i] != null) {
								if (craftingControl.drop2Bag (bag [w] [i], Vector2.zero)) {
									if (bag [w] [i].invBig) {
										bag [w] [i + 5] = null;
									}
									bag [w] [i] = null;
								}
							}
						}
					}
				}


				// Draws the current bag: a big item once from its top slot as a two-box-tall tile,
				// with the unknown overlay centered; the quality-indexed frame uses the selected
				// variant for the pressed item.
				for (int i = 0; i < 15; i++) {
					if (bag [bagNumber] [i] != null) {
						if (bag [bagNumber] [i].invBig) {
							if ((i < 10) && (bag [bagNumber] [i + 5] == bag [bagNumber] [i])) {
								if (bag [bagNumber] [i] == mouseItem) {
									GUI.DrawTexture (new Rect (rectBag [i].x, rectBag [i].y, boxSide, boxSide *2), tradeControl.texSlotTypeBigSelected [(int)bag [bagNumber] [i].quality]);
								} else {
									GUI.DrawTexture (new Rect (rectBag [i].x, rectBag [i].y, boxSide, boxSide *2), tradeControl.texSlotTypeBig [(int)bag [bagNumber] [i].quality]);
								}
								GUI.DrawTexture (new Rect (rectBag [i].x, rectBag [i].y, boxSide, boxSide *2), bag [bagNumber] [i].icon);

								if (bag [bagNumber] [i].socketCount > 0) {
									DrawSockets (bag [bagNumber] [i], true, new Rect (rectBag [i].x, rectBag [i].y, boxSide, boxSide * 2), mouseItemIsSocketItem);
								}

								if (!bag [bagNumber] [i].identified) {
									GUI.DrawTexture (new Rect (rectBag [i].x, rectBag [i].y + boxSide / 2, boxSide, boxSide), tradeControl.texUnknown);
								}
							}
						} else {
							if (bag [bagNumber] [i] == mouseItem) {
								GUI.DrawTexture (rectBag [i], tradeControl.texSlotTypeSelected [(int)bag [bagNumber] [i].quality]);
							} else {
								GUI.DrawTexture (rectBag [i], tradeControl.texSlotType [(int)bag [bagNumber] [i].quality]);
							}
							GUI.DrawTexture (rectBag [i], bag [bagNumber] [i].icon);

							if (bag [bagNumber] [i].socketCount > 0) {
								DrawSockets (bag [bagNumber] [i], false, rectBag [i], mouseItemIsSocketItem);
							}

							if (!bag [bagNumber] [i].identified) {
								GUI.DrawTexture (new Rect (rectBag [i].x, rectBag [i].y, boxSide, boxSide), tradeControl.texUnknown);
							}
						}


					}
				}

				// Body indices 4 to 7 use tall frames; a small item in one is drawn one box high
				// and offset half a box down to center it.
				for (int i = 0; i < body.Length; i++) {
					if (body [i] != null) {
						if (i > 3 && i < 8) {
							if (body [i] == mouseItem) {
								GUI.DrawTexture (rectBody [i], tradeControl.texSlotTypeBigSelected [(int)body [i].quality]);
							} else {
								GUI.DrawTexture (rectBody [i], tradeControl.texSlotTypeBig [(int)body [i].quality]);
							}
						}  else {
							if (body [i] == mouseItem) {
								GUI.DrawTexture (rectBody [i], tradeControl.texSlotTypeSelected [(int)body [i].quality]);
							} else {
								GUI.DrawTexture (rectBody [i], tradeControl.texSlotType [(int)body [i].quality]);
							}
						}
						if (!body [i].invBig && i > 3 && i < 8) {
							GUI.DrawTexture (new Rect (rectBody [i].x, rectBody [i].y + boxSide / 2, boxSide, boxSide), body [i].icon);
							if (body [i].socketCount > 0) {
								DrawSockets (body [i], false, new Rect(rectBody [i].x, rectBody [i].y + boxSide / 2, boxSide, boxSide), false);
							}
						} else {
							GUI.DrawTexture (rectBody [i], body [i].icon);
							if (i > 3 && i < 8) {
								if (body [i].socketCount > 0) {
									DrawSockets (body [i], true, rectBody [i], false);
								}
							} else {
								if (body [i].socketCount > 0) {
									DrawSockets (body [i], false, rectBody [i], false);
								}
							}
						}

					}
				}



				// Gold is shown with group separators in the font size used for labels.
				GUI.skin.customStyles [7].fontSize = (int)(boxSide * 0.26f);

				GUI.color = new Color (0.8f, 0.8f, 0.8f);
				GUI.Label (rectBody [12], string.Format ("{0:n0}", gold), "bold_center");
					
				// The info button pulses when hints are on.
				if (!gameControl.gameSettings.showHints) {
					GUI.color = Color.white;
					GUI.DrawTexture (new Rect (4 * boxSide, 0, boxSide, boxSide), texBtInfo, ScaleMode.StretchToFill, true);
				} else {
					float identifyPulse = ((Mathf.Sin (Time.time * 5) + 2) / 3);
					GUI.color = new Color (identifyPulse, identifyPulse, identifyPulse, 1);
					GUI.DrawTexture (new Rect (4 * boxSide, 0, boxSide, boxSide), texBtInfoStrong, ScaleMode.StretchToFill, true);
				}
				GUI.color = Color.white;
				GUI.EndGroup ();

				//  if clicked Info
				if (infoActive) {
					// Drawn outside the group, so it uses screen coordinates: an 8-by-8-box
					// overlay at the top right.
					GUI.DrawTexture (new Rect (Screen.width - 8 * boxSide, 0, 8 * boxSide, 8 * boxSide), texInfo, ScaleMode.StretchToFill, true);
				}

				if (mouseDrag) {
					GUI.depth = 4;
					// The carried icon grows with distance from the press, capped at half a box:
					// boxSide 60 and distance 20 give factor 1.33, an 80-pixel small icon.
					float extraSize = Vector2.Distance (mousePosGUI (), initMousePos); ;
					extraSize = Mathf.Clamp (extraSize, 0, boxSide * 0.5f);
					float double_boxSide_factor = 1 + (extraSize / boxSide);
					GUI.color = Color.white;
					if (mouseItem.invBig) {
						Vector2 temp = mousePosGUI ();
						GUI.DrawTexture (new Rect (temp.x - boxSide / 2, mousePosGUI ().y - boxSide, boxSide * double_boxSide_factor, boxSide * 2 * double_boxSide_factor), mouseItem.icon);
					} else {

						Vector2 temp = mousePosGUI ();
						GUI.DrawTexture (new Rect (temp.x - boxSide / 2, mousePosGUI ().y - boxSide / 2, boxSide * double_boxSide_factor, boxSide * double_boxSide_factor), mouseItem.icon);

					} 
				}
		}
	}

	/// <summary>
	/// Its length sets the size of rectBody in InitGUI.
	/// </summary>
	static readonly string[] eInvBodyItemNames = System.Enum.GetNames(typeof(eInvBodyItem));

	public bool mouseItemIsSocketItem = false;
	/// <summary>
	/// Draws the socket frame for the item's socket count, then each inserted gem or rune at half
	/// box size at the offset from the placement table. The frame pulses when pulse is set and
	/// sockets are free. Requires socketCount of at least 1.
	/// </summary>
	public void DrawSockets(ItemClass item, bool isBig, Rect rectSlot, bool pulse){
		if (pulse && (item.socketCount > item.insertedSocketItem.Count)) {
			GUI.color = new Color (1, 1, 1, ((Mathf.Sin (Time.time * 6) + 2) / 3));
		} else {
			GUI.color = Color.white;
		}
		if (isBig) {
			GUI.DrawTexture (rectSlot, tradeControl.texSocketBig [item.socketCount - 1]);
			GUI.color = Color.white;
			for (int index = 0; (index < item.insertedSocketItem.Count); index++) {
				if (item.insertedSocketItem [index].type == eSocketType.gem) {
					GUI.DrawTexture (new Rect (rectSlot.x + socketPlacementBig [item.socketCount-1].pos[index].x*boxSide, rectSlot.y + socketPlacementBig [item.socketCount-1].pos[index].y*boxSide, boxSide*0.5f, boxSide*0.5f), gemTex [(int)item.insertedSocketItem [index].gemType].tex [(int)item.insertedSocketItem [index].quality]);
				} else if (item.insertedSocketItem [index].type == eSocketType.rune) {
					GUI.DrawTexture (new Rect (rectSlot.x + socketPlacementBig [item.socketCount-1].pos[index].x*boxSide, rectSlot.y + socketPlacementBig [item.socketCount-1].pos[index].y*boxSide, boxSide*0.5f, boxSide*0.5f), runeTex [(int)item.insertedSocketItem [index].runeType]);
				}
			}
		} else {
			GUI.DrawTexture (rectSlot, tradeControl.texSocketSmall [item.socketCount - 1]);
			GUI.color = Color.white;
			for (int index = 0; (index < item.insertedSocketItem.Count); index++) {
				if (item.insertedSocketItem [index].type == eSocketType.gem) {
					GUI.DrawTexture (new Rect (rectSlot.x + socketPlacementSmall [item.socketCount-1].pos[index].x*boxSide, rectSlot.y + socketPlacementSmall [item.socketCount-1].pos[index].y*boxSide, boxSide*0.5f, boxSide*0.5f), gemTex [(int)item.insertedSocketItem [index].gemType].tex [(int)item.insertedSocketItem [index].quality]);
				} else if (item.insertedSocketItem [index].type == eSocketType.rune) {
					GUI.DrawTexture (new Rect (rectSlot.x + socketPlacementSmall [item.socketCount-1].pos[index].x*boxSide, rectSlot.y + socketPlacementSmall [item.socketCount-1].pos[index].y*boxSide, boxSide*0.5f, boxSide*0.5f), runeTex [(int)item.insertedSocketItem [index].runeType]);
				}
			}
		}
		GUI.color = Color.white;
	}

	/// <summary>
	/// Identified items sell for priceSell, others for priceUnidentified.
	/// </summary>
	int GetSellValue(ItemClass newItem){
		int ret = newItem.priceUnidentified;
		if (newItem.identified) {
			ret = newItem.priceSell;
		} 
		return ret;
	}

	public void Initialize(){
		
		// Loads every set asset under Resources "Data/SetData" and gives each an empty equipped-ID
		// list.
		SetItemClass[] setItemData = Resources.LoadAll<SetItemClass>("Data/SetData");
		equipedSets = new structEquipedSets[setItemData.Length];
		for (int i = 0; i < equipedSets.Length; i++) {
			equipedSets [i] = new structEquipedSets () {
				set = setItemData [i],
				setItemID = new List<string>()
			};
		}
		makeDamDurFactor = 0.02f;
		getDamDurFactor = 1.5f;

		// The controllers must be found before InitGUI, which reads gameControl.boxSideDiv.
		playerControl = InstanceFinder.Find<Player_Control> ();
		gameControl = InstanceFinder.Find<Game_Control> ();
		infoControl = InstanceFinder.Find<item_info> ();
		lootControl = InstanceFinder.Find<floorLoot> ();
		tradeControl = InstanceFinder.Find<trade_control> ();
		statControl = InstanceFinder.Find<playerStats> ();
		stashControl = InstanceFinder.Find<GUI_stash> ();
		merchantControl = InstanceFinder.Find<GUI_merchant> ();
		craftingControl = InstanceFinder.Find<GUI_crafting> ();
		itemControl = InstanceFinder.Find<item_control> ();
		bag = new List<ItemClass[]>();
		for (int i = 0; i < 6; i++) {
			bag.Add (new ItemClass[15]);
		}
		bagNumber = 0;
		bagNumberMax = 3;
			texInteractAll = texDropAll;
		body = new ItemClass[12];
		InitGUI ();
		mouseDownInfo = gameControl.mouseDownDurationForInfo;
		mouseDownCompare = gameControl.mouseDownDurationForCompare;
		identifySkillReady = true;
		maxGold = gameControl.basePlayerStats.maxGold;
	}

	/// <summary>
	/// Matches sets by reference to item.setData; the Contains check means two copies of the same
	/// piece count once.
	/// </summary>
	public void AddSetItem(ItemClass item){
		for (int i = 0; i < equipedSets.Length; i++) {
			if (item.setData == equipedSets [i].set && !equipedSets [i].setItemID.Contains (item.setItemID)) {
				equipedSets [i].setItemID.Add (item.setItemID);
			}
		}
	}

	public void RemoveSetItem(ItemClass item){
		for (int i = 0; i < equipedSets.Length; i++) {
			if (item.setData == equipedSets [i].set && equipedSets [i].setItemID.Contains (item.setItemID)) {
				equipedSets [i].setItemID.Remove (item.setItemID);
			}
		}
	}

	/// <summary>
	/// For each set with two or more pieces equipped, adds copies of bonusProp entries 0 to
	/// count-1, plus the last entry when every piece is on. E.g. 5 bonuses and 4 of 4 pieces give
	/// entries 0 to 3 and 4. bonusProp needs at least as many entries as pieces equipped.
	/// </summary>
	public List<PropertyClassNew> GetSetProperties(){
		List<PropertyClassNew> setProps = new List<PropertyClassNew> ();
		for (int i = 0; i < equipedSets.Length; i++) {
			int equipedCount = equipedSets [i].setItemID.Count;
			if (equipedCount > 1) {
				for (int j = 0; j < equipedCount; j++) {
					PropertyClassNew prop = new PropertyClassNew ();
					prop.execMode = equipedSets [i].set.bonusProp [j].property.execMode;
					prop.modType = equipedSets [i].set.bonusProp [j].property.modType;
					prop.totalComponent = equipedSets [i].set.bonusProp [j].property.totalComponent;
					prop.value = equipedSets [i].set.bonusProp [j].value;
					setProps.Add (prop);
				}
				if (equipedCount == equipedSets [i].set.items.Count) {
					int lastBonus = equipedSets [i].set.bonusProp.Count - 1;
					PropertyClassNew fullSetProp = new PropertyClassNew ();
					fullSetProp.execMode = equipedSets [i].set.bonusProp [lastBonus].property.execMode;
					fullSetProp.modType = equipedSets [i].set.bonusProp [lastBonus].property.modType;
					fullSetProp.totalComponent = equipedSets [i].set.bonusProp [lastBonus].property.totalComponent;
					fullSetProp.value = equipedSets [i].set.bonusProp [lastBonus].value;
					setProps.Add (fullSetProp);
				}
			}
		}
		return setProps;
	}

	/// <summary>
	/// Does nothing in arena mode. Damage taken wears each listed slot by damageFactor * 1.5 *
	/// weight * (1 - durabilityFactor/100), capped at 0.1 per call: 0.2 * 1.5 * 0.5 * 0.8 = 0.12
	/// becomes 0.1. Otherwise the weapon used loses 0.02 * weaponFactor.
	/// </summary>
	public void UpdateDurability(eAttackMode attackMode, float damageFactor = 0, float weaponFactor = 1){
		if (gameControl.gameSettings.arcadeMode == eArcadeMode.arena) {
			return;
		}
		if (damageFactor > 0) {
			for (int i = 0; i < durabilityItems.Length; i++) {
				int slot = (int)durabilityItems [i].type;
				if (body [slot] != null && body [slot].maxDurability > 0) {
					float durabilityLoss = damageFactor * getDamDurFactor * durabilityItems [i].damageWeight * (1 - playerControl.durabilityFactor / 100f);
					if (durabilityLoss > 0.1f) {
						durabilityLoss = 0.1f;
					}
					body [slot].durability -= durabilityLoss;
					// Below 1 durability the item is removed from the body and from playerControl,
					// and is not kept.
					if (body [slot].durability < 1) {
						gameControl.SfxPlay (eUIsoundType.durabilityBroken, eUIspeakerType.ambient, null);
						playerControl.RemoveItem (body [slot], true);
						body [slot] = null;
					}
				}
			}
		} else {
			int weaponSlot = (int)eInvBodyItem.melee;
			if (attackMode == eAttackMode.ranged) {
				weaponSlot = (int)eInvBodyItem.ranged;
			}
			if (body [weaponSlot] != null && body [weaponSlot].maxDurability > 0) {
				body [weaponSlot].durability -= makeDamDurFactor * weaponFactor;
				if (body [weaponSlot].durability < 1) {
					gameControl.SfxPlay (eUIsoundType.durabilityBroken, eUIspeakerType.ambient, null);
					playerControl.RemoveItem (body [weaponSlot], true);
					body [weaponSlot] = null;
				}
			}
		}
	}

	/// <summary>
	/// Unequips every item that no longer passes checkItem, moving it to the bags or, if they are
	/// full, to the floor.
	/// </summary>
	public void CheckEquipRequirements(){
		for (int i = 0; i < body.Length; i++) {
			ItemClass item = body [i];
			if (item != null && !playerControl.checkItem (item)) {
				body [i] = null;
				playerControl.RemoveItem (item, true);
				if (!Drop2Bag (item)) {
					lootControl.addToFloor (item, playerControl.transform.position, false);
				}
				gameControl.SfxPlay (eUIsoundType.user, eUIspeakerType.item, item.sfxDrop);
			}
		}
	}

	void InitGUI(){
		// E.g. height 1080 with boxSideDiv 18 gives 60-pixel boxes.
		boxSide = Screen.height / gameControl.boxSideDiv;
					
		// Durability rectangles are measured from the right edge of the screen in box units.
		rectDurabilityWarning = new Rect (Screen.width-posDurabilityWarning.x*boxSide, posDurabilityWarning.y*boxSide, 2*boxSide, 0.5f*boxSide);
		rectDurabilityItem = new Rect[durabilityItems.Length];
		rectDurabilityItem [0] = new Rect (Screen.width - durabilityItems [0].pos.x * boxSide, durabilityItems [0].pos.y * boxSide, durabilityItemSize * boxSide, durabilityItemSize * boxSide);
		rectDurabilityItem [1] = new Rect (Screen.width - durabilityItems [1].pos.x * boxSide, durabilityItems [1].pos.y * boxSide, durabilityItemSize * boxSide, durabilityItemSize * boxSide);
		rectDurabilityItem [2] = new Rect (Screen.width - durabilityItems [2].pos.x * boxSide, durabilityItems [2].pos.y * boxSide, durabilityItemSize * boxSide, durabilityItemSize * boxSide);
		rectDurabilityItem [3] = new Rect (Screen.width - durabilityItems [3].pos.x * boxSide, durabilityItems [3].pos.y * boxSide, durabilityItemSize * boxSide, durabilityItemSize * boxSide);
		rectDurabilityItem [4] = new Rect (Screen.width - durabilityItems [4].pos.x * boxSide, durabilityItems [4].pos.y * boxSide, durabilityItemSize * boxSide, durabilityItemSize * boxSide);
		rectDurabilityItem [5] = new Rect (Screen.width - durabilityItems [5].pos.x * boxSide, durabilityItems [5].pos.y * boxSide, durabilityItemSize * boxSide, durabilityItemSize * boxSide);
		rectDurabilityItem [6] = new Rect (Screen.width - durabilityItems [6].pos.x * boxSide, durabilityItems [6].pos.y * boxSide, durabilityItemSize * boxSide, durabilityItemSize * boxSide);

		rectCover = new Rect (Screen.width - 5 * boxSide, 8 * boxSide, 5 * boxSide, 5 * boxSide);
		rectWindow = new Rect (Screen.width - 5 * boxSide, 0, 5 * boxSide, Screen.height);
		rectWinBody = new Rect (Screen.width - 5 * boxSide, 0, 5 * boxSide, 5 * boxSide);
		rectWinBag = new Rect (Screen.width - 5 * boxSide, 5 * boxSide, 5 * boxSide, 3 * boxSide);
		// These and the rectangles below are drawn inside GUI.BeginGroup(rectWindow), so they are
		// relative to the window's left edge.
		rectBagSwitch = new Rect (posBagSwitch.x * boxSide, posBagSwitch.y * boxSide, posBagSwitch.width * boxSide, posBagSwitch.height * boxSide);
		rectIdentify = new Rect (posIdentify.x * boxSide, posIdentify.y * boxSide, posIdentify.width * boxSide, posIdentify.height * boxSide);
		rectInteractAll = new Rect (posInteractAll.x * boxSide, posInteractAll.y * boxSide, posInteractAll.width * boxSide, posInteractAll.height * boxSide);

		rectBag = new Rect[15];
		for (int row = 0; row < 3; row++) {
			for (int col = 0; col < 5; col++) {
				// Bag rows start 5 boxes down, below the equipment area.
				rectBag [(row * 5) + col] = new Rect (col * boxSide, (row + 5) * boxSide, boxSide, boxSide);
			}
		}

		rectBody = new Rect[eInvBodyItemNames.Length];
		rectBody [(int)eInvBodyItem.relic] = new Rect (posRelic.x * boxSide, posRelic.y * boxSide, posRelic.width * boxSide, posRelic.height * boxSide);
		rectBody [(int)eInvBodyItem.amulet] = new Rect (posAmulet.x * boxSide, posAmulet.y * boxSide, posAmulet.width * boxSide, posAmulet.height * boxSide);
		rectBody [(int)eInvBodyItem.helm] = new Rect (posHelm.x * boxSide, posHelm.y * boxSide, posHelm.width * boxSide, posHelm.height * boxSide);
		rectBody [(int)eInvBodyItem.potion] = new Rect (posPotion.x * boxSide, posPotion.y * boxSide, posPotion.width * boxSide, posPotion.height * boxSide);
		rectBody [(int)eInvBodyItem.ranged] = new Rect (posRanged.x * boxSide, posRanged.y * boxSide, posRanged.width * boxSide, posRanged.height * boxSide);
		rectBody [(int)eInvBodyItem.melee] = new Rect (posMelee.x * boxSide, posMelee.y * boxSide, posMelee.width * boxSide, posMelee.height * boxSide);
		rectBody [(int)eInvBodyItem.armor] = new Rect (posArmor.x * boxSide, posArmor.y * boxSide, posArmor.width * boxSide, posArmor.height * boxSide);
		rectBody [(int)eInvBodyItem.shield] = new Rect (posShield.x * boxSide, posShield.y * boxSide, posShield.width * boxSide, posShield.height * boxSide);
		rectBody [(int)eInvBodyItem.gloves] = new Rect (posGloves.x * boxSide, posGloves.y * boxSide, posGloves.width * boxSide, posGloves.height * boxSide);
		rectBody [(int)eInvBodyItem.ringLeft] = new Rect (posRingLeft.x * boxSide, posRingLeft.y * boxSide, posRingLeft.width * boxSide, posRingLeft.height * boxSide);
		rectBody [(int)eInvBodyItem.boots] = new Rect (posBoots.x * boxSide, posBoots.y * boxSide, posBoots.width * boxSide, posBoots.height * boxSide);
		rectBody [(int)eInvBodyItem.ringRight] = new Rect (posRingRight.x * boxSide, posRingRight.y * boxSide, posRingRight.width * boxSide, posRingRight.height * boxSide);
		rectBody [(int)eInvBodyItem.gold] = new Rect (posGold.x * boxSide, posGold.y * boxSide, boxSide * posGold.width, boxSide * posGold.height);

	}

}
