using UnityEngine;

/// <summary>
/// Monster definition asset. Tiers, arenas, entities, quests and Spawn_Control refer to the same
/// asset, so quests can compare an enemy's class by reference.
/// </summary>
public class MonsterClass : ScriptableObject
{
    public string NameID;                           // used to find the monster (cheat 'spawn') and as its name
    public eEnemyQualityType quality;
    public GameObject body;                         // prefab of the monster
    public GameObject[] item1Hand;                  // weapons, one picked at random
    public GameObject[] itemShield;                 // shields, one picked at random
    public string[] specialName;                    // names for champions and rares
    public eLootType TCtype;
    public float experience;                        // multiplies the experience

    [Header("Group")]
    public int minGroup;
    public int maxGroup;

    [Header("Life & Movement")]
    public float lifeMin;                           // multiplies the base life, rolled between min and max
    public float lifeMax;
    public float lifeReg;
    public float rushSpeed;
    public int AStarDepth;                          // path-finding depth

    [Header("Offensive Stats")]
    public eEnemyAttackMode attackMode;
    public eGrenadeType grenadeType;
    public int grenadeEffectRadiusMin;
    public int grenadeEffectRadiusMax;
    public float damMin;                            // multiplies the base damage
    public float damMax;
    public float CtC;                               // chance to crit
    public float attRating;                         // multiplies the base attack rating
    public float attRange;
    public float attSpeed;
    public float attFrequency;
    public float lifeDrain;
    public float damFire;
    public float durFire;
    public float damIce;
    public float durIce;
    public float damLightning;
    public float damPoison;
    public float durPoison;
    public float damBleeding;
    public float durBleeding;
    public float damMagic;
    public float durMagic;
    public int damDeath;
    public float damReflect;
    public eMissFX missileFX;

    [Header("Defensive Stats")]
    public float defenseRating;                     // multiplies the base defense
    public float toBlock;
    public float damDecrease;
    /// <summary>
    /// One entry per resistance, each with one strength per difficulty.
    /// </summary>
    public strResist[] resist;

    [Header("Aura")]
    public eAuraType auraType;
    public float auraChance;
    public float auraRange;
    public float auraValue;
    public bool noDamageAura;

    /// <summary>
    /// One entry per eEnemyState.
    /// </summary>
    [Header("Behaviour")]
    public strState[] state;
    public strSkill skill;
    public strAI AI;
    /// <summary>
    /// One entry per eEnemySoundType.
    /// </summary>
    public strSoundClip[] soundClip;

    [System.Serializable]
    public struct strResist
    {
        public float[] strength;                    // indexed by eGameDifficulty
    }

    [System.Serializable]
    public struct strState
    {
        public float duration;
        public float delay;
        public float chance;
    }

    [System.Serializable]
    public struct strSkill
    {
        public eEnemySkillType type;
        public float resurrectChance;
        public float resurrectInterval;
    }

    [System.Serializable]
    public struct strAI
    {
        public float visibleRange;
        public float spotRange;
        public float chanceToSpot;
        public float spotInterval;
        public float agroRange;
        public float agroDuration;
        public float rushRange;
        public float alertRange;
        public float alertChance;
        public bool listenToOtherDied;
    }

    [System.Serializable]
    public struct strSoundClip
    {
        public eEnemySpeakerType speakerType;
        public AudioClip[] clip;
    }
}
