/*
 * Runs a stash window of 5-by-6 item grids that the player fills by dragging items between it, the
 * inventory window and the floor. Initialize must run first: it creates the bags, finds the other
 * controllers and lays out the rectangles that Update and OnGUI both read. Update is a small state
 * machine over waitMouseUp, infoActive, mouseDown and mouseDrag. A press on an item selects it,
 * holding opens item info and then a comparison, and moving past a threshold lifts the item out of
 * the bag; the release decides where it lands. OnGUI draws the current bag, the info button and
 * the dragged item, and Drop2Bag places items in the grid for this class and for outside callers.
 */
using UnityEngine;
using System;

public class GUI_stash : MonoBehaviour
{
    //objects
    [Header("Graphics")]
    public Texture2D texWindow;
    /// <summary>
    /// Indexed by bagNumber for the bag switch button, so it needs an entry for every bag below
    /// bagNumberMax.
    /// </summary>
    public Texture2D[] texBagNumber;
    public Texture2D texBtInfo;
    public Texture2D texBtInfoStrong;
    public Texture2D texInfo;
    public Texture2D texBlack;


    bool infoActive = false;//#info button
    /// <summary>
    /// Slot i of a bag is row*5+column; a tall item holds the same reference in two vertically
    /// adjacent slots i and i+5, which the drawing and the drag removal both rely on.
    /// </summary>
    public ItemClass[][] bag;
    /// <summary>
    /// bagNumber is the bag shown and searched first; only bags below bagNumberMax are ever shown
    /// or searched.
    /// </summary>
    public int bagNumber = 0, bagNumberMax;//total stash is 3*30 items
    /// <summary>
    /// Pixel size of one grid cell; every rectangle and every mouse-to-slot conversion is a
    /// multiple of it.
    /// </summary>
    float boxSide;
    public Rect rectWindow;
    Rect rectStashBG, rectCover, rectBagSwitch;
    public Rect rectWinBag;//bag body
    private Rect[] rectBag;//equipped items
    public GUISkin guiSkinIblis;
    public bool guiActive = false;

    public Player_Control playerControl;
    floorLoot lootControl;
    trade_control tradeControl;
    item_info infoControl;
    Game_Control gameControl;
    GUI_Inventory inventoryControl;
    GUI_shop shopControl;
    item_control itemControl;

    /// <summary>
    /// While set, Update ignores all input until the left button is released.
    /// </summary>
    public bool waitMouseUp = false;

    bool mouseDown, mouseDrag;
    Vector2 initMousePos, mousePos;
    /// <summary>
    /// Time of the last press; both hold thresholds are measured from it.
    /// </summary>
    float mouseDownStart;
    bool waitForMouseDownInfo;
    float mouseDownInfo;
    bool waitForMouseDownCompare;
    float mouseDownCompare;
    /// <summary>
    /// Item under the last press; it is drawn with the selected frame and carried during a drag,
    /// and it is null when the press hit no item.
    /// </summary>
    ItemClass mouseItem;

    public void Initialize()
    {
        inventoryControl = InstanceFinder.Find<GUI_Inventory>();
        playerControl = InstanceFinder.Find<Player_Control>();
        gameControl = InstanceFinder.Find<Game_Control>();
        infoControl = InstanceFinder.Find<item_info>();
        lootControl = InstanceFinder.Find<floorLoot>();
        tradeControl = InstanceFinder.Find<trade_control>();
        shopControl = InstanceFinder.Find<GUI_shop>();
        itemControl = InstanceFinder.Find<item_control>();

        // Three bags of 30 slots are allocated regardless of bagNumberMax, but only the first one,
        // or the first two for VIP, are shown and searched.
        bag = new ItemClass[3][];
        for(int i = 0; i<3; i++)
        {
            bag[i] = new ItemClass[30];
        }

        bagNumber = 0;
        bagNumberMax = 1;

        if(shopControl.IsVip())
            bagNumberMax = 2;//override if player is VIP

        // InitGUI reads gameControl, so it has to come after the lookups above.
        InitGUI();

        // Hold durations in seconds, compared with Time.time differences in Update; the compare
        // stage is only checked after the info stage has fired.
        mouseDownInfo = gameControl.mouseDownDurationForInfo;
        mouseDownCompare = gameControl.mouseDownDurationForCompare;
    }

