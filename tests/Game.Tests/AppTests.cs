using System.Linq;
using AlleTro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The app's SDK start-up, store results, ads, life cycle, back key and version check.</summary>
public class AppTests : GameTest
{
    /// <summary>
    /// The 900-frame cap stops a condition that never comes true from hanging the test; the
    /// caller's next assertion then fails instead. At the 30 frames per second that DisplayTests
    /// measures, the cap is 30 seconds of game time.
    /// </summary>
    static void FrameUntil(System.Func<bool> done)
    {
        for (int i = 0; i < 900 && !done(); i++) Engine.Frame();
    }

    /// <summary>
    /// Only this exact event name counts, so the count is the number of interstitials shown from
    /// the main menu and nothing else.
    /// </summary>
    static int Interstitials() { return Bridge.AnalyticsEvents.Count(e => e == "event Ads/Show Static/main-menu"); }

    [Fact]
    public void StartUpOpensTheSessionAndClearsLastSessionsNotifications()
    {
        // The notification is scheduled before the scene loads, so the empty list afterwards shows
        // that start-up cleared it.
        Bridge.ScheduleNotification(60, "left from the last session", true, 1);
        LoadMainScene();
        Assert.Equal("session", Bridge.AnalyticsEvents[0]);
        Assert.Empty(Bridge.Notifications);
        Assert.Equal(0, Bridge.BadgeNumbers.Single());
        // A first run with no saved tutorial flag logs a launch-ad request that finds no ad; the
        // second run below saves the flag as true and expects no such request.
        Assert.Contains("AdMob: no ad to load", Engine.Log);

        GameData.SaveTutorial(true);
        PlayerPrefs.Save();
        // The flag was saved to disk just before, so it is still there after Engine.Reset ends the
        // run.
        Engine.Reset();
        LoadMainScene();
        Assert.DoesNotContain("AdMob: no ad to load", Engine.Log);
    }

    [Fact]
    public void StoreProductsAreRegisteredOnceAndARealMoneySkinIsAskedByItsId()
    {
        LoadMainScene();
        Assert.Contains("Bridge: product skin_boss", Engine.Log);
        Assert.Contains("Bridge: product coins_5000", Engine.Log);
        // Waits out the start-up loading before any panel button is clicked.
        Engine.Step(3f);
        Click("GUI", "OpenPanelPlayer");
        Click("GUI", "OpenPanelSkin");
        // Previous moves the selection onto skins[2], the skin sold for real money as skin_boss,
        // which the assertions below check.
        Click("SkinScroll", "Previous");
        Click("panelSkin", "BuyCharacter");
        // The bridge reports the purchase as cancelled, so the skin must stay locked and the
        // buying flag must be cleared.
        Assert.Contains("Bridge: ON_PRODUCT_PURCHASED skin_boss cancelled", Engine.Log);
        Assert.False(ShopCharacter.instance.skins[2].isUnLock);
        Assert.False(ShopCharacter.instance.buying);

        Engine.Log.Clear();
        // Called from outside a frame, so the scene is rebuilt at once; the single frame then runs
        // start-up again, and no product line may appear, so products are registered only once per
        // run.
        SceneManager.LoadScene(0);
        Engine.Frame();
        Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Bridge: product "));
    }

    [Fact]
    public void ACoinPackTheStoreStillHoldsIsConsumedAndCredited()
    {
        // The store still holds a consumable coin pack at start-up. The test expects it to be
        // consumed, leaving the store without it, and its 5000 coins credited and shown on the
        // first coin label.
        Bridge.SetProductPurchasedForTest("coins_5000", true);
        LoadMainScene();
        Engine.Step(3f);
        Assert.False(Bridge.IsProductPurchased("coins_5000"));
        Assert.Equal(5000, GameData.LoadCoin());
        Assert.Equal("5000", GUIController.instance.totalCoins[0].text);
    }

    [Fact]
    public void StartUpFollowsTheStoreForNoAdsAndRealMoneySkins()
    {
        // The store owns no-ads but not skin 2, while the saved data says the opposite for the
        // skin; start-up must set the saved no-ads flag to true and clear the saved skin unlock.
        Bridge.SetProductPurchasedForTest(AppEventHandler.NoAdsId, true);
        GameData.SaveUnlockSkin(true, 2);
        LoadMainScene();
        Engine.Frame();
        Assert.True(GameData.LoadNoAds());
        Assert.False(GameData.LoadUnlockSkin(2));
        Assert.False(ShopCharacter.instance.skins[2].isUnLock);
    }

    [Fact]
    public void SignInIsTriedAtMostThreeStarts()
    {
        // Four starts without Engine.Reset keep the same saved attempt counter. Only the first
        // three request sign-in, and the counter stops at 3.
        for (int start = 0; start < 4; start++)
        {
            Engine.Log.Clear();
            SceneManager.LoadScene(0);
            Engine.Frame();
            Assert.Equal(start < 3, Engine.Log.Contains("Bridge: sign-in requested, player not signed in"));
        }
        Assert.Equal(3, GameData.LoadPlayerConnectionAttemps());
        Assert.False(AppEventHandler.IsPlayerGameCenterAuthenticated());
    }

