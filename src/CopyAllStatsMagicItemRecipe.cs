/*
 * Matches a source magic item, a target magic item and a set item, plus one flawless skull and one
 * Tiwaz rune, and builds a new item shaped like the target but carrying the source's properties.
 * CheckItem with eCompare.from picks ItemA as the source and eCompare.to picks ItemB as the
 * target; ItemC is only checked for matching type and weapon type. DoRecipe reads those three
 * fields, so it relies on CheckRecipe having returned true for the same ingredients.
 */
using UnityEngine;
using System.Collections.Generic;

public class CopyAllStatsMagicItemRecipe : CraftingRecipe
{
	//CRAFT RECIPES
	//copy all stats from one magic Item to another
	public override bool CheckRecipe (List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runItems, IngredientToCraft ingredientToCraft)
	{
		// Needs three bag items, one flawless skull and one Tiwaz rune.
		if (bagItems.Count == 3 && ingredientToCraft.runeCount == 1 && ingredientToCraft.gemCount == 1 && gemItems[(int)eSocketGemType.Skull, (int)eSocketQuality.flawless].Count == 1 && runItems[(int)eSocketRuneType.Tiwaz].Count == 1) 
		{
			// Each lookup only runs if the previous one succeeded, so a failed source match never
			// touches ItemB or ItemC.
			bool itemA = CheckItem(bagItems, eItemQuality.magic, ref ingredientToCraft.ItemA, eCompare.from);
			bool itemB = itemA && CheckItem(bagItems, eItemQuality.magic, ref ingredientToCraft.ItemB, eCompare.to);
            bool itemC = itemB && CheckItem(bagItems, eItemQuality.set, ref ingredientToCraft.ItemC, eCompare.none);

			// All three must share type and wType, neither magic item may be a quest or socket
			// item, and the combined socket count of source and target has to be zero.
			if (itemA && itemB && itemC
                && ingredientToCraft.ItemA.type != eItemType.quest
                && ingredientToCraft.ItemA.type != eItemType.socket
                && ingredientToCraft.ItemB.type != eItemType.quest
                && ingredientToCraft.ItemB.type != eItemType.socket
                && ingredientToCraft.ItemA.type == ingredientToCraft.ItemB.type
                && ingredientToCraft.ItemC.type == ingredientToCraft.ItemA.type
                && ingredientToCraft.ItemA.wType == ingredientToCraft.ItemB.wType
                && ingredientToCraft.ItemC.wType == ingredientToCraft.ItemA.wType
				&& (ingredientToCraft.ItemA.socketCount + ingredientToCraft.ItemB.socketCount) == 0)
				return true;
		}
		return false;
	}
	
	public override GUI_crafting.structRecipe DoRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft, item_control itemControl, GUI_crafting.structCraftScale[] craftScale)
	{
		GUI_crafting.structRecipe r = new GUI_crafting.structRecipe ();

		// The result is a new ItemClass constructed from the target, so the returned item is not
		// the ItemB reference itself.
		r.item = new ItemClass(ingredientToCraft.ItemB);
		itemControl.ResetItemProperties(r.item);

		// Property lists and inserted socket items are emptied so that none of the target's own
		// stats survive before the source's are added.
		r.item.property.Clear();
		r.item.propertyFromSocket.Clear();
		r.item.insertedSocketItem.Clear();
        // Components are fetched fresh for the item's type instead of kept from the target.
        r.item.component = itemControl.GetComponents(r.item.type);

		foreach (PropertyClassNew p in ingredientToCraft.ItemA.property)
		{
			// Each property is wrapped in a new PropertyClassNew, so the result does not hold the
			// source's property objects.
			r.item.property.Add (new PropertyClassNew (p) );
		}
		// Identification runs only after the copied properties are in place.
		itemControl.IdentifyItem (r.item, true);

		// Sets compareItems on the result returned to GUI_crafting.
		r.compareItems = true;
		
		return r;
	}
}
