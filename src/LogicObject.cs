using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Record of one logic object (trigger, chest, shrine, portal, ...) placed in a sector, kept so the
/// sector can be rebuilt when a saved dungeon is loaded again.
/// </summary>
[System.Serializable]
public class LogicObject
{
    public string name;                             // GameObject-Name
    public eLogicObject type;
    public GameObject prefab;
    public Vector3 position;
    public Quaternion rotation;
    public int spawnLvl;
    public TriggerClass trigger;                    // instance in the running dungeon
    public List<Vector2Int> triggerTiles;           // tiles covered by the trigger
    /// <summary>
    /// True once the object was used (opened, broken, activated); it is then rebuilt used.
    /// </summary>
    public bool used;
    public bool isEntity;
    public string entityID;
    public string questLinked;
}
