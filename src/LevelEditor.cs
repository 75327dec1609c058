using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Level asset as set up in the inspector. Game_Control turns each one into a runtime LevelClass
/// and links it back through thisLevelClass, so hellgate and quest references to the asset can
/// reach the runtime level.
/// </summary>
public class LevelEditor : ScriptableObject
{
    public string dungeonName;                      // becomes LevelClass.nameID
    public eLevelType type;                         // Level Type
    public eSectorSet setType;                      // Style
    public SectorDirInfo sectorDir;                 // Tile-Set Info
    public string pathToSector;                     // Select DungeonHub-Prefab
    public Texture2D loadingScreen;
    public int spawnLvl;                            // Display Level and * Prefix (Boss)
    public DungeonTierEditor tier;                  // tiers played in this level (rush)
    public DungeonArenaEditor arena;                // arenas played in this level (arena)
    public LevelBlueprint[] blueprints;             // Level-Layout
    public bool hasCheckpoint;
    public List<strEntities> entities;              // Monsters, Props, Dropables, Destroyables

    [Header("Enemy Population")]
    public int maxEnemyCount;                       // Maximum Count of Population
    /// <summary>
    /// Written by Dungeon_Control in the editor only: the spawn points the last build found.
    /// </summary>
    public int maxSpawnPoints;
    public List<structPopulation> enemyGroup;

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
    public List<GameObject> randomChest;            // chest prefabs picked at random
    public float treasureChance;                    // Chance to spawn TreasureScout-Group
    public GameObject treasure;

    [Header("Hellgate")]
    public float hellgateChance;
    public LevelEditor hellgateLevel;               // level a hellgate leads to

    [Header("Shrines")]
    public float shrineChance;                      // Chance for random shrine to appear
    public List<strShrine> shrineList;              // Shrines

    [Header("Audio")]
    public AudioClip sfxOnLoaded;                   // AudioClip that will be played ones on load
    public AudioClip sfxAmbientMusic;               // AudioClip that will be played ones after past to play
    public AudioClip ambientLoop;                   // AudioClip that will be played on loop
    public List<AudioClip> ambientClips;            // is played in addition random play with ambientDelay
    public float ambientDelay;                      // play delay for random clips

    [Header("Light")]
    public float ambientLightIntensity;             // adjust light-intensity
    public float torchLightIntensity;               // adjust torch-light intensity
    public float torchLightRange;                   // adjust torch-light range
    public float torchLightHeight;                  // adjust torch-light height

    [Header("Arcade")]
    public float experienceScale;
    public string startMessage;
    public string endMessage;
    public int gold;

    /// <summary>
    /// Runtime level built from this asset; set while the levels are initialized.
    /// </summary>
    public LevelClass thisLevelClass;

    [System.Serializable]
    public struct strShrine
    {
        public eShrineType type;
        /// <summary>
        /// Relative weight against the other shrines of the list.
        /// </summary>
        public int weight;
    }

    [System.Serializable]
    public struct strEntities
    {
        public eSectorPos pos;                      // sector of the level the entity is placed in
        public EntityEditor entity;
    }
}
