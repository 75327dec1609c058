/*
 * Runs the end-of-dungeon reward screen: InitTierup scores the finished stage from the game's
 * stats, Update animates that score stage by stage, and OnGUI draws the running tally, the reward
 * window and the return-to-hub button. Initialize must run first, because it builds the localized
 * texts, the rating list and the screen layout that everything else reads. CalculateTierupRating
 * fills one TierupClass entry per eTierupType with a target value, a reference maximum, a count
 * speed and a weighted rating, and sums the weights into tierUpRatingMax. Update then walks the
 * entries in a fixed order, raising tierUpRating toward that sum, and on the last entry grants
 * gold and a rolled item through CreateRewardItem. The reward window's continue button hands off
 * to the shop; once backFromShop is set from outside, a second button records the stage as cleared
 * and loads the hub.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;
using UnityEngine.Analytics;

public class GUI_DungeonReward : MonoBehaviour
{
    /// <summary>
    /// Holds the localized texts. The string fields are translated when the object is created, so a
    /// Key made in Initialize uses the language active at that moment. Initialize fills the three
    /// arrays, indexed by each enum's integer value.
    /// </summary>
    private class Key {
        // Enum
        public string[] enumDifficulty;
        public string[] enumItemType;
        public string[] enumWeaponType;

        public string completed = Localization.Translate("reward.completed");
        public string playerLvlDiff = Localization.Translate("reward.player.Level");
        public string playerGold = Localization.Translate("reward.player.gold");
        public string vipMember = Localization.Translate("startcontrol.vipMember");
        public string levelCap = Localization.Translate("reward.player.lvlCap");
        public string playTime = Localization.Translate("reward.playTime");
        public string kills = Localization.Translate("reward.kills");
        public string damageRatio = Localization.Translate("reward.damageRatio");
        public string rewards = Localization.Translate("reward.rewardsText");
        public string gold = Localization.Translate("reward.winGold");
        public string dropped = Localization.Translate("reward.droppedToFloor");
        public string soulpoints = Localization.Translate("reward.soulpoints");
        public string finalStageSP = Localization.Translate("reward.finalStageSP");
        public string bossStageSP = Localization.Translate("reward.bossStageSP");
        public string continueTo = Localization.Translate("reward.continueTo");
    }

    /// <summary>
    /// Read once for the type; its length sizes dungeonRatingList to one entry per eTierupType.
    /// </summary>
    static readonly string[] eTierupTypeNames = Enum.GetNames(typeof(eTierupType));

    Key keyword;

    public GUISkin guiSkinIblis;

    [Header("Bitmaps")]
    public Texture2D texOvInfoCompleted;
    public Texture2D texPointer;
    public Texture2D texRatingBar;
    public Texture2D texBtContinue;
    public Texture2D texBtReplay;
    public Texture2D texBtCancel;
    public Texture2D texWinInfoLvlUp;
    public Texture2D texBlack;
    public Texture2D texRatingNrg;
    public Texture2D texRewardWin;
    public Texture2D[] texSlotType;
    public Texture2D[] texSlotTypeBig;
    public Texture2D texGold;
    public Texture2D texLine;

    /// <summary>
    /// Screen rectangles in GUI coordinates, built once by InitGUI from boxSide. Several have zero
    /// width and height, so only their position matters to the label drawn there.
    /// </summary>
    Rect rectRewardWin;
    Rect rectLine;
    Rect rectRewardItem;
    Rect rectRewardText;
    Rect rectRewardIconBig;
    Rect rectRewardIconSmall;

    Rect rectButtonCenter;
    Rect rectTierupBg;
    Rect rectTierupDungeonName;
    Rect rectRatingBar;
    Rect rectWinGoldIcon;
    Rect rectPlayerName;
    Rect rectPlayerLvl;
    Rect rectPlayerGold;
    Rect rectLevelCap;
    Rect rectWinGoldGet;
    Rect rectCompleted;

    /// <summary>
    /// Offsets in boxSide units. The player rects subtract x from the screen center, while the
    /// reward rects add it.
    /// </summary>
    public Vector2 posPlayername;
    public Vector2 posPlayerLvl;
    public Vector2 posPlayerGold;
    public Vector2 posLevelCap;
    /// <summary>
    /// Top row of the three stats lines, in boxSide units; InitGUI spaces the rows 0.35 boxSide
    /// apart.
    /// </summary>
    public float statsLine;
    public float posLine;
    public Vector2 posRewardIcon;
    public Vector2 posRewardItem;
    public Vector2 posRewardText;

    /// <summary>
    /// One rect per stats row, in the order OnGUI indexes them: play time, kills, damage ratio.
    /// </summary>
    Rect[] rectStatsTitle = new Rect[3];
    Rect[] rectStatsResult = new Rect[3];

    [Header("FontSize")]
    public float fontSizeTierupDungeonName;
    public float fontSizeWinGold;
    public float fontSizeRating;
    public float fontSizeInfo;
    public float fontSizePlayer;
    public float fontSizePlayerInfo;
    public float fontSizeRewardText;

    [Header("Color")]
    public Color colorTierupDungeonName;
    public Color colorWinGold;
    public Color colorRatingTitle;
    public Color colorRatingResult;
    public Color colorInfo;
    public Color colorPlayerInfo;
    public Color colorLevelCap;

    // Link to external control
    Game_Control gameControl;
    GUI_Inventory inventoryControl;
    Player_Control playerControl;
    GUI_shop shopControl;
    /// <summary>
    /// Layout unit in pixels, Screen.height divided by gameControl.boxSideDiv; positions, sizes and
    /// font sizes are all multiples of it.
    /// </summary>
    float boxSide;

    /// <summary>
    /// Running weighted score. Divided by tierUpRatingMax, it gives the result fraction used for
    /// gold, item quality, the pointer and soul points. tierUpRatingOld holds the score at the
    /// start of the current stage, and tierUpRatingLastFrame holds the part already turned into
    /// arcade score.
    /// </summary>
    float tierUpRating;
    float tierUpRatingOld;
    float tierUpRatingMax;
    /// <summary>
    /// Gold for a full result, taken from the dungeon; the granted share is winGoldMax times the
    /// result fraction.
    /// </summary>
    int winGoldMax;
    int winGold;

    // Public flags
    public bool showGUI;
    /// <summary>
    /// Set when the count ends and cleared by the reward window's continue button.
    /// </summary>
    bool showRewardWin;

    // Logic
    bool tierupPrepare;
    /// <summary>
    /// Drives Update; true from StartRewardCount until the damage stage finishes.
    /// </summary>
    bool tierupCountActive;
    /// <summary>
    /// Set once gold and item have been granted, which also stops OnGUI from adding the projected
    /// gold share.
    /// </summary>
    bool itemRewardDone;
    /// <summary>
    /// Set from outside this class; shows the button that leaves for the hub.
    /// </summary>
    public bool backFromShop;

    float tierUpRatingLastFrame;
    /// <summary>
    /// Current stage of the count; OnGUI hides the stats while it is prepare.
    /// </summary>
    eTierupType tierupStage;
    /// <summary>
    /// One entry per eTierupType, indexed by the enum's integer value. Entries are reused from one
    /// stage to the next and cleared by ClearDungeonRatingList.
    /// </summary>
    TierupClass[] dungeonRatingList;
    [Header("Weights")]
    public structTierUpWeight[] tierUpWeight;

    [Serializable]
    public struct structTierUpWeight
    {
        public eTierupType type;
        public int weight;
    }

    public float damStatMeleeWeight;
    public float damStatRangedWeight;

    /// <summary>
    /// Result fraction at which the item turns from magic to rare. It also splits the rating bar:
    /// 0.6 gives a 3.6 boxSide magic part and a 2.4 boxSide rare part.
    /// </summary>
    public float rareLimit;

    /// <summary>
    /// Set by CreateRewardItem and cleared by InitTierup; OnGUI reads it only while showRewardWin
    /// or itemRewardDone is set.
    /// </summary>
    ItemClass rewardItem;

    public Color colorMagic;
    public Color colorRare;

    /// <summary>
    /// Items rolled here are queued for the next hub; this class only adds to the list.
    /// </summary>
    public List<ItemClass> itemsToDropInNextHUB;

    /// <summary>
    /// Must run before InitTierup and OnGUI, since it creates keyword, finds the other controls,
    /// and builds dungeonRatingList and the layout.
    /// </summary>
    public void Initialize()
    {
        keyword = new Key();
        // Each enum text is looked up by casting the index back to the enum, so entry i holds the
        // text for the value whose integer is i; the same holds for the two loops below.
        keyword.enumDifficulty = new string[Enum.GetNames(typeof(eGameDifficulty)).Length];
        for (int i = 0; i < keyword.enumDifficulty.Length; i++)
        {
            keyword.enumDifficulty[i] = Localization.Translate("enum.difficulty." + ((eGameDifficulty)i).ToString());
        }
        keyword.enumItemType = new string[Enum.GetNames(typeof(eItemType)).Length];
        for (int i = 0; i < keyword.enumItemType.Length; i++)
        {
            keyword.enumItemType[i] = Localization.Translate("enum.itemType." + ((eItemType)i).ToString());
        }
        keyword.enumWeaponType = new string[Enum.GetNames(typeof(eWeaponType)).Length];
        for (int i = 0; i < keyword.enumWeaponType.Length; i++)
        {
            keyword.enumWeaponType[i] = Localization.Translate("enum.weaponType." + ((eWeaponType)i).ToString());
        }

        itemsToDropInNextHUB = new List<ItemClass>();
        shopControl = InstanceFinder.Find<GUI_shop>();
        gameControl = InstanceFinder.Find<Game_Control>();
        inventoryControl = InstanceFinder.Find<GUI_Inventory>();

        dungeonRatingList = new TierupClass[eTierupTypeNames.Length];
        for (int i = 0; i < dungeonRatingList.Length; i++)
        {
            dungeonRatingList[i] = new TierupClass();
        }
        // Layout is computed only here, so it matches the screen size at the moment Initialize
        // runs.
        InitGUI();
    }

    // Gui coordinate system fix
    public Vector2 mousePosGUI()
    {
        Vector3 temp = Input.mousePosition;
        return new Vector2(temp.x, Screen.height - Input.mousePosition.y);
    }

    /// <summary>
    /// Each frame, advances the current stage of the count. A counting stage raises its count by
    /// countSpeed times the frame time, clamps it to value, and sets tierUpRating to the stage's
    /// starting score plus rating times count/value. When count reaches value, the score is saved
    /// as the next stage's start and the stage moves on.
    /// </summary>
    void Update()
    {
        if (tierupCountActive)
        {
            // Converts the rating gained since the last frame into arcade score, scaled so the
            // full tierUpRatingMax is worth resultScoreScale. For example, a 0.5 rise with a max
            // of 100 and a scale of 10000 adds 50. The int cast drops the fractional part of each
            // frame's share.
            if (tierupStage != eTierupType.prepare)
            {
                gameControl.arcade.score += (int)(((tierUpRating - tierUpRatingLastFrame) / tierUpRatingMax) * gameControl.arcade.resultScoreScale);
                tierUpRatingLastFrame = tierUpRating;
            }

            switch (tierupStage)
            {
                // Counts down: InitTierup starts count at 4 with speed -2, so the stage lasts
                // about two seconds and ends when count falls to its value of 0. OnGUI uses this
                // count as the banner's alpha.
                case eTierupType.prepare:
                    if (dungeonRatingList[(int)eTierupType.prepare].count <= dungeonRatingList[(int)eTierupType.prepare].value)
                    {
                        // sfx
                        tierupPrepare = false;
                        gameControl.SfxPlay(eUIsoundType.countUp, eUIspeakerType.ambient);
                        tierupStage = eTierupType.playtime;
                    }
                    else
                    {
                        dungeonRatingList[(int)eTierupType.prepare].count += dungeonRatingList[(int)eTierupType.prepare].countSpeed * Time.deltaTime;
                    }
                    break;
                // countSpeed equals value here, so the play time counts up in about one second
                // whatever its length. A stage whose value is 0 passes the check at once and adds
                // no rating; the same holds for every stage below.
                case eTierupType.playtime:
                    if (dungeonRatingList[(int)eTierupType.playtime].count >= dungeonRatingList[(int)eTierupType.playtime].value)
                    {
                        // sfx
                        gameControl.SfxPlay(eUIsoundType.countUp, eUIspeakerType.ambient);
                        tierupStage = eTierupType.killNorm;
                        // Saving the score here makes the next stage add its rating on top of
                        // everything counted so far.
                        tierUpRatingOld = tierUpRating;
                    }
                    else
                    {
                        dungeonRatingList[(int)eTierupType.playtime].count += dungeonRatingList[(int)eTierupType.playtime].countSpeed * Time.deltaTime;
                        if (dungeonRatingList[(int)eTierupType.playtime].count >= dungeonRatingList[(int)eTierupType.playtime].value)
                        {
                            dungeonRatingList[(int)eTierupType.playtime].count = dungeonRatingList[(int)eTierupType.playtime].value;
                        }
                        tierUpRating = tierUpRatingOld + dungeonRatingList[(int)eTierupType.playtime].rating * (dungeonRatingList[(int)eTierupType.playtime].count / dungeonRatingList[(int)eTierupType.playtime].value);
                    }
                    break;
                // Kill stages use a countSpeed of at least 10, so a count of 50 takes one second
                // and a count of 3 takes 0.3 seconds.
                case eTierupType.killNorm:
                    if (dungeonRatingList[(int)eTierupType.killNorm].count >= dungeonRatingList[(int)eTierupType.killNorm].value)
                    {
                        // sfx
                        gameControl.SfxPlay(eUIsoundType.countUp, eUIspeakerType.ambient);
                        dungeonRatingList[(int)eTierupType.killNorm].count = dungeonRatingList[(int)eTierupType.killNorm].value;
                        tierupStage = eTierupType.killChamp;
                        tierUpRatingOld = tierUpRating;
                    }
                    else
                    {
                        dungeonRatingList[(int)eTierupType.killNorm].count += dungeonRatingList[(int)eTierupType.killNorm].countSpeed * Time.deltaTime;
                        if (dungeonRatingList[(int)eTierupType.killNorm].count >= dungeonRatingList[(int)eTierupType.killNorm].value)
                        {
                            dungeonRatingList[(int)eTierupType.killNorm].count = dungeonRatingList[(int)eTierupType.killNorm].value;
                        }
                        tierUpRating = tierUpRatingOld + dungeonRatingList[(int)eTierupType.killNorm].rating * (dungeonRatingList[(int)eTierupType.killNorm].count / dungeonRatingList[(int)eTierupType.killNorm].value);
                    }
                    break;
                case eTierupType.killChamp:
                    if (dungeonRatingList[(int)eTierupType.killChamp].count >= dungeonRatingList[(int)eTierupType.killChamp].value)
                    {
                        // sfx
                        gameControl.SfxPlay(eUIsoundType.countUp, eUIspeakerType.ambient);
                        tierupStage = eTierupType.killRare;
                        tierUpRatingOld = tierUpRating;
                    }
                    else
                    {
                        dungeonRatingList[(int)eTierupType.killChamp].count += dungeonRatingList[(int)eTierupType.killChamp].countSpeed * Time.deltaTime;
                        if (dungeonRatingList[(int)eTierupType.killChamp].count >= dungeonRatingList[(int)eTierupType.killChamp].value)
                        {
                            dungeonRatingList[(int)eTierupType.killChamp].count = dungeonRatingList[(int)eTierupType.killChamp].value;
                        }
                        tierUpRating = tierUpRatingOld + dungeonRatingList[(int)eTierupType.killChamp].rating * (dungeonRatingList[(int)eTierupType.killChamp].count / dungeonRatingList[(int)eTierupType.killChamp].value);
                    }
                    break;
                case eTierupType.killRare:
                    if (dungeonRatingList[(int)eTierupType.killRare].count >= dungeonRatingList[(int)eTierupType.killRare].value)
                    {
                        // sfx
                        gameControl.SfxPlay(eUIsoundType.countUp, eUIspeakerType.ambient);
                        tierupStage = eTierupType.killBoss;
                        tierUpRatingOld = tierUpRating;
                    }
                    else
                    {
                        dungeonRatingList[(int)eTierupType.killRare].count += dungeonRatingList[(int)eTierupType.killRare].countSpeed * Time.deltaTime;
                        if (dungeonRatingList[(int)eTierupType.killRare].count >= dungeonRatingList[(int)eTierupType.killRare].value)
                        {
                            dungeonRatingList[(int)eTierupType.killRare].count = dungeonRatingList[(int)eTierupType.killRare].value;
                        }
                        tierUpRating = tierUpRatingOld + dungeonRatingList[(int)eTierupType.killRare].rating * (dungeonRatingList[(int)eTierupType.killRare].count / dungeonRatingList[(int)eTierupType.killRare].value);
                    }
                    break;
                case eTierupType.killBoss:
                    if (dungeonRatingList[(int)eTierupType.killBoss].count >= dungeonRatingList[(int)eTierupType.killBoss].value)
                    {
                        // sfx
                        gameControl.SfxPlay(eUIsoundType.countUp, eUIspeakerType.ambient);
                        tierupStage = eTierupType.damage;
                        tierUpRatingOld = tierUpRating;
                    }
                    else
                    {
                        dungeonRatingList[(int)eTierupType.killBoss].count += dungeonRatingList[(int)eTierupType.killBoss].countSpeed * Time.deltaTime;
                        if (dungeonRatingList[(int)eTierupType.killBoss].count >= dungeonRatingList[(int)eTierupType.killBoss].value)
                        {
                            dungeonRatingList[(int)eTierupType.killBoss].count = dungeonRatingList[(int)eTierupType.killBoss].value;
                        }
                        tierUpRating = tierUpRatingOld + dungeonRatingList[(int)eTierupType.killBoss].rating * (dungeonRatingList[(int)eTierupType.killBoss].count / dungeonRatingList[(int)eTierupType.killBoss].value);
                    }
                    break;
                // Last stage. On completion it stops the count, grants the reward from the final
                // fraction and opens the reward window. rewardItem is set before showRewardWin, so
                // the window always has an item to draw.
                case eTierupType.damage:
                    if (dungeonRatingList[(int)eTierupType.damage].count >= dungeonRatingList[(int)eTierupType.damage].value)
                    {
                        // sfx
                        gameControl.SfxPlay(eUIsoundType.countUp, eUIspeakerType.ambient);
                        gameControl.SfxPlay(eUIsoundType.countUp, eUIspeakerType.ambient);

                        tierUpRatingOld = tierUpRating;
                        tierupCountActive = false;
                        CreateRewardItem(tierUpRating / tierUpRatingMax);
                        itemRewardDone = true;
                        showRewardWin = true;
                    }
                    else
                    {
                        dungeonRatingList[(int)eTierupType.damage].count += dungeonRatingList[(int)eTierupType.damage].countSpeed * Time.deltaTime;
                        if (dungeonRatingList[(int)eTierupType.damage].count >= dungeonRatingList[(int)eTierupType.damage].value)
                        {
                            dungeonRatingList[(int)eTierupType.damage].count = dungeonRatingList[(int)eTierupType.damage].value;
                        }
                        tierUpRating = tierUpRatingOld + dungeonRatingList[(int)eTierupType.damage].rating * (dungeonRatingList[(int)eTierupType.damage].count / dungeonRatingList[(int)eTierupType.damage].value);
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Grants the reward for a result fraction, which Update passes as tierUpRating /
    /// tierUpRatingMax. Gold is winGoldMax times the fraction, truncated and clamped to the
    /// inventory limit. The item is queued in itemsToDropInNextHUB and kept in rewardItem for
    /// OnGUI.
    /// </summary>
    void CreateRewardItem(float result)
    {
        // Gold
        inventoryControl.gold = Mathf.Clamp(inventoryControl.gold + (int)(winGoldMax * result), 0, inventoryControl.maxGold);

        // Item
        eItemQuality qual = eItemQuality.none;
        // Below rareLimit the item is magic; at or above it, the item is rare.
        if (result < rareLimit)
        {
            qual = eItemQuality.magic;
        }
        else
        {
            qual = eItemQuality.rare;
        }
        // The level range grows with the result: a spawn level of 10 and a result of 0.5 give
        // levels 13 to 16.
        int itemLvlMin = (int)(gameControl.dungeon.spawnLvl + result * 6);
        int itemLvlMax = (int)(gameControl.dungeon.spawnLvl + result * 12);

        ItemClass tempItem = null;
        eItemType tempType = eItemType.melee;
        eWeaponType tempWeaponType = eWeaponType.axe;
        bool tempVar = false;

        // Rolls a type and asks item_control for an item, rolling again until one is returned; the
        // loop has no other exit.
        do
        {
            // About a third of rolls give a weapon, matched to whichever damage total is higher,
            // with ties going to melee.
            if (UnityEngine.Random.value < 0.33f)
            {
                // weapon
                if (gameControl.arcade.damTotalRanged> gameControl.arcade.damTotalMelee)
                {
                    tempType = eItemType.ranged;
                    tempWeaponType = eWeaponType.bow;
                    if (UnityEngine.Random.value < 0.25f)
                    {
                        tempWeaponType = eWeaponType.spear;
                    }
                    tempVar = true;
                }
                else
                {
                    tempType = eItemType.melee;
                    // Range with int arguments excludes the upper bound, so 0 to 2 pick axe, mace
                    // or sword evenly.
                    switch (UnityEngine.Random.Range(0, 3))
                    {
                        case 0: tempWeaponType = eWeaponType.axe; break;
                        case 1: tempWeaponType = eWeaponType.mace; break;
                        case 2: tempWeaponType = eWeaponType.sword; break;
                    }

                    if (UnityEngine.Random.value < 0.33f)
                    {
                        tempVar = true;
                    }

                    // One melee roll in ten becomes a spear, which also sets tempVar.
                    if (UnityEngine.Random.value < 0.1f)
                    {
                        tempWeaponType = eWeaponType.spear;
                        tempVar = true;
                    }
                }

            }
            else
            {
                // armor
                switch (UnityEngine.Random.Range(0, 9))
                {
                    case 0: tempType = eItemType.amulet; break;
                    case 1: tempType = eItemType.armor; break;
                    case 2: tempType = eItemType.boots; break;
                    case 3: tempType = eItemType.gloves; break;
                    case 4: tempType = eItemType.helm; break;
                    case 5: tempType = eItemType.potion; break;
                    case 6: tempType = eItemType.relic; break;
                    case 7: tempType = eItemType.ring; break;
                    case 8: tempType = eItemType.shield; break;
                    default: tempType = eItemType.shield; break;
                }
            }

            // The socket arguments are the same fixed values for every reward item.
            tempItem = InstanceFinder.Find<item_control>().GetItem(tempType, qual, itemLvlMin, tempWeaponType, tempVar, itemLvlMax, true,
                    eSocketType.gem, eSocketGemType.Amber, eSocketRuneType.Fehu, eSocketQuality.cracked);
        } while (tempItem == null);

        itemsToDropInNextHUB.Add(tempItem);
        rewardItem = tempItem;

    }
    /// <summary>
    /// Zeroes count, value, maxValue and rating of every entry. countSpeed is left as it is;
    /// CalculateTierupRating and InitTierup rewrite it for every stage that counts.
    /// </summary>
    void ClearDungeonRatingList()
    {
        for (int i = 0; i < dungeonRatingList.Length; i++)
        {
            dungeonRatingList[i].count = 0;
            dungeonRatingList[i].value = 0;
            dungeonRatingList[i].maxValue = 0;
            dungeonRatingList[i].rating = 0;
        }
    }

    /// <summary>
    /// Draws every frame while showGUI is set. The background and dungeon name always show, and the
    /// stats and rating bar appear once the prepare stage is over. The reward window sits above
    /// them while showRewardWin is set, and the hub button and reward summary follow once
    /// backFromShop is set.
    /// </summary>
    void OnGUI()
    {
        if (showGUI)
        {
            GUI.skin = guiSkinIblis;
            GUI.depth = 3;
            GUI.color = Color.white;
            GUI.DrawTexture(rectTierupBg, texBlack);

            // DungeonName
            GUI.color = colorTierupDungeonName;
            // Font sizes are written into the shared skin's custom styles every frame, scaled by
            // boxSide, so each label sets the size it needs just before drawing.
            GUI.skin.customStyles[1].fontSize = (int)(boxSide * fontSizeTierupDungeonName);
            GUI.Label(rectTierupDungeonName, gameControl.dungeon.nameID, "header_center");

            // completed
            if (tierupPrepare)
            {
                GUI.skin = guiSkinIblis;
                GUI.depth = 2;
                // Alpha follows the prepare count, which falls from 4 to 0.
                GUI.color = new Color(1, 1, 1, dungeonRatingList[(int)eTierupType.prepare].count);
                GUI.DrawTexture(rectCompleted, texWinInfoLvlUp);
                GUI.DrawTexture(rectCompleted, texOvInfoCompleted);
                GUI.skin.customStyles[1].fontSize = (int)(boxSide * 0.6f);
                GUI.Label(new Rect(Screen.width / 2, rectCompleted.yMin + 2 * boxSide, 0, 0), keyword.completed, "header_center");
            }

            if (tierupStage != eTierupType.prepare)
            {

                // player
                GUI.color = colorPlayerInfo;
                GUI.skin.customStyles[0].fontSize = (int)(boxSide * fontSizePlayer);
                GUI.skin.customStyles[3].fontSize = (int)(boxSide * fontSizePlayerInfo);

                GUI.Label(rectPlayerName, string.Format("{0}", gameControl.playerName), "header_left");
                // keyword.playerLvlDiff is a format string that takes the level and the localized
                // difficulty name.
                GUI.Label(rectPlayerLvl, string.Format(keyword.playerLvlDiff, playerControl.lvl, keyword.enumDifficulty[(int)gameControl.arcade.difficulty]), "normal_left");
                // Shows gold as if the reward were already paid: the part counted so far until
                // CreateRewardItem grants it at the end of the count.
                GUI.Label(rectPlayerGold, string.Format(keyword.playerGold, (inventoryControl.gold + (itemRewardDone ? 0 : winGoldMax * (tierUpRating / tierUpRatingMax)))), "normal_left");
                GUI.color = colorLevelCap;
                // VIP players see the VIP text in place of the level cap.
                if (shopControl.IsVip())
                {
                    GUI.Label(rectLevelCap, keyword.vipMember, "normal_left");
                }
                else
                {
                    GUI.Label(rectLevelCap, string.Format(keyword.levelCap, shopControl.shopInfo.levelCap), "normal_left");
                }

                // WinGold
                if (tierupCountActive)
                {
                    GUI.color = colorWinGold;

                    GUI.skin.customStyles[6].fontSize = (int)(boxSide * fontSizeWinGold);
                    GUI.Label(rectWinGoldGet, string.Format("{0:n0}", (winGoldMax - (winGoldMax * (tierUpRating / tierUpRatingMax)))), "bold_left");
                    GUI.color = Color.white;
                    GUI.DrawTexture(rectWinGoldIcon, texGold);
                }

                // Rating Bar
                GUI.color = colorMagic;
                // The colored band spans 6 boxSide, starting 3 boxSide left of center, and is
                // split at rareLimit into a magic part and a rare part.
                GUI.DrawTexture(new Rect((Screen.width / 2) - 3 * boxSide, 1.6f * boxSide, 6 * rareLimit * boxSide, boxSide), texRatingNrg);
                GUI.color = colorRare;
                GUI.DrawTexture(new Rect((Screen.width / 2) - 3 * boxSide + 6 * (rareLimit) * boxSide, 1.6f * boxSide, 6 * (1 - rareLimit) * boxSide, boxSide), texRatingNrg);

                GUI.color = Color.white;
                GUI.DrawTexture(rectLine, texLine);
                GUI.DrawTexture(rectRatingBar, texRatingBar);
                // The pointer is one boxSide wide and starts half a box left of its mark, so its
                // middle sits at center − 3 + 6 × fraction boxSide, over the band; a fraction of
                // 0.5 puts it at the screen center.
                GUI.DrawTexture(new Rect((Screen.width / 2) - 3.5f * boxSide + (6 * (tierUpRating / tierUpRatingMax) * boxSide), 1.6f * boxSide, boxSide, boxSide), texPointer);

                string remainTime;
                GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontSizeRating);
                GUI.skin.customStyles[3].fontSize = (int)(boxSide * fontSizeRating);

                // Wintime
                GUI.color = colorRatingTitle;
                GUI.Label(rectStatsTitle[0], keyword.playTime, "normal_left");
                GUI.color = colorRatingResult;
                // The count is play time in seconds as it animates; maxValue is the stage's
                // average play time, shown as the reference.
                TimeSpan timeSpan = TimeSpan.FromSeconds(dungeonRatingList[(int)eTierupType.playtime].count);
                TimeSpan timeSpanMax = TimeSpan.FromSeconds(dungeonRatingList[(int)eTierupType.playtime].maxValue);
                // Hours are shown when either side reaches one hour, so both halves share one
                // format.
                if (timeSpan.Hours >= 1 || timeSpanMax.Hours >= 1)
                {
                    remainTime = string.Format("{0:D2}:{1:D2}:{2:D2}/{3:D2}:{4:D2}:{5:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpanMax.Hours, timeSpanMax.Minutes, timeSpanMax.Seconds);
                }
                else
                {
                    remainTime = string.Format("{0:D2}:{1:D2}/{2:D2}:{3:D2}", timeSpan.Minutes, timeSpan.Seconds, timeSpanMax.Minutes, timeSpanMax.Seconds);
                }
                GUI.Label(rectStatsResult[0], remainTime, "normal_center");

                // Kills
                GUI.color = colorRatingTitle;
                GUI.Label(rectStatsTitle[1], keyword.kills, "normal_left");
                GUI.color = colorRatingResult;
                // Normal kills are always shown; champion, rare and boss counts are appended in
                // their own colors only when the stage had any of them.
                string remEnemies = string.Format("{0:0}/{1:0}", (int)dungeonRatingList[(int)eTierupType.killNorm].count, (int)dungeonRatingList[(int)eTierupType.killNorm].maxValue);
                if (dungeonRatingList[(int)eTierupType.killChamp].maxValue > 0)
                {
                    remEnemies += String.Format(", <color=#3399ff>{0:0}/{1:0}</color>", (int)dungeonRatingList[(int)eTierupType.killChamp].count, (int)dungeonRatingList[(int)eTierupType.killChamp].maxValue);
                }
                if (dungeonRatingList[(int)eTierupType.killRare].maxValue > 0)
                {
                    remEnemies += String.Format(", <color=#ffcc00>{0:0}/{1:0}</color>", (int)dungeonRatingList[(int)eTierupType.killRare].count, (int)dungeonRatingList[(int)eTierupType.killRare].maxValue);
                }
                if (dungeonRatingList[(int)eTierupType.killBoss].maxValue > 0)
                {
                    remEnemies += String.Format(", <color=#ff00ff>{0:0}/{1:0}</color>", (int)dungeonRatingList[(int)eTierupType.killBoss].count, (int)dungeonRatingList[(int)eTierupType.killBoss].maxValue);
                }
                GUI.Label(rectStatsResult[1], remEnemies, "normal_center");

                // Dmg ratio
                GUI.color = colorRatingTitle;
                GUI.Label(rectStatsTitle[2], keyword.damageRatio, "normal_left");
                GUI.color = colorRatingResult;
                // The damage value runs from 5 to 100, against a fixed maximum of 100.
                GUI.Label(rectStatsResult[2], string.Format("{0:0}/{1:0}", (int)dungeonRatingList[(int)eTierupType.damage].count, (int)dungeonRatingList[(int)eTierupType.damage].maxValue), "normal_center");

                // Reward
                if (showRewardWin)
                {
                    GUI.color = new Color(1, 1, 1, 0.6f);
                    GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), texBlack);
                    GUI.color = Color.white;
                    GUI.DrawTexture(rectRewardWin, texRewardWin);

                    // DungeonName
                    GUI.color = colorTierupDungeonName;
                    GUI.skin.customStyles[1].fontSize = (int)(boxSide * fontSizeTierupDungeonName);
                    GUI.Label(new Rect(Screen.width / 2, 2.7f * boxSide, 0, 0), keyword.rewards, "header_center");

                    // Gold
                    GUI.color = colorRatingResult;
                    GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontSizeRating);
                    GUI.Label(new Rect(Screen.width / 2, 3.5f * boxSide, 0, 0), string.Format(keyword.gold, (winGoldMax * (tierUpRating / tierUpRatingMax))), "normal_center");

                    // Item text
                    string itemRewardText = keyword.enumItemType[(int)rewardItem.type];
                    if (rewardItem.type == eItemType.melee || rewardItem.type == eItemType.ranged)
                    {
                        itemRewardText = keyword.enumWeaponType[(int)rewardItem.wType];
                    }
                    itemRewardText = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(itemRewardText.ToLower());
                    itemRewardText = itemRewardText + " <b>";
                    // Low, normal and high quality draw white, magic draws blue and rare draws
                    // gold.
                    switch (rewardItem.quality)
                    {
                        case eItemQuality.highQ:
                        case eItemQuality.normalQ:
                        case eItemQuality.lowQ: itemRewardText = itemRewardText + "<color=#ffffff>"; break;
                        case eItemQuality.magic: itemRewardText = itemRewardText + "<color=#5190F6>"; break;
                        case eItemQuality.rare: itemRewardText = itemRewardText + "<color=#CEB22D>"; break;
                    }
                    if (!string.IsNullOrEmpty(rewardItem.strPrefix))
                    {
                        itemRewardText = itemRewardText + rewardItem.strPrefix + " ";
                    }
                    itemRewardText = itemRewardText + rewardItem.nameID;
                    if (!string.IsNullOrEmpty(rewardItem.strSuffix))
                    {
                        itemRewardText = itemRewardText + " " + rewardItem.strSuffix;
                    }
                    itemRewardText = itemRewardText + "</color></b> \n(" + keyword.dropped + ")";
                    GUI.Label(new Rect(Screen.width / 2, 3.9f * boxSide, 0, 0), itemRewardText, "normal_center");
                    GUI.color = Color.white;

                    // Item
                    if (rewardItem.invBig)
                    {
                        GUI.DrawTexture(new Rect((Screen.width / 2) + (3 * boxSide), 2.5f * boxSide, boxSide, boxSide * 2), texSlotTypeBig[(int)rewardItem.quality]);
                        GUI.DrawTexture(new Rect((Screen.width / 2) + (3 * boxSide), 2.5f * boxSide, boxSide, boxSide * 2), rewardItem.icon);
                    }
                    else
                    {
                        GUI.DrawTexture(new Rect((Screen.width / 2) + (3 * boxSide), 2.5f * boxSide, boxSide, boxSide), texSlotType[(int)rewardItem.quality]);
                        GUI.DrawTexture(new Rect((Screen.width / 2) + (3 * boxSide), 2.5f * boxSide, boxSide, boxSide), rewardItem.icon);
                    }

                    // Soulpoints reward
                    if (!shopControl.IsVip())
                    {
                        GUI.color = colorRatingResult;
                        GUI.Label(new Rect(Screen.width / 2, 4.7f * boxSide, 0, 0), string.Format(keyword.soulpoints, (shopControl.soulPointDungeonReward * (tierUpRating / tierUpRatingMax))), "normal_center");
                        if (gameControl.arcade.stageIndex == gameControl.arcade.maxStage && !gameControl.arcade.stageCleared[gameControl.arcade.stageIndex])
                        {
                            GUI.Label(new Rect(Screen.width / 2, 5.1f * boxSide, 0, 0), string.Format(keyword.finalStageSP, (shopControl.soulPointFinalReward * (tierUpRating / tierUpRatingMax))), "normal_center");
                        }
                        else if ((int)dungeonRatingList[(int)eTierupType.killBoss].count > 0 && !gameControl.arcade.stageCleared[gameControl.arcade.stageIndex])
                        {
                            GUI.Label(new Rect(Screen.width / 2, 5.1f * boxSide, 0, 0), string.Format(keyword.bossStageSP, (shopControl.soulPointBossReward * (tierUpRating / tierUpRatingMax))), "normal_center");
                        }
                    }

                    GUI.color = Color.white;
                    // The same tests pick the full, unscaled soul point reward passed to InitShop
                    // along with the result fraction. Reaching the final stage uncleared also sets
                    // the bag limit by difficulty: 4, 5 or 6.
                    if (GUI.Button(new Rect(Screen.width / 2 - (1 * boxSide), 5.5f * boxSide, 2 * boxSide, boxSide), texBtContinue, "button"))
                    {
                        showRewardWin = false;
                        int tempSP = 0;
                        // SP Reward
                        if (gameControl.arcade.stageIndex == gameControl.arcade.maxStage && !gameControl.arcade.stageCleared[gameControl.arcade.stageIndex])
                        {
                            tempSP = shopControl.soulPointFinalReward;
                            switch (gameControl.arcade.difficulty)
                            {
                                case eGameDifficulty.Atrium:
                                    inventoryControl.bagNumberMax = 4;
                                    break;
                                case eGameDifficulty.Purgatory:
                                    inventoryControl.bagNumberMax = 5;
                                    break;
                                case eGameDifficulty.Inferno:
                                    inventoryControl.bagNumberMax = 6;
                                    break;
                            }
                        }
                        else
                        if ((int)dungeonRatingList[(int)eTierupType.killBoss].count > 0 && !gameControl.arcade.stageCleared[gameControl.arcade.stageIndex])
                        {
                            tempSP = shopControl.soulPointBossReward;
                        }
                        // Hands over to the shop; this class waits for backFromShop to be set
                        // before it shows its next button.
                        shopControl.InitShop(eShopFrom.reward, tierUpRating / tierUpRatingMax, tempSP);
                    }
                }
            }

            // Shown once the shop has returned, whether or not the reward window is still open.
            if (backFromShop)
            {
                GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontSizeInfo);
                GUI.color = colorInfo;
                Rect r = rectButtonCenter;
                GUI.Label(new Rect(Screen.width / 2, 5.5f * boxSide, 0, 0), keyword.continueTo, "normal_center");
                GUI.color = Color.white;
                // Leaving: logs a stageCompleted analytics event with the result fraction, marks
                // the stage cleared and its boss killed, hides this screen, and loads the hub.
                if (GUI.Button(r, texBtContinue, "button"))
                {
                    string gaEvent = "stageCompleted";
                    Dictionary<string, object> gaEventData = new Dictionary<string, object>();
                    gaEventData.Add("difficulty", gameControl.arcade.difficulty);
                    gaEventData.Add("stage", gameControl.arcade.stageIndex+1);
                    gaEventData.Add("dungeonType", gameControl.dungeon.type);
                    gaEventData.Add("result", tierUpRating / tierUpRatingMax);
                    gaEventData.Add("level", playerControl.lvl);
                    gaEventData.Add("levelCap", shopControl.shopInfo.levelCap);
                    Analytics.CustomEvent(gaEvent, gaEventData);
                    // Marking the stage cleared here also keeps the final-stage and boss soul
                    // point tests from passing again for this stage.
                    gameControl.arcade.stageCleared[gameControl.arcade.stageIndex] = true;
                    gameControl.arcade.bossKilled[gameControl.arcade.stageIndex] = true;
                    showGUI = false;
                    // The stage's play time is added to the run total before ResetDungeonStats is
                    // called for that stage.
                    gameControl.arcade.playTime += gameControl.stats[gameControl.arcade.stageIndex].playtime;
                    gameControl.ResetDungeonStats(gameControl.arcade.stageIndex, false);
                    // Go to HUB
                    gameControl.LevelLoadingEvent.dungeonStageToSave = gameControl.arcade.stageIndex;
                    gameControl.LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerEntry;
                    gameControl.LevelLoadingEvent.stage = eLoadLevelStage.clean_dungeon;
                    gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.select, gameControl.sfxDungeonEvent[2]);
                    gameControl.InitLoadDungeon(eLevelType.hub);
                }
            }

            // First HUB after dungeon for player
            if (itemRewardDone && !showRewardWin && backFromShop)
            {
                // Item
                GUI.color = Color.white;
                if (rewardItem.invBig)
                {
                    GUI.DrawTexture(rectRewardIconBig, texSlotTypeBig[(int)rewardItem.quality]);
                    GUI.DrawTexture(rectRewardIconBig, rewardItem.icon);
                }
                else
                {
                    GUI.DrawTexture(rectRewardIconSmall, texSlotType[(int)rewardItem.quality]);
                    GUI.DrawTexture(rectRewardIconSmall, rewardItem.icon);
                }

                // Item Name
                GUI.color = colorPlayerInfo;
                GUI.skin.customStyles[8].fontSize = (int)(boxSide * fontSizePlayerInfo);
                GUI.Label(rectRewardItem, string.Format("{0}", rewardItem.nameID), "bold_right");

                // Item Text
                GUI.color = colorWinGold;
                GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontSizeRewardText);
                GUI.Label(rectRewardText, keyword.dropped, "normal_center");
                GUI.color = Color.white;

            }
        }
    }

    /// <summary>
    /// Starts the reward screen for the current stage: resets per-stage state, scores the stage and
    /// begins the count. playerControl is looked up here, so OnGUI's player lines need this call
    /// first.
    /// </summary>
    public void InitTierup()
    {
        // A free soul point or treasure index above 0 resets to 0 once 12 hours have passed since
        // its last recorded ad time.
        if (gameControl.gameSettings.freeSoulpointsIndex > 0 && DateTime.Now > gameControl.gameSettings.showAdLastTime[0].AddHours(12))
        {
            gameControl.gameSettings.freeSoulpointsIndex = 0;
        }
        if (gameControl.gameSettings.freeTreasureIndex > 0 && DateTime.Now > gameControl.gameSettings.showAdLastTime[1].AddHours(12))
        {
            gameControl.gameSettings.freeTreasureIndex = 0;
        }
        // Clear last Item for next tierup
        rewardItem = null;

        playerControl = InstanceFinder.Find<Player_Control>();
        //Clear rating list
        ClearDungeonRatingList();
        // The totals must be zeroed before CalculateTierupRating, which adds each weight to
        // tierUpRatingMax.
        tierUpRatingMax = 0;
        tierUpRating = 0;
        tierUpRatingOld = 0;
        tierUpRatingLastFrame = 0;

        // Calculate rating and max
        CalculateTierupRating();

        // Execute effects for tierup
        tierupPrepare = true;
        tierupStage = eTierupType.prepare;
        // Prepare runs a countdown rather than a count: from 4 down to 0 at 2 per second.
        dungeonRatingList[(int)eTierupType.prepare].count = 4;
        dungeonRatingList[(int)eTierupType.prepare].value = 0;
        dungeonRatingList[(int)eTierupType.prepare].countSpeed = -2f;
       
        itemRewardDone = false;
        backFromShop = false;

        StartRewardCount();
    }

    /// <summary>
    /// Turns on drawing and the Update count. It does not reset or recalculate the rating list, so
    /// a fresh count needs InitTierup's setup first.
    /// </summary>
    public void StartRewardCount()
    {
        gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.select, gameControl.sfxDungeonEvent[1]);

        showGUI = true;
        tierupCountActive = true;

    }

    /// <summary>
    /// Fills each counting entry from gameControl.stats for the current stage. value is the amount
    /// achieved, maxValue the reference shown beside it, countSpeed how fast Update counts, and
    /// rating the weight-scaled share of tierUpRatingMax. The prepare entry adds nothing to the
    /// maximum.
    /// </summary>
    void CalculateTierupRating()
    {
        gameControl.CheckDungeonStats(gameControl.arcade.stageIndex);
        winGoldMax = gameControl.dungeon.gold;

        // Play time
        dungeonRatingList[(int)eTierupType.playtime].count = 0;
        dungeonRatingList[(int)eTierupType.playtime].value = gameControl.stats[gameControl.arcade.stageIndex].playtime;
        dungeonRatingList[(int)eTierupType.playtime].countSpeed = dungeonRatingList[(int)eTierupType.playtime].value;
        dungeonRatingList[(int)eTierupType.playtime].maxValue = gameControl.stats[gameControl.arcade.stageIndex].averagePlayTime;
        // Average time over actual time, clamped to 0.01..1.99 and halved, so matching the average
        // earns half the weight. An average of 300 seconds against an actual 200 seconds gives 1.5
        // / 2 = 0.75 of the weight.
        dungeonRatingList[(int)eTierupType.playtime].rating = Mathf.Clamp(dungeonRatingList[(int)eTierupType.playtime].maxValue / dungeonRatingList[(int)eTierupType.playtime].value, 0.01f, 1.99f) / 2f * tierUpWeight[(int)eTierupType.playtime].weight;
        tierUpRatingMax += +tierUpWeight[(int)eTierupType.playtime].weight;

        // Enemies Normal
        dungeonRatingList[(int)eTierupType.killNorm].count = 0;
        dungeonRatingList[(int)eTierupType.killNorm].value = gameControl.stats[gameControl.arcade.stageIndex].killedEnemies[(int)eDungeonSpawnDifficulty.normal];
        dungeonRatingList[(int)eTierupType.killNorm].maxValue = gameControl.stats[gameControl.arcade.stageIndex].totalEnemies[(int)eDungeonSpawnDifficulty.normal];
        dungeonRatingList[(int)eTierupType.killNorm].countSpeed = dungeonRatingList[(int)eTierupType.killNorm].value;
        if (dungeonRatingList[(int)eTierupType.killNorm].countSpeed < 10)
        {
            dungeonRatingList[(int)eTierupType.killNorm].countSpeed = 10;
        }
        tierUpRatingMax += tierUpWeight[(int)eTierupType.killNorm].weight;
        // Share of enemies killed times the weight: 30 of 40 with a weight of 20 gives 15.
        dungeonRatingList[(int)eTierupType.killNorm].rating = ((dungeonRatingList[(int)eTierupType.killNorm].value / dungeonRatingList[(int)eTierupType.killNorm].maxValue) * tierUpWeight[(int)eTierupType.killNorm].weight);

        // Enemies Champion
        dungeonRatingList[(int)eTierupType.killChamp].count = 0;
        dungeonRatingList[(int)eTierupType.killChamp].value = gameControl.stats[gameControl.arcade.stageIndex].killedEnemies[(int)eDungeonSpawnDifficulty.champion];
        dungeonRatingList[(int)eTierupType.killChamp].maxValue = gameControl.stats[gameControl.arcade.stageIndex].totalEnemies[(int)eDungeonSpawnDifficulty.champion];
        dungeonRatingList[(int)eTierupType.killChamp].countSpeed = dungeonRatingList[(int)eTierupType.killChamp].value;
        if (dungeonRatingList[(int)eTierupType.killChamp].countSpeed < 10)
        {
            dungeonRatingList[(int)eTierupType.killChamp].countSpeed = 10;
        }
        tierUpRatingMax += tierUpWeight[(int)eTierupType.killChamp].weight;
        dungeonRatingList[(int)eTierupType.killChamp].rating = ((dungeonRatingList[(int)eTierupType.killChamp].value / dungeonRatingList[(int)eTierupType.killChamp].maxValue) * tierUpWeight[(int)eTierupType.killChamp].weight);

        // Enemies Rare
        dungeonRatingList[(int)eTierupType.killRare].count = 0;
        dungeonRatingList[(int)eTierupType.killRare].value = gameControl.stats[gameControl.arcade.stageIndex].killedEnemies[(int)eDungeonSpawnDifficulty.rare];
        dungeonRatingList[(int)eTierupType.killRare].maxValue = gameControl.stats[gameControl.arcade.stageIndex].totalEnemies[(int)eDungeonSpawnDifficulty.rare];
        dungeonRatingList[(int)eTierupType.killRare].countSpeed = dungeonRatingList[(int)eTierupType.killRare].value;
        if (dungeonRatingList[(int)eTierupType.killRare].countSpeed < 10)
        {
            dungeonRatingList[(int)eTierupType.killRare].countSpeed = 10;
        }
        tierUpRatingMax += tierUpWeight[(int)eTierupType.killRare].weight;
        dungeonRatingList[(int)eTierupType.killRare].rating = ((dungeonRatingList[(int)eTierupType.killRare].value / dungeonRatingList[(int)eTierupType.killRare].maxValue) * tierUpWeight[(int)eTierupType.killRare].weight);

        // Enemies Boss
        dungeonRatingList[(int)eTierupType.killBoss].count = 0;
        dungeonRatingList[(int)eTierupType.killBoss].value = gameControl.stats[gameControl.arcade.stageIndex].killedEnemies[(int)eDungeonSpawnDifficulty.boss];
        dungeonRatingList[(int)eTierupType.killBoss].maxValue = gameControl.stats[gameControl.arcade.stageIndex].totalEnemies[(int)eDungeonSpawnDifficulty.boss];
        dungeonRatingList[(int)eTierupType.killBoss].countSpeed = dungeonRatingList[(int)eTierupType.killBoss].value;
        if (dungeonRatingList[(int)eTierupType.killBoss].countSpeed < 10)
        {
            dungeonRatingList[(int)eTierupType.killBoss].countSpeed = 10;
        }
        tierUpRatingMax += tierUpWeight[(int)eTierupType.killBoss].weight;
        dungeonRatingList[(int)eTierupType.killBoss].rating = ((dungeonRatingList[(int)eTierupType.killBoss].value / dungeonRatingList[(int)eTierupType.killBoss].maxValue) * tierUpWeight[(int)eTierupType.killBoss].weight);

        // Damage
        dungeonRatingList[(int)eTierupType.damage].count = 0;

        // Counts melee plus ranged attacks plus one, which keeps the divisor above zero.
        float ratioAverage = (float)(gameControl.stats[gameControl.arcade.stageIndex].attackMelee + gameControl.stats[gameControl.arcade.stageIndex].attackRanged + 1);

        // Ranges from 0.5 with no ranged attacks toward 1 when every attack is ranged, and scales
        // how much the melee and ranged hits taken count.
        float ratioDmgWeight = 0.5f + gameControl.stats[gameControl.arcade.stageIndex].attackRanged / ratioAverage / 2f;

        // Kills at indices 0 to 3 are weighted 1, 3, 10 and 20, starting from 1 so that the later
        // division by this total never divides by zero.
        int killedEnemies = 1;
        killedEnemies += gameControl.stats[gameControl.arcade.stageIndex].killedEnemies[0];

        killedEnemies += gameControl.stats[gameControl.arcade.stageIndex].killedEnemies[1]*3;
        killedEnemies += gameControl.stats[gameControl.arcade.stageIndex].killedEnemies[2] * 10;
        killedEnemies += gameControl.stats[gameControl.arcade.stageIndex].killedEnemies[3] * 20;

        // Hits taken per weighted kill, plus one; tile-effect hits are added without the ratio
        // weight.
        float takenDmgAverage = (ratioDmgWeight * (gameControl.stats[gameControl.arcade.stageIndex].gotHitMelee + gameControl.stats[gameControl.arcade.stageIndex].gotHitRanged + 1) + gameControl.stats[gameControl.arcade.stageIndex].gotHitTileEffect) / killedEnemies +1;

        // Weighted kills per attack divided by hits taken, clamped to 0.1..2. For 90 melee and 9
        // ranged attacks (ratioAverage 100, weight 0.545), 40, 5 and 1 kills at indices 0 to 2 (66
        // weighted), and 10 melee, 9 ranged and 2 tile hits: taken = (0.545 × 20 + 2) / 66 + 1 ≈
        // 1.195, damage = 0.66 / 1.195 ≈ 0.55, value ≈ 27.6.
        float damage = Mathf.Clamp((float)(killedEnemies/ratioAverage)/ takenDmgAverage,0.1f,2);
        dungeonRatingList[(int)eTierupType.damage].value = damage * 50;
        dungeonRatingList[(int)eTierupType.damage].maxValue = 100;
        // Mathf.Clamp with a lower bound of 10 raises small values to 10, so this stage, like the
        // kill stages, takes at most one second.
        dungeonRatingList[(int)eTierupType.damage].countSpeed = Mathf.Clamp(dungeonRatingList[(int)eTierupType.damage].value, 10, dungeonRatingList[(int)eTierupType.damage].value);
        dungeonRatingList[(int)eTierupType.damage].rating = dungeonRatingList[(int)eTierupType.damage].value / dungeonRatingList[(int)eTierupType.damage].maxValue * tierUpWeight[(int)eTierupType.damage].weight;
        tierUpRatingMax += tierUpWeight[(int)eTierupType.damage].weight;
    }

    void InitGUI()
    {
        // For a 1080-pixel-high screen and a divider of 9, boxSide is 120 pixels.
        boxSide = Screen.height / (gameControl.boxSideDiv);
        rectButtonCenter = new Rect(Screen.width / 2 - (1 * boxSide), 6.5f * boxSide, 2 * boxSide, boxSide);
        rectTierupBg = new Rect(0, 0, Screen.width, Screen.height);
        rectTierupDungeonName = new Rect(Screen.width / 2, 0.14f * boxSide, 0, 0);
        rectPlayerName = new Rect(Screen.width / 2 - posPlayername.x * boxSide, posPlayername.y * boxSide, 0, 0);
        rectPlayerLvl = new Rect(Screen.width / 2 - posPlayerLvl.x * boxSide, posPlayerLvl.y * boxSide, 0, 0);
        rectPlayerGold = new Rect(Screen.width / 2 - posPlayerGold.x * boxSide, posPlayerGold.y * boxSide, 0, 0);
        rectLevelCap = new Rect(Screen.width / 2 - posLevelCap.x * boxSide, posLevelCap.y * boxSide, 0, 0);
        rectRatingBar = new Rect((Screen.width / 2) - 4 * boxSide, 1.6f * boxSide, 8 * boxSide, boxSide);
        rectWinGoldIcon = new Rect((Screen.width / 2) - (1 * boxSide), 2.33f * boxSide, 0.5f * boxSide, 0.5f * boxSide);
        rectWinGoldGet = new Rect(Screen.width / 2, 2.4f * boxSide, 0, 0);

        // The three stats rows start at statsLine and step down 0.35 boxSide each, with titles 2
        // boxSide left of center and results 0.6 boxSide right of it.
        float yPos = statsLine;
        for (int i = 0; i < rectStatsTitle.Length; i++)
        {
            rectStatsTitle[i] = new Rect(Screen.width / 2 - 2 * boxSide, yPos * boxSide, 0, 0);
            rectStatsResult[i] = new Rect(Screen.width / 2 + 1 * boxSide - boxSide * 0.4f, yPos * boxSide, 0, 0);
            yPos = yPos + 0.35f;
        }

        // The completed banner and the reward window share an 8 by 4 boxSide area, centered
        // horizontally and 2.5 boxSide from the top.
        rectCompleted = new Rect(Screen.width / 2 - (8 * boxSide) / 2, 2.5f * boxSide, 8 * boxSide, 4 * boxSide);
        rectLine = new Rect(Screen.width / 2 - 5 * boxSide, posLine * boxSide, 10 * boxSide, boxSide / 16);

        rectRewardItem = new Rect(Screen.width / 2 + posRewardItem.x * boxSide, posRewardItem.y * boxSide, 0, 0);
        rectRewardText = new Rect(Screen.width / 2 + posRewardText.x * boxSide, posRewardText.y * boxSide, 0, 0);

        rectRewardIconBig = new Rect(Screen.width / 2 + posRewardIcon.x * boxSide, posRewardIcon.y * boxSide, boxSide, boxSide * 2);
        // Small icons sit half a box lower than big ones, so both are centered on the same
        // two-box-high spot.
        rectRewardIconSmall = new Rect(Screen.width / 2 + posRewardIcon.x * boxSide, (posRewardIcon.y + 0.5f) * boxSide, boxSide, boxSide);
        rectRewardWin = new Rect(Screen.width / 2 - (4 *boxSide), (2.5f * boxSide), 8 * boxSide, 4 * boxSide);
    }
}
