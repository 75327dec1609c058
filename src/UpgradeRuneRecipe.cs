/*
 * A recipe that turns three runes of one type below Hagalaz into one rune of the next type.
 */
using System.Collections.Generic;

public class UpgradeRuneRecipe : CraftingRecipe
{
	public UpgradeRuneRecipe()
	{
	}

	public override bool CheckRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft)
	{
		// Equal highest and lowest runes mean all the inputs share one type; the strict bound
		// means Hagalaz runes are never upgraded by this recipe.
		if (bagItems.Count == 0 && ingredientToCraft.runeCount == 3 && ingredientToCraft.highestRune == ingredientToCraft.lowestRune && ingredientToCraft.highestRune < eSocketRuneType.Hagalaz)
		{
			// Stores the first rune type index holding exactly three runes in
			// ingredientToCraft.runeType; DoRecipe raises that value by one.
			for (int i = 0; i < runeItems.Length; i++)
			{
				if (runeItems[i].Count == 3)
				{
					ingredientToCraft.runeType = (eSocketRuneType)i;
					return true;
				}
			}
		}
		return false;
	}

	public override GUI_crafting.structRecipe DoRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft, item_control itemControl, GUI_crafting.structCraftScale[] craftScale)
	{
		ItemClass item = itemControl.GetItem(eItemType.socket, eItemQuality.normalQ, 3, eWeaponType.all, false, 0, false, eSocketType.rune, eSocketGemType.Amber, ingredientToCraft.runeType + 1, eSocketQuality.cracked);
		return new GUI_crafting.structRecipe
		{
			item = item
		};
	}
}
