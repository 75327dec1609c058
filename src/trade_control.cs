/*
 * Runs a loot window that shows the floor items held by floorLoot in pages of 30 slots and lets
 * the player move them into the inventory. Initialize finds the other controllers and builds the
 * layout. EnableGUI opens the window, and FillBag rebuilds the pages from the floor list, passing
 * the items through the quality filters and a sort. Update is a per-frame mouse state machine: a
 * press on a slot selects an item, holding it opens the info view and then the compare view,
 * moving it starts a drag, and releasing far enough away loots the item while a short release puts
 * it back. OnGUI draws the window, and its Loot All button sweeps gold first and then every other
 * item. A large item fills two stacked slots, index i and i+5, in the same page array.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class trade_control : MonoBehaviour
{
	public Texture2D texWindow;
	public Texture2D texSlots;
	public Texture2D texPrevious;
	public Texture2D texNext;
	public Texture2D texUnseen;
	public Texture2D texUnknown;
	/// <summary>
	/// Indexed by the integer value of an item's quality. The Big variants span two-slot items, and
	/// the Selected variants mark the item currently under the mouse.
	/// </summary>
	public Texture2D[] texSlotType;
	public Texture2D[] texSlotTypeBig;
	public Texture2D[] texSlotTypeSelected;
	public Texture2D[] texSlotTypeBigSelected;
	public Texture2D[] texSocketSmall;
	public Texture2D[] texSocketBig;
	public Texture2D texBtInfo;
	public Texture2D texBtInfoStrong;
	public Texture2D texBtLootAll;
	public Texture2D texBtFilterWhiteOff;
	public Texture2D texBtFilterBlueOff;
	public Texture2D texBtFilterWhiteOn;
	public Texture2D texBtFilterBlueOn;
	public Texture2D texInfo;
	public Texture2D texHintSwipe;
	public Texture2D texBlack;
	public Color colorHeader;
	/// <summary>
	/// Set when the info button in the top-left square is pressed. While it is set, Update ignores
	/// all other input and OnGUI shows the help overlay until the button is released.
	/// </summary>
	bool infoActive = false;
	public bool guiActive = false;
	public bool mouseDrag = false;
	Vector2 initMousePos;
	/// <summary>
	/// Item pressed or being dragged. OnGUI draws its slot with the selected texture and, during a
	/// drag, draws its icon under the cursor.
	/// </summary>
	ItemClass mouseItem = null;
	/// <summary>
	/// True from a press on an occupied slot until either a drag starts or the button is released.
	/// </summary>
	bool mouseDownBag = false;
	/// <summary>
	/// Public. While true, Update only waits for the next left-button release and then clears the
	/// flag, so the whole click is swallowed.
	/// </summary>
	public bool waitMouseUp = false;
	/// <summary>
	/// Side of one grid square in pixels, set in InitGUI from the screen height. All rects, slot
	/// indices and drag thresholds scale with it.
	/// </summary>
	float boxSide = 0;

	public Rect rectWindow;
	Rect rectCover;
	Rect rectSlots;
	Rect rectHeader;
	Rect rectWinBag;
	Rect rectPrev, rectNext;
    Rect rectFunctionCenter;
    Rect rectFilterWhite, rectFilterBlue;
	Rect[] rectBag;
	Rect rectHintSwipe;
	public Rect posHintSwipe;
	bool filterWhite = true;
	bool filterBlue = true;

	/// <summary>
	/// Press time. The hold durations below are copied from Game_Control in Initialize; after them
	/// the info view and then the compare view open.
	/// </summary>
	float mouseDownStart;
    bool waitForMouseDownInfo = false;
	float mouseDownInfo;
    bool waitForMouseDownCompare = false;
	float mouseDownCompare;

	float hintSwipeTimeStart;

	/// <summary>
	/// Pages of the loot grid: each array has 30 cells, 5 columns by 6 rows, and page is the index
	/// of the page shown.
	/// </summary>
	struct structBag
	{
		public int page;
		public List<ItemClass[]> bag;
	}

	structBag loot;
	/// <summary>
	/// Scratch list that FillBag rebuilds from the floor items that pass the filters, then sorts
	/// and splits into pages.
	/// </summary>
	List<ItemClass> lootItems;

	floorLoot lootControl;
	item_info infoControl;
	GUI_Inventory inventoryControl;
	Game_Control gameControl;
    public Player_Control playerControl;
    public GUISkin guiSkinIblis = null;

	/// <summary>
	/// Must run before Update or OnGUI use the window. gameControl has to be found before InitGUI
	/// runs, because InitGUI reads boxSideDiv from it.
	/// </summary>
	public void Initialize()
	{
		playerControl = InstanceFinder.Find<Player_Control>();
		lootControl = InstanceFinder.Find<floorLoot>();
		infoControl = InstanceFinder.Find<item_info>();
		inventoryControl = InstanceFinder.Find<GUI_Inventory>();
		gameControl = InstanceFinder.Find<Game_Control>();

		// Created here because FillBag clears and refills both lists, so they must exist before
		// the first FillBag.
		loot.bag = new List<ItemClass[]>();
		lootItems = new List<ItemClass>();

		// Thirty slot rects, one per cell of a page, filled by InitGUI.
		rectBag = new Rect[30];
		InitGUI();

		mouseDownInfo = gameControl.mouseDownDurationForInfo;
		mouseDownCompare = gameControl.mouseDownDurationForCompare;
	}

	void Update()
	{
		// Runs only while guiActive. Input is handled in priority order: a pending release, the
		// help overlay, an ongoing press or drag, and finally a new press.
		if (guiActive)
		{
			if (waitMouseUp)
			{
				if (Input.GetMouseButtonUp(0))
				{
					waitMouseUp = false;
				}
				return;
			}
			if (infoActive)
			{
				if (Input.GetMouseButtonUp(0))
				{
					infoActive = false;
				}
				return;
			}

			if (mouseDownBag || mouseDrag)
			{
				if (mouseDownBag)
				{
					// too long mousedown
                    if (waitForMouseDownInfo && Time.time - mouseDownStart > mouseDownInfo)
                    {
                        // The two flags make each stage fire once per press: info first, then
                        // compare once the longer hold is reached.
                        waitForMouseDownInfo = false;
                        waitForMouseDownCompare = true;
                        infoControl.ShowItemInfo(mouseItem, eItemFrom.loot, false);
                        infoControl.toggleInfo(true);
                    }
                    if (waitForMouseDownCompare && Time.time - mouseDownStart > mouseDownCompare)
                    {
                        waitForMouseDownCompare = false;
                        infoControl.ShowItemInfo(mouseItem, eItemFrom.loot, true);
                        infoControl.toggleInfo(true);
                    }

					// mouse arrives to drag distance
					if (Vector2.Distance(initMousePos, MousePosGUI())  > boxSide * 0.3f)
					{
						// Moving more than 0.3 of a slot from the press point turns the press into
						// a drag. The item leaves its cell now and comes back through Drop2Bag if
						// it is not looted.
						infoControl.toggleInfo(false);
						// remove from bag and start dragging
						Vector2 newInitPos = new Vector2(initMousePos.x, initMousePos.y - 2 * boxSide);

						// Same cell mapping as in the press branch, so the cell emptied is the one
						// that was pressed.
						int bagPos = Mathf.FloorToInt(newInitPos.x / boxSide) + Mathf.FloorToInt(newInitPos.y / boxSide) * 5;


						gameControl.SfxPlay(eUIsoundType.itemPickup, eUIspeakerType.ambient);
						loot.bag[loot.page][bagPos] = null;

						// A large item fills the pressed cell and the one above or below it, so
						// its other half is cleared too. For index 12 the code checks cell 7 first
						// and then cell 17.
						if (mouseItem.invBig)
						{
							if (bagPos > 4 && loot.bag[loot.page][bagPos-5] == mouseItem)
							{
								loot.bag[loot.page][bagPos - 5] = null;
							}
							else if (bagPos < 30 && loot.bag[loot.page][bagPos + 5] == mouseItem)
							{
								loot.bag[loot.page][bagPos + 5] = null;
							}
						}

						mouseDrag = true;
						mouseDownBag = false;
					}
				}


				// mouse down and moving - dropping in equipment or inventory
				if (Input.GetMouseButtonUp(0))
				{
					// mouse up after drageing
					if (mouseDrag)
					{
						// check for drop to bag
						if (Vector2.Distance(initMousePos, MousePosGUI()) > boxSide * 0.5f)
						{
							// A release more than half a slot from the press point counts as
							// taking the item. A shorter release puts it back in its own cell,
							// because initMousePos still points there.
							if (mouseItem.type == eItemType.gold)
							{
								// Gold goes to the purse only while it is below the cap; at the
								// cap the gold returns to the bag.
								if (inventoryControl.gold < inventoryControl.maxGold)
								{
									LootGold(mouseItem);
								}
								else
								{
									Drop2Bag(mouseItem, initMousePos);
									gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.item, mouseItem.sfxDrop);
								}
							}
							else
							{
								if (!LootItem(mouseItem))
								{
									// if i didn't loot item and he didn't fit return it to loot bag
									gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient);
									Drop2Bag(mouseItem, initMousePos);
								}
							}
						}
						else
						{
							Drop2Bag(mouseItem, initMousePos);
							gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.item, mouseItem.sfxDrop);
						}

						// Both drag outcomes end here: the info view closes and the drag state is
						// reset.
						infoControl.toggleInfo(false);
						mouseDrag = false;
						mouseItem = null;
					}
					// new item info - too long mousedown
					else if (mouseItem != null)
					{
						// A release before any drag opens the info view for the pressed item, even
						// if the hold timers have not fired.
						infoControl.ShowItemInfo(mouseItem, eItemFrom.loot, false);
						infoControl.toggleInfo(true);
					}

					mouseDownBag = false;
				}
			}
			else if (Input.GetMouseButtonDown(0))
			{
				// The top-left square is the info button. Pressing it opens the help overlay and
				// drops any selection.
				Rect rectInfo = new Rect(0, 0, boxSide, boxSide);

				if (rectInfo.Contains(MousePosGUI()))
				{
					infoActive = true;
					infoControl.toggleInfo(false);
					mouseItem = null;
				}
				else
				{
                    // new pottential action
					mouseDownStart = Time.time;
                    // The hold timer starts for every press outside the info button. Only a press
                    // on an occupied cell sets mouseDownBag, so the timer matters only there.
                    waitForMouseDownInfo = true;

					initMousePos = MousePosGUI();
                    if (rectWinBag.Contains(initMousePos))
					{
						// clicked on active bag
						Vector2 newInitPos = new Vector2(initMousePos.x, initMousePos.y - 2 * boxSide);

						// Cell index from the click: subtract the two header rows, then take the
						// column plus the row times five. With boxSide 100, a click at (250, 430)
						// gives column 2, row 2, index 12.
						int bagPos = Mathf.FloorToInt(newInitPos.x / boxSide) + Mathf.FloorToInt(newInitPos.y / boxSide) * 5;


						// If no page exists yet, as with an empty floor list, or the cell is
						// empty, nothing is selected.
						if (loot.bag.Count < loot.page + 1
							|| loot.bag[loot.page][bagPos] == null)
						{
							mouseItem = null;
							infoControl.toggleInfo(false);
							return;
						}


						ItemClass curItem = loot.bag[loot.page][bagPos];
						mouseItem = curItem;
						mouseDownBag = true;
					}
					else if (inventoryControl.rectWindow.Contains(initMousePos) == false
					         && rectWindow.Contains(initMousePos) == false)
					{
						// close this window
						// if player clicked on minimap or praydoll
						gameControl.setGUI(eGuiMode.trade, false);
						gameControl.setGUI(eGuiMode.inventory, false);
						infoControl.toggleInfo(false);
						// AutoSave
						if(gameControl.dungeon.type == eLevelType.hub)
						{
							gameControl.SaveGame();
						}
					}
					else
					{
						// A click inside either window but outside the bag, such as on the header
						// buttons, only clears the selection.
						mouseItem = null;
					}
				}
			}
		}
	}

	/// <summary>
	/// Converts Input.mousePosition, whose y grows upward from the bottom, into GUI coordinates,
	/// whose y grows downward from the top, so it matches the rects built in InitGUI.
	/// </summary>
	Vector2 MousePosGUI()
	{
		Vector3 mousePos = Input.mousePosition;
		return (new Vector2(mousePos.x, Screen.height - Input.mousePosition.y));
	}

	/// <summary>
	/// Adds gold to the inventory purse, clamped to maxGold. It takes the optional dragged item
	/// first, then every gold item on every page, removing each one taken from the floor. With 950
	/// gold, a cap of 1000 and a pile worth 120, the purse becomes 1000 and the pile is still
	/// removed.
	/// </summary>
	void LootGold(ItemClass newItem = null)
	{
		if (inventoryControl.gold >= inventoryControl.maxGold)
		{
			// you are Rolex Man - cannot carry any more gold, leave.
			return;
		}

		bool lootExists = false;

		if (newItem != null)
		{
			if (newItem.type == eItemType.gold)
			{
				if (inventoryControl.gold < inventoryControl.maxGold)
				{
					inventoryControl.gold = Mathf.Clamp(inventoryControl.gold + newItem.priceSell, 0, inventoryControl.maxGold);
					lootControl.removeFromFloor(newItem);
					gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.item, newItem.sfxDrop);
				}
			}
		}

		// Only gold found in the pages sets lootExists, so the sell sound and the page rebuild
		// happen in that case alone.
		for (int i = 0; i < loot.bag.Count; i++)
		{
			for (int j = 0; j < 30; j++)
			{
				if (loot.bag[i][j] != null)
				{
					if (loot.bag[i][j].type == eItemType.gold)
					{
						// found gold
						if (inventoryControl.gold < inventoryControl.maxGold)
						{
							lootExists = true;
							inventoryControl.gold = Mathf.Clamp(inventoryControl.gold + loot.bag[i][j].priceSell, 0, inventoryControl.maxGold);

							lootControl.removeFromFloor(loot.bag[i][j]);
							loot.bag[i][j] = null;
						}
						else
						{
							break;
						}
					}
				}
			}
		}

		if (lootExists)
		{
			gameControl.SfxPlay(eUIsoundType.tradeSell, eUIspeakerType.ambient);
			// Taking gold empties cells, so the pages are rebuilt from the floor list starting at
			// the first page.
			loot.page = 0;
			if (lootControl.floorItems.Count > 0)
			{
				FillBag();
			}
		}
	}


	/// <summary>
	/// Moves a non-gold item into the inventory and removes it from the floor only if it was
	/// placed. The return value tells the caller whether to clear the cell; gold always returns
	/// false here. silent suppresses the drop sound, which lets Loot All play one sound for the
	/// whole batch.
	/// </summary>
	bool LootItem(ItemClass newItem, bool silent = false)
	{
		bool lootExists = false;

		if (newItem.type != eItemType.gold)
		{
			if (playerControl.checkItem(newItem))	// player don't have item with this name
			{
				ItemClass oldItem = inventoryControl.Drop2Body(newItem);

				if (oldItem != null)
				{
					// put old item in bag
					inventoryControl.Drop2Body(oldItem);

					// put new item on old place
					if (inventoryControl.Drop2Bag(newItem, Vector2.zero))
					{
						lootExists = true;
					}
				}
				else
				{
					// equip item with his own sfx
					playerControl.AddItem(newItem, true);
					lootExists = true;
				}
			}
			else
			{
				// When checkItem is false, the item goes straight to the inventory bag, and it
				// counts as looted only if Drop2Bag there succeeds.
				if (inventoryControl.Drop2Bag(newItem, Vector2.zero))
				{
					lootExists = true;
				}
			}

			if (lootExists)
			{
				lootControl.removeFromFloor(newItem);
			}
			
			// The drop sound plays whether or not the item was placed.
			if (!silent)
			{
				gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.item, newItem.sfxDrop);
			}
		}
		return lootExists;
	}

	/// <summary>
	/// Puts an item into the current page at the cell under a GUI position and reports success. A
	/// non-positive coordinate, an occupied cell, or a large item with no free cell above or below
	/// leaves the bag unchanged and returns false. A large item tries the cell above (dropPos - 5)
	/// first, then the one below.
	/// </summary>
	bool Drop2Bag(ItemClass newItem, Vector2 pos)
	{
		if (newItem == null)
		{
			return false;
		}
		if (pos.x > 0 && pos.y > 0)
		{
			// Same mapping as in Update: the two header rows are removed before the cell is
			// computed.
			pos.y = pos.y - boxSide * 2;

			int dropPos = Mathf.FloorToInt(pos.x / boxSide) + Mathf.FloorToInt(pos.y / boxSide) * 5;

			if (loot.bag[loot.page][dropPos] == null)
			{
				if (newItem.invBig)
				{
					if (dropPos > 4)
					{
						if (loot.bag[loot.page][dropPos - 5] == null)
						{
							loot.bag[loot.page][dropPos] = newItem;
							loot.bag[loot.page][dropPos - 5] = newItem;
							return true;
						}
					}
					if (dropPos < 25)
					{
						if (loot.bag[loot.page][dropPos + 5] == null)
						{
							loot.bag[loot.page][dropPos] = newItem;
							loot.bag[loot.page][dropPos + 5] = newItem;
							return true;
						}
					}
				}
				else
				{
					loot.bag[loot.page][dropPos] = newItem;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Opens the window on the first page, rebuilds the pages and restarts the swipe hint timer; it
	/// also opens the inventory window when its guiInfo entry is off. FillBag returns early while
	/// guiActive is false, so it rebuilds here only if guiActive is already true by then.
	/// </summary>
	public void EnableGUI()
	{
		loot.page = 0;
		gameControl.setGUI(eGuiMode.trade, true);
		FillBag();

		// show inventory when guiInfo is off
		if (gameControl.guiInfo[(int)eGuiMode.inventory].on == false)
		{
			gameControl.setGUI(eGuiMode.inventory, true);
		}

		hintSwipeTimeStart = Time.time;
	}

	void OnGUI()
	{
		if (guiActive)
		{
			GUI.depth = 5;
			GUI.skin = guiSkinIblis;
            GUI.color = Color.white;

			// Order matters because later draws cover earlier ones: the cover, slots and header
			// come first, and the dragged icon comes last.
			GUI.DrawTexture(rectCover, texBlack);

			GUI.DrawTexture(rectSlots, texSlots);
			GUI.DrawTexture(rectHeader, texWindow);

            // Loot All takes gold first through LootGold, then every remaining item on every page,
            // clearing the cells of each one taken. A large item is met first at its upper cell j,
            // so j + 5 is its lower half.
            if(GUI.Button(rectFunctionCenter, texBtLootAll, "button"))
			{
				if(lootControl.floorItems.Count > 0)
				{
					LootGold();
					for (int i = 0; i < loot.bag.Count; i++)
					{
						for (int j = 0; j < 30; j++)
						{
				            if (loot.bag[i][j] != null)
				            {
								if (LootItem(loot.bag[i][j], true))
								{
									if (loot.bag[i][j].invBig)
									{
										loot.bag[i][j + 5] = null;
									}
									loot.bag[i][j] = null;
								}
							}
						}
					}
					gameControl.SfxPlay(eUIsoundType.itemPickup, eUIspeakerType.ambient);
				}
			}

            // change page
			if (loot.page > 0 && GUI.Button(rectPrev, texPrevious))
			{
				// The previous and next buttons are drawn only when such a page exists, because
				// the page check comes before GUI.Button.
				gameControl.SfxPlay(eUIsoundType.bagChange, eUIspeakerType.ambient);
				loot.page--;
			}
			if (loot.page < loot.bag.Count - 1 && GUI.Button(rectNext, texNext))
			{
				gameControl.SfxPlay(eUIsoundType.bagChange, eUIspeakerType.ambient);
				loot.page++;
			}


			// filters
			if (filterWhite)
			{
				// Each filter button toggles its flag and rebuilds the pages at once. The texture
				// drawn shows the current state.
				if (GUI.Button(rectFilterWhite, texBtFilterWhiteOn))
				{
					filterWhite = false;
					gameControl.SfxPlay(eUIsoundType.bagChange, eUIspeakerType.ambient);
					FillBag();
				}
			}
			else
			{
				if (GUI.Button(rectFilterWhite, texBtFilterWhiteOff))
				{
					filterWhite = true;
					gameControl.SfxPlay(eUIsoundType.bagChange, eUIspeakerType.ambient);
					FillBag();
				}
			}
			if (filterBlue)
			{
				if (GUI.Button(rectFilterBlue, texBtFilterBlueOn))
				{
					filterBlue = false;
					gameControl.SfxPlay(eUIsoundType.bagChange, eUIspeakerType.ambient);
					FillBag();
				}
			}
			else
			{
				if (GUI.Button(rectFilterBlue, texBtFilterBlueOff))
				{
					filterBlue = true;
					gameControl.SfxPlay(eUIsoundType.bagChange, eUIspeakerType.ambient);
					FillBag();
				}
			}


			// bag items
			if (loot.bag.Count > 0)
			{
				// Cells are drawn from the current page; the count check above guards against an
				// empty list.
				for (int i = 0; i < 30; i++)
				{
					if (loot.bag[loot.page][i] != null)
					{
						// for biguns we dont't draw second time
						// we draw 2 pics for frame, item and info
						// must not draw icon twice.
						// it's bigun and not second tile...
						if (loot.bag[loot.page][i].invBig)
						{
							// A large item is drawn once, from its upper cell, where the cell five
							// below holds the same item; the lower cell is skipped. Its frame and
							// icon span two rows.
							if (i < 25 && loot.bag[loot.page][i + 5] == loot.bag[loot.page][i])
							{
								if (loot.bag[loot.page][i] == mouseItem)
								{
									GUI.DrawTexture(new Rect(rectBag[i].x, rectBag[i].y, boxSide, boxSide * 2), 
									                texSlotTypeBigSelected[(int)(loot.bag[loot.page][i].quality)]);
								}
								else
								{
									GUI.DrawTexture(new Rect(rectBag[i].x, rectBag[i].y, boxSide, boxSide * 2), 
									                texSlotTypeBig[(int)(loot.bag[loot.page][i].quality)]);
								}

								GUI.DrawTexture(new Rect(rectBag[i].x, rectBag[i].y, boxSide, boxSide * 2), loot.bag[loot.page][i].icon);

								if (loot.bag[loot.page][i].socketCount > 0)
								{
									inventoryControl.DrawSockets(loot.bag[loot.page][i], true, new Rect(rectBag[i].x, rectBag[i].y, boxSide, boxSide * 2), false);
								}

								// Gold and quest items never show the unidentified or unseen
								// marks.
								if (loot.bag[loot.page][i].type != eItemType.gold && loot.bag[loot.page][i].type != eItemType.quest)
								{
									if (loot.bag[loot.page][i].identified == false)
									{
										GUI.DrawTexture(new Rect(rectBag[i].x, rectBag[i].y + boxSide / 2, boxSide, boxSide), texUnknown);
									}
									if (loot.bag[loot.page][i].examined == false)
									{
										GUI.DrawTexture(new Rect(rectBag[i].x, rectBag[i].y, boxSide, boxSide), texUnseen);
									}
								}
							}
						}
						else
						{
							if (loot.bag[loot.page][i] == mouseItem)
							{
								GUI.DrawTexture(rectBag[i], texSlotTypeSelected[(int)(loot.bag[loot.page][i].quality)]);
							}
							else
							{
								GUI.DrawTexture(rectBag[i], texSlotType[(int)(loot.bag[loot.page][i].quality)]);
							}

							GUI.DrawTexture(rectBag[i], loot.bag[loot.page][i].icon);

							if (loot.bag[loot.page][i].socketCount > 0)
							{
								inventoryControl.DrawSockets(loot.bag[loot.page][i], false, rectBag[i], false);
							}

							if (loot.bag[loot.page][i].type != eItemType.gold && loot.bag[loot.page][i].type != eItemType.quest)
							{
								if (loot.bag[loot.page][i].identified == false)
								{
									GUI.DrawTexture(rectBag[i], texUnknown);
								}
								if (loot.bag[loot.page][i].examined == false)
								{
									GUI.DrawTexture(rectBag[i], texUnseen);
								}
							}
						}


					}
				}
			}

			// help to new player - don't know how to sell items
			if (gameControl.gameSettings.showHints && Time.time - hintSwipeTimeStart < 4)
			{
				// The swipe hint shows for four seconds after EnableGUI. Its alpha, 4 minus the
				// elapsed time, stays above 1 for three seconds and fades to 0 in the last second.
				GUI.color = new Color(1, 1, 1, 4 - (Time.time - hintSwipeTimeStart));
				GUI.DrawTexture(rectHintSwipe, texHintSwipe, ScaleMode.StretchToFill);
			}

			// button info (small or big)
			if (!gameControl.gameSettings.showHints)
			{
				GUI.color = Color.white;
				GUI.DrawTexture(new Rect(0, 0, boxSide, boxSide), texBtInfo, ScaleMode.StretchToFill, true);
			}
			else
			{
                // Pulses the strong info button between one-third grey and full white as the sine
                // swings from -1 to 1.
                float color = (Mathf.Sin(Time.time * 5) + 2) / 3;
                GUI.color = new Color(color, color, color, 1);
                GUI.DrawTexture(new Rect(0, 0, boxSide, boxSide), texBtInfoStrong, ScaleMode.StretchToFill, true);
			}

            GUI.color = Color.white;
            // show info
			if (infoActive)
			{
				// The help overlay covers an 8 by 8 slot square from the top-left corner while
				// infoActive is set.
				GUI.DrawTexture(new Rect(0, 0, boxSide * 8, boxSide * 8), texInfo, ScaleMode.StretchToFill, true);
			}

			// item from bag following mouse
            if (mouseDrag)
            {
                GUI.depth = 4;
				float dist = Vector2.Distance(MousePosGUI(), initMousePos);
				dist = Mathf.Clamp(dist, 0, boxSide * 0.5f);	// max increase
				// The dragged icon grows with distance from the press point, from 1x up to 1.5x
				// once the cursor is half a slot away.
				float rect_length_increase = 1 + dist / boxSide;

                GUI.color = Color.white;

				if (mouseItem.invBig)
				{
					// The offsets centre the icon horizontally on the cursor. A large item is two
					// slots tall, so it is raised by a full slot.
					GUI.DrawTexture(new Rect(MousePosGUI().x - boxSide / 2,MousePosGUI().y - boxSide, boxSide * rect_length_increase, boxSide * 2 * rect_length_increase), 
					                mouseItem.icon);
				}
				else
				{
					GUI.DrawTexture(new Rect(MousePosGUI().x - boxSide / 2,MousePosGUI().y - boxSide / 2, boxSide * rect_length_increase, boxSide * rect_length_increase), 
					                mouseItem.icon);
				}
			}
		}
	}

	// also used for few other functions
	public void FillBag()
	{
		// no recalculation without the bag GUI
		if (!guiActive)
		{
			return;
		}

		// clear old stash bag
		lootItems.Clear();
		// add all statsh items to one list
		foreach (LootClass tmpLoot in lootControl.floorItems)
		{
			// With the white filter off, low, normal and high quality items are skipped unless
			// they are gold, quest or socket items. With the blue filter off, magic items are
			// skipped.
			if (!filterWhite)
			{
				if (tmpLoot.Item.quality == eItemQuality.highQ ||
				    tmpLoot.Item.quality == eItemQuality.lowQ ||
				    tmpLoot.Item.quality == eItemQuality.normalQ)
				{
					if (tmpLoot.Item.type != eItemType.gold &&
					    tmpLoot.Item.type != eItemType.quest &&
					    tmpLoot.Item.type != eItemType.socket)
					{
						continue;
					}
				}
			}

			if (!filterBlue)
			{
				if (tmpLoot.Item.quality == eItemQuality.magic)
				{
					continue;
				}
			}

			lootItems.Add(tmpLoot.Item);
		}

		// Items are sorted with ItemClass.CompareAll before paging, so the order in the grid
		// follows that comparison.
		SortItems(lootItems, "all");

		int bagPos = 0;
		// Pages are filled in order: each item goes to the next free cell, and a large item also
		// takes the cell five below it.
		ItemClass[] currentBag = new ItemClass[30];
		loot.bag.Clear();

		// story all items to pages of bag
		for (int i = 0; i < lootItems.Count; i++)
		{
			// goto next free slot in bag
			while(bagPos < 30 && currentBag[bagPos] != null)
			{
				bagPos++;
			}

			// add item to actual page
			if (bagPos < 30)
			{
				if (lootItems[i].invBig)
				{
					if (bagPos < 25)
					{
						currentBag[bagPos] = lootItems[i];
						currentBag[bagPos + 5] = lootItems[i];
						bagPos ++;
					}
					else
					{
						// A large item that reaches the bottom row (index 25 or more) has no room
						// for its lower half. The page is closed, a new one started, and i--
						// retries the same item there; a full page is handled the same way.
						loot.bag.Add(currentBag);
						bagPos = 0;
						currentBag = new ItemClass[30];
						i--;
					}
				}
				else
				{
					currentBag[bagPos] = lootItems[i];
					bagPos ++;
				}
			}
			else
			{
				loot.bag.Add(currentBag);
				bagPos = 0;
				currentBag = new ItemClass[30];
				i--;
			}
		}
		// The last page is kept only when something was put on it, so an empty floor list leaves
		// no pages.
		if (bagPos > 0)
		{
			loot.bag.Add(currentBag);
		}
		// Keeps the shown page valid after a rebuild: with 3 pages and page 4 it becomes 2, and
		// with no pages it becomes 0.
		loot.page = Mathf.Clamp(loot.page, 0, Mathf.Max(0, loot.bag.Count - 1));
	}

	void InitGUI()
	{
		// boxSide is the screen height over boxSideDiv. The window is five slots wide, with two
		// header rows above a 5 by 6 grid.
		boxSide = Screen.height / gameControl.boxSideDiv;
		rectWindow = new Rect(0, 0, 5 * boxSide, Screen.height);
		rectHeader = new Rect(0, 0, 5 * boxSide, 5 * boxSide);
		rectSlots = new Rect(0, 3 * boxSide, 5 * boxSide, 5 * boxSide);
		rectCover = new Rect(0, 8 * boxSide, 5 * boxSide, 5 * boxSide);
		rectWinBag = new Rect(0, 2 * boxSide, 5 * boxSide, 6 * boxSide);

		rectPrev = new Rect(3 * boxSide, 1.1f * boxSide, boxSide, boxSide);
		rectNext = new Rect(4 * boxSide, 1.1f * boxSide, boxSide, boxSide);

		rectFunctionCenter = new Rect(0 * boxSide, 1.1f * boxSide, boxSide, boxSide);
		rectFilterWhite = new Rect(1 * boxSide, 1.1f * boxSide, boxSide, boxSide);
		rectFilterBlue =  new Rect(2 * boxSide, 1.1f * boxSide, boxSide, boxSide);

		// The hint rect is given in slot units relative to the screen centre. With boxSide 100,
		// screen width 1920 and posHintSwipe (-1, 2, 3, 1), it is 300 by 100 at (860, 200).
		rectHintSwipe = new Rect(Screen.width/2 + posHintSwipe.xMin * boxSide,
		                         posHintSwipe.yMin * boxSide,
		                         posHintSwipe.width * boxSide,
		                         posHintSwipe.height * boxSide);

		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				// Cell i*5+j sits at column j and row i+2, matching the index Update computes from
				// a click.
				rectBag[i * 5 + j] = new Rect(j * boxSide, (i + 2) * boxSide, boxSide, boxSide);
			}
		}
	}

	void SortItems(List<ItemClass> itemList, string sort)
	{
        // CompareAll is the default and stays in effect for a null key or one not listed in the
        // switch.
        Comparison<ItemClass> sortFunction = ItemClass.CompareAll;
		
		if (sort != null)
		{
			switch(sort)
			{
			case "lvl":
				sortFunction = ItemClass.CompareLvl;
				break;
			case "type":
				sortFunction = ItemClass.CompareType;
				break;
			case "weapon":
				sortFunction = ItemClass.CompareWeapon;
				break;
			case "quality":
				sortFunction = ItemClass.CompareQuality;
				break;
			case "all":
				sortFunction = ItemClass.CompareAll;
				break;
			case "sell":
				sortFunction = ItemClass.ComparePrizeSell;
				break;
			case "buy":
				sortFunction = ItemClass.ComparePrizeBuy;
				break;
			}
		}

		// List.Sort is not stable, so items that compare equal may appear in any order.
		itemList.Sort(sortFunction);
	}
}
