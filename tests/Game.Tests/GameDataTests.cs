/*
 * Checks saved-data rules: the first-use flag and the install and load-screen analytics it drives,
 * the first-use flag lasting through a pending tutorial, and the record and coin-purchase counters
 * persisting across Engine.Reset.
 */
using System.Linq;
using AlleTro;
using UnityEngine;
using Xunit;

/// <summary>Saved-data rules that later jobs rest on: the first-use flag with its start-up analytics, and the counters.</summary>
public class GameDataTests : GameTest
{
    static string[] StartEvents()
    {
        return Bridge.AnalyticsEvents.Where(e => e.StartsWith("event Install") || e.StartsWith("event LoadScreen")).ToArray();
    }

    [Fact]
    public void FirstUseLastsUntilTheFirstMenuAndInstallIsLoggedOnce()
    {
        LoadMainScene();
        // A first run logs Install and then the first-use load screen. First use lasts until the
        // menu, 0.2 s later, and a second run logs only the plain load screen.
        Assert.Equal(new[] { "event Install/_/_", "event LoadScreen/Start/Start_ftue" }, StartEvents());
        Assert.True(GameData.IsFirstLoad());
        Engine.Step(0.2f);
        Assert.True(GUIController.instance.IsPanelIni());
        Assert.False(GameData.IsFirstLoad());

        Bridge.AnalyticsEvents.Clear();
        Engine.Reset();
        LoadMainScene();
        Assert.Equal(new[] { "event LoadScreen/Start/Start" }, StartEvents());
    }

    [Fact]
    public void APendingTutorialKeepsTheFirstUseUntilTheMenu()
    {
        // With a tutorial pending, start-up goes straight into play and first use holds until Home
        // reaches the menu.
        GameData.SaveTutorial(true);
        LoadMainScene();
        Engine.Step(0.2f);
        Assert.True(GameController.instace.IsPlaying());
        Assert.True(GameData.IsFirstLoad());
        GameData.SaveTutorial(false); // as the tutorial's end saves it
        GUIController.instance.Home();
        Assert.False(GameData.IsFirstLoad());
    }

    [Fact]
    public void RecordsAndSoftPurchasesAreCountedAndKept()
    {
        // The 1000 coins pay for the two coin purchases, which count as 2 coin purchases and no
        // buck purchases. The pause before Engine.Reset is what saves the counters.
        GameData.SaveCoin(1000);
        LoadMainScene();
        Engine.Step(0.2f);
        ShopCharacter.instance.BuyImpulse();
        ShopCharacter.instance.BuyBox();
        GameData.OnRecordAchieved();
        GameData.OnRecordAchieved();
        Engine.RaiseEvent("OnApplicationPause", true);
        Engine.Reset();
        Assert.Equal(2, GameData.RecordsDone);
        Assert.Equal(2, PlayerPrefs.GetInt("PurchasesCoin"));
        Assert.Equal(0, PlayerPrefs.GetInt("PurchasesBuck"));
    }
}
