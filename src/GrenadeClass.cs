using UnityEngine;

/// <summary>
/// Runtime state of one grenade in flight.
/// </summary>
public class GrenadeClass
{
    public GameObject body;
    /// <summary>
    /// Movement per update toward endPos, scaled by speed.
    /// </summary>
    public Vector2 step;
    public float speed;
    public eGrenadeType type;
    
    /// <summary>
    /// The damage type decides how invisibleChance is applied.
    /// </summary>
    public eDamageType damageType;      // influence field >> invisibleChance
    public float invisibleChance;
    public float visibleRange;
    public float distanceFull;
    public Vector2 endPos;
    public float endHeight;
    public float damage;
    public float life;
    public float duration;
    public int range;

    public bool fromEnemy;

    public float explosion;              // on expllode apply amount of damage
    public float explosionStunChance;    // decides if a target in range of x can be stunned

    /// <summary>
    /// On explosion this many child grenades spawn, using the newGrenades* values in place of the
    /// parent's.
    /// </summary>
    public int newGrenades;  //  generates count of new grenades on explode
    public float newGrenadesRange;
    public float newGrenadesDamage;
    public float newGrenadesDuration;
    public float newGrenadesExplosion;
}
