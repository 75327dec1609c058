using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop (GUI_shop): from the start menu (buy, free soulpoints) and from the dungeon reward
/// (reward count-up, free treasure), driven through clicks.
/// </summary>
public class ShopTests
{
    static int Sum(List<int> points)
    {
        int sum = 0;
        foreach (int p in points) sum += p;
        return sum;
    }

    /// <summary>Start menu with one character and its settings, shop opened with its button.</summary>
    static GUI_shop OpenShopFromStartMenu(int soulpointsFromVideos)
    {
        Play.Begin();
        FileIO.SaveArcadeGame(StartMenuTests.Character("Keeper"));
        GameSettings settings = new GameSettings();
        settings.alreadyPlayed = true;
        settings.audioMute = new bool[Enum.GetNames(typeof(eAudioMixerType)).Length];
        settings.spEarned.vid1 = new List<int> { soulpointsFromVideos };
        FileIO.SaveGameSettings(settings, false);
        StartMenuTests.AgreeAndLoad();
        Play.Click("texBtShop");
        Play.Frames(30);
        return Play.Find<GUI_shop>();
    }

    /// <summary>A new character in its first dungeon, the stage finished (the game's
    /// GUI_DungeonReward.InitTierup, Game_Control.OnGUI.cs:376), the reward counted up and continued:
    /// the shop opens from the reward and counts its soulpoints up.</summary>
    static GUI_shop OpenShopFromReward()
    {
        Play.Begin();
        Play.NewCharacter("Hero");
        Play.Find<GUI_DungeonReward>().InitTierup();
        for (int i = 0; i < 40 && !StartMenuTests.HasButton("texBtContinue"); i++) Play.Frames(10);
        Play.Click("texBtContinue");
        Play.Frames(100);
        return Play.Find<GUI_shop>();
    }

    // ---------------- buy ----------------

    [Fact]
    public void BuyingVipOrAnUpgradeAnswersUnpaidAndGrantsNothing()
    {
        GUI_shop shop = OpenShopFromStartMenu(0);
        Assert.True(StartMenuTests.Shows(Localization.Translate("shop.header.raiseLevelCap")), StandIn.ScreenText());

        Play.Click("texProductItem[0]");
        Play.Click("texProductItem[1]");
        Play.Frames(5);

        Assert.False(shop.IsVip());
        Assert.Equal(15, shop.GetLevelCap());
        Assert.DoesNotContain(true, FileIO.LoadGameSettings().pidPurchased);
        Assert.False(shop.showMessageWindow);

        // closed: back in the start menu, the shop still offered
        Play.Click("texBtClose");
        Play.Frames(30);
        Assert.False(shop.guiActive);
        Assert.True(StartMenuTests.HasButton("texBtShop"));
        Assert.Empty(StandIn.errors);
    }

    // ---------------- free soulpoints and treasure ----------------

    [Fact]
    public void FreeSoulpointsFromTheVideoCountUpRaiseTheCapAndAreSaved()
    {
        GUI_shop shop = OpenShopFromStartMenu(120);

        // the first gift of the day needs no video
        Play.Click("texFreeSP");
        Play.Frames(75);
        Assert.Equal(new List<int> { 120, 50 }, FileIO.LoadGameSettings().spEarned.vid1);
        Assert.Equal(15, shop.shopInfo.levelCap);

        // the next one, once its delay has passed, through the rewarded video → AdCallBack
        shop.gameSettings.showAdLastTime[0] = DateTime.Now.AddMinutes(-2);
        Play.Frames(1);
        Assert.True(StartMenuTests.Shows(" \n" + Localization.Translate("shop.watchAdd")), StandIn.ScreenText());
        Play.Click("texFreeSP");
        Play.Frames(75);

        GameSettings saved = FileIO.LoadGameSettings();
        Assert.Equal(new List<int> { 120, 50, 50 }, saved.spEarned.vid1);
        Assert.Equal(2, saved.freeSoulpointsIndex);
        Assert.Equal(16, shop.shopInfo.levelCap);
        Assert.True(StartMenuTests.Shows("220"), StandIn.ScreenText());
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void ATakenGiftStillWaitsWhenTheMenuLoadsTheSettingsAgain()
    {
        OpenShopFromStartMenu(0);
        Play.Click("texFreeSP");
        Play.Frames(75);
        Play.Click("texBtClose");

        // back to the start menu (as the options' Exit does): LoadLocalData → UpdateFreeGiftDate
        StandIn.LoadScene("startGame");
        Play.Frames(300);
        Play.Click("texBtShop");
        Play.Frames(30);

        Assert.Equal(1, FileIO.LoadGameSettings().freeSoulpointsIndex);
        Assert.False(StartMenuTests.HasButton("texFreeSP"), StandIn.ScreenText());
        Assert.Empty(StandIn.errors);
    }

    [Fact]
    public void FreeTreasureFromTheVideoQueuesAnItemForTheNextHub()
    {
        GUI_shop shop = OpenShopFromReward();
        List<ItemClass> queued = Play.Find<GUI_DungeonReward>().itemsToDropInNextHUB;
        int before = queued.Count;

        // the first treasure of the day needs no video
        Play.Click("texFreeTreasure");
        Assert.True(shop.showTreasureGift);
        Play.Click("texBtContinue");
        Assert.Equal(before + 1, queued.Count);

        // the next one, once its delay has passed, through the rewarded video → AdCallBack
        shop.gameSettings.showAdLastTime[1] = DateTime.Now.AddMinutes(-2);
        Play.Frames(1);
        Play.Click("texFreeTreasure");
        Assert.True(shop.showTreasureGift);
        Play.Click("texBtContinue");

        Assert.Equal(before + 2, queued.Count);
        Assert.Equal(2, FileIO.LoadGameSettings().freeTreasureIndex);
        Assert.Empty(StandIn.errors);
    }

    // ---------------- reward count-up ----------------

    [Fact]
    public void DungeonRewardCountsUpItsSoulpointsAndTheShopCloses()
    {
        GUI_shop shop = OpenShopFromReward();

        // counted up and saved as soulpoints from the game: at most the dungeon reward of 100
        int earned = Sum(FileIO.LoadGameSettings().spEarned.game);
        Assert.Equal(earned, shop.shopInfo.soulpointsAdded);
        Assert.Equal(earned, (int)shop.shopInfo.soulpoints);
        Assert.InRange(earned, 0, shop.soulPointDungeonReward);
        Assert.True(StartMenuTests.Shows(earned.ToString()), StandIn.ScreenText());

        Play.Click("texBtClose");
        Play.Frames(30);
        Assert.False(shop.guiActive);
        Assert.True(Play.Find<GUI_DungeonReward>().backFromShop);
        Assert.True(StartMenuTests.HasButton("texBtContinue"));
        Assert.Empty(StandIn.errors);
    }
}
