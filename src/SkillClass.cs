using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A skill at run time, copied from its SkillEditor asset by GUI_Skilltree; lvl and skillPoints
/// are the player's progress, rectButton its place on the tree screen.
/// </summary>
public class SkillClass
{
    public string NameID;
    public string keyNameID;
    public string skillInfo1;
    public string skillInfo2;
    public string skillInfo3;
    public Texture2D icon;
    public Texture2D iconButton;

    public eSkillTreeType skillTree;
    public eSkillType skillType;
    public ePlayerSkillType playerSkillType;
    public eAttackMode attackMode;
    public eSkillEffect effect;
    public eDamageType TileEffectDamageType;
    public eGrenadeType GrenadeType;
    public bool grenadeExplode;

    public bool hasAnim;
    public float skillClip;
    public float attackClip;
    public float induction;
    public float cooldown;

    public bool locked1Hand;
    public bool locked2Hand;
    public bool needShield;
    public bool lockedSword;
    public bool lockedBlunt;
    public bool lockedAxe;
    public bool lockedSpear;
    public bool lockedBow;
    public bool lockedXBow;

    public List<structParam> param;

    public int lvl;
    public int lvlMax;
    public int skillPoints;
    public int tier;
    public int row;
    public Rect rectButton;

    public SkillClass sharedSkill;
    public SkillClass boosterSkill;
    public SkillClass parentSkill;

    /// <summary>
    /// Indexed 0 start attack, 1 impact, 2 start skill.
    /// </summary>
    public GameObject[] particleFX;
    public AudioClip[] soundClip;

    /// <summary>
    /// One skill parameter; value holds one entry per skill level.
    /// </summary>
    [System.Serializable]
    public struct structParam
    {
        public eSkillParamType paramType;
        public float[] value;
        public bool isInt;
        public eBasedOn basedOn;
        public eCompType playerComponent;
        public eEnemyMod enemyComponent;
        public eEnemyState enemyState;

        public bool show;
        public string strParamText;
        public string strParamPrefix;
        public string strParamSuffix;
    }
}
