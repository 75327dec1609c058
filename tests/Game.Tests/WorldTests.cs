/*
 * Each test drives one dungeon session through the InGame and Play helpers: it starts a stage,
 * taps world positions or uses triggers, runs a fixed number of frames, and then reads the state
 * left on triggers, NPCs, quests, the player, the event controller and the minimap textures.
 * InGame.Start comes first in every test except the arena test, which enters through
 * LevelTests.ToArena. FinishStage, the exit trigger or the hellgate then move the session on to
 * later levels. Most tests also require that StandIn.errors stays empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Triggers, NPCs, quests, dungeon events, the minimap.</summary>
public class WorldTests
{
    /// <summary>The same colour as a texture stores it (8 bits a channel).</summary>
    static void Same(Color expected, Color actual)
    {
        // Red, green and blue are rounded to two decimals before comparing, so a channel stored as
        // 77/255 ≈ 0.302 still matches an expected 0.3; alpha is not compared.
        Assert.Equal(expected.r, actual.r, 2);
        Assert.Equal(expected.g, actual.g, 2);
        Assert.Equal(expected.b, actual.b, 2);
    }

    // ---------------- triggers ----------------

    [Fact]
    public void TappingAChestWalksThereAndOpensIt()
    {
        InGame.Start();
        InGame.HintsOff();
        Player_Control p = InGame.Player;
        TriggerClass chest = InGame.Trigger(eLogicObject.chestRandom);

        // The tap goes half a unit above the chest's origin, and the player's AI must already be
        // in gotoTrigger before any frame runs.
        InGame.Tap(chest.transform.position + new Vector3(0f, 0.5f, 0f));
        Assert.Equal(ePlayerState.gotoTrigger, p.AI.state);
        // 150 frames, five seconds at the 30 frames a second used here, cover the walk and the
        // opening; afterwards the player's tile must lie within two tiles of bestPos, measured as
        // straight-line distance.
        Play.Frames(150);

        Assert.True(chest.activated);
        Assert.NotNull(chest.TC[0]);
        Assert.True(Vector2Int.Distance(p.movement.tile, chest.bestPos) < 2f);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void ABreakableKeepsTheTreasureClassOfItsFirstUse()
    {
        InGame.Start();
        TriggerClass barrel = InGame.Trigger(eLogicObject.breakable);

        InGame.Use(barrel);
        Assert.True(barrel.activated);
        TreasureClass tc = barrel.TC[0];
        Assert.NotNull(tc);
        // The second use must not roll again: TC keeps one entry, and it is the same object as
        // after the first use.
        InGame.Use(barrel);

        Assert.Single(barrel.TC);
        Assert.Same(tc, barrel.TC[0]);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void AShrineWorksOnceAndShowsItsText()
    {
        InGame.Start();
        // a level rolls its shrine (60 %): the next stages until one has it
        for (int i = 0; i < 10 && InGame.Find(eLogicObject.shrine) == null; i++)
        {
            // Up to ten stage changes, each one finishing the stage, using its exit and accepting
            // enterStage; the loop stops as soon as Find returns a shrine.
            InGame.FinishStage();
            InGame.Use(InGame.Trigger(eLogicObject.exit));
            InGame.Accept(eMessageType.enterStage);
        }
        TriggerClass shrine = InGame.Trigger(eLogicObject.shrine);   // its kind is rolled too

        InGame.Use(shrine);

        Assert.True(shrine.activated);
        // A touch count of 1, the hidden shrine_symbol renderer and a shown center message
        // together mark a single use.
        Assert.Equal(1, shrine.countTouch);
        Assert.False(shrine.transform.Find("shrine_symbol").GetComponent<Renderer>().enabled);
        Assert.Equal(eMessageType.center, InGame.Game.message.type);
        Assert.True(InGame.Game.message.showGUI);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void TheCheckpointStandsInTheGoalSectorOnItsTiles()
    {
        InGame.Start();
        TriggerClass checkpoint = InGame.Trigger(eLogicObject.portal);
        Dungeon_Control d = InGame.Dungeon;

        Assert.Equal(eTriggerType.checkpoint, checkpoint.type);
        // The trigger's position, the dungeon's stored checkpointPos and the goal sector found by
        // Pos2Sector must agree, and each tile it covers must point back to it in activeTileMap.
        Assert.Equal(checkpoint.transform.position, InGame.Game.dungeon.checkpointPos);
        Assert.Equal(eSectorFunction.goal, d.activeSectors[d.Pos2Sector(checkpoint.transform.position)].sectorFunction);
        Assert.NotEmpty(checkpoint.tiles);
        foreach (Vector2Int t in checkpoint.tiles) Assert.Same(checkpoint, d.activeTileMap[t.x, t.y].trigger);
    }

    [Fact]
    public void TheStashInTheHubOpensTheStashWindow()
    {
        InGame.Start();
        InGame.FinishStage();

        InGame.Use(InGame.Trigger(eLogicObject.stash));

        Assert.True(Play.Find<GUI_stash>().guiActive);
        // Opening the stash switches its gui mode on and the mode at index 0 off.
        Assert.True(InGame.Game.guiInfo[(int)eGuiMode.stash].on);
        Assert.False(InGame.Game.guiInfo[0].on);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void APortalOpenedInHellLeadsToTheHubAndWaitsThere()
    {
        InGame.Start();
        InGame.FinishStage();
        // Finishing the stage, using the hellgate and accepting gotoHell together bring the
        // session into hell before the portal is cast.
        InGame.Use(InGame.Trigger(eLogicObject.hellgate));
        InGame.Accept(eMessageType.gotoHell);
        InGame.HintsOff();
        Player_Control p = InGame.Player;

        // the portal button of the HUD (shown in hell)
        InGame.Tap(GameObject.Find("PortalButton").transform.position);
        PortalClass portal = Play.Find<PortalClass>();
        Assert.NotNull(portal);
        // The portal's goal is the dungeon the game was in when the portal was opened.
        Assert.Same(InGame.Game.dungeon, InGame.Dungeon.portalGoal);
        // Walking 8 and 6 tiles away for 90 frames leaves room so that the next tap lands on the
        // portal, not beside the player.
        InGame.Tap(Dungeon_Control.Tile2Pos(p.movement.tile + new Vector2Int(8, 6)));
        Play.Frames(90);

        InGame.Tap(portal.transform.position + new Vector3(0f, 0.5f, 0f));
        Assert.Equal(ePlayerState.gotoPortal, p.AI.state);
        Play.Frames(90);
        // After 90 frames of walking, UntilLoaded waits for the level change; the hub must then
        // still hold a PortalClass.
        InGame.UntilLoaded();

        Assert.Equal(eLevelType.hub, InGame.Game.dungeon.type);
        Assert.NotNull(Play.Find<PortalClass>());   // the way back to hell stays open
        Assert.Empty(StandIn.errors);
    }

    // ---------------- NPCs ----------------

    [Fact]
    public void TalkingToTheSmithOpensHisStore()
    {
        InGame.Start();
        InGame.FinishStage();
        InGame.HintsOff();
        // The smith is picked by GameObject name among all NPC components in the scene.
        NPC smith = Array.Find(UnityEngine.Object.FindObjectsOfType<NPC>(), n => n.name == "Smith");

        InGame.Tap(smith.transform.position + new Vector3(0f, 1f, 0f));
        Assert.Equal(ePlayerState.gotoNPC, InGame.Player.AI.state);
        Play.Frames(200);

        Assert.True(Play.Find<GUI_merchant>().guiActive);
        Assert.Equal(eNPCState.talkWithPlayer, smith.AI.state);
        Assert.Empty(StandIn.errors);
    }

    // ---------------- quests ----------------

    [Fact]
    public void TheLeverQuestPaysItsRewardAndOpensItsFollowUp()
    {
        InGame.Start();
        Quest_Manager quests = Play.Find<Quest_Manager>();
        Assert.Contains(quests.questList[(int)eQuestList.open], q => q.questID == "quest.lever");
        int gold = Play.Find<GUI_Inventory>().gold;
        Player_Control p = InGame.Player;
        // counted once, so the follow-up must start its own count from 0
        quests.questList[(int)eQuestList.open].Find(q => q.questID == "quest.lever").actionCount = 1;

        InGame.Use(InGame.Trigger(eLogicObject.triggerUnique));

        Assert.Equal(gold + 200, Play.Find<GUI_Inventory>().gold);
        Assert.Equal(150f, p.exp);
        Assert.Equal(2, p.lvl);
        // the follow-up continues the same quest under its own ID
        Assert.DoesNotContain(quests.questList[(int)eQuestList.open], q => q.questID == "quest.lever");
        // The follow-up found under quest.skeletons must start with a counter of 0.
        Assert.Equal(0, quests.questList[(int)eQuestList.open].Find(q => q.questID == "quest.skeletons").counter);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void AKillQuestCountsTheKillsOfItsMonster()
    {
        InGame.Start();
        InGame.HintsOff();
        InGame.Use(InGame.Trigger(eLogicObject.triggerUnique));
        QuestClass hunt = Play.Find<Quest_Manager>().questList[(int)eQuestList.open].Find(q => q.questID == "quest.skeletons");
        Assert.NotNull(hunt);
        // The cheats raise strength and dexterity to 3000 before the two fights.
        InGame.Cheat("stats str 3000");
        InGame.Cheat("stats dex 3000");
        Player_Control p = InGame.Player;
        // the quest counts normal skeletons: a rare one's kill leaves it where it was
        foreach (string quality in new[] { "rare", "normal" })
        {
            // Enemies present before the spawn are listed, so the spawned skeleton is the one not
            // in that list.
            List<Enemy_Control> before = new List<Enemy_Control>(UnityEngine.Object.FindObjectsOfType<Enemy_Control>());
            InGame.Cheat("spawn skeleton 1 " + quality);
            Play.Frames(45);
            Enemy_Control skeleton = Array.Find(UnityEngine.Object.FindObjectsOfType<Enemy_Control>(), e => !before.Contains(e));

            // At most 1800 frames in steps of 5; the skeleton is tapped again only while the
            // player's AI is back in observe.
            for (int f = 0; f < 1800 && skeleton.AI.isAlive; f += 5)
            {
                if (p.AI.state == ePlayerState.observe) InGame.Tap(skeleton.transform.position + new Vector3(0f, 0.5f, 0f));
                Play.Frames(5);
            }

            Assert.False(skeleton.AI.isAlive);
            // The rare skeleton is fought first and must leave the counter at 0; the normal one
            // then raises it to 1.
            Assert.Equal(quality == "rare" ? 0 : 1, hunt.counter);
        }
        Assert.Contains(hunt, Play.Find<Quest_Manager>().questList[(int)eQuestList.open]);
        Assert.Empty(StandIn.errors);
    }

    // ---------------- dungeon events ----------------

    [Fact]
    public void AnArenaEventStartsAppliesItsStatsAndStops()
    {
        LevelTests.ToArena();
        EventControl events = Play.Find<EventControl>();
        Assert.True(events.isActive);
        Player_Control player = Play.Find<Player_Control>();
        float life = player.lifeMax;
        events.StartEvent(eActionEventType.doubleLife);
        // doubleLife must double lifeMax, compared to three decimals.
        Assert.Equal(2 * life, player.lifeMax, 3);

        events.StartEvent(eActionEventType.none);
        Assert.NotEqual(eActionEventType.none, events.activeEvent.type);
        // 450 frames are 15 seconds at 30 frames a second; by then the event must have ended and
        // each damageScale entry be back at 1.
        Play.Frames(30 * 15);   // 10 s default duration plus the icon's moves

        Assert.Equal(eActionEventType.none, events.activeEvent.type);
        foreach (float scale in events.damageScale) Assert.Equal(1f, scale);
        Assert.Empty(StandIn.errors);
    }

    // ---------------- minimap and fog ----------------

    [Fact]
    public void TheMinimapShowsTheFloorAndFollowsThePlayer()
    {
        InGame.Start();
        InGame.HintsOff();
        MinimapControl minimap = Play.Find<MinimapControl>();
        Player_Control p = InGame.Player;
        Color[] map = minimap.texMinimap.GetPixels();
        int w = minimap.texMinimap.width;

        // The minimap has one pixel per tile, so a tile at (x, y) is pixel y·w + x, e.g. tile (10,
        // 4) on a 100-wide map is pixel 410.
        Assert.Equal(InGame.Dungeon.mapRange.x, w);
        Same(minimap.colorEmpty, map[p.movement.tile.y * w + p.movement.tile.x]);
        Same(Color.black, map[0]);   // the border stays black

        Material mat = minimap.GetComponent<Renderer>().material;
        Vector2 offset = mat.mainTextureOffset;
        InGame.Tap(Dungeon_Control.Tile2Pos(p.movement.tile + new Vector2Int(8, 6)));
        Play.Frames(90);

        Assert.NotEqual(offset, mat.mainTextureOffset);
        // the player's tile sits in the middle of the view
        Assert.Equal(p.movement.tile.x / (float)w, mat.mainTextureOffset.x + mat.mainTextureScale.x / 2f, 3);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void TheMinimapMarksTheExitAndTheCheckpoint()
    {
        InGame.Start();
        MinimapControl minimap = Play.Find<MinimapControl>();
        Color[] map = minimap.texMinimap.GetPixels();
        int w = minimap.texMinimap.width;
        // Only the first tile of each trigger is checked for its colour.
        Vector2Int exit = InGame.Trigger(eLogicObject.exit).tiles[0];
        Vector2Int checkpoint = InGame.Trigger(eLogicObject.portal).tiles[0];

        Same(minimap.colorExit, map[exit.y * w + exit.x]);
        Same(minimap.colorCheckpoint, map[checkpoint.y * w + checkpoint.x]);
    }

    [Fact]
    public void WalkingClearsTheFogAroundThePlayer()
    {
        InGame.Start();
        InGame.HintsOff();
        MinimapControl minimap = Play.Find<MinimapControl>();
        Player_Control p = InGame.Player;
        for (int i = 0; i < 2; i++)
        {
            // Two walks of 20 and 12 tiles, 120 frames each, move the player well away from the
            // start.
            InGame.Tap(Dungeon_Control.Tile2Pos(p.movement.tile + new Vector2Int(20, 12)));
            Play.Frames(120);
        }
        // Fog cells are scaleFoW tiles wide, so tile (37, 22) with a scale of 4 falls into cell
        // (9, 5).
        Vector2Int cell = p.movement.tile / minimap.scaleFoW;
        Color[] fog = minimap.texFoW.GetPixels();

        // the player's cell and the eight around it
        for (int y = cell.y - 1; y <= cell.y + 1; y++)
            for (int x = cell.x - 1; x <= cell.x + 1; x++)
                Assert.True(fog[y * minimap.texFoW.width + x].r > 0.5f, "fog cell " + x + ", " + y + " is dark, the player in " + cell);
        // A red channel above 0.5 counts as cleared, and the last pixel, the top right corner,
        // must stay black.
        Same(Color.black, fog[fog.Length - 1]);   // the far corner stays dark
    }
}
