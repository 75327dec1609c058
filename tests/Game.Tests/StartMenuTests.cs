using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The start menu (scene "startGame") driven through clicks as a player does: intro and language,
/// statement and local data, new character, continue, delete, mute and info; and the options'
/// Exit back to it from the game.
/// </summary>
public class StartMenuTests
{
    // ---------------- helpers ----------------

    /// <summary>A character as startManager writes a new one (startManager.cs:1303).</summary>
    internal static ArcadeData Character(string name, int score = 0, int stageIndex = 0)
    {
        ArcadeData a = new ArcadeData();
        a.player_name = name;
        a.player_lvl = 1;
        a.setresHex = (696).ToString("X");
        a.difficulty = eGameDifficulty.Atrium;
        a.score = score;
        a.stageIndex = stageIndex;
        return a;
    }

    /// <summary>From the statement of a first session to the start menu with the local data.</summary>
    internal static void AgreeAndLoad()
    {
        Play.Frames(95);
        Play.Click("texBtAgree");
        Play.Frames(200);
    }

    internal static bool Shows(string text)
    {
        return StandIn.controls.Exists(c => c.text == text);
    }

    internal static bool HasButton(string text)
    {
        return StandIn.controls.Exists(c => c.kind == "Button" && c.text == text);
    }

    /// <summary>Clicks the middle of the n-th button with this text (rows and portrait have none).</summary>
    static void ClickButton(string text, int n)
    {
        GuiControl b = StandIn.controls.FindAll(c => c.kind == "Button" && c.text == text)[n];
        StandIn.Click(b.rect.x + b.rect.width / 2, b.rect.y + b.rect.height / 2);
        Play.Input();
    }

    static void TypeName(string name)
    {
        StandIn.Click(965, 571);
        Play.Input();
        StandIn.Type(new string('\b', 20) + name);
        Play.Input();
    }

    // ---------------- intro ----------------

    [Fact]
    public void IntroReadsTheLanguageFileAndTranslatesTheKeywords()
    {
        Play.Begin();
        Play.Frames(3);

        // LoadLanguage → Localization.ParseLocalization → SkipIntro: the statement replaces the
        // intro at once, its header translated
        Assert.Equal("+5 力量", Localization.Translate("prop.Strength", 5));
        Assert.True(Shows("<color=#33ccff>" + Localization.Translate("startcontrol.earlyAccess.header") + "</color>"), StandIn.ScreenText());
        Assert.False(Shows("texBtSkipIntro"));
        Assert.NotNull(GameObject.Find("SHOP"));
        Assert.NotNull(GameObject.Find("GPG"));
        Assert.Empty(StandIn.errors);
    }

    // ---------------- statement and local data ----------------

