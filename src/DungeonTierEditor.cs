using System.Collections.Generic;
using UnityEngine;
using static LevelEditor;
using System;
using Random = UnityEngine.Random;

/// <summary>
/// One dungeon tier as set up in the inspector: layout, population, loot, shrines, audio, light and
/// arcade rewards.
/// </summary>
[System.Serializable]
public class TierClass
{
    public bool large;                                          // Large Level
    public string nameID;                                      // used to find entity in item-database
    public SectorDirInfo sectorDir;                       // Tile-Set Info
    public eSectorSet setType;                            // Style
    public int lvl;                                        // Display Level and * Prefix (Boss)
    public eLevelType type;      // Level Type
    public string pathToHub;                            // Select DungeonHub-Prefab
    public Texture2D loadingScreen;
    /// <summary>
    /// Candidate level layouts for this tier.
    /// </summary>
    public List<LevelBlueprint> blueprint;    // Level-Layout
    public List<strEntities> entities;                   // Monsters, Props, Dropables, Destroyables

    [Header("Enemy Population")]
    [Header("! Check Parent-Level for total Spawn-Points")]
    public int maxEnemyCount;    // Maximum Count of Population (check Level to not be bigger than total spawn-positions)
    public List<structPopulation> enemyGroup;

    [Header("Champion Chance")]
    public float championChance;      // Chance (0-100%)
    /// <summary>
    /// championMax caps the whole level and championMaxSector caps each sector block, so both
    /// limits hold at once.
    /// </summary>
    public int championMax;                 // max Count of Champions
    public int championMaxSector;        // max Count of Champions per sector-block

    [Header("Rare Chance")]
    public float rareChance;               // compare to champion-chance (0-100%)
    /// <summary>
    /// Same two-level cap as for champions.
    /// </summary>
    public int rareMax;                          // max Count of Rare-Units
    public int rareMaxSector;                  // max Count of Rares per sector-block

    [Header("Chests")]
    public eCount maxBreakableCount;
    public eCount maxChestCount;
    public float treasureChance;                      // Chance to spawn TreasureScout-Group

    [Header("Hellgate")]
    public float hellgateChance;           // Chance for a Hellgate to appear in current tier 'arcade'mode,  but not 'story'mode

    [Header("Shrines")]
    public float shrineChance;                           // Chance for random shrine to appear
    public List<strShrine> shrineList;               // Shrines

    [Header("Audio")]
    public AudioClip sfxOnLoaded;                     // AudioClip that will be played ones on load
    public AudioClip sfxAmbientMusic;             // AudioClip that will be played ones after past to play
    public AudioClip ambientLoop;                     // AudioClip that will be played on loop
    public List<AudioClip> ambientClips;         // is played in addition random play with ambientDelay
    public float ambientDelay;                        // play delay for random clips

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
}

/// <summary>
/// Asset that holds every tier definition in order.
/// </summary>
public class DungeonTierEditor : ScriptableObject
{
    public List<TierClass> tierList;
}
