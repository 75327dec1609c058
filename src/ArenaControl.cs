using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// State of the running arena session: stage and wave progress, spawn queue, timing, stress and
/// score (Game_Control.ManageArenaControl).
/// </summary>
[System.Serializable]
public class ArenaControl
{
    public eLevelType mode;
    public int arenaIndex;                          // index into the level's arena list
    public eArenaControlStage controlStage;
    public List<ArenaClass.strArenaStage> stage;
    public int stageIndex;
    public int waveIndex;
    public ArenaClass.strArenaStage.strWave currentWave;
    public Vector2Int[] spawnPoint;                 // door1..door5
    public float shrineInterval;                    // refresh shrines every xx seconds

    [Header("Spawn")]
    public List<strArenaSpawn> spawnList;           // enemies still to spawn in this wave
    public int spawnLvl;
    public int totalWeight;
    public int totalEnemyCount;
    public bool bossSpawn;
    public float spawnIntervalMulti;
    public float stressFactor;                      // stretches the spawn interval (1..3)
    public int enemiesToKill;
    public int enemiesKilled;
    public float lastSpawnTime;
    public float lastKillTime;

    [Header("Timing")]
    public float totalStartTime;
    public float waveStartTime;
    public int wavePrepareDuration;
    public float wavePlayStartTime;
    public float wavePlayGoalTime;
    public float currentPlayTime;
    public float eventStartTime;
    public float eventInterval;
    public int lootDuration;

    [Header("Score")]
    public int score;
    public int scoreMultiplier;
    public int timeBonus;                           // score per second under the goal time
    public bool gotHiscore;
    public int data_highScore;
    public int data_highStage;
    public int data_savedScore;
    public int data_savedStage;

    /// <summary>
    /// One queued enemy of the current wave.
    /// </summary>
    [System.Serializable]
    public struct strArenaSpawn
    {
        public MonsterClass monClass;
        public int spawnLvl;
        public eEnemyQualityType quality;
        public eArenaSpawnPos spawnPos;
        public string specialName;
    }
}
