/*
 * Matches a source rare item, a target rare item and a unique item of the same type and weapon
 * type, with one flawless skull and one Tiwaz rune, and produces a new item based on the target
 * that carries all of the source's properties. CheckRecipe fills ingredientToCraft.ItemA
 * (eCompare.from), ItemB (eCompare.to) and ItemC through CheckItem, and DoRecipe reads them, so
 * the check must succeed first. DebugShowItem writes an item's base values, components and
 * properties to the Unity console.
 */
using UnityEngine;
using System.Collections.Generic;

public class CopyAllStatsRareItemRecipe : CraftingRecipe
{
	//CRAFT RECIPES
	//copy all stats from one rare Item to another
	public override bool CheckRecipe (List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runItems, IngredientToCraft ingredientToCraft)
	{
		// Needs three bag items, one flawless skull and one Tiwaz rune.
		if (bagItems.Count == 3 && ingredientToCraft.runeCount == 1 && ingredientToCraft.gemCount == 1 && gemItems[(int)eSocketGemType.Skull, (int)eSocketQuality.flawless].Count == 1 && runItems[(int)eSocketRuneType.Tiwaz].Count == 1) 
		{
			// Lookups are chained: ItemB is only searched if ItemA was found, and ItemC only if
			// ItemB was.
			bool itemA = CheckItem(bagItems, eItemQuality.rare, ref ingredientToCraft.ItemA, eCompare.from);
			bool itemB = itemA && CheckItem(bagItems, eItemQuality.rare, ref ingredientToCraft.ItemB, eCompare.to);
			bool itemC = itemB && CheckItem(bagItems, eItemQuality.unique, ref ingredientToCraft.ItemC, eCompare.none);

			// Quest and socket items are excluded, all three items must agree on type and wType,
			// and both rare items must be without sockets, since their socket counts must add up
			// to zero.
			if (itemB && itemA && itemC
                && ingredientToCraft.ItemA.type != eItemType.quest 
                && ingredientToCraft.ItemA.type != eItemType.socket 
                && ingredientToCraft.ItemB.type != eItemType.quest
                && ingredientToCraft.ItemB.type != eItemType.socket
                && ingredientToCraft.ItemA.type == ingredientToCraft.ItemB.type
                && ingredientToCraft.ItemC.type == ingredientToCraft.ItemA.type
                && ingredientToCraft.ItemA.wType == ingredientToCraft.ItemB.wType
                && ingredientToCraft.ItemC.wType == ingredientToCraft.ItemA.wType
				&& (ingredientToCraft.ItemA.socketCount+ingredientToCraft.ItemB.socketCount) == 0)
				return true;
		}
		return false;
	}
	
	public override GUI_crafting.structRecipe DoRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft, item_control itemControl, GUI_crafting.structCraftScale[] craftScale)
	{
		GUI_crafting.structRecipe r = new GUI_crafting.structRecipe ();

		// A new ItemClass is built from the target rather than returning the ItemB reference.
		r.item = new ItemClass(ingredientToCraft.ItemB);
		// Properties are reset through item_control before the lists are emptied below.
		itemControl.ResetItemProperties(r.item);

		// Emptying these three lists removes every stat and socket contribution the target had, so
		// only the source's properties end up on the result.
		r.item.property.Clear();
		r.item.propertyFromSocket.Clear();
		r.item.insertedSocketItem.Clear();
        // Components are looked up again from the item type rather than kept from the target.
        r.item.component = itemControl.GetComponents(r.item.type);

		// Each source property is added as a new PropertyClassNew built from it, so editing the
		// result does not go through the source's property objects.
		foreach (PropertyClassNew p in ingredientToCraft.ItemA.property)
		{
			r.item.property.Add (new PropertyClassNew (p) );
		}
		// IdentifyItem is called with true once all copied properties are present.
		itemControl.IdentifyItem (r.item, true);

		// Flags the result for GUI_crafting to compare items.
		r.compareItems = true;
		
		return r;
	}
		
	/// <summary>
	/// Logs msg followed by the item's base damage, attack rating, elemental damages, attack speed
	/// and durability, then one line of components and one line of properties.
	/// </summary>
	void DebugShowItem(ItemClass item,string msg)
	{
		Debug.Log (msg);
		Debug.Log ("baseDamage: " + item.baseDamMin + " ," + item.baseDamMax);
		Debug.Log ("baseAttackRating: " + item.baseAttackRating);
		Debug.Log ("fireDamage: " + item.fireDamage + " ," + item.fireDamageMax);
		Debug.Log ("iceDamage: " + item.iceDamage + " ," + item.iceDamageMax);
		Debug.Log ("poisonDamage: " + item.poisonDamage);
		Debug.Log ("lightningDamage: " + item.lightningDamage + " ," + item.lightningDamageMax);
		Debug.Log ("magicDamage: " + item.magicDamage);
		Debug.Log ("baseAttSpeed: " + item.baseAttSpeed);
		Debug.Log ("baseMaxDurability: " + item.baseMaxDurability);
		
		string s = "components: ";
		// Each component adds ", type: value, value2"; the string therefore starts with
		// "components: , " when any exist.
		for (int i = 0; i < item.component.Count; i++) 
		{
			s += ", "+item.component[i].type.ToString()+": "+item.component[i].value+", " + item.component[i].value2;
		}
		Debug.Log (s);
		
		s = "props: ";
		for (int i = 0; i < item.property.Count; i++) 
		{
			// A property is labelled by its powerUpEffect if it has a chance on hit or strike,
			// otherwise by its first itemComponent, otherwise by its first totalComponent; a
			// property with none of these is left out of the line.
			if (item.property[i].chanceOnHit+item.property[i].chanceOnStrike > 0) 
			{
				s += ", "+item.property[i].powerUpEffect.ToString()+": "+item.property[i].value+", " + item.property[i].value2;
			}else if (item.property[i].itemComponent.Count > 0) {
				s += ", "+item.property[i].itemComponent[0].ToString()+": "+item.property[i].value+", " + item.property[i].value2;
			}else if (item.property[i].totalComponent.Count > 0) {
				s += ", "+item.property[i].totalComponent[0].ToString()+": "+item.property[i].value+", " + item.property[i].value2;
			} 
		}
		Debug.Log (s);
	}
}
