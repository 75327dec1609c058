/*
 * A recipe that rerolls three or more bag items, with no gems, into one new item. DoRecipe sums
 * the per-quality craftScale entries, then averages and scales the items' qLvl and picks the
 * quality from a score table. It takes the most common item type and, for weapons, the most common
 * weapon type, breaking ties at random. It then requests the item from item_control, sets its
 * durability to the maximum and flags socket items to be kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeRandomItemRecipe : CraftingRecipe
{
	public UpgradeRandomItemRecipe()
	{
	}

	public override bool CheckRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft)
	{
		if (bagItems.Count >= 3 && ingredientToCraft.gemCount == 0)
		{
			return true;
		}
		return false;
	}

	public override GUI_crafting.structRecipe DoRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft, item_control itemControl, GUI_crafting.structCraftScale[] craftScale)
	{
		GUI_crafting.structRecipe result = default(GUI_crafting.structRecipe);
		int qualityScore = 0;
		int levelBonus = 0;
		int monsterLevelBonus = 0;
		int[] itemTypeCounts = new int[EnumLength.eItemType];
		int[] weaponTypeCounts = new int[EnumLength.eWeaponType];
		float twoHandRatio = 0f;
		int itemCount = 0;
		foreach (ItemClass itemClass in bagItems)
		{
			// Items of quality all are skipped, so they add nothing to the counts or sums; any
			// counted item with a findMagic first component sets magicFind.
			if (itemClass.quality != eItemQuality.all)
			{
				if (itemClass.property != null && itemClass.property.Count > 0)
				{
					foreach (PropertyClassNew property in itemClass.property)
					{
						if (property.totalComponent != null && property.totalComponent.Count > 0 && property.totalComponent[0] == eCompType.findMagic)
						{
							result.magicFind = true;
						}
					}
				}
				itemCount++;
				qualityScore += craftScale[(int)itemClass.quality].qualityScale;
				levelBonus += craftScale[(int)itemClass.quality].lvlBonus;
				monsterLevelBonus += craftScale[(int)itemClass.quality].monLvlBonus;
				itemTypeCounts[(int)itemClass.type]++;
				if (itemClass.type == eItemType.melee || itemClass.type == eItemType.ranged)
				{
					weaponTypeCounts[(int)itemClass.wType]++;
					if (itemClass.twoHand && itemClass.wType != eWeaponType.bow)
					{
						twoHandRatio += 1f;
					}
				}
				result.qLvl += itemClass.qLvl;
				// Each counted item refunds 10% of its sell price, truncated per item.
				result.goldRefund += (int)((float)itemClass.priceSell * 0.1f);
			}
		}
		// Averages qLvl and then raises it 5% per item; for example, qLvl 10, 12 and 14 average
		// 12, times 1.15 gives 13.8, truncated to 13, before the summed lvlBonus is added.
		result.qLvl /= itemCount;
		result.qLvl = (int)((float)result.qLvl * (1f + (float)itemCount * 0.05f));
		result.qLvl += levelBonus;
		// The monster level bonus is capped at 9 before it is added on top of qLvl.
		if (monsterLevelBonus > 9)
		{
			monsterLevelBonus = 9;
		}
		result.mLvl = result.qLvl + monsterLevelBonus;
		// twoHand is set when at least half the counted items are two-handed non-bow weapons; for
		// example, 2 of 3 gives about 0.67.
		twoHandRatio /= (float)itemCount;
		if (twoHandRatio >= 0.5f)
		{
			result.twoHand = true;
		}
		// Walks from the highest quality down to index 3, overwriting quality each time the score
		// meets that entry's qualityTable value and stopping at the first entry it fails. If the
		// top entry already fails, the default quality stays.
		for (int i = EnumLength.eItemQuality - 1; i >= 3; i--)
		{
			if (qualityScore < craftScale[i].qualityTable)
			{
				break;
			}
			result.quality = (eItemQuality)i;
		}
		int maxCount = 0;
		foreach (int count in itemTypeCounts)
		{
			if (count > maxCount)
			{
				maxCount = count;
			}
		}
		List<eItemType> itemTypes = new List<eItemType>();
		for (int k = 0; k < EnumLength.eItemType; k++)
		{
			if (itemTypeCounts[k] == maxCount)
			{
				itemTypes.Add((eItemType)k);
			}
		}
		if (itemTypes.Count > 1)
		{
			result.itemType = itemTypes[UnityEngine.Random.Range(0, itemTypes.Count)];
		}
		else
		{
			result.itemType = itemTypes[0];
		}
		if (result.itemType == eItemType.melee || result.itemType == eItemType.ranged)
		{
			// Melee clears weapon-type slots 1 and 2, and ranged clears slots 0, 3 to 7 and 9, so
			// those types cannot win the count below.
			if (result.itemType == eItemType.melee)
			{
				weaponTypeCounts[1] = 0;
				weaponTypeCounts[2] = 0;
			}
			else
			{
				weaponTypeCounts[0] = 0;
				weaponTypeCounts[3] = 0;
				weaponTypeCounts[4] = 0;
				weaponTypeCounts[5] = 0;
				weaponTypeCounts[6] = 0;
				weaponTypeCounts[7] = 0;
				weaponTypeCounts[9] = 0;
			}
			maxCount = 0;
			foreach (int count in weaponTypeCounts)
			{
				if (count > maxCount)
				{
					maxCount = count;
				}
			}
			List<eWeaponType> weaponTypes = new List<eWeaponType>();
			for (int l = 0; l < EnumLength.eWeaponType; l++)
			{
				if (weaponTypeCounts[l] == maxCount)
				{
					weaponTypes.Add((eWeaponType)l);
				}
			}
			result.weaponType = weaponTypes[0];
			if (weaponTypes.Count > 1)
			{
				result.weaponType = weaponTypes[UnityEngine.Random.Range(0, weaponTypes.Count)];
			}
			// bow, xbow, spear and staff force twoHand and scepter forces one hand; other types
			// keep the result from the ratio.
			if (result.weaponType == eWeaponType.bow || result.weaponType == eWeaponType.xbow || result.weaponType == eWeaponType.spear || result.weaponType == eWeaponType.staff)
			{
				result.twoHand = true;
			}
			else if (result.weaponType == eWeaponType.scepter)
			{
				result.twoHand = false;
			}
			ItemClass item = itemControl.GetItem(result.itemType, result.quality, result.qLvl, result.weaponType, result.twoHand, result.mLvl, false, eSocketType.gem, eSocketGemType.Amber, eSocketRuneType.Fehu, eSocketQuality.cracked);
			if (item == null)
			{
				Debug.Log("NULL item");
			}
			result.item = item;
		}
		else
		{
			ItemClass item = itemControl.GetItem(result.itemType, result.quality, result.qLvl, eWeaponType.all, false, result.mLvl, false, eSocketType.gem, eSocketGemType.Amber, eSocketRuneType.Fehu, eSocketQuality.cracked);
			if (item == null)
			{
				Debug.Log("NULL item");
			}
			result.item = item;
		}
		result.item.durability = (float)result.item.maxDurability;
		result.keepSocketItems = true;
		return result;
	}
}
