/*
 * Builds a crafting result that adds sockets to a magic item, using a set item of the same type
 * and flawless skull gems as the price. CheckRecipe uses CheckItem to fill ingredientToCraft.ItemB
 * (the set item) and ItemA (the magic item), and DoRecipe reads ItemA back, so DoRecipe only makes
 * sense after CheckRecipe has returned true for the same ingredients.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AddSocketToMagicItemRecipe : CraftingRecipe
{
	//CRAFT RECIPES
	//add socket to Magic Item
	public override bool CheckRecipe (List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft)
	{
		// Needs exactly two bag items and a nonzero gem count equal to the flawless skulls.
		if (bagItems.Count == 2 && ingredientToCraft.gemCount > 0 && ingredientToCraft.gemCount == gemItems[(int)eSocketGemType.Skull, (int)eSocketQuality.flawless].Count) 
		{

			bool itemB = false;

			//check ItemB for set item 
			if (CheckItem(bagItems, eItemQuality.set, ref ingredientToCraft.ItemB, eCompare.none))
				itemB = true;

			// The magic item is only searched for once the set item was found, so ItemA is left
			// untouched when ItemB fails.
			bool itemA = itemB && CheckItem(bagItems, eItemQuality.magic, ref ingredientToCraft.ItemA, eCompare.none);

			// The gem count may not push the item past four sockets, e.g. an item with 1 socket
			// accepts at most 3 skulls, and an item that already has 4 is refused.
			if (itemB && itemA && ingredientToCraft.gemCount <= 4-ingredientToCraft.ItemA.socketCount && ingredientToCraft.ItemA.type == ingredientToCraft.ItemB.type
				&& ingredientToCraft.ItemA.isSocketable && ingredientToCraft.ItemA.socketCount < 4)
				return true;
		}

		return false;
	}
	
	public override GUI_crafting.structRecipe DoRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft, item_control itemControl, GUI_crafting.structCraftScale[] craftScale)
	{
		GUI_crafting.structRecipe r = new GUI_crafting.structRecipe ();
		r.item = ingredientToCraft.ItemA;
		// The skull count, capped to 0..4, minus the existing sockets: 3 skulls on an item with 1
		// socket gives addSockets = 2.
		r.addSockets = Mathf.Clamp(gemItems [(int)eSocketGemType.Skull, (int)eSocketQuality.flawless].Count, 0, 4) - r.item.socketCount;

		return r;
	}
}
