/*
 * Exercises the player and enemies inside a dungeon run, driven through InGame taps, keys and
 * console cheats and advanced frame by frame. Spawn finds a freshly cheated enemy by comparing the
 * enemies before and after. FightUntilDead keeps tapping that enemy while the player is idle. The
 * "sleep on" cheat keeps enemies out of tests that don't need them, and strength cheats keep
 * fights short. Timed behaviour is waited out in frames, with 45 frames covering the 1 s timers
 * mentioned in the comments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Moving, fighting, skills, potions and death, the enemies' AI.</summary>
public class PlayerTests
{
    /// <summary>An enemy of `monster` spawned by the console next to the player (it appears after its 1 s timer).</summary>
    static Enemy_Control Spawn(string monster)
    {
        // A snapshot of the existing enemies, so the new one can be told apart after the spawn.
        List<Enemy_Control> before = new List<Enemy_Control>(UnityEngine.Object.FindObjectsOfType<Enemy_Control>());
        InGame.Cheat("spawn " + monster);
        // Forty-five frames outlast the spawn's 1 s timer.
        Play.Frames(45);
        foreach (Enemy_Control e in UnityEngine.Object.FindObjectsOfType<Enemy_Control>())
            if (!before.Contains(e)) return e;
        // Assert.Fail throws, so the return after it is never reached.
        Assert.Fail("nothing spawned");
        return null;
    }

    /// <summary>Taps on the enemy whenever the player stands idle, until it dies (or time runs out).</summary>
    static void FightUntilDead(Enemy_Control enemy, int maxFrames = 1800)
    {
        Player_Control p = InGame.Player;
        // Advances five frames per step, up to maxFrames. The loop can end with the enemy still
        // alive, so callers assert the death themselves.
        for (int f = 0; f < maxFrames && enemy.AI.isAlive; f += 5)
        {
            // A tap is only sent while the player is idle (observe), so an attack in progress is
            // not cut off. The tap aims 0.5 units above the enemy's position.
            if (p.AI.state == ePlayerState.observe) InGame.Tap(enemy.transform.position + new Vector3(0f, 0.5f, 0f));
            Play.Frames(5);
        }
    }

    // ---------------- move ----------------

    [Fact]
    public void TappingTheFloorWalksThePlayerToThatTile()
    {
        InGame.Start();
        InGame.HintsOff();
        InGame.Cheat("sleep on");   // no enemy interferes
        Player_Control p = InGame.Player;
        // The goal is 8 tiles right and 6 tiles up from where the player stands.
        Vector2Int goal = p.movement.tile + new Vector2Int(8, 6);

        InGame.Tap(Dungeon_Control.Tile2Pos(goal));
        // The state switches to walk on the tap itself, before any frame passes.
        Assert.Equal(ePlayerState.walk, p.AI.state);
        Play.Frames(90);

        Assert.Equal(goal, p.movement.tile);
        Assert.Equal(ePlayerState.observe, p.AI.state);
        // The tile map must also record the player as the entity on the goal tile.
        Assert.Equal(eTileEntity.player, InGame.Dungeon.activeTileMap[goal.x, goal.y].entity);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void AHintOnTheScreenStopsTheTapFromMovingThePlayer()
    {
        InGame.Start();
        Player_Control p = InGame.Player;
        Vector2Int start = p.movement.tile;
        // Hints are left on here, and they lock touches by default.
        Assert.True(InGame.Game.hintsLockScreenTouch);

        InGame.Tap(Dungeon_Control.Tile2Pos(start + new Vector2Int(8, 6)));
        Play.Frames(30);

        Assert.Equal(start, p.movement.tile);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void APathLeadsAroundAWallTile()
    {
        InGame.Start();
        Dungeon_Control d = InGame.Dungeon;
        Vector2Int start = InGame.Player.movement.tile;
        Vector2Int goal = start + new Vector2Int(6, 0);
        // a wall across the straight way
        for (int y = -3; y <= 3; y++) d.activeTileMap[start.x + 3, start.y + y].type = eTileType.wall;

        // The last argument is passed as 400; the path is given in tiles and ends on the goal.
        List<Vector2Int> path = d.MakePath(Dungeon_Control.Tile2Pos(start), Dungeon_Control.Tile2Pos(goal), 400);

        Assert.NotNull(path);
        Assert.Equal(goal, path[path.Count - 1]);
        foreach (Vector2Int t in path) Assert.NotEqual(eTileType.wall, d.activeTileMap[t.x, t.y].type);
        // each leg is a straight line the wall does not cross
        Vector2Int from = start;
        foreach (Vector2Int t in path)
        {
            // checkTileLoS returning the target itself means nothing blocks the straight line, so
            // every leg of the path is walkable as a line.
            Assert.Equal(t, d.checkTileLoS(from, t));
            from = t;
        }
    }

    // ---------------- attack, kill, experience, level up ----------------

    [Fact]
    public void KillingAnEnemyGivesItsExperienceAndCountsTheKill()
    {
        InGame.Start();
        InGame.HintsOff();
        InGame.Cheat("stats str 500");
        Player_Control p = InGame.Player;
        Enemy_Control enemy = Spawn("skeleton 1");
        // The enemy's xp is read before the fight, because the enemy is destroyed later.
        float xp = enemy.xp;

        FightUntilDead(enemy);

        Assert.False(enemy.AI.isAlive);
        // The experience gained is the enemy's xp times the dungeon's experienceScale.
        Assert.Equal(xp * InGame.Game.dungeon.experienceScale, p.exp);
        Assert.Equal(1, InGame.Game.stats[0].killedEnemies[(int)eEnemyQualityType.normal]);
        // Two hundred frames cover the corpse's removal. After that the destroyed object compares
        // equal to null under Unity's equality.
        Play.Frames(200);   // the corpse sinks and is removed after 5 s
        Assert.True(enemy == null);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void EnoughExperienceRaisesTheLevelAndShowsIt()
    {
        InGame.Start();
        InGame.HintsOff();
        InGame.Cheat("stats str 3000");
        InGame.Cheat("stats dex 3000");
        Player_Control p = InGame.Player;

        for (int i = 0; i < 3; i++)   // 3 x 40 xp, level 2 starts above 100
        {
            Enemy_Control enemy = Spawn("skeleton 5");
            FightUntilDead(enemy);
            Assert.False(enemy.AI.isAlive);
            // The level stays 1 after the first two kills and becomes 2 after the third.
            Assert.Equal(i < 2 ? 1 : 2, p.lvl);
        }

        Assert.Equal(eMessageType.lvlUp, InGame.Game.message.type);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void AnEnemyFarBelowThePlayersLevelGivesNoExperience()
    {
        InGame.Start();
        InGame.HintsOff();
        InGame.Cheat("lvlup 9");
        InGame.Cheat("stats str 500");
        Player_Control p = InGame.Player;
        float exp = p.exp;
        Enemy_Control enemy = Spawn("skeleton 1");   // level 1 + 3 < 10

        FightUntilDead(enemy);

        Assert.False(enemy.AI.isAlive);
        // Experience is unchanged after the kill.
        Assert.Equal(exp, p.exp);
        Assert.Empty(StandIn.errors);
    }

    // ---------------- skills ----------------

    [Fact]
    public void ASkillKeyCastsItsSkillAndStartsTheCooldown()
    {
        InGame.Start();
        InGame.HintsOff();
        InGame.Cheat("sleep on");   // no enemy interferes
        Player_Control p = InGame.Player;
        Skillbutton_Control buttons = Play.Find<Skillbutton_Control>();

        // Key 3 is skill button index 2.
        InGame.Key(KeyCode.Alpha3);
        Assert.Equal(ePlayerState.skill, p.AI.state);
        Assert.True(Button(buttons, 2).cooldownON);
        Assert.False(Button(buttons, 2).ready);

        // an empty slot does nothing
        InGame.Key(KeyCode.Alpha1);
        // Slot 0 is empty, so its key starts no cooldown.
        Assert.False(Button(buttons, 0).cooldownON);

        Play.Frames(45);   // the 1 s cooldown runs out
        Assert.False(Button(buttons, 2).cooldownON);
        Assert.True(Button(buttons, 2).ready);
        Assert.Empty(StandIn.errors);
    }

    static SkillButton Button(Skillbutton_Control control, int index)
    {
        // Reads the control's skillButton array by its field name.
        return InGame.Field<SkillButton[]>(control, "skillButton")[index];
    }

    // ---------------- potions, life, death ----------------

    [Fact]
    public void SpaceDrinksOnePullOfThePotion()
    {
        InGame.Start();
        InGame.HintsOff();
        InGame.Cheat("sleep on");   // no enemy interferes
        Player_Control p = InGame.Player;
        // The player is hurt first, so a pull has room to heal.
        InGame.Hurt(30f);
        Play.Frames(30);
        float life = p.life;
        float potion = p.potion.life;
        // One pull is the potion's maximum divided by pullSize. For example, 100 over 4 pulls
        // gives 25.
        float pull = p.potion.lifeMax / p.potion.pullSize;

        InGame.Key(KeyCode.Space);

        // Healing is capped at lifeMax and compared to two decimal places.
        Assert.Equal(Mathf.Min(p.lifeMax, life + pull), p.life, 2);
        Assert.True(p.potion.life < potion);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void AnEmptyPotionGivesNothing()
    {
        InGame.Start();
        InGame.HintsOff();
        InGame.Cheat("sleep on");   // no enemy interferes
        Player_Control p = InGame.Player;
        // pullSize + 1 presses drain the potion past its last full pull.
        for (int i = 0; i < p.potion.pullSize + 1; i++) InGame.Key(KeyCode.Space);
        // Less than one pull remains.
        Assert.True(p.potion.life < p.potion.lifeMax / p.potion.pullSize);
        InGame.Hurt(30f);
        Play.Frames(30);
        float life = p.life;

        InGame.Key(KeyCode.Space);

        // Life is unchanged, so the leftover potion gave nothing.
        Assert.Equal(life, p.life, 2);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void DeathStopsThePlayerAndShowsTheDeathScreen()
    {
        InGame.Start();
        InGame.HintsOff();
        InGame.Cheat("sleep on");   // no enemy interferes
        InGame.Kill();

        Assert.True(InGame.Player.AI.dead);
        // Death puts every enemy to sleep.
        Assert.True(InGame.Game.allEnemiesSleep);
        InGame.WaitFor("message.texDead");
        // no tap moves a dead player
        Vector2Int tile = InGame.Player.movement.tile;
        InGame.Tap(Dungeon_Control.Tile2Pos(tile + new Vector2Int(6, 6)));
        Play.Frames(20);
        // The dead player stays on the same tile after the tap.
        Assert.Equal(tile, InGame.Player.movement.tile);
        Assert.Empty(StandIn.errors);
    }

    // ---------------- enemy AI ----------------

    [Fact]
    public void AnEnemyHitByThePlayerStrikesBack()
    {
        InGame.Start();
        InGame.HintsOff();
        Player_Control p = InGame.Player;
        Enemy_Control enemy = Spawn("skeleton 1");
        float life = p.life;

        // Keeps attacking until the player loses any life, or 600 frames pass.
        for (int f = 0; f < 600 && p.life >= life; f += 5)
        {
            if (p.AI.state == ePlayerState.observe) InGame.Tap(enemy.transform.position + new Vector3(0f, 0.5f, 0f));
            Play.Frames(5);
        }

        Assert.True(p.life < life);
        // The enemy that struck back is listed in Spawn_Control's inFight list.
        Assert.Contains(enemy, Play.Find<Spawn_Control>().enemies[(int)eEnemyList.inFight]);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void AnEnemyThatSeesThePlayerComesToAttack()
    {
        InGame.Start();
        InGame.HintsOff();
        Player_Control p = InGame.Player;
        Enemy_Control goblin = null;
        foreach (Enemy_Control e in UnityEngine.Object.FindObjectsOfType<Enemy_Control>())
            if (goblin == null || Vector3.Distance(e.transform.position, p.transform.position) < Vector3.Distance(goblin.transform.position, p.transform.position)) goblin = e;
        // The tap walks the player 60% of the way toward that enemy.
        InGame.Tap(Vector3.Lerp(p.transform.position, goblin.transform.position, 0.6f));
        float life = p.life;
        bool attacked = false;

        for (int f = 0; f < 300; f++)
        {
            Play.Frames(1);
            // The state is accumulated over every frame, because attack or rush may only last
            // briefly.
            attacked |= goblin.AI.state == eEnemyState.attack || goblin.AI.state == eEnemyState.rush;
        }

        Assert.True(attacked);
        Assert.True(p.life < life);
    }

    [Fact]
    public void AStunnedEnemyWaitsItsTimeThenRages()
    {
        InGame.Start();
        InGame.HintsOff();
        Enemy_Control enemy = Spawn("skeleton 1");

        enemy.ForceState(eEnemyState.stunned, 1f);
        Play.Frames(2);
        Assert.Equal(eEnemyState.stunned, enemy.AI.state);
        // Forty-five frames cover the 1 s stun even at its ±20% spread.
        Play.Frames(45);   // 1 s (±20 %)
        Assert.NotEqual(eEnemyState.stunned, enemy.AI.state);
        Assert.True(enemy.AI.enraged);
        Assert.Empty(StandIn.errors);
    }
}
