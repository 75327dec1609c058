/*
 * Asset of per-level enemy stat tables: experience, life, defense, damage and attack rating. Each
 * is an int array paired with an AnimationCurve, and maxLevel sets the upper level.
 */
using UnityEngine;

public class EnemyStats : ScriptableObject
{
    public int maxLevel;

    public int[] experience;
    public AnimationCurve experienceCurve;

    public int[] life;
    public AnimationCurve lifeCurve;

    public int[] defense;
    public AnimationCurve defenseCurve;

    public int[] damage;
    public AnimationCurve damageCurve;

    public int[] attackRating;
    public AnimationCurve attackRatingCurve;
}
