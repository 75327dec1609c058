/*
 * A recipe that takes one socketable bag item with no inserted socket items and a quality index
 * from 5 to 7, plus one gem. It builds a new item with the same type, level, weapon type and
 * handedness at a raised quality. It then sets the new item's socket count from the gem's quality.
 */
using System.Collections.Generic;

public class UpgradeWhiteAndAddSocketRecipe : CraftingRecipe
{
	public UpgradeWhiteAndAddSocketRecipe()
	{
	}

	public override bool CheckRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft)
	{
		if (bagItems.Count == 1 && ingredientToCraft.gemCount == 1 && bagItems[0].isSocketable && bagItems[0].insertedSocketItem.Count == 0 && (int)bagItems[0].quality >= 5 && (int)bagItems[0].quality <= 7)
		{
			return true;
		}
		return false;
	}

	public override GUI_crafting.structRecipe DoRecipe(List<ItemClass> bagItems, List<ItemClass>[,] gemItems, List<ItemClass>[] runeItems, IngredientToCraft ingredientToCraft, item_control itemControl, GUI_crafting.structCraftScale[] craftScale)
	{
		GUI_crafting.structRecipe structRecipe = default(GUI_crafting.structRecipe);
		ItemClass itemClass = bagItems[0];
		// Quality steps up: lowQ becomes normalQ, and normalQ or highQ becomes highQ; any other
		// quality falls back to lowQ.
		structRecipe.quality = eItemQuality.lowQ;
		if (itemClass.quality == eItemQuality.lowQ)
		{
			structRecipe.quality = eItemQuality.normalQ;
		}
		else if (itemClass.quality == eItemQuality.normalQ || itemClass.quality == eItemQuality.highQ)
		{
			structRecipe.quality = eItemQuality.highQ;
		}
		structRecipe.icon = itemClass.icon;
		structRecipe.invBig = itemClass.invBig;
		structRecipe.itemType = itemClass.type;
		structRecipe.qLvl = itemClass.qLvl;
		structRecipe.twoHand = itemClass.twoHand;
		structRecipe.weaponType = itemClass.wType;
		structRecipe.item = itemControl.GetItem(structRecipe.itemType, structRecipe.quality, structRecipe.qLvl, structRecipe.weaponType, structRecipe.twoHand, 0, false, eSocketType.gem, eSocketGemType.Amber, eSocketRuneType.Fehu, eSocketQuality.cracked);
		if (bagItems[0].isSocketable)
		{
			// Sockets are 2 plus the lowest gem quality index, capped at 4 on items that are not
			// invBig; for example, quality index 3 gives 5, which is cut to 4 unless the item is
			// invBig.
			structRecipe.item.socketCount = 2 + (int)ingredientToCraft.lowestQuality;
			if (!structRecipe.item.invBig && structRecipe.item.socketCount > 4)
			{
				structRecipe.item.socketCount = 4;
			}
		}
		return structRecipe;
	}
}
