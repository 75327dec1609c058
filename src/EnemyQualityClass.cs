/*
 * Tuning asset for one enemy quality type. It holds the shader, colour and outline that mark that
 * quality, multipliers for base stats, per-state multipliers, flat bonuses and name prefixes.
 */
using UnityEngine;

public class EnemyQualityClass : ScriptableObject
{
    public eEnemyQualityType qualityType;

    [Header("FX Shader Settings")]
    public Shader fxShader;
    public Color fxColor;
    public float fxStrength;

    [Header("Outline Settings")]
    public Color outlineColor;

    [Header("Multiply Value")]
    public float experience;
    public float life;
    public float mana;
    public float rushSpeed;
    public float damage;
    public float attackRating;
    public float attackSpeed;
    public float attackRate;
    public float defenseRating;
    public float spotRange;
    public float chanceToSpot;
    public float agroRange;
    public float agroDuration;
    public float rushRange;
    public float alertChance;

    /// <summary>
    /// Each entry pairs one enemy state with its own multiplier, so a quality can scale single
    /// states apart from the general stat multipliers above.
    /// </summary>
    public strStateMulti[] enemyState;
    [System.Serializable]
    public struct strStateMulti
    {
        public eEnemyState state;
        public float multiplier;
    }

    [Header("Add Value")]
    public float regeneration;
    public float chanceToCrit;
    public float chanceToBlock;
    public float resistances;

    public string[] monPrefix;
    public float resurrectAbilityAdd;
}
