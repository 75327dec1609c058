/*
 * Builds a crafting result that gives a rare item with no sockets exactly one socket, paid for
 * with a unique item of the same type and exactly three flawless skulls. CheckRecipe stores the
 * matched items in ingredientToCraft.ItemA and ItemB through CheckItem, and DoRecipe takes ItemA
 * from there, so the check has to succeed first.
 */
using UnityEngine;
using System.Collections.Generic;

public class AddSocketToRareItemRecipe : CraftingRecipe
{
	//CRAFT RECIPES
	//add socket to Rare Item
	public override bool CheckRecipe (List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runItems, IngredientToCraft ingredientToCraft)
	{
		// Needs two bag items and exactly three gems that are flawless skulls.
		if (bagItems.Count == 2 && ingredientToCraft.gemCount == 3 && gemItems[(int)eSocketGemType.Skull, (int)eSocketQuality.flawless].Count == 3) 
		{

			bool itemA = CheckItem(bagItems, eItemQuality.rare, ref ingredientToCraft.ItemA, eCompare.none);
			// The unique item is only looked for after the rare one matched.
			bool itemB = itemA && CheckItem(bagItems, eItemQuality.unique, ref ingredientToCraft.ItemB, eCompare.none);

			// Requiring zero sockets means this recipe can only be applied once per rare item.
			if (itemB && itemA && ingredientToCraft.ItemA.type == ingredientToCraft.ItemB.type
				&& ingredientToCraft.ItemA.isSocketable && ingredientToCraft.ItemA.socketCount == 0)
				return true;
		}
		return false;
	}
	
	public override GUI_crafting.structRecipe DoRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft, item_control itemControl, GUI_crafting.structCraftScale[] craftScale)
	{
		GUI_crafting.structRecipe r = new GUI_crafting.structRecipe ();
		r.item = ingredientToCraft.ItemA;
		// Always exactly one socket, whatever the gem count.
		r.addSockets = 1;

		return r;
	}
}
