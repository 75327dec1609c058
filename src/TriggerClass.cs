using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A usable object in a level (chest, shrine, exit, stash, ...). The inspector part says what it
/// is; the rest is set while the level is built (Dungeon_Control) and while it is used
/// (Trigger_Manager, Player_Control).
/// </summary>
public class TriggerClass : MonoBehaviour
{
    // set in the prefab
    public eTriggerType type;
    public string nameID;
    public eShrineType shrineType;
    public TreasureClass[] TC;
    public eChestTC TCChestQuality;
    public AudioClip clip;

    // set while the level is built
    public int spawnLvl;
    public string questLinked = "";
    public bool isEntity;
    public string entityID;
    /// <summary>
    /// The tiles the trigger covers, collected when the tile map is built.
    /// </summary>
    public List<Vector2Int> tiles = new List<Vector2Int>();
    /// <summary>
    /// The tile the player walks to for using the trigger.
    /// </summary>
    public Vector2Int bestPos;

    // state while playing
    public bool activated;
    public bool open;
    public float lastTimeTriggered;
    public int countTouch;
}
