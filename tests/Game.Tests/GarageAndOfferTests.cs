/*
 * Runs the garage and shop end to end against the loaded main scene. Each test seeds saved data or
 * store ownership through GameData and Bridge, then loads the menu. It drives the UI by sending
 * button messages and asserts on widgets, saved values, the engine log and recorded analytics
 * events. Widgets the scene wires into private inspector fields are read through reflection with
 * Field. A store purchase the test bridge does not mark as held comes back cancelled, which
 * produces the unpaid-buy cases. Leaving and returning to the app is simulated with a pair of
 * pause events.
 */
using System;
using System.Reflection;
using AlleTro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Packs, the garage's carousels, upgrades and model drag, the shop's offers and the social follow reward.</summary>
public class GarageAndOfferTests : GameTest
{
    /// <summary>A widget that the component holds in a private inspector field.</summary>
    static T Field<T>(object o, string name)
    {
        // GetField with NonPublic returns private fields declared on the exact type only, never on
        // a base class. The loop therefore climbs BaseType until some type in the chain declares
        // the named field, and then reads it from the object.
        Type t = o.GetType();
        FieldInfo f;
        while ((f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) == null) t = t.BaseType;
        return (T)f.GetValue(o);
    }


    /// <summary>
    /// Three seconds of simulated time lets loading finish, so the main menu is up before a test
    /// clicks anything.
    /// </summary>
    static void ToMenu() { LoadMainScene(); Engine.Step(3f); }

    static void LeaveAndComeBack()
    {
        // A pause followed by an unpause mimics leaving the app and coming back, which is when
        // return-to-app work such as the social reward dialog runs. The extra frame lets whatever
        // the resume queued become visible before the assertions.
        Engine.RaiseEvent("OnApplicationPause", true);
        Engine.RaiseEvent("OnApplicationPause", false);
        Engine.Frame();
    }

    [Fact]
    public void APackTheStoreHoldsIsRestoredWithoutAPurchaseLogged()
    {
        // The starter pack is marked as held by the store before the scene loads, so the startup
        // restore grants its contents: car 2, skin 1, 1000 coins, 10 bills and 2 impulses. No
        // event starting with "real " is logged, because nothing was bought in this session.
        Bridge.SetProductPurchasedForTest(AppEventHandler.PackStarterId, true);
        ToMenu();
        Assert.True(ShopCharacter.instance.players[2].isUnLock);
        Assert.True(ShopCharacter.instance.skins[1].isUnLock);
        Assert.Equal(1000, GameData.LoadCoin());
        Assert.Equal(10, GameData.LoadBill());
        Assert.Equal(2, GameData.LoadImpulses());
        // The saved unlock flag is keyed by "packstarter", a different string from the store id
        // constant used above.
        Assert.True(GameData.IsPackUnlocked("packstarter"));
        Assert.DoesNotContain(Bridge.AnalyticsEvents, e => e.StartsWith("real "));
    }

    [Fact]
    public void APackTheStoreNoLongerHoldsIsTakenBack()
    {
        // This is the reverse case. A saved unlock flag with no store ownership is revoked at
        // startup, which relocks the pack's car and skin and clears the flag.
        GameData.SavePackUnlocked("packstarter", true);
        ToMenu();
        Assert.False(ShopCharacter.instance.players[2].isUnLock);
        Assert.False(ShopCharacter.instance.skins[1].isUnLock);
        Assert.False(GameData.IsPackUnlocked("packstarter"));
    }

    [Fact]
    public void APackWhoseContentsAreAllOwnedGrantsNothingMore()
    {
        // With the pack's car and skin already owned, restoring the shop starter pack adds no
        // coins or impulses, yet the pack is still recorded as unlocked under its own key.
        GameData.SaveUnlockCar(true, 2);
        GameData.SaveUnlockSkin(true, 1);
        Bridge.SetProductPurchasedForTest(AppEventHandler.PackStarterShopId, true);
        ToMenu();
        Assert.Equal(0, GameData.LoadCoin());
        Assert.Equal(0, GameData.LoadImpulses());
        Assert.True(GameData.IsPackUnlocked("starterpackshop"));
    }

