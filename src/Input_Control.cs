/*
 * Reads touch or mouse and keyboard input each frame once the dungeon is ready, and turns it into
 * player actions. Tapping the floor queues a walk, a virtual joystick drives movement, GUI
 * colliders open menus, fire skills, drink potions or place a portal, and taps on enemies, NPCs,
 * triggers and portals become targets. Initialize must run before Update, because Update uses the
 * controllers it looks up through InstanceFinder. Each held control remembers the finger that
 * pressed it and is rechecked every frame until that finger lifts. New presses are found by a
 * camera raycast that switches on the hit object's layer and name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Input_Control : MonoBehaviour
{
    /// <summary>
    /// Portal button texture for the ready state, set in Awake and again in Update when the
    /// cooldown runs out.
    /// </summary>
    public Texture2D texPortalActive;
    public Texture2D texPortalReload;
    /// <summary>
    /// Swapped onto the portal button right after a portal is placed; Update then animates _vOffset
    /// until the cooldown ends.
    /// </summary>
    public Texture2D texPortalLoad;

    private GUI_Inventory inventoryControl;
    public Player_Control playerControl;
    private trade_control tradeControl;
    private Game_Control gameControl;
    private Dungeon_Control dungeonControl;
    private Camera gameCam;

    public GameObject joystickCol;
    public GameObject joystickButton;
    private Vector2 mousePosGUI;
    private Vector3 mousePosWorld;

    //skillbuttons:
    private Skillbutton_Control skillButtonControl;
    private GUI_Skilltree skillTreeControl;
    private GUI_shop shopControl;

    /// <summary>
    /// True while the press that hit the floor is still down; Update keeps re-aiming the walk
    /// target under that finger or cursor until it is released.
    /// </summary>
    public bool floorColPressed;
    /// <summary>
    /// True while the joystick collider is held; the floor tap, several GUI buttons and Escape are
    /// ignored while it is set.
    /// </summary>
    public bool joystickColPressed;
    /// <summary>
    /// One flag per skill slot 0–4; a held slot calls InitSkillStart again every frame.
    /// </summary>
    public bool[] skillButtonPressed;

    /// <summary>
    /// Last position sent to the player as joystick input; new positions within joystickSensitivity
    /// of it are ignored.
    /// </summary>
    private Vector2 oldJoystickPos ;
    private Vector2 joystickPos ;
    /// <summary>
    /// Screen point of the joystick collider's centre, measured once in Initialize and passed with
    /// every move as the reference point.
    /// </summary>
    private Vector2 joystickOrigin ;

    /// <summary>
    /// Only read and cleared here. When true, the next joystick frame sends a move even without
    /// finger motion and ends any wait set in waitForBackFromAttack.
    /// </summary>
    public bool backFromAttack;
    /// <summary>
    /// Set when the joystick is grabbed during a non-auto attack; joystick moves are held back
    /// until backFromAttack becomes true or the joystick is released.
    /// </summary>
    public bool waitForBackFromAttack;

    /// <summary>
    /// These hold Touch.fingerId values, not touch indices, because indices shift as fingers land
    /// and lift.
    /// </summary>
    private int fingerIDjoystick;
    private int fingerIDfloorCol;
    private int[] fingerIDskillButton;

    /// <summary>
    /// Minimum screen distance, in pixels, before a held joystick sends a new move. With 10, a drag
    /// from (100,100) to (106,108) is exactly 10, not more, so nothing is sent.
    /// </summary>
    public int joystickSensitivity;
    public float joystickAngle;

    private Ray ray;
    private RaycastHit hit;
    /// <summary>
    /// Tap raycasts use layerMask; the floor drag uses layerMaskFloor alone, so while dragging only
    /// floor hits can move the target.
    /// </summary>
    private int layerMask;
    private int layerMaskFloor;

    /// <summary>
    /// While set, Update swallows input until the current press ends, so a press that opened or
    /// closed a window is not read again as a game tap.
    /// </summary>
    public bool waitMouseUp;

    /// <summary>
    /// Time.time when the last portal was placed; with cooldownPortal it drives readiness and the
    /// button fill.
    /// </summary>
    public float TeleportLastTime = 0f;
    public bool TeleportReady = false;

    public GameObject goButtonPortal;
    private Material matControlPortal;

    /// <summary>
    /// Polled in this order on non-touch devices; the scan stops at the first key down, so only one
    /// key acts per frame and earlier entries win.
    /// </summary>
    private KeyCode[] scanKey;

    void Awake()
    {   
        scanKey = new KeyCode[] { KeyCode.Space, KeyCode.Alpha1, KeyCode.Alpha2, 
                                  KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5,
                                  KeyCode.F9, KeyCode.Escape };

        // Renderer.material gives this renderer its own material instance, so the texture and
        // offset changes below affect only the portal button.
        matControlPortal = goButtonPortal.GetComponent<Renderer>().material;

        TeleportReady = true;
        matControlPortal.mainTexture = texPortalActive;
        // An offset of 0 shows the button full; during cooldown Update moves it from 0.5 down to
        // 0.
        matControlPortal.SetFloat("_vOffset", 0);
    }

    public void Initialize()
	{
        gameControl = InstanceFinder.Find<Game_Control>();
        gameCam = gameControl.gameCam.GetComponent<Camera>();

        // The HUD is moved to zero so the joystick's screen point is measured from that position,
        // then the HUD is set to (0,10,0).
        if (gameControl.HUD.transform.localPosition != Vector3.zero)
        {
            gameControl.HUD.transform.localPosition = Vector3.zero;
            joystickOrigin = gameCam.WorldToScreenPoint(joystickCol.transform.position);
            gameControl.HUD.transform.localPosition = new Vector3(0, 10, 0);
        }
        else
        {
            joystickOrigin = gameCam.WorldToScreenPoint(joystickCol.transform.position);
        }
        
        playerControl = InstanceFinder.Find<Player_Control>();
        skillButtonControl = InstanceFinder.Find<Skillbutton_Control>();
        inventoryControl = InstanceFinder.Find<GUI_Inventory>();
        tradeControl = InstanceFinder.Find<trade_control>();
        skillTreeControl = InstanceFinder.Find<GUI_Skilltree>();
        shopControl = InstanceFinder.Find<GUI_shop>();
        dungeonControl = InstanceFinder.Find<Dungeon_Control>();

        // Both masks are fixed here; the layer numbers handled in Update's switch must be included
        // in layerMask to ever be hit.
        layerMask = 175360;
        layerMaskFloor = 256;

        // Sized for the five skill slots that Update's loop and the SkillButton00–04 cases index.
        skillButtonPressed = new bool[5];
        fingerIDskillButton = new int[5];
	}

    /// <summary>
    /// Used only by the keyboard scan. Alpha1–Alpha5 map to skill slots 0–4. Escape opens options
    /// only when the joystick is not held, matching the MenuButton case.
    /// </summary>
    void ExecKeyInput(KeyCode newKey)
    {
        switch (newKey)
        {
            case KeyCode.Escape:
                if (!joystickColPressed)
                {
                    gameControl.setGUI(eGuiMode.options, true);
                }
                break;
            case KeyCode.Space:
                playerControl.DrinkPotion(false);
                break;
            case KeyCode.Alpha1:
                skillButtonControl.InitSkillStart(0);
                break;
            case KeyCode.Alpha2:
                skillButtonControl.InitSkillStart(1);
                break;
            case KeyCode.Alpha3:
                skillButtonControl.InitSkillStart(2);
                break;
            case KeyCode.Alpha4:
                skillButtonControl.InitSkillStart(3);
                break;
            case KeyCode.Alpha5:
                skillButtonControl.InitSkillStart(4);
                break;
            case KeyCode.F9:
                gameControl.setGUI(eGuiMode.cheat, true);
                break;
        }
    }

    /// <summary>
    /// Ends the floor drag and hands targeting weights back to the player controller; the last
    /// queued position target is left as is.
    /// </summary>
    void FloorColRelease()
    {
        floorColPressed = false;
        playerControl.AdjustAutoTargeting(eTargetingWeight.med, eTargetingWeight.min);
    }

    /// <summary>
    /// The ray starts at the camera's position along the ray's direction, with a range of 50 and
    /// the floor mask only. On a miss nothing is queued, so the previous target stands. On a hit
    /// the point is snapped to a tile and queued again each frame.
    /// </summary>
    void FloorColStay(Ray newRay)
    {
        if (Physics.Raycast(gameCam.transform.position, newRay.direction, out hit, 50, layerMaskFloor))
        {
            Player_Control.strQueuedTarget newTarget = new Player_Control.strQueuedTarget();

            newTarget.type = eQueuedTargetType.position;
            newTarget.pos = Dungeon_Control.Pos2Tile(hit.point);
            playerControl.userGotoTarget(newTarget);
        }
    }

    /// <summary>
    /// Sends a stop only when the player is walking, so releasing the joystick does not cut into an
    /// attack or skill that is in progress.
    /// </summary>
    void JoystickColRelease()
    {
        waitForBackFromAttack = false;
        joystickColPressed = false;
        if (playerControl.AI.state == ePlayerState.walk)
        {
            playerControl.initJoystickStop();
        }
    }

    /// <summary>
    /// A pending attack wait is cleared once backFromAttack turns true. A move is then sent if
    /// either the attack just ended or the finger moved more than joystickSensitivity. Example: old
    /// (200,300), new (215,300), sensitivity 10, distance 15 &gt; 10, so a move is sent and
    /// (215,300) becomes the new reference.
    /// </summary>
    void JoystickColStay(Vector2 newJoystickPos)
    {
        if (waitForBackFromAttack && backFromAttack)
        {
            waitForBackFromAttack = false;
        }

        if (!waitForBackFromAttack)
        {
            if (backFromAttack || (Vector2.Distance(newJoystickPos, oldJoystickPos) > joystickSensitivity))
            {
                backFromAttack = false;
                oldJoystickPos = newJoystickPos;

                playerControl.initJoystickMove(joystickOrigin, oldJoystickPos, joystickAngle);
            }
        }
    }

    /// <summary>
    /// Linear search of this frame's touches; -1 means the finger has lifted or is no longer
    /// listed, which the callers treat as a release.
    /// </summary>
    int GetIndexByFingerID(int fingerID)
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.GetTouch(i).fingerId == fingerID)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Order matters: a readiness gate, then the death and message reset, the portal cooldown, the
    /// waitMouseUp gate, held floor, held joystick and held skills, and last the new presses. The
    /// cooldown comes before the waitMouseUp return so the button keeps animating while input is
    /// swallowed.
    /// </summary>
    void Update()
    {
        if (!gameControl.LevelLoadingEvent.dungeonIsReadyToPlay)
        {
            return;
        }

        // Floor and joystick holds are dropped so a drag does not resume by itself after death or
        // a message request closes.
        if (playerControl.AI.dead || gameControl.message.requestActive == true)
        {
            floorColPressed = false;
            joystickColPressed = false;
            return;
        }

            //using portal
            if (!TeleportReady)
            {
                // Example: cooldownPortal 10 and 4 s elapsed give 4/10*0.5 = 0.2, so the offset is
                // 0.3. It starts near 0.5 right after placing and nears 0 as the cooldown ends.
                float curTime = Time.time - TeleportLastTime;
                if (curTime > playerControl.cooldownPortal)
                {
                    TeleportReady = true;
                    matControlPortal.mainTexture = texPortalActive;
                    matControlPortal.SetFloat("_vOffset", 0);
                }
                else
                {
                    curTime = (curTime / playerControl.cooldownPortal) * 0.5f;
                    matControlPortal.SetFloat("_vOffset", 0.5f - curTime);
                }
            }

            if (waitMouseUp)
            {
                // While button 0 still reads as held, the frame ends here. On touch the flag
                // clears when the first touch ends, and on mouse when the button-up is seen. Once
                // nothing is held, the flag clears and this frame goes on normally.
                if (Input.GetMouseButton(0))
                {
                    if (gameControl.isTouchScreen)
                    {
                        if (Input.touchCount > 0)
                        {
                            Touch newTouch = Input.GetTouch(0);
                            if (newTouch.phase == TouchPhase.Ended)
                            {
                                waitMouseUp = false;
                            }
                        }
                    }
                    else
                    {
                        if (Input.GetMouseButtonUp(0))
                        {
                            waitMouseUp = false;
                        }
                    }
                    return;
                }
                else
                {
                    waitMouseUp = false;
                }
            }

            if (floorColPressed)
            {
                if (gameControl.isTouchScreen)
                {
                    bool released = false;
                    int touchIndex = GetIndexByFingerID(fingerIDfloorCol);
                    if (touchIndex >= 0)
                    {
                        // The held touch is looked up again every frame by fingerId, because touch
                        // indices shift as other fingers land or lift. GetIndexByFingerID returns
                        // -1 if that finger is no longer listed, which ends the drag.
                        Touch newTouch = Input.GetTouch(touchIndex);
                        if (newTouch.phase == TouchPhase.Ended || newTouch.phase == TouchPhase.Canceled)
                        {
                            FloorColRelease();
                            released = true;
                        }
                    }
                    else
                    {
                        FloorColRelease();
                        released = true;
                    }
                    if (!released)
                    {
                        // touchIndex is valid here, because released stays false only when the
                        // finger was found and had not ended.
                        FloorColStay(gameCam.ScreenPointToRay(Input.GetTouch(touchIndex).position));
                    }
                }
                else
                {
                    // Mouse path: a button-0 release ends the drag; otherwise the cursor keeps
                    // steering the walk target.
                    if (Input.GetMouseButtonUp(0))
                    {
                        FloorColRelease();
                    }
                    else
                    {
                        FloorColStay(gameCam.ScreenPointToRay(Input.mousePosition));
                    }
                }
            }

            if (joystickColPressed)
            {
                if (gameControl.isTouchScreen)
                {
                    bool released = false;
                    // Same finger lookup as the floor drag; a missing finger counts as a release.
                    int touchIndex = GetIndexByFingerID(fingerIDjoystick);
                    if (touchIndex >= 0)
                    {
                        Touch newTouch = Input.GetTouch(touchIndex);
                        if (newTouch.phase == TouchPhase.Ended || newTouch.phase == TouchPhase.Canceled)
                        {
                            JoystickColRelease();
                            released = true;
                        }
                    }
                    else
                    {
                        JoystickColRelease();
                        released = true;
                    }
                    if (!released)
                    {
                        JoystickColStay(Input.GetTouch(touchIndex).position);
                    }
                }
                else
                {
                    if (Input.GetMouseButtonUp(0))
                    {
                        JoystickColRelease();
                    }
                    else
                    {
                        JoystickColStay(Input.mousePosition);
                    }
                }
            }

            // A held skill button fires again every frame until its finger lifts. On mouse, any
            // button-0 release clears every held slot at once.
            for (int i = 0; i < 5; i++)
            {
                if (skillButtonPressed[i])
                {
                    if (gameControl.isTouchScreen)
                    {
                        int touchIndex = GetIndexByFingerID(fingerIDskillButton[i]);
                        if (touchIndex < 0 ||
                            Input.GetTouch(touchIndex).phase == TouchPhase.Ended ||
                            Input.GetTouch(touchIndex).phase == TouchPhase.Canceled)
                        {
                            skillButtonPressed[i] = false;
                        }
                    }
                    else
                    {
                        if (Input.GetMouseButtonUp(0))
                        {
                            skillButtonPressed[i] = false;
                        }
                    }

                    if (skillButtonPressed[i])
                    {
                        skillButtonControl.InitSkillStart(i);
                    }
                }
            }

            //detection of a touch or a click
            if (gameControl.guiInfo[0].on && !shopControl.guiActive)
            {
                //scan key press
                if (!gameControl.isTouchScreen)
                {
                    // Keyboard shortcuts only run while the same screen condition as taps holds,
                    // and only on non-touch devices.
                    foreach (KeyCode newKey in scanKey)
                    {
                        if (Input.GetKeyDown(newKey))
                        {
                            ExecKeyInput(newKey);
                            break;
                        }
                    }
                }

                // touchNum stays 0 on the mouse path, so the finger IDs stored below are only
                // looked up on touchscreens.
                bool touched = false;
                int touchNum = 0;
                
                Vector3 pos = Vector3.zero;

                if (gameControl.isTouchScreen)
                {
                    // Only the first touch that began this frame becomes a new press; other
                    // touches that began in the same frame are not handled as presses.
                    for (int i = 0; i < Input.touchCount; i++)
                    {
                        Touch Touch = Input.GetTouch(i);
                        if (Touch.phase == TouchPhase.Began)
                        {
                            touched = true;
                            pos = Input.GetTouch(i).position;
                            touchNum = Input.GetTouch(i).fingerId;
                            break;
                        }
                    }
                }
                else
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        touched = true;
                        pos = Input.mousePosition;
                    }
                }

                if (touched == true)
                {
                    Player_Control.strQueuedTarget newTarget = new Player_Control.strQueuedTarget();

                    //translate to world
                    ray = gameCam.ScreenPointToRay(pos);
                    // Same camera-origin ray as the floor drag but with layerMask, so the nearest
                    // object on any handled layer decides the action.
                    if (Physics.Raycast(gameCam.transform.position, ray.direction, out hit, 50, layerMask))
                    {
                        int newLayer = hit.transform.gameObject.layer;

                        switch (newLayer)
                        {
                            case 8: //floor                                
                                // Ignored while the joystick is held or hints lock the screen;
                                // otherwise it starts a drag under this finger and cancels any
                                // joystick attack wait.
                                if (!joystickColPressed && !gameControl.hintsLockScreenTouch)
                                {
                                    fingerIDfloorCol = touchNum;
                                    floorColPressed = true;

                                    newTarget.type = eQueuedTargetType.position;
                                    newTarget.pos = Dungeon_Control.Pos2Tile(hit.point);
                                    playerControl.userGotoTarget(newTarget);

                                    waitForBackFromAttack = false;
                                }
                                break;
                            case 10: //GUI                        
                                // Dispatch is by GameObject name, so renaming these colliders in
                                // the scene silently disables their buttons.
                                switch (hit.collider.gameObject.name)
                                {
                                    case "JoystickCol":
                                        // Ignored while a floor drag is active. During an attack
                                        // or skill, only a non-auto attack makes the joystick
                                        // wait; with an auto attack, movement starts at once.
                                        if (!floorColPressed)
                                        {
                                            fingerIDjoystick = touchNum;
                                            oldJoystickPos = pos;
                                            joystickColPressed = true;

                                            if (playerControl.AI.attackStarted ||
                                                playerControl.AI.attackEnding ||
                                                playerControl.AI.state == ePlayerState.meleeAttack ||
                                                playerControl.AI.state == ePlayerState.rangedAttack ||
                                                playerControl.AI.state == ePlayerState.castAttack ||
                                                playerControl.AI.state == ePlayerState.skill)
                                            {
                                                if (!playerControl.AI.currentAttackIsAutoAttack)
                                                {
                                                    waitForBackFromAttack = true;
                                                }
                                                else
                                                {
                                                    waitForBackFromAttack = false;
                                                }
                                            }

                                            if (!waitForBackFromAttack)
                                            {
                                                playerControl.initJoystickMove(joystickOrigin, oldJoystickPos, joystickAngle);
                                            }
                                        }
                                        break;
                                    case "SkillButton":
                                        if (!joystickColPressed)
                                        {
                                            // The skill tree's own waitMouseUp keeps this same
                                            // press from being read as a tap inside the window
                                            // that has just opened.
                                            skillTreeControl.waitMouseUp = true;
                                            gameControl.setGUI(eGuiMode.skills, true);
                                            gameControl.goSkillButton.SetActive(false);
                                        }
                                        break;
                                    case "StatsButton":
                                        if (!joystickColPressed)
                                        {
                                            // Opens both the stats and inventory windows; the
                                            // inventory is told to wait for release for the same
                                            // reason as the skill tree.
                                            gameControl.setGUI(eGuiMode.stats, true);
                                            inventoryControl.waitMouseUp = true;
                                            gameControl.setGUI(eGuiMode.inventory, true);

                                            gameControl.goStatsButton.SetActive(false);
                                        }
                                        break;
                                    case "LootButton":
                                        if (!joystickColPressed)
                                        {
                                            tradeControl.waitMouseUp = true;
                                            tradeControl.EnableGUI();
                                        }
                                        break;
                                    case "PortalButton":
                                        // A portal can be placed only in the hell level type and
                                        // after the cooldown. It stops joystick movement, starts
                                        // the cooldown that Update animates, and places the portal
                                        // at the player's pose. Otherwise a cannot-do sound plays.
                                        if (gameControl.dungeon.type == eLevelType.hell && TeleportReady)
                                        {
                                        joystickColPressed = false;
                                        playerControl.initJoystickStop();

                                        TeleportReady = false;
                                        TeleportLastTime = Time.time;

                                        dungeonControl.AddPortal(playerControl.transform.position, playerControl.transform.rotation);
                                            matControlPortal.mainTexture = texPortalLoad;
                                        } else {
                                            gameControl.SfxPlay(eUIsoundType.cannotDo, eUIspeakerType.ambient);
                                        }
                                        break;
                                    case "MenuButton":
                                        if (!joystickColPressed)
                                        {
                                            gameControl.setGUI(eGuiMode.options, true);
                                        }
                                        break;
                                    case "FlaskControl":
                                        // Unlike the menu buttons, this case does not check the
                                        // joystick, so a second finger can drink a potion while
                                        // moving.
                                        playerControl.DrinkPotion(false);
                                        break;
                                    case "SkillButton00":
                                        // Starts the skill now and records the finger so the held
                                        // loop keeps firing it from the next frame.
                                        skillButtonPressed[0] = true;
                                        fingerIDskillButton[0] = touchNum;
                                        skillButtonControl.InitSkillStart(0);
                                        break;
                                    case "SkillButton01":
                                        skillButtonPressed[1] = true;
                                        fingerIDskillButton[1] = touchNum;
                                        skillButtonControl.InitSkillStart(1);
                                        break;
                                    case "SkillButton02":
                                        skillButtonPressed[2] = true;
                                        fingerIDskillButton[2] = touchNum;
                                        skillButtonControl.InitSkillStart(2);
                                        break;
                                    case "SkillButton03":
                                        skillButtonPressed[3] = true;
                                        fingerIDskillButton[3] = touchNum;
                                        skillButtonControl.InitSkillStart(3);
                                        break;
                                    case "SkillButton04":
                                        skillButtonPressed[4] = true;
                                        fingerIDskillButton[4] = touchNum;
                                        skillButtonControl.InitSkillStart(4);
                                        break;
                                }
                                break;
                            case 11: //enemy
                                // Blocked while an arena request is active; the Enemy_Control is
                                // looked up below the hit transform.
                                if (!gameControl.message.arenaRequestActive)
                                {
                                    playerControl.UserAttackEnemy(hit.transform.GetComponentInChildren<Enemy_Control>());
                                }
                                break;
                            case 13: //npc 
                                if (!gameControl.message.arenaRequestActive)
                                {
                                    newTarget.type = eQueuedTargetType.npc;
                                    newTarget.npc = hit.transform.GetComponentInChildren<NPC>();
                                    playerControl.userGotoTarget(newTarget);
                                }
                                break;
                            case 15: //trigger
                                // Trigger lookup goes up the hierarchy from the hit collider. The
                                // listed types always queue a walk; a shrine is blocked during an
                                // arena request; a hellgate needs sgOpen; any other type is
                                // ignored.
                                newTarget.type = eQueuedTargetType.trigger;
                                newTarget.trigger = hit.transform.GetComponentInParent<TriggerClass>();
                                if (newTarget.trigger.type == eTriggerType.breakable ||
                                    newTarget.trigger.type == eTriggerType.chest ||
                                    newTarget.trigger.type == eTriggerType.merchant ||
                                    newTarget.trigger.type == eTriggerType.multifunctional ||
                                    newTarget.trigger.type == eTriggerType.stash ||
                                    newTarget.trigger.type == eTriggerType.checkpoint ||
                                    newTarget.trigger.type == eTriggerType.arcadeEntry ||
                                    newTarget.trigger.type == eTriggerType.arcadeExit ||
                                    newTarget.trigger.type == eTriggerType.arcadeUpgrade ||
                                    newTarget.trigger.type == eTriggerType.trigger)                             
                                {
                                    playerControl.userGotoTarget(newTarget);
                                }
                                else if (!gameControl.message.arenaRequestActive &&
                                         newTarget.trigger.type == eTriggerType.shrine)
                                {
                                    playerControl.userGotoTarget(newTarget);
                                }
                                else if (newTarget.trigger.type == eTriggerType.hellgate)
                                {
                                    if (gameControl.arcade.sgOpen == true)
                                    {
                                        playerControl.userGotoTarget(newTarget); //it will change the dungeon level!
                                    }
                                }
                                break;
                            case 17: //portal
                                if (!gameControl.message.arenaRequestActive)
                                {
                                    newTarget.type = eQueuedTargetType.portal;
                                    // The target tile comes from the portal's own position, not
                                    // the hit point, so any tap on its collider leads to the same
                                    // tile.
                                    newTarget.pos = Dungeon_Control.Pos2Tile(hit.transform.position);

                                playerControl.userGotoTarget(newTarget);
                            }
                                break;
                        }
                    }
                }
            }
    }
}

/// <summary>
/// Per-type cache of scene objects shared across all callers; it is static, so entries outlive the
/// scenes they came from.
/// </summary>
public static class InstanceFinder
{
    /// <summary>
    /// Looks up the cache first. Unity's overloaded null check treats a destroyed object as null,
    /// so a destroyed or missing entry triggers a fresh FindObjectOfType whose result, even null,
    /// is stored. The cast goes through object because T is only constrained to UnityEngine.Object.
    /// </summary>
    public static T Find<T>() where T : UnityEngine.Object
    {
        System.Type type = typeof(T);

        UnityEngine.Object result;

        if (!sInstances.TryGetValue(type, out result) || result == null)
        {
            result = UnityEngine.Object.FindObjectOfType<T>();
            sInstances[type] = result;
        }

        return (T)(object)result;
    }

    /// <summary>
    /// Drops entries whose objects are null or destroyed. The matches are copied with ToArray
    /// first, because removing keys while enumerating the dictionary would throw.
    /// </summary>
    public static void CollectGarbage()
    {
        var dict = sInstances;
        var garbage = dict.Where(kvp => kvp.Value == null).ToArray();
        foreach (var kvp in garbage)
        {
            sInstances.Remove(kvp.Key);
        }
    }

    private static Dictionary<System.Type, UnityEngine.Object> sInstances = new Dictionary<System.Type, UnityEngine.Object>();
}
