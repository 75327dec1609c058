/*
 * Asset that maps each aura type to name IDs, which form the middle part of an enemy's displayed
 * name.
 */
using UnityEngine;

public class EnemyAuraPrefix : ScriptableObject
{
    [System.Serializable]
    public struct strAuraPrefixName
    {
        public eAuraType auraType;
        public string[] nameID;
    }

    [Header("Enemy Name = Quality.Prefix + nameID + Monster.Suffix")]
    public strAuraPrefixName[] monSpecialStats;
}
