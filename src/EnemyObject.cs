using UnityEngine;

/// <summary>
/// Runtime record of one spawned or pending enemy.
/// </summary>
[System.Serializable]
public class EnemyObject
{
    public MonsterClass monClass;     // MonsterClass

    /// <summary>
    /// Tile-grid coordinates of the spawn target, not world units.
    /// </summary>
    public Vector2Int pos;                       // Target-Position, where monster is heading to to spawn
    public string goName;                         // GameObject-Name

    public int level;                                 // Enemy Level
    public float maxLife;                          // Unit Life-max
    /// <summary>
    /// Current life; maxLife is the upper bound.
    /// </summary>
    public float life;                                // Unit Life

    public eEnemyQualityType quality;       // enemyQuality | normal/champion/rare
    public Enemy_Control enemy;                       // unitComponent

    public bool isEntity;                          // true = is Entity
    /// <summary>
    /// Only used when isEntity is true.
    /// </summary>
    public string entityID;                      // ID for triggered EntityPrefab
    public eAuraType auraType;
}
