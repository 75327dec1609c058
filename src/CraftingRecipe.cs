/*
 * The base type for crafting recipes. CheckRecipe decides whether the bag, gem and rune contents
 * match and may record the chosen items or types in IngredientToCraft, and DoRecipe builds the
 * result from them. CheckItem is the shared helper that picks items of a wanted quality from the
 * bag.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class CraftingRecipe
{
	public abstract bool CheckRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft);

	public abstract GUI_crafting.structRecipe DoRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft, item_control itemControl, GUI_crafting.structCraftScale[] craftScale);

	protected bool CheckItem(List<ItemClass> bagItems, eItemQuality itemQuality, ref ItemClass foundItem, eCompare compare = eCompare.none)
	{
		// Quality all accepts any item. With a compare mode and at least two items, from returns
		// the first bag item and to returns the second; otherwise it returns the first item.
		if (itemQuality == eItemQuality.all && bagItems.Count > 0)
		{
			if (compare != eCompare.none && bagItems.Count > 1)
			{
				if (compare == eCompare.from)
				{
					foundItem = bagItems[0];
				}
				else if (compare == eCompare.to)
				{
					foundItem = bagItems[1];
				}
			}
			else
			{
				foundItem = bagItems[0];
			}
			return true;
		}
		List<ItemClass> list = new List<ItemClass>();
		foreach (ItemClass itemClass in bagItems)
		{
			if (itemClass.quality == itemQuality)
			{
				list.Add(itemClass);
			}
		}
		if (list.Count > 0)
		{
			if (compare != eCompare.none)
			{
				// A compare mode needs at least two items of the wanted quality; with only one,
				// foundItem is cleared and the check fails. If no item matches, foundItem is left
				// untouched.
				if (list.Count >= 2)
				{
					if (compare == eCompare.from)
					{
						foundItem = list[0];
					}
					else if (compare == eCompare.to)
					{
						foundItem = list[1];
					}
				}
				else
				{
					foundItem = null;
					return false;
				}
			}
			else
			{
				foundItem = list[0];
			}
			return true;
		}
		return false;
	}

	public class IngredientToCraft
	{
		public int gemCount;

		public int runeCount;

		public eSocketQuality lowestQuality;

		public eSocketQuality highestQuality;

		public eSocketRuneType lowestRune;

		public eSocketRuneType highestRune;

		public eSocketGemType gemType;

		public eSocketRuneType runeType;

		public ItemClass ItemA;

		public ItemClass ItemB;

		public ItemClass ItemC;
	}
}
