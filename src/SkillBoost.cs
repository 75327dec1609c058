using UnityEngine;

/// <summary>
/// The kill-streak meter. value runs from 0 to 1; each of the four stages turns on above its
/// triggerValue and adds its attackSpeed, critChance and attackRating bonus while active.
/// </summary>
[System.Serializable]
public class SkillBoost
{
    [Header("Meter")]
    public float value;
    /// <summary>
    /// Added to value per kill, indexed by eEnemyQualityType.
    /// </summary>
    public float[] killPush;
    public float stayDelay;
    public float drain;
    public float drainBase;
    public float drainMod;
    public float drainMax;

    [Header("Stages")]
    public float[] triggerValue;
    public float[] drainModStage;
    public int[] attackSpeed;
    public int[] critChance;
    public int[] attackRating;
    public bool[] isActive;

    [Header("Visuals")]
    public GameObject goEnergy;
    public Material matEnergy;
    public GameObject[] goGlow;
    public ParticleSystem particle;
    public AudioClip[] clip;
}
