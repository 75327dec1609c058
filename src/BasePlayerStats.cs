/*
 * Holds the player's tunable base numbers as one Unity asset. These are soul point and experience
 * tables with their curves, starting attributes and caps, and life, attack, movement, cooldown and
 * resistance limits. It also holds per-tier bonuses for four class paths, casting limits,
 * target-weight tables and sound clips. The class has no methods and only stores values. SoundClip
 * groups clips by sound type and speaker type, so one entry can hold several variations of the
 * same sound.
 */
using System;
using UnityEngine;

public class BasePlayerStats : ScriptableObject
{
	[Header("SoulPoints")]
	public float[] soulPoints;

	/// <summary>
	/// AnimationCurve is Unity's keyframed curve type; Evaluate(t) returns the curve's value at t.
	/// </summary>
	public AnimationCurve soulPointsCurve;

	public int startCap;

	public int maxCap;

	public float maxCost;

	public int soulPointsPerCost;

	public int soulPointsPerKill;

	[Header("Initial Player Stats")]
	public int maxLevel;

	/// <summary>
	/// Stored as long, so experience totals above int's 2,147,483,647 limit still fit.
	/// </summary>
	public long[] experience;

	public AnimationCurve experienceCurve;

	public int lvl;

	public int str;

	public int dex;

	public int vit;

	public int spi;

	/// <summary>
	/// A separate field from maxLevel above; nothing in this class ties the two values together.
	/// </summary>
	public int PlayerMaxLevel;

	public int maxGold;

	public int maxMagicFind;

	public int maxGoldFind;

	public int maxBarter;

	[Header("Life")]
	public float life;

	public float lifeReg;

	public float lifeRegMax;

	public float lifePerLevel;

	public float lifePerVit;

	public float lifeRegInterval;

	public float lifeDrainMax;

	public float dotInterval;

	public float autoRefillPotion;

	[Header("Attack/Defense")]
	public float blockChanceMax;

	public float agroRange;

	public float dexBonAttRating;

	public float dexBonDefRating;

	public float attackRating;

	public float attackSpeedFist;

	public float attackSpeedMeleeMax;

	public float attackSpeedRangedMax;

	public float attackRangeFist;

	public float hitRecoveryDuration;

	public float hitRecoveryDelay;

	public float chanceToCritMelee;

	public float chanceToCritMeleeMax;

	public float chanceToCritRanged;

	public float chanceToCritRangedMax;

	public float critDamageMelee;

	public float critDamageRanged;

	public float splinterRange;

	public float splinterChanceMax;

	public float splinterCount;

	public float splinterDamage;

	public float infectionRange;

	public float bleedingStrength;

	public float bleedingDuration;

	public float wildBlowDamageInterval;

	public float stunChanceMax;

	public float knockBackChanceMax;

	public float maxTarDamDecrease;

	public float maxTarDefDecrease;

	public float maxTarAttDecrease;

	[Header("Movement")]
	public float walkSpeed;

	public float walkSpeedMax;

	public float walkSpeedMin;

	public float rushSpeed;

	public int AStarDepth;

	[Header("Misc")]
	public int skillPointPerLevel;

	public int statPointPerLevel;

	public float cooldownIdentify;

	public float cooldownIdentifyMin;

	public float cooldownPortal;

	public float cooldownPortalMin;

	public float cooldownSkillMax;

	[Header("Resistances")]
	public float resistFire;

	public float resistFireMax;

	public float resistLightning;

	public float resistLightningMax;

	public float resistPoison;

	public float resistPoisonMax;

	public float resistIce;

	public float resistIceMax;

	public float resistMaxAddCap;

	/// <summary>
	/// The array's length and values are set in the asset, not in code.
	/// </summary>
	public float[] resistMalusOnDiff;

	[Header("Tier Boni - Crusader")]
	public float lifePerWarriorTier;

	public float lifeRegPerWarriorTier;

	public float damMeleePerWarriorTier;

	public float attackSpeed2handPerWarriorTier;

	public float defenseRatingPerWarriorTier;

	[Header("Tier Boni - Hunter")]
	public float lifePerHunterTier;

	public float damRangedPerHunterTier;

	public float attackSpeedSpearPerHunterTier;

	public float walkspeedPerHunterTier;

	[Header("Tier Boni - Exorcist")]
	public float lifePerExorcistTier;

	public float forcePerExorcistTier;

	public float castSpeedPerExorcistTier;

	public float walkspeedPerExorcistTier;

	[Header("Tier Boni - Magus")]
	public float lifePerMagusTier;

	public float forcePerMagusTier;

	public float castSpeedPerMagusTier;

	public float cooldownsPerMagusTier;

	[Header("Cast")]
	public float initialForce;

	public float initialCastSpeed;

	public float limitCastSpeed;

	[Header("TargetWeight")]
	public float[] targetWeightDirection;

	public float[] targetWeightDistance;

	/// <summary>
	/// Several entries may share a sound type with different speaker types, and each entry's clip
	/// array can hold more than one variation.
	/// </summary>
	public BasePlayerStats.SoundClip[] soundClip;

	public AudioClip[] sfxUnarmedWeapon;

	public AudioClip[] sfxUnarmedImpact;

	public AudioClip[] sfxUnarmedBlock;

	public AudioClip[] sfxMultiImpact;

	[Serializable]
	public struct SoundClip
	{
		public ePlayerSoundType soundType;

		public ePlayerSpeakerType speakerType;

		public AudioClip[] clip;
	}
}
