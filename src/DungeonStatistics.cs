/*
 * Serializable per-dungeon record of start time and playtime, enemy kill and total counts, damage
 * dealt and taken, attacks and hits by source, and load and clear flags with a clear text.
 */
using UnityEngine;

[System.Serializable]
public class DungeonStatistics
{
    public float startTime;
    public float playtime;

    public int[] killedEnemies;
    public int[] totalEnemies;

    public float gotDamage;
    public float damageOutMelee;
    public float damageOutRanged;

    public int attackMelee;
    public int attackRanged;

    public int gotHitMelee;
    public int gotHitRanged;
    public int gotHitTileEffect;

    // progress
    public int averagePlayTime;

    public bool loaded;
    public bool cleared;

    public string clearedText;
}
