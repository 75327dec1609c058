/*
 * A recipe that takes one bag item holding at least one inserted rune, plus three Ehwaz runes. It
 * yields a new rune item of the highest rune type found in that item.
 */
using System.Collections.Generic;

public class RemoveRuneFromItemRecipe : CraftingRecipe
{
	public RemoveRuneFromItemRecipe()
	{
	}

	public override bool CheckRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft)
	{
		if (bagItems.Count == 1 && ingredientToCraft.runeCount == 3 && runeItems[(int)eSocketRuneType.Ehwaz].Count >= 3 && bagItems[0].insertedSocketItem.Count > 0)
		{
			foreach (InsertedSocketItem socketItem in bagItems[0].insertedSocketItem)
			{
				if (socketItem.type == eSocketType.rune)
				{
					return true;
				}
			}
		}
		return false;
	}

	public override GUI_crafting.structRecipe DoRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft, item_control itemControl, GUI_crafting.structCraftScale[] craftScale)
	{
		GUI_crafting.structRecipe structRecipe = default(GUI_crafting.structRecipe);
		// Starts at 0 and keeps the largest runeType among the inserted runes; for example, runes
		// of types 2 and 5 give 5. CheckRecipe ensures that at least one rune is present.
		int highestRune = 0;
		for (int i = 0; i < bagItems[0].insertedSocketItem.Count; i++)
		{
			if (bagItems[0].insertedSocketItem[i].type == eSocketType.rune && (int)bagItems[0].insertedSocketItem[i].runeType > highestRune)
			{
				highestRune = (int)bagItems[0].insertedSocketItem[i].runeType;
			}
		}
		ItemClass item = itemControl.GetItem(eItemType.socket, eItemQuality.normalQ, 3, eWeaponType.all, false, 0, false, eSocketType.rune, eSocketGemType.Amber, (eSocketRuneType)highestRune, eSocketQuality.cracked);
		// If GetItem returns null, the result keeps its default item value.
		if (item != null)
		{
			structRecipe.item = item;
		}
		return structRecipe;
	}
}
