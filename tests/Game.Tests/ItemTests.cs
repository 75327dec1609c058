using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The item jobs in the game scene, as the program joins them: item_control makes the items,
/// floorLoot and trade_control carry drops to the loot window, GUI_Inventory and Player_Control
/// wear them, GUI_target shows the enemy attacked.
/// </summary>
public class ItemTests
{
    // ---------------- item generation ----------------

    [Fact]
    public void UniqueDropsOnceThenFallsToSetAndRare()
    {
        Hero.NewGame();
        item_control items = Play.Find<item_control>();

        ItemClass unique = items.GetItem(eItemType.melee, eItemQuality.unique, 5, eWeaponType.sword);
        Assert.Equal(eItemQuality.unique, unique.quality);
        Assert.Equal("item.EmberBlade", unique.key_nameID);
        Assert.Equal(3, unique.property.Count);
        Assert.True(unique.identified);
        Assert.True(unique.fireDamage >= 3 && unique.fireDamageMax <= 8 && unique.fireDamageMax > 0);
        Assert.Equal(unique.maxDurability, unique.durability);

        // the same unique again: no sword set exists, so the roll ends as a rare sword
        ItemClass again = items.GetItem(eItemType.melee, eItemQuality.unique, 5, eWeaponType.sword);
        Assert.Equal(eItemQuality.rare, again.quality);
        Assert.Equal(eWeaponType.sword, again.wType);
        Assert.NotEmpty(again.property);

        // no unique helm: a unique roll gives the set helm once, then a rare one
        ItemClass set = items.GetItem(eItemType.helm, eItemQuality.unique, 5);
        Assert.Equal(eItemQuality.set, set.quality);
        Assert.Equal("item.HuntersCap", set.key_nameID);
        Assert.NotNull(set.setData);
        Assert.Equal(eItemQuality.rare, items.GetItem(eItemType.helm, eItemQuality.set, 5).quality);

        // a set base without fixed properties drops with none
        Resources.Load<BaseItemClass>("Data/SetItem/HuntersGrip").tempProp.Clear();
        ItemClass grip = items.GetItem(eItemType.gloves, eItemQuality.set, 5);
        Assert.Equal("item.HuntersGrip", grip.key_nameID);
        Assert.Empty(grip.property);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void SocketsArePerQualityAndCappedByMonsterLevel()
    {
        Hero.NewGame();
        item_control items = Play.Find<item_control>();
        for (int i = 0; i < 60; i++)
        {
            // a small item below monster level 15 gets at most one socket, a big one at most two
            Assert.InRange(items.GetItem(eItemType.helm, eItemQuality.normalQ, 1, eWeaponType.all, false, 10).socketCount, 0, 1);
            ItemClass big = items.GetItem(eItemType.armor, eItemQuality.highQ, 1, eWeaponType.all, false, 10);
            Assert.True(big.invBig);
            Assert.InRange(big.socketCount, 0, 2);
            // magic and rare items roll none; rings never have any
            Assert.Equal(0, items.GetItem(eItemType.helm, eItemQuality.magic, 1, eWeaponType.all, false, 50).socketCount);
            Assert.Equal(0, items.GetItem(eItemType.ring, eItemQuality.normalQ, 1, eWeaponType.all, false, 50).socketCount);
        }
    }

    [Fact]
    public void PricesFollowQualityLevelAndProperties()
    {
        Hero.NewGame();
        item_control items = Play.Find<item_control>();
        for (int i = 0; i < 20; i++)
        {
            // the base is the highest level one at or below the level asked for
            ItemClass magic = items.GetItem(eItemType.armor, eItemQuality.magic, 10, eWeaponType.all, false, 10, true);
            ItemClass plain = items.GetItem(eItemType.armor, eItemQuality.normalQ, 10);
            ItemClass low = items.GetItem(eItemType.armor, eItemQuality.normalQ, 3);
            Assert.Equal("item.RingMail", magic.key_nameID);
            Assert.Equal("item.Jerkin", low.key_nameID);
            foreach (ItemClass item in new[] { magic, plain, low })
            {
                Assert.Equal(0, item.priceSell % 10);
                Assert.Equal(0, item.priceUnidentified % 10);
                Assert.Equal(RoundUp10((int)(item.priceSell * items.merchantCharge)), item.priceBuy);
            }
            // the price grows with quality and level; affixes add to it once identified, and
            // twice to the gambler's price
            Assert.True(magic.priceUnidentified > plain.priceUnidentified);
            Assert.True(plain.priceUnidentified > low.priceUnidentified);
            Assert.NotEmpty(magic.property);
            Assert.True(magic.priceSell > magic.priceUnidentified);
            Assert.True(magic.priceGambler > magic.priceBuy);
            Assert.Equal(plain.priceUnidentified, plain.priceSell);
        }

        // gems by quality and kind, runes by level
        Assert.Equal(500, items.GetItem(eItemType.socket, eItemQuality.normalQ, 1, eWeaponType.all, false, 0, false, eSocketType.gem, eSocketGemType.Amber, eSocketRuneType.Fehu, eSocketQuality.cracked).priceSell);
        Assert.Equal(700, items.GetItem(eItemType.socket, eItemQuality.normalQ, 1, eWeaponType.all, false, 0, false, eSocketType.gem, eSocketGemType.Skull, eSocketRuneType.Fehu, eSocketQuality.cracked).priceBuy);
        Assert.Equal(20000, items.GetItem(eItemType.socket, eItemQuality.normalQ, 1, eWeaponType.all, false, 0, false, eSocketType.rune, eSocketGemType.Amber, eSocketRuneType.Fehu).priceSell);
    }

    [Fact]
    public void AffixesAreDrawnOncePerGroupAndANegativeOneNamesAndCheapensTheItem()
    {
        Hero.NewGame();
        item_control items = Play.Find<item_control>();
        int negative = 0;
        for (int i = 0; i < 150; i++)
        {
            ItemClass rare = items.GetItem(eItemType.helm, eItemQuality.rare, 1);
            List<string> seen = new List<string>();
            foreach (PropertyClassNew p in rare.property)
            {
                Assert.DoesNotContain(p.key_description, seen);
                seen.Add(p.key_description);
            }
            if (rare.property.Exists(p => p.value < 0))
            {
                negative++;
                Assert.Equal("affix.OfFragility", rare.key_suffix);
                Assert.InRange(rare.priceSell, 12, 19);
            }
            // the store's items (noCrap) never get one
            ItemClass store = items.GetItem(eItemType.helm, eItemQuality.rare, 1, eWeaponType.all, false, 0, true);
            Assert.DoesNotContain(store.property, p => p.value < 0);
        }
        Assert.True(negative > 0);
    }

    static int RoundUp10(int value)
    {
        return (10 - value % 10) + value;
    }

    // ---------------- loot drop ----------------

    [Fact]
    public void ChestDropReachesTheLootWindowAndLootAllTakesIt()
    {
        Game_Control game = Hero.NewGame();
        floorLoot loot = Play.Find<floorLoot>();
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        Player_Control player = Play.Find<Player_Control>();
        loot.cleanFloor();
        int gold = inventory.gold;

        // a good chest: three picks and no empty roll
        loot.DropLoot(eLootType.chestGood, 1, player.transform.position);
        Play.Frames(40);
        Assert.Equal(3, loot.floorItems.Count);
        int goldOnFloor = 0;
        List<ItemClass> things = new List<ItemClass>();
        foreach (LootClass l in loot.floorItems)
            if (l.Item.type == eItemType.gold) goldOnFloor += l.Item.priceSell;
            else things.Add(l.Item);

        // the loot button opens the window beside the inventory; loot all takes everything:
        // the gold into the purse, the rest onto the body or into the bag
        Play.Find<trade_control>().EnableGUI();
        Play.Frames(2);
        Assert.True(game.guiInfo[(int)eGuiMode.inventory].on);
        Play.Click("texBtLootAll");
        Assert.Empty(loot.floorItems);
        Assert.Equal(gold + goldOnFloor, inventory.gold);
        foreach (ItemClass item in things)
            Assert.True(Hero.BagItems(inventory).Contains(item) || Array.IndexOf(inventory.body, item) >= 0);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void DraggingFromTheLootWindowWearsAnUsableItemAndTakesTheGold()
    {
        Hero.NewGame();
        floorLoot loot = Play.Find<floorLoot>();
        item_control items = Play.Find<item_control>();
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        Player_Control player = Play.Find<Player_Control>();
        loot.cleanFloor();
        ItemClass helm = items.GetItem(eItemType.helm, eItemQuality.normalQ, 1);
        Assert.True(player.checkItem(helm));
        ItemClass pile = items.ItemDrop(Resources.Load<TreasureClass>("Data/TreasureClass/00_Items/Gold"), 10)[0];
        Assert.Equal(eItemType.gold, pile.type);
        loot.addToFloor(helm, player.transform.position);
        loot.addToFloor(pile, player.transform.position);
        Play.Frames(40);
        int gold = inventory.gold;
        Play.Find<trade_control>().EnableGUI();
        Play.Frames(2);

        Hero.Drag(Hero.LeftSlot(0), Hero.BagSlot(7));
        Hero.Drag(Hero.LeftSlot(1), Hero.BagSlot(7));
        Assert.Empty(loot.floorItems);
        Assert.Equal(gold + pile.priceSell, inventory.gold);
        // nothing on the head yet: the helm goes straight onto the body
        Assert.Same(helm, inventory.body[(int)eInvBodyItem.helm]);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void LootFiltersHideWhiteThenMagicItems()
    {
        Hero.NewGame();
        floorLoot loot = Play.Find<floorLoot>();
        item_control items = Play.Find<item_control>();
        Player_Control player = Play.Find<Player_Control>();
        loot.cleanFloor();
        loot.addToFloor(items.GetItem(eItemType.helm, eItemQuality.normalQ, 1), player.transform.position);
        loot.addToFloor(items.GetItem(eItemType.boots, eItemQuality.magic, 1), player.transform.position);
        loot.addToFloor(items.GetItem(eItemType.socket, eItemQuality.normalQ, 1, eWeaponType.all, false, 0, false, eSocketType.gem), player.transform.position);
        Play.Frames(40);
        Assert.Equal(3, loot.floorItems.Count);

        Play.Find<trade_control>().EnableGUI();
        Play.Frames(2);
        Assert.Equal(new[] { "Icons/boots", "Icons/gemAmber", "Icons/helm" }, Hero.LootIcons());
        Play.Click("texBtFilterWhiteOn");
        Assert.Equal(new[] { "Icons/boots", "Icons/gemAmber" }, Hero.LootIcons());
        Play.Click("texBtFilterBlueOn");
        Assert.Equal(new[] { "Icons/gemAmber" }, Hero.LootIcons());
        Play.Click("texBtFilterWhiteOff");
        Assert.Equal(new[] { "Icons/gemAmber", "Icons/helm" }, Hero.LootIcons());
        Assert.Equal(3, loot.floorItems.Count);
    }

    [Fact]
    public void AFilterThatShortensTheLootPagesShowsALastPageLeft()
    {
        Hero.NewGame();
        floorLoot loot = Play.Find<floorLoot>();
        item_control items = Play.Find<item_control>();
        Player_Control player = Play.Find<Player_Control>();
        loot.cleanFloor();
        for (int i = 0; i < 31; i++)
            loot.addToFloor(items.GetItem(eItemType.helm, eItemQuality.normalQ, 1), player.transform.position);
        loot.addToFloor(items.GetItem(eItemType.boots, eItemQuality.magic, 1), player.transform.position);
        Play.Frames(40);

        // on the second page, hiding the white items leaves a single page
        Play.Find<trade_control>().EnableGUI();
        Play.Frames(2);
        Play.Click("texNext");
        Play.Click("texBtFilterWhiteOn");
        Assert.Equal(new[] { "Icons/boots" }, Hero.LootIcons());
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void TreasureClassesCarryTheirQualityDownToTheItemClasses()
    {
        Hero.NewGame();
        item_control items = Play.Find<item_control>();
        TreasureClass rareMelee = items.treasureType[(int)eLootType.rareMelee][0];
        TreasureClass sword = Resources.Load<TreasureClass>("Data/TreasureClass/00_Items/Sword");
        for (int i = 0; i < 30; i++)
        {
            // one pick over the four melee classes; the table's rare chance of 1 forces at least rare
            List<ItemClass> drop = items.ItemDrop(rareMelee, 5);
            Assert.Single(drop);
            Assert.Equal(eItemType.melee, drop[0].type);
            Assert.Contains(drop[0].quality, new[] { eItemQuality.unique, eItemQuality.rare });
        }
        Assert.Equal(0.2f, sword.chanceRare);

        // a store's copy never gives low quality items
        TreasureClass store = ScriptableObject.CreateInstance<TreasureClass>();
        store.picks = 2;
        store.treasure = new[] { sword };
        store.chanceTreasure = new[] { 1 };
        store.fromStore = true;
        for (int i = 0; i < 30; i++)
        {
            List<ItemClass> drop = items.ItemDrop(store, 5, true);
            Assert.Equal(2, drop.Count);
            foreach (ItemClass item in drop) Assert.NotEqual(eItemQuality.lowQ, item.quality);
        }
        Assert.False(sword.fromStore);

        // gold grows by 1.15 a monster level: at most goldBase * 1.15^10 + 1 at level 10
        TreasureClass goldClass = Resources.Load<TreasureClass>("Data/TreasureClass/00_Items/Gold");
        for (int i = 0; i < 30; i++)
        {
            ItemClass pile = items.ItemDrop(goldClass, 10)[0];
            Assert.Equal(eItemType.gold, pile.type);
            Assert.InRange(pile.priceSell, 1, (int)(items.goldBase * Mathf.Pow(1.15f, 10) + 1));
        }
    }

    // ---------------- inventory ----------------

    [Fact]
    public void EquipFromTheBagRaisesDefenseAndUnequipLowersIt()
    {
        Game_Control game = Hero.NewGame();
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        Player_Control player = Play.Find<Player_Control>();
        item_control items = Play.Find<item_control>();
        ItemClass helm = items.GetItem(eItemType.helm, eItemQuality.highQ, 1);
        Assert.True(inventory.Drop2Bag(helm));
        Assert.Same(helm, inventory.bag[0][0]);
        float defense = player.defense.rating;

        game.setGUI(eGuiMode.inventory, true);
        Play.Frames(2);
        Hero.Drag(Hero.BagSlot(0), Hero.BodySlot(inventory.posHelm));
        Assert.Same(helm, inventory.body[(int)eInvBodyItem.helm]);
        Assert.Null(inventory.bag[0][0]);
        Assert.True(player.defense.rating > defense);

        Hero.Drag(Hero.BodySlot(inventory.posHelm), Hero.BagSlot(3));
        Assert.Null(inventory.body[(int)eInvBodyItem.helm]);
        Assert.Same(helm, inventory.bag[0][3]);
        Assert.Equal(defense, player.defense.rating, 3);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void HoldingABagItemShowsItsInfoAndThenTheEquippedOneToCompare()
    {
        Game_Control game = Hero.NewGame();
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        item_control items = Play.Find<item_control>();
        ItemClass worn = inventory.body[(int)eInvBodyItem.melee];
        ItemClass axe = items.GetItem(eItemType.melee, eItemQuality.normalQ, 1, eWeaponType.axe);
        inventory.Drop2Bag(axe);
        game.setGUI(eGuiMode.inventory, true);
        Play.Frames(2);

        Vector2 at = Hero.BagSlot(0);
        StandIn.MouseDown(at.x, at.y);
        Play.Input();
        Play.Frames((int)(game.mouseDownDurationForInfo / StandIn.frameTime) + 1);
        Assert.Contains(StandIn.controls, c => c.text == "texInfo");
        Assert.DoesNotContain(StandIn.controls, c => c.text == "texCompare");
        Assert.Contains(StandIn.controls, c => c.kind == "Label" && c.text.Contains(" " + axe.nameID + " "));

        // held longer, the sword worn in the same slot is shown beside it
        Play.Frames((int)((game.mouseDownDurationForCompare - game.mouseDownDurationForInfo) / StandIn.frameTime) + 1);
        Assert.Contains(StandIn.controls, c => c.text == "texCompare");
        Assert.Contains(StandIn.controls, c => c.kind == "Label" && c.text.Contains(" " + worn.nameID + " "));
        StandIn.MouseUp(at.x, at.y);
        Play.Input();
        Assert.True(axe.examined);
        Assert.Same(axe, inventory.bag[0][0]);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void SocketingARunewordRebuildsTheWeapon()
    {
        Game_Control game = Hero.NewGame();
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        item_control items = Play.Find<item_control>();
        ItemClass sword = items.GetItem(eItemType.melee, eItemQuality.highQ, 1, eWeaponType.sword);
        sword.socketCount = 2;
        ItemClass fehu = items.GetItem(eItemType.socket, eItemQuality.normalQ, 1, eWeaponType.all, false, 0, false, eSocketType.rune, eSocketGemType.Amber, eSocketRuneType.Fehu);
        ItemClass ansuz = items.GetItem(eItemType.socket, eItemQuality.normalQ, 1, eWeaponType.all, false, 0, false, eSocketType.rune, eSocketGemType.Amber, eSocketRuneType.Ansuz);
        inventory.Drop2Bag(sword);
        inventory.Drop2Bag(fehu);
        inventory.Drop2Bag(ansuz);
        float damMax = sword.damMax;
        game.setGUI(eGuiMode.inventory, true);
        Play.Frames(2);

        // a rune dropped on the sword goes into a socket and gives its weapon bonus
        Hero.Drag(Hero.BagSlot(1), Hero.BagSlot(0));
        Assert.Single(sword.insertedSocketItem);
        Assert.Null(inventory.bag[0][1]);
        Assert.Single(sword.propertyFromSocket);
        Assert.True(sword.attackRating > sword.baseAttackRating);

        // the second rune completes "Steel": only the rune word's bonus is left
        Hero.Drag(Hero.BagSlot(2), Hero.BagSlot(0));
        Assert.Equal(2, sword.insertedSocketItem.Count);
        Assert.Equal(3, sword.propertyFromSocket.Count);
        Assert.Equal(sword.baseAttackRating, sword.attackRating, 3);
        Assert.True(sword.damMax > damMax);
        Assert.Equal(4, sword.reqLevel);
        Assert.False(sword.canAddSocketItem);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void WearingTwoPiecesOfASetAddsTheSetBonus()
    {
        Hero.NewGame();
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        Player_Control player = Play.Find<Player_Control>();
        item_control items = Play.Find<item_control>();
        ItemClass cap = items.GetItem(eItemType.helm, eItemQuality.set, 1);
        ItemClass grip = items.GetItem(eItemType.gloves, eItemQuality.set, 1);
        Assert.Equal("item.HuntersGrip", grip.key_nameID);
        player.statPoints.avaliable += 40;
        Assert.True(player.TryFitItem(cap) || player.checkItem(cap));

        int dex = player.dex;
        inventory.Drop2Body(cap);
        player.AddItem(cap, true);
        Assert.Equal(dex + 3, player.dex);   // the cap's own +3
        inventory.Drop2Body(grip);
        player.AddItem(grip, true);
        // with both pieces (the whole set) its bonuses apply: +5 dexterity
        Assert.Equal(dex + 3 + 5, player.dex);

        inventory.body[(int)eInvBodyItem.gloves] = null;
        player.RemoveItem(grip, true);
        Assert.Equal(dex + 3, player.dex);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void WornGearLosesDurabilityAndBreaks()
    {
        Hero.NewGame();
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        Player_Control player = Play.Find<Player_Control>();
        ItemClass melee = inventory.body[(int)eInvBodyItem.melee];
        Assert.NotNull(melee);
        float durability = melee.durability;
        inventory.UpdateDurability(eAttackMode.melee);
        Assert.Equal(durability - 0.02f, melee.durability, 4);

        // a hit taken wears every worn item, at most 0.1 a hit; below 1 the item breaks
        ItemClass ranged = inventory.body[(int)eInvBodyItem.ranged];
        float rangedDurability = ranged.durability;
        melee.durability = 1.05f;
        inventory.UpdateDurability(eAttackMode.melee, 1f);
        Assert.Null(inventory.body[(int)eInvBodyItem.melee]);
        Assert.Equal(rangedDurability - 0.1f, ranged.durability, 4);
        Assert.False(player.attEquip[1].weapon);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void IdentifyFromTheSkillButtonThenItsCooldown()
    {
        Game_Control game = Hero.NewGame();
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        item_control items = Play.Find<item_control>();
        ItemClass magic = null;
        List<ItemClass> drop = items.ItemDrop(items.treasureType[(int)eLootType.rareMelee][0], 5);
        magic = drop[0];
        Assert.False(magic.identified);
        inventory.Drop2Bag(magic);
        game.setGUI(eGuiMode.inventory, true);
        Play.Frames(2);
        Assert.Equal(1, inventory.GetCountIdentify());

        Play.Click("texIdentifyOff");
        Assert.True(inventory.identifyMode);
        // press and hold the item until the compare time has passed
        Vector2 at = Hero.BagSlot(0);
        StandIn.MouseDown(at.x, at.y);
        Play.Frames((int)((game.mouseDownDurationForCompare + 0.2f) / StandIn.frameTime));
        StandIn.MouseUp(at.x, at.y);
        Play.Input();
        Assert.True(magic.identified);
        Assert.False(inventory.identifySkillReady);
        Assert.False(inventory.identifyMode);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void DroppingAnItemOutsideTheWindowPutsItOnTheFloor()
    {
        Game_Control game = Hero.NewGame();
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        floorLoot loot = Play.Find<floorLoot>();
        item_control items = Play.Find<item_control>();
        loot.cleanFloor();
        ItemClass ring = items.GetItem(eItemType.ring, eItemQuality.normalQ, 1);
        inventory.Drop2Bag(ring);
        game.setGUI(eGuiMode.inventory, true);
        Play.Frames(2);
        Hero.Drag(Hero.BagSlot(0), new Vector2(300, 300));
        Play.Frames(40);
        Assert.Null(inventory.bag[0][0]);
        Assert.Single(loot.floorItems);
        Assert.Same(ring, loot.floorItems[0].Item);
    }

    // ---------------- target panel ----------------

    [Fact]
    public void AttackedEnemyShowsNameLevelLifeDotAndResistanceInTheTargetPanel()
    {
        Game_Control game = Hero.NewGame();
        Player_Control player = Play.Find<Player_Control>();
        GUI_target target = Play.Find<GUI_target>();
        // walk up to the nearest enemy (the dungeon is laid out at random)
        Enemy_Control enemy = null;
        for (int i = 0; i < 3; i++)
        {
            foreach (Enemy_Control e in UnityEngine.Object.FindObjectsOfType<Enemy_Control>())
                if (e.life > 0 && (enemy == null || Vector3.Distance(e.transform.position, player.transform.position) < Vector3.Distance(enemy.transform.position, player.transform.position)))
                    enemy = e;
            Player_Control.strQueuedTarget walk = new Player_Control.strQueuedTarget();
            walk.type = eQueuedTargetType.position;
            walk.pos = Dungeon_Control.Pos2Tile(enemy.transform.position);
            player.userGotoTarget(walk);
            Play.Frames(20);
        }
        // the walk shows it; hidden (options) and targeted again, its life unchanged, it shows again
        target.InitEnemyInfo(null);
        target.InitEnemyInfo(enemy);
        Assert.True(target.goEnemyInfoBg.activeInHierarchy);
        enemy.resistance[(int)eDamageType.fire] = 0.5f;
        enemy.resistance[(int)eDamageType.ice] = 1f;
        enemy.GetDamage(new List<DamageClass> { new DamageClass(eDamageType.poison, 2f, 6f) });
        Assert.True(enemy.dotActive[(int)eDamageType.poison]);

        // tapping an enemy attacks it and shows it in the panel: name, level, poison, resistances
        enemy.life -= 1;   // the panel reads again an enemy it shows when its life has changed
        player.UserAttackEnemy(enemy);
        Play.Frames(2);
        Assert.True(target.goEnemyInfoBg.activeInHierarchy);
        Assert.Contains(StandIn.controls, c => c.kind == "Label" && c.text == enemy.nameID);
        Assert.Contains(StandIn.controls, c => c.kind == "Label" && c.text == enemy.lvl.ToString());
        Assert.True(target.goDoT[0].activeInHierarchy);
        Assert.False(target.goDoT[1].activeInHierarchy);
        Assert.Equal("matResSmall[" + (int)eDamageType.fire + "]", target.goRes[0].GetComponent<Renderer>().material.name);
        Assert.Equal("matResBig[" + (int)eDamageType.ice + "]", target.goRes[1].GetComponent<Renderer>().material.name);

        // the life bar follows the enemy's life
        enemy.life = enemy.lifeMax / 2;
        Play.Frames(1);
        Assert.Equal(0.5f, target.goEnemyInfoLife.transform.localScale.x, 1);

        // the options window hides it
        StandIn.Key(KeyCode.Escape);
        Play.Input();
        Play.Frames(1);
        Assert.False(target.goEnemyInfoBg.activeInHierarchy);
        Assert.DoesNotContain(StandIn.controls, c => c.kind == "Label" && c.text == enemy.nameID);
        Assert.Empty(StandIn.errors);
    }
}

/// <summary>The game scene with a new character, and input on the game's windows.</summary>
static class Hero
{
    public static Game_Control NewGame(string name = "Hero")
    {
        Play.Begin();
        Play.NewCharacter(name);
        return Play.Find<Game_Control>();
    }

    /// <summary>Leaves the dungeon for the hub as the player's portal does (Player_Control.UpdateAndMovement.cs:139).</summary>
    public static void ToHub(Game_Control game)
    {
        game.ResetOnDeathOrLeave();
        game.SaveGame();
        game.LevelLoadingEvent.dungeonStageToSave = game.arcade.stageIndex;
        game.LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerPortal;
        game.LevelLoadingEvent.stage = eLoadLevelStage.save_dungeon;
        game.InitLoadDungeon(eLevelType.hub);
        Play.Frames(100);
        Assert.Equal(eLevelType.hub, game.dungeon.type);
        Assert.True(game.LevelLoadingEvent.dungeonIsReadyToPlay);
    }

    /// <summary>A tap on an NPC, as Input_Control turns it into a target (Input_Control.cs:603):
    /// the player walks there and talks.</summary>
    public static void TalkTo(string npcName)
    {
        Player_Control.strQueuedTarget target = new Player_Control.strQueuedTarget();
        target.type = eQueuedTargetType.npc;
        foreach (NPC npc in UnityEngine.Object.FindObjectsOfType<NPC>())
            if (npc.nameID == npcName) target.npc = npc;
        Assert.NotNull(target.npc);
        Play.Find<Player_Control>().userGotoTarget(target);
        Play.Frames(300);
    }

    /// <summary>A tap on a trigger of this type, as Input_Control turns it into a target
    /// (Input_Control.cs:613): the player walks there and sets it off.</summary>
    public static void GoTo(eTriggerType type)
    {
        Player_Control.strQueuedTarget target = new Player_Control.strQueuedTarget();
        target.type = eQueuedTargetType.trigger;
        foreach (TriggerClass t in UnityEngine.Object.FindObjectsOfType<TriggerClass>())
            if (t.type == type) target.trigger = t;
        Assert.NotNull(target.trigger);
        Play.Find<Player_Control>().userGotoTarget(target);
        Play.Frames(300);
    }

    /// <summary>Presses at `at`, keeps the button down for `seconds` and lets go.</summary>
    public static void Hold(Vector2 at, float seconds)
    {
        StandIn.MouseDown(at.x, at.y);
        Play.Input();
        Play.Frames((int)(seconds / StandIn.frameTime) + 1);
        StandIn.MouseUp(at.x, at.y);
        Play.Input();
    }

    /// <summary>The items on the shown page of the open store, in slot order, as a tap on each
    /// slot picks them (GUI_merchant.mouseItem).</summary>
    public static List<ItemClass> StoreItems(GUI_merchant merchant)
    {
        List<ItemClass> list = new List<ItemClass>();
        for (int i = 0; i < 30; i++)
        {
            ItemClass item = StoreItemAt(merchant, i);
            if (item != null && !list.Contains(item)) list.Add(item);
        }
        return list;
    }

    public static int StoreSlot(GUI_merchant merchant, ItemClass item)
    {
        for (int i = 0; i < 30; i++)
            if (StoreItemAt(merchant, i) == item) return i;
        return -1;
    }

    static ItemClass StoreItemAt(GUI_merchant merchant, int slot)
    {
        Vector2 at = LeftSlot(slot);
        StandIn.MouseDown(at.x, at.y);
        Play.Input();
        ItemClass item = merchant.mouseItem;
        StandIn.MouseUp(at.x, at.y);
        Play.Input();
        return item;
    }

    /// <summary>Every item in the inventory's bags.</summary>
    public static List<ItemClass> BagItems(GUI_Inventory inventory)
    {
        List<ItemClass> list = new List<ItemClass>();
        foreach (ItemClass[] bag in inventory.bag)
            foreach (ItemClass item in bag)
                if (item != null && !list.Contains(item)) list.Add(item);
        return list;
    }

    public static float Box
    {
        get { return Screen.height / Play.Find<Game_Control>().boxSideDiv; }
    }

    /// <summary>The middle of slot i of the inventory bag (the window on the right).</summary>
    public static Vector2 BagSlot(int i)
    {
        float box = Box;
        return new Vector2(Screen.width - 5 * box + (i % 5 + 0.5f) * box, (5 + i / 5 + 0.5f) * box);
    }

    /// <summary>The middle of a body slot (its pos rect in boxes) of the inventory.</summary>
    public static Vector2 BodySlot(Rect pos)
    {
        float box = Box;
        return new Vector2(Screen.width - 5 * box + (pos.x + pos.width / 2) * box, (pos.y + pos.height / 2) * box);
    }

    /// <summary>The middle of slot i of a window on the left (loot, stash, merchant, crafting).</summary>
    public static Vector2 LeftSlot(int i)
    {
        float box = Box;
        return new Vector2((i % 5 + 0.5f) * box, (2 + i / 5 + 0.5f) * box);
    }

    public static void Drag(Vector2 from, Vector2 to)
    {
        StandIn.MouseDown(from.x, from.y);
        StandIn.MouseMove((from.x + to.x) / 2, (from.y + to.y) / 2);
        StandIn.MouseMove(to.x, to.y);
        StandIn.MouseUp(to.x, to.y);
        Play.Input();
        Play.Frames(1);
    }

    /// <summary>The item icons drawn in the left window, sorted.</summary>
    public static string[] LootIcons()
    {
        float box = Box;
        List<string> icons = new List<string>();
        foreach (GuiControl c in StandIn.controls)
            if (c.kind == "Texture" && c.text.StartsWith("Icons/") && c.rect.x < 5 * box) icons.Add(c.text);
        icons.Sort(StringComparer.Ordinal);
        return icons.ToArray();
    }
}
