/*
 * Drives the crafting window the way a player would: items are built through item_control, dropped
 * into the inventory bag, moved into the crafting grid with the craft-all control and crafted with
 * the craft button. The grid, the bag and the result are then checked. Every test starts its own
 * game with Hero.NewGame, opens crafting and inventory together and lets two frames pass so their
 * controls are drawn and clickable. Each test ends by requiring StandIn.errors to be empty. The
 * Gem, Rune and AssertGem helpers at the end build and check the socket items that most recipe
 * cases use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Crafting (GUI_crafting and its 13 recipes): the crafter in the hub opens the window, the
/// inventory's "craft all" moves the bag into the grid, the recipe check offers the result and
/// the craft button makes it.
/// </summary>
public class CraftingTests
{
    [Fact]
    public void TalkingToTheCrafterOpensCrafting()
    {
        // A fresh game per test, so no bag, grid or gold carries over from another test.
        Game_Control game = Hero.NewGame();
        Hero.ToHub(game);
        // Talking to the crafter must open both windows at once; the assertions below check that
        // crafting and inventory are both active.
        Hero.TalkTo("Crafter");
        Assert.True(Play.Find<GUI_crafting>().guiActive);
        Assert.True(Play.Find<GUI_Inventory>().guiActive);
        // Any error logged during the talk fails the test, even when both windows opened.
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void PressOutsideClosesCraftingAndGivesTheItemsBack()
    {
        Game_Control game = Hero.NewGame();
        Hero.ToHub(game);
        GUI_crafting crafting = Play.Find<GUI_crafting>();
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        // One cracked amber gem on its own matches no recipe, so the craft button must stay hidden
        // after craft-all.
        ItemClass gem = Gem(eSocketGemType.Amber, eSocketQuality.cracked);
        // Goes into the first bag slot; after craft-all that slot must be empty and the gem must
        // sit in grid slot 0.
        inventory.Drop2Bag(gem);
        // as the talk to the crafter does (Player_Control.StatesAndDamage.cs:31)
        game.setGUI(eGuiMode.crafting, true);
        game.setGUI(eGuiMode.inventory, true);
        // Two frames let both windows draw their controls before Play.Click looks for one by name.
        Play.Frames(2);
        Play.Click("texCraftAll");
        Assert.Same(gem, crafting.bag[0]);
        Assert.Null(inventory.bag[0][0]);
        // With no recipe matched, no control with the craft button's text is drawn.
        Assert.DoesNotContain(StandIn.controls, c => c.text == "texBtCraft");

        // a press outside both windows closes them, returns what is in the grid and saves
        string save = System.IO.Path.Combine(Application.persistentDataPath, game.playerName + ".hgp");
        // The save is deleted first so the File.Exists check below proves that closing the windows
        // wrote it.
        System.IO.File.Delete(save);
        StandIn.Click(Screen.width / 2, Screen.height / 2);
        // Play.Input lets the game handle the queued click before the windows are checked.
        Play.Input();
        Assert.False(crafting.guiActive);
        Assert.False(inventory.guiActive);
        // Grid slot 0 is emptied and the same gem object is back in the first bag slot, not a
        // copy.
        Assert.Null(crafting.bag[0]);
        Assert.Same(gem, inventory.bag[0][0]);
        Assert.True(System.IO.File.Exists(save));
        Assert.Empty(StandIn.errors);
    }

    /// <summary>Each recipe: its ingredients go from the bag into the grid, the craft button
    /// appears and makes the result, which is all the grid holds afterwards.</summary>
    [Theory]
    [InlineData("UpgradeGem")]
    [InlineData("UpgradeFlawlessGem")]
    [InlineData("UpgradeRandomGem3")]
    [InlineData("UpgradeRandomGem6")]
    [InlineData("UpgradeRandomItem")]
    [InlineData("AddSocketToMagicItem")]
    [InlineData("AddSocketToRareItem")]
    [InlineData("UpgradeWhiteAndAddSocket")]
    [InlineData("ClearSocketsFromItem")]
    [InlineData("UpgradeRune")]
    [InlineData("RemoveRuneFromItem")]
    [InlineData("CopyAllStatsRareItem")]
    [InlineData("CopyAllStatsMagicItem")]
    [InlineData("CopyOneStatsRareItem")]
    public void RecipeCraftsItsResult(string recipe)
    {
        // The switch fills input with the recipe's ingredients in bag order; a and b keep the
        // items whose identity or properties the result checks compare against.
        Game_Control game = Hero.NewGame();
        GUI_crafting crafting = Play.Find<GUI_crafting>();
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        item_control items = Play.Find<item_control>();
        List<ItemClass> input = new List<ItemClass>();
        ItemClass a = null, b = null;
        switch (recipe)
        {
            case "UpgradeGem":
                // Three cracked ambers; the check below expects one scratched amber, the next
                // quality up, of the same kind.
                for (int i = 0; i < 3; i++) input.Add(Gem(eSocketGemType.Amber, eSocketQuality.cracked));
                break;
            case "UpgradeFlawlessGem":
                for (int i = 0; i < 3; i++) input.Add(Gem(eSocketGemType.Amber, eSocketQuality.flawless));
                break;
            case "UpgradeRandomGem3":
                // Mixed kinds and qualities make the random upgrade; the expected result is a
                // cracked gem of unchecked kind.
                input.Add(Gem(eSocketGemType.Amber, eSocketQuality.cracked));
                input.Add(Gem(eSocketGemType.Serenity, eSocketQuality.cracked));
                input.Add(Gem(eSocketGemType.Skull, eSocketQuality.scratched));
                break;
            case "UpgradeRandomGem6":
                // Six gems: three scratched amber and three standard serenity; the expected result
                // is a standard gem.
                for (int i = 0; i < 3; i++) input.Add(Gem(eSocketGemType.Amber, eSocketQuality.scratched));
                for (int i = 0; i < 3; i++) input.Add(Gem(eSocketGemType.Serenity, eSocketQuality.standard));
                break;
            case "UpgradeRandomItem":
                // Three normal-quality level-1 helms; the gold check below also depends on their
                // sell prices.
                for (int i = 0; i < 3; i++) input.Add(items.GetItem(eItemType.helm, eItemQuality.normalQ, 1));
                break;
            case "AddSocketToMagicItem":
                // A set helm, the magic helm a and two flawless skulls; a itself must come out
                // with two sockets.
                input.Add(items.GetItem(eItemType.helm, eItemQuality.set, 1));
                input.Add(a = items.GetItem(eItemType.helm, eItemQuality.magic, 1));
                for (int i = 0; i < 2; i++) input.Add(Gem(eSocketGemType.Skull, eSocketQuality.flawless));
                break;
            case "AddSocketToRareItem":
                // A unique sword, the rare sword a and three flawless skulls; a itself must come
                // out with one socket.
                input.Add(items.GetItem(eItemType.melee, eItemQuality.unique, 1, eWeaponType.sword));
                input.Add(a = items.GetItem(eItemType.melee, eItemQuality.rare, 1, eWeaponType.sword));
                for (int i = 0; i < 3; i++) input.Add(Gem(eSocketGemType.Skull, eSocketQuality.flawless));
                break;
            case "UpgradeWhiteAndAddSocket":
                // A normal helm a with one cracked amber must give a new high-quality helm of the
                // same base with two empty sockets.
                input.Add(a = items.GetItem(eItemType.helm, eItemQuality.normalQ, 1));
                input.Add(Gem(eSocketGemType.Amber, eSocketQuality.cracked));
                break;
            case "ClearSocketsFromItem":
                a = items.GetItem(eItemType.melee, eItemQuality.highQ, 1, eWeaponType.sword);
                // Two sockets are set directly so the Fehu rune has room to be inserted.
                a.socketCount = 2;
                items.AddSocketItem(a, Rune(eSocketRuneType.Fehu));
                // Inserting the rune must move attackRating off baseAttackRating, so the equality
                // checked after clearing proves the rune's effect was removed.
                Assert.NotEqual(a.baseAttackRating, a.attackRating);
                input.Add(a);
                for (int i = 0; i < 3; i++) input.Add(Gem(eSocketGemType.Skull, eSocketQuality.flawless));
                break;
            case "UpgradeRune":
                for (int i = 0; i < 3; i++) input.Add(Rune(eSocketRuneType.Ihwa));
                break;
            case "RemoveRuneFromItem":
                // A high-quality sword holding an Ansuz and a Fehu rune, plus three Ehwaz runes;
                // the expected result is the Ansuz rune.
                a = items.GetItem(eItemType.melee, eItemQuality.highQ, 1, eWeaponType.sword);
                a.socketCount = 2;
                items.AddSocketItem(a, Rune(eSocketRuneType.Ansuz));
                items.AddSocketItem(a, Rune(eSocketRuneType.Fehu));
                input.Add(a);
                for (int i = 0; i < 3; i++) input.Add(Rune(eSocketRuneType.Ehwaz));
                break;
            case "CopyAllStatsRareItem":
                // Two rare swords a and b, a unique sword, a flawless skull and a Tiwaz rune; a
                // supplies the properties and b the base.
                input.Add(a = items.GetItem(eItemType.melee, eItemQuality.rare, 1, eWeaponType.sword));
                input.Add(b = items.GetItem(eItemType.melee, eItemQuality.rare, 1, eWeaponType.sword));
                input.Add(items.GetItem(eItemType.melee, eItemQuality.unique, 1, eWeaponType.sword));
                input.Add(Gem(eSocketGemType.Skull, eSocketQuality.flawless));
                input.Add(Rune(eSocketRuneType.Tiwaz));
                break;
            case "CopyAllStatsMagicItem":
                input.Add(a = items.GetItem(eItemType.helm, eItemQuality.magic, 1));
                input.Add(b = items.GetItem(eItemType.helm, eItemQuality.magic, 1));
                input.Add(items.GetItem(eItemType.helm, eItemQuality.set, 1));
                input.Add(Gem(eSocketGemType.Skull, eSocketQuality.flawless));
                input.Add(Rune(eSocketRuneType.Tiwaz));
                break;
            case "CopyOneStatsRareItem":
                input.Add(a = items.GetItem(eItemType.melee, eItemQuality.rare, 1, eWeaponType.sword));
                input.Add(b = items.GetItem(eItemType.melee, eItemQuality.rare, 1, eWeaponType.sword));
                input.Add(Gem(eSocketGemType.Serenity, eSocketQuality.flawless));
                input.Add(Rune(eSocketRuneType.Ansuz));
                break;
        }
        // Drop2Bag returns false when the item is not placed, which would leave the recipe short
        // of ingredients.
        foreach (ItemClass item in input) Assert.True(inventory.Drop2Bag(item));
        // Gold is read before crafting so the refund can be checked against it.
        int gold = inventory.gold;
        int refund = 0;
        // Only the random-item upgrade refunds gold: 10% of each item's sell price, truncated per
        // item. Example: a sell price of 57 gives (int)5.7 = 5, so three such helms give 15.
        if (recipe == "UpgradeRandomItem")
            foreach (ItemClass item in input) refund += (int)(item.priceSell * 0.1f);

        game.setGUI(eGuiMode.crafting, true);
        game.setGUI(eGuiMode.inventory, true);
        Play.Frames(2);
        // Errors are checked after craft-all and again after craft, so a failure points to the
        // step that logged it.
        Play.Click("texCraftAll");
        Assert.Empty(StandIn.errors);
        Play.Click("texBtCraft");
        Assert.Empty(StandIn.errors);

        // the grid holds the result only, in the middle slot
        ItemClass result = crafting.bag[7];
        Assert.NotNull(result);
        // Every slot except 7 must be empty; for a big result slot 2 is exempt, since the
        // assertion lets it be occupied.
        for (int i = 0; i < crafting.bag.Length; i++)
            if (i != 7 && !(result.invBig && i == 2)) Assert.Null(crafting.bag[i]);
        // Every ingredient, including a and b, must be gone from the bag: used up, or moved into
        // the grid as the result.
        foreach (ItemClass item in input) Assert.DoesNotContain(item, Hero.BagItems(inventory));

        switch (recipe)
        {
            case "UpgradeGem":
                // Three cracked give scratched, and the amber kind is kept.
                AssertGem(result, eSocketQuality.scratched);
                Assert.Equal(eSocketGemType.Amber, result.gemType);
                break;
            case "UpgradeFlawlessGem":
                AssertGem(result, eSocketQuality.perfect);
                break;
            case "UpgradeRandomGem3":
                AssertGem(result, eSocketQuality.cracked);
                break;
            case "UpgradeRandomGem6":
                AssertGem(result, eSocketQuality.standard);
                break;
            case "UpgradeRandomItem":
                Assert.Equal(eItemType.helm, result.type);
                // Compares enum ordinals, so it passes only when the quality is declared between
                // rare and lowQ inclusive.
                Assert.InRange((int)result.quality, (int)eItemQuality.rare, (int)eItemQuality.lowQ);
                // The new item must be at full durability.
                Assert.Equal(result.maxDurability, result.durability);
                // Gold must rise by exactly the refund summed above, with nothing else added.
                Assert.Equal(gold + refund, inventory.gold);
                break;
            case "AddSocketToMagicItem":
                // Assert.Same: the socket is added to the magic helm object itself, not to a copy.
                Assert.Same(a, result);
                Assert.Equal(2, result.socketCount);
                break;
            case "AddSocketToRareItem":
                Assert.Same(a, result);
                Assert.Equal(1, result.socketCount);
                break;
            case "UpgradeWhiteAndAddSocket":
                // A new object, yet with a's base (key_nameID), upgraded quality and two sockets
                // that are still empty.
                Assert.NotSame(a, result);
                Assert.Equal(a.key_nameID, result.key_nameID);
                Assert.Equal(eItemQuality.highQ, result.quality);
                Assert.Equal(2, result.socketCount);
                Assert.Empty(result.insertedSocketItem);
                break;
            case "ClearSocketsFromItem":
                // The same sword keeps its two sockets while its inserted runes and their
                // properties are removed.
                Assert.Same(a, result);
                Assert.Equal(2, result.socketCount);
                Assert.Empty(result.insertedSocketItem);
                Assert.Empty(result.propertyFromSocket);
                // Compared to three decimal places, which allows small floating-point differences
                // after the rune bonus is removed.
                Assert.Equal(result.baseAttackRating, result.attackRating, 3);
                break;
            case "UpgradeRune":
                Assert.Equal(eItemType.socket, result.type);
                Assert.Equal(eSocketType.rune, result.socketType);
                // Three Ihwa runes must give a Fehu rune.
                Assert.Equal(eSocketRuneType.Fehu, result.runeType);
                break;
            case "RemoveRuneFromItem":
                // the highest rune inserted comes back as an item of its own
                Assert.Equal(eSocketType.rune, result.socketType);
                Assert.Equal(eSocketRuneType.Ansuz, result.runeType);
                break;
            case "CopyAllStatsRareItem":
            case "CopyAllStatsMagicItem":
                // a new item of the second one's base with copies of the first one's properties
                Assert.NotSame(a, result);
                Assert.NotSame(b, result);
                Assert.Equal(b.key_nameID, result.key_nameID);
                Assert.Equal(b.quality, result.quality);
                // The copy must come out identified.
                Assert.True(result.identified);
                Assert.Equal(a.property.Count, result.property.Count);
                for (int i = 0; i < a.property.Count; i++)
                {
                    // Each property must be a separate object with equal description and value, so
                    // the result shares no property instance with a.
                    Assert.NotSame(a.property[i], result.property[i]);
                    Assert.Equal(a.property[i].key_description, result.property[i].key_description);
                    Assert.Equal(a.property[i].value, result.property[i].value);
                }
                // Raising the result's first value by 7 must leave a's unchanged, which proves the
                // copies are independent. This needs a to have at least one property, or index 0
                // throws.
                int before = a.property[0].value;
                result.property[0].value += 7;
                Assert.Equal(before, a.property[0].value);
                break;
            case "CopyOneStatsRareItem":
                // the second one's properties, one of them replaced by one of the first one's
                Assert.NotSame(b, result);
                Assert.Equal(b.property.Count, result.property.Count);
                int changed = 0;
                for (int i = 0; i < b.property.Count; i++)
                {
                    // Every property of the result must be a new object, even the ones that match
                    // b's.
                    Assert.NotSame(b.property[i], result.property[i]);
                    // A slot equal to b's in both description and value counts as unchanged.
                    if (result.property[i].key_description == b.property[i].key_description && result.property[i].value == b.property[i].value) continue;
                    changed++;
                    // A changed slot must equal some property of a, matched by description and
                    // value.
                    Assert.Contains(a.property, p => p.key_description == result.property[i].key_description && p.value == result.property[i].value);
                }
                // Zero is allowed as well as one, since a copied property that equals b's own
                // leaves no slot changed.
                Assert.InRange(changed, 0, 1);
                break;
        }
    }

    static ItemClass Gem(eSocketGemType type, eSocketQuality quality)
    {
        // A level-1, normal-quality gem socket item of the given kind and quality, built through
        // the scene's item_control.
        return Play.Find<item_control>().GetItem(eItemType.socket, eItemQuality.normalQ, 1, eWeaponType.all, false, 0, false, eSocketType.gem, type, eSocketRuneType.Fehu, quality);
    }

    static ItemClass Rune(eSocketRuneType type)
    {
        // A level-1, normal-quality rune socket item of the given rune kind.
        return Play.Find<item_control>().GetItem(eItemType.socket, eItemQuality.normalQ, 1, eWeaponType.all, false, 0, false, eSocketType.rune, eSocketGemType.Amber, type);
    }

    static void AssertGem(ItemClass item, eSocketQuality quality)
    {
        // Checks only that the item is a gem socket item of the given quality; the gem kind is
        // left to the caller.
        Assert.Equal(eItemType.socket, item.type);
        Assert.Equal(eSocketType.gem, item.socketType);
        Assert.Equal(quality, item.socketQuality);
    }
}
