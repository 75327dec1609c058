using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runtime level, built from a LevelEditor asset and refreshed from the current tier or arena.
/// </summary>
[System.Serializable]
public class LevelClass
{
    public string nameID;                           // display name, used to find entity in item-database
    public eLevelType type;                         // Level Type
    public eSectorSet setType;                      // Style
    public SectorDirInfo sectorDir;                 // Tile-Set Info
    public string pathToHub;                        // DungeonHub-Prefab
    /// <summary>
    /// Arena prefab to build the arena from; set from the arena definition.
    /// </summary>
    public string pathToLevelAsset;
    public Texture2D loadingScreen;
    public int spawnLvl;
    /// <summary>
    /// Index of this level in Game_Control's level array.
    /// </summary>
    public int dungeonIndex;
    public int stageIndex;
    public DungeonTierEditor tier;
    public DungeonArenaEditor arena;
    public LevelBlueprint[] blueprints;             // Level-Layout
    public List<strEntities> entities;              // Monsters, Props, Dropables, Destroyables
    /// <summary>
    /// Set to build this dungeon again on its next load instead of restoring its saved state.
    /// </summary>
    public bool forceCreateThisDungeonNew;

    [Header("Checkpoint")]
    public bool hasCheckpoint;
    public Vector3 checkpointPos;
    public Quaternion checkpointRot;

    [Header("Enemy Population")]
    public int maxEnemyCount;
    public structPopulation[] enemyGroup;

    [Header("Champion Chance")]
    public float championChance;                    // Chance (0-100%)
    public int championMax;                         // max Count of Champions
    public int championMaxSector;                   // max Count of Champions per sector-block

    [Header("Rare Chance")]
    public float rareChance;                        // compare to champion-chance (0-100%)
    public int rareMax;                             // max Count of Rare-Units
    public int rareMaxSector;                       // max Count of Rares per sector-block

    [Header("Chests")]
    public eCount maxBreakableCount;
    public eCount maxChestCount;
    public GameObject[] randomChest;
    public float treasureChance;                    // Chance to spawn TreasureScout-Group
    public GameObject treasure;

    [Header("Hellgate")]
    public float hellgateChance;
    public LevelClass hellgateLevel;

    [Header("Shrines")]
    public float shrineChance;
    public float shrineInterval;                    // arena: refresh shrines every xx seconds
    public List<LevelEditor.strShrine> shrineList;

    [Header("Audio")]
    public AudioClip sfxOnLoaded;
    public AudioClip sfxAmbientMusic;
    public AudioClip ambientLoop;
    public List<AudioClip> ambientClips;
    public float ambientDelay;

    [Header("Light")]
    public float ambientLightIntensity;
    public float torchLightIntensity;
    public float torchLightRange;
    public float torchLightHeight;

    [Header("Arcade")]
    public float experienceScale;
    public string startMessage;
    public string endMessage;
    public int gold;

    /// <summary>
    /// Runtime entity of the level; enemy and trigger are filled in when it is placed.
    /// </summary>
    [System.Serializable]
    public struct strEntities
    {
        public eSectorPos pos;
        public EntityClass entity;
    }
}
