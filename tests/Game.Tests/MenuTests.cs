/*
 * Drives the main menu scene from loading through each panel. Tests seed saved values or files,
 * load the scene, step simulated time, then call GUIController directly or by message. They
 * compare the open panels, label texts, saved data and the analytics events the bridge records.
 * Most steps check that opening one panel closed the others. Files such as the cross-promotion
 * feed are written under the persistent data path before the scene starts, because startup reads
 * them.
 */
using System.IO;
using System.Linq;
using AlleTro;
using UnityEngine;
using Xunit;

/// <summary>Loading, main menu, garage tabs, shop pages, options, news, dialog and screen names.</summary>
public class MenuTests : GameTest
{
    static GUIController Gui { get { return GUIController.instance; } }

    /// <summary>
    /// 0.2 seconds is the time the loading test shows the load screen needs to disappear.
    /// </summary>
    static void StartToMenu()
    {
        LoadMainScene();
        Engine.Step(0.2f);
    }

    // A tap on a button that sends the message to the object holding the component.
    static void Click(Component target, string method, object arg = null)
    {
        // The frame after the message lets the panel change or label update happen before the next
        // assertion.
        target.gameObject.SendMessage(method, arg);
        Engine.Frame();
    }

    /// <summary>
    /// Buttons show their state through named child objects such as "Active", "ON" or "OFF". This
    /// reads whether that child is shown.
    /// </summary>
    static bool Active(GameObject button, string child) { return button.transform.Find(child).gameObject.activeSelf; }

    [Fact]
    public void LoadingBarFillsThenTheMenuShowsTotalsAndHighScore()
    {
        GameData.SaveCoin(1234); GameData.SaveBill(56); GameData.SaveHighScore(789);
        bool raised = false;
        LoadMainScene();
        // The handler is attached right after loading but before any stepping, so it still catches
        // the load screen disappearing during the 0.2-second step.
        Gui.OnLoadScreenDisappeared += () => raised = true;
        Assert.True(Gui.panelLoad.activeSelf);
        // Just after loading, the bar equals the pattern loading percent divided by 100, which
        // lies between 0.1 and 0.9 at that moment.
        Assert.InRange(Gui.loadingBar.value, 0.1f, 0.9f);
        Assert.Equal(PatternSystem.instance.GetLoadingPercent() / 100f, Gui.loadingBar.value);
        Assert.False(Gui.cameraGUI3D.activeSelf);
        Engine.Step(0.2f);
        Assert.True(raised);
        Assert.Equal(new[] { "panelIni" }, OpenPanels());
        Assert.True(Gui.cameraGUI3D.activeSelf);
        Assert.Equal("1234", Gui.totalCoins[1].text);
        Assert.Equal("56", Gui.totalBills[0].text);
        Assert.Equal("HIGH SCORE\n789", Gui.highscore3D.text);
        // Coin amounts use a dot as the thousands separator, and every pack price still reads BUY
        // at this point.
        Assert.Equal(new[] { "x1.000", "x5.000", "x12.000" }, Gui.buyCoinsAmount.Select(l => l.text));
        Assert.All(Gui.buyBillsPrice.Concat(Gui.buyCoinsPrice), l => Assert.Equal("BUY", l.text));
        Assert.Contains("screen LoadScreen", Bridge.AnalyticsEvents);
    }

    [Fact]
    public void APendingTutorialSkipsTheMenuIntoARun()
    {
        // A pending tutorial skips the menu and starts a run. The saved car 2 is locked, so the
        // run uses car 0.
        GameData.SaveTutorial(true);
        GameData.SaveSelectPlayer(2);
        StartToMenu();
        Assert.False(Gui.panelIni.activeSelf);
        Assert.True(GameController.instace.IsPlaying());
        Assert.Equal(0, ShopCharacter.instance.GetSelectedCar());
    }

    [Fact]
    public void HomeShowsOnlyTheMenuWithTheHighScore()
    {
        StartToMenu();
        Click(Gui, "OpenPanelPlayer");
        // The high score changes after the menu has loaded, so returning home must refresh the
        // back label. The analytics log is cleared first, so only the two events from this return
        // remain.
        GameData.SaveHighScore(4321);
        Bridge.AnalyticsEvents.Clear();
        Click(Gui, "OpenPanelIni");
        Assert.Equal(new[] { "panelIni" }, OpenPanels());
        Assert.Equal("HIGH SCORE\n4321", Gui.highscore3D_back.text);
        Assert.True(Gui.mailButton.GetComponent<UIButton>().enabled);
        Assert.Equal(new[] { "event MainMenu/Start/Start", "screen Main Menu" }, Bridge.AnalyticsEvents);
    }