    void Update()
    {
        if(guiActive)
        {
            if(waitMouseUp)
            {
                if(Input.GetMouseButtonUp(0))
                    waitMouseUp = false;
                return;
            }

            // The info overlay stays up until the next release of the left button, and no other
            // input is handled meanwhile.
            if(infoActive)
            {
                if(Input.GetMouseButtonUp(0))
                    infoActive = false;
                return;
            }

            if(mouseDown || mouseDrag)
            {
                if(mouseDown)
                {
                    // Two-stage hold: once the hold exceeds mouseDownInfo the plain info opens and
                    // the compare stage is armed, and once it exceeds mouseDownCompare the compare
                    // view is shown; e.g. with 0.5 and 1.0 these fire at 0.5 s and 1.0 s.
                    if(waitForMouseDownInfo && Time.time - mouseDownStart > mouseDownInfo)
                    {
                        waitForMouseDownInfo = false;
                        waitForMouseDownCompare = true;

                        infoControl.ShowItemInfo(mouseItem, eItemFrom.stash, false);
                        infoControl.toggleInfo(true);
                    }

                    if(waitForMouseDownCompare && Time.time - mouseDownStart > mouseDownCompare)
                    {
                        waitForMouseDownCompare = false;

                        infoControl.ShowItemInfo(mouseItem, eItemFrom.stash, true);
                        infoControl.toggleInfo(true);
                    }

                    // Moving more than a fifth of a cell from the press point turns the press into
                    // a drag; with boxSide 100 that is over 20 pixels. The item is cleared from
                    // every slot holding it, which removes both halves of a tall item.
                    if(Vector2.Distance(initMousePos, MousePosGUI()) > boxSide/5f)
                    {
                        infoControl.toggleInfo(false);
                        gameControl.SfxPlay(eUIsoundType.itemPickup, eUIspeakerType.ambient, null);

                        for(int j = 0; j<bag[bagNumber].Length; j++)
                        {
                            if(bag[bagNumber][j] == mouseItem)
                                bag[bagNumber][j] = null;//remove from bag array
                        }
                        
                        mouseDrag= true;
                        mouseDown = false;
                    }
                }
                // On release the target is the first area holding the cursor: inventory body,
                // inventory bag, inventory cover, this window, and otherwise the floor.
                if(Input.GetMouseButtonUp(0))
                {
                    if(mouseDrag)
                    {
                        if(inventoryControl.rectWinBody.Contains(MousePosGUI()))
                        {
                            // checkItem decides the body branch; if Drop2Body hands back an item,
                            // that item goes to Drop2Body again and the dragged item is offered to
                            // the inventory bag at Vector2.zero.
                            if(playerControl.checkItem(mouseItem))
                            {
                                ItemClass droppedItem = inventoryControl.Drop2Body(mouseItem);//try to drop on body
                                if(droppedItem != null)
                                {
                                    inventoryControl.Drop2Body(droppedItem);//try to drop old item on body
                                    if(!inventoryControl.Drop2Bag(mouseItem, Vector2.zero))//try to drop new item in bag
                                    {
                                        gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient, null);
                                        // Returning to initMousePos uses this class's Drop2Bag;
                                        // the pressed cell was emptied when the drag began, and if
                                        // it is taken the free-slot search takes over.
                                        Drop2Bag(mouseItem, initMousePos);//if failed, return item to initial position
                                    }
                                }
                                else
                                {
                                    // When Drop2Body returns null, the item is added to the player
                                    // and removed from the floor list.
                                    playerControl.AddItem(mouseItem, true);
                                    lootControl.removeFromFloor(mouseItem);
                                }
                            }
                            else
                            {
                                if(!inventoryControl.Drop2Bag(mouseItem, Vector2.zero))//try to drop new item in bag
                                {
                                    gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient, null);
                                    Drop2Bag(mouseItem, initMousePos);//if failed, return item to initial position
                                }
                            }
                        }
                        else if(inventoryControl.rectWinBag.Contains(MousePosGUI()))
                        {
                            if(!inventoryControl.Drop2Bag(mouseItem, MousePosGUI()))
                            {
                                gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient, null);
                                Drop2Bag(mouseItem, initMousePos);//if failed, return item to initial position
                            }
                        }
                        else if(inventoryControl.rectCover.Contains(MousePosGUI()))
                        {
                            if(!inventoryControl.Drop2Bag(mouseItem, Vector2.zero))
                            {
                                gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient, null);
                                Drop2Bag(mouseItem, initMousePos);//if failed, return item to initial position
                            }
                        }
                        else if(rectWindow.Contains(MousePosGUI()))
                        {
                            // A drop inside the stash goes to the cell under the cursor or,
                            // failing that, the first free slot; the result is not checked here.
                            Drop2Bag(mouseItem, MousePosGUI());
                            gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.item, mouseItem.sfxDrop);
                            mouseDrag = false;
                            mouseDown = false;
                            infoControl.toggleInfo(false);
                        }
                        else
                        {
                            // Anywhere else the item goes to the floor at the player's position,
                            // and the early return skips the shared drop sound below.
                            lootControl.addToFloor(mouseItem, playerControl.transform.position, false);
                            mouseItem = null;
                            mouseDrag = false;
                            mouseDown = false;
                            infoControl.toggleInfo(false);
                            return;
                        }

