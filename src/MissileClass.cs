using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One pooled projectile of missileControl: its body, flight state, and for chain shots the
/// enemies still to jump to.
/// </summary>
public class MissileClass
{
    public eMissFX fx;
    public GameObject body;
    public AudioSource audioSource;
    public UserAttack userAttack;
    public float hitRadius;

    // flight
    public float speed;
    public float traveled;
    /// <summary>
    /// Distance to the first obstacle, set at launch; the shot resolves once traveled reaches it.
    /// </summary>
    public float impactDistance;
    public int randomRotation;
    public Vector2 oldPos;
    public Vector2Int oldTilePos;
    public float pierceChance;
    public float forceDamage;
    public eDamageType forceDamageType;
    public List<Enemy_Control> alreadyHitEnemy;

    // chain (static) shots
    public Enemy_Control startPosEnemy;
    public Enemy_Control goalPosEnemy;
    public List<Enemy_Control> staticEnemies;
    public int staticTargets;
    public float staticStartTime;
    public float staticDuration;
    public bool nextChecked;
}
