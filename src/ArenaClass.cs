using static LevelEditor;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Arena definition edited in the inspector; each stage runs its waves in the arena prefab found at
/// pathToArena.
/// </summary>
[System.Serializable]
public class ArenaClass
{
    public bool large;                                    // Special Large Level
    public string nameID;                                  // used to find entity in item-database
    public eSectorSet setType;                        // Style
    public string pathToArena;                        // Select DungeonHub-Prefab
    public Texture2D loadingScreenArena;    // LoadingScreen Texture

    [Header("Shrines")]
    public float shrineRefreshInterval;   // refresh shrines every xx seconds
    public List<strShrine> shrineList;                    // Shrines

    /// <summary>
    /// One entry per arena stage, reached by index.
    /// </summary>
    public List<strArenaStage> stage;                        // Arena Stage

    [System.Serializable]
    public struct strArenaStage
    {
        public bool large;                  // Arena Stage 25
        [Header("Spawn Level")]
        public int spawnLvl;

        [Header("EndBoss")]
        public strWave.strPopulation endBoss;

        [Header("Reward")]
        public EntityEditor chest;
        /// <summary>
        /// Waves of this stage; each wave sets its own population cap, spawn timing and quality
        /// chances.
        /// </summary>
        public List<strWave> wave;


        [System.Serializable]
        public struct strWave
        {
            public string nameID;

            [Header("Enemy Population")]
            public int maxEnemyCount;

            public float spawnInterval;
            public bool randomSpawnOrder;
            /// <summary>
            /// Population entries are weighted against each other by weight, unless
            /// randomSpawnOrder says otherwise.
            /// </summary>
            public List<strPopulation> enemySpawn;

            [Header("Champion Chance")]
            public float championChance;

            [Header("Rare Chance")]
            public float rareChance;


            [System.Serializable]
            public struct strPopulation
            {
                public string specialName;
                /// <summary>
                /// Relative weight within enemySpawn; only the ratio to the other entries matters.
                /// </summary>
                public int weight;
                public MonsterClass monsterClass;
                /// <summary>
                /// Added to the stage spawnLvl to give this enemy's level.
                /// </summary>
                public int levelAdd;
                public eArenaSpawnPos spawnPos;
            }
        }
    }

    [Header("Audio")]
    public AudioClip sfxOnLoaded;             // AudioClip that will be played ones on load
    public AudioClip sfxAmbientMusic;     // AudioClip that will be played ones after past to play
    public AudioClip ambientLoop;             // AudioClip that will be played on loop
    public List<AudioClip> ambientClips; // is played in addition random play with ambientDelay
    public float ambientDelay;                // play delay for random clips

    [Header("Light")]
    public float ambientLightIntensity;     // adjust light-intensity
    public float torchLightIntensity;       // adjust torch-light intensity
    public float torchLightRange;           // adjust torch-light range
    public float torchLightHeight;          // adjust torch-light height
}