    [Fact]
    public void BuyingACarForCoinsSelectsItAndLowersTheCoinsAndTooFewOpensTheTopUp()
    {
        // 600 coins covers the 500-coin car reached by one Next, leaving 600 - 500 = 100 on the
        // label. The car after that is priced in bucks, and the player has none.
        GameData.SaveCoin(600);
        ToMenu();
        Click("GUI", "OpenPanelPlayer");
        VehicleSelectorOnCircularScroll cars = Find<VehicleSelectorOnCircularScroll>("panelCar");
        BuyButtonGuiReferences buy = Field<BuyButtonGuiReferences>(cars, "buyButtonReferences");
        // The selected badge follows the current selection. It is on for car 0, off while browsing
        // car 1, and on again once car 1 is bought and saved as the selection.
        Assert.True(Field<UIWidget>(cars, "itemSelectedWidget").gameObject.activeSelf);
        Click("CarScroll", "Next");
        Assert.Equal("500", buy.GameCurrencyPriceLabel.text);
        Assert.True(buy.CoinIcon.activeSelf);
        Assert.False(Field<UIWidget>(cars, "itemSelectedWidget").gameObject.activeSelf);
        Click("panelCar", "BuyVehicle");
        Assert.Equal("100", GUIController.instance.totalCoins[0].text);
        Assert.Equal(1, GameData.LoadSelectPlayer());
        Assert.False(buy.Button.gameObject.activeSelf);
        Assert.True(Field<UIWidget>(cars, "itemSelectedWidget").gameObject.activeSelf);

        Click("CarScroll", "Next");
        Assert.True(buy.BuckIcon.activeSelf);
        Click("panelCar", "BuyVehicle");
        // With no bucks, buying car 2 opens a dialog instead of charging, and the car stays
        // locked.
        Assert.True(GUIController.instance.IsPanelDialog());
        Assert.False(ShopCharacter.instance.players[2].isUnLock);
    }

    [Fact]
    public void AnOwnedSkinIsSelectedWithItsButton()
    {
        // An owned skin offers a select button rather than a buy button. Selecting it hides the
        // button, shows the selected badge and saves skin 1.
        GameData.SaveUnlockSkin(true, 1);
        ToMenu();
        Click("GUI", "OpenPanelPlayer");
        Click("GUI", "OpenPanelSkin");
        SkinSelectorOnCircularScroll skins = Find<SkinSelectorOnCircularScroll>("panelSkin");
        Assert.True(Field<GameObject>(skins, "characterSpotLight").activeSelf);
        Click("SkinScroll", "Next");
        Assert.True(Field<UIButton>(skins, "selectItemButton").gameObject.activeSelf);
        Click("panelSkin", "SelectCharacter");
        Assert.False(Field<UIButton>(skins, "selectItemButton").gameObject.activeSelf);
        Assert.True(Field<UIWidget>(skins, "itemSelectedWidget").gameObject.activeSelf);
        Assert.Equal(1, GameData.LoadSelectSkin());
    }

