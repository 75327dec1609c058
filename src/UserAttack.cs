/*
 * Holds every setting of one player attack or cast, including grenade and missile options, damage
 * list, modifier, multishot, splinter, damage-over-time conversions, effects and sounds. The copy
 * constructor builds an independent copy for multishot. It copies plain values and shares object
 * references such as particles and clips, but makes new DamageClass, ModClass and TileEffectClass
 * instances. As a result, changing damage on one shot does not affect the attack it was copied
 * from.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class UserAttack
{
    /// <summary>
    /// Field initializers still run here: durations default to 3, 6 and 10 and secondDamageMod to
    /// 1. damageList, modifier and tileEffectAtTarget stay null.
    /// </summary>
    public UserAttack()
    {
    }

    // copy constructor for multishot!
    public UserAttack(UserAttack newUserAttack)
    {
        // Values are copied field by field from the source. GameObjects, AudioClips and other
        // plain references end up shared between the two attacks.
        skillButtonIndex = newUserAttack.skillButtonIndex;
        isCast = newUserAttack.isCast;
        castGrenade = newUserAttack.castGrenade;
        castGrenadeType = newUserAttack.castGrenadeType;
        castGrenadeDamage = newUserAttack.castGrenadeDamage;
        castGrenadeDuration = newUserAttack.castGrenadeDuration;
        castGrenadeRange = newUserAttack.castGrenadeRange;
        castGrenadeLife = newUserAttack.castGrenadeLife;
        castGrenadeExplosion = newUserAttack.castGrenadeExplosion;
        castGrenadeExplosionStunChance = newUserAttack.castGrenadeExplosionStunChance;
        castGrenadeNewGrenades = newUserAttack.castGrenadeNewGrenades;
        castGrenadeNewGrenadesDamage = newUserAttack.castGrenadeNewGrenadesDamage;
        castGrenadeNewGrenadesRange = newUserAttack.castGrenadeNewGrenadesRange;
        castGrenadeNewGrenadesDuration = newUserAttack.castGrenadeNewGrenadesDuration;
        castGrenadeNewGrenadesExplosion = newUserAttack.castGrenadeNewGrenadesExplosion;
        castMissile = newUserAttack.castMissile;
        attackMode = newUserAttack.attackMode;
        posType = newUserAttack.posType;
        // Each DamageClass is duplicated, so changing damage on one shot leaves the source and its
        // sibling shots unchanged. The source's damageList must not be null, or the loop throws.
        damageList = new List<DamageClass>();
        foreach (DamageClass damage in newUserAttack.damageList)
        {
            damageList.Add(new DamageClass(damage));
        }
        // A null modifier in the source becomes a new default ModClass, so a copy never ends up
        // with a null modifier.
        if (newUserAttack.modifier != null)
        {
            modifier = new ModClass(newUserAttack.modifier);
        }
        else
        {
            modifier = new ModClass();
        }
        range = newUserAttack.range;
        frustum = newUserAttack.frustum;
        multiShotArrowCount = newUserAttack.multiShotArrowCount;
        multiShotImpactCount = newUserAttack.multiShotImpactCount;
        multiShotImpactDamage = newUserAttack.multiShotImpactDamage;
        multiShotImpactSpeed = newUserAttack.multiShotImpactSpeed;
        multiShotImpactDamageType = newUserAttack.multiShotImpactDamageType;
        staticTargetCount = newUserAttack.staticTargetCount;
        particleStartAttack = newUserAttack.particleStartAttack;
        particleImpactAttack = newUserAttack.particleImpactAttack;
        particleStartSkill = newUserAttack.particleStartSkill;
        soundFXStartAttack = newUserAttack.soundFXStartAttack;
        soundFXImpactAttack = newUserAttack.soundFXImpactAttack;
        soundFXStartSkill = newUserAttack.soundFXStartSkill;
        getDamage = newUserAttack.getDamage;
        stunChance = newUserAttack.stunChance;
        pierceChance = newUserAttack.pierceChance;
        splinterChance = newUserAttack.splinterChance;
        splinterCount = newUserAttack.splinterCount;
        splinterDamage = newUserAttack.splinterDamage;
        knockBackChance = newUserAttack.knockBackChance;
        missileFX = newUserAttack.missileFX;
        updatePlayerStats = newUserAttack.updatePlayerStats;
        attackClip = newUserAttack.attackClip;
        ignoreDefenseRating = newUserAttack.ignoreDefenseRating;
        ignoreCtB = newUserAttack.ignoreCtB;
        removePhysDamage = newUserAttack.removePhysDamage;

        // DoT
        secondDamageMod = newUserAttack.secondDamageMod;
        addPhysDam = newUserAttack.addPhysDam;
        addFireDam = newUserAttack.addFireDam;
        addIceDam = newUserAttack.addIceDam;            
        addMagicDam = newUserAttack.addMagicDam;
        addPoisonDam = newUserAttack.addPoisonDam;       
        addPoisonDamDuration = newUserAttack.addPoisonDamDuration;      
        addBleedingDam = newUserAttack.addBleedingDam;   
        addLightningDam = newUserAttack.addLightningDam;   
        damageModifierPhysic = newUserAttack.damageModifierPhysic; 
        damageFireFromPhys = newUserAttack.damageFireFromPhys;    
        damageMagicFromPhys = newUserAttack.damageMagicFromPhys;   
        damageIceFromPhys = newUserAttack.damageIceFromPhys;       
        damageIceDuration = newUserAttack.damageIceDuration;     
        damagePoisonFromPhys = newUserAttack.damagePoisonFromPhys;  
        damagePoisonDuration = newUserAttack.damagePoisonDuration;
        infectOther = newUserAttack.infectOther;                
        damageBleedingFromPhys = newUserAttack.damageBleedingFromPhys;  
        damageBleedingDuration = newUserAttack.damageBleedingDuration;
        damageLightningFromPhys = newUserAttack.damageLightningFromPhys; 
        damageLightningDuration = newUserAttack.damageLightningDuration;

        enableMoveFX = newUserAttack.enableMoveFX;
        particleImpactOnPlayer = newUserAttack.particleImpactOnPlayer;
        primeAttack = newUserAttack.primeAttack;
        chargeAttackBooster = newUserAttack.chargeAttackBooster;
        lifeDrain = newUserAttack.lifeDrain;
        // Follows the same rule as the modifier: the copy always gets its own tile effect, and a
        // default one when the source has none.
        if (newUserAttack.tileEffectAtTarget != null)
        {
            tileEffectAtTarget = new TileEffectClass(newUserAttack.tileEffectAtTarget);
        }
        else
        {
            tileEffectAtTarget = new TileEffectClass();
        }
        activeSkill = newUserAttack.activeSkill;
        spendLife = newUserAttack.spendLife;

        frozenChance = newUserAttack.frozenChance;
    }

    public int skillButtonIndex;    // this skillButton created the userAttack

    // ###### cast missile ##############
    public bool isCast;

    // ###### cast grenade ##############
    public bool castGrenade;
    /// <summary>
    /// Grenade settings, copied one to one by the copy constructor. castGrenadeNewGrenades is a
    /// count; the rest are floats.
    /// </summary>
    public eGrenadeType castGrenadeType;
    public float castGrenadeDamage;
    public float castGrenadeDuration;
    public float castGrenadeRange;
    public float castGrenadeLife;
    public float castGrenadeExplosion;
    public float castGrenadeExplosionStunChance;
    public int castGrenadeNewGrenades;
    public float castGrenadeNewGrenadesDamage;
    public float castGrenadeNewGrenadesRange;
    public float castGrenadeNewGrenadesDuration;
    public float castGrenadeNewGrenadesExplosion;

    public bool castMissile;
	public eAttackMode attackMode;
	public eAttackEffectPosType posType;
    public List<DamageClass> damageList; // floats are the next dam-Effects
    public ModClass modifier; // skill modifier
    public float range;
	public float frustum;

    public int multiShotArrowCount;

    public int multiShotImpactCount;   // number of extra impact-explosions
    public float multiShotImpactDamage; // damage per explosion (missileControl-component value)
    public float multiShotImpactSpeed;  // explosion speed
    public eDamageType multiShotImpactDamageType;  // damage type

    public int staticTargetCount;   // use target-list for static-drain

	public GameObject particleStartAttack;
	public GameObject particleImpactAttack;
	public GameObject particleStartSkill;
	public AudioClip soundFXStartAttack;
	public AudioClip soundFXImpactAttack;
	public AudioClip soundFXStartSkill;

    public float getDamage;
    public float stunChance;
    public float pierceChance;
    public float splinterChance;
    public float splinterDamage;
    public float splinterCount;
    public float knockBackChance;
    public eMissFX missileFX;
    public bool updatePlayerStats;
    public float attackClip;
    public bool ignoreDefenseRating;
    public bool ignoreCtB;
    public bool removePhysDamage;   // only render Damage!

    // DoT
    public float secondDamageMod = 1.0f;
    public float addPhysDam;
    public float addFireDam;
    public float addIceDam;
    public float damageIceDuration = 3f;
    public float addMagicDam;
    public float addPoisonDam;
    public float addPoisonDamDuration;
    public float addBleedingDam;
    public float addLightningDam;
    public float damageLightningDuration = 3f;
    public float damageModifierPhysic; // mod for actual phys damage from init
    public float damageFireFromPhys;  // convert phys to fire-DoT
    public float damageMagicFromPhys; // convert phys to magic-DoT
    public float damageIceFromPhys;  // convert phys to ice-DoT
    public float damagePoisonFromPhys; // convert phys to poison-DoT
    public float damagePoisonDuration = 6;
    public float infectOther;    // dmg-percentage of poisonDoT to spread
    public float damageBleedingFromPhys; // convert phys to bleeding-DoT
    public float damageBleedingDuration = 10;
    public float damageLightningFromPhys; // convert phys to lightning-DoT

    public bool enableMoveFX;
    public bool particleImpactOnPlayer;
    public bool primeAttack;
    public bool chargeAttackBooster;
    public float lifeDrain;
    public TileEffectClass tileEffectAtTarget;
    public ePlayerSkillType activeSkill;
    public bool spendLife;
    public float frozenChance = 0f;       // if > 0 damageIce is added to phys
}
