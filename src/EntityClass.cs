using UnityEngine;

/// <summary>
/// Runtime entity instance; the enemy and trigger references exist only at runtime.
/// </summary>
public class EntityClass
{
    public string nameID;                          // Name Class used for unique Database ID Key
    public string uniqueID;
    public eEntityType type;                  // Leaver, Prop, Chest, Container, Normal, Gem,...
    /// <summary>
    /// Set only for enemy-type entities.
    /// </summary>
    public MonsterClass monClass;       // MonsterClass of Enemy is it's a Enemy-Type-Entity
    public Enemy_Control enemy;              // hold reference at runtime for injected enemy-behaviour
    public GameObject triggerPrefab;    // Prefab of Entity
    public TriggerClass trigger;             // hold reference at runtime for injected entity-behaviour
    public int spawnLvl;                      // Entity sector spawn-level
    /// <summary>
    /// Used only when the trigger needs a unique drop.
    /// </summary>
    public int triggerUniqueID;         // ID of dropped unique trigger if trigger requires it
    public GameObject triggerUniquePrefab;     // UniquePrefab dropped by Random Trigger
    public string questLinked;                  // marked for defeat in quest

}
