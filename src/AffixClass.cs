/*
 * Holds one affix definition as a Unity asset: level range, required level, spawn frequency, two
 * groups, property and value arrays, and included or excluded item filters, plus two static
 * comparers for List.Sort.
 */
using System;
using UnityEngine;

public class AffixClass : ScriptableObject
{
	public string keyName;

	public string nameID;

	[Header("Base Specs")]
	public int lvl;

	public int maxLvl;

	public int reqLvl;

	public int frequency;

	public eAffixGroup group;

	public eAffixGroup group2;

	[Header("Properties")]
	public PropertyClass[] prop;

	public int[] min;

	public int[] max;

	public int[] secMin;

	public int[] secMax;

	[Header("Items included")]
	public eItemType[] incItem;

	[Header("Items excluded")]
	public eWeaponType[] excWeapon;

	[Header("HandType excluded")]
	public eHandType excHandType;

	[Header("WeightClass included")]
	public eWeightClass incWeightClass;

	public static int CompareAffixLvl(AffixClass a, AffixClass b)
	{
		return a.lvl.CompareTo(b.lvl);
	}

	public static int CompareAffixFrequency(AffixClass a, AffixClass b)
	{
		// The arguments are swapped, so sorting with this comparer puts higher frequency first.
		return b.frequency.CompareTo(a.frequency);
	}
}
