/*
 * Keeps the game's quest state at runtime. It copies QuestEditor assets into QuestClass objects
 * held in per-state lists indexed by eQuestList. CreateQuest adds a quest to the open list, and
 * CreateEvent turns its link settings into the EventClass it waits for. EventListener tests each
 * incoming event against the open quests, counts repeated actions and passes finished quests to
 * ExecQuest, which pays rewards, shows messages and then rewrites the quest through UpdateQuest,
 * creates follow-ups or moves it to the closed list. EnableGUI rebuilds the visible lists, Update
 * turns drags in the journal window into selection steps, and Initialize must run before all of
 * them because it creates the lists and finds the other managers.
 */
using System.Collections.Generic;
using UnityEngine;

public class Quest_Manager : MonoBehaviour
{
    // remote scripts structure
    [System.Serializable]
    public struct RemoteScript
    {
        public Game_Control gameControl;
        public item_control itemControl;
        public floorLoot lootControl;
        public GUI_Inventory inventoryControl;
        public Trigger_Manager triggerControl;
    }
    /// <summary>
    /// Filled by Initialize through InstanceFinder; every sound, GUI, reward, loot and marker call
    /// in this class goes through this struct, so calls made before Initialize reach unset fields.
    /// </summary>
    [Header("Remote Scripts")]
    private RemoteScript remote = new RemoteScript(); //scripting API for remote classes

    // quest journal list containing all relevant quests for GUI
    public List<QuestClass>[] questList;
    /// <summary>
    /// Rebuilt by EnableGUI from questList without hidden quests; selectedQuest indexes into these
    /// lists, not into questList.
    /// </summary>
    private List<QuestClass>[] guiQuestList; // gui viewable quests
    /// <summary>
    /// CreateQuest returns early for any ID already listed here, and ExecQuest adds the new ID when
    /// a quest is rewritten in place; LoadQuests can replace the whole list with the saved one.
    /// Initialize does not create this list.
    /// </summary>
    public List<string> questIDList; // all found - to avoid double loads on calls
    /// <summary>
    /// Scratch buffer for EventListener: matches are collected here first so ExecQuest can change
    /// the open list after the foreach over it has ended.
    /// </summary>
    private List<QuestClass> questsToExecute;
    // names of the quest lists
    private static readonly string[] eQuestListNames = System.Enum.GetNames(typeof(eQuestList));
    /// <summary>
    /// LoadQuests finds saved IDs in this array by linear search, so it must be loaded before a
    /// save is restored.
    /// </summary>
    private QuestEditor[] allQuests; // all existing quests as they exist in the database (resources folder)
    /// <summary>
    /// Selected line per journal mode, as an index into guiQuestList; it can be -1 when the list is
    /// empty or a pop-up quest is not in the visible list.
    /// </summary>
    private int[] selectedQuest;

    // GUI control
    private float boxSide;
    // skins, textures ect
    public GUISkin guiSkinIblis;
    // control how to open the GUI
    public bool popUpQuest;
    /// <summary>
    /// Which list the journal shows; Update and EnableGUI use its integer value to index
    /// selectedQuest and guiQuestList.
    /// </summary>
    private eQuestList journalMode;
    // window dimensions
    private Rect rectWindowJournal;
    /// <summary>
    /// Both window rects are pixel rects set in InitGUIElements, in GUI coordinates, and are what
    /// Update tests clicks against.
    /// </summary>
    private Rect rectWindowQuest;
    /// <summary>
    /// The edit* rects are measured in units of boxSide, one eighth of the screen height;
    /// InitGUIElements multiplies each by boxSide to build the matching rect* pixel rect.
    /// </summary>
    public Rect editButtonToggle;
    private Rect rectButtonToggleMode;
    public Rect editJournalHeader;
    private Rect rectJournalHeader;
    public Rect editButtonAccept;
    private Rect rectButtonAccept;
    public Rect editQuestHeader;
    private Rect rectQuestHeader;
    public Rect editQuestTitleIcon;
    private Rect rectQuestTitleIcon;
    public Rect editQuestTitle;
    private Rect rectQuestTitle;
    public Rect editQuestDescription;
    private Rect rectQuestDescription;
    public Rect editQuestLoot;
    private Rect rectQuestLoot;
    public Rect editQuestListLine;
    /// <summary>
    /// Twelve line slots; InitGUIElements replaces slot 3 with the selected-line layout.
    /// </summary>
    private Rect[] rectQuestListLine;
    public Rect editQuestListLineIcon;
    private Rect[] rectQuestListLineIcon;
    public Rect editQuestListLineSel;
    public Rect editQuestListLineIconSel;
    /// <summary>
    /// Update steps the selection once the pointer has moved boxSide * dragSpeed pixels from the
    /// drag start.
    /// </summary>
    public float dragSpeed; // drag sensitivity
    /// <summary>
    /// Vertical distance between journal lines, in boxSide units; editRewardLineSpace does the same
    /// for the four reward lines.
    /// </summary>
    public float editLineSpace;
    public float editRewardLineSpace;
    // fontsizes
    public float editFontSizeHeader;
    public float editFontSizeLine;
    public float editFontSizeDescription;
    public float editFontSizeRewards;
    // quest line coloring and transparency
    private Color[] lineColor;
    public Rect editRewardListLine;
    private Rect[] rectRewardListLine;
    /// <summary>
    /// Alpha lost per journal line in InitGUIElements; the lines above the selected slot lose 2.4
    /// times as much per step.
    /// </summary>
    public float alphaMod;

    // content holder
    public Texture2D texWindowQuest;
    public Texture2D texWindowDescription;
    public Texture2D texWindowJournal;
    private Texture2D texButtonJournalMode; // changes acording to what journal type is selected
    public Texture2D texButtonToggleModeOpen; // to toggle into closed quest mode
    public Texture2D texButtonToggleModeClosed; // to toggle into open quests
    public Texture2D texButtonAccept;
    public Texture2D texStoryQuestSelected;
    public Texture2D texStoryQuest;
    public Texture2D texSideQuestSelected;
    public Texture2D texSideQuest;
    public Texture2D texClosedQuestSelected;
    public Texture2D texClosedQuest;
    public Texture2D texScrollbar; // moves acording to quest in view - up to 20 quests visible
    public Texture2D testplane; // should be replaced by quest type icons
    private string strTextWindow;
    public bool guiActive; // is the GUI active?
    // loot window icons
    public Texture2D[] texRewardLootSlot; // content or empty?
    public Texture2D[] texRewardLootType; // type of loot default - type as in jewelry, melee, range ...

    // mouse control
    private bool mouseDown;
    /// <summary>
    /// Start point of the current drag step in GUI coordinates, with y measured from the top; reset
    /// after every step so one long drag can move the selection several lines.
    /// </summary>
    private Vector2 initMousePos;
    private Vector2 mousePos;
    /// <summary>
    /// EnableGUI clears it; while it is set, Update ignores all input until the left button is
    /// released.
    /// </summary>
    private bool waitMouseUp; // used to wait for mouse up after drag ....
    // reference to journal quest button
    public GameObject goButtonQuest;

