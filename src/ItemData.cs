/*
 * Holds one item's settings as public fields with no behaviour of its own; the Serializable
 * attribute lets Unity's serializer store these fields when an ItemData is kept inside a
 * serialized object.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class ItemData
{
    public string nameID;
    public string strPrefix;
    public string strSuffix;

    /// <summary>
    /// Models, icon and sound are kept as path strings rather than asset references, so this class
    /// holds no loaded resources itself.
    /// </summary>
    public string modelBodyPath;
    public string modelDropPath;
    public string iconTexturePath;
    public string dropSoundPath;

    public float iconSize;
    public bool invBig;

    public bool identified;
    public float durability;
    public float maxDurability;
    public int qLvl;
    public eItemType type;
    public eItemQuality quality;

    public int reqStrength;
    public int reqDexterity;
    public int reqVitality;
    public int reqLevel;

    public float defense;
    public int blockChance;
    public float blockRate;

    public float damMin;
    public float damMax;
    public eWeaponType wType;
    public bool twoHand;
    public float attSpeed;
    public float attackRange;
    public float strDamBonus;
    public float dexDamBonus;
    public float damFire;
    public float damIce;
    public float damPoison;

    public float potionLifeMax;
    public float potionLife;
    public float potionLifeReg;
    public float potionSips;

    public string setDataPath;
    public string setItemId;

    /// <summary>
    /// With no initializers, both lists stay null after new ItemData() until something assigns
    /// them.
    /// </summary>
    public List<ItemComponent> component;
    public List<PropertyClassNew> property;

    
}