    [Fact]
    public void ALockedSavedCarFallsBackToTheFirst()
    {
        // Car 2 and skin 2 are locked for a new player, so startup falls back to 0 for both and
        // saves that choice.
        GameData.SaveSelectPlayer(2); GameData.SaveSelectSkin(2);
        StartToMenu();
        Assert.Equal(0, ShopCharacter.instance.GetSelectedCar());
        Assert.Equal(0, GameData.LoadSelectPlayer());
        Assert.Equal(0, GameData.LoadSelectSkin());
    }

    [Fact]
    public void FreeBoxButtonFollowsCountWaitAndReset()
    {
        StartToMenu();
        // Each OpenPanelIni call re-evaluates the free box button. At count 0 it shows the
        // first-time text, and at count 1 the regular text. At count 3 the button is off with no
        // text, and a recorded use time also keeps it off. A reset period of -1 resets the count
        // to 0, yet the button still stays off here.
        Assert.True(Gui.freeBoxButton.enabled);
        Assert.True(Gui.freeBoxFirstText.enabled);
        Assert.NotEqual(0L, GameData.LoadFreeBoxResetTime());

        GameData.SaveFreeBoxCount(1);
        Gui.OpenPanelIni();
        Assert.True(Gui.freeBoxText.enabled);
        Assert.False(Gui.freeBoxFirstText.enabled);

        GameData.SaveFreeBoxCount(3);
        Gui.OpenPanelIni();
        Assert.False(Gui.freeBoxButton.enabled);
        Assert.False(Gui.freeBoxText.enabled || Gui.freeBoxFirstText.enabled);

        GameData.SaveFreeBoxCount(1);
        GameData.SaveFreeBoxUsedTime();
        Gui.OpenPanelIni();
        Assert.False(Gui.freeBoxButton.enabled);

        ShopCharacter.instance.freeBoxResetPeriod = -1;
        Gui.OpenPanelIni();
        Assert.Equal(0, GameData.LoadFreeBoxCount());
        Assert.False(Gui.freeBoxButton.enabled);
    }

    [Fact]
    public void NewsOpenAfterAVersionChangeAndCloseToTheMenu()
    {
        // An older saved version triggers the news panel, which opens between 2.7 and 3.7 seconds
        // after loading. It blurs the menu, turns the tutorial flag on and saves the current
        // version. Closing it returns to the menu with the blur off and the tutorial active.
        GameData.SaveBundleVersion("1.0.0");
        StartToMenu();
        Engine.Step(2.5f);
        Assert.False(Gui.panelNews.activeSelf);
        Engine.Step(1f);
        Assert.True(Gui.IsPanelNews());
        Assert.True(Gui.IsBlurEnabled());
        Assert.True(GameData.LoadTutorial());
        Assert.Equal(AppEventHandler.bundleVersion, GameData.LoadBundleVersion());
        Assert.Contains("screen News", Bridge.AnalyticsEvents);
        Click(Gui, "ClosePanelNews");
        Assert.Equal(new[] { "panelIni" }, OpenPanels());
        Assert.False(Gui.IsBlurEnabled());
        Assert.True(GameController.instace.Tutorial);
    }

    [Fact]
    public void AFreshInstallSavesTheVersionWithoutNews()
    {
        // A fresh install has no saved version, so the current one is stored without showing news
        // or setting the tutorial.
        StartToMenu();
        Engine.Step(4f);
        Assert.False(Gui.IsPanelNews());
        Assert.Equal(AppEventHandler.bundleVersion, GameData.LoadBundleVersion());
        Assert.False(GameData.LoadTutorial());
    }

