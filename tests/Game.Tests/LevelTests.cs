/*
 * Drives the game scene end to end: InGame wraps fixed sequences of Play and StandIn calls (start
 * a character, press keys, click controls, wait frames, use level triggers, hurt the player), and
 * LevelTests combines those steps into scenarios for level loading, stage progression, death and
 * revival, the arena, saving, the cheat console and on-screen messages. The waiting helpers are
 * frame loops with a cap, followed by an assertion, so a stall fails with the screen text instead
 * of hanging. Control lookups read StandIn.controls, the controls drawn so far, so they only see
 * what earlier frames drew. Most facts end by asserting that StandIn.errors is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The game scene as the player meets it, driven through the start, the keys, clicks and the game's
/// own entry points (helpers shared by LevelTests, PlayerTests and WorldTests).
/// </summary>
static class InGame
{
    /// <summary>A new character from the start menu into its first dungeon; returns the save folder.</summary>
    public static string Start(string name = "Hero")
    {
        // Play.Begin returns the save folder of the run; callers keep it to look for files the
        // game writes, such as the character save checked in the pause test.
        string folder = Play.Begin();
        Play.NewCharacter(name);
        // Callers get a level whose dungeonIsReadyToPlay flag is set, or a failed assertion.
        UntilLoaded();
        return folder;
    }

    /// <summary>
    /// Each read calls Play.Find again rather than holding a reference, so the property gives
    /// whatever object is found at the time of the read.
    /// </summary>
    public static Game_Control Game
    {
        get { return Play.Find<Game_Control>(); }
    }

    public static Player_Control Player
    {
        get { return Play.Find<Player_Control>(); }
    }

    public static Dungeon_Control Dungeon
    {
        get { return Play.Find<Dungeon_Control>(); }
    }

    /// <summary>Frames until the level that is loading is ready to play.</summary>
    public static void UntilLoaded()
    {
        // Steps one frame at a time while a load is in progress or the dungeon is not yet ready,
        // for at most 1200 frames; the cap turns a hung load into the assertion failure below
        // instead of an endless loop.
        for (int i = 0; i < 1200 && (Game.LevelLoadingEvent.inProgress || !Game.LevelLoadingEvent.dungeonIsReadyToPlay); i++) Play.Frames(1);
        Assert.True(Game.LevelLoadingEvent.dungeonIsReadyToPlay, "the level did not finish loading");
    }

    public static void Key(KeyCode key)
    {
        // Each simulated input is queued on StandIn and then handed on with Play.Input; Press, Tap
        // and Cheat use the same pairing.
        StandIn.Key(key);
        Play.Input();
    }

    /// <summary>Options (Escape), the tutorial checkbox off, cancel: no hint locks the screen.</summary>
    public static void HintsOff()
    {
        Key(KeyCode.Escape);
        Play.Frames(2);
        // The checkbox is found by position: it is the first Button drawn after the translated
        // tutorial label, so this depends on the order of StandIn.controls.
        Press(After(Localization.Translate("options.game.showTutorial"), "Button"));
        // The assertion below expects showHints to be off even though the dialog is left with
        // cancel.
        Play.Click("texButtonCancel");
        Play.Frames(2);
        Assert.False(Game.gameSettings.showHints);
    }

    /// <summary>The first control of `kind` drawn after the one with `text`.</summary>
    public static GuiControl After(string text, string kind)
    {
        // seen turns on at the first control whose text matches, and only controls after it can be
        // returned; that control itself is never returned even if its kind matches, because the
        // kind check runs before seen is set.
        bool seen = false;
        foreach (GuiControl c in StandIn.controls)
        {
            if (seen && c.kind == kind) return c;
            if (c.text == text) seen = true;
        }
        // Assert.Fail throws, so the null return is never reached; the language still requires it.
        Assert.Fail("no " + kind + " after " + text + " on the screen:\n" + StandIn.ScreenText());
        return null;
    }

    /// <summary>A click in the middle of a control.</summary>
    public static void Press(GuiControl c)
    {
        // Clicks the centre of the rect: for x 100, width 40, y 20, height 10 the click lands at
        // (120, 25). Rect coordinates are passed unchanged, unlike Tap, which flips y.
        StandIn.Click(c.rect.x + c.rect.width / 2, c.rect.y + c.rect.height / 2);
        Play.Input();
    }

    public static bool OnScreen(string text)
    {
        // Only a whole-text match counts: a control showing "a 12" does not match "12".
        foreach (GuiControl c in StandIn.controls)
            if (c.text == text) return true;
        return false;
    }

    /// <summary>Frames until a control with `text` is drawn.</summary>
    public static void WaitFor(string text, int maxFrames = 900)
    {
        // The check runs before each frame, so text that is already drawn returns at once without
        // spending a frame.
        for (int i = 0; i < maxFrames && !OnScreen(text); i++) Play.Frames(1);
        Assert.True(OnScreen(text), text + " did not appear:\n" + StandIn.ScreenText());
    }

    /// <summary>The cheat console: F9, the command typed, Return.</summary>
    public static void Cheat(string command)
    {
        // F9 opens the console, the command is typed and delivered, and Return runs it; the two
        // frames let the result apply before the caller reads any state.
        Key(KeyCode.F9);
        StandIn.Type(command);
        Play.Input();
        Key(KeyCode.Return);
        Play.Frames(2);
    }

    /// <summary>A click on the screen point where the game camera sees `world`.</summary>
    public static void Tap(Vector3 world)
    {
        // WorldToScreenPoint measures y up from the bottom of the screen, while the click takes
        // Screen.height - s.y; on a 600-pixel-high screen a point at s.y 150 is clicked at 450.
        Camera cam = Game.gameCam.GetComponent<Camera>();
        Vector3 s = cam.WorldToScreenPoint(world);
        StandIn.Click(s.x, Screen.height - s.y);
        Play.Input();
    }

    /// <summary>The trigger that the level built for the first logic object of `type`.</summary>
    public static TriggerClass Trigger(eLogicObject type)
    {
        // Unlike Find, a missing object fails the test, and the failure message names the type.
        TriggerClass trigger = Find(type);
        Assert.True(trigger != null, "no " + type + " in the level");
        return trigger;
    }

    /// <summary>The trigger of the first logic object of `type`, or null when the level has none.</summary>
    public static TriggerClass Find(eLogicObject type)
    {
        // Null entries in activeSectors are skipped. Sectors are searched in list order, and the
        // first logic object of the type that has a trigger wins; objects with a null trigger are
        // passed over.
        foreach (SectorTile s in Dungeon.activeSectors)
            if (s != null)
                foreach (LogicObject l in s.goLogicList)
                    if (l.type == type && l.trigger != null) return l.trigger;
        return null;
    }

    /// <summary>A trigger used by the player, as Player_Control does on arrival.</summary>
    public static void Use(TriggerClass trigger)
    {
        // Runs the trigger through Trigger_Manager without moving the player; the 20 frames give
        // its message or effect time to appear.
        Play.Find<Trigger_Manager>().ExecTrigger(trigger);
        Play.Frames(20);
    }

    /// <summary>A hit on the player from outside (as an enemy's strike lands).</summary>
    public static void Hurt(float damage)
    {
        // Sends one physical DamageClass of the given amount through the player's own GetDamage.
        Player.GetDamage(new List<DamageClass> { new DamageClass(eDamageType.physic, damage) });
    }

    /// <summary>A deadly blow; its damage runs out over half a second.</summary>
    public static void Kill()
    {
        // Waits 30 frames before checking dead, because the damage is not all applied at once.
        Hurt(100000f);
        Play.Frames(30);
        Assert.True(Player.AI.dead);
    }

    /// <summary>
    /// Reads an instance field, public or not, by name through reflection. Throws
    /// MissingFieldException when no type in the chain declares it, and fails the cast when the
    /// stored value is not a T.
    /// </summary>
    public static T Field<T>(object target, string name)
    {
        // GetField on a derived type does not return private fields declared on its base classes,
        // so each base type is tried in turn; the declaration nearest the runtime type is the one
        // read.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, name);
    }

    /// <summary>The exit of the dungeon, the tier-up count, its reward, the shop and continue: the hub loads.</summary>
    public static void FinishStage()
    {
        // Follows the order of the screens: exit and reward count, then close, then the continue
        // that starts the hub load.
        CountTheReward();
        Play.Click("texBtClose");
        WaitFor("texBtContinue");
        Play.Click("texBtContinue");
        UntilLoaded();
        // The stage only counts as finished once the hub has loaded.
        Assert.Equal(eLevelType.hub, Game.dungeon.type);
    }

    /// <summary>The exit, its message and the reward panel's count, up to the reward shown.</summary>
    public static void CountTheReward()
    {
        // Using the exit must raise the finishStage message. Its continue opens the reward panel,
        // and the panel's own continue runs the count until the close button is drawn.
        Use(Trigger(eLogicObject.exit));
        Assert.Equal(eMessageType.finishStage, Game.message.type);
        Play.Click("message.texBtContinue");
        WaitFor("texBtContinue");
        Play.Click("texBtContinue");
        WaitFor("texBtClose");
    }

    /// <summary>A two-button message's left button (continue / accept).</summary>
    public static void Accept(eMessageType type)
    {
        // Both checks make sure the click goes to the expected message while it is active;
        // UntilLoaded then waits until any load the click started is ready.
        Assert.Equal(type, Game.message.type);
        Assert.True(Game.message.requestActive);
        Play.Click("message.texBtContinue");
        UntilLoaded();
    }
}

/// <summary>Level loading, stage flow, arena, saving, the cheat console, messages.</summary>
public class LevelTests
{
    // ---------------- level loading ----------------

    [Fact]
    public void NewCharacterLoadsTheFirstDungeonWithEverythingInPlace()
    {
        InGame.Start();
        Game_Control g = InGame.Game;
        Dungeon_Control d = InGame.Dungeon;
        Player_Control p = InGame.Player;

        Assert.Equal("game", StandIn.activeScene);
        Assert.False(g.LevelLoadingEvent.inProgress);
        Assert.Equal(eLevelType.standard, g.dungeon.type);
        // stageIndex counts from 0, so the first dungeon is index 0.
        Assert.Equal(0, g.arcade.stageIndex);

        // the sectors of the blueprint, the start and the goal among them
        List<SectorTile> sectors = new List<SectorTile>();
        // Null slots are dropped before the start and goal sectors are looked up.
        foreach (SectorTile s in d.activeSectors) if (s != null) sectors.Add(s);
        Assert.Contains(sectors, s => s.sectorFunction == eSectorFunction.start);
        SectorTile goal = sectors.Find(s => s.sectorFunction == eSectorFunction.goal);
        Assert.NotNull(goal);

        // the exit placeholder of the goal sector became the stairs, and its tiles lead to it
        LogicObject exit = goal.goLogicList.Find(l => l.type == eLogicObject.exit);
        Assert.NotNull(exit);
        Assert.Equal(eTriggerType.arcadeExit, exit.trigger.type);
        Assert.NotEmpty(exit.trigger.tiles);
        // Every tile the exit trigger lists must point back to that same trigger object in the
        // tile map, so stepping on any of those tiles reaches the exit.
        foreach (Vector2Int t in exit.trigger.tiles) Assert.Same(exit.trigger, d.activeTileMap[t.x, t.y].trigger);

        // the tile map spans the map; the enemies stand in their sectors; the player on its tile
        Assert.Equal(d.mapRange.x, d.activeTileMap.GetLength(0));
        Assert.Equal(d.mapRange.y, d.activeTileMap.GetLength(1));
        int enemies = 0;
        foreach (SectorTile s in sectors) enemies += s.enemy.Count;
        Assert.True(enemies > 0);
        LogicObject spawn = sectors.Find(s => s.sectorFunction == eSectorFunction.start).goLogicList.Find(l => l.type == eLogicObject.playerSpawn);
        // Pos2Tile turns the spawn's world position into tile coordinates, which must equal the
        // player's tile.
        Assert.Equal(Dungeon_Control.Pos2Tile(spawn.position), p.movement.tile);
        // No Placeholder object may remain once the level is built.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Placeholder>());

        // minimap of the map, HUD shown, the level's name on the screen
        Assert.NotNull(Play.Find<MinimapControl>().texMinimap);
        Assert.Equal(Vector3.zero, g.HUD.transform.localPosition);
        // The level title is a fixed prefix followed by the translated difficulty name; on failure
        // the screen text is shown.
        Assert.True(InGame.OnScreen("地穴 关卡 1 (" + Localization.Translate("enum.difficulty.Atrium") + ")"), StandIn.ScreenText());
        Assert.Empty(StandIn.errors);
    }

    // ---------------- stage flow ----------------

    [Fact]
    public void FinishingTheStageGivesTheTierUpRewardAndOpensTheHub()
    {
        InGame.Start();
        Game_Control g = InGame.Game;
        int gold = Play.Find<GUI_Inventory>().gold;

        InGame.FinishStage();
        Play.Frames(45);   // the drop falls 0.5 s and lands within 0.7 s more

        Assert.True(g.arcade.stageCleared[0]);
        // Clearing a stage sets stageCleared[0] but leaves stageIndex at 0; the index only moves
        // on when the hub exit enters the next stage, as TheHubExitEntersTheNextStage checks.
        Assert.Equal(0, g.arcade.stageIndex);
        Assert.True(Play.Find<GUI_Inventory>().gold > gold);
        // the reward item waits for the hub and is dropped there at the player's feet
        Assert.Empty(Play.Find<GUI_DungeonReward>().itemsToDropInNextHUB);
        Assert.NotEmpty(Play.Find<floorLoot>().floorItems);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void TheRewardPanelShowsTheGoldTheHeroHasAfterTheCount()
    {
        InGame.Start();
        InGame.CountTheReward();

        // Gold is read after CountTheReward, so the expected label is the total after the count,
        // formatted by the translation from a float argument and matched exactly against a Label.
        string gold = Localization.Translate("reward.player.gold", (float)Play.Find<GUI_Inventory>().gold);
        Assert.Contains(StandIn.controls, c => c.kind == "Label" && c.text == gold);
    }

    [Fact]
    public void TheHubExitEntersTheNextStage()
    {
        InGame.Start();
        InGame.FinishStage();

        // In the hub, the exit asks for confirmation with enterStage; accepting loads stage index
        // 1.
        InGame.Use(InGame.Trigger(eLogicObject.exit));
        InGame.Accept(eMessageType.enterStage);

        Assert.Equal(eLevelType.standard, InGame.Game.dungeon.type);
        Assert.Equal(1, InGame.Game.arcade.stageIndex);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void DyingOnALaterStageRevivesInTheHubAndKeepsTheDungeon()
    {
        InGame.Start();
        // setstage takes a stage number counted from 1: setstage 3 gives stageIndex 2, as the
        // assertions below show and as setstage 5 giving 4 does in
        // CommandsChangeGoldLevelStageAndDropLoot.
        InGame.Cheat("setstage 3");
        InGame.Kill();
        Assert.Equal(eMessageType.revive, InGame.Game.message.type);
        InGame.WaitFor("message.texBtRevive");

        Play.Click("message.texBtRevive");
        InGame.UntilLoaded();

        Assert.Equal(eLevelType.hub, InGame.Game.dungeon.type);
        // After a revive from this stage the index stays at 2, and the dungeon of that stage is
        // kept in dungeonSaveList under index 2.
        Assert.Equal(2, InGame.Game.arcade.stageIndex);
        Assert.False(InGame.Player.AI.dead);
        Assert.Equal(InGame.Player.lifeMax, InGame.Player.life);
        Assert.Contains(InGame.Dungeon.dungeonSaveList, s => s.stageType == eLevelType.standard && s.stageIndex == 2);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void DyingInAStageJustEnteredSendsTheStageBackByOne()
    {
        InGame.Start();
        InGame.FinishStage();
        InGame.Use(InGame.Trigger(eLogicObject.exit));
        InGame.Accept(eMessageType.enterStage);
        // Index 1 here; after the death the hub holds index 0, unlike the setstage case above,
        // where it stayed at 2.
        Assert.Equal(1, InGame.Game.arcade.stageIndex);

        InGame.Kill();
        InGame.WaitFor("message.texBtRevive");
        Play.Click("message.texBtRevive");
        InGame.UntilLoaded();

        Assert.Equal(eLevelType.hub, InGame.Game.dungeon.type);
        Assert.Equal(0, InGame.Game.arcade.stageIndex);
        // the dungeon is kept under the stage where the player died
        Assert.Contains(InGame.Dungeon.dungeonSaveList, s => s.stageType == eLevelType.standard && s.stageIndex == 1);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void CancellingTheExitKeepsThePlayerInTheDungeon()
    {
        InGame.Start();
        // The exit raises its request, which has not been answered yet.
        InGame.Use(InGame.Trigger(eLogicObject.exit));
        Assert.True(InGame.Game.message.requestActive);

        Play.Click("message.texBtCancel");
        // After cancel, no load may start, and the message must be gone both as a request and from
        // the GUI.
        Play.Frames(30);

        Assert.False(InGame.Game.message.requestActive);
        Assert.False(InGame.Game.message.showGUI);
        Assert.Equal(eLevelType.standard, InGame.Game.dungeon.type);
        Assert.False(InGame.Game.LevelLoadingEvent.inProgress);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void DyingOnTheFirstAtriumStageEndsTheGame()
    {
        InGame.Start();
        InGame.Kill();
        // On the first stage the death message offers continue only; revive must not be drawn.
        InGame.WaitFor("message.texBtContinue");
        Assert.False(InGame.OnScreen("message.texBtRevive"));

        Play.Click("message.texBtContinue");
        Play.Frames(60);

        // Continuing returns to the start menu scene.
        Assert.Equal("startGame", StandIn.activeScene);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void TheHellgateLeadsToHellAndItsExitBackToTheHub()
    {
        InGame.Start();
        InGame.FinishStage();

        // From the hub, the hellgate's gotoHell request leads to a hell level, and the exit there
        // raises backToHub instead of finishStage.
        InGame.Use(InGame.Trigger(eLogicObject.hellgate));
        InGame.Accept(eMessageType.gotoHell);
        Assert.Equal(eLevelType.hell, InGame.Game.dungeon.type);

        InGame.Use(InGame.Trigger(eLogicObject.exit));
        InGame.Accept(eMessageType.backToHub);
        Assert.Equal(eLevelType.hub, InGame.Game.dungeon.type);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void UpgradingTheDifficultyStartsOverInPurgatory()
    {
        InGame.Start();
        InGame.FinishStage();

        InGame.Use(InGame.Trigger(eLogicObject.arcadeUpgrade));
        InGame.Accept(eMessageType.upgradeDifficulty);

        Game_Control g = InGame.Game;
        // The upgrade resets progress: difficulty Purgatory, index 0, and stage 0 no longer
        // cleared.
        Assert.Equal(eGameDifficulty.Purgatory, g.arcade.difficulty);
        Assert.Equal(0, g.arcade.stageIndex);
        Assert.False(g.arcade.stageCleared[0]);
        Assert.Equal(eLevelType.standard, g.dungeon.type);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void TheHubEntryRepeatsTheLastStageFromItsSnapshot()
    {
        InGame.Start();
        InGame.Cheat("setstage 3");
        // A chest is opened on stage index 2 before the death, so its activated flag can be
        // checked again once the hub entry rebuilds that stage.
        TriggerClass chest = InGame.Trigger(eLogicObject.chestRandom);
        InGame.Use(chest);
        Assert.True(chest.activated);
        InGame.Kill();
        InGame.WaitFor("message.texBtRevive");
        Play.Click("message.texBtRevive");
        InGame.UntilLoaded();

        InGame.Use(InGame.Trigger(eLogicObject.entry));
        InGame.Accept(eMessageType.repeatLastStage);

        Game_Control g = InGame.Game;
        Assert.Equal(eLevelType.standard, g.dungeon.type);
        Assert.Equal(2, g.arcade.stageIndex);
        Assert.True(g.stats[2].loaded);
        // the chest opened before is still open
        Assert.True(InGame.Trigger(eLogicObject.chestRandom).activated);
        Assert.Empty(StandIn.errors);
    }

    // ---------------- arena ----------------

    [Fact]
    public void ArenaStartsItsFirstWave()
    {
        ToArena();
        Game_Control g = InGame.Game;
        Assert.Equal(eLevelType.arena, g.dungeon.type);
        // 30 * 30 frames give the arena's opening phase time to pass into wavePlay.
        Play.Frames(30 * 30);
        Assert.Equal(eArenaControlStage.wavePlay, g.arenaControl.controlStage);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void AWaveClearedInTimeGivesItsTimeBonus()
    {
        ToArena();
        ArenaControl arena = InGame.Game.arenaControl;
        // Waits for wavePlay, then kills every living enemy at once so the wave ends well before
        // its goal time.
        for (int i = 0; i < 30 * 40 && arena.controlStage != eArenaControlStage.wavePlay; i++) Play.Frames(1);
        foreach (Enemy_Control e in UnityEngine.Object.FindObjectsOfType<Enemy_Control>())
            if (e.AI.isAlive) e.Kill();
        // The score is read after the kills but before the frames in which the end of the wave is
        // scored.
        int score = arena.score;
        Play.Frames(2);

        // the whole seconds left of the wave's goal time, timeBonus each
        Assert.Equal(eArenaControlStage.waveDelay, arena.controlStage);
        Assert.True(arena.wavePlayGoalTime - arena.currentPlayTime >= 1f);
        // Example: goal 60, play time 42.7, timeBonus 10 gives (int)17.3 = 17 whole seconds, so
        // the score rises by 170; the >= 1 check above makes sure the bonus is not zero.
        Assert.Equal(score + (int)(arena.wavePlayGoalTime - arena.currentPlayTime) * arena.timeBonus, arena.score);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void AFinalWaveInFixedOrderSpawnsTheOthersBeforeItsBoss()
    {
        ToArena();
        ArenaControl arena = InGame.Game.arenaControl;
        List<ArenaClass.strArenaStage.strWave> waves = arena.stage[arena.stageIndex].wave;
        for (int i = 0; i < waves.Count; i++)
        {
            ArenaClass.strArenaStage.strWave wave = waves[i];
            // The element is copied out, changed and stored back, which is what makes the change
            // stick when strWave is a value type.
            wave.randomSpawnOrder = false;
            waves[i] = wave;
        }
        // the boss comes first in the final wave's list
        for (int i = 0; i < 30 && arena.controlStage != eArenaControlStage.waveDelay; i++) Play.Frames(1);
        // Once the first waveDelay begins, waveIndex is moved to the last wave, so the wave that
        // starts next is expected to be the final one.
        arena.waveIndex = waves.Count - 1;
        for (int i = 0; i < 30 * 60 && arena.controlStage != eArenaControlStage.wavePlay; i++) Play.Frames(1);
        Assert.Equal(eArenaControlStage.wavePlay, arena.controlStage);
        // An enemy of unique quality on the field shows that the boss was spawned.
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Enemy_Control>(), e => e.quality == eEnemyQualityType.unique);
        Assert.Empty(StandIn.errors);
    }

    /// <summary>A character at stage 16 continued in arena mode from the start menu.</summary>
    internal static void ToArena()
    {
        InGame.Start();
        ArcadeData ad = FileIO.LoadArcadeGame("Hero");
        // The save is edited on disk before the character is loaded again from the menu; index 15
        // is stage 16.
        ad.stageIndex = 15;
        FileIO.SaveArcadeGame(ad);
        // Escape and the exit button return to the start menu; 100 frames let the scene switch.
        InGame.Key(KeyCode.Escape);
        Play.Frames(2);
        Play.Click("texButtonExit");
        Play.Frames(100);
        // Fixed pixel coordinates, so these clicks depend on the menu layout and the screen size.
        StandIn.Click(300, 200);
        Play.Input();
        InGame.WaitFor("pinup_Hero");
        StandIn.Click(965, 225);
        Play.Input();
        Play.Click("texBtTrans256");
        Play.Click("texBtStart");
        Play.Frames(150);
        // The scene and arcadeMode are checked before waiting for the arena level to finish
        // loading.
        Assert.Equal("game", StandIn.activeScene);
        Assert.Equal(eArcadeMode.arena, InGame.Game.gameSettings.arcadeMode);
        InGame.UntilLoaded();
    }

    // ---------------- saving and continuing ----------------

    [Fact]
    public void PauseInTheHubSavesTheGameButInADungeonOnlyTheSettings()
    {
        string folder = InGame.Start();
        InGame.Cheat("gold 500");
        // In a dungeon, the pause must not write the new gold to the character save.
        StandIn.Pause(true);
        Assert.NotEqual(600, FileIO.LoadArcadeGame("Hero").gold);

        InGame.FinishStage();
        int gold = Play.Find<GUI_Inventory>().gold;
        InGame.Cheat("gold 1");
        StandIn.Pause(true);

        // In the hub, the pause writes the save: the gold on disk equals the gold after the stage
        // plus the 1 added.
        Assert.Equal(gold + 1, FileIO.LoadArcadeGame("Hero").gold);
        // A file named after the character must exist in the save folder returned by Start.
        Assert.True(File.Exists(Path.Combine(folder, "Hero.hgp")));
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void ContinuingACharacterLoadsItsSaveInTheHub()
    {
        InGame.Start();
        InGame.FinishStage();
        InGame.Cheat("lvlup 2");
        InGame.Cheat("gold 77");
        int gold = Play.Find<GUI_Inventory>().gold;
        int lvl = InGame.Player.lvl;
        // The level and gold read just before are what the character must still have after it is
        // loaded again through the menu.
        StandIn.Quit();
        InGame.Key(KeyCode.Escape);
        Play.Frames(2);
        Play.Click("texButtonExit");
        Play.Frames(100);

        StandIn.Click(300, 200);
        Play.Input();
        InGame.WaitFor("pinup_Hero");
        StandIn.Click(965, 225);
        Play.Input();
        // Unlike ToArena, texBtTrans256 is not clicked before start.
        Play.Click("texBtStart");
        Play.Frames(150);
        InGame.UntilLoaded();

        Assert.Equal(eLevelType.hub, InGame.Game.dungeon.type);
        Assert.Equal(lvl, InGame.Player.lvl);
        Assert.Equal(gold, Play.Find<GUI_Inventory>().gold);
        Assert.True(InGame.Game.arcade.stageCleared[0]);
        Assert.Empty(StandIn.errors);
    }

    // ---------------- cheat console ----------------

    [Fact]
    public void TheConsoleRunsACommandAndCloses()
    {
        InGame.Start();
        int gold = Play.Find<GUI_Inventory>().gold;

        InGame.Key(KeyCode.F9);
        // F9 alone opens the console.
        Assert.True(InGame.Game.guiCheatActive);
        StandIn.Type("gold 500");
        Play.Input();
        InGame.Key(KeyCode.Return);
        Play.Frames(2);

        Assert.Equal(gold + 500, Play.Find<GUI_Inventory>().gold);
        // After a valid command the console is closed and guiInfo[0] is turned on.
        Assert.False(InGame.Game.guiCheatActive);
        Assert.True(InGame.Game.guiInfo[0].on);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void AWrongCommandShowsSyntaxMismatchAndUpRecallsIt()
    {
        InGame.Start();
        InGame.Key(KeyCode.F9);
        StandIn.Type("golden 5");
        Play.Input();
        InGame.Key(KeyCode.Return);
        Play.Frames(2);

        // A wrong command leaves the console open with the error text drawn.
        Assert.True(InGame.Game.guiCheatActive);
        Assert.True(InGame.OnScreen("Syntax Mismatch !"), StandIn.ScreenText());

        // UpArrow brings the last command back into the input, where it is drawn again.
        InGame.Key(KeyCode.UpArrow);
        Play.Frames(2);
        Assert.True(InGame.OnScreen("golden 5"), StandIn.ScreenText());
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void CommandsChangeGoldLevelStageAndDropLoot()
    {
        InGame.Start();
        Game_Control g = InGame.Game;
        Player_Control p = InGame.Player;

        InGame.Cheat("gold -100000");
        Assert.Equal(0, Play.Find<GUI_Inventory>().gold);   // clamped at 0

        InGame.Cheat("lvlUp 3");
        // lvlUp adds levels: 4 is expected after adding 3.
        Assert.Equal(4, p.lvl);

        InGame.Cheat("setstage 5");
        // setstage 5 gives stageIndex 4.
        Assert.Equal(4, g.arcade.stageIndex);

        int floor = Play.Find<floorLoot>().floorItems.Count;
        // Only a rise in the number of floor items is checked, not what the command dropped.
        InGame.Cheat("loot chestUnique 10 3");
        Play.Frames(40);   // each drop falls, then lands
        Assert.True(Play.Find<floorLoot>().floorItems.Count > floor);
        Assert.Empty(StandIn.errors);
    }

    // ---------------- messages, hints, FPS ----------------

    [Fact]
    public void TheFirstHintIsShownAndItsOkLeadsToTheNextAfterItsDelay()
    {
        InGame.Start();
        Game_Control g = InGame.Game;
        // tutorial[2] is the hint shown first, and while it is active, touches on the screen are
        // locked.
        Assert.True(g.tutorial[2].active);
        Assert.True(g.hintsLockScreenTouch);
        Assert.True(InGame.OnScreen("tutorial[2].texture"));

        // The ok button marks the hint done and unlocks the screen at once; the next hint,
        // tutorial[0], waits for its delay.
        Play.Click("texOkButton");
        Assert.True(g.tutorial[2].done);
        Assert.False(g.hintsLockScreenTouch);
        Play.Frames(40);   // delay 1 s
        Assert.True(g.tutorial[0].active);
        Assert.True(InGame.OnScreen("tutorial[0].texture"), StandIn.ScreenText());
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void AMessageStaysItsTimeAndFadesOut()
    {
        InGame.Start();
        Game_Control g = InGame.Game;
        // The text is expected back as one control's text, line break included.
        g.InitOnScreenMessage(eMessageType.center, new List<string> { "first\nsecond" }, eMessagePos.up, 1f);
        Play.Frames(15);
        Assert.True(InGame.OnScreen("first\nsecond"), StandIn.ScreenText());

        Play.Frames(60);   // fade in 0.3 s, stay 1 s, fade out 0.5 s
        Assert.False(g.message.showGUI);
        Assert.False(InGame.OnScreen("first\nsecond"));
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void DamageNumbersRiseAndTheFpsCounterShows()
    {
        InGame.Start();
        InGame.HintsOff();
        Game_Control g = InGame.Game;
        g.InitDamageMessage(InGame.Player.transform.position, new DamageClass(eDamageType.physic, 12.9f));
        Play.Frames(1);
        // 12.9 is drawn as "12", and OnScreen matches whole text only, so the number is cut, not
        // rounded.
        Assert.True(InGame.OnScreen("12"), StandIn.ScreenText());
        Play.Frames(40);   // gone after a second
        Assert.False(InGame.OnScreen("12"));

        // options, video tab, the FPS checkbox, close
        InGame.Key(KeyCode.Escape);
        Play.Frames(2);
        // The video tab and the FPS checkbox are found by position after their translated labels,
        // as in HintsOff.
        InGame.Press(InGame.After(Localization.Translate("enum.optionsMenuNames.Video"), "Button"));
        InGame.Press(InGame.After(Localization.Translate("options.video.showFPS"), "Button"));
        Play.Click("texButtonCancel");
        Assert.True(g.gameSettings.showFps);
        Play.Frames(10);
        // After ten frames the counter must hold a value above 0, and that number must be drawn.
        Assert.True(g.lastFpsCount > 0);
        Assert.True(InGame.OnScreen(g.lastFpsCount.ToString()), StandIn.ScreenText());
        Assert.Empty(StandIn.errors);
    }
}
