/*
 * Drives the hub merchants and the stash through simulated clicks, drags and holds, then checks
 * gold, where items end up and which controls are drawn. Each test starts a new game and moves to
 * the hub. OpenStore then does what talking to an NPC does: it calls GUI_merchant.OpenStore with
 * the player's level and switches the GUI mode to merchant. StoreItems reads the stock back from
 * what the screen drew, so it only means something while a store is open and has drawn.
 * Hero.LeftSlot addresses the merchant or stash grid and Hero.BagSlot the inventory bag. Most
 * tests end by requiring StandIn.errors to be empty, so any logged error fails them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The merchants of the hub (GUI_merchant: restock, buy, sell, gamble, identify, repair, fill
/// potion) and the stash (GUI_stash), with the inventory beside them.
/// </summary>
public class MerchantStashTests
{
    // ---------------- merchant ----------------

    [Fact]
    public void TalkingToTheSmithOpensHisStore()
    {
        Game_Control game = Hero.NewGame();
        Hero.ToHub(game);
        // This test goes through the talk path rather than the OpenStore helper, so it covers how
        // the NPC interaction reaches the store.
        Hero.TalkTo("Smith");
        Assert.True(Play.Find<GUI_merchant>().guiActive);
        Assert.NotEmpty(StoreItems());
    }

    [Fact]
    public void StoreRestocksFromItsTreasureClassesAndBuyingCostsThePrice()
    {
        Game_Control game = Hero.NewGame();
        Hero.ToHub(game);
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        Player_Control player = Play.Find<Player_Control>();
        OpenStore("Smith");
        Assert.True(inventory.guiActive);

        // identified, at full durability, never low quality
        List<ItemClass> stock = StoreItems();
        // The stock must not be empty, or the loop below would pass without checking anything.
        Assert.NotEmpty(stock);
        foreach (ItemClass item in stock)
        {
            Assert.True(item.identified);
            Assert.NotEqual(eItemQuality.lowQ, item.quality);
            Assert.Equal(item.maxDurability, item.durability);
            // Gold counts as an allowed stock entry next to the gear types.
            Assert.Contains(item.type, new[] { eItemType.melee, eItemType.ranged, eItemType.armor, eItemType.helm, eItemType.shield, eItemType.gloves, eItemType.boots, eItemType.gold });
        }
        // Also checked on screen: no frame texture whose name ends in the low-quality index in
        // brackets is drawn. Only controls that start within the first five box widths from the
        // left are considered.
        Assert.DoesNotContain(StandIn.controls, c => c.text.StartsWith("texSlotType") && c.text.EndsWith("[" + (int)eItemQuality.lowQ + "]") && c.rect.x < 5 * Hero.Box);

        // reopened at the same level the stock stays; a level up restocks
        CloseStore();
        OpenStore("Smith");
        // At the same level the reopened store must list the same items in the same order.
        Assert.Equal(stock, StoreItems());
        CloseStore();
        // Only the player's level changes between the two openings, so the different stock comes
        // from the level rise.
        player.lvl++;
        OpenStore("Smith");
        Assert.NotEqual(stock, StoreItems());

        // buy: drag the first item into the inventory bag
        inventory.gold = 100000;
        ItemClass bought = StoreItems()[0];
        // The buy price is scaled by barter and truncated by the int cast. For example, priceBuy
        // 250 with barter 0.9 gives 225.
        int price = (int)(bought.priceBuy * player.barter);
        // Dragging from the first store slot onto the third bag slot is the purchase.
        Hero.Drag(Hero.LeftSlot(0), Hero.BagSlot(2));
        Assert.Equal(100000 - price, inventory.gold);
        Assert.Contains(bought, Hero.BagItems(inventory));
        Assert.DoesNotContain(bought, StoreItems());
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void NotEnoughGoldPutsTheItemBack()
    {
        Game_Control game = Hero.NewGame();
        Hero.ToHub(game);
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        OpenStore("Smith");
        // With no gold at all, any price is out of reach.
        inventory.gold = 0;
        ItemClass first = StoreItems()[0];
        Hero.Drag(Hero.LeftSlot(0), Hero.BagSlot(2));
        // Gold stays at zero, so nothing was charged and it did not go negative.
        Assert.Equal(0, inventory.gold);
        Assert.DoesNotContain(first, Hero.BagItems(inventory));
        Assert.Contains(first, StoreItems());
    }

    [Fact]
    public void SellingPaysTheSellPriceAndBuyingBackCostsTheSame()
    {
        Game_Control game = Hero.NewGame();
        Hero.ToHub(game);
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        item_control items = Play.Find<item_control>();
        ItemClass helm = items.GetItem(eItemType.helm, eItemQuality.magic, 1);
        // The first drop at level 5 from the first rareMelee treasure class is used, and the test
        // requires it to be unidentified.
        ItemClass unknown = items.ItemDrop(items.treasureType[(int)eLootType.rareMelee][0], 5)[0];
        Assert.False(unknown.identified);
        inventory.Drop2Bag(helm);
        inventory.Drop2Bag(unknown);
        OpenStore("Smith");
        int gold = inventory.gold;

        // an identified item sells for its price, an unknown one for its unidentified price
        Hero.Drag(Hero.BagSlot(0), Hero.LeftSlot(20));
        Assert.Equal(gold + helm.priceSell, inventory.gold);
        Assert.True(helm.resold);
        // After a resale the buy price equals the sell price, and the resold flag is set.
        Assert.Equal(helm.priceSell, helm.priceBuy);
        Assert.Contains(helm, StoreItems());
        Hero.Drag(Hero.BagSlot(1), Hero.LeftSlot(20));
        // The unknown item adds its unidentified price on top of the helm's sell price.
        Assert.Equal(gold + helm.priceSell + unknown.priceUnidentified, inventory.gold);

        // bought back at the price paid for it: no barter on resold items
        gold = inventory.gold;
        List<ItemClass> stock = StoreItems();
        // The resold helm's position in the store is looked up, because it is not at a fixed slot.
        int slot = Hero.StoreSlot(Play.Find<GUI_merchant>(), helm);
        Hero.Drag(Hero.LeftSlot(slot), Hero.BagSlot(5));
        // Exactly priceSell is charged, with no barter factor.
        Assert.Equal(gold - helm.priceSell, inventory.gold);
        Assert.Contains(helm, Hero.BagItems(inventory));
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void SellAllSellsEveryBag()
    {
        Game_Control game = Hero.NewGame();
        Hero.ToHub(game);
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        item_control items = Play.Find<item_control>();
        int worth = 0;
        // Twenty rings go in, and each Drop2Bag must succeed, so the bags must hold at least
        // twenty items.
        for (int i = 0; i < 20; i++)
        {
            ItemClass ring = items.GetItem(eItemType.ring, eItemQuality.normalQ, 1);
            // The worth is summed as each ring is made, which gives the expected gold for the
            // sell-all.
            worth += ring.priceSell;
            Assert.True(inventory.Drop2Bag(ring));
        }
        OpenStore("Smith");
        int gold = inventory.gold;
        // Controls are clicked by their texture name.
        Play.Click("texSellAll");
        Assert.Empty(Hero.BagItems(inventory));
        Assert.Equal(gold + worth, inventory.gold);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void GamblerSellsUnknownItemsAtTheGamblersPrice()
    {
        Game_Control game = Hero.NewGame();
        Hero.ToHub(game);
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        Player_Control player = Play.Find<Player_Control>();
        // the gambler restocks as the player's level rises, until an item with affixes is there
        ItemClass unknown = null;
        // Tries levels 1 to 39, reopening the gambler each time, and stops as soon as an
        // unidentified item is in stock. The store is only closed when none was found, so the
        // found store stays open for the purchase.
        for (int lvl = 1; lvl < 40 && unknown == null; lvl++)
        {
            player.lvl = lvl;
            OpenStore("Gambler");
            foreach (ItemClass item in StoreItems()) if (!item.identified) unknown = item;
            if (unknown == null) CloseStore();
        }
        Assert.NotNull(unknown);
        // A non-empty property list means the unknown item carries affixes.
        Assert.NotEmpty(unknown.property);
        Assert.Contains(StandIn.controls, c => c.text == "texUnknown");

        inventory.gold = 100000;
        // Gambled items cost the gambler's price scaled by barter, not the buy price.
        int price = (int)(unknown.priceGambler * player.barter);
        Hero.Drag(Hero.LeftSlot(Hero.StoreSlot(Play.Find<GUI_merchant>(), unknown)), Hero.BagSlot(2));
        Assert.Equal(100000 - price, inventory.gold);
        // Buying from the gambler identifies the item.
        Assert.True(unknown.identified);
        Assert.Contains(unknown, Hero.BagItems(inventory));
        Assert.Empty(StandIn.errors);
    }

    /// <summary>An identified item at the gambler costs its buy price: the grid greys it and
    /// the item info shows that price when the hero can't pay it.</summary>
    [Fact]
    public void GamblerShowsTheBuyPriceOfAnIdentifiedItem()
    {
        Game_Control game = Hero.NewGame();
        Hero.ToHub(game);
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        GUI_merchant gambler = Play.Find<GUI_merchant>();
        OpenStore("Gambler");
        // Picks an identified item whose gambler price is below its buy price, so the two prices
        // can be told apart in what is charged and shown.
        ItemClass known = StoreItems().Find(item => item.identified && item.priceGambler < item.priceBuy);
        Assert.NotNull(known);
        int price = (int)(known.priceBuy * Play.Find<Player_Control>().barter);
        // One gold short of the barter-scaled buy price.
        inventory.gold = price - 1;
        Vector2 slot = Hero.LeftSlot(Hero.StoreSlot(gambler, known));

        // A disabled texture, small or big, must be drawn over that slot's rectangle.
        Assert.Contains(StandIn.controls, c => (c.text == gambler.texDisabled.name || c.text == gambler.texDisabledBig.name) && c.rect.Contains(slot));
        // The price is formatted with group separators and sits just before a closing color tag in
        // the item info.
        Assert.Contains(StandIn.controls, c => c.text.Contains(">" + price.ToString("n0") + "</color>"));
        inventory.gold = price;
        Hero.Drag(slot, Hero.BagSlot(2));
        // Paying exactly the buy price leaves zero, which shows the buy price and not the gambler
        // price was charged.
        Assert.Equal(0, inventory.gold);
        Assert.Contains(known, Hero.BagItems(inventory));
    }

    [Fact]
    public void IdentifierIdentifiesAllForTheCostOfEach()
    {
        Game_Control game = Hero.NewGame();
        Hero.ToHub(game);
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        GUI_merchant merchant = Play.Find<GUI_merchant>();
        item_control items = Play.Find<item_control>();
        List<ItemClass> unknown = new List<ItemClass>();
        for (int i = 0; i < 2; i++)
        {
            // Two unidentified drops go into the bag.
            unknown.Add(items.ItemDrop(items.treasureType[(int)eLootType.rareMelee][0], 5)[0]);
            inventory.Drop2Bag(unknown[i]);
        }
        inventory.gold = 1000;
        OpenStore("Sage");
        // The cost of identifying one item depends on the current arcade difficulty.
        int cost = merchant.identifyCostOne[(int)game.arcade.difficulty];
        // The label shows the total for both items, twice the single cost.
        Assert.Contains(StandIn.controls, c => c.kind == "Label" && c.text == (2 * cost).ToString());

        Play.Click("texIdentifyAll");
        Assert.All(unknown, i => Assert.True(i.identified));
        Assert.Equal(1000 - 2 * cost, inventory.gold);
        // No item is left to identify.
        Assert.Equal(0, inventory.GetCountIdentify());
        // The identify-all button is no longer drawn once nothing is left.
        Assert.DoesNotContain(StandIn.controls, c => c.text == "texIdentifyAll");
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void BlacksmithRepairsAllWornGearForItsMissingDurability()
    {
        Game_Control game = Hero.NewGame();
        Hero.ToHub(game);
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        GUI_merchant merchant = Play.Find<GUI_merchant>();
        ItemClass melee = inventory.body[(int)eInvBodyItem.melee];
        ItemClass ranged = inventory.body[(int)eInvBodyItem.ranged];
        melee.durability = melee.maxDurability - 10;
        ranged.durability = ranged.maxDurability - 5;
        // The cost is the missing points times each item's per-point cost. For example, per-point
        // costs of 3 and 2 give 10×3 + 5×2 = 40.
        int cost = 10 * merchant.GetRepairCostPerDurability(melee) + 5 * merchant.GetRepairCostPerDurability(ranged);
        inventory.gold = 10000;
        OpenStore("Smith");

        Play.Click("texRepairAll");
        Assert.Equal(melee.maxDurability, melee.durability);
        Assert.Equal(ranged.maxDurability, ranged.durability);
        Assert.Equal(10000 - cost, inventory.gold);
        // The repair-all button is gone once nothing is worn.
        Assert.DoesNotContain(StandIn.controls, c => c.text == "texRepairAll");
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void RepairModeRepairsTheItemHeld()
    {
        Game_Control game = Hero.NewGame();
        Hero.ToHub(game);
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        GUI_merchant merchant = Play.Find<GUI_merchant>();
        ItemClass melee = inventory.body[(int)eInvBodyItem.melee];
        melee.durability = melee.maxDurability - 4;
        inventory.gold = 10000;
        OpenStore("Smith");
        // This click switches the inventory into repair mode.
        Play.Click("texRepair");
        Assert.True(inventory.repairMode);
        // A hold longer than mouseDownDurationForCompare on the melee body slot is what repairs
        // the item in this mode.
        Hero.Hold(Hero.BodySlot(inventory.posMelee), game.mouseDownDurationForCompare + 0.1f);
        Assert.Equal(melee.maxDurability, melee.durability);
        // Four missing points are paid at the melee item's per-point cost.
        Assert.Equal(10000 - 4 * merchant.GetRepairCostPerDurability(melee), inventory.gold);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void HealerHealsAndFillsThePotion()
    {
        Game_Control game = Hero.NewGame();
        Hero.ToHub(game);
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        Player_Control player = Play.Find<Player_Control>();
        player.life = 1;
        player.potion.life = 0;
        inventory.gold = 10000;
        OpenStore("Healer");
        // Opening the healer restores full life before any click.
        Assert.Equal(player.lifeMax, player.life);

        Play.Click("texFillPotion");
        Assert.Equal(player.potion.lifeMax, player.potion.life);
        // Only that some gold was paid is checked, not the amount.
        Assert.True(inventory.gold < 10000);
        Assert.DoesNotContain(StandIn.controls, c => c.text == "texFillPotion");
        Assert.Empty(StandIn.errors);
    }

    // ---------------- stash ----------------

    [Fact]
    public void StashTakesItemsInAndOutAndIsSavedOnClose()
    {
        Game_Control game = Hero.NewGame();
        Hero.ToHub(game);
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        GUI_stash stash = Play.Find<GUI_stash>();
        item_control items = Play.Find<item_control>();
        ItemClass ring = items.GetItem(eItemType.ring, eItemQuality.normalQ, 1);
        ItemClass helm = items.GetItem(eItemType.helm, eItemQuality.normalQ, 1);
        ItemClass armor = items.GetItem(eItemType.armor, eItemQuality.normalQ, 1);
        inventory.Drop2Bag(ring);
        inventory.Drop2Bag(helm);
        inventory.Drop2Bag(armor);

        // the stash in the hub is a trigger the player walks to
        Hero.GoTo(eTriggerType.stash);
        Assert.True(stash.guiActive);
        Assert.True(inventory.guiActive);
        // one page only: no bag switch without VIP
        Assert.DoesNotContain(StandIn.controls, c => c.text.StartsWith("texBagNumber"));

        // drag in and back out
        Hero.Drag(Hero.BagSlot(0), Hero.LeftSlot(6));
        // The stash has a list of slots for each page, and page 0 is the only one in use here.
        Assert.Same(ring, stash.bag[0][6]);
        Assert.DoesNotContain(ring, Hero.BagItems(inventory));
        Hero.Drag(Hero.LeftSlot(6), Hero.BagSlot(14));
        Assert.Null(stash.bag[0][6]);
        // The ring lands in slot 14 of the inventory's current bag.
        Assert.Same(ring, inventory.bag[inventory.bagNumber][14]);

        // shift all moves the whole inventory in; a big item takes two slots
        Play.Click("texShiftAll");
        Assert.Empty(Hero.BagItems(inventory));
        // A copy of page 0, so IndexOf finds the armor's first slot.
        List<ItemClass> inStash = new List<ItemClass>(stash.bag[0]);
        Assert.Contains(ring, inStash);
        Assert.Contains(helm, inStash);
        int armorAt = inStash.IndexOf(armor);
        // The big armor holds the same reference in its first slot and in the slot five places
        // further on.
        Assert.Same(armor, stash.bag[0][armorAt + 5]);

        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void ClosingTheStashSavesIt()
    {
        Game_Control game = Hero.NewGame();
        Hero.ToHub(game);
        GUI_stash stash = Play.Find<GUI_stash>();
        ItemClass ring = Play.Find<item_control>().GetItem(eItemType.ring, eItemQuality.normalQ, 1);
        ItemClass armor = Play.Find<item_control>().GetItem(eItemType.armor, eItemQuality.normalQ, 1);
        Hero.GoTo(eTriggerType.stash);
        Assert.True(stash.Drop2Bag(ring, Hero.LeftSlot(3)));
        Assert.True(stash.Drop2Bag(armor, Hero.LeftSlot(4)));

        // a press outside closes it and saves the stash
        string file = Path.Combine(Application.persistentDataPath, "StashData.hgd");
        File.Delete(file);
        // A press at the screen centre, then one input step to process it.
        StandIn.Click(Screen.width / 2, Screen.height / 2);
        Play.Input();
        Assert.False(stash.guiActive);
        Assert.True(File.Exists(file));

        // what is read back is a new item of the same kind, in the same slot
        stash.bag[0][3] = null;
        Assert.True(Play.Find<GUI_GameSettings>().LoadStash());
        // Loading builds new items rather than reusing the objects that were saved.
        Assert.NotSame(ring, stash.bag[0][3]);
        Assert.Equal(ring.key_nameID, stash.bag[0][3].key_nameID);
        Assert.Equal(ring.priceSell, stash.bag[0][3].priceSell);
        Assert.Equal("item.Jerkin", stash.bag[0][4].key_nameID);
        // The loaded armor again spans slots 4 and 9 as one shared reference.
        Assert.Same(stash.bag[0][4], stash.bag[0][9]);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void SocketItemDroppedOnAStashItemGoesIntoItsSocket()
    {
        Game_Control game = Hero.NewGame();
        Hero.ToHub(game);
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        GUI_stash stash = Play.Find<GUI_stash>();
        item_control items = Play.Find<item_control>();
        ItemClass helm = items.GetItem(eItemType.helm, eItemQuality.normalQ, 1);
        // One socket makes the helm able to take exactly one socket item.
        helm.socketCount = 1;
        ItemClass gem = items.GetItem(eItemType.socket, eItemQuality.normalQ, 1, eWeaponType.all, false, 0, false, eSocketType.gem);
        Assert.True(stash.Drop2Bag(helm, Hero.LeftSlot(0)));
        inventory.Drop2Bag(gem);
        Hero.GoTo(eTriggerType.stash);

        // Dropping the gem from the bag onto the stash slot holding the helm inserts it instead of
        // placing it.
        Hero.Drag(Hero.BagSlot(0), Hero.LeftSlot(0));
        Assert.Single(helm.insertedSocketItem);
        Assert.Empty(Hero.BagItems(inventory));
        // With its single socket filled, the helm takes no more socket items.
        Assert.False(helm.canAddSocketItem);
        Assert.Empty(StandIn.errors);
    }

    // ---------------- helpers ----------------

    /// <summary>Opens a hub merchant's store as the talk to him does (Player_Control.StatesAndDamage.cs:23-29).</summary>
    static void OpenStore(string npcName)
    {
        NPC npc = null;
        // Keeps the last NPC whose nameID matches, and fails below if none does.
        foreach (NPC n in UnityEngine.Object.FindObjectsOfType<NPC>())
            if (n.nameID == npcName) npc = n;
        Assert.NotNull(npc);
        GUI_merchant merchant = Play.Find<GUI_merchant>();
        merchant.OpenStore(npc, Play.Find<Player_Control>().lvl);
        merchant.waitMouseUp = true;
        Play.Find<Game_Control>().setGUI(eGuiMode.merchant, true);
        // Three frames let the store and inventory draw before the caller reads the screen.
        Play.Frames(3);
        Assert.True(merchant.guiActive);
    }

    /// <summary>A press outside the windows closes the store (GUI_merchant.cs:581).</summary>
    static void CloseStore()
    {
        // A press near the bottom centre of the screen, outside the windows.
        StandIn.Click(Screen.width / 2, Screen.height - 10);
        Play.Input();
        Assert.False(Play.Find<GUI_merchant>().guiActive);
    }

    /// <summary>The items of the open store's page, in slot order, from the screen: each slot
    /// draws the item's frame and then its icon; the item is looked up through Hero.StoreSlot.</summary>
    static List<ItemClass> StoreItems()
    {
        // Slot order comes from Hero.StoreItems, so index 0 matches Hero.LeftSlot(0).
        return Hero.StoreItems(Play.Find<GUI_merchant>());
    }
}
