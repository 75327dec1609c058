using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One sector of a level: its place in the sector map, its path-finding values, its scene objects
/// and the enemies and logic objects that live in it.
/// </summary>
[System.Serializable]
public class SectorTile
{
    public eSectorTileType type;
    public eSectorFunction sectorFunction;
    /// <summary>
    /// Offsets to the connected neighbour sectors.
    /// </summary>
    public List<Vector2Int> connPos;
    public int rotation;                            // quarter turns around Y (0..3)
    public int G, H;                                // path-finding values of this sector
    public int maxG, maxH;                          // largest values of the level

    public string sectorName;
    public string sectorPath;                       // Resources path of the sector prefab
    public Vector3 sectorPosition;
    public Quaternion sectorRotation;
    public GameObject ROOT;
    public GameObject VIS;
    public GameObject LOGIC;

    /// <summary>
    /// Potentially visible sectors: this sector and the ones connected to it.
    /// </summary>
    public List<int> PVS;
    public int emptyTiles;
    public List<Vector2Int> spawnTiles;

    public List<Enemy_Control> enemy;
    public List<EnemySpawn> enemySpawn;
    public List<EnemyObject> goEnemyList;
    public List<LogicObject> goLogicList;
    public List<VisObject> goVisPrefabList;
}
