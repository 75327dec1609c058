using UnityEngine;

/// <summary>
/// Entity template as authored in the inspector; EntityClass holds its runtime counterpart.
/// </summary>
public class EntityEditor : ScriptableObject
{
    public string nameID;                                     // Name Class used for unique Database ID
    public string uniqueID;
    public eEntityType type;                             // Leaver, Prop, Chest, Container, Normal, Gem,...
    public MonsterClass monClass;                  // MonsterClass of Enemy is it's a Enemy-Type-Entity
    public GameObject triggerPrefab;               // Prefab of Entity
    public int lvl;                                        // Level of Entity
    /// <summary>
    /// Used only when the trigger needs a unique drop.
    /// </summary>
    public int triggerUniqueID;                    // ID of dropped unique trigger if trigger requires it
    public GameObject triggerUniquePrefab;     // UniquePrefab dropped by Random Trigger
    public string questLinked;
    public bool linkedToQuest;
}