    [Fact]
    public void UpgradingAnOwnedCarLightsTheNextLevelAndShowsTheNextPrice()
    {
        // 300 coins pays for the first nitro level at 250, leaving 50. The next level costs 500,
        // so the second click leaves the coins at 50 and level 2 unlit.
        GameData.SaveCoin(300);
        ToMenu();
        Click("GUI", "OpenPanelPlayer");
        UI.UpgradesController upgrades = Find<UI.UpgradesController>("panelCar");
        UISprite[] nitro = Field<UISprite[]>(upgrades, "nitroLevels");
        Assert.Equal(upgrades.unlockedLevelColor, nitro[0].color);
        Assert.Equal(upgrades.lockedLevelColor, nitro[1].color);
        Assert.Equal("250", upgrades.buyNitroUpgradeReferences.GameCurrencyPriceLabel.text);
        Click("panelCar", "BuyNitroUpgrade");
        Assert.Equal(upgrades.unlockedLevelColor, nitro[1].color);
        Assert.Equal("500", upgrades.buyNitroUpgradeReferences.GameCurrencyPriceLabel.text);
        Assert.Equal(50, GameData.LoadCoin());

        Click("panelCar", "BuyNitroUpgrade");
        Assert.Equal(upgrades.lockedLevelColor, nitro[2].color);
        Assert.Equal(50, GameData.LoadCoin());
    }

    [Fact]
    public void ACarAtItsTopLevelShowsMaxAndALockedCarHidesTheUpgrades()
    {
        // Shield level 5 on car 0 makes the upgrade label read MAX and disables its button.
        GameData.SaveShieldLevel(5, 0);
        ToMenu();
        Click("GUI", "OpenPanelPlayer");
        UI.UpgradesController upgrades = Find<UI.UpgradesController>("panelCar");
        Assert.Equal("MAX", upgrades.buyShieldUpgradeReferences.RealMoneyPriceLabel.text);
        Assert.False(upgrades.buyShieldUpgradeReferences.Button.isEnabled);
        // After a second, the upgrades tween rests at its "to" position for the owned car 0.
        // Moving to car 1, which is locked, plays it back to "from" within another second.
        Engine.Step(1f);
        Assert.Equal(upgrades.upgradesTweener.to, upgrades.upgradesTweener.transform.localPosition);
        Click("CarScroll", "Next");
        Engine.Step(1f);
        Assert.Equal(upgrades.upgradesTweener.from, upgrades.upgradesTweener.transform.localPosition);
    }

    [Fact]
    public void DraggingTurnsTheCarAndLettingGoTurnsItBack()
    {
        ToMenu();
        Click("GUI", "OpenPanelPlayer");
        GameObject panel = GameObject.Find("panelCar");
        CircularScroll scroll = Find<CircularScroll>("CarScroll");
        Transform car = scroll.SelectedObject.transform;
        // Enabling drag alone must not turn the model, so one idle frame leaves the angle
        // unchanged. A horizontal drag of -30 then turns the model by +30 degrees on y, checked to
        // two decimals.
        panel.GetComponent<RotateModelWithDrag>().Enable();
        float start = car.localEulerAngles.y;
        Engine.Frame();
        Assert.Equal(start, car.localEulerAngles.y);
        panel.SendMessage("OnDragStart");
        panel.SendMessage("OnDrag", new Vector2(-30f, 0f));
        Assert.Equal(start + 30f, car.localEulerAngles.y, 2);
        panel.SendMessage("OnDragEnd");
        // Next pressed right after the drag leaves the same car selected. Over the following half
        // second, the released model keeps turning past start + 30.
        Click("CarScroll", "Next");
        Assert.Same(car.gameObject, scroll.SelectedObject);
        Engine.Step(0.5f);
        Assert.True(car.localEulerAngles.y > start + 30f);

        // Disable brings the model back to its starting angle within 0.4 seconds. One more second
        // carries it 19 to 21 degrees past the start.
        panel.GetComponent<RotateModelWithDrag>().Disable();
        Engine.Step(0.4f);
        Assert.InRange(car.localEulerAngles.y, start - 0.01f, start + 0.01f);
        Engine.Step(1f);
        Assert.InRange(car.localEulerAngles.y, start + 19f, start + 21f);
    }

