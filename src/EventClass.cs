/*
 * Serializable event payload: an event ID plus whichever dungeon, trigger, entity, NPC, chest or
 * monster details that event needs.
 */
using UnityEngine;

[System.Serializable]
public class EventClass
{
    public eEventID eventID;
    public LevelClass dungeon;
    public TriggerClass trigger;
    public string entityID;
    public NPC npc;
    public eTriggerType triggerType;
    public eChestTC chestTC;
    public MonsterClass monClass;
    public eEnemyQualityType enemyQuality;
}