    [Fact]
    public void TheMenuShowsAnInterstitialEveryThirtySeconds()
    {
        LoadMainScene();
        // The first interstitial comes at a time that depends on start-up, so the test waits for
        // it. After that, 29 s bring none and 30.5 s bring the second. Opening the player panel
        // leaves the menu, and 31 s there bring none.
        FrameUntil(() => Interstitials() > 0);
        Engine.Step(29f);
        Assert.Equal(1, Interstitials());
        Engine.Step(1.5f);
        Assert.Equal(2, Interstitials());
        Click("GUI", "OpenPanelPlayer");
        Engine.Step(31f);
        Assert.Equal(2, Interstitials());
    }

    [Fact]
    public void AFailedLaunchAdGivesWayToAnInterstitialOnceLoadingIsOver()
    {
        LoadMainScene();
        // The launch ad failed and was destroyed, and no interstitial appears while loading; one
        // appears once the 3 s step ends the loading.
        Assert.Contains("AdMob: ad destroyed", Engine.Log);
        Assert.Equal(0, Interstitials());
        Engine.Step(3f);
        Assert.Equal(1, Interstitials());
    }

    [Fact]
    public void LeavingTheAppSuspendsTheRaceAndComingBackResumesIt()
    {
        LoadMainScene();
        Engine.Step(3f);
        Click("Callbacks", "OnClickPlay");
        Engine.Step(6f);
        GameData.SaveHighScore(42);
        // The high score is set without PlayerPrefs.Save, so reading 42 after Engine.Reset shows
        // that pausing wrote the saved data. Pausing mid-race also shows the pause panel and
        // schedules 7 notifications. Resuming clears them, sets the badge to 0 and returns to the
        // running race without errors.
        Engine.RaiseEvent("OnApplicationPause", true);
        Assert.True(GUIController.instance.IsPanelPause());
        Assert.Equal(7, Bridge.Notifications.Count);
        Engine.RaiseEvent("OnApplicationPause", false);
        Engine.Frame();
        Assert.Empty(Bridge.Notifications);
        Assert.Equal(0, Bridge.BadgeNumbers.Last());
        Assert.False(GameAttribute.gameAttribute.suspended);
        Assert.True(GUIController.instance.IsPanelPlay());
        Assert.Empty(Engine.Errors);
        Engine.Reset();
        Assert.Equal(42, GameData.LoadHighScore());
    }

    [Fact]
    public void TheFreeGiftNoteComesWhenNoFreeBoxIsLeft()
    {
        // All three free boxes are used, with fresh used and reset times, so none are left.
        // Pausing then adds an eighth notification due at most 24 hours later, with a 10 s margin
        // for the time that has passed.
        GameData.SaveFreeBoxCount(3);
        GameData.SaveFreeBoxUsedTime();
        GameData.SaveFreeBoxResetTime();
        LoadMainScene();
        Engine.Step(3f);
        Engine.RaiseEvent("OnApplicationPause", true);
        Assert.Equal(8, Bridge.Notifications.Count);
        Assert.InRange(Bridge.Notifications.Last().Seconds, 24 * 3600 - 10, 24 * 3600);
    }

    [Fact]
    public void TheBackKeyAsksBeforeQuitting()
    {
        LoadMainScene();
        Engine.Step(3f);
        Click("Callbacks", "OnClickPlay");
        Engine.Step(6f);
        // Escape during a race opens the pause panel with the quit question. No closes only the
        // dialog and leaves the game paused. A second Escape followed by Yes quits and schedules
        // the same 7 notifications as a pause.
        Input.PressKey(KeyCode.Escape);
        Engine.Frame();
        Assert.True(GUIController.instance.IsPanelPause());
        Assert.Equal("Do you want to quit the game?", GUIController.instance.dialogMessage.text);
        Click("panelDialog", "OnClickNo");
        Assert.False(GUIController.instance.IsPanelDialog());
        Assert.True(GUIController.instance.IsPanelPause());

        Input.PressKey(KeyCode.Escape);
        Engine.Frame();
        Click("panelDialog", "OnClickYes");
        Assert.Contains("Application.Quit", Engine.Log);
        Assert.Equal(7, Bridge.Notifications.Count);
    }

    [Fact]
    public void ANewVersionShowsTheNewsOnce()
    {
        // A saved bundle version older than the app's makes the news panel appear within 5 s and
        // stores the current version. The reload then finds the versions equal and shows no news.
        GameData.SaveBundleVersion("2.7.0");
        LoadMainScene();
        Engine.Step(5f);
        Assert.True(GUIController.instance.IsPanelNews());
        Assert.Equal(AppEventHandler.bundleVersion, GameData.LoadBundleVersion());
        SceneManager.LoadScene(0);
        Engine.Step(5f);
        Assert.False(GUIController.instance.IsPanelNews());
    }
}
