/*
 * Defines one base item kind as a Unity asset. It is one flat record that groups visuals with
 * their asset paths, trading value, quality level, stat requirements, and armor, weapon, potion,
 * relic, set or unique, and socket specs. CompareItemQlvl orders bases by ascending qLvl for
 * List.Sort. strProp pairs a PropertyClass with two integer values, and strUnityDumm wraps a list
 * of those values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseItemClass : ScriptableObject
{
	/// <summary>
	/// Returns negative, zero or positive as a's qLvl is below, equal to or above b's.
	/// </summary>
	public static int CompareItemQlvl(BaseItemClass a, BaseItemClass b)
	{
		return a.qLvl.CompareTo(b.qLvl);
	}

	[Header("Visuals")]
	public string version;

	public string keyName;

	public int armorSlot;

	public GameObject modelBody;

	public string modelBodyPath;

	public GameObject modelDrop;

	public string modelDropPath;

	public Texture2D icon;

	public string iconTexturePath;

	public bool invBig;

	[Header("Trading")]
	public int goldValue;

	public int maxDurability;

	[Header("Base Specs")]
	public int qLvl;

	public eItemType type;

	public eWeightClass weight;

	[Header("Requirements")]
	public int reqStrength;

	public int reqDexterity;

	public int reqVitality;

	public int reqSpirituality;

	public int reqLevel;

	[Header("Armory Specs")]
	public int minDefense;

	public int maxDefense;

	public int blockChance;

	public float blockRate;

	[Header("Weapon Specs")]
	public eWeaponType wType;

	public bool twoHand;

	public float minDamage;

	public float maxDamage;

	public float attackRating;

	public float attSpeed;

	public float attackRange;

	public float strDamBonus;

	public float dexDamBonus;

	public float fireDamage;

	public float fireDamageMax;

	public float iceDamage;

	public float iceDamageMax;

	public float poisonDamage;

	public float lightningDamage;

	public float lightningDamageMax;

	public float magicDamage;

	public float bleedChance;

	[Header("Poition Specs")]
	public float potionLifeMax;

	public float potionLifeReg;

	public float potionPullSize;

	[Header("Relic Specs")]
	public float forceMin;

	public float forceMax;

	public float castSpeed;

	public float psiForceBonus;

	[Header("Unique/Set")]
	public bool isSet;

	public SetItemClass setData;

	public string setDataPath;

	public string setItemID;

	public bool isUnique;

	public List<BaseItemClass.strProp> tempProp;

	/// <summary>
	/// Each element carries its own property list; wrapping the list in a struct lets Unity
	/// serialize what would otherwise be an array of lists, which it cannot store directly.
	/// </summary>
	public BaseItemClass.strUnityDumm[] socketComponent;

	[Header("Audio Files")]
	public AudioClip sfxDrop;

	public string dropSoundPath;

	[Header("Socket Item")]
	public eSocketType socketType;

	public eSocketGemType gemType;

	public eSocketRuneType runeType;

	public eSocketQuality socketQuality;

	public string transliteration;

	public int upgradeCount;

	/// <summary>
	/// Starting values for a newly created asset: the name id "Item" and an icon scale of 1.
	/// </summary>
	public string nameID = "Item";

	public float iconSize = 1f;

	[Serializable]
	public struct strProp
	{
		public PropertyClass property;

		public int value;

		public int value2;
	}

	[Serializable]
	public struct strUnityDumm
	{
		public List<BaseItemClass.strProp> propertyList;
	}
}
