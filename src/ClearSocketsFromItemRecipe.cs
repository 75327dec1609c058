using UnityEngine;
using System.Collections.Generic;

public class ClearSocketsFromItemRecipe : CraftingRecipe {

	//CRAFT RECIPES
	//clear sockets from sockeltable item
	public override bool CheckRecipe (List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft)
	{
		// Needs one bag item that has at least one inserted socket item, plus three flawless
		// skulls.
		if (bagItems.Count == 1 && ingredientToCraft.gemCount == 3 && gemItems[(int)eSocketGemType.Skull, (int)eSocketQuality.flawless].Count == 3 && bagItems[0].insertedSocketItem.Count > 0) 
		{
			return true;
		}
		return false;
	}
	
	public override GUI_crafting.structRecipe DoRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft, item_control itemControl, GUI_crafting.structCraftScale[] craftScale)
	{
		GUI_crafting.structRecipe r = new GUI_crafting.structRecipe ();
		r.item = bagItems[0];
		// Clearing is applied by whoever consumes the returned recipe; the item itself is not
		// changed here.
		r.clearSockets = true;
		
		return r;
	}
}
