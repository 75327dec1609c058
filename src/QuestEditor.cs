using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Quest asset (Resources/Game/Quests). Quest_Manager builds a runtime QuestClass from it and links
/// it back through thisQuestClass.
/// </summary>
public class QuestEditor : ScriptableObject
{
    public string questID;
    /// <summary>
    /// ID of the quest this one continues; a follow-up whose rootQuestID is the finished quest's ID
    /// updates that quest in place, any other follow-up starts as a new quest.
    /// </summary>
    public string rootQuestID;
    public string title;
    public bool isStoryQuest;
    public bool hidden;                             // not shown in the journal

    [Header("On Load")]
    public bool popUpLoad;
    public string textOnLoad;
    public bool showQuickMessageLoad;
    public string quickMessageLoad;
    public AudioClip soundFXOnLoad;

    [Header("On Finish")]
    public bool popUpFinish;
    public string textOnFinish;
    public bool showQuickMessageFinish;
    public string quickMessageFinish;
    public AudioClip soundFXOnFinish;

    [Header("Link")]
    public eQuestLink link;
    public bool showPointer;                        // mark the target in the dungeon
    public LevelEditor level;
    public eQuestLevelAction levelAction;
    public eTriggerType triggerType;
    public eChestTC chestTCType;
    public eEntityType entityType;
    public int entityIndex;
    public string entityID;
    public string entityName;
    public eQuestEnemyAction entityEnemyAction;
    public int NPCIndex;
    public string NPCname;                          // nameID of the NPC
    public MonsterClass monClass;
    public eEnemyQualityType quality;
    public eQuestEnemyAction enemyAction;
    /// <summary>
    /// Events needed to finish the quest; 0 or less means one.
    /// </summary>
    public int actionCount;

    [Header("Reward")]
    public bool giveRewards;
    public bool showRewards;
    public strReward reward;

    public List<QuestEditor> followUp;

    /// <summary>
    /// Runtime quest built from this asset.
    /// </summary>
    public QuestClass thisQuestClass;

    [System.Serializable]
    public struct strReward
    {
        /// <summary>
        /// Parallel lists: value[i] is the amount of type[i].
        /// </summary>
        public List<eQuestRewardType> type;
        public List<int> value;
        public eQuestRewardItem itemType;
        public eItemQuality itemQuality;
        public int itemLvl;                         // 0: the player's level
    }
}
