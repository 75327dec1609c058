/*
 * Holds one arcade run as serializable fields: player level, experience, stats, skills, items and
 * gold, plus difficulty, stage progress, score, play time, damage totals and several hash strings.
 * CompareScore orders two such records by score, highest first, so a list of runs can be sorted as
 * a score table.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ArcadeData
{
    public string version;
    public bool getReset;

    // player
    public string player_name;
    public int player_lvl;
    public float player_exp;
    public int player_statPointsAvaliable;
    public int player_str, player_dex, player_vit, player_spi;

    public int player_skillPointsAvaliable;
    public int player_skillPointsUsed;
    public int player_skillReset;
    public string setresHex;
    public List<StoryData.ItemSave> bodyItem;
    public List<List<StoryData.ItemSave>> inventoryItem;
    public int gold;
    public List<int>[] skillLevel;
    public List<int>[] skillPoints;
    public Vector2Int[] skillsEquip;
    public int[] skillsEquipX;
    public int[] skillsEquipY;
    public int[] tierLvl;

    // game save
    public eGameDifficulty difficulty;
    public int stageIndex;
    public int score;
    public float playTime;
    public float damTotalMelee, damTotalRanged;
    public bool deflowered;
    public bool sgOpen;
    public bool replayed;
    public bool[] stageCleared;
    public bool[] bossKilled;

    // hash data
    public string a_hSc;
    public string a_hSt;
    public string a_gP;
    public string a_sSt;
    public string a_sSc;

    /// <summary>
    /// Compares b to a, the reverse of the usual order, so higher scores sort first: scores 100 and
    /// 250 passed through List.Sort come out as 250 then 100.
    /// </summary>
    public static int CompareScore(ArcadeData a, ArcadeData b)
    {
        return b.score.CompareTo(a.score);
    }

}