    [Fact]
    public void AnOfferBannerOpensAndAnUnpaidBuyGrantsNothing()
    {
        ToMenu();
        Click("GUI", "OpenPanelShop");
        ShopBannerController banner = Find<ShopBannerController>("CarsBanner");
        GameObject panel = Field<GameObject>(banner, "panel");
        Assert.True(Field<UIButton>(banner, "showBannerButton").gameObject.activeSelf);
        Click("CarsBanner", "OnShowBannerButtonClicked");
        Assert.True(panel.activeSelf);
        Assert.Contains("screen BannerVehicles", Bridge.AnalyticsEvents);
        // The store holds no car pack, so the bridge logs the purchase as cancelled. The banner
        // stays open, car 1 stays locked and the buying flag is back to false.
        Click("CarsBanner", "OnBuyClicked");
        Assert.Contains("Bridge: ON_PRODUCT_PURCHASED " + AppEventHandler.PackShopCarsId + " cancelled", Engine.Log);
        Assert.True(panel.activeSelf);
        Assert.False(ShopCharacter.instance.players[1].isUnLock);
        Assert.False(ShopCharacter.instance.buying);
        // The second of stepping lets the closing banner finish before its panel is checked.
        Click("CarsBanner", "OnCloseBannerButtonClicked");
        Engine.Step(1f);
        Assert.False(panel.activeSelf);

        OfferController offer = Find<OfferController>("CarsOffer");
        // An unpaid offer buy changes nothing: the owned message stays hidden and the buy button
        // stays enabled.
        Click("CarsOffer", "OnBuyClicked");
        Assert.False(Field<GameObject>(offer, "ownedMessage").activeSelf);
        Assert.True(Field<UIButton>(offer, "buyButton").enabled);
    }

    [Fact]
    public void WithEveryCarOwnedTheCarOfferShowsOwned()
    {
        // With cars 1 and 2 both owned, the cars banner hides its show button, and the offer shows
        // its owned message and disables buying.
        GameData.SaveUnlockCar(true, 1);
        GameData.SaveUnlockCar(true, 2);
        ToMenu();
        Click("GUI", "OpenPanelShop");
        Assert.False(Field<UIButton>(Find<ShopBannerController>("CarsBanner"), "showBannerButton").gameObject.activeSelf);
        Assert.True(Field<GameObject>(Find<OfferController>("CarsOffer"), "ownedMessage").activeSelf);
        Assert.False(Field<UIButton>(Find<OfferController>("CarsOffer"), "buyButton").enabled);
    }

    [Fact]
    public void AfterTwoRecordsTheStarterOfferPopsUpWithItsClock()
    {
        ToMenu();
        // Two records start the starter offer. The popup is open when the shop opens, and the
        // timer reads 24:00:00, or 23:59:50 to 23:59:59 once the seconds spent stepping have
        // passed.
        GameData.OnRecordAchieved();
        GameData.OnRecordAchieved();
        Click("GUI", "OpenPanelShop");
        ShopBannerController popUp = Find<ShopBannerController>("StarterOfferPopUp");
        UILabel timer = Field<UILabel>(Find<TimerOfferController>("StarterOffer"), "timerLabel");
        Assert.True(Field<GameObject>(popUp, "panel").activeSelf);
        Assert.True(timer.gameObject.activeSelf);
        Assert.Matches("^(24:00:00|23:59:5[0-9])$", timer.text);
    }

    [Fact]
    public void WithNoOfferStartedTheStarterOfferStaysHidden()
    {
        ToMenu();
        Click("GUI", "OpenPanelShop");
        Assert.False(Field<UIButton>(Find<ShopBannerController>("StarterOfferPopUp"), "showBannerButton").gameObject.activeSelf);
        Assert.False(Field<UILabel>(Find<TimerOfferController>("StarterOffer"), "timerLabel").gameObject.activeSelf);
    }

