/*
 * Runs the skill-tree screen. It builds per-tree skill lists from SkillEditor assets and lets the
 * player spend points on a tree's tier bar or on skills, drag active skills into five equip slots,
 * and refund all spent points. Initialize must run first, because it creates the translations,
 * skill lists, selection arrays and slot array that Update and OnGUI index every frame. While
 * guiActive is set, Update handles selection and drag-and-drop into skillsEquip, and OnGUI
 * rebuilds the rects via InitGUI, draws every panel and applies purchases. Passive skills change
 * player stats through ResetPassiveSkillEffects and SetPassiveSkillEffects, and
 * UpdateSkillButtonControl pushes the slot contents to the skill bar.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUI_Skilltree : MonoBehaviour
{
    /// <summary>
    /// Inspector-set progress of one tree's tier bar: lvl is the number of points put into the
    /// tier, and skillPointsOnTier is read as rising cumulative thresholds. OnGUI reads entries 0
    /// to 4 and treats the last entry as the tier maximum, so each array needs at least five
    /// entries.
    /// </summary>
    [System.Serializable]
    public struct structTier
    {
        public int lvl;
        public int[] skillPointsOnTier;
    }

    /// <summary>
    /// Bundles references to other controllers. Initialize fills every field except playerControl,
    /// which this class never assigns; it must be set from outside before OnGUI or the
    /// passive-effect methods run.
    /// </summary>
    public struct RemoteScript
    {
        public Game_Control gameControl;
        public Player_Control playerControl;
        public Skillbutton_Control skillButtonControl;
        public GUI_shop shopControl;
        public GUI_Inventory inventoryControl;
    }

    public float cooldownMulti = 1.0f;          // Cooldown modifier

    /// <summary>
    /// Holds localized strings, each translated when a Key is constructed. Initialize builds one
    /// Key, so the texts stay in the language that was active at that moment.
    /// </summary>
    private class Key
    {
        public string passive = Localization.Translate("Skills.passive.name");
        public string active = Localization.Translate("Skills.active.name");
        public string booster = Localization.Translate("Skills.booster.name");

        public string treeName_0 = Localization.Translate("Skills.treeName.00");
        public string treeName_1 = Localization.Translate("Skills.treeName.01");
        public string treeName_2 = Localization.Translate("Skills.treeName.02");
        public string treeName_3 = Localization.Translate("Skills.treeName.03");

        /// <summary>
        /// Shown in orange beside the fourth tree tab only.
        /// </summary>
        public string balancing_text = Localization.Translate("Skills.balancing.text");

        public string tier_text = Localization.Translate("Skills.tier.text");
        public string pointsAvaliable_text = Localization.Translate("Skills.pointsAvaliable.text");
        public string pointsNotAvaliable_text = Localization.Translate("Skills.pointsNotAvaliable.text");
        public string tierMaxedOut_text = Localization.Translate("Skills.tierMaxedOut.text");
        public string defaultSkill_text = Localization.Translate("Skills.defaultSkill.text");
        public string skillMaxedOut_text = Localization.Translate("Skills.skillMaxedOut.text");
        public string needTierLvl_text = Localization.Translate("Skills.needTierLvl.text");
        public string learnSkillFirst_text = Localization.Translate("Skills.learnSkillFirst.text");
        public string skillNotAvaliable_text = Localization.Translate("Skills.skillNotAvaliable.text");
        public string increaseTier_text = Localization.Translate("Skills.increaseTier.text");
        public string increaseSkill_text = Localization.Translate("Skills.increaseSkill.text");
        public string dragSkillHere_text = Localization.Translate("Skills.dragSkillHere.text");
        public string resetAvaliable_text = Localization.Translate("Skills.resetAvaliable.text");
        public string resetNotAvaliable_text = Localization.Translate("Skills.resetNotAvaliable.text");
        public string resetSecureCheck_text = Localization.Translate("Skills.resetSecureCheck.text");

        /// <summary>
        /// Initialize regroups these per-tree tier description lines into the tierInfo1 to
        /// tierInfo4 arrays, each indexed by tree.
        /// </summary>
        public string tier_00_00_text = Localization.Translate("Skills.tier.00.00.text");
        public string tier_00_01_text = Localization.Translate("Skills.tier.00.01.text");
        public string tier_00_02_text = Localization.Translate("Skills.tier.00.02.text");
        public string tier_00_03_text = Localization.Translate("Skills.tier.00.03.text");

        public string tier_01_00_text = Localization.Translate("Skills.tier.01.00.text");
        public string tier_01_01_text = Localization.Translate("Skills.tier.01.01.text");
        public string tier_01_02_text = Localization.Translate("Skills.tier.01.02.text");
        public string tier_01_03_text = Localization.Translate("Skills.tier.01.03.text");

        public string tier_02_00_text = Localization.Translate("Skills.tier.02.00.text");
        public string tier_02_01_text = Localization.Translate("Skills.tier.02.01.text");
        public string tier_02_02_text = Localization.Translate("Skills.tier.02.02.text");
        public string tier_02_03_text = Localization.Translate("Skills.tier.02.03.text");

        public string tier_03_00_text = Localization.Translate("Skills.tier.03.00.text");
        public string tier_03_01_text = Localization.Translate("Skills.tier.03.01.text");
        public string tier_03_02_text = Localization.Translate("Skills.tier.03.02.text");
        public string tier_03_03_text = Localization.Translate("Skills.tier.03.03.text");
    }

    /// <summary>
    /// Used both as a draw tint and as a multiplier: fillColor * alphaColor keeps RGB and scales
    /// alpha to 0.3.
    /// </summary>
    private Color alphaColor = new Color(1.0f, 1.0f, 1.0f, 0.3f);
    /// <summary>
    /// Frame tint for skills whose tier threshold is not reached or whose parent skill is
    /// unlearned.
    /// </summary>
    private Color greyColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
    /// <summary>
    /// Frame tint for skills that have levels only from items (lvl 0 but an item bonus).
    /// </summary>
    private Color orangeColor = new Color(0.8f, 0.5f, 0.0f, 1.0f);
    /// <summary>
    /// Only the number of names is used, as treeCount.
    /// </summary>
    private static readonly string[] eSkillTreeTypeNames = System.Enum.GetNames(typeof(eSkillTreeType));
    private Key keyword;

    public Texture2D texWinSecureCheck;
    public Rect posWinSecureCheck;
    private Rect rectWinSecureCheck;
    public Vector2 posTextSecureCheck;
    private Rect rectTextSecureCheck;
    public Color colorTextSecureCheck;
    public float fontSizeTextSecureCheck;

    public Texture2D texBtContinue;
    public Vector2 posBtContinue;
    private Rect rectBtContinue;

    public Texture2D texBtCancel;
    public Vector2 posBtCancel;
    private Rect rectBtCancel;

    public Texture2D texBtInfo;
    public Texture2D texBtInfoStrong;
    public Texture2D texInfo;
    /// <summary>
    /// Set by a click on the top-left info square in Update. While it is set, OnGUI draws the
    /// full-screen info texture and Update ignores all other input until the mouse button is
    /// released.
    /// </summary>
    private bool infoActive;

    /// <summary>
    /// One entry per skill tree, indexed by eSkillTreeType. InitGUI lays out one skill list per
    /// entry, so it must not be longer than skills.
    /// </summary>
    public structTier[] tier;

    /// <summary>
    /// Per-tree level bonus added to every skill in that tree that already has at least one level
    /// from points, items or a shared skill. Initialize replaces it with a zeroed array sized
    /// treeCount.
    /// </summary>
    public int[] allSkillsAdd;
    /// <summary>
    /// Per-skill item bonuses returned by GetItemSkillBonus. They add to displayed and effective
    /// levels but never to lvl itself.
    /// </summary>
    public int skillAddMultishot;
    public int skillAddPoisonArrow;
    public int skillAddFireArrow;
    public int skillAddIceBolt;
    public int skillAddAssault;
    public int skillAddBash;
    public int skillAddPoisonCast;
    public int skillAddPhlebotomy;
    public int skillAddSparks;
    public int skillAddChainL;
    public int skillAddFireBall;
    public int skillAddFrostOrb;
    public int skillAddElementalStrike;
    public int skillAddSweep;
    public int skillAddWildblow;

    public Texture2D texSkillFrame;
    public Texture2D texSkillEquipFrame;
    public Texture2D texPassiveFrame;
    public Texture2D texBoostFrame;
    /// <summary>
    /// Animation frames indexed by (int)skillSelectionTimer, which stays in [0, 9), so each
    /// selection array needs at least nine frames.
    /// </summary>
    public Texture2D[] texSkillSelected;
    public Texture2D[] texPassiveSelected;
    /// <summary>
    /// Indexed by a level step clamped to 1..12 (a level of 0 draws nothing in the tree), so each
    /// level array needs at least thirteen entries.
    /// </summary>
    public Texture2D[] texSkillLevel;
    public Texture2D[] texPassiveLevel;
    public Texture2D texSkillConnector;
    public Texture2D texTierUpOn;
    public Texture2D texTierUpOff;
    public Texture2D texTierFrame;
    public Texture2D texTierHideEnergy;
    public Texture2D texTierBar;
    public Texture2D texTierDot;
    public Texture2D texHeaderLine;
    public Texture2D texFrameInitCooldown;
    public Texture2D texCooldown;
    public Texture2D texInduction;
    public Texture2D texBlack;
    public Texture2D texInfoIcon;
    public Texture2D texEquipedSkillsBg;
    public Texture2D texButtonCancel;
    public Texture2D texButtonLvlUpOn;
    public Texture2D texButtonLvlUpOff;
    public Texture2D texResetButton;
    public Texture2D texResetButtonOff;
    private Texture2D texButtonLvlUp;

    /// <summary>
    /// Tree tab captions indexed by eSkillTreeType, filled in Initialize.
    /// </summary>
    private string[] strTreeName;
    public Texture2D texTreeActive;
    public Texture2D texTreeInactive;

    public GUISkin guiSkinIblis;
    public Color colorSkillActive;
    public Color colorSkillPassive;
    public bool guiActive = false;

    /// <summary>
    /// Layout unit in pixels, Screen.height / gameControl.boxSideDiv, computed once in Initialize.
    /// Every pos* field is in these units and InitGUI multiplies it into the matching rect* field.
    /// </summary>
    private float boxSide;

    private Rect rectIconCooldown;
    public Rect posIconCooldown;
    private Rect rectIconInduction;
    public Rect posIconInduction;

    private Rect rectFrameInitCooldown;
    public Rect posFrameInitCooldown;
    public Color colorFrameInitCooldown;
    private Rect rectHeaderLine;
    public Rect posHeaderLine;
    private Rect rectSkillLevel;
    public Rect posSkillLevel;
    private Rect rectSkillPointsAvaliable;
    public Rect posSkillPointsAvaliable;
    private Rect rectSkillPointsAvaliableText;
    public Rect posSkillPointsAvaliableText;

    private Rect rectButtonCancel;
    private Rect rectButtonLvlUp;
    public Rect posButtonLvlUp;
    private Rect rectLvlUpText;
    public Rect posLvlUpText;
    private Rect[] rectTreeButton;
    public Rect[] posTreeButton;
    private Rect[] rectTreeName;
    public Rect[] posTreeName;
    /// <summary>
    /// Font sizes are fractions of boxSide. OnGUI writes (int)(boxSide * size) into the skin's
    /// custom styles before the labels that use them.
    /// </summary>
    public float fontsizeTreeName = 0;
    public Color colorTreeName;
    public Color colorTreeNameSelected;
    private Rect rectSkillName;
    public Rect posSkillName;
    public float fontsizeSkillName = 0;
    public Color colorSkillName;
    private Rect rectSkillInfo1;
    public Rect posSkillInfo1;
    private Rect rectSkillInfo2;
    public Rect posSkillInfo2;
    private Rect rectSkillInfo3;
    public Rect posSkillInfo3;
    private Rect rectSkillInfo4;
    public Rect posSkillInfo4;
    private Rect[] rectSkillParamText;
    public Rect[] posSkillParamText;
    public Color colorParamText;
    private Rect[] rectSkillParamValue;
    public Rect[] posSkillParamValue;
    public Color colorParamValue;
    public Color colorParamNorm;
    public Color colorParamNext;
    public float fontSizeText;
    public Color colorText;
    /// <summary>
    /// Offset in boxes added to each skill button's row and tier position in InitGUI.
    /// </summary>
    public Rect posSkillButtonCorrection;

    private Rect rectCoolDown;
    public Rect posCoolDown;
    public Color colorCoolDown;
    private Rect rectInduction;
    public Rect posInduction;
    public Color colorInduction;
    private Rect rectWindow;
    private Rect rectEquipedSkillsBg;
    public Rect posEquipedSkillsBg;
    private Rect rectResetButton;
    public Rect posResetButton;
    private Rect rectResetText;
    public Vector2 posResetText;
    private Rect rectInfoIconText;
    public Rect posInfoIconText;

    private Rect rectTierUp;
    public Rect posTierUp;
    private Rect rectTierHideEnergy;
    public Rect posTierHideEnergy;
    private Rect rectTierFrame;
    public Rect posTierFrame;
    public Rect posTierEnergy;
    public Rect posTierDot;
    public Rect posTierNumbers;
    public float fontsizeTierNumbers = 0;
    public Color colorEquipedSkillsBg;
    public Color colorTierNumbers;
    public Color colorTierEnergy;
    public RemoteScript remote;

    /// <summary>
    /// One list per tree, in the order Resources.LoadAll returned the assets. selectedSkill and
    /// skillsEquip store indices into these lists, so reordering the assets changes what those
    /// indices point at.
    /// </summary>
    public List<SkillClass>[] skills;
    /// <summary>
    /// Counts only tier purchases made through the level-up button; ResetAllSkills leaves it
    /// unchanged.
    /// </summary>
    private int[] tierPoints;           // Stores all added tier points
    /// <summary>
    /// Five equip slots, each holding (tree index, skill index). y = -1 marks an empty slot, with x
    /// then 0. Update keeps a skill in at most one slot by clearing its previous slot before
    /// placing it.
    /// </summary>
    public Vector2Int[] skillsEquip;
    private Rect[] rectSkillsEquip;
    public Rect[] posSkillsEquip;

    /// <summary>
    /// Selected skill index per tree, so switching tabs returns to the last selection in each tree.
    /// Every entry starts at 0.
    /// </summary>
    private int[] selectedSkill;
    private eSkillTreeType activeTree;
    /// <summary>
    /// Equals the number of eSkillTreeType values and sizes the per-tree arrays, the skill lists
    /// and the tab rects.
    /// </summary>
    private int treeCount;
    /// <summary>
    /// Recomputed on every OnGUI pass: true when the level-up button is live for the current tier
    /// or skill.
    /// </summary>
    private bool lvlUp;
    /// <summary>
    /// When true, the info panel and level-up button act on the active tree's tier bar instead of
    /// the selected skill. Any skill click clears it and the tier button sets it.
    /// </summary>
    private bool tierUpActive = false;
    /// <summary>
    /// Tier description lines, each array indexed by tree.
    /// </summary>
    private string[] tierInfo1;
    private string[] tierInfo2;
    private string[] tierInfo3;
    private string[] tierInfo4;
    /// <summary>
    /// Scratch text reused by OnGUI, first for the skill-type caption and then for the colored
    /// points count.
    /// </summary>
    private string helpText;

    /// <summary>
    /// mouseDown means the button was pressed on an equippable skill but the cursor has not yet
    /// moved far enough for a drag. mouseDrag means a drag is in progress and the icon follows the
    /// cursor.
    /// </summary>
    private bool mouseDown = false;
    private bool mouseDrag = false;
    /// <summary>
    /// Public, so other code can make Update swallow input until the left button is released.
    /// </summary>
    public bool waitMouseUp = false;
    /// <summary>
    /// GUI-space position where the current press started; the drag threshold is measured from it.
    /// </summary>
    private Vector2 mousePos;
    /// <summary>
    /// wasGrey and timeOffset restart the slot-frame pulse at phase zero each time equipping
    /// becomes possible.
    /// </summary>
    private bool wasGrey = true;
    /// <summary>
    /// True when the press started on a tree button, false when it started on an equip slot. A drag
    /// out of a slot empties that slot as soon as the drag begins.
    /// </summary>
    private bool fromTree = false;
    /// <summary>
    /// Advances by skillSelectionSpeed per second and wraps to 0 at 9, selecting the highlight
    /// animation frame.
    /// </summary>
    private float skillSelectionTimer = 0.0f;
    public float skillSelectionSpeed;
    public Color colorSelectedSkill;
    public Color colorSkillLevel;
    private float timeOffset;

    public int baseCostReset;
    public int currentCostReset;
    /// <summary>
    /// While true, the reset confirmation dialog is shown and the other buttons ignore clicks.
    /// </summary>
    public bool skillResetSecureCheckActive= false;

    /// <summary>
    /// Returns the item-granted level bonus for an active attack skill. Only oneHitCon skills with
    /// AttackEffect are looked up, and each listed playerSkillType maps to its own skillAdd field.
    /// Anything else, including passive and booster skills, yields 0.
    /// </summary>
    public int GetItemSkillBonus(SkillClass skill)
    {
        if (skill.skillType == eSkillType.oneHitCon && skill.effect == eSkillEffect.AttackEffect)
        {
            if (skill.playerSkillType == ePlayerSkillType.multishot)
                return skillAddMultishot;
            else if (skill.playerSkillType == ePlayerSkillType.poisonArrow)
                return skillAddPoisonArrow;
            else if (skill.playerSkillType == ePlayerSkillType.fireArrow)
                return skillAddFireArrow;
            else if (skill.playerSkillType == ePlayerSkillType.iceBolt)
                return skillAddIceBolt;
            else if (skill.playerSkillType == ePlayerSkillType.assault)
                return skillAddAssault;
            else if (skill.playerSkillType == ePlayerSkillType.bash)
                return skillAddBash;
            else if (skill.playerSkillType == ePlayerSkillType.poisonCast)
                return skillAddPoisonCast;
            else if (skill.playerSkillType == ePlayerSkillType.teeth)
                return skillAddPhlebotomy;
            else if (skill.playerSkillType == ePlayerSkillType.elementalStrike)
                return skillAddElementalStrike;
            else if (skill.playerSkillType == ePlayerSkillType.sweep)
                return skillAddSweep;
            else if (skill.playerSkillType == ePlayerSkillType.wildBlow)
                return skillAddWildblow;
            else if (skill.playerSkillType == ePlayerSkillType.lightningBolt)
                return skillAddSparks;
            else if (skill.playerSkillType == ePlayerSkillType.chainLightning)
                return skillAddChainL;
            else if (skill.playerSkillType == ePlayerSkillType.fireBall)
                return skillAddFireBall;
            else if (skill.playerSkillType == ePlayerSkillType.frostsphere)
                return skillAddFrostOrb;
        }
        return 0;
    }

    /// <summary>
    /// Per-frame input handling while the screen is open; OnGUI draws from the state set here. The
    /// order of priority is: waiting for release, the info overlay, an ongoing press or drag, and
    /// only then a new click.
    /// </summary>
    void Update()
    {
        if (guiActive)
        {
            // Runs before the early returns, so the highlight keeps animating while input is
            // blocked.
            skillSelectionTimer += skillSelectionSpeed * Time.deltaTime;
            // Wrapping at 9 keeps (int)skillSelectionTimer in 0..8 for the frame arrays.
            if (skillSelectionTimer >= 9.0f)
            {
                skillSelectionTimer = 0.0f;
            }
            // Returns every frame until the release, so no new click is read while waiting.
            if (waitMouseUp)
            {
                if(Input.GetMouseButtonUp(0))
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

            if (mouseDown || mouseDrag)
            {
                // A press becomes a drag once the cursor has moved more than a fifth of a box from
                // where it started; with boxSide 120 that is 24 pixels.
                if (mouseDown && Vector2.Distance(mousePos, MousePosGUI()) > boxSide / 5.0f)
                {
                    remote.gameControl.SfxPlay(eUIsoundType.skillPickUp);
                    mouseDrag = true;
                    mouseDown = false;
                    // A skill dragged out of a slot is removed from it at once. Dropping it on a
                    // slot equips it again, and dropping it anywhere else leaves it unequipped.
                    if (!fromTree)
                    {
                        skillsEquip[GetIndexFromSkillsEquip((int)activeTree, selectedSkill[(int)activeTree])] = new Vector2Int(0, -1);
                    }
                }

                // Release ends the press or drag. A press that never moved only selects the skill.
                if (Input.GetMouseButtonUp(0))
                {
                    if (mouseDrag)
                    {
                        // Checks all five slot rects against the release point.
                        for (int i = 0; i < 5; i++)
                        {
                            if (rectSkillsEquip[i].Contains(MousePosGUI()))
                            {
                                // Dropping on the slot the skill already occupies changes nothing
                                // and plays no sound.
                                if (skillsEquip[i] != new Vector2Int((int)activeTree, selectedSkill[(int)activeTree]))
                                {
                                    // Clears any other slot holding this skill, so it never sits
                                    // in two slots. The previous occupant of slot i is overwritten
                                    // and becomes unequipped.
                                    int index = GetIndexFromSkillsEquip((int)activeTree, selectedSkill[(int)activeTree]);
                                    if (index >= 0)
                                    {
                                        skillsEquip[index] = new Vector2Int(0, -1);
                                    }
                                    skillsEquip[i] = new Vector2Int((int)activeTree, selectedSkill[(int)activeTree]);
                                    remote.gameControl.SfxPlay(eUIsoundType.skillDrop);
                                }
                            }
                        }
                    }

                    mouseDown = false;
                    mouseDrag = false;
                }

            }
            else
            {
                // A new left click while no reset dialog is open. GetMouseButtonDown is true only
                // in the frame of the press.
                if (!skillResetSecureCheckActive && Input.GetMouseButtonDown(0))
                {
                    // The top-left one-box square is the info button drawn by OnGUI. A click there
                    // opens the overlay and skips the skill hit tests.
                    Rect rectInfo = new Rect(0, 0, boxSide, boxSide);
                    if (rectInfo.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)))
                    {
                        infoActive = true;
                        return;
                    }
                    mousePos = MousePosGUI();
                    // Hit-tests every button of the active tree, including any that OnGUI skips
                    // drawing.
                    for (int i = 0; i < skills[(int)activeTree].Count; i++)
                    {
                        if (skills[(int)activeTree][i].rectButton.Contains(mousePos))
                        {
                            int itemSkillBonus = GetItemSkillBonus(skills[(int)activeTree][i]);
                            if (selectedSkill[(int)activeTree] != i) remote.gameControl.SfxPlay(eUIsoundType.buttonClick);
                            tierUpActive = false;
                            selectedSkill[(int)activeTree] = i;
                            // Operator precedence makes this (level with item bonus > 0 AND active
                            // skill) OR lvlMax == 0. Learned active skills and fixed default
                            // skills can be dragged; others are only selected. For example, an
                            // active skill at lvl 0 with item bonus 1 is draggable.
                            if ((skills[(int)activeTree][selectedSkill[(int)activeTree]].lvl + itemSkillBonus) > 0 && skills[(int)activeTree][selectedSkill[(int)activeTree]].skillType == eSkillType.oneHitCon || skills[(int)activeTree][selectedSkill[(int)activeTree]].lvlMax == 0)
                            {
                                mouseDown = true;
                                fromTree = true;
                            }
                        }
                    }
                    // Clicking a filled slot switches to that skill's tree, selects the skill and
                    // arms a drag out of the slot.
                    for (int i = 0; i < 5; i++)
                    {
                        if (rectSkillsEquip[i].Contains(mousePos) && skillsEquip[i].y >= 0)
                        {
                            remote.gameControl.SfxPlay(eUIsoundType.buttonClick);
                            tierUpActive = false;
                            activeTree = (eSkillTreeType)skillsEquip[i].x;
                            selectedSkill[(int)activeTree] = skillsEquip[i].y;
                            mouseDown = true;
                            fromTree = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Converts Input.mousePosition (origin bottom-left) to GUI coordinates (origin top-left) by
    /// flipping y; y = 100 on a 1080-high screen becomes 980.
    /// </summary>
    private Vector2 MousePosGUI()
    {
        return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
    }

    /// <summary>
    /// Returns the first slot holding the given (tree, skill) pair, or -1 if no slot does.
    /// </summary>
    private int GetIndexFromSkillsEquip(int treeIndex, int skillIndex)
    {
        for (int i = 0; i < 5; i++)
        {
            if (skillsEquip[i].x == treeIndex && skillsEquip[i].y == skillIndex)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Draws the whole screen and handles its buttons. IMGUI calls it more than once per frame, and
    /// InitGUI rebuilds the rects on each call, so they follow Screen.width changes while boxSide
    /// keeps its Initialize value.
    /// </summary>
    private void OnGUI()
    {
        if (guiActive)
        {
            InitGUI();

            GUI.skin = guiSkinIblis;
            GUI.depth = 5;

            // Dark full-screen backdrop at 75% opacity.
            GUI.color = new Color(0, 0, 0, 0.75f);
            GUI.DrawTexture(rectWindow, texBlack);

            // Tier threshold numbers are stacked upward one box apart, lowest threshold at the
            // bottom: label i shows skillPointsOnTier[i - 1].
            GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontsizeTierNumbers);
            GUI.color = colorTierNumbers;
            for (int i = 1; i < 6; i++)
            {
                GUI.Label(new Rect(posTierNumbers.xMin * boxSide, posTierNumbers.yMin * boxSide - i * boxSide, posTierNumbers.width * boxSide, posTierNumbers.height * boxSide), tier[(int)activeTree].skillPointsOnTier[i - 1].ToString(), "bold_center");
            }

            GUI.color = Color.white;
            GUI.DrawTexture(rectTierFrame, texTierFrame);

            GUI.color = colorTierEnergy;
            // Fills the tier bar. Segment i spans from threshold i-1 (or 0) to threshold i and is
            // one box high. The loop finds the first segment whose threshold is not below lvl,
            // raises the bar by the fraction reached in it, and dots thresholds already passed.
            // With thresholds 2,5 and lvl 3, segment 0 gets a dot, segment 1 gets quote
            // (3-2)/(5-2) = 0.33, and the loop stops.
            int skillPoints = tier[(int)activeTree].lvl;
            for (int i = 0; i < 5; i++)
            {
                if (skillPoints <= tier[(int)activeTree].skillPointsOnTier[i])
                {
                    float quote;
                    if (i == 0)
                    {
                        quote = (float)skillPoints / (float)tier[(int)activeTree].skillPointsOnTier[i];
                    }
                    else
                    {
                        quote = (float)(skillPoints - tier[(int)activeTree].skillPointsOnTier[i - 1]) / (float)(tier[(int)activeTree].skillPointsOnTier[i] - tier[(int)activeTree].skillPointsOnTier[i - 1]);
                    }
                    // The top edge of the bar sits i + quote boxes above the base position.
                    GUI.DrawTexture(new Rect(posTierEnergy.xMin * boxSide, posTierEnergy.yMin * boxSide - i * boxSide - quote * boxSide, posTierEnergy.width * boxSide, (i + 1) * boxSide), texTierBar);

                    // Reaching a threshold exactly also marks it with a dot.
                    if (skillPoints == tier[(int)activeTree].skillPointsOnTier[i])
                    {
                        GUI.DrawTexture(new Rect(posTierDot.xMin * boxSide, posTierDot.yMin * boxSide - (i + 1) * boxSide, posTierDot.width * boxSide, posTierDot.width * boxSide), texTierDot);
                    }
                    break;
                }
                else
                {
                    if (skillPoints > tier[(int)activeTree].skillPointsOnTier[0])
                    {
                        GUI.DrawTexture(new Rect(posTierDot.xMin * boxSide, posTierDot.yMin * boxSide - (i + 1) * boxSide, posTierDot.width * boxSide, posTierDot.width * boxSide), texTierDot);
                    }
                }
            }

            GUI.DrawTexture(rectTierHideEnergy, texTierHideEnergy);

            GUI.color = Color.white;
            // Tier button. It is shown pressed and animated while the tier is selected; otherwise
            // a click selects the tier.
            if (tierUpActive)
            {
                GUI.DrawTexture(rectTierUp, texTierUpOn);
                GUI.color = colorSelectedSkill;
                GUI.DrawTexture(rectTierUp, texSkillSelected[(int)skillSelectionTimer]);
            }
            else
            {
                // GUI.Button is evaluated first, so the button still draws while the reset dialog
                // is open; only its action is blocked.
                if (GUI.Button(rectTierUp, texTierUpOff, "button") && !skillResetSecureCheckActive)
                {
                    remote.gameControl.SfxPlay(eUIsoundType.buttonClick);
                    tierUpActive = true;
                }
            }

            for (int i = 0; i < skills[(int)activeTree].Count; i++)
            {
                // Skills whose NameID equals this literal get no button drawn, but Update's hit
                // test still covers them.
                if(skills[(int)activeTree][i].NameID != "弩箭掌握")
                {
                    // Level coming from a linked shared skill, added into the displayed level
                    // below.
                    int externForceLvl = 0;
                    if (skills[(int)activeTree][i].sharedSkill != null)
                    {
                        externForceLvl = skills[(int)activeTree][i].sharedSkill.lvl;
                    }
                    int itemSkillBonus = GetItemSkillBonus(skills[(int)activeTree][i]);

                    // Booster
                    if(skills[(int)activeTree][i].boosterSkill != null)
                    {
                        GUI.color = alphaColor;
                        if(skills[(int)activeTree][i].boosterSkill.lvl > 0)
                        {
                            GUI.color = Color.white;
                        }
                        // Connector from the booster's button down to this skill. It is opaque
                        // only once the booster has a level, and its height is the vertical gap
                        // between the two buttons.
                        GUI.DrawTexture(new Rect(skills[(int)activeTree][i].boosterSkill.rectButton.xMin, skills[(int)activeTree][i].boosterSkill.rectButton.yMin + 0.5f * boxSide, boxSide, skills[(int)activeTree][i].rectButton.yMin - skills[(int)activeTree][i].boosterSkill.rectButton.yMin), texSkillConnector);
                    }

                    // Selected Highlight
                    if (!tierUpActive)
                    {
                        // Tints the highlight frame drawn next. The frame block resets the color
                        // to white afterwards.
                        if (i == selectedSkill[(int)activeTree])
                        {
                            GUI.color = colorSelectedSkill;
                        }
                    }

                    // Frame
                    if (!tierUpActive)
                    {
                        if (i == selectedSkill[(int)activeTree])
                        {
                            // Boosters use the active-skill highlight frames; passives use their
                            // own set.
                            if (skills[(int)activeTree][i].skillType == eSkillType.oneHitCon || skills[(int)activeTree][i].skillType == eSkillType.booster)
                            {
                                GUI.DrawTexture(skills[(int)activeTree][i].rectButton, texSkillSelected[(int)skillSelectionTimer]);
                            }
                            else if (skills[(int)activeTree][i].skillType == eSkillType.passive)
                            {
                                GUI.DrawTexture(skills[(int)activeTree][i].rectButton, texPassiveSelected[(int)skillSelectionTimer]);
                            }
                            GUI.color = Color.white;
                        }
                    }

                    // Buttons with Icons
                    // 01 - Set Skill GUI Color
                    GUI.color = Color.white;
                    // Frame tint rules, where later checks win: grey if the skill's tier threshold
                    // is not reached, orange if only items grant levels, grey again if a parent
                    // skill is unlearned. For example, tier 2 with thresholds 2,5 needs a tier lvl
                    // of 5.
                    if (skills[(int)activeTree][i].tier > 0 && tier[(int)activeTree].lvl < tier[(int)activeTree].skillPointsOnTier[skills[(int)activeTree][i].tier - 1])
                    {
                        GUI.color = greyColor;
                    }

                    if (itemSkillBonus > 0 && skills[(int)activeTree][i].lvl == 0)
                    {
                        GUI.color = orangeColor;
                    }

                    if (skills[(int)activeTree][i].parentSkill != null && skills[(int)activeTree][i].parentSkill.lvl == 0)
                    {
                        GUI.color = greyColor;
                    }

                    // 02 - Display Buttons
                    if (skills[(int)activeTree][i].skillType == eSkillType.oneHitCon)
                    {
                        GUI.DrawTexture(skills[(int)activeTree][i].rectButton, texSkillFrame);
                    }
                    else if (skills[(int)activeTree][i].skillType == eSkillType.booster)
                    {
                        GUI.DrawTexture(skills[(int)activeTree][i].rectButton, texBoostFrame);
                    }
                    else if (skills[(int)activeTree][i].skillType == eSkillType.passive)
                    {
                        GUI.DrawTexture(skills[(int)activeTree][i].rectButton, texPassiveFrame);
                    }

                    // 03 - Set Icon GUI Color
                    Color fillColor = colorSkillPassive;
                    // Icon tint uses the same tests, but an item bonus restores the full fill
                    // color even when the tier is locked. An unlearned parent still fades the
                    // icon.
                    if (skills[(int)activeTree][i].skillType == eSkillType.oneHitCon)
                    {
                        fillColor = colorSkillActive;
                    }
                    GUI.color = fillColor;

                    if (skills[(int)activeTree][i].tier > 0 && tier[(int)activeTree].lvl < tier[(int)activeTree].skillPointsOnTier[skills[(int)activeTree][i].tier - 1])
                    {
                        GUI.color = fillColor * alphaColor;
                    }

                    if (itemSkillBonus > 0)
                    {
                        GUI.color = fillColor;
                    }

                    if (skills[(int)activeTree][i].parentSkill != null && skills[(int)activeTree][i].parentSkill.lvl == 0)
                    {
                        GUI.color = fillColor * alphaColor;
                    }

                    // 04 - Display Icon
                    GUI.DrawTexture(skills[(int)activeTree][i].rectButton, skills[(int)activeTree][i].icon);

                    // 04 - Display Level
                    GUI.color = colorSkillLevel;
                    // The tree-wide bonus counts only for skills that already have a level from
                    // some source, so unlearned skills stay at 0.
                    int allSkillsAddLocal = 0;

                    if ((skills[(int)activeTree][i].lvl + itemSkillBonus + externForceLvl) > 0)
                    {
                        allSkillsAddLocal = allSkillsAdd[(int)activeTree];
                    }
                    // Level fraction scaled to 12 steps: lvl 3 plus item 1 of lvlMax 8 gives
                    // 4/8*12 = 6, texture index 6. Default skills (lvlMax 0) show full and a level
                    // of 0 draws nothing. Other values are clamped to 1..12, so a small level
                    // still shows one step and bonuses beyond lvlMax stop at 12.
                    float quote = (float)(skills[(int)activeTree][i].lvl + itemSkillBonus + externForceLvl + allSkillsAddLocal) / (float)skills[(int)activeTree][i].lvlMax * 12.0f;
                    if (skills[(int)activeTree][i].lvlMax == 0)
                    {
                        quote = 12.0f;
                    }
                    if (quote > 0)
                    {
                        if (quote < 1.0f)
                        {
                            quote = 1.0f;
                        }
                        else if (quote > 12.0f)
                        {
                            quote = 12.0f;
                        }
                        if (skills[(int)activeTree][i].skillType == eSkillType.oneHitCon || skills[(int)activeTree][i].skillType == eSkillType.booster)
                        {
                            GUI.DrawTexture(skills[(int)activeTree][i].rectButton, texSkillLevel[(int)quote]);
                        }
                        else if (skills[(int)activeTree][i].skillType == eSkillType.passive)
                        {
                            GUI.DrawTexture(skills[(int)activeTree][i].rectButton, texPassiveLevel[(int)quote]);
                        }
                    }

                    // Reset Alpha
                    GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                }
            }

            // Prepare
            GUI.skin.customStyles[1].fontSize = (int)(boxSide * fontsizeTreeName);
            // Tree tabs. The active tab is drawn plain, and the others are buttons that switch
            // activeTree; selectedSkill is kept per tree.
            for (int i = 0; i < treeCount; i++)
            {
                // Tab index 3 also gets a balancing note half a box below its caption, set in the
                // body text size.
                if (i == 3)
                {
                    GUI.skin.customStyles[1].fontSize = (int)(boxSide * fontSizeText);
                    GUI.color = new Color(0.7f, 0.7f, 0.7f, 0.6f);
                    GUI.Label(new Rect(rectTreeName[i].xMin, rectTreeName[i].yMin + 0.5f * boxSide, 0, 0), "<color=#ff9933>(" + keyword.balancing_text + ")</color>", "header_center");
                }

                if (i == (int)activeTree)
                {
                    GUI.color = Color.white;
                    GUI.DrawTexture(rectTreeButton[i], texTreeActive);

                    GUI.skin.customStyles[1].fontSize = (int)(boxSide * fontsizeTreeName);
                    GUI.color = colorTreeNameSelected;
                    GUI.Label(rectTreeName[i], strTreeName[i], "header_center");
                }
                else
                {
                    GUI.skin.customStyles[1].fontSize = (int)(boxSide * fontsizeTreeName);
                    GUI.color = colorTreeName;
                    GUI.Label(rectTreeName[i], strTreeName[i], "header_center");
                    // Each tree plays an intro sound when selected; the Exorcist and Magus trees
                    // share one.
                    if (GUI.Button(rectTreeButton[i], texTreeInactive, "button") && !skillResetSecureCheckActive)
                    {
                        activeTree = (eSkillTreeType)i;
                        if (activeTree == eSkillTreeType.Warrior) remote.gameControl.SfxPlay(eUIsoundType.tierIntro1);
                        if (activeTree == eSkillTreeType.Hunter) remote.gameControl.SfxPlay(eUIsoundType.tierIntro2);
                        if (activeTree == eSkillTreeType.Exorcist) remote.gameControl.SfxPlay(eUIsoundType.tierIntro3);
                        if (activeTree == eSkillTreeType.Magus) remote.gameControl.SfxPlay(eUIsoundType.tierIntro3);
                    }

                }
            }

            // Info panel: the tier description and progress when the tier is selected, otherwise
            // the selected skill's details.
            if (tierUpActive)
            {
                GUI.color = colorSkillName;
                GUI.skin.customStyles[1].fontSize = (int)(boxSide * fontsizeSkillName);
                GUI.Label(rectSkillName, strTreeName[(int)activeTree], "header_center");
                GUI.color = colorText;
                GUI.skin.customStyles[3].fontSize = (int)(boxSide * fontSizeText);
                GUI.Label(rectSkillInfo1, tierInfo1[(int)activeTree], "normal_left");
                GUI.Label(rectSkillInfo2, tierInfo2[(int)activeTree], "normal_left");
                GUI.Label(rectSkillInfo3, tierInfo3[(int)activeTree], "normal_left");
                GUI.Label(rectSkillInfo4, tierInfo4[(int)activeTree], "normal_left");

                GUI.color = colorSkillLevel;
                GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeText);
                // Progress is shown as lvl over the last threshold, which is the tier maximum.
                GUI.Label(rectSkillLevel, string.Format("{0:0}/{1:0} (" + keyword.tier_text + ")", tier[(int)activeTree].lvl, tier[(int)activeTree].skillPointsOnTier[tier[(int)activeTree].skillPointsOnTier.Length - 1]), "bold_center");
            }
            else
            {
                if (skills[(int)activeTree][selectedSkill[(int)activeTree]] != null)
                {
                    // Skill Level
                    SkillClass skillObjekt = skills[(int)activeTree][selectedSkill[(int)activeTree]];
                    int externForceLvl = 0;
                    if (skillObjekt.sharedSkill != null)
                    {
                        externForceLvl = skillObjekt.sharedSkill.lvl;
                    }

                    int itemSkillBonus = GetItemSkillBonus(skillObjekt);

                    // Same tree-bonus rule as the button levels: it counts only once the skill has
                    // a level.
                    int allSkillsAddLocal = 0;
                    if ((skillObjekt.lvl + externForceLvl + itemSkillBonus) > 0)
                    {
                        allSkillsAddLocal = allSkillsAdd[(int)activeTree];
                    }

                    // Show Infos
                    GUI.color = colorSkillName;
                    GUI.skin.customStyles[1].fontSize = (int)(boxSide * fontsizeSkillName);
                    GUI.Label(rectSkillName, skillObjekt.NameID, "header_center");
                    GUI.color = colorText;
                    GUI.skin.customStyles[3].fontSize = (int)(boxSide * fontSizeText);
                    GUI.Label(rectSkillInfo1, skillObjekt.skillInfo1, "normal_left");
                    GUI.Label(rectSkillInfo2, skillObjekt.skillInfo2, "normal_left");
                    GUI.Label(rectSkillInfo3, skillObjekt.skillInfo3, "normal_left");

                    if (skillObjekt.param != null)
                    {
                        if (skillObjekt.param.Count > 0)
                        {
                            // Builds rich-text color tags as #RRGGBBAA from 0..1 color channels; r
                            // = 1 becomes 255, written ff.
                            string value = string.Format("<color=#{0:x2}{1:x2}{2:x2}{3:x2}>",
                                (int)(colorParamValue.r * 255f),
                                (int)(colorParamValue.g * 255f),
                                (int)(colorParamValue.b * 255f),
                                (int)(colorParamValue.a * 255f));

                            string normal = string.Format("<color=#{0:x2}{1:x2}{2:x2}{3:x2}>",
                                (int)(colorParamNorm.r * 255f),
                                (int)(colorParamNorm.g * 255f),
                                (int)(colorParamNorm.b * 255f),
                                (int)(colorParamNorm.a * 255f));

                            string next = string.Format("<color=#{0:x2}{1:x2}{2:x2}{3:x2}>",
                                (int)(colorParamNext.r * 255f),
                                (int)(colorParamNext.g * 255f),
                                (int)(colorParamNext.b * 255f),
                                (int)(colorParamNext.a * 255f));

                            GUI.skin.customStyles[3].fontSize = (int)(boxSide * fontSizeText);
                            GUI.skin.customStyles[8].fontSize = (int)(boxSide * fontSizeText);

                            // Only params with show set get a row. blankLine counts the visible
                            // rows and indexes the four row rects, so at most four shown params
                            // fit.
                            int blankLine = 0;
                            for (int i = 0; i < skillObjekt.param.Count; i++)
                            {
                                if (skillObjekt.param[i].show)
                                {
                                    GUI.color = colorParamText;
                                    GUI.Label(rectSkillParamText[blankLine], skillObjekt.param[i].strParamText, "normal_left");

                                    string str = "0.00";
                                    if(skillObjekt.param[i].isInt) str = "0";
                                    // Row format is prefix, current value, a » arrow, next-level
                                    // value, suffix. isInt params print without decimals.
                                    string stringFormat = value + "{0}</color>" + normal + "{1:" + str + "}</color>" + next + "»</color>" + next + "{2:" + str + "}</color>" + value + "{3}</color>";
                                    // value[0] is the 0 that Initialize inserts, so value[n] is
                                    // the value at effective level n and value2 is the next level.
                                    // Level 2 reads value[2] and value[3], so the array must reach
                                    // effective level + 1.
                                    float value1 = skillObjekt.param[i].value[skillObjekt.lvl + externForceLvl + itemSkillBonus + allSkillsAddLocal];
                                    float value2 = skillObjekt.param[i].value[skillObjekt.lvl + externForceLvl + itemSkillBonus + allSkillsAddLocal + 1];

                                    // Some params scale with a player stat. Both values are
                                    // multiplied by average melee or ranged damage, by force /
                                    // 100, or by an attribute; mainSkill uses spi.
                                    if (skillObjekt.param[i].basedOn != eBasedOn.none)
                                    {
                                        float multi = 0.0f;
                                        switch (skillObjekt.param[i].basedOn)
                                        {
                                            case eBasedOn.meleeDamage:
                                                multi = (remote.playerControl.attack[(int)eAttackMode.melee].damMin + remote.playerControl.attack[(int)eAttackMode.melee].damMax) / 2.0f;
                                                break;
                                            case eBasedOn.rangedDamage:
                                                multi = (remote.playerControl.attack[(int)eAttackMode.ranged].damMin + remote.playerControl.attack[(int)eAttackMode.ranged].damMax) / 2.0f;
                                                break;
                                            case eBasedOn.force:
                                                multi = remote.playerControl.cast.force / 100.0f;
                                                break;
                                            case eBasedOn.strength:
                                                multi = remote.playerControl.str;
                                                break;
                                            case eBasedOn.dexterity:
                                                multi = remote.playerControl.dex;
                                                break;
                                            case eBasedOn.vitality:
                                                multi = remote.playerControl.vit;
                                                break;
                                            case eBasedOn.spirituality:
                                                multi = remote.playerControl.spi;
                                                break;
                                            case eBasedOn.mainSkill:
                                                multi = remote.playerControl.spi;
                                                break;
                                        }

                                        value1 *= multi;
                                        value2 *= multi;
                                    }
                                    GUI.Label(rectSkillParamValue[blankLine], string.Format(stringFormat, skillObjekt.param[i].strParamPrefix, value1, value2, skillObjekt.param[i].strParamSuffix), "bold_right");
                                    blankLine++;
                                }
                            }
                        }
                    }

                    GUI.DrawTexture(rectHeaderLine, texHeaderLine);

                    if (skillObjekt.skillType == eSkillType.oneHitCon)
                    {
                        // Init Cooldown
                        GUI.color = colorFrameInitCooldown;
                        GUI.DrawTexture(rectFrameInitCooldown, texFrameInitCooldown);

                        // Cooldown
                        float cooldownSpeed = skillObjekt.cooldown * cooldownMulti;

                        // A cooldown of 0 or less shows the weapon attack speed instead: ranged
                        // for the Hunter tree, melee otherwise.
                        if (cooldownSpeed <= 0)
                        {
                            eAttackMode attackMode = eAttackMode.melee;
                            if (activeTree == eSkillTreeType.Hunter)
                            {
                                attackMode = eAttackMode.ranged;
                            }
                            cooldownSpeed = remote.playerControl.attack[(int)attackMode].speed;
                        }

                        GUI.color = colorCoolDown;
                        GUI.DrawTexture(rectIconCooldown, texCooldown);
                        GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeText);
                        GUI.Label(rectCoolDown, string.Format("{0:0.0}", cooldownSpeed), "bold_center");

                        // Induction Time
                        if (skillObjekt.induction > 0.0f)
                        {
                            GUI.color = colorInduction;
                            GUI.DrawTexture(rectIconInduction, texInduction);
                            GUI.Label(rectInduction, string.Format("{0:0}", skillObjekt.induction), "bold_center");
                        }
                    }

                    // Type caption appended to the level line. Skills with lvlMax 0 get no level
                    // line at all.
                    helpText = keyword.passive;

                    if (skillObjekt.skillType == eSkillType.oneHitCon)
                    {
                        helpText = keyword.active;
                    }
                    else if (skillObjekt.skillType == eSkillType.booster)
                    {
                        helpText = keyword.booster;
                    }

                    GUI.color = colorSkillLevel;
                    GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeText);
                    if(skillObjekt.lvlMax > 0) GUI.Label(rectSkillLevel, string.Format("{0:0}/{1:0} ({2})", (skillObjekt.lvl + externForceLvl + itemSkillBonus + allSkillsAddLocal), skillObjekt.lvlMax, helpText), "bold_center");
                }
            }

            // PointsAvaliable and LevelUp
            int pointsAvaliable = remote.playerControl.skillPointsAvaliable;

            // With a shop level cap, spendable points are limited to what levels up to the cap
            // provide. For example, cap 10, 2 points per level and 15 used gives (10 - 1) * 2 - 15
            // = 3. With 5 available it shows 3 in green and (5) in orange, and only 3 count for
            // the button.
            if (remote.shopControl.shopInfo.levelCap > 0)
            {
                int maxLvlUpSkillPoints = ((remote.shopControl.shopInfo.levelCap - 1) * remote.playerControl.init.skillPointPerLevel) - remote.playerControl.skillPointsUsed;
                if (maxLvlUpSkillPoints < pointsAvaliable)
                {
                    if(maxLvlUpSkillPoints > 0)
                    {
                        helpText = string.Format("<color=#94ff00>{0}</color> <color=#f06100>({1})</color>", maxLvlUpSkillPoints, pointsAvaliable);
                    }
                    else
                    {
                        helpText = string.Format("<color=#f06100>{0} ({1})</color>", maxLvlUpSkillPoints, pointsAvaliable);
                    }
                    // Only this local copy shrinks; the player's counter is not written here.
                    pointsAvaliable = maxLvlUpSkillPoints;
                }
                else
                {
                    if (pointsAvaliable > 0)
                    {
                        helpText = string.Format("<color=#94ff00>{0}</color>", pointsAvaliable);
                    }
                    else
                    {
                        helpText = string.Format("<color=#f06100>{0}</color>", pointsAvaliable);
                    }
                }
            }
            else
            {
                if (pointsAvaliable > 0)
                {
                    helpText = string.Format("<color=#94ff00>{0}</color>", pointsAvaliable);
                }
                else
                {
                    helpText = string.Format("<color=#f06100>{0}</color>", pointsAvaliable);
                }
            }

            GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontsizeTierNumbers);
            GUI.Label(rectSkillPointsAvaliableText, keyword.pointsAvaliable_text, "normal_center");
            GUI.skin.customStyles[6].fontSize = (int)(boxSide * fontSizeText);
            GUI.Label(rectSkillPointsAvaliable, helpText, "bold_left");

            // Button gating: each failing check sets lvlUp to false and stores its message. The
            // skill checks run after the points check, so their message replaces the no-points
            // one.
            lvlUp = true;
            string tooltipText = string.Empty;
            if (pointsAvaliable <= 0)
            {
                tooltipText = keyword.pointsNotAvaliable_text;
                lvlUp = false;
            }
            if (tierUpActive)
            {
                // The tier is maxed once lvl reaches the last threshold.
                if (tier[(int)activeTree].lvl >= tier[(int)activeTree].skillPointsOnTier[tier[(int)activeTree].skillPointsOnTier.Length - 1])
                {
                    tooltipText = keyword.tierMaxedOut_text;
                    lvlUp = false;
                }
            }
            else
            {
                int externForceLvl = 0;
                if (skills[(int)activeTree][selectedSkill[(int)activeTree]].sharedSkill != null)
                {
                    externForceLvl = skills[(int)activeTree][selectedSkill[(int)activeTree]].sharedSkill.lvl;
                }
                // Checks run in this order: default skill, maxed (own lvl plus shared level,
                // without the item bonus), tier lock, unlearned parent.
                if (skills[(int)activeTree][selectedSkill[(int)activeTree]].lvlMax == 0)
                {
                    tooltipText = keyword.defaultSkill_text;
                    lvlUp = false;
                }
                else if(skills[(int)activeTree][selectedSkill[(int)activeTree]].lvl + externForceLvl >= skills[(int)activeTree][selectedSkill[(int)activeTree]].lvlMax)
                {
                    tooltipText = keyword.skillMaxedOut_text;
                    lvlUp = false;
                }
                else if (skills[(int)activeTree][selectedSkill[(int)activeTree]].tier > 0 && tier[(int)activeTree].lvl < tier[(int)activeTree].skillPointsOnTier[skills[(int)activeTree][selectedSkill[(int)activeTree]].tier - 1])
                {
                    tooltipText = string.Format(keyword.needTierLvl_text, tier[(int)activeTree].skillPointsOnTier[skills[(int)activeTree][selectedSkill[(int)activeTree]].tier - 1]);
                    lvlUp = false;
                }
                else if (skills[(int)activeTree][selectedSkill[(int)activeTree]].parentSkill != null && skills[(int)activeTree][selectedSkill[(int)activeTree]].parentSkill.lvl == 0)
                {
                    tooltipText = string.Format(keyword.learnSkillFirst_text, skills[(int)activeTree][selectedSkill[(int)activeTree]].parentSkill.NameID);
                    lvlUp = false;
                }

                // The skill with this key can never be raised here; its message overrides every
                // other one.
                if(skills[(int)activeTree][selectedSkill[(int)activeTree]].keyNameID == "Skills.01.03")
                {
                    tooltipText = keyword.skillNotAvaliable_text;
                    lvlUp = false;
                }
            }

            GUI.color = Color.white;
            if (lvlUp)
            {
                SkillClass skillObjekt = skills[(int)activeTree][selectedSkill[(int)activeTree]];
                int externForceLvl = 0;
                if (skillObjekt.sharedSkill != null)
                {
                    externForceLvl = skillObjekt.sharedSkill.lvl;
                }

                // The level shown on the label adds item, shared and tree bonuses to the next
                // level; for the tier it is simply lvl + 1.
                int lvlText = skillObjekt.lvl + GetItemSkillBonus(skillObjekt) + 1 + externForceLvl;
                if (lvlText > 0)
                {
                    lvlText += allSkillsAdd[(int)activeTree];
                }

                if (tierUpActive)
                {
                    lvlText = tier[(int)activeTree].lvl + 1;

                }

                GUI.color = Color.gray;
                GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontsizeTierNumbers);
                if (tierUpActive)
                {
                    GUI.Label(rectLvlUpText, string.Format(keyword.increaseTier_text, strTreeName[(int)activeTree], lvlText), "normal_center");
                }
                else
                {
                    GUI.Label(rectLvlUpText, string.Format(keyword.increaseSkill_text, skillObjekt.NameID, lvlText), "normal_center");
                }
                GUI.color = Color.white;
                // While the reset dialog is open, the condition short-circuits, so the button is
                // neither drawn nor clickable.
                if (!skillResetSecureCheckActive && GUI.Button(rectButtonLvlUp, texButtonLvlUpOn, "button"))
                {
                    SkillClass skillObjekt1 = skills[(int)activeTree][selectedSkill[(int)activeTree]];

                    if (tierUpActive)
                    {
                        // Tier purchase raises the tier and the per-tree counter. skillPoints was
                        // read before the increment, so skillPoints + 1 is the new level. Reaching
                        // any threshold plays the full sound: with thresholds 2,5 and lvl 4, the
                        // new level 5 matches.
                        tier[(int)activeTree].lvl++;
                        tierPoints[(int)activeTree]++;
                        bool skillStill = false;
                        for (int i = 0; i < tier[(int)activeTree].skillPointsOnTier.Length; i++)
                        {
                            if (skillPoints + 1 == tier[(int)activeTree].skillPointsOnTier[i])
                            {
                                skillStill = true;
                            }
                        }
                        if (skillStill)
                        {
                            remote.gameControl.SfxPlay(eUIsoundType.skillFull);
                        }
                        else
                        {
                            remote.gameControl.SfxPlay(eUIsoundType.skillUp);
                        }
                    }
                    else
                    {
                        // Passive effects are swapped around the increment: the old level's stat
                        // values are subtracted, the level is raised, then the new level's values
                        // are added. With values 0,5,10, skillPoints 1 and no shared skill or tree
                        // bonus, it subtracts 5, moves to 2, and adds 10.
                        ResetPassiveSkillEffects(skillObjekt1);
                        skillObjekt1.lvl++;
                        skillObjekt1.skillPoints++;
                        SetPassiveSkillEffects(skillObjekt1);
                        // Full sound when own lvl plus shared level reaches lvlMax.
                        if (skillObjekt1.lvl + externForceLvl == skillObjekt1.lvlMax)
                        {
                            remote.gameControl.SfxPlay(eUIsoundType.skillFull);
                        }
                        else
                        {
                            remote.gameControl.SfxPlay(eUIsoundType.skillUp);
                        }
                    }
                    // Both purchase paths take one point from the player's counters.
                    remote.playerControl.skillPointsAvaliable--;
                    remote.playerControl.skillPointsUsed++;
                }
            }
            else
            {
                GUI.color = Color.white;
                GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontsizeTierNumbers);
                GUI.Label(rectLvlUpText, tooltipText, "normal_center");
                GUI.DrawTexture(rectButtonLvlUp, texButtonLvlUpOff);
            }

            // Hint you can Equip Skills
            if (skills[(int)activeTree][selectedSkill[(int)activeTree]].lvl > 0 && skills[(int)activeTree][selectedSkill[(int)activeTree]].skillType == eSkillType.oneHitCon)
            {
                // Pulses brightness between 1/3 and 1, hinting that the selected learned active
                // skill can be dragged.
                float alphaSine = (Mathf.Sin(Time.time * 5.0f) + 2.0f) / 3.0f;
                GUI.color = new Color(alphaSine, alphaSine, alphaSine, 1.0f);
            }
            else
            {
                GUI.color = Color.gray;
            }
            GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontsizeTierNumbers);
            GUI.Label(rectInfoIconText, keyword.dragSkillHere_text, "normal_center");

            // Equiped Skills
            GUI.DrawTexture(rectEquipedSkillsBg, texEquipedSkillsBg);

            GUI.color = Color.white;
            for (int i = 0; i < 5; i++)
            {
                int itemSkillBonus = GetItemSkillBonus(skills[(int)activeTree][selectedSkill[(int)activeTree]]);

                // Operator precedence makes this (tier not selected AND active skill AND level
                // with item bonus > 0) OR lvlMax == 0, the drag rule of Update plus the tier flag.
                // When it holds, the slot frames pulse; otherwise they are half transparent.
                if (!tierUpActive && skills[(int)activeTree][selectedSkill[(int)activeTree]].skillType == eSkillType.oneHitCon && skills[(int)activeTree][selectedSkill[(int)activeTree]].lvl + itemSkillBonus > 0 || skills[(int)activeTree][selectedSkill[(int)activeTree]].lvlMax == 0)
                {
                    if (wasGrey)
                    {
                        wasGrey = false;
                        timeOffset = Time.time;
                    }
                    // Alpha = 1 - (sin(2t) + 1) / 4 ranges over 0.5..1 and starts at 0.75, because
                    // timeOffset was just reset.
                    GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - ((Mathf.Sin((Time.time - timeOffset) * 2.0f) + 1.0f) / 4.0f));
                }
                else
                {
                    wasGrey = true;
                    GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
                }
                GUI.DrawTexture(rectSkillsEquip[i], texSkillEquipFrame);

                // A filled slot shows the icon and level steps, plus the highlight if it holds the
                // selected skill of the active tree.
                if (skillsEquip[i].y >= 0)
                {
                    itemSkillBonus = GetItemSkillBonus(skills[skillsEquip[i].x][skillsEquip[i].y]);
                    GUI.color = colorSkillActive;
                    GUI.DrawTexture(rectSkillsEquip[i], skills[skillsEquip[i].x][skillsEquip[i].y].icon);

                    GUI.color = colorSkillLevel;
                    int allSkillsAddLocal = 0;

                    if ((skills[skillsEquip[i].x][skillsEquip[i].y].lvl + itemSkillBonus) > 0)
                    {
                        allSkillsAddLocal = allSkillsAdd[(int)activeTree];
                    }
                    // Same 12-step level scale as the tree buttons, but clamped to at least 1, so
                    // every equipped skill shows a step.
                    float quote = (float)(skills[skillsEquip[i].x][skillsEquip[i].y].lvl + itemSkillBonus + allSkillsAddLocal) / (float)skills[skillsEquip[i].x][skillsEquip[i].y].lvlMax * 12.0f;
                    if (skills[skillsEquip[i].x][skillsEquip[i].y].lvlMax == 0)
                    {
                        quote = 12.0f;
                    }
                    if (quote < 1.0f)
                    {
                        quote = 1.0f;
                    }
                    else if (quote > 12.0f)
                    {
                        quote = 12.0f;
                    }
                    GUI.DrawTexture(rectSkillsEquip[i], texSkillLevel[(int)quote]);

                    // Selected Highlight
                    if (!tierUpActive)
                    {
                        if (skillsEquip[i].y == selectedSkill[(int)activeTree] && skillsEquip[i].x == ((int)activeTree))
                        {
                            GUI.color = colorSelectedSkill;
                            GUI.DrawTexture(rectSkillsEquip[i], texSkillSelected[(int)skillSelectionTimer]);
                        }
                    }
                }
            }

            GUI.color = Color.white;
            // Reset controls appear only in the hub level and once any point is spent. The live
            // button opens the confirmation dialog only while reset charges remain.
            if (remote.gameControl.dungeon.type == eLevelType.hub && remote.playerControl.skillPointsUsed > 0)
            {
                GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontsizeTierNumbers);
                if (remote.playerControl.skillReset > 0)
                {
                    GUI.color = Color.white;
                    GUI.Label(rectResetText, string.Format(keyword.resetAvaliable_text, remote.playerControl.skillReset), "bold_center");
                    GUI.color = Color.white;
                    if (!skillResetSecureCheckActive && GUI.Button(rectResetButton, texResetButton, "button"))
                    {
                        skillResetSecureCheckActive = true;
                    }
                }
                else
                {
                    GUI.color = Color.gray;
                    GUI.Label(rectResetText, keyword.resetNotAvaliable_text, "bold_center");
                    GUI.color = Color.white;
                    // Greyed reset button; its click result is ignored.
                    GUI.Button(rectResetButton, texResetButtonOff, "button");
                }
            }

            GUI.color = Color.white;
            // Dragged icon, two boxes wide, centred on the cursor.
            if (!skillResetSecureCheckActive && mouseDrag)
            {
                GUI.DrawTexture(new Rect(MousePosGUI().x - boxSide, MousePosGUI().y - boxSide, 2.0f * boxSide, 2.0f * boxSide), skills[(int)activeTree][selectedSkill[(int)activeTree]].icon);
            }

            // Hint
            if (!remote.gameControl.gameSettings.showHints)
            {
                GUI.color = Color.white;
                GUI.DrawTexture(new Rect(0, 0, boxSide, boxSide), texBtInfo, ScaleMode.StretchToFill, true);
            }
            else
            {
                // The info button pulses when hints are enabled.
                float alphaSine = (Mathf.Sin(Time.time * 5.0f) + 2.0f) / 3.0f;
                GUI.color = new Color(alphaSine, alphaSine, alphaSine, 1.0f);
                GUI.DrawTexture(new Rect(0, 0, boxSide, boxSide), texBtInfoStrong, ScaleMode.StretchToFill, true);
            }
            GUI.color = Color.white;
            // Overlay 16 by 8 boxes from the top-left; Update closes it on release.
            if (infoActive)
            {
                GUI.DrawTexture(new Rect(0, 0, 16 * boxSide, 8 * boxSide), texInfo, ScaleMode.StretchToFill, true);
            }

            // Closing pushes the slots to the skill bar, closes the screen, recomputes stats and
            // saves in the hub. The return skips the rest of this pass.
            if (!skillResetSecureCheckActive && !infoActive && GUI.Button(rectButtonCancel, texButtonCancel, "button"))
            {
                UpdateSkillButtonControl();
                remote.gameControl.SfxPlay(eUIsoundType.buttonClick);
                remote.gameControl.setGUI(eGuiMode.skills, false);
                remote.playerControl.UpdateStats();
                if (remote.gameControl.dungeon.type == eLevelType.hub)
                {
                    remote.gameControl.SaveGame();
                }
                return;
            }

            // Checkbox: Ask for Confirmation of reset skills
            if (skillResetSecureCheckActive)
            {
                GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.7f);
                GUI.DrawTexture(new Rect(0f, 0f, (float)Screen.width, (float)Screen.height), texBlack); //shade Background below
                GUI.color = Color.white;
                GUI.DrawTexture(rectWinSecureCheck, texWinSecureCheck);

                // Continue spends one reset charge through ResetAllSkills; both buttons close the
                // dialog.
                if (GUI.Button(rectBtContinue, texBtContinue, "button"))
                {
                    skillResetSecureCheckActive = false;
                    ResetAllSkills();
                }
                if (GUI.Button(rectBtCancel, texBtCancel, "button"))
                {
                    skillResetSecureCheckActive = false;
                }
                GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeTextSecureCheck);
                GUI.color = colorTextSecureCheck;
                GUI.Label(rectTextSecureCheck, string.Format(keyword.resetSecureCheck_text, remote.playerControl.skillReset), "bold_center");
            }
        }
    }

    /// <summary>
    /// Refunds every point spent on skills and tiers. Passive stat effects of all trees are removed
    /// first, while skillPoints still hold the spent counts. After the refund each skillPoints is
    /// 0, whose param value is the inserted 0, so nothing needs re-adding. lvl keeps any part that
    /// was not bought with points.
    /// </summary>
    private void ResetAllSkills()
    {
        remote.playerControl.skillReset--;
        // The new SkillClass is only a placeholder; with all set, the argument is not read.
        ResetPassiveSkillEffects(new SkillClass(), true);
        remote.playerControl.UpdateStats();

        for (int i = 0; i < skills.Length; i++)
        {
            for (int j = 0; j < skills[i].Count; j++)
            {
                if (skills[i][j].skillPoints > 0)
                {
                    skills[i][j].lvl -= skills[i][j].skillPoints;
                    remote.playerControl.skillPointsUsed -= skills[i][j].skillPoints;
                    remote.playerControl.skillPointsAvaliable += skills[i][j].skillPoints;
                    skills[i][j].skillPoints = 0;
                    // A refunded skill is removed from the first slot holding it.
                    for (int k = 0; k < 5; k++)
                    {
                        if (skillsEquip[k].y >= 0)
                        {
                            if (skills[skillsEquip[k].x][skillsEquip[k].y] == skills[i][j])
                            {
                                skillsEquip[k] = new Vector2Int(0, -1);
                                break;
                            }
                        }
                    }
                }
            }
            // Tier levels are refunded as points too.
            remote.playerControl.skillPointsUsed -= tier[i].lvl;
            remote.playerControl.skillPointsAvaliable += tier[i].lvl;
            tier[i].lvl = 0;
        }

        UpdateSkillButtonControl();

        remote.gameControl.SfxPlay(eUIsoundType.skillFull);
    }

    /// <summary>
    /// Empties the first slot whose skill has the given playerSkillType and refreshes the skill
    /// bar. It does nothing if no slot matches.
    /// </summary>
    public void RemoveEquipedSkill(ePlayerSkillType skillType)
    {
        for (int i = 0; i < 5; i++)
        {
            if (skillsEquip[i].y >= 0)
            {
                if (skills[skillsEquip[i].x][skillsEquip[i].y].playerSkillType == skillType)
                {
                    skillsEquip[i] = new Vector2Int(0, -1);
                    UpdateSkillButtonControl();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns the raw lvl (no bonuses) of the first skill with this key across all trees, or -1.
    /// </summary>
    public int GetSkillLevelByKeyName(string keyName)
    {
        for (int i = 0; i < treeCount; i++)
        {
            for (int j = 0; j < skills[i].Count; j++)
            {
                if(skills[i][j].keyNameID == keyName)
                {
                    return skills[i][j].lvl;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns lvl plus item bonus of the first skill with this type; noTreeBonus subtracts that
    /// tree's allSkillsAdd from the sum. Returns -1 when no tree has the type.
    /// </summary>
    public int GetSkillLevelByAttackType(ePlayerSkillType skillType, bool noTreeBonus = false)
    {
        for (int i = 0; i < treeCount; i++)
        {
            for (int j = 0; j < skills[i].Count; j++)
            {
                if (skills[i][j].playerSkillType == skillType)
                {
                    int level = skills[i][j].lvl + GetItemSkillBonus(skills[i][j]);
                    if (noTreeBonus)
                    {
                        level -= allSkillsAdd[i];
                    }
                    return level;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Refreshes the skill bar from skillsEquip. After UpdateUsedSkills, each of the five slots is
    /// assigned its skill, or disabled when empty.
    /// </summary>
    public void UpdateSkillButtonControl()
    {
        remote.skillButtonControl.UpdateUsedSkills();
        for (int i = 0; i < 5; i++)     // Hardcoded 5 Skill Slots
        {
            if (skillsEquip[i].y >= 0)
            {
                remote.skillButtonControl.AssignSkill(skills[skillsEquip[i].x][skillsEquip[i].y], i);
            }
            else
            {
                remote.skillButtonControl.disableSkill(i);
            }
        }
    }

    /// <summary>
    /// Subtracts a passive skill's stat values at its effective level from both x and y of each
    /// param's player component, truncating the results to int. The effective level is skillPoints
    /// plus the shared skill's skillPoints, plus the tree bonus once that sum is above 0.
    /// Non-passive skills are ignored. With all set, every passive in every tree is processed and
    /// the skill argument is unused. SetPassiveSkillEffects adds the same amounts, so calling one
    /// before and the other after a level change moves stats by the difference.
    /// </summary>
    public void ResetPassiveSkillEffects(SkillClass skill, bool all = false)
    {
        if (all)
        {
            List<SkillClass> sharedSkills = new List<SkillClass>();
            for (int j = 0; j < treeCount; j++)
            {
                for (int i = 0; i < skills[j].Count; i++)
                {
                    if (skills[j][i].skillType == eSkillType.passive)
                    {
                        int externForceLvl = 0;
                        if (skills[j][i].sharedSkill != null)
                        {
                            // Skips a skill that an earlier passive listed as its shared skill, so
                            // a shared pair is processed once, through the first one met, with the
                            // other's points added.
                            if (sharedSkills.Contains(skills[j][i]))
                            {   // This will avoid doublings of Stat Boosts
                                continue;
                            }
                            externForceLvl = skills[j][i].sharedSkill.skillPoints;
                            sharedSkills.Add(skills[j][i].sharedSkill);
                        }
                        int allSkillsAddLocal = 0;
                        if ((skills[j][i].skillPoints + externForceLvl) > 0)
                        {   // 0 + 1 = 1 stays 0 (avoid minus in lvl setting)
                            allSkillsAddLocal = allSkillsAdd[j];
                        }
                        for (int k = 0; k < skills[j][i].param.Count; k++)
                        {
                            remote.playerControl.setComp(remote.playerControl.component, skills[j][i].param[k].playerComponent,
                                (int)(remote.playerControl.getComp(remote.playerControl.component, skills[j][i].param[k].playerComponent).x - skills[j][i].param[k].value[skills[j][i].skillPoints + externForceLvl + allSkillsAddLocal]),
                                (int)(remote.playerControl.getComp(remote.playerControl.component, skills[j][i].param[k].playerComponent).y - skills[j][i].param[k].value[skills[j][i].skillPoints + externForceLvl + allSkillsAddLocal]));
                        }
                    }
                }
            }
        }
        else
        {
            // The single-skill form takes the tree bonus from the skill's own skillTree.
            if (skill.skillType == eSkillType.passive)
            {
                int externForceLvl = 0;
                if (skill.sharedSkill != null)
                {
                    externForceLvl = skill.sharedSkill.skillPoints;
                }
                int allSkillsAddLocal = 0;
                if ((skill.skillPoints + externForceLvl) > 0)
                {
                    allSkillsAddLocal = allSkillsAdd[(int)skill.skillTree];
                }
                for (int i = 0; i < skill.param.Count; i++)
                {                    
                    remote.playerControl.setComp(remote.playerControl.component, skill.param[i].playerComponent,
                    (int)(remote.playerControl.getComp(remote.playerControl.component, skill.param[i].playerComponent).x - skill.param[i].value[skill.skillPoints + externForceLvl + allSkillsAddLocal]),
                    (int)(remote.playerControl.getComp(remote.playerControl.component, skill.param[i].playerComponent).y - skill.param[i].value[skill.skillPoints + externForceLvl + allSkillsAddLocal]));
                }
            }
        }
    }

    /// <summary>
    /// Mirror of ResetPassiveSkillEffects that adds instead of subtracting. It uses the same level
    /// index and handles shared pairs the same way when all is set.
    /// </summary>
    public void SetPassiveSkillEffects(SkillClass skill, bool all = false)
    {
        if (all)
        {
            List<SkillClass> sharedSkills = new List<SkillClass>();
            for (int j = 0; j < treeCount; j++)
            {
                for (int i = 0; i < skills[j].Count; i++)
                {
                    if (skills[j][i].skillType == eSkillType.passive)
                    {
                        int externForceLvl = 0;
                        if (skills[j][i].sharedSkill != null)
                        {
                            if (sharedSkills.Contains(skills[j][i]))
                            {   // This will avoid doublings of Stat Boosts
                                continue;
                            }
                            externForceLvl = skills[j][i].sharedSkill.skillPoints;
                            sharedSkills.Add(skills[j][i].sharedSkill);
                        }
                        int allSkillsAddLocal = 0;
                        if ((skills[j][i].skillPoints + externForceLvl) > 0)
                        {   // 0 + 1 = 1 stays 0 (avoid minus in lvl setting)
                            allSkillsAddLocal = allSkillsAdd[j];
                        }
                        for (int k = 0; k < skills[j][i].param.Count; k++)
                        {
                            remote.playerControl.setComp(remote.playerControl.component, skills[j][i].param[k].playerComponent,
                                (int)(remote.playerControl.getComp(remote.playerControl.component, skills[j][i].param[k].playerComponent).x + skills[j][i].param[k].value[skills[j][i].skillPoints + externForceLvl + allSkillsAddLocal]),
                                (int)(remote.playerControl.getComp(remote.playerControl.component, skills[j][i].param[k].playerComponent).y + skills[j][i].param[k].value[skills[j][i].skillPoints + externForceLvl + allSkillsAddLocal]));
                        }
                    }
                }
            }
        }
        else
        {
            if (skill.skillType == eSkillType.passive)
            {
                int externForceLvl = 0;
                if (skill.sharedSkill != null)
                {
                    externForceLvl = skill.sharedSkill.skillPoints;
                }
                int allSkillsAddLocal = 0;
                if ((skill.skillPoints + externForceLvl) > 0)
                {
                    allSkillsAddLocal = allSkillsAdd[(int)skill.skillTree];
                }
                for (int i = 0; i < skill.param.Count; i++)
                {
                    remote.playerControl.setComp(remote.playerControl.component, skill.param[i].playerComponent,
                    (int)(remote.playerControl.getComp(remote.playerControl.component, skill.param[i].playerComponent).x + skill.param[i].value[skill.skillPoints + externForceLvl + allSkillsAddLocal]),
                    (int)(remote.playerControl.getComp(remote.playerControl.component, skill.param[i].playerComponent).y + skill.param[i].value[skill.skillPoints + externForceLvl + allSkillsAddLocal]));
                }
            }
        }
    }

    /// <summary>
    /// Must run before the screen is shown. It builds translations, the per-tree skill lists from
    /// Resources, the link references, the slots, the selection state and the layout.
    /// </summary>
    public void Initialize()
    {
        // Localization
        keyword = new Key();

        treeCount = eSkillTreeTypeNames.Length;

        strTreeName = new string[treeCount];
        // Captions are assigned to the four named trees by enum value.
        strTreeName[(int)eSkillTreeType.Warrior] = keyword.treeName_0;
        strTreeName[(int)eSkillTreeType.Hunter] = keyword.treeName_1;
        strTreeName[(int)eSkillTreeType.Exorcist] = keyword.treeName_2;
        strTreeName[(int)eSkillTreeType.Magus] = keyword.treeName_3;

        tierPoints = new int[treeCount];

        remote.gameControl = InstanceFinder.Find<Game_Control>();
        remote.shopControl = InstanceFinder.Find<GUI_shop>();
        remote.skillButtonControl = InstanceFinder.Find<Skillbutton_Control>();
        remote.inventoryControl = InstanceFinder.Find<GUI_Inventory>();

        // boxSide is fixed here; later resolution changes move the rects through Screen.width in
        // InitGUI but do not rescale them.
        boxSide = Screen.height / remote.gameControl.boxSideDiv;

        skillsEquip = new Vector2Int[5];    // Hardcoded 5 Skill Slots
        // All slots start empty (y = -1).
        for (int i = 0; i < 5; i++)
        {
            skillsEquip[i] = new Vector2Int(0, -1);
        }
        selectedSkill = new int[treeCount];

        // The screen opens on the Hunter tree with the tier panel selected.
        activeTree = eSkillTreeType.Hunter;

        tierUpActive = true;

        allSkillsAdd = new int[treeCount];

        skills = new List<SkillClass>[treeCount];
        // The assets are kept here only so this method can resolve link references after all
        // SkillClass objects exist.
        List<SkillEditor>[] skillObjects = new List<SkillEditor>[treeCount];
        for (int j = 0; j < skills.Length; j++)
        {
            skillObjects[j] = new List<SkillEditor>();
            // Tree j loads every SkillEditor under Resources/Skills/Tree<j>.
            skillObjects[j].AddRange(Resources.LoadAll<SkillEditor>("Skills/Tree" + j.ToString()));

            // Translation runs before copying, so the localized names and param texts are the ones
            // copied into each SkillClass.
            Translate(skillObjects[j]);

            skills[j] = new List<SkillClass>();

            for (int i = 0; i < skillObjects[j].Count; i++)
            {
                SkillClass skillClass = new SkillClass();
                skillClass.NameID = skillObjects[j][i].NameID;
                skillClass.keyNameID = skillObjects[j][i].keyName;
                skillClass.attackMode = skillObjects[j][i].attackMode;
                skillClass.icon = skillObjects[j][i].icon;
                skillClass.iconButton = skillObjects[j][i].iconButton;
                skillClass.skillTree = skillObjects[j][i].skillTree;
                skillClass.skillType = skillObjects[j][i].skillType;
                skillClass.hasAnim = skillObjects[j][i].hasAnim;
                skillClass.skillClip = skillObjects[j][i].skillClip;
                skillClass.attackClip = skillObjects[j][i].attackClip;
                skillClass.skillInfo1 = skillObjects[j][i].skillInfo1;
                skillClass.skillInfo2 = skillObjects[j][i].skillInfo2;
                skillClass.skillInfo3 = skillObjects[j][i].skillInfo3;
                skillClass.effect = skillObjects[j][i].effect;
                skillClass.TileEffectDamageType = skillObjects[j][i].TileEffectDamageType;
                skillClass.GrenadeType = skillObjects[j][i].GrenadeType;
                skillClass.grenadeExplode = skillObjects[j][i].grenadeExplode;
                skillClass.playerSkillType = skillObjects[j][i].playerSkillType;

                skillClass.locked1Hand = skillObjects[j][i].locked1Hand;
                skillClass.locked2Hand = skillObjects[j][i].locked2Hand;
                skillClass.needShield = skillObjects[j][i].needShield;
                skillClass.lockedSword = skillObjects[j][i].lockedSword;
                skillClass.lockedBlunt = skillObjects[j][i].lockedBlunt;
                skillClass.lockedAxe = skillObjects[j][i].lockedAxe;
                skillClass.lockedSpear = skillObjects[j][i].lockedSpear;
                skillClass.lockedBow = skillObjects[j][i].lockedBow;
                skillClass.lockedXBow = skillObjects[j][i].lockedXBow;

                skillClass.param = new List<SkillClass.structParam>();
                for (int k = 0; k < skillObjects[j][i].param.Count; k++)
                {
                    SkillClass.structParam param;
                    param = new SkillClass.structParam();

                    param.isInt = skillObjects[j][i].param[k].isInt;
                    param.basedOn = skillObjects[j][i].param[k].basedOn;
                    param.show = skillObjects[j][i].param[k].show;
                    param.strParamText = skillObjects[j][i].param[k].strParamText;
                    param.strParamPrefix = skillObjects[j][i].param[k].strParamPrefix;
                    param.strParamSuffix = skillObjects[j][i].param[k].strParamSuffix;
                    // One extra slot: editor values {5, 10} become {0, 5, 10}.
                    param.value = new float[skillObjects[j][i].param[k].value.Length + 1];
                    param.value[0] = 0.0f;                                      // Insert 0 at first Level
                    for (int l = 0; l < param.value.Length - 1; l++)
                    {
                        param.value[l + 1] = skillObjects[j][i].param[k].value[l];     // Ensure Level(n) refers to level n and not level n-1
                    }
                    param.paramType = skillObjects[j][i].param[k].paramType;
                    param.playerComponent = skillObjects[j][i].param[k].playerComponent;
                    param.enemyComponent = skillObjects[j][i].param[k].enemyComponent;
                    param.enemyState = skillObjects[j][i].param[k].enemyState;

                    skillClass.param.Add(param);
                }

                skillClass.induction = skillObjects[j][i].induction;
                skillClass.cooldown = skillObjects[j][i].cooldown;

                skillClass.skillPoints = 0;
                skillClass.lvl = 0;
                skillClass.lvlMax = skillObjects[j][i].lvlMax;
                skillClass.tier = skillObjects[j][i].tier;
                skillClass.row = skillObjects[j][i].row;
                skillClass.sharedSkill = null;
                skillClass.boosterSkill = null;
                skillClass.parentSkill = null;
                skillClass.particleFX = skillObjects[j][i].particleFX;
                skillClass.soundClip = skillObjects[j][i].soundClip;

                skills[j].Add(skillClass);
                // This back-reference on the asset lets the second pass map asset links to
                // SkillClass objects.
                skillObjects[j][i].thisSkillClass = skillClass;
            }
        }
        // Links can point to any skill in any tree, so they are resolved only after every tree's
        // SkillClass objects exist.
        for (int j = 0; j < skillObjects.Length; j++)
        {
            for (int i = 0; i < skillObjects[j].Count; i++)
            {
                if (skillObjects[j][i].sharedSkill != null)
                {
                    skills[j][i].sharedSkill = skillObjects[j][i].sharedSkill.thisSkillClass;
                }
                if (skillObjects[j][i].boosterSkill != null)
                {
                    skills[j][i].boosterSkill = skillObjects[j][i].boosterSkill.thisSkillClass;
                }
                if (skillObjects[j][i].parentSkill != null)
                {
                    skills[j][i].parentSkill = skillObjects[j][i].parentSkill.thisSkillClass;
                }
            }
        }
        tierInfo1 = new string[] { keyword.tier_00_00_text, keyword.tier_01_00_text, keyword.tier_02_00_text, keyword.tier_03_00_text };
        tierInfo2 = new string[] { keyword.tier_00_01_text, keyword.tier_01_01_text, keyword.tier_02_01_text, keyword.tier_03_01_text };
        tierInfo3 = new string[] { keyword.tier_00_02_text, keyword.tier_01_02_text, keyword.tier_02_02_text, keyword.tier_03_02_text };
        tierInfo4 = new string[] { keyword.tier_00_03_text, keyword.tier_01_03_text, keyword.tier_02_03_text, keyword.tier_03_03_text };

        // Builds the rects once, so Update's hit tests work before the first OnGUI pass.
        InitGUI();
    }

    /// <summary>
    /// Replaces editor texts with localized ones for skills that have a keyName.
    /// '&lt;key&gt;.description.lines' must split on '║' into exactly four parts: the name and
    /// three info lines. '&lt;key&gt;.property.lines' supplies text, prefix and suffix for each
    /// shown param. Malformed entries log an error and keep the editor values; empty results are
    /// skipped.
    /// </summary>
    private void Translate(List<SkillEditor> skillObjects)
    {
        foreach (var skill in skillObjects)
        {
            if (!string.IsNullOrEmpty(skill.keyName))
            {
                // Set Description through Key Entry
                // Maximal Length has to be 4 Lines 
                string text = Localization.Translate(skill.keyName + ".description.lines");
                if (!string.IsNullOrEmpty(text))
                {
                    string[] index = text.Split(new char[] { '║' });
                    if (index.Length == 4)
                    {
                        skill.NameID = index[0];
                        skill.skillInfo1 = index[1];
                        skill.skillInfo2 = index[2];
                        skill.skillInfo3 = index[3];
                    }
                    else
                    {
                        // Logging reads remote.gameControl, so Initialize must set it before
                        // calling this, as it does.
                        Debug.LogError(remote.gameControl.gameSettings.selectedLanguage + ".Translation.Error: " + skill.keyName + ".description.lines, Index.Length <> 4");
                    }
                }

                string propText = Localization.Translate(skill.keyName + ".property.lines");
                if (!string.IsNullOrEmpty(propText))
                {
                    // Set Properties through Key Entry
                    for (int i = 0; i < skill.param.Count; i++)
                    {
                        if (skill.param[i].show)
                        {
                            var param = skill.param[i];
                            // Params are matched by their list index i, not by their position
                            // among shown params.
                            var paramTextComponents = GetParamComponents(i, propText);
                            if (paramTextComponents.Length == 3)
                            {
                                param.strParamText = paramTextComponents[0];
                                param.strParamPrefix = paramTextComponents[1];
                                param.strParamSuffix = paramTextComponents[2];
                                // Assigns the edited element back into the list.
                                skill.param[i] = param;
                            }
                            else
                            {
                                Debug.LogError(remote.gameControl.gameSettings.selectedLanguage + ".Translation.Error: " + skill.keyName + ".property.lines, Index.Length <> 3");
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Extracts the text after the '[index]' tag up to the next '[' or the end, and splits it on
    /// '║'. It returns an empty array when the tag is absent. For text '[0]Damage║+║%[1]Range║║m'
    /// with index 1 the result is Range, an empty string, and m. A '[' inside a part ends it early.
    /// </summary>
    private string[] GetParamComponents(int index, string text)
    {
        string tag = "[" + index + "]";
        int start = text.IndexOf(tag);
        if (start >= 0)
        {
            start += tag.Length;
            string str;
            int end = text.IndexOf("[", start);
            if (end >= 0)
            {
                str = text.Substring(start, end - start);
            }
            else
            {
                str = text.Substring(start);
            }
            return str.Split(new char[] { '║' });
        }
        return new string[] { };
    }

    /// <summary>
    /// Rebuilds every rect from its pos field. Box units are multiplied by boxSide, many panels are
    /// anchored from the right edge (Screen.width - x) or the screen centre, and skill buttons are
    /// laid out by row and tier.
    /// </summary>
    private void InitGUI()
    {
        // Slot rects are square: their height is taken from the width.
        rectSkillsEquip = new Rect[5];
        for (int i = 0; i < rectSkillsEquip.Length - 1; i++)
        {
            rectSkillsEquip[i] = new Rect(posSkillsEquip[i].xMin * boxSide,
            posSkillsEquip[i].yMin * boxSide,
            posSkillsEquip[i].width * boxSide,
            posSkillsEquip[i].width * boxSide);
        }
        rectSkillsEquip[4] = new Rect(posSkillsEquip[4].xMin * boxSide,
        posSkillsEquip[4].yMin * boxSide,
        posSkillsEquip[4].width * boxSide,
        posSkillsEquip[4].width * boxSide);

        // Skill Buttons
        for (int j = 0; j < tier.Length; j++)
        {
            int tierLvl;
            for (int i = 0; i < skills[j].Count; i++)
            {
                tierLvl = skills[j][i].tier;
                // Skills with tier 0 sit on the same row as tier 1.
                if (tierLvl == 0)
                {
                    tierLvl = tierLvl + 1;  // 0 Tier is alway on Tier 1
                }
                // Position in boxes is x = row + correction and y = 8 - tier + correction, so
                // higher tiers are drawn higher. Row 2, tier 3 and correction (0.5, 0) give (2.5,
                // 5) boxes.
                skills[j][i].rectButton = new Rect((skills[j][i].row + posSkillButtonCorrection.xMin) * boxSide,
                (8 - tierLvl + posSkillButtonCorrection.yMin) * boxSide,
                boxSide,
                boxSide);
            }
        }

        rectButtonLvlUp = new Rect(Screen.width - posButtonLvlUp.xMin * boxSide,
        posButtonLvlUp.yMin * boxSide,
        2.0f * boxSide,
        boxSide);

        // Zero-size rects like this one only carry a position for their labels.
        rectLvlUpText = new Rect(Screen.width - posLvlUpText.xMin * boxSide,
        posLvlUpText.yMin * boxSide,
        0, 0);

        rectSkillLevel = new Rect(Screen.width - posSkillLevel.xMin * boxSide,
        posSkillLevel.yMin * boxSide,
        0, 0);

        rectSkillPointsAvaliable = new Rect((Screen.width / 2) + posSkillPointsAvaliable.xMin * boxSide,
        posSkillPointsAvaliable.yMin * boxSide,
        0, 0);

        rectSkillPointsAvaliableText = new Rect((Screen.width / 2) + posSkillPointsAvaliableText.xMin * boxSide,
        posSkillPointsAvaliableText.yMin * boxSide,
        0, 0);

        rectButtonCancel = new Rect(Screen.width - 1.0f * boxSide,
        0,
        boxSide,
        boxSide);

        rectTreeName = new Rect[treeCount];
        rectTreeButton = new Rect[treeCount];
        // Tabs split the width between one-box margins equally. With width 1920, boxSide 120 and 4
        // trees, each tab is (1920 - 240) / 4 = 420 wide; tab 1 starts at 540, and its caption
        // point at 750 is the tab centre.
        float xScalePer = (Screen.width - 2.0f * boxSide) / treeCount;
        for (int i = 0; i < rectTreeName.Length; i++)
        {
            rectTreeButton[i] = new Rect(boxSide + i * xScalePer,
            posTreeButton[i].yMin * boxSide,
            xScalePer,
            boxSide);

            rectTreeName[i] = new Rect(boxSide + (i + 1) * xScalePer - xScalePer / 2,
            posTreeName[i].yMin * boxSide,
            0, 0);
        }
        rectSkillName = new Rect(Screen.width - posSkillName.xMin * boxSide,
        posSkillName.yMin * boxSide,
        0, 0);

        rectSkillInfo1 = new Rect(Screen.width - posSkillInfo1.xMin * boxSide,
        posSkillInfo1.yMin * boxSide,
        0, 0);

        rectSkillInfo2 = new Rect(Screen.width - posSkillInfo2.xMin * boxSide,
        posSkillInfo2.yMin * boxSide,
        0, 0);

        rectSkillInfo3 = new Rect(Screen.width - posSkillInfo3.xMin * boxSide,
        posSkillInfo3.yMin * boxSide,
        0, 0);

        rectSkillInfo4 = new Rect(Screen.width - posSkillInfo4.xMin * boxSide,
        posSkillInfo4.yMin * boxSide,
        0, 0);

        // Four parameter rows, the most OnGUI can fill.
        rectSkillParamText = new Rect[4];
        rectSkillParamValue = new Rect[4];
        for (int i = 0; i < 4; i++)
        {
            rectSkillParamText[i] = new Rect(Screen.width - posSkillParamText[i].xMin * boxSide,
            posSkillParamText[i].yMin * boxSide,
            0, 0);

            rectSkillParamValue[i] = new Rect(Screen.width - posSkillParamValue[i].xMin * boxSide,
            posSkillParamValue[i].yMin * boxSide,
            0, 0);
        }

        rectCoolDown = new Rect(Screen.width - posCoolDown.xMin * boxSide,
        posCoolDown.yMin * boxSide,
        0, 0);

        rectInduction = new Rect(Screen.width - posInduction.xMin * boxSide,
        posInduction.yMin * boxSide,
        0, 0);

        rectWindow = new Rect(0, 0,
        Screen.width,
        Screen.height);

        rectEquipedSkillsBg = new Rect(posEquipedSkillsBg.xMin * boxSide,
        posEquipedSkillsBg.yMin * boxSide,
        posEquipedSkillsBg.width * boxSide,
        posEquipedSkillsBg.height * boxSide);

        rectResetButton = new Rect(posResetButton.xMin * boxSide,
        posResetButton.yMin * boxSide,
        2.0f * boxSide,
        boxSide);

        rectResetText = new Rect(posResetText.x * boxSide,
        posResetText.y * boxSide,
        0, 0);

        rectInfoIconText = new Rect(posInfoIconText.xMin * boxSide,
        posInfoIconText.yMin * boxSide,
        0, 0);

        rectTierUp = new Rect(posTierUp.xMin * boxSide,
        posTierUp.yMin * boxSide,
        posTierUp.width * boxSide,
        posTierUp.height * boxSide);

        rectTierFrame = new Rect(posTierFrame.xMin * boxSide,
        posTierFrame.yMin * boxSide,
        posTierFrame.width * boxSide,
        posTierFrame.height * boxSide);

        rectTierHideEnergy = new Rect(posTierHideEnergy.xMin * boxSide,
        posTierHideEnergy.yMin * boxSide,
        posTierHideEnergy.width * boxSide,
        posTierHideEnergy.height * boxSide);

        rectFrameInitCooldown = new Rect(Screen.width - posFrameInitCooldown.xMin * boxSide,
        posFrameInitCooldown.yMin * boxSide,
        posFrameInitCooldown.width * boxSide,
        posFrameInitCooldown.height * boxSide);

        rectHeaderLine = new Rect(Screen.width - posHeaderLine.xMin * boxSide,
        posHeaderLine.yMin * boxSide,
        posHeaderLine.width * boxSide,
        posHeaderLine.height * boxSide);

        rectIconCooldown = new Rect(Screen.width - posIconCooldown.xMin * boxSide,
        posIconCooldown.yMin * boxSide,
        posIconCooldown.width * boxSide,
        posIconCooldown.height * boxSide);

        rectIconInduction = new Rect(Screen.width - posIconInduction.xMin * boxSide,
        posIconInduction.yMin * boxSide,
        posIconInduction.width * boxSide,
        posIconInduction.height * boxSide);

        // The dialog parts are placed relative to the screen centre, offset by their pos values in
        // boxes.
        rectWinSecureCheck = new Rect((Screen.width / 2) - posWinSecureCheck.xMin * boxSide,
        (Screen.height / 2) - posWinSecureCheck.yMin * boxSide,
        posWinSecureCheck.width * boxSide,
        posWinSecureCheck.height * boxSide);

        rectTextSecureCheck = new Rect((Screen.width / 2) - posTextSecureCheck.x * boxSide,
        (Screen.height / 2) - posTextSecureCheck.y * boxSide,
        0, 0);

        rectBtContinue = new Rect((Screen.width / 2) - posBtContinue.x * boxSide,
        (Screen.height / 2) - posBtContinue.y * boxSide,
        2.0f * boxSide,
        boxSide);

        rectBtCancel = new Rect((Screen.width / 2) - posBtCancel.x * boxSide,
        (Screen.height / 2) - posBtCancel.y * boxSide,
        2.0f * boxSide,
        boxSide);
    }
}
