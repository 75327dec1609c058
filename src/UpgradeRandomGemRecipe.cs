/*
 * A recipe built with a gem count and an upgrade step. It matches an empty bag holding exactly
 * that many gems and yields a gem of random type. The new gem's quality is the lowest input
 * quality raised by the step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeRandomGemRecipe : CraftingRecipe
{
	public UpgradeRandomGemRecipe(int gemCount, int upgradeCount = 0)
	{
		this.gemCount = gemCount;
		this.upgradeCount = upgradeCount;
	}

	public override bool CheckRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft)
	{
		if (bagItems.Count == 0 && ingredientToCraft.gemCount == this.gemCount)
		{
			return true;
		}
		return false;
	}

	public override GUI_crafting.structRecipe DoRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft, item_control itemControl, GUI_crafting.structCraftScale[] craftScale)
	{
		eSocketGemType gemType = (eSocketGemType)UnityEngine.Random.Range(0, EnumLength.eSocketGemType);
		// The type is drawn from the whole enum, since the int max is exclusive. The quality is
		// clamped to the enum range; for example, lowest quality 3 plus upgradeCount 2 in a
		// five-value enum gives 5, which is clamped to 4.
		eSocketQuality quality = (eSocketQuality)Mathf.Clamp((int)(ingredientToCraft.lowestQuality + this.upgradeCount), 0, EnumLength.eSocketQuality - 1);
		ItemClass item = itemControl.GetItem(eItemType.socket, eItemQuality.normalQ, 3, eWeaponType.all, false, 0, false, eSocketType.gem, gemType, eSocketRuneType.Fehu, quality);
		return new GUI_crafting.structRecipe
		{
			item = item
		};
	}

	private int gemCount;

	private int upgradeCount;
}