    [Fact]
    public void TheShopShowsTheStarterPackUntilItIsOwnedThenTheBoostPack()
    {
        // Until the starter pack is unlocked, the boost banner shows it instead of the boost pack.
        // Its labels use an upper-case X, while the separate impulses amount uses a lower-case x.
        ToMenu();
        Click("GUI", "OpenPanelShop");
        ShopBoostBannerController shop = Find<ShopBoostBannerController>("BoostBanner");
        Assert.True(Field<GameObject>(shop, "starterPack").activeSelf);
        Assert.False(Field<GameObject>(shop, "boostPack").activeSelf);
        Assert.Equal("X1000", Field<UILabel>(shop, "starterPackCoinsAmount").text);
        Assert.Equal("X5", Field<UILabel>(shop, "boostPackShieldsAmount").text);
        Assert.Equal("x5", Field<UILabel>(Find<SetPackAmounts>("BoostPackAmounts"), "impulses").text);
        // A cancelled starter purchase keeps the starter pack showing and grants no impulses.
        Click("BoostBanner", "OnStarterPackClicked");
        Assert.Contains("Bridge: ON_PRODUCT_PURCHASED " + AppEventHandler.PackStarterShopId + " cancelled", Engine.Log);
        Assert.True(Field<GameObject>(shop, "starterPack").activeSelf);
        Assert.Equal(0, GameData.LoadImpulses());

        // Unlocking the pack alone does not change the banner. Going through the main menu and
        // reopening the shop re-evaluates it, so the boost pack takes its place.
        GameData.SavePackUnlocked("packstarter", true);
        Click("GUI", "OpenPanelIni");
        Click("GUI", "OpenPanelShop");
        Assert.False(Field<GameObject>(shop, "starterPack").activeSelf);
        Assert.True(Field<GameObject>(shop, "boostPack").activeSelf);
    }

    [Fact]
    public void FollowingUsOnlineIsRewardedOnceBackInTheApp()
    {
        // The social button shows a 200-coin reward. Clicking it opens the profile link, hides the
        // button and marks the reward claimed at once. The coins arrive only on returning to the
        // app: a thank-you dialog pays 200 on Yes, and a later return shows nothing. A scene
        // reload keeps the button hidden, because the claim was saved.
        ToMenu();
        GameObject facebook = GUIController.instance.GetSocialButtons()["Facebook"];
        Assert.True(facebook.activeSelf);
        Assert.Equal("200", GUIController.instance.GetSocialRewardLabels()["Facebook"].text);
        Click("SocialReward", "OnClickFacebookButton");
        Assert.Equal("https://www.facebook.com/ExampleStudio", Bridge.OpenedUrls[0]);
        Assert.False(facebook.activeSelf);
        Assert.True(GameData.IsSocialNetworkRewardClaimed("Facebook"));
        LeaveAndComeBack();
        Assert.Equal("Thank you!", GUIController.instance.dialogTitle.text);
        Click("panelDialog", "OnClickYes");
        Assert.Equal("200", GUIController.instance.totalCoins[0].text);
        LeaveAndComeBack();
        Assert.False(GUIController.instance.IsPanelDialog());

        SceneManager.LoadScene(0);
        Engine.Step(3f);
        Assert.False(GUIController.instance.GetSocialButtons()["Facebook"].activeSelf);
    }

    [Fact]
    public void OfflineTheLinkOpensButNothingIsClaimed()
    {
        ToMenu();
        // Reachability is set offline only around the click, so the reward check sees no network
        // while the link still opens. It is restored right after, so the later return and checks
        // run online. Nothing is claimed, the button stays visible and no coins are paid.
        Application.internetReachability = NetworkReachability.NotReachable;
        Click("SocialReward", "OnClickTwitterButton");
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.Equal("https://twitter.com/examplestudio", Bridge.OpenedUrls[0]);
        Assert.True(GUIController.instance.GetSocialButtons()["Twitter"].activeSelf);
        LeaveAndComeBack();
        Assert.False(GUIController.instance.IsPanelDialog());
        Assert.False(GameData.IsSocialNetworkRewardClaimed("Twitter"));
        Assert.Equal(0, GameData.LoadCoin());
    }
}