    [Fact]
    public void AgreeingToTheStatementLoadsTheLocalData()
    {
        string folder = Play.Begin();
        FileIO.SaveArcadeGame(Character("Keeper"));

        // agreeing is possible only 3 s after the statement appears
        Play.Frames(60);
        Assert.False(Shows("texBtAgree"));
        Play.Frames(35);
        Play.Click("texBtAgree");
        Assert.Null(FileIO.LoadGameSettings());
        Play.Frames(200);

        // LoadLocalData: settings and stash written, the character listed
        Assert.True(Shows("texGameLogo"), StandIn.ScreenText());
        Assert.True(Shows("Keeper"));
        Assert.NotNull(FileIO.LoadGameSettings());
        Assert.NotNull(FileIO.LoadStash());
        Assert.True(File.Exists(Path.Combine(folder, "Keeper.hgp")));
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void ImpossibleCharacterIsResetWhenLoaded()
    {
        Play.Begin();
        ArcadeData cheat = Character("Cheater");
        cheat.player_lvl = 99;
        cheat.gold = 5;
        FileIO.SaveArcadeGame(cheat);
        AgreeAndLoad();

        // ComparePlayerData: a level above the maximum rewrites the save to fixed low values
        ArcadeData saved = FileIO.LoadArcadeGame("Cheater");
        Assert.Equal(2, saved.player_lvl);
        Assert.Equal(666, saved.gold);
        Assert.Equal(2, saved.stageIndex);
        Assert.Empty(StandIn.errors);
    }

    // ---------------- new character ----------------

    [Fact]
    public void NewCharacterIsSavedAndTheGameLoadsInRushMode()
    {
        string folder = Play.Begin();
        Play.NewCharacter("Hero");

        Assert.Equal("game", StandIn.activeScene);
        Assert.True(File.Exists(Path.Combine(folder, "Hero.hgp")));
        GameSettings settings = FileIO.LoadGameSettings();
        Assert.Equal("Hero", settings.gameToPlay);
        Assert.Equal(eArcadeMode.rush, settings.arcadeMode);
        Assert.False(settings.continueArcadeSession);
        Assert.Equal("Hero", Play.Find<Game_Control>().playerName);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void TakenNameIsRefused()
    {
        string folder = Play.Begin();
        FileIO.SaveArcadeGame(Character("Hero", 7));
        AgreeAndLoad();

        // names compare without case
        TypeName("hERO");
        Play.Click("texBtStartNew");
        Play.Frames(30);

        Assert.Equal("startGame", StandIn.activeScene);
        Assert.True(Shows(Localization.Translate("startcontrol.defaultNewPlayerName")), StandIn.ScreenText());
        Assert.Single(Directory.GetFiles(folder, "*.hgp"));
        Assert.Equal(7, FileIO.LoadArcadeGame("Hero").score);
    }

    [Fact]
    public void NameKeepsTwelveLettersDigitsOrCjkAndAnEmptyNameCannotStart()
    {
        Play.Begin();
        AgreeAndLoad();

        // the untouched field holds the default name: no start button
        Assert.False(HasButton("texBtStartNew"));
        Assert.True(Shows("texBtStartNewOff"));

        TypeName("勇者_Ab c!1234567890");
        Assert.True(Shows("勇者Abc1234"), StandIn.ScreenText());
        Assert.True(HasButton("texBtStartNew"));

        TypeName("!?-_ ");
        Assert.True(StandIn.controls.Exists(c => c.kind == "TextField" && c.text == ""), StandIn.ScreenText());
        Assert.False(HasButton("texBtStartNew"));
        Assert.Empty(StandIn.errors);
    }

    // ---------------- continue ----------------

    [Fact]
    public void ContinueStartsTheGameWithThePickedCharacterInRushMode()
    {
        Play.Begin();
        FileIO.SaveArcadeGame(Character("Alpha", 20));
        FileIO.SaveArcadeGame(Character("Beta", 10));
        AgreeAndLoad();

        // rows by score: Alpha, Beta; pick Beta, then its portrait
        ClickButton("", 1);
        Assert.True(StandIn.controls.Exists(c => c.kind == "Label" && c.text == "Beta" && c.rect.x > 900), StandIn.ScreenText());
        ClickButton("", 2);
        Assert.True(HasButton("texBtStart"), StandIn.ScreenText());
        Play.Click("texBtStart");
        Play.Frames(150);

        Assert.Equal("game", StandIn.activeScene);
        GameSettings settings = FileIO.LoadGameSettings();
        Assert.Equal("Beta", settings.gameToPlay);
        Assert.True(settings.continueArcadeSession);
        Assert.Equal(eArcadeMode.rush, settings.arcadeMode);
        Assert.Equal("Beta", Play.Find<Game_Control>().playerName);
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void ArenaStartsOnlyAtStageFifteen()
    {
        Play.Begin();
        FileIO.SaveArcadeGame(Character("Early", 20, 3));
        FileIO.SaveArcadeGame(Character("Done", 10, 15));
        AgreeAndLoad();

        // Early (stage 4, first row, selected): arena picked, no start; cancel
        ClickButton("", 2);
        Play.Click("texBtTrans256");
        Assert.True(Shows(Localization.Translate("startcontrol.mode.arcade_arena.impossible")), StandIn.ScreenText());
        Assert.False(HasButton("texBtStart"));
        Play.Click("texBtCancel");

        // Done (stage 16): arena can start
        ClickButton("", 1);
        ClickButton("", 2);
        Play.Click("texBtTrans256");
        Assert.True(HasButton("texBtStart"), StandIn.ScreenText());
        Assert.Empty(StandIn.errors);
    }

    // ---------------- delete ----------------

    [Fact]
    public void HoldingDeleteTwoSecondsRemovesTheCharacterAndItsPinUp()
    {
        string folder = Play.Begin();
        FileIO.SaveArcadeGame(Character("Gone"));
        File.WriteAllBytes(Path.Combine(folder, "Gone_pinup.png"), new byte[] { 1, 2, 3 });
        AgreeAndLoad();

        // a shorter hold cancels
        Assert.True(StandIn.Hold("texBtDeleteOff", 1f));
        Play.Input();
        Assert.True(File.Exists(Path.Combine(folder, "Gone.hgp")));

        Assert.True(StandIn.Hold("texBtDeleteOff", 2.2f));
        Play.Input();
        Assert.False(File.Exists(Path.Combine(folder, "Gone.hgp")));
        Assert.False(File.Exists(Path.Combine(folder, "Gone_pinup.png")));
        Assert.False(Shows("Gone"));
        Assert.True(Shows(Localization.Translate("startcontrol.noSaveGames")));
        Assert.Empty(StandIn.errors);
    }

    // ---------------- mute and info ----------------

    [Fact]
    public void MuteTogglesTheMenuMusic()
    {
        Play.Begin();
        AgreeAndLoad();
        AudioSource music = Array.Find(Play.Find<startManager>().GetComponentsInChildren<AudioSource>(), a => a.loop);
        Assert.True(music.isPlaying);

        Play.Click("texMuteAudio");
        Assert.False(music.isPlaying);
        Play.Click("texUnMuteAudio");
        Assert.True(music.isPlaying);
        Assert.True(HasButton("texMuteAudio"));
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void InfoShowsWhileItsIconIsPressedAndDeletesNothing()
    {
        string folder = Play.Begin();
        FileIO.SaveArcadeGame(Character("Keeper"));
        AgreeAndLoad();

        // press the middle of the info icon, read for 2.5 s, let go
        GuiControl info = StandIn.controls.Find(c => c.text == "texBtInfoStrong");
        float x = info.rect.x + info.rect.width / 2, y = info.rect.y + info.rect.height / 2;
        StandIn.MouseDown(x, y);
        Play.Input();
        Play.Frames(75);
        Assert.True(Shows("texInfo"), StandIn.ScreenText());
        StandIn.MouseUp(x, y);
        Play.Input();
        Play.Frames(1);

        Assert.False(Shows("texInfo"));
        Assert.True(File.Exists(Path.Combine(folder, "Keeper.hgp")));
        Assert.Empty(StandIn.errors);
    }

    // ---------------- options Exit ----------------

    [Fact]
    public void ExitInTheOptionsSavesAndReturnsToTheStartMenu()
    {
        Play.Begin();
        Play.NewCharacter("Hero");

        StandIn.Key(KeyCode.Escape);
        Play.Input();
        Play.Frames(5);
        Play.Click("texButtonExit");
        Play.Frames(60);

        // EndGame: settings saved, startGame loaded; the menu comes back without the statement
        Assert.Equal("startGame", StandIn.activeScene);
        GameSettings settings = FileIO.LoadGameSettings();
        Assert.Equal("Hero", settings.lastGamePlayed);
        Assert.True(settings.alreadyPlayed);
        Assert.True(Shows("texGameLogo"), StandIn.ScreenText());
        Assert.True(Shows("Hero"));
        Assert.False(Shows("texBtAgree"));
        Assert.Empty(StandIn.errors);
    }
}