    /// <summary>
    /// Runs only while guiActive. A press inside the journal window starts a drag, a press inside
    /// the quest window is ignored here, and a press anywhere else closes the quest log with a
    /// sound.
    /// </summary>
    void Update()
    {
        if (guiActive)
        {
            if (waitMouseUp)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    waitMouseUp = false;
                }
            }
            else
            {
                // mouse scroll
                if (mouseDown)
                {
                    // Example with a 1080-pixel screen and dragSpeed 0.5: boxSide is 135, so each
                    // step needs about 67.5 pixels of movement from initMousePos in any direction.
                    if (mouseDown && Vector2.Distance(initMousePos, mousePosGUI()) > (boxSide * dragSpeed))
                    {
                        // A start y larger than the current y means the pointer moved up, which
                        // selects the next index; moving down selects the previous one. The scroll
                        // sound that follows plays only while the new index lies inside the list,
                        // so dragging past either end is silent before the clamps pull it back.
                        if (initMousePos.y > mousePosGUI().y)
                        {
                            selectedQuest[(int)journalMode]++;
                        }
                        else
                        {
                            selectedQuest[(int)journalMode]--;
                        }
                        // sounds
                        if (selectedQuest[(int)journalMode] >= 0 && selectedQuest[(int)journalMode] < guiQuestList[(int)journalMode].Count)
                            remote.gameControl.SfxPlay(eUIsoundType.listScroll, eUIspeakerType.ambient);
                        // out of bounds?
                        if (selectedQuest[(int)journalMode] < 0)
                            selectedQuest[(int)journalMode] = 0;
                        // With an empty list the first clamp sets 0 and this one sets -1, so
                        // selectedQuest can be -1 after a drag.
                        if (selectedQuest[(int)journalMode] > guiQuestList[(int)journalMode].Count - 1)
                            selectedQuest[(int)journalMode] = guiQuestList[(int)journalMode].Count - 1;
                        // continous drag
                        initMousePos = mousePosGUI();
                    }
                    // Release is checked after the step, so movement in the release frame still
                    // counts before the drag ends.
                    if (Input.GetMouseButtonUp(0))
                    {
                        mouseDown = false;
                    }
                }
                // check to see if we're inside the GUI
                else if (Input.GetMouseButtonDown(0))
                {
                    // The press position is taken in GUI coordinates so it can be compared with
                    // the window rects built in InitGUIElements.
                    mousePos = mousePosGUI();
                    initMousePos = mousePos;
                    // to differentiate between quest journal and description clicking
                    if (rectWindowJournal.Contains(mousePos))
                    {
                        mouseDown = true;
                    }
                    else if (rectWindowQuest.Contains(mousePos))
                    {
                    }
                    else
                    {
                        // On a 1920 by 1080 screen boxSide is 135 and each window is 675 pixels
                        // wide, so a press in the 570-pixel gap between them lands here and closes
                        // the log.
                        remote.gameControl.setGUI(eGuiMode.questLog, false);
                        remote.gameControl.SfxPlay(eUIsoundType.windowClose, eUIspeakerType.ambient);
                    }
                }
            }
        }
    } // update

    /// <summary>
    /// Flips Input.mousePosition, whose y counts up from the bottom, into GUI space, where y counts
    /// down from the top, so it can be tested against the Rect fields. Example: on a 1080-pixel
    /// screen a pointer at y 1000 becomes y 80.
    /// </summary>
    public Vector2 mousePosGUI()
    {
        Vector3 temp = Input.mousePosition;
        return new Vector2(temp.x, Screen.height - Input.mousePosition.y);
    }

    /// <summary>
    /// quest LOG popUp or open journal with called new quest selected
    /// </summary>
    public void EnableGUI(QuestClass newQuest = null)
    {
        // Plays the open sound and switches the game into quest-log mode before the lists are
        // rebuilt, and clears drag state so a drag running from before does not keep scrolling.
        remote.gameControl.SfxPlay(eUIsoundType.windowOpen, eUIspeakerType.ambient);
        remote.gameControl.setGUI(eGuiMode.questLog, true);

        mouseDown = false;
        waitMouseUp = false;

        // copies the quests that are not hidden
        for (int i = 0; i < guiQuestList.Length; i++)
        {
            // guiQuestList is rebuilt on each opening, so quests hidden since the last opening
            // drop out and the order follows questList.
            guiQuestList[i].Clear();
            for (int j = 0; j < questList[i].Count; j++)
            {
                if (!questList[i][j].hidden)
                    guiQuestList[i].Add(questList[i][j]);
            }
        }

        // standard journal
        if (newQuest == null)
        {
            // Opening without a quest shows the open list, or the closed list when open has
            // nothing visible and closed does; the last, newest quest is selected. With both lists
            // empty the index becomes -1.
            popUpQuest = false;
            journalMode = eQuestList.open;
            if (guiQuestList[(int)journalMode].Count <= 0 && guiQuestList[(int)eQuestList.closed].Count > 0)
            {
                journalMode = eQuestList.closed;
            }
            selectedQuest[(int)journalMode] = guiQuestList[(int)journalMode].Count - 1;
            // button texture for journal mode
            if ((int)journalMode == 0)
            {
                texButtonJournalMode = texButtonToggleModeClosed;
            }
            else
            {
                texButtonJournalMode = texButtonToggleModeOpen;
            }
        }
        // popup variant 
        else
        {
            // A quest passed in opens the journal as a pop-up on that quest. A quest that
            // ExecQuest has already moved to closed lands in closed mode, while one from
            // CreateQuest or UpdateQuest with popUpLoad is still open and selects the open list.
            popUpQuest = true;
            if (newQuest.popUpLoad && questList[(int)eQuestList.open].Contains(newQuest))
            {
                journalMode = eQuestList.open;
            }
            else
            {
                journalMode = eQuestList.closed;
            }
            // IndexOf gives -1 when the quest is hidden or sits in the other list. popUpLoad
            // picks the open list only while the quest is still in it.
            selectedQuest[(int)journalMode] = guiQuestList[(int)journalMode].IndexOf(newQuest);
        }
    } // enablegui

    public void Initialize()
    {
        // The journal button starts hidden; CreateQuest, UpdateQuest or ExecQuest show it once a
        // quest that is not hidden appears. This must run before any other method, since it sets
        // up the lists and remote references they all use.
        goButtonQuest.SetActive(false); // quest journal has zero quests
        // find all editor quests
        allQuests = Resources.LoadAll<QuestEditor>("Game/Quests");
        questsToExecute = new List<QuestClass>();

        // These lookups fill the remote struct used by the sound, GUI, reward and marker calls.
        remote.gameControl = InstanceFinder.Find<Game_Control>();
        remote.itemControl = InstanceFinder.Find<item_control>();
        remote.lootControl = InstanceFinder.Find<floorLoot>();
        remote.inventoryControl = InstanceFinder.Find<GUI_Inventory>();
        remote.triggerControl = InstanceFinder.Find<Trigger_Manager>();

        // One list per enum member, so every later index by an eQuestList value finds a list.
        questList = new List<QuestClass>[eQuestListNames.Length];
        for (int i = 0; i < questList.Length; i++)
        {
            questList[i] = new List<QuestClass>();
        }
        selectedQuest = new int[eQuestListNames.Length];

        // to ensure without hiddens
        guiQuestList = new List<QuestClass>[eQuestListNames.Length];
        for (int i = 0; i < guiQuestList.Length; i++)
        {
            guiQuestList[i] = new List<QuestClass>();
        }

        // Layout is computed from the screen size at the time Initialize runs.
        InitGUIElements();
    } // initialize

    // create gui elements depending on screen size
    private void InitGUIElements()
    {
        // Screen.height and 8 are both ints, so the division truncates before the float
        // conversion: 1080 gives 135, 1000 gives 125. Both windows are five boxes wide and full
        // height, the journal at the left edge and the quest window at the right edge.
        boxSide = Screen.height / 8;
        rectWindowQuest = new Rect(Screen.width - (5f * boxSide), 0, 5f * boxSide, Screen.height);
        rectWindowJournal = new Rect(0, 0f, 5f * boxSide, Screen.height);
        // Each rect scales its edit* rect by boxSide; with boxSide 135 an edit rect of (1, 2, 3,
        // 0.5) becomes (135, 270, 405, 67.5).
        rectButtonAccept = new Rect(editButtonAccept.x * boxSide, editButtonAccept.y * boxSide, editButtonAccept.width * boxSide, editButtonAccept.height * boxSide);
        rectButtonToggleMode = new Rect(editButtonToggle.x * boxSide, editButtonToggle.y * boxSide, editButtonToggle.width * boxSide, editButtonToggle.height * boxSide);
        rectJournalHeader = new Rect(editJournalHeader.x * boxSide, editJournalHeader.y * boxSide, editJournalHeader.width * boxSide, editJournalHeader.height * boxSide);
        rectQuestHeader = new Rect(editQuestHeader.x * boxSide, editQuestHeader.y * boxSide, editQuestHeader.width * boxSide, editQuestHeader.height * boxSide);
        rectQuestTitle = new Rect(editQuestTitle.x * boxSide, editQuestTitle.y * boxSide, editQuestTitle.width * boxSide, editQuestTitle.height * boxSide);
        rectQuestTitleIcon = new Rect(editQuestTitleIcon.x * boxSide, editQuestTitleIcon.y * boxSide, editQuestTitleIcon.width * boxSide, editQuestTitleIcon.height * boxSide);
        rectQuestDescription = new Rect(editQuestDescription.x * boxSide, editQuestDescription.y * boxSide, editQuestDescription.width * boxSide, editQuestDescription.height * boxSide);
        rectQuestLoot = new Rect(editQuestLoot.x * boxSide, editQuestLoot.y * boxSide, editQuestLoot.width * boxSide, editQuestLoot.height * boxSide);

        // REWARDS
        rectRewardListLine = new Rect[4];
        // Four reward lines, each shifted down by boxSide * editRewardLineSpace from the one
        // before; only y changes.
        for (int i = 0; i < 4; i++)
        {
            rectRewardListLine[i] = new Rect(editRewardListLine.x * boxSide, editRewardListLine.y * boxSide + (i * boxSide * editRewardLineSpace), editRewardListLine.width * boxSide, editRewardListLine.height * boxSide);
        }
        // JOURNAL QUESTS
        rectQuestListLine = new Rect[12];
        rectQuestListLineIcon = new Rect[12];
        // Twelve line and icon slots, stacked the same way using editLineSpace.
        for (int i = 0; i < 12; i++)
        {
            rectQuestListLine[i] = new Rect(editQuestListLine.x * boxSide, editQuestListLine.y * boxSide + (i * boxSide * editLineSpace), editQuestListLine.width * boxSide, editQuestListLine.height * boxSide);
            rectQuestListLineIcon[i] = new Rect(editQuestListLineIcon.x * boxSide, editQuestListLineIcon.y * boxSide + (i * boxSide * editLineSpace), editQuestListLineIcon.width * boxSide, editQuestListLineIcon.height * boxSide);
        }
        // LINE MODIFICATION - each line one less alpha for color
        float tempAlpha = 1;
        lineColor = new Color[12];
        for (int i = 2; i >= 0; i--)
        {
            lineColor[i] = new Color(0.6f, 0.6f, 0.6f, tempAlpha -= (alphaMod * 2.4f));
        }
        tempAlpha = 1;
        for (int i = 4; i < 12; i++)
        {
            lineColor[i] = new Color(0.6f, 0.6f, 0.6f, tempAlpha -= (alphaMod));
        }

        // override to make the selected line the position of the fourth line
        rectQuestListLine[3] = new Rect(editQuestListLineSel.x * boxSide, editQuestListLine.y * boxSide + (3f * boxSide * editLineSpace), editQuestListLineSel.width * boxSide, editQuestListLineSel.height * boxSide);
        // The selected line and its icon keep the regular y of slot 3, three line spaces down, but
        // take x, width and height from the *Sel rects, so the selected line can be wider or
        // offset without breaking the stack.
        rectQuestListLineIcon[3] = new Rect(editQuestListLineIconSel.x * boxSide, editQuestListLineIcon.y * boxSide + (3f * boxSide * editLineSpace), editQuestListLineIconSel.width * boxSide, editQuestListLineIconSel.height * boxSide);
    } // initGUIelements

    /// <summary>
    /// Called with each game event. Every open quest waiting for the same event ID is tested
    /// further, and sameEvent set to false marks that quest as done.
    /// </summary>
    public void EventListener(EventClass newEvent)
    {
        // filter for matching events
        questsToExecute.Clear();

        // The open list is only read in this loop, because changing a List during foreach throws;
        // ExecQuest removes and adds quests, so matches run after the loop.
        foreach (QuestClass item in questList[(int)eQuestList.open])
        {
            if (item.questEvent.eventID == newEvent.eventID)
            {
                bool sameEvent = true;
                // An event ID with no case here leaves sameEvent true, so it never completes a
                // quest even when the IDs matched.
                switch (newEvent.eventID)
                {
                    // Dungeon-wide events finish on the first event for the same dungeon, with no
                    // counter.
                    case eEventID.dungeonLoaded:
                    case eEventID.dungeonExitUsed:
                    case eEventID.dungeonEntryUsed:
                    case eEventID.dungeonKilledAllEnemies:
                    case eEventID.dungeonOpenedAllChest:
                    case eEventID.dungeonFloorNoLootOnUnload:
                    case eEventID.dungeonExploreAll:
                        if (item.questEvent.dungeon == newEvent.dungeon) sameEvent = false;
                        break;
                    case eEventID.dungeonEntityTriggered:
                        // Entity triggers need dungeon and entity ID to match. With actionCount
                        // above 0 each match adds one to counter and the quest finishes once
                        // counter reaches actionCount: with actionCount 3 the third matching
                        // trigger completes it. actionCount 0 finishes on the first match.
                        if (item.questEvent.dungeon == newEvent.dungeon)
                        {
                            if (item.questEvent.entityID == newEvent.entityID)
                            {
                                if (item.actionCount > 0)
                                {
                                    item.counter++;
                                    if (item.counter >= item.actionCount) sameEvent = false;
                                }
                                else //unique
                                    sameEvent = false;
                            }
                        }
                        break;
                    case eEventID.dungeonEntitySpawned:
                    case eEventID.dungeonEntityFound:
                    case eEventID.dungeonEntityAttacked:
                    case eEventID.dungeonEntityKilled:
                        // Spawned, found, attacked and killed entity events finish on the first
                        // match of dungeon and entity ID, without counting.
                        if (item.questEvent.dungeon == newEvent.dungeon)
                            if (item.questEvent.entityID == newEvent.entityID)
                                sameEvent = false;
                        break;
                    case eEventID.dungeonNPCTriggered:
                        // Compares the NPC scene reference that CreateEvent stored, not a name.
                        if (item.questEvent.dungeon == newEvent.dungeon)
                            if (item.questEvent.npc == newEvent.npc)
                                sameEvent = false;
                        break;
                    case eEventID.triggerTriggered: // check for dungeon
                        // Triggers match on type; chests also need the same chestTC and count like
                        // entity triggers, while every other trigger type finishes on the first
                        // event of that type.
                        if (item.questEvent.triggerType == newEvent.triggerType)
                        {
                            if (newEvent.triggerType == eTriggerType.chest)
                            {
                                if (item.questEvent.chestTC == newEvent.chestTC)
                                {
                                    if (item.actionCount > 0)
                                    {
                                        item.counter++;
                                        if (item.counter >= item.actionCount) sameEvent = false;
                                    }
                                    else //unique
                                        sameEvent = false;
                                }
                            }
                            else
                                sameEvent = false;
                        }
                        break;
                    case eEventID.enemySpawned:
                    case eEventID.enemyFound:
                    case eEventID.enemyAttacked:
                    case eEventID.enemyKilled:
                        // Enemy events match any enemy of the same class and quality in any
                        // dungeon and count toward actionCount: actionCount 5 on kills needs five
                        // matching kill events. counter lives on the quest, which lets LoadQuests
                        // restore the progress.
                        if (item.questEvent.monClass == newEvent.monClass &&
                            item.questEvent.enemyQuality == newEvent.enemyQuality)
                        {
                            if (item.actionCount > 0)
                            {
                                item.counter++;
                                if (item.counter >= item.actionCount) sameEvent = false;
                            }
                            else //unique
                                sameEvent = false;
                        }
                        break;
                }
                // execute event if triggered enough times 
                if (!sameEvent)
                    questsToExecute.Add(item);
            }
        }

        // NOW EXECUTE
        while (questsToExecute.Count > 0)
        {
            // Runs and removes the head of the buffer until it is empty, so quests finish in
            // open-list order; follow-ups that ExecQuest adds to the open list are not tested
            // against this event.
            ExecQuest(questsToExecute[0]);
            questsToExecute.RemoveAt(0);
        }
    }

    /// <summary>
    /// Rebuilds the awaited event of each open quest linked to the given level. CreateEvent fills
    /// NPC references, entity IDs and markers only while remote.gameControl.dungeon equals the
    /// quest's level, so calling this while that level is current fills in what was left empty when
    /// the quest was built elsewhere.
    /// </summary>
    public void UpdateDungeonLinkedQuests(LevelClass level)
    {
        foreach (QuestClass item in questList[(int)eQuestList.open])
        {
            if (item.link == eQuestLink.level)
            {
                if (item.level == level)
                    item.questEvent = CreateEvent(item);
            }
        }
    }

    /// <summary>
    /// Finishes one quest in a fixed order: journal button, NPC marker, finish sound, quick
    /// message, description swap, rewards, and then follow-ups or closing.
    /// </summary>
    public void ExecQuest(QuestClass quest)
    {
        // fires up exec ... shows cheevo and execs loot etc...

        if (!quest.hidden)
        {
            goButtonQuest.SetActive(true);
        }
        // remove marker if present
        if (quest.link == eQuestLink.level && quest.levelAction == eQuestLevelAction.npc)
        {
            // turn off marker if present in NPC
            if (quest.questEvent.npc.questMarker != null)
                quest.questEvent.npc.questMarker.SetActive(false);
        }

        // noise for UI sound or sound fx
        if (quest.soundFXOnFinish != null)
            remote.gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.speak, quest.soundFXOnFinish);

        // check if achievement is to be shown
        if (quest.showQuickMessageFinish && !quest.popUpFinish)
        {
            // The quick message is skipped when popUpFinish is set; in that case the journal opens
            // on the quest at the end instead.
            List<string> temp = new List<string>();
            temp.Add(quest.quickMessageFinish);
            remote.gameControl.InitOnScreenMessage(eMessageType.center, temp, eMessagePos.up, 4f, 0);
        }

        // replace text if present
        if (quest.textOnFinish != null && quest.textOnFinish.Length > 0)
        {
            // From here on the journal shows the finish text; a null or empty textOnFinish keeps
            // the load text.
            quest.questDescription = quest.textOnFinish;
        }

        // get player
        Player_Control player = InstanceFinder.Find<Player_Control>();

        // check for rewards to give
        if (quest.giveRewards)
        {
            // quest rewards?
            if (quest.reward.type != null)
            {
                // for all to be rewarded
                if (quest.reward.type.Count > 0)
                {
                    //  MUST BE ORDERED AS lIST!
                    for (int i = 0; i < quest.reward.type.Count; i++)
                    {
                        // reward.type and reward.value are parallel lists: value[i] is the amount
                        // for type[i], so both need the same order and at least as many values as
                        // types.
                        switch (quest.reward.type[i])
                        {

                            case eQuestRewardType.Gold:
                                // Gold is clamped to the range 0 to maxGold: 950 plus a reward of
                                // 100 with maxGold 1000 gives 1000, and a negative value cannot
                                // push gold below 0.
                                remote.inventoryControl.gold = Mathf.Clamp(remote.inventoryControl.gold + quest.reward.value[i], 0, remote.inventoryControl.maxGold);
                                break;
                            case eQuestRewardType.XP:
                                // XP is added before the level check so CheckLvlUp sees the new
                                // total; the bar is refreshed after it.
                                player.exp += quest.reward.value[i];
                                player.CheckLvlUp();
                                player.UpdateXPBar();
                                break;
                            case eQuestRewardType.Skillpoints:
                                player.skillPointsAvaliable += quest.reward.value[i];
                                break;
                            case eQuestRewardType.Statpoints:
                                player.statPoints.avaliable += quest.reward.value[i];
                                break;
                        }
                    }
                    // Stats are refreshed once after all listed rewards, not per entry.
                    player.UpdateStats();
                }
            }
            // item reward
            if (quest.reward.itemType != eQuestRewardItem.none)
            {
                // Defaults: item types that set no weapon type pass axe to GetItem.
                eItemType itemType = eItemType.melee;
                eWeaponType weaponType = eWeaponType.axe;

                // no item level set - use player level
                if (quest.reward.itemLvl == 0)
                    quest.reward.itemLvl = player.lvl;

                switch (quest.reward.itemType)
                {
                    case eQuestRewardItem.armor:
                        itemType = eItemType.armor;
                        break;

                    case eQuestRewardItem.boots:
                        itemType = eItemType.boots;
                        break;

                    case eQuestRewardItem.gloves:
                        itemType = eItemType.gloves;
                        break;

                    case eQuestRewardItem.helmet:
                        itemType = eItemType.helm;
                        break;

                    case eQuestRewardItem.melee:
                        itemType = eItemType.melee;
                        // Each else-if draws a new Random.value, so the chances stack: spear about
                        // 25%, axe about 0.75 × 0.34 ≈ 25.5%, mace about 0.75 × 0.66 × 0.5 ≈
                        // 24.75%, and sword the remaining ≈ 24.75%.
                        if (Random.value > 0.75f)
                            weaponType = eWeaponType.spear;
                        else if (Random.value > 0.66f)
                            weaponType = eWeaponType.axe;
                        else if (Random.value > 0.5f)
                            weaponType = eWeaponType.mace;
                        else
                            weaponType = eWeaponType.sword;
                        break;

                    case eQuestRewardItem.ranged:
                        itemType = eItemType.ranged;
                        weaponType = eWeaponType.bow;
                        // Bow by default, xbow when the draw exceeds 0.8, about one time in five.
                        if (Random.value > 0.8f) weaponType = eWeaponType.xbow;
                        break;

                    case eQuestRewardItem.jewelry:
                        // The int overload of Random.Range excludes the upper bound, so 0, 1 and 2
                        // come with equal chance: amulet, ring or relic.
                        int jewelry = Random.Range(0, 3);
                        if (jewelry == 0)
                            itemType = eItemType.amulet;
                        else if (jewelry == 1)
                            itemType = eItemType.ring;
                        else if (jewelry == 2)
                            itemType = eItemType.relic;
                        break;

                    case eQuestRewardItem.shield:
                        itemType = eItemType.shield;
                        break;

                    case eQuestRewardItem.potion:
                        itemType = eItemType.potion;
                        break;
                }

                // 1h => 2h chance
                bool twoHanded = false;
                // Ranged items are always two-handed, melee items about 40% of the time, and
                // spears always; every other item type stays one-handed.
                if (itemType == eItemType.ranged)
                    twoHanded = true;
                else if (itemType == eItemType.melee && Random.value > 0.6)
                    twoHanded = true;
                if (itemType == eItemType.melee && weaponType == eWeaponType.spear)
                    twoHanded = true;

                // The same fixed socket arguments are passed for every quest item; GetItem gets
                // both the reward's item level and the player's level.
                ItemClass item = remote.itemControl.GetItem(itemType, quest.reward.itemQuality, quest.reward.itemLvl, weaponType, twoHanded, player.lvl, true, eSocketType.gem, eSocketGemType.Amber, eSocketRuneType.Fehu, eSocketQuality.cracked);
                // SPAWN AT PLAYER´S FEET
                if (item != null)
                    remote.lootControl.addToFloor(item, player.transform.position);
            }
        }

        // check for follow up quest - questID + 1 
        if (quest.followUp != null && quest.followUp.Length > 0)
        {
            // If the quest's ID equals a follow-up's rootQuestID, the same QuestClass object is
            // rewritten in place and keeps its slot in the open list; otherwise the follow-up
            // becomes a new quest and this one moves to closed. Because questID is reassigned
            // inside the loop, later entries are compared against the new ID.
            foreach (QuestEditor follow in quest.followUp)
            {
                // ID CHANGE ONLY IF ROOT
                if (quest.questID == follow.rootQuestID)
                {
                    remote.gameControl.SfxPlay(eUIsoundType.questUpdate, eUIspeakerType.ambient);
                    quest.questID = follow.questID; // clarification - mainly for store in serialization export list
                    // Registering the new ID stops a later CreateQuest for the same follow-up from
                    // loading it a second time.
                    questIDList.Add(quest.questID);
                    UpdateQuest(quest, follow);
                }
                else
                {
                    // CreateQuest does nothing when the follow-up's ID is already in questIDList,
                    // but the current quest is still moved to closed.
                    CreateQuest(follow);
                    questList[(int)eQuestList.open].Remove(quest);
                    questList[(int)eQuestList.closed].Add(quest);
                }
            }
        }
        // no follow up -> set quest as closed and execute - give xp ect.
        else
        {
            // A quest without follow-ups is closed; with popUpFinish the journal then opens in
            // closed mode on it, because the quest has already left the open list.
            remote.gameControl.SfxPlay(eUIsoundType.questFinish, eUIspeakerType.ambient);
            // remove from open -> move to closed
            questList[(int)eQuestList.open].Remove(quest);
            questList[(int)eQuestList.closed].Add(quest);
            if (quest.popUpFinish)
                EnableGUI(quest);
        }
    }

    /// <summary>
    /// Overwrites an existing quest with a follow-up's settings and restarts its counter, but keeps
    /// its object, so it stays in the same list slot. isStoryQuest is not copied and keeps its old
    /// value.
    /// </summary>
    public void UpdateQuest(QuestClass oldQuest, QuestEditor quest)
    {
        // unhide journal button
        if (!quest.hidden)
        {
            // A visible follow-up shows the journal button even if the quest before it was hidden.
            goButtonQuest.SetActive(true);
        }

        oldQuest.title = quest.title;
        oldQuest.popUpLoad = quest.popUpLoad;
        oldQuest.textOnLoad = quest.textOnLoad;
        // The description goes back to the load text, replacing any finish text that ExecQuest
        // set.
        oldQuest.questDescription = quest.textOnLoad;
        oldQuest.showQuickMessageLoad = quest.showQuickMessageLoad;
        oldQuest.quickMessageLoad = quest.quickMessageLoad;
        oldQuest.soundFXOnLoad = quest.soundFXOnLoad;
        oldQuest.popUpFinish = quest.popUpFinish;
        oldQuest.textOnFinish = quest.textOnFinish;
        oldQuest.showQuickMessageFinish = quest.showQuickMessageFinish;
        oldQuest.quickMessageFinish = quest.quickMessageFinish;
        oldQuest.soundFXOnFinish = quest.soundFXOnFinish;
        oldQuest.showPointer = quest.showPointer;
        oldQuest.hidden = quest.hidden;
        oldQuest.link = quest.link;
        oldQuest.triggerType = quest.triggerType;
        oldQuest.chestTCType = quest.chestTCType;
        oldQuest.levelAction = quest.levelAction;
        oldQuest.entityType = quest.entityType;
        oldQuest.entityIndex = quest.entityIndex;
        oldQuest.entityID = quest.entityID;
        oldQuest.entityName = quest.entityName;
        oldQuest.NPCIndex = quest.NPCIndex;
        oldQuest.NPCname = quest.NPCname;
        oldQuest.level = quest.level.thisLevelClass;
        oldQuest.enemyAction = quest.enemyAction;
        oldQuest.entityEnemyAction = quest.entityEnemyAction;
        oldQuest.monClass = quest.monClass;
        oldQuest.enemyQuality = quest.quality;
        oldQuest.actionCount = quest.actionCount;
        // The counter restarts before CreateEvent builds the new awaited event, so progress toward
        // the old actionCount does not carry over.
        oldQuest.counter = 0;
        oldQuest.questEvent = CreateEvent(oldQuest);
        // ToArray builds a new array, so later changes to the editor's collection do not reach
        // this quest.
        oldQuest.followUp = quest.followUp.ToArray();
        oldQuest.giveRewards = quest.giveRewards;
        oldQuest.showRewards = quest.showRewards;
        oldQuest.reward = quest.reward;

        // link
        quest.thisQuestClass = oldQuest;

        // view
        if (oldQuest.showQuickMessageLoad)
        {
            List<string> temp = new List<string>();
            temp.Add(oldQuest.quickMessageLoad);
            remote.gameControl.InitOnScreenMessage(eMessageType.center, temp, eMessagePos.up, 4f, 0);
        }

        if (oldQuest.popUpLoad)
        {
            // The quest is still in the open list here, so with popUpLoad EnableGUI opens the open
            // journal with it selected, unless it is hidden.
            EnableGUI(oldQuest);
        }
    } // upd8 quest

    /// <summary>
    /// Builds a runtime QuestClass from a QuestEditor asset, appends it to the open list and
    /// announces it with a quick message, a pop-up or both.
    /// </summary>
    public void CreateQuest(QuestEditor quest)
    {
        // avoid double loads
        if (questIDList.Contains(quest.questID))
        {
            // A quest ID loaded once is never created again; this also covers IDs restored by
            // LoadQuests.
            return;
        }

        // unhide journal button
        if (!quest.hidden)
        {
            goButtonQuest.SetActive(true);
        }

        // remember quest loaded
        questIDList.Add(quest.questID);

        // create new quest
        QuestClass data = new QuestClass();
        data.questID = quest.questID;
        data.title = quest.title;
        data.popUpLoad = quest.popUpLoad;
        data.textOnLoad = quest.textOnLoad;
        data.questDescription = quest.textOnLoad;
        data.showQuickMessageLoad = quest.showQuickMessageLoad;
        data.quickMessageLoad = quest.quickMessageLoad;
        data.soundFXOnLoad = quest.soundFXOnLoad;
        data.popUpFinish = quest.popUpFinish;
        data.textOnFinish = quest.textOnFinish;
        data.showQuickMessageFinish = quest.showQuickMessageFinish;
        data.quickMessageFinish = quest.quickMessageFinish;
        data.soundFXOnFinish = quest.soundFXOnFinish;
        data.showPointer = quest.showPointer;
        data.isStoryQuest = quest.isStoryQuest;
        data.hidden = quest.hidden;
        data.link = quest.link;
        data.triggerType = quest.triggerType;
        data.chestTCType = quest.chestTCType;
        data.levelAction = quest.levelAction;
        data.entityType = quest.entityType;
        data.entityIndex = quest.entityIndex;
        data.entityID = quest.entityID;
        data.entityName = quest.entityName;
        data.NPCIndex = quest.NPCIndex;
        data.NPCname = quest.NPCname;
        data.level = quest.level.thisLevelClass;
        data.enemyAction = quest.enemyAction;
        data.entityEnemyAction = quest.entityEnemyAction;
        data.monClass = quest.monClass;
        data.enemyQuality = quest.quality;
        data.actionCount = quest.actionCount;
        // CreateEvent runs after the link, level, entity, NPC and enemy fields are copied, because
        // it reads them; it can also switch on markers in the current dungeon.
        data.questEvent = CreateEvent(data);
        data.followUp = quest.followUp.ToArray();
        data.giveRewards = quest.giveRewards;
        data.showRewards = quest.showRewards;
        data.reward = quest.reward;


        // link
        quest.thisQuestClass = data;

        // manage list
        questList[(int)eQuestList.open].Add(data);

        // add to journal
        if (data.showQuickMessageLoad)
        {
            List<string> temp = new List<string>();
            temp.Add(data.quickMessageLoad);
            remote.gameControl.InitOnScreenMessage(eMessageType.center, temp, eMessagePos.up, 4f, 0);
        }

        // The pop-up opens first, and the new-quest sound follows the window sound that EnableGUI
        // plays.
        if (data.popUpLoad)
        {
            EnableGUI(data);
            remote.gameControl.SfxPlay(eUIsoundType.questNew, eUIspeakerType.ambient);
        }
    }

    /// <summary>
    /// Restores journal state from a save: each saved ID is looked up in allQuests and rebuilt from
    /// the asset, so restored quests take the asset's current settings. An empty list leaves the
    /// matching in-memory list untouched instead of clearing it.
    /// </summary>
    public void LoadQuests(List<string> listOpen, List<string> listClosed, List<string> listIDs, List<int> listActionCounter)
    {
        // serialize list containing open quests
        if (listOpen.Count > 0)
        {
            questList[(int)eQuestList.open].Clear();
            // listActionCounter[i] pairs with listOpen[i], so both lists need the same order and
            // length; an ID missing from allQuests still uses up its counter slot.
            for (int i = 0; i < listOpen.Count; i++)
            {
                int indexOfAll = -1;
                for (int j = 0; j < allQuests.Length; j++)
                {
                    if (allQuests[j].questID == listOpen[i])
                    {
                        indexOfAll = j;
                        break;
                    }
                }
                if (indexOfAll >= 0) // found
                {
                    QuestEditor quest = allQuests[indexOfAll];
                    // transfer data ....
                    QuestClass data = new QuestClass();
                    data.questID = quest.questID;
                    data.title = quest.title;
                    data.popUpLoad = quest.popUpLoad;
                    data.textOnLoad = quest.textOnLoad;
                    data.questDescription = quest.textOnLoad;
                    data.showQuickMessageLoad = quest.showQuickMessageLoad;
                    data.quickMessageLoad = quest.quickMessageLoad;
                    data.soundFXOnLoad = quest.soundFXOnLoad;
                    data.popUpFinish = quest.popUpFinish;
                    data.textOnFinish = quest.textOnFinish;
                    data.showQuickMessageFinish = quest.showQuickMessageFinish;
                    data.quickMessageFinish = quest.quickMessageFinish;
                    data.soundFXOnFinish = quest.soundFXOnFinish;
                    data.showPointer = quest.showPointer;
                    data.isStoryQuest = quest.isStoryQuest;
                    data.hidden = quest.hidden;
                    data.link = quest.link;
                    data.triggerType = quest.triggerType;
                    data.chestTCType = quest.chestTCType;
                    data.levelAction = quest.levelAction;
                    data.entityType = quest.entityType;
                    data.entityIndex = quest.entityIndex;
                    data.entityID = quest.entityID;
                    data.entityName = quest.entityName;
                    data.NPCIndex = quest.NPCIndex;
                    data.NPCname = quest.NPCname;
                    data.level = quest.level.thisLevelClass;
                    data.enemyAction = quest.enemyAction;
                    data.entityEnemyAction = quest.entityEnemyAction;
                    data.monClass = quest.monClass;
                    data.enemyQuality = quest.quality;
                    data.actionCount = quest.actionCount;
                    // The counter is set before CreateEvent, which keeps the saved progress toward
                    // actionCount.
                    data.counter = listActionCounter[i];
                    data.questEvent = CreateEvent(data);
                    data.followUp = quest.followUp.ToArray();
                    data.giveRewards = quest.giveRewards;
                    data.showRewards = quest.showRewards;
                    data.reward = quest.reward;

                    // link
                    quest.thisQuestClass = data;

                    // manage list
                    questList[(int)eQuestList.open].Add(data);

                    // add to journal
                    if (data.showQuickMessageLoad)
                    {
                        // Load messages are shown again for each restored open quest, but no
                        // pop-up opens during loading.
                        List<string> temp = new List<string>();
                        temp.Add(data.quickMessageLoad);
                        remote.gameControl.InitOnScreenMessage(eMessageType.center, temp, eMessagePos.up, 4f, 0);
                    }
                }
                else
                    Debug.Log("openquest not found");
            }
        }

        // serialize list containing closed quests
        if (listClosed.Count > 0)
        {
            // Closed quests are rebuilt the same way but show the finish text and get no awaited
            // event and no counter, since EventListener scans only the open list. IDs missing from
            // allQuests are skipped without a log.
            questList[(int)eQuestList.closed].Clear();
            foreach (string questToLoad in listClosed)
            {
                int indexOfAll = -1;
                for (int j = 0; j < allQuests.Length; j++)
                {
                    if (allQuests[j].questID == questToLoad)
                    {
                        indexOfAll = j;
                        break;
                    }
                }
                if (indexOfAll >= 0) // found
                {
                    QuestEditor quest = allQuests[indexOfAll];
                    // transfer data ....
                    QuestClass data = new QuestClass();
                    data.questID = quest.questID;
                    data.title = quest.title;
                    data.popUpLoad = quest.popUpLoad;
                    data.textOnLoad = quest.textOnLoad;
                    data.showQuickMessageLoad = quest.showQuickMessageLoad;
                    data.quickMessageLoad = quest.quickMessageLoad;
                    data.soundFXOnLoad = quest.soundFXOnLoad;
                    data.popUpFinish = quest.popUpFinish;
                    data.textOnFinish = quest.textOnFinish;
                    data.questDescription = quest.textOnFinish;
                    data.showQuickMessageFinish = quest.showQuickMessageFinish;
                    data.quickMessageFinish = quest.quickMessageFinish;
                    data.soundFXOnFinish = quest.soundFXOnFinish;
                    data.showPointer = quest.showPointer;
                    data.isStoryQuest = quest.isStoryQuest;
                    data.hidden = quest.hidden;
                    data.link = quest.link;
                    data.triggerType = quest.triggerType;
                    data.chestTCType = quest.chestTCType;
                    data.levelAction = quest.levelAction;
                    data.entityType = quest.entityType;
                    data.entityIndex = quest.entityIndex;
                    data.entityID = quest.entityID;
                    data.entityName = quest.entityName;
                    data.NPCIndex = quest.NPCIndex;
                    data.NPCname = quest.NPCname;
                    data.level = quest.level.thisLevelClass;
                    data.enemyAction = quest.enemyAction;
                    data.entityEnemyAction = quest.entityEnemyAction;
                    data.monClass = quest.monClass;
                    data.enemyQuality = quest.quality;
                    data.actionCount = quest.actionCount;
                    data.followUp = quest.followUp.ToArray();
                    data.giveRewards = quest.giveRewards;
                    data.showRewards = quest.showRewards;
                    data.reward = quest.reward;

                    // link
                    quest.thisQuestClass = data;

                    // manage list
                    questList[(int)eQuestList.closed].Add(data);
                }
            }
        }// "closed"

        // set list
        if (listIDs.Count > 0)
        {
            // The saved list replaces the field by reference; an empty saved list keeps the
            // current IDs.
            questIDList = listIDs;
        }
    } // load quests

    /// <summary>
    /// converts quest link to quest event to wait for
    /// </summary>
    /// <param name="quest"></param>
    /// <returns></returns>
    private EventClass CreateEvent(QuestClass quest)
    {
        // Fields that the chosen link does not set keep EventClass's initial values; EventListener
        // compares only the fields that each event ID needs.
        EventClass newEvent = new EventClass();
        switch (quest.link)
        {
            case eQuestLink.level:
                // Every level-linked quest waits for an event from this dungeon.
                newEvent.dungeon = quest.level;
                switch (quest.levelAction)
                {
                    case eQuestLevelAction.loaded:
                        newEvent.eventID = eEventID.dungeonLoaded;
                        break;
                    case eQuestLevelAction.useExit:
                        newEvent.eventID = eEventID.dungeonExitUsed;
                        // currently loaded dungeon?
                        if (remote.gameControl.dungeon == newEvent.dungeon)
                        {
                            // The exit marker is shown only when the quest's dungeon is the loaded
                            // one and showPointer is set; the first TriggerClass of type exit that
                            // is found gets it.
                            if (quest.showPointer)
                            {
                                TriggerClass[] objs = FindObjectsOfType<TriggerClass>();
                                if (objs.Length > 0)
                                {
                                    foreach (TriggerClass item in objs)
                                    {
                                        if (item.type == eTriggerType.exit)
                                        {
                                            remote.triggerControl.SwitchTriggerComponent(eTriggerFunction.showMarker, item);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case eQuestLevelAction.useEntry:
                        newEvent.eventID = eEventID.dungeonEntryUsed;
                        break;
                    case eQuestLevelAction.killAll:
                        newEvent.eventID = eEventID.dungeonKilledAllEnemies;
                        break;
                    case eQuestLevelAction.openAllChest:
                        newEvent.eventID = eEventID.dungeonOpenedAllChest;
                        break;
                    case eQuestLevelAction.lootAll:
                        newEvent.eventID = eEventID.dungeonFloorNoLootOnUnload;
                        break;
                    case eQuestLevelAction.exploreAll:
                        newEvent.eventID = eEventID.dungeonExploreAll;
                        break;
                    // Entity quests get an entity ID and an event ID only while their dungeon is
                    // loaded; otherwise eventID keeps its initial value until
                    // UpdateDungeonLinkedQuests rebuilds the event.
                    case eQuestLevelAction.entity:
                        // currently loaded dungeon?
                        if (remote.gameControl.dungeon == newEvent.dungeon)
                        {
                            // setup trigger index to observe
                            newEvent.entityID = quest.entityID;

                            // enemy or trigger type?
                            switch (quest.entityType)
                            {
                                case eEntityType.enemy:
                                    switch (quest.entityEnemyAction)
                                    {
                                        case eQuestEnemyAction.spawned:
                                            newEvent.eventID = eEventID.dungeonEntitySpawned;
                                            break;

                                        case eQuestEnemyAction.find:
                                            newEvent.eventID = eEventID.dungeonEntityFound;
                                            break;

                                        case eQuestEnemyAction.attack:
                                            newEvent.eventID = eEventID.dungeonEntityAttacked;
                                            break;

                                        case eQuestEnemyAction.kill:
                                            newEvent.eventID = eEventID.dungeonEntityKilled;
                                            break;
                                    }
                                    break;

                                // show quest marker
                                case eEntityType.triggerChest:
                                    // currently loaded dungeon?
                                    if (remote.gameControl.dungeon == newEvent.dungeon)
                                    {
                                        // Chest and unique triggers both mark the first
                                        // TriggerClass that is an entity with the quest's entity
                                        // ID, and both wait for dungeonEntityTriggered, where
                                        // EventListener applies actionCount counting.
                                        if (quest.showPointer)
                                        {
                                            TriggerClass[] objs = FindObjectsOfType<TriggerClass>();
                                            if (objs.Length > 0)
                                            {
                                                foreach (TriggerClass item in objs)
                                                {
                                                    if (item.isEntity && item.entityID == quest.entityID)
                                                    {
                                                        remote.triggerControl.SwitchTriggerComponent(eTriggerFunction.showMarker, item);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    newEvent.eventID = eEventID.dungeonEntityTriggered;
                                    break;

                                // unique triggers
                                case eEntityType.triggerUnique:
                                    if (remote.gameControl.dungeon == newEvent.dungeon)
                                    {
                                        if (quest.showPointer)
                                        {
                                            TriggerClass[] objs = FindObjectsOfType<TriggerClass>();
                                            if (objs.Length > 0)
                                            {
                                                foreach (TriggerClass item in objs)
                                                {
                                                    if (item.isEntity && item.entityID == quest.entityID)
                                                    {
                                                        remote.triggerControl.SwitchTriggerComponent(eTriggerFunction.showMarker, item);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    newEvent.eventID = eEventID.dungeonEntityTriggered;
                                    break;
                            }
                        }
                        break;
                    case eQuestLevelAction.npc:
                        // The event ID is set for any dungeon, but the NPC reference is filled
                        // only when that dungeon is loaded and an NPC with a matching nameID
                        // exists; the first match is used and its marker is shown if showPointer
                        // is set. ExecQuest turns that marker off again.
                        newEvent.eventID = eEventID.dungeonNPCTriggered;
                        // is it the right dungeon?
                        if (remote.gameControl.dungeon == newEvent.dungeon)
                        {
                            // find NPC scene refs
                            NPC[] objs = FindObjectsOfType<NPC>();
                            if (objs.Length > 0)
                            {
                                foreach (NPC item in objs)
                                {
                                    if (item.nameID == quest.NPCname)
                                    {
                                        // code scene ref
                                        newEvent.npc = item;
                                        // turn on marker if present in NPC
                                        if (quest.showPointer)
                                        {
                                            if (item.questMarker != null)
                                                item.questMarker.SetActive(true);
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                }
                break;
            case eQuestLink.enemy:
                // Enemy quests do not depend on the loaded dungeon: class and quality are copied,
                // and the action picks one of four event IDs.
                newEvent.monClass = quest.monClass;
                newEvent.enemyQuality = quest.enemyQuality;
                switch (quest.enemyAction)
                {
                    case eQuestEnemyAction.spawned:
                        newEvent.eventID = eEventID.enemySpawned;
                        break;

                    case eQuestEnemyAction.find:
                        newEvent.eventID = eEventID.enemyFound;
                        break;

                    case eQuestEnemyAction.attack:
                        newEvent.eventID = eEventID.enemyAttacked;
                        break;

                    case eQuestEnemyAction.kill:
                        newEvent.eventID = eEventID.enemyKilled;
                        break;
                }
                break;
            case eQuestLink.trigger:
                // Trigger quests wait for triggerTriggered of this type; chestTC only matters when
                // the type is chest.
                newEvent.triggerType = quest.triggerType;
                newEvent.chestTC = quest.chestTCType;
                newEvent.eventID = eEventID.triggerTriggered;
                break;
        }

        return newEvent;
    }

    /// <summary>
    /// Rolls the treasure class at the given level through ItemDrop and puts each resulting item on
    /// the floor near pos.
    /// </summary>
    private void DropLoot(TreasureClass TC, int lvl, Vector3 pos)
    {
        List<ItemClass> finalDrops = new List<ItemClass>();
        //get loot from TCs
        finalDrops = remote.itemControl.ItemDrop(TC, lvl, false, false);
        //checks for drops set finaldrops = them
        if (finalDrops.Count > 0)
        {
            // Each item lands at a random offset of 0.25 to 1 on x and -1 to -0.25 on z, at height
            // 0.01 whatever pos.y is: for pos (10, 0, 5), x falls in 10.25 to 11 and z in 4 to
            // 4.75.
            foreach (ItemClass drop in finalDrops)
            {
                // in this case it´s not actually "finding" the item - destroying the pickupstate, but passing the item on so quest´s done or not ...
                remote.lootControl.addToFloor(drop, new Vector3(Random.Range(0.25f, 1f) + pos.x, 0.01f,
                    Random.Range(-1f, -0.25f) + pos.z));
            }
        }
    } // drops
} // cllass
