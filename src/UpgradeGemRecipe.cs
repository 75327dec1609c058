/*
 * A recipe that turns three gems of one type, at one quality no higher than flawless, into one gem
 * of the same type one quality step higher.
 */
using System.Collections.Generic;

public class UpgradeGemRecipe : CraftingRecipe
{
	public UpgradeGemRecipe()
	{
	}

	public override bool CheckRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft)
	{
		if (bagItems.Count == 0 && ingredientToCraft.gemCount == 3 && ingredientToCraft.highestQuality == ingredientToCraft.lowestQuality && ingredientToCraft.highestQuality <= eSocketQuality.flawless)
		{
			// Scans gem types in index order and stores the first type holding exactly three gems
			// of that quality in ingredientToCraft.gemType, which DoRecipe reads.
			for (int i = 0; i < gemItems.GetLength(0); i++)
			{
				if (gemItems[i, (int)ingredientToCraft.highestQuality].Count == 3)
				{
					ingredientToCraft.gemType = (eSocketGemType)i;
					return true;
				}
			}
		}
		return false;
	}

	public override GUI_crafting.structRecipe DoRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft, item_control itemControl, GUI_crafting.structCraftScale[] craftScale)
	{
		// highestQuality + 1 is the next eSocketQuality value.
		ItemClass item = itemControl.GetItem(eItemType.socket, eItemQuality.normalQ, 3, eWeaponType.all, false, 0, false, eSocketType.gem, ingredientToCraft.gemType, eSocketRuneType.Fehu, (eSocketQuality)(ingredientToCraft.highestQuality + 1));
		return new GUI_crafting.structRecipe
		{
			item = item
		};
	}
}
