using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's data (Resources/, StreamingAssets/Localizations/) through the game's own code, started
/// as the program starts: a new character enters the game scene, whose Game_Control.Start loads the
/// language, the items, the rush levels, quests and skills and builds the first level.
/// </summary>
public class DataTests : IDisposable
{
    readonly string folder;

    public DataTests()
    {
        folder = Play.Begin();
        Play.NewCharacter("Hero");
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    static ItemClass Socket(item_control ic, eSocketType type, eSocketGemType gem, eSocketRuneType rune, eSocketQuality quality)
    {
        return ic.GetItem(eItemType.socket, eItemQuality.normalQ, 3, eWeaponType.all, false, 0, false, type, gem, rune, quality);
    }

    [Fact]
    public void ItemsAreGeneratedFromEveryBaseQualityAndTreasureClass()
    {
        item_control ic = Play.Find<item_control>();

        eItemQuality[] qualities = { eItemQuality.unique, eItemQuality.set, eItemQuality.rare, eItemQuality.magic,
            eItemQuality.highQ, eItemQuality.normalQ, eItemQuality.lowQ };
        foreach (eItemType type in new[] { eItemType.melee, eItemType.ranged, eItemType.armor, eItemType.helm,
            eItemType.shield, eItemType.gloves, eItemType.boots, eItemType.amulet, eItemType.ring, eItemType.relic,
            eItemType.potion })
        {
            foreach (eItemQuality quality in qualities)
            {
                bool ranged = type == eItemType.ranged;
                ItemClass item = ic.GetItem(type, quality, 10, ranged ? eWeaponType.bow : eWeaponType.sword, ranged, 10);
                Assert.NotNull(item);
                Assert.Equal(type, item.type);
                Assert.NotNull(item.icon);
                Assert.True(item.identified);
                Assert.True(item.priceBuy > 0);
                // a unique or set base that has not dropped yet keeps its quality and its fixed
                // properties; otherwise the quality falls to set, then to rare
                if (item.quality == eItemQuality.unique || item.quality == eItemQuality.set)
                    Assert.NotEmpty(item.property);
                if (item.quality == eItemQuality.magic || item.quality == eItemQuality.rare)
                    Assert.False(string.IsNullOrEmpty(item.strPrefix + item.strSuffix));
                if (quality >= eItemQuality.magic)
                    Assert.Equal(quality, item.quality);
            }
        }
        // every name that the shipped data hands to the language file (base, unique, set and gold
        // items, affixes, properties, rune words, sets) is in it: a missing key shows its last part
        List<string> keys = new List<string>();
        foreach (string f in new[] { "BaseItem", "BaseItemUnique", "SetItem", "Gold" })
            keys.AddRange(Array.ConvertAll(Resources.LoadAll<BaseItemClass>("Data/" + f), b => b.keyName));
        foreach (string f in new[] { "Prefix", "Suffix" })
            keys.AddRange(Array.ConvertAll(Resources.LoadAll<AffixClass>("Data/Affix/" + f), a => a.keyName));
        keys.AddRange(Array.ConvertAll(Resources.LoadAll<PropertyClass>("Data/PropertyClass"), p => p.keyName));
        keys.AddRange(Array.ConvertAll(Resources.LoadAll<RuneWordClass>("Data/Runewords"), r => r.key_nameID));
        foreach (SetItemClass s in Resources.LoadAll<SetItemClass>("Data/SetData"))
        {
            keys.Add(s.key_setName);
            keys.AddRange(s.items.ConvertAll(i => i.key_itemName));
        }
        foreach (string key in keys)
            Assert.NotEqual(key.Substring(key.LastIndexOf('.') + 1), Localization.Translate(key));

        // the unique sword and the set helm drop once each
        Assert.Contains("item.EmberBlade", ic.foundUniqueItems);
        Assert.Contains("item.HuntersCap", ic.foundSetItems);

        // every gem a recipe can make, every rune (its name read as "name║transliteration")
        foreach (eSocketGemType gem in Enum.GetValues(typeof(eSocketGemType)))
            foreach (eSocketQuality q in Enum.GetValues(typeof(eSocketQuality)))
            {
                ItemClass item = Socket(ic, eSocketType.gem, gem, eSocketRuneType.Fehu, q);
                Assert.Equal(gem, item.gemType);
                Assert.Equal(q, item.socketQuality);
                Assert.Equal(Enum.GetNames(typeof(eSocketItemType)).Length, item.socketProperty.Length);
            }
        foreach (eSocketRuneType rune in Enum.GetValues(typeof(eSocketRuneType)))
        {
            ItemClass item = Socket(ic, eSocketType.rune, eSocketGemType.Amber, rune, eSocketQuality.cracked);
            Assert.Equal(rune.ToString(), item.transliteration);
            Assert.NotEqual("N/A", item.nameID);
        }

        // every treasure-class folder drops
        for (int lt = 0; lt < ic.treasureType.Length; lt++)
        {
            Assert.NotEmpty(ic.treasureType[lt]);
            for (int n = 0; n < 5; n++)
                foreach (ItemClass item in ic.ItemDrop(ic.treasureType[lt][0], 5))
                {
                    Assert.NotNull(item);
                    if (item.type == eItemType.gold) Assert.True(item.priceSell > 0);
                }
        }

        // the rune treasure class drops the high runes that RemoveRuneFromItem and CopyAllStats need
        List<eSocketRuneType> runes = new List<eSocketRuneType>();
        for (int n = 0; n < 200; n++)
            foreach (ItemClass item in ic.ItemDrop(ic.treasureType[(int)eLootType.socketRune][0], 5))
                if (item.type == eItemType.socket) runes.Add(item.runeType);
        Assert.Contains(eSocketRuneType.Ehwaz, runes);
        Assert.Contains(eSocketRuneType.Tiwaz, runes);

        // a normal sword with two sockets, Fehu then Ansuz: the rune word Steel
        ItemClass sword = null;
        while (sword == null || sword.socketCount != 2)
            sword = ic.GetItem(eItemType.melee, eItemQuality.normalQ, 5, eWeaponType.sword, false, 45);
        float damMax = sword.damMax;
        ic.AddSocketItem(sword, Socket(ic, eSocketType.rune, eSocketGemType.Amber, eSocketRuneType.Fehu, eSocketQuality.cracked));
        ic.AddSocketItem(sword, Socket(ic, eSocketType.rune, eSocketGemType.Amber, eSocketRuneType.Ansuz, eSocketQuality.cracked));
        Assert.Equal("runeword.Steel", ic.CheckRuneWord(sword).key_nameID);
        Assert.True(sword.damMax > damMax);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void RushLevelMapIsBuiltFromTheBlueprintAndSectorModels()
    {
        Game_Control game = Play.Find<Game_Control>();
        Dungeon_Control dungeon = Play.Find<Dungeon_Control>();
        Assert.True(game.LevelLoadingEvent.dungeonIsReadyToPlay);
        Assert.Equal(eLevelType.standard, game.dungeon.type);

        // one sector model per sector of the blueprint, with a start and a goal; every sector has
        // ground, and its enemies stand on empty tiles of it
        SectorTile[] sectors = Array.FindAll(dungeon.activeSectors, s => s != null);
        Assert.Contains(sectors, s => s.sectorFunction == eSectorFunction.start);
        Assert.Contains(sectors, s => s.sectorFunction == eSectorFunction.goal);
        int enemies = 0;
        foreach (SectorTile s in sectors)
        {
            Assert.True(s.emptyTiles > 100);
            foreach (Enemy_Control e in s.enemy)
            {
                Assert.Equal(eTileType.empty, dungeon.activeTileMap[e.movement.tile.x, e.movement.tile.y].type);
                enemies++;
            }
        }
        Assert.True(enemies > 0);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Placeholder>());

        // the player stands in the start sector, the exit is in the goal sector, a path joins them
        Player_Control player = Play.Find<Player_Control>();
        Vector2Int playerTile = Dungeon_Control.Pos2Tile(player.transform.position);
        Assert.Equal(eTileType.empty, dungeon.activeTileMap[playerTile.x, playerTile.y].type);
        Assert.Equal(eSectorFunction.start, dungeon.activeSectors[dungeon.Pos2Sector(player.transform.position)].sectorFunction);
        SectorTile goal = Array.Find(sectors, s => s.sectorFunction == eSectorFunction.goal);
        LogicObject exitObject = goal.goLogicList.Find(o => o.type == eLogicObject.exit);
        Assert.NotNull(exitObject);
        TriggerClass exit = exitObject.trigger;
        Assert.Equal(eTriggerType.arcadeExit, exit.type);
        Assert.NotEmpty(exit.tiles);
        Assert.Same(exit, dungeon.activeTileMap[exit.tiles[0].x, exit.tiles[0].y].trigger);
        List<Vector2Int> path = dungeon.MakePath(player.transform.position, exit.transform.position, 500);
        Assert.NotNull(path);
        Assert.True(Vector2Int.Distance(path[path.Count - 1], Dungeon_Control.Pos2Tile(exit.transform.position)) < 2f);
        Assert.Empty(StandIn.errors);
    }
}
