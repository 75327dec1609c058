using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The skill tree (GUI_Skilltree), the dungeon reward after a stage (GUI_DungeonReward) and the
/// options window (GUI_GameSettings), driven by clicks as the player does.
/// </summary>
public class SkillOptionsTests
{
    const int Warrior = (int)eSkillTreeType.Warrior;
    const int Hunter = (int)eSkillTreeType.Hunter;
    // the skills by their keyName: their NameID is the name from the language file
    const string Impale = "Skills.00.02";
    const string Bleed = "Skills.00.03";
    const string Agility = "Skills.01.04";

    // ---------------- skill tree ----------------

    [Fact]
    public void TierUpLevelUpEquipAndCloseUpdateStatsAndSkillButtons()
    {
        Game_Control game = Hero.NewGame();
        Player_Control player = Play.Find<Player_Control>();
        GUI_Skilltree tree = Play.Find<GUI_Skilltree>();
        Skillbutton_Control buttons = Play.Find<Skillbutton_Control>();
        int tierPoints = tree.tier[Warrior].skillPointsOnTier[0];
        player.skillPointsAvaliable += tierPoints + 1;   // as the "skillup" command does
        int points = player.skillPointsAvaliable;
        float defense = player.defense.rating;

        OpenTree(game);
        Play.Click("texTreeInactive");   // the first tree button: the warrior's
        // the tree opens on its tier view: each click raises the tier level by one point
        for (int i = 0; i < tierPoints; i++) Play.Click("texButtonLvlUpOn");
        Assert.Equal(tierPoints, tree.tier[Warrior].lvl);

        // Impale sits on tier 1, open now: learn it and drag it to the first quick slot
        SelectSkill(tree, Warrior, Impale);
        Play.Click("texButtonLvlUpOn");
        SkillClass impale = Skill(tree, Warrior, Impale);
        Assert.Equal(1, impale.lvl);
        Assert.Equal(points - tierPoints - 1, player.skillPointsAvaliable);
        Assert.Equal(tierPoints + 1, player.skillPointsUsed);
        Hero.Drag(Center(impale.rectButton), Slot(tree, 0));
        Assert.Equal(new Vector2Int(Warrior, tree.skills[Warrior].IndexOf(impale)), tree.skillsEquip[0]);

        // closing updates the stats (the warrior's tier adds defense) and the HUD's skill buttons
        Play.Click("texButtonCancel");
        Assert.False(tree.guiActive);
        Assert.Equal(defense + tierPoints * player.init.defenseRatingPerWarriorTier, player.defense.rating, 2);
        Assert.True(buttons.buttonGO[0].activeInHierarchy);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void ASkillWaitsForItsTierAndABoosterForItsParent()
    {
        Game_Control game = Hero.NewGame();
        Player_Control player = Play.Find<Player_Control>();
        GUI_Skilltree tree = Play.Find<GUI_Skilltree>();
        player.skillPointsAvaliable += 10;
        OpenTree(game);
        Play.Click("texTreeInactive");

        SelectSkill(tree, Warrior, Impale);
        Assert.DoesNotContain(StandIn.controls, c => c.text == "texButtonLvlUpOn");
        Play.Click("texTierUpOff");
        for (int i = 0; i < tree.tier[Warrior].skillPointsOnTier[0]; i++) Play.Click("texButtonLvlUpOn");

        // Bleed boosts Impale: locked until Impale is learned
        SelectSkill(tree, Warrior, Bleed);
        Assert.DoesNotContain(StandIn.controls, c => c.text == "texButtonLvlUpOn");
        SelectSkill(tree, Warrior, Impale);
        Play.Click("texButtonLvlUpOn");
        SelectSkill(tree, Warrior, Bleed);
        Play.Click("texButtonLvlUpOn");
        Assert.Equal(1, Skill(tree, Warrior, Bleed).lvl);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void APassiveSkillRaisesItsStatOnClose()
    {
        Game_Control game = Hero.NewGame();
        Player_Control player = Play.Find<Player_Control>();
        GUI_Skilltree tree = Play.Find<GUI_Skilltree>();
        SkillClass agility = Skill(tree, Hunter, Agility);
        player.skillPointsAvaliable += 30;
        OpenTree(game);
        // the hunter's tier view is open first: raise the tier to Agility's row
        if (agility.tier > 0)
            for (int i = 0; i < tree.tier[Hunter].skillPointsOnTier[agility.tier - 1]; i++) Play.Click("texButtonLvlUpOn");
        int dex = player.dex;
        SelectSkill(tree, Hunter, Agility);
        // its name, info and the label of its shown param come from the language file
        // (<keyName>.description.lines: name║info1║info2║info3, .property.lines: [i]label║prefix║suffix)
        string[] description = Localization.Translate(Agility + ".description.lines").Split('║');
        Assert.Equal(4, description.Length);
        string[] property = Localization.Translate(Agility + ".property.lines").Split('║');
        Assert.Equal(3, property.Length);
        Assert.StartsWith("[0]", property[0]);
        Assert.Equal(description[0], agility.NameID);
        Assert.Equal(property[0].Substring(3), agility.param[0].strParamText);
        Assert.Equal(property[1], agility.param[0].strParamPrefix);
        Assert.Contains(StandIn.controls, c => c.kind == "Label" && c.text == description[0]);
        Assert.Contains(StandIn.controls, c => c.kind == "Label" && c.text == description[1]);
        Assert.Contains(StandIn.controls, c => c.kind == "Label" && c.text == property[0].Substring(3));
        Play.Click("texButtonLvlUpOn");
        Assert.Equal(1, agility.lvl);
        // the stats follow when the tree is closed
        Play.Click("texButtonCancel");
        Assert.True(player.dex > dex);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void ResetInTheHubRefundsEveryPointAndCloseSaves()
    {
        Game_Control game = Hero.NewGame();
        Player_Control player = Play.Find<Player_Control>();
        GUI_Skilltree tree = Play.Find<GUI_Skilltree>();
        int tierPoints = tree.tier[Warrior].skillPointsOnTier[0];
        player.skillPointsAvaliable += tierPoints + 1;
        int points = player.skillPointsAvaliable;

        // no reset in a dungeon
        OpenTree(game);
        Play.Click("texTreeInactive");
        Play.Click("texButtonLvlUpOn");
        Assert.DoesNotContain(StandIn.controls, c => c.text == "texResetButton");
        Play.Click("texButtonCancel");

        Hero.ToHub(game);
        int resets = player.skillReset;
        float defense = player.defense.rating;
        OpenTree(game);
        for (int i = 1; i < tierPoints; i++) Play.Click("texButtonLvlUpOn");
        SelectSkill(tree, Warrior, Impale);
        Play.Click("texButtonLvlUpOn");
        Hero.Drag(Center(Skill(tree, Warrior, Impale).rectButton), Slot(tree, 2));
        Assert.True(tree.skillsEquip[2].y >= 0);

        Play.Click("texResetButton");
        Play.Click("texBtContinue");
        Assert.Equal(points, player.skillPointsAvaliable);
        Assert.Equal(0, player.skillPointsUsed);
        Assert.Equal(resets - 1, player.skillReset);
        Assert.Equal(0, tree.tier[Warrior].lvl);
        Assert.Equal(0, Skill(tree, Warrior, Impale).lvl);
        Assert.True(tree.skillsEquip[2].y < 0);

        // closing in the hub saves the character
        string save = Path.Combine(Application.persistentDataPath, game.playerName + ".hgp");
        File.Delete(save);
        Play.Click("texButtonCancel");
        Assert.True(player.defense.rating < defense);
        Assert.True(File.Exists(save));
        Assert.Equal((resets - 1) * 10 + 666, int.Parse(FileIO.LoadArcadeGame(game.playerName).setresHex, System.Globalization.NumberStyles.HexNumber));
        Assert.Empty(StandIn.errors);
    }

    static void OpenTree(Game_Control game)
    {
        // as the skill button of the HUD does (Input_Control.cs:484)
        Play.Find<GUI_Skilltree>().waitMouseUp = true;
        game.setGUI(eGuiMode.skills, true);
        Play.Frames(2);
        Assert.True(Play.Find<GUI_Skilltree>().guiActive);
    }

    static SkillClass Skill(GUI_Skilltree tree, int treeIndex, string keyName)
    {
        SkillClass skill = tree.skills[treeIndex].Find(s => s.keyNameID == keyName);
        Assert.NotNull(skill);
        return skill;
    }

    static void SelectSkill(GUI_Skilltree tree, int treeIndex, string keyName)
    {
        Vector2 at = Center(Skill(tree, treeIndex, keyName).rectButton);
        StandIn.Click(at.x, at.y);
        Play.Input();
        Play.Frames(1);
    }

    /// <summary>The middle of a quick slot of the tree (square, in boxes).</summary>
    static Vector2 Slot(GUI_Skilltree tree, int i)
    {
        Rect pos = tree.posSkillsEquip[i];
        return new Vector2((pos.x + pos.width / 2) * Hero.Box, (pos.y + pos.width / 2) * Hero.Box);
    }

    static Vector2 Center(Rect r)
    {
        return new Vector2(r.x + r.width / 2, r.y + r.height / 2);
    }

    // ---------------- dungeon reward ----------------

    [Fact]
    public void FinishingAStageCountsTheRatingUpThenGivesGoldAndAnItemForTheHub()
    {
        Game_Control game = Hero.NewGame();
        GUI_DungeonReward reward = Play.Find<GUI_DungeonReward>();
        GUI_Inventory inventory = Play.Find<GUI_Inventory>();
        floorLoot loot = Play.Find<floorLoot>();
        int gold = inventory.gold;
        int score = game.arcade.score;

        // the exit of the dungeon asks to finish the stage (Trigger_Manager.cs:908)
        game.InitOnScreenMessage(eMessageType.finishStage);
        Play.Frames(30);
        Play.Click(game.message.texBtContinue.name);
        Assert.True(reward.showGUI);

        // the count-up runs stage by stage, then the reward window shows the item
        Play.Frames(400);
        Assert.Single(reward.itemsToDropInNextHUB);
        ItemClass item = reward.itemsToDropInNextHUB[0];
        Assert.Contains(item.quality, new[] { eItemQuality.magic, eItemQuality.rare });
        Assert.InRange(inventory.gold, gold, gold + game.dungeon.gold);
        Assert.True(game.arcade.score > score);

        // continue: the shop counts the soulpoints; its close leads back to the continue button
        Play.Click(reward.texBtContinue.name);
        Play.Frames(300);
        Play.Click("texBtClose");
        Play.Frames(60);
        Assert.True(reward.backFromShop);
        Play.Click(reward.texBtContinue.name);
        Play.Frames(200);
        Assert.False(reward.showGUI);
        Assert.Equal(eLevelType.hub, game.dungeon.type);
        Assert.True(game.arcade.stageCleared[0]);
        // the reward item lies on the floor of the hub
        Assert.Contains(loot.floorItems, l => l.Item == item);

        // the next stage's count-up only adds to the score
        score = game.arcade.score;
        reward.InitTierup();
        for (int f = 0; f < 400; f++)
        {
            Play.Frames(1);
            Assert.True(game.arcade.score >= score, "score fell from " + score + " to " + game.arcade.score);
            score = game.arcade.score;
        }
        Assert.Empty(StandIn.errors);
    }

    // ---------------- options ----------------

    [Fact]
    public void GameTabTogglesAndSlidersChangeTheirSettings()
    {
        Game_Control game = Hero.NewGame();
        GUI_GameSettings o = OpenOptions();
        Assert.Equal(eOptionsMenu.Game, o.activeMenu);
        var toggles = new List<KeyValuePair<Rect, Func<bool>>>
        {
            Toggle(o.posMinimapCheckbox, () => o.showMinimap),
            Toggle(o.posAutofightCheckbox, () => o.autofight),
            Toggle(o.posAutohealCheckbox, () => o.autoheal),
            Toggle(o.posAutoOpen1Checkbox, () => o.autoOpenChests),
            Toggle(o.posAutoOpen2Checkbox, () => o.autoOpenShrines),
            Toggle(o.posShowDamageCheckbox, () => o.showDamageNumbers),
            Toggle(o.posShowTargetOutlineCheckbox, () => o.showTargetVisualisation),
            Toggle(o.posAutoStatCheckbox, () => o.adjustStatsForItems),
            Toggle(o.posTutorialCheckbox, () => o.showHints),
        };
        AssertEachToggleFlips(toggles);

        // the three sliders: a press at the middle of the bar sets one half
        Press(Bar(o.posMinimapEnergy, 0.5f));
        Assert.Equal(0.5f, o.minimapValue, 2);
        Press(Bar(o.posAutofightEnergy, 0.25f));
        Assert.Equal(0.25f, o.autofightValue, 2);
        Hero.Drag(Bar(o.posAutohealEnergy, 0.1f), Bar(o.posAutohealEnergy, 0.75f));
        Assert.Equal(0.75f, o.autohealValue, 2);

        // closing hands them to the game's settings
        bool minimap = o.showMinimap;
        Play.Click("texButtonCancel");
        Assert.False(o.guiActive);
        Assert.Equal(minimap, game.gameSettings.showMinimap);
        Assert.Equal(0.5f, game.gameSettings.minimapValue, 2);
        Assert.Equal(0.75f, game.gameSettings.autohealValue, 2);
        Assert.Equal(o.showHints, game.gameSettings.showHints);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void VideoTabTogglesAndQualityChangeTheirSettings()
    {
        Game_Control game = Hero.NewGame();
        GUI_GameSettings o = OpenOptions();
        Tab(eOptionsMenu.Video);
        Assert.Equal(eOptionsMenu.Video, o.activeMenu);
        if (!o.lightQualityHigh) Press(Center(Box(o.posLightQualityHighCheckbox, true)));
        Assert.True(o.lightQualityHigh);
        var toggles = new List<KeyValuePair<Rect, Func<bool>>>
        {
            Toggle(o.posShowFPSCheckbox, () => o.showFps),
            Toggle(o.posParticlesCheckbox, () => o.showWeatherParticles),
            Toggle(o.posFogCheckbox, () => o.showFogMesh),
            Toggle(o.posShadowsCheckbox, () => o.renderShadows),
            Toggle(o.posShowLootCheckbox, () => o.showFloorLoot),
        };
        AssertEachToggleFlips(toggles);

        // high quality light off takes the shadows with it; then shadows cannot be turned on
        if (!o.renderShadows) Press(Center(Box(o.posShadowsCheckbox)));
        Assert.True(o.renderShadows);
        Press(Center(Box(o.posLightQualityHighCheckbox, true)));
        Assert.False(o.lightQualityHigh);
        Assert.False(o.renderShadows);
        Press(Center(Box(o.posShadowsCheckbox)));
        Assert.False(o.renderShadows);

        // the quality slider snaps to 0..4 and asks for a restart
        Press(Bar(o.posGraphicsQualityEnergy, 1f));
        Assert.Equal(4, o.graphicsQuality);
        Press(Bar(o.posGraphicsQualityEnergy, 0f));
        Assert.Equal(0, o.graphicsQuality);
        Assert.Equal(o.graphicsQuality != o.oldGraphicsQuality, StandIn.controls.Exists(c => c.kind == "Label" && c.text == Localization.Translate("options.video.restartToApply")));

        Play.Click("texButtonCancel");
        Assert.Equal(0, game.gameSettings.graphicsQuality);
        Assert.False(game.gameSettings.lightQualityHigh);
        Assert.Equal(o.showFloorLoot, game.gameSettings.showFloorLoot);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void AudioTabSetsTheMixerVolumesInDecibels()
    {
        Game_Control game = Hero.NewGame();
        GUI_GameSettings o = OpenOptions();
        Tab(eOptionsMenu.Audio);
        Assert.Equal(eOptionsMenu.Audio, o.activeMenu);
        UnityEngine.Audio.AudioMixer mixer = game.mixerMaster.audioMixer;

        // a bar maps 0..1 to -80..+20 dB: 0.8 is 0 dB
        Press(AudioBar(o, eAudioMixerType.Master, 0.8f));
        Assert.Equal(0.8f, o.audioVolume[(int)eAudioMixerType.Master], 2);
        Assert.Equal(0f, Db(mixer, "VolumeMaster"), 0);
        Press(AudioBar(o, eAudioMixerType.Music, 0f));
        Assert.Equal(-80f, Db(mixer, "VolumeMusic"), 0);
        Hero.Drag(AudioBar(o, eAudioMixerType.Ambient, 0.2f), AudioBar(o, eAudioMixerType.Ambient, 0.5f));
        Assert.Equal(-30f, Db(mixer, "VolumeAmbient"), 0);

        // mute drops a channel to -80 dB and unmute brings its volume back
        Press(AudioBar(o, eAudioMixerType.UI, 0.6f));
        Assert.Equal(-20f, Db(mixer, "VolumeUI"), 0);
        Press(Mute(o, eAudioMixerType.UI));
        Assert.True(o.audioMute[(int)eAudioMixerType.UI]);
        Assert.Equal(-80f, Db(mixer, "VolumeUI"), 0);
        Press(Mute(o, eAudioMixerType.UI));
        Assert.False(o.audioMute[(int)eAudioMixerType.UI]);
        Assert.Equal(-20f, Db(mixer, "VolumeUI"), 0);

        // dragging a muted channel unmutes it
        Press(Mute(o, eAudioMixerType.Action));
        Press(AudioBar(o, eAudioMixerType.Action, 1f));
        Assert.False(o.audioMute[(int)eAudioMixerType.Action]);
        Assert.Equal(20f, Db(mixer, "VolumeGame"), 0);

        Play.Click("texButtonCancel");
        Assert.Equal(0.8f, game.gameSettings.audioVolume[(int)eAudioMixerType.Master], 2);
        Assert.False(game.gameSettings.audioMute[(int)eAudioMixerType.UI]);
        Assert.Empty(StandIn.errors);
    }

    static GUI_GameSettings OpenOptions()
    {
        // Escape opens the options (Input_Control.cs:113)
        StandIn.Key(KeyCode.Escape);
        Play.Input();
        Play.Frames(2);
        GUI_GameSettings o = Play.Find<GUI_GameSettings>();
        Assert.True(o.guiActive);
        return o;
    }

    /// <summary>A click on a tab's marker: three equal tabs between one box margins.</summary>
    static void Tab(eOptionsMenu menu)
    {
        float box = Screen.height / 8;
        float width = (Screen.width - 2f * box) / 3f;
        Press(new Vector2(box + ((int)menu + 0.5f) * width, 0.5f * box));
    }

    static KeyValuePair<Rect, Func<bool>> Toggle(Rect pos, Func<bool> setting)
    {
        return new KeyValuePair<Rect, Func<bool>>(pos, setting);
    }

    static void AssertEachToggleFlips(List<KeyValuePair<Rect, Func<bool>>> toggles)
    {
        foreach (KeyValuePair<Rect, Func<bool>> t in toggles)
        {
            bool before = t.Value();
            Rect r = Box(t.Key);
            Press(Center(r));
            Assert.NotEqual(before, t.Value());
            GuiControl box = StandIn.controls.Find(c => c.kind == "Button" && Math.Abs(c.rect.x - r.x) < 1 && Math.Abs(c.rect.y - r.y) < 1);
            Assert.Equal(t.Value() ? "texCheckBoxOn" : "texCheckBoxOff", box.text);
        }
    }

    /// <summary>A rect of the options laid out in boxes from the middle of the screen
    /// (GUI_GameSettings.InitGUI); the high quality light checkbox is one box square.</summary>
    static Rect Box(Rect pos, bool square = false)
    {
        float box = Screen.height / 8;
        return new Rect(Screen.width / 2 + pos.x * box, pos.y * box, square ? box : pos.width * box, square ? box : pos.height * box);
    }

    static Vector2 Bar(Rect pos, float at)
    {
        Rect r = Box(pos);
        return new Vector2(r.x + at * r.width, r.y + r.height / 2);
    }

    static Vector2 AudioBar(GUI_GameSettings o, eAudioMixerType row, float at)
    {
        float box = Screen.height / 8;
        Rect r = new Rect(Screen.width / 2 + o.posAudioBarEnergy.x * box, (o.posAudioBarEnergy.y + (int)row) * box, o.posAudioBarEnergy.width * box, box);
        return new Vector2(r.x + at * r.width, r.y + r.height / 2);
    }

    /// <summary>The left part of a mute button, clear of the slider's grab area.</summary>
    static Vector2 Mute(GUI_GameSettings o, eAudioMixerType row)
    {
        float box = Screen.height / 8;
        return new Vector2(Screen.width / 2 - 4f * box + 0.2f * box, (o.posButtonMute.y + (int)row + 0.5f) * box);
    }

    static float Db(UnityEngine.Audio.AudioMixer mixer, string name)
    {
        float value;
        Assert.True(mixer.GetFloat(name, out value));
        return value;
    }

    static void Press(Vector2 at)
    {
        StandIn.Click(at.x, at.y);
        Play.Input();
        Play.Frames(1);
    }
}