    [Fact]
    public void CrossPromotionShowsTheFetchedIconsInTurn()
    {
        // The entry with show "no" is dropped, and the rest are taken by their order field: A
        // (a.png) first, then B (b.png). The down icon file receives b.png's bytes, and the
        // 6-second time is saved as the check time.
        string parse = Path.Combine(Application.persistentDataPath, "parse");
        Directory.CreateDirectory(parse);
        File.WriteAllBytes(Path.Combine(parse, "a.png"), new byte[] { 1 });
        File.WriteAllBytes(Path.Combine(parse, "b.png"), new byte[] { 2 });
        File.WriteAllText(Path.Combine(parse, "CrossAndroid.json"),
            "[{\"show\":\"yes\",\"order\":2,\"url\":\"u2\",\"title\":\"B\",\"time\":6,\"icon\":\"b.png\"}," +
            "{\"show\":\"no\",\"order\":0,\"url\":\"u0\",\"title\":\"X\",\"time\":6,\"icon\":\"a.png\"}," +
            "{\"show\":\"yes\",\"order\":1,\"url\":\"u1\",\"title\":\"A\",\"time\":6,\"icon\":\"a.png\"}]");
        StartToMenu();
        Assert.True(Gui.IsCrossPromotionEnabled());
        Assert.Equal(new byte[] { 2 }, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "iconDown.png")));
        Assert.NotEqual(0L, GameData.LoadTimeCrossPromotion());
        Assert.Equal(6f, GameData.LoadCheckTimeCrossPromotion());
        bool up = Gui.iconCrossPromotionUp.enabled;
        // Exactly one of the two icons is shown. ChangeCrossPromotion swaps them, the swap appears
        // on the next OpenPanelIni, and a further OpenPanelIni without a change keeps it.
        Assert.NotEqual(up, Gui.iconCrossPromotionDown.enabled);
        Gui.ChangeCrossPromotion();
        Click(Gui, "OpenPanelIni");
        Assert.Equal(!up, Gui.iconCrossPromotionUp.enabled);
        Assert.Equal(up, Gui.iconCrossPromotionDown.enabled);
        Click(Gui, "OpenPanelIni");
        Assert.Equal(!up, Gui.iconCrossPromotionUp.enabled);
    }

    [Fact]
    public void CrossPromotionNeedsExactlyTwoIcons()
    {
        string parse = Path.Combine(Application.persistentDataPath, "parse");
        Directory.CreateDirectory(parse);
        // A feed with a single shown entry leaves cross-promotion off, and no up icon file is
        // written.
        File.WriteAllText(Path.Combine(parse, "CrossAndroid.json"), "[{\"show\":\"yes\",\"order\":1,\"url\":\"u1\",\"title\":\"A\",\"time\":6,\"icon\":\"a.png\"}]");
        StartToMenu();
        Assert.False(Gui.IsCrossPromotionEnabled());
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "iconUp.png")));
    }

    [Fact]
    public void GarageOpensOnCarsAndSwitchesTabs()
    {
        StartToMenu();
        // The shop camera is moved by hand so the test can show that switching tabs puts it back
        // at its starting position.
        Vector3 start = Gui.cameraShop.transform.position;
        Click(Gui, "OpenPanelPlayer");
        Assert.Equal(new[] { "panelPlayer", "panelCar" }, OpenPanels());
        Assert.True(Gui.cameraShop.activeSelf);
        Assert.True(Active(Gui.buyCarBtt.gameObject, "Active"));
        Gui.cameraShop.transform.position = start + Vector3.one;
        Click(Gui, "OpenPanelSkin");
        Assert.Equal(new[] { "panelPlayer", "panelSkin" }, OpenPanels());
        Assert.Equal(start, Gui.cameraShop.transform.position);
        Assert.True(Active(Gui.buySkinBtt.gameObject, "Active"));
        Assert.False(Active(Gui.buyCarBtt.gameObject, "Active"));
        Click(Gui, "OpenPanelOffers");
        Assert.Equal(new[] { "panelPlayer", "panelUpgrades" }, OpenPanels());
        Assert.True(Active(Gui.buyUpgradeBtt.gameObject, "Active"));
        // The first two screen events come from loading and the main menu, so they are skipped.
        // Each garage tab then logs its own screen.
        Assert.Equal(new[] { "screen Cars", "screen Skins", "screen Offers" }, Bridge.AnalyticsEvents.Where(e => e.StartsWith("screen")).Skip(2));
    }

    [Fact]
    public void ShopOpensOnThePageAskedForWithBucksFirst()
    {
        StartToMenu();
        // OpenPanelShop(true) opens the coins page, (true, true) the bills page, and (false) the
        // consumables page.
        Click(Gui, "OpenPanelShop", true);
        Assert.Equal(new[] { "panelShop", "panelCoins" }, OpenPanels());
        Gui.OpenPanelShop(true, true);
        Assert.Equal(new[] { "panelShop", "panelBills" }, OpenPanels());
        Gui.OpenPanelShop(false);
        Assert.Equal(new[] { "panelShop", "panelBuyConsum" }, OpenPanels());
    }

    [Fact]
    public void PackPagesShowTheStorePricesAndAPackButtonAsksTheStoreForItsPack()
    {
        StartToMenu();
        Click(Gui, "OpenPanelShop", true);
        Assert.Equal(new[] { "$0.99", "$3.99", "$7.99" }, Gui.buyCoinsPrice.Select(l => l.text));
        Click(Gui, "OpenPanelBills");
        Assert.Equal(new[] { "$0.99", "$3.99", "$7.99" }, Gui.buyBillsPrice.Select(l => l.text));
        Engine.Log.Clear();
        // Argument 2 selects the third bucks pack, the one whose amount reads x120. The store does
        // not hold it, so the bridge logs bucks_120 as cancelled and the buying flag returns to
        // false.
        Click("Callbacks", "OnClickBuyBucksPack", 2);
        Assert.Contains("Bridge: ON_PRODUCT_PURCHASED bucks_120 cancelled", Engine.Log);
        Assert.False(ShopCharacter.instance.buying);
        Assert.Equal(new[] { "x10", "x50", "x120" }, Gui.buyBillsAmount.Select(l => l.text));
        Assert.True(Active(Gui.buyBillsBtt.gameObject, "Active"));
        Assert.Contains("screen Buy Coins", Bridge.AnalyticsEvents);
        Assert.Contains("screen Buy Bills", Bridge.AnalyticsEvents);
    }

    [Fact]
    public void ConsumablesShowPricesAndOwnedAndAreBoughtForCoinsWithASpark()
    {
        // 500 coins buys one impulse at 100, leaving 400. The purchase starts the spark's position
        // tween and updates the owned count.
        GameData.SaveCoin(500); GameData.SaveShields(4);
        StartToMenu();
        Click(Gui, "OpenPanelShop", false);
        Assert.Equal(new[] { "100", "150", "200" }, new[] { Gui.impulsePrice, Gui.shieldPrice, Gui.fullMultiplyPrice }.Select(l => l.text));
        Assert.Equal("Owned: 4", Gui.shieldAmount.text);
        Assert.Contains("screen Buy Consumibles", Bridge.AnalyticsEvents);
        Assert.False(Gui.impulseSpark.GetComponent<TweenPosition>().enabled);
        Click("Callbacks", "OnClickBuyImpulse");
        Assert.True(Gui.impulseSpark.GetComponent<TweenPosition>().enabled);
        Assert.Equal("Owned: 1", Gui.impulseAmount.text);
        Assert.Equal("400", Gui.totalCoins[0].text);
        Assert.Equal(1, GameData.LoadImpulses());
    }

    [Fact]
    public void BoxPageShowsItsPriceAndInfoAndABoughtBoxOpens()
    {
        GameData.SaveCoin(350);
        // A fixed random seed makes the box's reward roll repeatable.
        Random.InitState(7);
        StartToMenu();
        Click(Gui, "OpenPanelShop", false);
        Click(Gui, "OpenPanelBuyBox");
        Assert.Equal(new[] { "panelShop", "panelBuyBox" }, OpenPanels());
        // 350 coins pays the 300 box price, leaving 50. Opening the box info disables the game
        // camera, and going back to the box page enables it again.
        Assert.Equal("300", Gui.boxPrice.text);
        Assert.Equal(250f, Gui.box3D.transform.localScale.x);
        Click(Gui, "OpenPanelBuyBoxInfo");
        Assert.Equal(new[] { "panelShop", "panelBuyBoxInfo" }, OpenPanels());
        Assert.False(CameraFollow.instace.GetComponent<Camera>().enabled);
        Click(Gui, "OpenPanelBuyBox");
        Assert.True(CameraFollow.instace.GetComponent<Camera>().enabled);
        Assert.Equal(new[] { "screen Buy Box", "screen Buy Box Info", "screen Buy Box" }, Bridge.AnalyticsEvents.Where(e => e.Contains("Box")));

        Click(GUICallbacks.instance, "OnClickBuyBox");
        Assert.Equal("50", Gui.totalCoins[0].text);
        Assert.True(Gui.IsPanelReward());
        // Tapping the reward panel and waiting 1.5 seconds logs exactly one Safe/Buy event.
        Click(Gui, "OnPlayerTapsBoxRewardPanel");
        Engine.Step(1.5f);
        Assert.Single(Bridge.AnalyticsEvents, e => e.StartsWith("event Safe/Buy/"));
    }

    [Fact]
    public void OptionsShowTheSavedSoundAndTheToggleSilencesTheGame()
    {
        StartToMenu();
        Click(Gui, "OpenPanelOptions");
        Assert.Equal(new[] { "panelOptions" }, OpenPanels());
        Assert.True(Active(Gui.soundBttMM, "ON"));
        Assert.False(Gui.restoreButton.activeSelf || Gui.leaderboardText.activeSelf);
        Assert.Contains("screen Options", Bridge.AnalyticsEvents);
        // The sound toggle saves the sound as off and switches both the menu and gameplay sound
        // buttons to OFF. After that, played sounds no longer reach the sound manager's log.
        Click(GUICallbacks.instance, "OnClickSound");
        Assert.False(GameData.LoadSound());
        Assert.True(Active(Gui.soundBttMM, "OFF") && Active(Gui.soundBttGP, "OFF"));
        Assert.False(Active(Gui.soundBttMM, "ON") || Active(Gui.soundBttGP, "ON"));
        SoundManager.Instance.Play("BuyClick");
        Assert.DoesNotContain("Play BuyClick", SoundManager.Instance.Log);
    }

    [Fact]
    public void TheMenuWaitsATenthOfASecondAfterOptionsOpen()
    {
        StartToMenu();
        // A return to the menu right after options open is ignored. After 0.2 seconds the same
        // call works.
        Gui.OpenPanelOptions();
        Gui.OpenPanelIni();
        Assert.True(Gui.IsPanelOptions());
        Engine.Step(0.2f);
        Gui.OpenPanelIni();
        Assert.Equal(new[] { "panelIni" }, OpenPanels());
    }

    [Fact]
    public void FreeBoxWithoutAVideoShowsASingleButtonDialog()
    {
        StartToMenu();
        // With no video available, the free box opens a dialog with a single button. The No button
        // is hidden, and the Yes button's left anchor mirrors its right anchor minus one.
        // Confirming closes the dialog and the blur, and the free box count stays 0.
        Click(ShopCharacter.instance, "FreeBox");
        Assert.True(Gui.IsPanelDialog());
        Assert.Equal("No video", Gui.dialogTitle.text);
        Assert.False(Gui.dialogNo.transform.parent.gameObject.activeSelf);
        UISprite yes = Gui.dialogYes.parent.GetComponent<UISprite>();
        Assert.Equal(-yes.rightAnchor.absolute - 1, yes.leftAnchor.absolute);
        Assert.True(Gui.IsBlurEnabled());
        Assert.Equal("BuyDialog", Gui.GetActivePanelName());
        Click(Gui.panelDialog.transform, "OnClickYes");
        Assert.Equal(new[] { "panelIni" }, OpenPanels());
        Assert.False(Gui.IsBlurEnabled());
        Assert.Equal(0, GameData.LoadFreeBoxCount());
    }

    [Fact]
    public void ADialogAnswersWithThePlayersChoiceAndTheWaitPanelShows()
    {
        StartToMenu();
        var answers = new System.Collections.Generic.List<bool>();
        // Answering No closes the dialog and reports false to the OnComplete subscribers.
        Dialog.Create("Title", "Message", "Yes", "No").OnComplete += answers.Add;
        Assert.True(Gui.dialogNo.transform.parent.gameObject.activeSelf);
        Assert.Equal("Message", Gui.dialogMessage.text);
        Click(Gui.panelDialog.transform, "OnClickNo");
        Assert.False(Gui.IsPanelDialog());
        Assert.Equal(new[] { false }, answers);

        Gui.OpenPanelWait();
        Assert.True(Gui.IsPanelWait());
        Assert.Equal("Waiting", Gui.GetActivePanelName());
        Gui.ClosePanelWait();
        Assert.False(Gui.IsPanelWait());
    }

    [Fact]
    public void ScreenNamesFollowThePanelShown()
    {
        StartToMenu();
        // Each panel reports its own screen name. Of those checked, only the coins shop page
        // counts as a premium screen.
        Assert.Equal("HomeScreen", Gui.GetActivePanelName());
        Assert.False(Gui.PlayerIsOnPremiunScreen());
        Click(Gui, "OpenPanelShop", true);
        Assert.Equal("ShopCoinsPacks", Gui.GetActivePanelName());
        Assert.True(Gui.PlayerIsOnPremiunScreen());
        Click(Gui, "OpenPanelPlayer");
        Assert.Equal("PlayerCars", Gui.GetActivePanelName());
        Click(Gui, "OpenPanelOptions");
        Assert.Equal("Options", Gui.GetActivePanelName());
    }
}