                        gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.item, mouseItem.sfxDrop);
                        mouseItem = null;
                    }
                    else if(mouseItem != null)// single click
                    {
                        infoControl.ShowItemInfo(mouseItem, eItemFrom.stash, false);
                        infoControl.toggleInfo(true);
                    }

                    mouseDrag = false;
                    mouseDown = false;
                }
            }
            else
            {
                //waiting for mouse down on items
                if(Input.GetMouseButtonDown(0))
                {
                    // The press time and the info stage are armed on every press, before the hit
                    // is known; they only matter once mouseDown is set.
                    mouseDownStart = Time.time;
                    waitForMouseDownInfo = true;

                    mousePos = MousePosGUI();

                    if(rectWindow.Contains(mousePos))
                    {
                        // The info button is the top-left cell of the window.
                        Rect rectInfoButton = new Rect(0, 0, boxSide, boxSide);

                        if(rectInfoButton.Contains(mousePos))
                        {
                            infoActive = true;
                            infoControl.toggleInfo(false);
                            mouseItem = null;
                            return;
                        }                        

                        if(rectWinBag.Contains(mousePos))
                        {
                            // Example with boxSide 100, a press at (250, 430) becomes (250, 230),
                            // so column 2 and row 2 give 2 + 2*5 = 12; the rectWinBag check keeps
                            // columns in 0..4 and rows in 0..5.
                            Vector2 mousePosBag = new Vector2(mousePos.x, mousePos.y-2f*boxSide);
                            int bagIndex = Mathf.FloorToInt(mousePosBag.x/boxSide) + Mathf.FloorToInt(mousePosBag.y/boxSide)*5;

                            if(bag[bagNumber][bagIndex] != null)
                            {
                                mouseItem = bag[bagNumber][bagIndex];//grab item to work with
                                initMousePos = mousePos;//remember where item came from so we can return it there
                                mouseDown = true;//flag as dragged item
                            }
                            else
                            {
                                mouseItem = null;//pressed nothing
                                infoControl.toggleInfo(false);//close info
                                return;
                            }
                        }
                        else
                        {
                            mouseItem = null;//pressed nothing
                            return;
                        }
                    }
                    else if(inventoryControl.guiActive && inventoryControl.rectWindow.Contains(mousePos))
                    {
                        mouseItem = null;//pressed nothing
                        return;
                    }
                    else //out of inventory
                    {
                        // A press outside both windows closes both of them, saves the game only
                        // when the level type is hub, and always saves the stash.
                        mouseItem = null;//pressed nothing
                        gameControl.setGUI(eGuiMode.inventory, false);//hide still active inventory
                        gameControl.setGUI(eGuiMode.stash, false);
                        infoControl.toggleInfo(false);

                        if(gameControl.dungeon.type == eLevelType.hub)
                            gameControl.SaveGame();//save game

                        gameControl.SaveStash();//save stash
                    }
                }
            }
        }
    }

    Vector2 MousePosGUI()
    {
        Vector3 posMouse = Input.mousePosition;
        // Unity input has its origin at the bottom-left and IMGUI at the top-left, so y is
        // flipped: with Screen.height 800, a cursor at y 700 becomes 100.
        return new Vector2(posMouse.x,Screen.height - Input.mousePosition.y);//mouse position in GUI space
    }

    /// <summary>
    /// Returns true when the item was placed or socketed, and false for a null item or when no
    /// usable bag has room; pos is in window GUI coordinates and picks the cell to try first.
    /// </summary>
    public bool Drop2Bag(ItemClass newItem, Vector2 pos)
    {
        if(newItem == null)
            return false;

        // Window coordinates include the two-cell header. Passing Vector2.zero gives y =
        // -2*boxSide and index -10, which is out of range and goes straight to the free-slot
        // search.
        pos.y = pos.y-2f*boxSide;//translate position for inventory scroll

        int index = Mathf.FloorToInt(pos.x/boxSide) + Mathf.FloorToInt(pos.y/boxSide)*5;//grid index for GUI mouse poisition

        if(index >= 0 && index < bag[bagNumber].Length)//dropped within bounds
        {
            if(bag[bagNumber][index] == null) //dropped on empty slot
            {
                if(newItem.invBig) //item uses double slots
                {
                    // A tall item first takes the cell and the one below it on screen (index+5),
                    // which needs index below 25; otherwise it takes the cell above (index-5). If
                    // neither is free it falls through to the search.
                    if(index < bag[bagNumber].Length-5 && bag[bagNumber][index+5] == null)//top slot empty
                    {
                        bag[bagNumber][index] = newItem;
                        bag[bagNumber][index+5] = newItem;
                        return true;//item dropped
                    }
                    else if(index >= 5 && bag[bagNumber][index-5] == null)//bottom slot empty
                    {
                        bag[bagNumber][index] = newItem;
                        bag[bagNumber][index-5] = newItem;
                        return true;//item dropped
                    }
                }
                else //item uses single slots
                {
                    bag[bagNumber][index] = newItem;
                    return true;//item dropped
                }
            }
            else
            {
                //try add socket item
                if(newItem.type == eItemType.socket){

                    // A socket item dropped on an occupied cell goes into the item there when that
                    // item accepts it; otherwise the free-slot search runs.
                    if(bag[bagNumber][index].canAddSocketItem){
                        itemControl.AddSocketItem(bag[bagNumber][index], newItem);
                        return true;//item added
                    }

                    //no space for socket item

                }
            }
        }


        //try to drop on empty slot
        for(int n = 0; n<bagNumberMax; n++)//3 different bags, don't forget
        {
            // The search goes row by row, left to right; a tall item also needs the same column
            // free in the next row, so none can start on row 5.
            for(int y = 0; y<6; y++)//6 rows
            {
                for(int x =  0; x<5; x++)//5 slots
                {
                    if(bag[bagNumber][y*5+x] == null)//target empty
                    {
                        if(newItem.invBig)//two slot item
                        {
                            if(y < 5 && bag[bagNumber][(y+1)*5+x] == null)//check above if space is free
                            {
                                bag[bagNumber][y*5+x] = newItem;
                                bag[bagNumber][(y+1)*5+x] = newItem;
                                return true;//item dropped
                            }
                        }
                        else//one slot item
                        {
                            bag[bagNumber][y*5+x] = newItem;
                            return true;//item dropped
                        }
                    }
                }
            }

            // After a bag fails, bagNumber advances and wraps. A placement in another bag leaves
            // that bag on display, and a full failure returns bagNumber to its start after
            // bagNumberMax steps.
            bagNumber ++;//try to drop in next inventory
            if(bagNumber == bagNumberMax)
                bagNumber = 0;
        }
         

        return false;//couldn't drop item anywhere, return false so we know
    }

    void OnGUI()
    {
        if(guiActive)
        {
            //gui style customization

            GUI.skin = guiSkinIblis;
            GUI.depth = 5;

            // Whenever guiInfo[1] is off, the inventory GUI is switched on, so the stash is always
            // drawn together with it.
            if(!gameControl.guiInfo[1].on)
                gameControl.setGUI(eGuiMode.inventory, true);

            

            // rectCover covers the five cells below the stash grid.
            GUI.DrawTexture(rectCover, texBlack, ScaleMode.StretchToFill, true);

            GUI.DrawTexture(rectStashBG, texWindow, ScaleMode.StretchToFill, true);

            // The button is drawn only with more than one bag; each click advances bagNumber and
            // wraps it, e.g. 0→1→0 with two bags.
            if(bagNumberMax > 1 && GUI.Button(rectBagSwitch, texBagNumber[bagNumber], "button"))//switch bags
            {
                gameControl.SfxPlay(eUIsoundType.bagChange, eUIspeakerType.ambient, null);
                bagNumber ++;
                if(bagNumber == bagNumberMax)//clamp
                    bagNumber = 0;
            }

            for(int index = 0; index<30; index++)//draw owned items
            {
                if(bag[bagNumber][index] != null)//slot in use
                {
                    // A tall item is drawn once, from its upper cell, where index+5 holds the same
                    // reference; the lower cell fails that test and is skipped. index<25 keeps
                    // index+5 within the 30 slots. The frame comes from quality cast to int, using
                    // the selected variant for mouseItem.
                    if(bag[bagNumber][index].invBig)//two slot item image
                    {
                        //draw top bit when complete item is renderer
                        if(index < 25 && bag[bagNumber][index+5] == bag[bagNumber][index])//top slot in use as well
                        {
                            if(bag[bagNumber][index] == mouseItem)
                                GUI.DrawTexture(new Rect(rectBag[index].x, rectBag[index].y, boxSide, 2*boxSide), tradeControl.texSlotTypeBigSelected[(int)bag[bagNumber][index].quality]);
                            else
                                GUI.DrawTexture(new Rect(rectBag[index].x, rectBag[index].y, boxSide, 2*boxSide), tradeControl.texSlotTypeBig[(int)bag[bagNumber][index].quality]);
                            GUI.DrawTexture(new Rect(rectBag[index].x, rectBag[index].y, boxSide, 2*boxSide), bag[bagNumber][index].icon);

                            //draw sockets
                            if(bag[bagNumber][index].socketCount > 0)
                                inventoryControl.DrawSockets(bag[bagNumber][index], true, new Rect(rectBag[index].x, rectBag[index].y, boxSide, 2*boxSide), false);
                            // The unknown overlay is shifted half a cell down so it sits centred
                            // on the double-height image.
                            if(!bag[bagNumber][index].identified) //wiew mystery overlay
                                GUI.DrawTexture(new Rect(rectBag[index].x, rectBag[index].y+boxSide/2, boxSide,boxSide), tradeControl.texUnknown);
                        }
                    }
                    else//one slot item image
                    {
                        if(bag[bagNumber][index] == mouseItem)
                            GUI.DrawTexture(rectBag[index], tradeControl.texSlotTypeSelected[(int)bag[bagNumber][index].quality]);
                        else
                            GUI.DrawTexture(rectBag[index], tradeControl.texSlotType[(int)bag[bagNumber][index].quality]);
                                                
                        GUI.DrawTexture(rectBag[index], bag[bagNumber][index].icon);
                        //draw sockets
                        if(bag[bagNumber][index].socketCount > 0)
                            inventoryControl.DrawSockets(bag[bagNumber][index], false, rectBag[index], false);
                        if(!bag[bagNumber][index].identified) //wiew mystery overlay
                            GUI.DrawTexture(new Rect(rectBag[index].x, rectBag[index].y, boxSide,boxSide), tradeControl.texUnknown);
                    }                    
                }
            }

            if(!gameControl.gameSettings.showHints)//no hints
            {
                GUI.color = Color.white;
                GUI.DrawTexture(new Rect(0, 0, boxSide, boxSide), texBtInfo, ScaleMode.StretchToFill, true);
            }
            else//show strong overlay
            {
                // Sin ranges over -1..1, so scale pulses between 1/3 and 1, with one cycle every
                // 2π/5, about 1.26 s.
                float scale = (Mathf.Sin(Time.time*5)+2)/3;
                GUI.color = new Color(scale, scale, scale, 1);
                GUI.DrawTexture(new Rect(0, 0, boxSide, boxSide), texBtInfoStrong, ScaleMode.StretchToFill, true);
            }

            GUI.color = Color.white;            

            if(infoActive)
            {
                // The info picture covers 8 by 8 cells from the top-left corner.
                GUI.DrawTexture(new Rect(0, 0, 8*boxSide, 8*boxSide), texInfo, ScaleMode.StretchToFill, true);
            }


            //grabbed item
            if(mouseDrag)
            {
                // The dragged item is centred on the cursor; a tall item is drawn two cells high.
                GUI.depth = 4;
                if(mouseItem.invBig)//two slot item
                {                    
                    GUI.DrawTexture(new Rect(MousePosGUI().x-boxSide/2, MousePosGUI().y-boxSide, boxSide, 2*boxSide), mouseItem.icon);
                }
                else//one slot item
                {
                    GUI.DrawTexture(new Rect(MousePosGUI().x-boxSide/2, MousePosGUI().y-boxSide/2, boxSide, boxSide), mouseItem.icon);
                }
            }
        }
    }

    void InitGUI()//update window scale and position based on screen resolution
    {
        // Computed only here, so the layout matches the screen height at the time Initialize ran.
        boxSide = Screen.height/gameControl.boxSideDiv;

        rectStashBG = new Rect(0,0,5*boxSide,8*boxSide);
        rectCover = new Rect(0,8*boxSide,5*boxSide,5*boxSide);
        rectWindow = new Rect(0,0, 5*boxSide, Screen.height);
        // With boxSide 100 the window is 500 wide: the header rows from 0 to 200 hold the info and
        // switch buttons, the grid spans 200 to 800, and the cover spans 800 to 1300.
        rectWinBag = new Rect(0, 2*boxSide,5*boxSide,6*boxSide);
        rectBagSwitch = new Rect(4*boxSide, 1*boxSide, boxSide, boxSide);

        rectBag = new Rect[30];
        for(int y = 0; y<6; y++)//bag rect
        {
            for(int i = 0; i < 5; i++)
            {
                // rectBag follows the same row*5+column order as the bag slots.
                rectBag[y*5+i] = new Rect(i*boxSide, (y+2)*boxSide, boxSide, boxSide);//offset stash bag by 2
            }
        }
    }
}
