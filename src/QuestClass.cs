using UnityEngine;

/// <summary>
/// Runtime quest, built by Quest_Manager from a QuestEditor asset; counter keeps its progress.
/// </summary>
[System.Serializable]
public class QuestClass
{
    public string questID;
    public string title;
    public string questDescription;                 // text shown in the journal
    public bool isStoryQuest;
    public bool hidden;

    public bool popUpLoad;
    public string textOnLoad;
    public bool showQuickMessageLoad;
    public string quickMessageLoad;
    public AudioClip soundFXOnLoad;

    public bool popUpFinish;
    public string textOnFinish;
    public bool showQuickMessageFinish;
    public string quickMessageFinish;
    public AudioClip soundFXOnFinish;

    public eQuestLink link;
    public bool showPointer;
    public LevelClass level;
    public eQuestLevelAction levelAction;
    public eTriggerType triggerType;
    public eChestTC chestTCType;
    public eEntityType entityType;
    public int entityIndex;
    public string entityID;
    public string entityName;
    public eQuestEnemyAction entityEnemyAction;
    public int NPCIndex;
    public string NPCname;
    public MonsterClass monClass;
    public eEnemyQualityType enemyQuality;
    public eQuestEnemyAction enemyAction;
    public int actionCount;
    public int counter;                             // matching events so far
    /// <summary>
    /// Event the quest waits for.
    /// </summary>
    public EventClass questEvent;

    public bool giveRewards;
    public bool showRewards;
    public QuestEditor.strReward reward;
    public QuestEditor[] followUp;
}
