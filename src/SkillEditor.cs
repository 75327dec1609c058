using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A skill asset (Resources/Skills/TreeN). GUI_Skilltree copies it into a SkillClass, keeps that
/// copy in thisSkillClass and then links the shared, booster and parent skills through it.
/// param[].value lists the values from level 1 up; the copy puts a 0 in front for level 0.
/// </summary>
public class SkillEditor : ScriptableObject
{
    public string NameID;
    public string keyName;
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

    public List<SkillClass.structParam> param;

    public int lvlMax;
    public int tier;
    public int row;

    public SkillEditor sharedSkill;
    public SkillEditor boosterSkill;
    public SkillEditor parentSkill;

    public GameObject[] particleFX;
    public AudioClip[] soundClip;

    public SkillClass thisSkillClass;
}
