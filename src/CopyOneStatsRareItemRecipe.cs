/*
 * A crafting recipe that copies one property from one rare item onto a copy of another. It needs
 * two rare items of the same type and weapon type with no sockets, plus one flawless Serenity gem
 * and one Ansuz rune. CheckRecipe stores the chosen items in the shared IngredientToCraft as ItemA
 * and ItemB, and DoRecipe reads them. For that reason DoRecipe relies on a successful CheckRecipe
 * call made with the same ingredient object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CopyOneStatsRareItemRecipe : CraftingRecipe
{
	public CopyOneStatsRareItemRecipe()
	{
	}

	public override bool CheckRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runItems, IngredientToCraft ingredientToCraft)
	{
		// With exactly two bag items, both of which must be rare, ItemA becomes the first rare
		// item and ItemB the second; quest and socket items are rejected.
		if (bagItems.Count == 2
			&& ingredientToCraft.runeCount == 1
			&& ingredientToCraft.gemCount == 1
			&& gemItems[(int)eSocketGemType.Serenity, (int)eSocketQuality.flawless].Count == 1
			&& runItems[(int)eSocketRuneType.Ansuz].Count == 1
			&& CheckItem(bagItems, eItemQuality.rare, ref ingredientToCraft.ItemA, eCompare.from)
			&& CheckItem(bagItems, eItemQuality.rare, ref ingredientToCraft.ItemB, eCompare.to)
			&& ingredientToCraft.ItemA.type != eItemType.quest
			&& ingredientToCraft.ItemA.type != eItemType.socket
			&& ingredientToCraft.ItemB.type != eItemType.quest
			&& ingredientToCraft.ItemB.type != eItemType.socket
			&& ingredientToCraft.ItemA.type == ingredientToCraft.ItemB.type
			&& ingredientToCraft.ItemA.wType == ingredientToCraft.ItemB.wType
			&& (ingredientToCraft.ItemA.socketCount + ingredientToCraft.ItemB.socketCount) == 0)
		{
			return true;
		}
		return false;
	}

	public override GUI_crafting.structRecipe DoRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft, item_control itemControl, GUI_crafting.structCraftScale[] craftScale)
	{
		GUI_crafting.structRecipe structRecipe = default(GUI_crafting.structRecipe);
		structRecipe.item = new ItemClass(ingredientToCraft.ItemB);
		itemControl.ResetItemProperties(structRecipe.item);
		structRecipe.item.component = itemControl.GetComponents(structRecipe.item.type);
		// The slot is picked below the smaller property count, so it is in range on both input
		// items; for example, counts 4 and 3 give Random.Range(0, 3), which is slot 0, 1 or 2,
		// because the int max is exclusive.
		int targetIndex = UnityEngine.Random.Range(0, Mathf.Min(ingredientToCraft.ItemA.property.Count, ingredientToCraft.ItemB.property.Count));
		int sourceIndex = targetIndex;
		// Searches ItemA for a property with the same execMode and the same first component as the
		// target slot. If none matches, sourceIndex stays equal to targetIndex, so ItemA's
		// property in that same slot is copied.
		for (int i = 0; i < ingredientToCraft.ItemA.property.Count; i++)
		{
			if (ingredientToCraft.ItemA.property[i].execMode == structRecipe.item.property[targetIndex].execMode)
			{
				if (ingredientToCraft.ItemA.property[i].execMode == eExecMode.onItem)
				{
					if (ingredientToCraft.ItemA.property[i].itemComponent[0] == structRecipe.item.property[targetIndex].itemComponent[0])
					{
						sourceIndex = i;
						break;
					}
				}
				else if (ingredientToCraft.ItemA.property[i].execMode == eExecMode.onCharacter && ingredientToCraft.ItemA.property[i].totalComponent[0] == structRecipe.item.property[targetIndex].totalComponent[0])
				{
					sourceIndex = i;
					break;
				}
			}
		}
		structRecipe.item.property[targetIndex] = new PropertyClassNew(ingredientToCraft.ItemA.property[sourceIndex]);
		itemControl.IdentifyItem(structRecipe.item, true);
		structRecipe.compareItems = true;
		return structRecipe;
	}
}
