using UnityEngine;

/// <summary>
/// State of the running arcade session (rush mode): difficulty, stage, score and play statistics,
/// plus the inspector tables that map a difficulty to its levels.
/// </summary>
[System.Serializable]
public class Arcade_Mode
{
    public eGameDifficulty difficulty;
    public int stageIndex;                          // current tier
    public int maxStage;                            // last tier index
    public bool[] stageCleared;                     // one per tier
    public bool[] bossKilled;                       // one per tier

    [Header("Levels per difficulty")]
    public int[] dungeonIndexOnDifficulty;          // index into Game_Control's levels
    public int[] hubIndexOnDifficulty;
    public int[] hellIndexOnDifficulty;
    public float[] findMagicBonusOnDifficulty;      // added to the player's magic find

    [Header("Score")]
    public int score;
    public float resultScoreScale;                  // score for a full tier-up rating
    public int startGold;
    public float playTime;
    public float damTotalMelee;
    public float damTotalRanged;
    public bool deflowered;                         // session has been played
    public bool sgOpen;

    [Header("Timer")]
    public float timeStart;                         // Time.time the dungeon was entered
    public int timeDurationDungeon;                 // expected play time of the dungeon
}
