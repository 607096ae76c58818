/*
 * Exercises the shop singleton inside the loaded main scene. Each test seeds saved balances or
 * unlock flags through GameData, loads the scene, then drives the UI with Click or calls
 * ShopCharacter directly. It checks saved values, visible objects, dialog text, analytics strings
 * and the sound log. StartGame and Restart are the shared setup helpers, and Seed picks random
 * seeds so box tests can force a roll into a chosen reward band.
 */
using System.Linq;
using AlleTro;
using UnityEngine;
using Xunit;

/// <summary>Garage, shop, boxes and free rewards.</summary>
public class ShopTests : GameTest
{
    /// <summary>
    /// Both shorthands read the singleton on every access, so after Restart or a fresh scene load
    /// they point at the newly created instance rather than a stale one.
    /// </summary>
    static ShopCharacter Shop { get { return ShopCharacter.instance; } }
    static GUIController Gui { get { return GUIController.instance; } }

    /// <summary>Starts with saved balances and plays until the main menu shows.</summary>
    static void StartGame(int coins = 0, int bucks = 0)
    {
        // Balances are written before the scene loads so the shop reads them at startup; the logs
        // are cleared only after the three-second settle, so assertions see only events the test
        // itself caused.
        GameData.SaveCoin(coins);
        GameData.SaveBill(bucks);
        LoadMainScene();
        Engine.Step(3f);
        Bridge.AnalyticsEvents.Clear();
        Engine.Log.Clear();
    }

    /// <summary>
    /// PlayerPrefs.Save runs before Engine.Reset so values written during the test are persisted
    /// before the scene is rebuilt; tests use this to check what survives a relaunch.
    /// </summary>
    static void Restart() { PlayerPrefs.Save(); Engine.Reset(); LoadMainScene(); }

    /// <summary>
    /// Opens the garage panel named by panel, then presses Next on the named scroll that many
    /// times, so next = 1 leaves item index 1 on show. The one-second step lets the panel settle
    /// before the caller clicks a buy or select button.
    /// </summary>
    static void OpenGarage(string panel, string scroll, int next)
    {
        Click("GUI", panel);
        for (int i = 0; i < next; i++) Click(scroll, "Next");
        Engine.Step(1f);
    }

    /// <summary>
    /// Joins title and message with "|" so one assertion can pin both, and returns null when no
    /// dialog panel is open, letting tests also assert that nothing was shown.
    /// </summary>
    static string Dialog() { return Gui.IsPanelDialog() ? Gui.dialogTitle.text + "|" + Gui.dialogMessage.text : null; }

    [Fact]
    public void TheShowroomShowsTheSavedCarAndSkin()
    {
        // Car 1 and skin 1 are saved as owned and selected. The showroom must activate only that
        // car and put that skin's texture on the shared material, while index 0 items count as
        // unlocked without being saved.
        GameData.SaveUnlockCar(true, 1); GameData.SaveSelectPlayer(1);
        GameData.SaveUnlockSkin(true, 1); GameData.SaveSelectSkin(1);
        LoadMainScene();
        Assert.Equal(new[] { false, true, false }, Shop.players.Select(p => p.player.activeSelf));
        Assert.Same(Shop.skins[1].skin, Shop.skinsMaterial.textures["_MainTex"]);
        Assert.Equal("Car 2", Shop.players[1].name);
        Assert.Equal("Skin 3", Shop.skins[2].name);
        Assert.True(GameData.LoadUnlockCar(0) && GameData.LoadUnlockSkin(0));
        GameObject lights = Shop.players[1].player.GetComponent<Controller>().policeLights;
        // The police lights on the shown car are off at 2.9 s, on at 3.4 s and off again at 4.4 s.
        Engine.Step(2.9f);
        Assert.False(lights.activeSelf);
        Engine.Step(0.5f);
        Assert.True(lights.activeSelf);
        Engine.Step(1f);
        Assert.False(lights.activeSelf);
    }

    [Fact]
    public void UpgradeLevelsAreClampedOnlyOnTheFirstLoad()
    {
        // A nitro level of 9 saved before the very first load is brought down to 5, and the shield
        // level reads 1. Once the game has run, writing 9 again and restarting keeps 9, so the
        // clamp happens only on first load.
        GameData.SaveNitroLevel(9, 1);
        LoadMainScene();
        Assert.Equal(5, GameData.LoadNitroLevel(1));
        Assert.Equal(1, GameData.LoadShieldLevel(1));
        Engine.Step(3f);
        GameData.SaveNitroLevel(9, 1);
        Restart();
        Assert.Equal(9, Shop.players[1].nitroLevel);
    }

    [Fact]
    public void BuyingACarInTheGarageChargesCoinsAndSelectsIt()
    {
        // Car 1 costs 500 coins: 1000 - 500 = 500 left. Buying both unlocks and selects it and
        // shows only that car. Going back with Previous and SelectVehicle switches to the owned
        // car 0 without any further charge.
        StartGame(coins: 1000);
        OpenGarage("OpenPanelPlayer", "CarScroll", 1);
        Click("panelCar", "BuyVehicle");
        Assert.Equal(500, GameData.LoadCoin());
        Assert.True(GameData.LoadUnlockCar(1));
        Assert.Equal(1, GameData.LoadSelectPlayer());
        Assert.Equal(new[] { false, true, false }, Shop.players.Select(p => p.player.activeSelf));
        Assert.Contains("soft pur_2_Car_Car_Pickup/500/Coin", Bridge.AnalyticsEvents);
        Click("CarScroll", "Previous");
        Engine.Step(1f);
        Click("panelCar", "SelectVehicle");
        Assert.Equal(0, GameData.LoadSelectPlayer());
        Assert.True(Shop.players[0].player.activeSelf);
        Assert.Equal(500, GameData.LoadCoin());
    }

    [Fact]
    public void TooFewBucksForACarOffersABucksPackAndNoBuysNothing()
    {
        // Car 2 costs 20 bucks, so with 5 the shortfall is 20 - 5 = 15 and the dialog offers the
        // 50-bucks pack. Answering No leaves every balance and unlock flag as it was.
        StartGame(coins: 5000, bucks: 5);
        OpenGarage("OpenPanelPlayer", "CarScroll", 2);
        Click("panelCar", "BuyVehicle");
        Assert.Equal("Not enough bucks|You need 15 more bucks. Buy a pack of 50 bucks for $3.99?", Dialog());
        Assert.Equal("Cars", Shop.CurrentAffiliation);
        Click("panelDialog", "OnClickNo");
        Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Bridge: ON_PRODUCT_PURCHASED"));
        Assert.False(GameData.LoadUnlockCar(2));
        Assert.Equal(5, GameData.LoadBill());
        Assert.Equal(5000, GameData.LoadCoin());
        // An index past the end of the three cars leaves car 0, the selected car, showing.
        Shop.SelectCar(7);
        Assert.True(Shop.players[0].player.activeSelf);
    }

    [Fact]
    public void BuyingASkinForCoinsDressesTheDriver()
    {
        // Skin 1 costs 800 coins: 1000 - 800 = 200. The purchase applies the skin texture at once,
        // and the only sound played is BuyClick.
        StartGame(coins: 1000);
        OpenGarage("OpenPanelSkin", "SkinScroll", 1);
        Click("panelSkin", "BuyCharacter");
        Assert.Equal(200, GameData.LoadCoin());
        Assert.True(GameData.LoadUnlockSkin(1));
        Assert.Equal(1, GameData.LoadSelectSkin());
        Assert.Same(Shop.skins[1].skin, Shop.skinsMaterial.textures["_MainTex"]);
        Assert.Equal(new[] { "Play BuyClick" }, SoundManager.Instance.Log);
        Assert.Contains("soft pur_2_Skin_Skin_Clown/800/Coin", Bridge.AnalyticsEvents);
    }

    [Fact]
    public void ASkinForRealMoneyGoesToTheStoreAndStaysLocked()
    {
        // Skin 2 is priced in real money, so buying sends product skin_boss to the store. The
        // store log reports the purchase cancelled, so the skin stays locked in memory and in
        // saves, and coins are untouched.
        StartGame(coins: 1000);
        OpenGarage("OpenPanelSkin", "SkinScroll", 2);
        Click("panelSkin", "BuyCharacter");
        Assert.Contains(Engine.Log, l => l.StartsWith("Bridge: ON_PRODUCT_PURCHASED skin_boss cancelled"));
        Assert.False(Shop.IsSkinUnlocked(2));
        Assert.False(GameData.LoadUnlockSkin(2));
        Assert.Equal(1000, GameData.LoadCoin());
    }

    [Fact]
    public void BoxUnlocksAreFlaggedAndBulkUnlocksAreNotSaved()
    {
        // UnlockCarBox sets both the box flag and the normal unlock flag and selects the car,
        // logging its 20-buck price. UnlockAllCharacters(false) unlocks every skin in memory only:
        // nothing is saved, the selection stays 0, and the event fires three times.
        StartGame();
        int skinEvents = 0;
        Shop.OnCharacterUnlocked += () => skinEvents++;
        Shop.UnlockCarBox(2);
        Assert.True(GameData.LoadUnlockCarBox(2) && GameData.LoadUnlockCar(2));
        Assert.Equal(2, GameData.LoadSelectPlayer());
        Assert.Contains("soft pur_3_Car_Car_Sport/20/Buck", Bridge.AnalyticsEvents);
        Shop.UnlockAllCharacters(false);
        Assert.True(Shop.AllSkinsUnlocked());
        Assert.False(GameData.LoadUnlockSkin(1));
        Assert.Equal(0, GameData.LoadSelectSkin());
        Assert.Equal(3, skinEvents);
        // An unknown vehicle id changes nothing, so car 2 stays selected.
        Shop.UnlockVehicle("Car_Unknown", true);
        Assert.Equal(2, GameData.LoadSelectPlayer());
    }

    [Fact]
    public void LookupsFindItemsByIdAndUnknownIdsFindNothing()
    {
        // Lookups accept analytics-style ids and return -1 or null for unknown ones. After skin 1
        // is unlocked, every skin not sold for real money is owned, but AllSkinsUnlocked is still
        // false because of real-money skin 2.
        StartGame();
        Assert.Equal(2, Shop.GetVehicleIndex("Car_Sport"));
        Assert.Equal("skin_boss", Shop.GetCharacterById("Skin_Boss").productId);
        Assert.Equal(-1, Shop.GetCharacterIndex("Skin_Unknown"));
        Assert.Null(Shop.GetVehicleById("Car_Unknown"));
        Shop.UnlockCharacter(1, false);
        Assert.True(Shop.AllNonRealMoneySkinsUnlocked());
        Assert.False(Shop.AllSkinsUnlocked());
    }

    [Fact]
    public void RefundsLockItemsAgainUnlessAPackCoversThem()
    {
        // Each refund reverses its purchase both in memory and in saves, including the noAds and
        // coinsx2 flags held on GameController.
        StartGame();
        Shop.UnlockCharacter(2, true);
        Shop.UnlockVehicle(1, false);
        Shop.BuyNoAds();
        Shop.BuyCoinsx2();
        Shop.RefundSkin(2);
        Shop.RefundCar(1);
        Shop.RefundNoAds();
        Shop.RefundCoinsx2();
        Assert.False(Shop.IsSkinUnlocked(2) || GameData.LoadUnlockSkin(2));
        Assert.False(Shop.IsPlayerUnlocked(1) || GameData.LoadUnlockCar(1));
        Assert.False(GameController.instace.noAds || GameData.LoadNoAds());
        Assert.False(GameController.instace.coinsx2 || GameData.LoadCoinsx2());
        // After a restart, a saved AllPlayers pack makes the refunded car 1 count as unlocked
        // again. Skin 2 stays locked, so that pack covers cars only.
        GameData.SavePackUnlocked("AllPlayers", true);
        Restart();
        Assert.True(Shop.IsPlayerUnlocked(1));
        Assert.False(Shop.IsSkinUnlocked(2));
    }

    [Fact]
    public void UpgradingNitroInTheGarageChargesTheNextLevel()
    {
        // Moving nitro from level 1 to 2 costs 250: 1000 - 250 = 750. Both the saved level and the
        // shown car's nitroLevel are updated.
        StartGame(coins: 1000);
        OpenGarage("OpenPanelPlayer", "CarScroll", 0);
        Click("panelCar", "BuyNitroUpgrade");
        Assert.Equal(750, GameData.LoadCoin());
        Assert.Equal(2, GameData.LoadNitroLevel(0));
        Assert.Equal(2, Shop.players[0].nitroLevel);
        Assert.Contains("soft pur_Upgrade_nitro_Car_Sedan/250/Coin", Bridge.AnalyticsEvents);
    }

    [Fact]
    public void UpgradesStopAtTheTableEndAndAskForCoinsWhenShort()
    {
        // Shield level 5 is the last entry in the table, so UpgradeShield fails quietly with no
        // dialog. The score multiplier at level 1 with 100 coins falls 150 short, so its next
        // level costs 250; nothing is charged or raised.
        GameData.SaveShieldLevel(5, 0);
        StartGame(coins: 2000);
        Assert.False(Shop.UpgradeShield(0));
        Assert.Null(Dialog());
        GameData.SaveCoin(100);
        Assert.False(Shop.UpgradeMultScore(0));
        Assert.Equal("Upgrade_multiplier", Shop.CurrentAffiliation);
        Assert.Equal("Not enough coins|You need 150 more coins. Buy a pack of 5000 coins for $3.99?", Dialog());
        Assert.Equal(100, GameData.LoadCoin());
        Assert.Equal(5, GameData.LoadShieldLevel(0));
        Assert.Equal(1, GameData.LoadMultScoreLevel(0));
    }

    [Fact]
    public void TheTopUpOfferNeedsAPackThatCoversThePriceAndYesAsksTheStoreForIt()
    {
        // With 100 coins and a price of 12100, the shortfall is exactly 12000, which the
        // 12000-coin pack covers, and Yes sends coins_12000 to the store. One coin more leaves no
        // pack large enough, so BuyBox fails with no dialog at all.
        StartGame(coins: 100);
        Shop.box.price = 100 + 12000;
        Assert.False(Shop.BuyBox());
        Assert.Equal("Not enough coins|You need 12000 more coins. Buy a pack of 12000 coins for $7.99?", Dialog());
        Click("panelDialog", "OnClickYes");
        Assert.Contains("Bridge: ON_PRODUCT_PURCHASED coins_12000 cancelled", Engine.Log);
        Shop.box.price = 100 + 12001;
        Assert.False(Shop.BuyBox());
        Assert.Null(Dialog());
        Assert.Equal(100, GameData.LoadCoin());
    }

    [Fact]
    public void ABoxCostsItsPriceAndTooFewCoinsAreRefused()
    {
        // A box costs 300: 500 - 300 = 200, and the PurchasesCoin counter goes to 1. The second
        // try with 200 coins is refused, tags the shortfall as BuyBox and opens the coin dialog.
        StartGame(coins: 500);
        Assert.True(Shop.BuyBox());
        Assert.Equal(200, GameData.LoadCoin());
        Assert.Contains("soft pur_MisterySafe/300/Coin", Bridge.AnalyticsEvents);
        Assert.Equal(1, PlayerPrefs.GetInt("PurchasesCoin"));
        Assert.False(Shop.BuyBox());
        Assert.Equal("BuyBox", Shop.CurrentAffiliation);
        Assert.Equal(200, GameData.LoadCoin());
        Assert.NotNull(Dialog());
    }

    [Fact]
    public void EveryBoxRewardIsGrantedAndSaved()
    {
        StartGame();
        // Seed 7 makes the 300 draws repeatable, so the exact set of kinds seen is fixed from run
        // to run.
        Random.InitState(7);
        var seen = new System.Collections.Generic.HashSet<ShopCharacter.BoxItem>();
        for (int i = 0; i < 300; i++)
        {
            int coins = GameData.LoadCoin(), bucks = GameData.LoadBill();
            int[] items = { GameData.LoadImpulses(), GameData.LoadShields(), GameData.LoadFullMultiplys() };
            ShopCharacter.BoxItemInfo info = Shop.UseBox();
            seen.Add(info.item);
            // Enum values 0 to 2 are treated as the three consumables, in the same order as the
            // items array, so now[k] and items[k] compare the right counter.
            int k = (int)info.item;
            if (k < 3)
            {
                Assert.InRange(info.amount, 1, 5);
                int[] now = { GameData.LoadImpulses(), GameData.LoadShields(), GameData.LoadFullMultiplys() };
                Assert.Equal(items[k] + info.amount, now[k]);
            }
            else if (info.item == ShopCharacter.BoxItem.Coin)
                Assert.Equal(coins + info.amount, GameData.LoadCoin());
            else if (info.item == ShopCharacter.BoxItem.Bill)
                Assert.Equal(bucks + info.amount, GameData.LoadBill());
            // owned items go back under the cap so each band stays open
            Shop.SetImpulsesOwned(0); Shop.SetShieldsOwned(0); Shop.SetFullMultiplysOwned(0);
            GameData.SaveImpulses(0); GameData.SaveShields(0); GameData.SaveFullMultiplys(0);
        }
        // Over these 300 draws exactly five reward kinds turn up. The rare car, skin and superpack
        // results are covered by the next test instead.
        Assert.Equal(5, seen.Count);
    }

    [Fact]
    public void CappedItemsAndOwnedCarsFallToTheNextBand()
    {
        StartGame();
        // shieldSeed puts the first roll in [0, 12), the shield band, and carSeed puts it in
        // [99.4, 99.6), the car band. This relies on Random.InitState giving the same first roll
        // as System.Random for that seed.
        int shieldSeed = Seed(0f, 12f), carSeed = Seed(99.4f, 99.6f);
        Random.InitState(shieldSeed);
        Assert.Equal(ShopCharacter.BoxItem.Shield, Shop.UseBox().item);
        // With ten of each consumable owned, all three are at the cap, so the same shield roll
        // falls through to Coin.
        Shop.AddShields(10); Shop.AddImpulses(10); Shop.AddFullMultiplys(10);
        Random.InitState(shieldSeed);
        Assert.Equal(ShopCharacter.BoxItem.Coin, Shop.UseBox().item);
        Random.InitState(carSeed);
        ShopCharacter.BoxItemInfo car = Shop.UseBox();
        Assert.Equal(ShopCharacter.BoxItem.Car, car.item);
        // For a car reward, amount holds the car index, which is then box-flagged and unlocked.
        Assert.True(GameData.LoadUnlockCarBox(car.amount) && Shop.IsPlayerUnlocked(car.amount));
        // Once every car is owned, the car roll falls to Skin. Once every skin is owned as well,
        // it falls to a 50000-coin superpack.
        Shop.UnlockAllVehicles(false);
        Random.InitState(carSeed);
        Assert.Equal(ShopCharacter.BoxItem.Skin, Shop.UseBox().item);
        Shop.UnlockAllCharacters(false);
        Random.InitState(carSeed);
        ShopCharacter.BoxItemInfo pack = Shop.UseBox();
        Assert.Equal(ShopCharacter.BoxItem.Superpack_Coins, pack.item);
        Assert.Equal(50000, pack.amount);
    }

    /// <summary>A seed whose first roll of 0..100 falls in [from, to).</summary>
    static int Seed(float from, float to)
    {
        // Tries seeds 0, 1, 2 and so on until one's first NextDouble, scaled to 0..100, lands in
        // [from, to). A 0.2-wide window takes about 500 tries on average, and the loop only exits
        // when a match is found.
        int seed = 0;
        while (true) { float r = (float)new System.Random(seed).NextDouble() * 100f; if (r >= from && r < to) return seed; seed++; }
    }

    [Fact]
    public void BuyingASpeedBoostChargesCoinsAndShowsTheCount()
    {
        // A speed boost costs 100 coins: 1000 - 100 = 900. The owned count also appears on the
        // impulse label.
        StartGame(coins: 1000);
        Assert.True(Shop.BuyImpulse());
        Assert.Equal(900, GameData.LoadCoin());
        Assert.Equal(1, GameData.LoadImpulses());
        Assert.Equal("Owned: 1", Gui.impulseAmount.text);
        Assert.Contains("soft pur_Item_SpeedBoost/100/Coin", Bridge.AnalyticsEvents);
    }

    [Fact]
    public void ItemsStopAtTheCapAndTooFewCoinsAskForMore()
    {
        // At ten shields, BuyShield fails on the cap before any coin check, so no dialog appears.
        // BuyFullMultiply with 150 coins fails on price instead, tagging the shortfall and opening
        // the dialog. AddShields skips the cap: 10 + 5 = 15.
        GameData.SaveShields(10);
        StartGame(coins: 150);
        Assert.False(Shop.BuyShield());
        Assert.Null(Dialog());
        Assert.False(Shop.BuyFullMultiply());
        Assert.Equal("BuyConsumibles_Multiplier", Shop.CurrentAffiliation);
        Assert.NotNull(Dialog());
        Assert.Equal(150, GameData.LoadCoin());
        Assert.Equal(0, GameData.LoadFullMultiplys());
        Shop.AddShields(5);
        Assert.Equal(15, GameData.LoadShields());
    }

    [Fact]
    public void TheFreeBoxWithoutAVideoShowsTheNoVideoDialog()
    {
        StartGame();
        // With no rewarded ad available, the free box opens the no-video dialog instead of the
        // reward panel, and the daily count stays 0.
        Shop.gameObject.SendMessage("FreeBox");
        Assert.Equal("No video|There is no video to watch now. Try again later.", Dialog());
        Assert.Contains("Bridge: no rewarded ad for free-box", Engine.Log);
        Assert.False(Gui.IsPanelReward());
        Assert.Equal(0, GameData.LoadFreeBoxCount());
    }

    [Fact]
    public void FreeBoxesWaitBetweenUsesAndStopAtTheMaximum()
    {
        StartGame();
        // Times are stored as UTC tick strings. Backdating the reset time by 25 hours makes a
        // reset due, and backdating the last use by two minutes is enough to pass the wait between
        // boxes.
        Assert.False(Shop.IsFreeBoxResetTime());
        PlayerPrefs.SetString("FreeBoxResetTime", System.DateTime.UtcNow.AddHours(-25).Ticks.ToString());
        Assert.True(Shop.IsFreeBoxResetTime());
        Shop.UseFreeBox();
        Assert.True(Gui.IsPanelReward());
        Assert.Equal(1, GameData.LoadFreeBoxCount());
        Assert.False(Shop.IsFreeBoxAvailable());
        PlayerPrefs.SetString("FreeBoxUsedTime", System.DateTime.UtcNow.AddMinutes(-2).Ticks.ToString());
        Assert.True(Shop.IsFreeBoxAvailable());
        // A count of 3 reports the maximum and blocks further boxes whatever the time, until
        // ResetFreeBox clears the count.
        GameData.SaveFreeBoxCount(3);
        Assert.True(Shop.MaxFreeBoxes());
        Assert.False(Shop.IsFreeBoxAvailable());
        Shop.ResetFreeBox();
        Assert.True(Shop.IsFreeBoxAvailable());
    }

    [Fact]
    public void FreeCoinsWithoutAVideoShowTheNoVideoDialog()
    {
        // As with the free box, missing ads show the no-video dialog and the coin balance stays at
        // 10.
        StartGame(coins: 10);
        Shop.gameObject.SendMessage("FreeCoins");
        Assert.Equal("No video|There is no video to watch now. Try again later.", Dialog());
        Assert.Contains("Bridge: no rewarded ad for free-coins", Engine.Log);
        Assert.Equal(10, GameData.LoadCoin());
    }

    [Fact]
    public void BoughtCoinAndBuckPacksAreCredited()
    {
        // Packs add to the existing balances: 1 + 5000 and 2 + 50. The "real" analytics line
        // carries the affiliation set just above and the store price text.
        StartGame(coins: 1, bucks: 2);
        Shop.CurrentAffiliation = "Cars";
        Shop.BuyPackCoins("coins_5000");
        Shop.BuyPackBills("bucks_50");
        Assert.Equal(5001, GameData.LoadCoin());
        Assert.Equal(52, GameData.LoadBill());
        Assert.Contains("real Coins_5000/1/Cars/$3.99", Bridge.AnalyticsEvents);
        Assert.Contains("real Bucks_50/1/Cars/$3.99", Bridge.AnalyticsEvents);
        // An unknown pack id credits nothing but still clears the save-me flag. The three BuyClick
        // plays show it also plays the purchase sound.
        GameData.SaveBuyingNutsFromSaveMe(true);
        Shop.BuyPackBills("unknown");
        Assert.Equal(52, GameData.LoadBill());
        Assert.False(GameData.LoadBuyingNutsFromSaveMe());
        Assert.Equal(3, SoundManager.Instance.Log.Count(s => s == "Play BuyClick"));
    }

    [Fact]
    public void TheStarterPackCountsAsOwnedOnceItsCarAndSkinAre()
    {
        // The starter pack counts as owned only once both car 2 (20 bucks) and skin 1 (800 coins)
        // are bought. A saved starterpackshop flag keeps it owned after a restart even when the
        // car is refunded.
        StartGame(coins: 800, bucks: 20);
        Assert.False(Shop.IsStarterPackUnlocked());
        Shop.BuyCar(2);
        Assert.False(Shop.IsStarterPackUnlocked());
        Shop.BuySkin(1);
        Assert.True(Shop.IsStarterPackUnlocked());
        Assert.Null(Shop.GetPackWithId("com.alletro.robberraceescape.none"));
        GameData.SavePackUnlocked("starterpackshop", true);
        Restart();
        Shop.RefundCar(2);
        Assert.True(Shop.IsStarterPackUnlocked());
    }

    [Fact]
    public void NoAdsAndDoubleCoinsAreKept()
    {
        // Both flags are set on GameController at once, saved, and loaded back into it after a
        // restart.
        StartGame();
        Shop.BuyNoAds();
        Shop.BuyCoinsx2();
        Assert.True(GameController.instace.noAds && GameController.instace.coinsx2);
        Restart();
        Assert.True(GameData.LoadNoAds() && GameData.LoadCoinsx2());
        Assert.True(GameController.instace.noAds && GameController.instace.coinsx2);
    }

    [Fact]
    public void GaragePricesShowCoinsBucksOrTheStoreText()
    {
        // Price texts show coins or bucks as plain numbers and real-money items as the store
        // price, with owned default items at 0. The visible price label shows 500 for the car on
        // screen.
        StartGame();
        OpenGarage("OpenPanelPlayer", "CarScroll", 1);
        Assert.Equal(new[] { "0", "500", "20" }, Shop.players.Select(p => p.priceText));
        Assert.Contains("500", Engine.Objects.Where(o => o.activeInHierarchy && o.name == "GameCurrencyPriceLabel").Select(o => o.GetComponent<UILabel>().text));
        Click("GUI", "OpenPanelSkin");
        Engine.Step(1f);
        Assert.Equal(new[] { "0", "800", "$1.99" }, Shop.skins.Select(s => s.priceText));
    }

    [Fact]
    public void BalanceChangesShowOnEveryTotalLabelAndAreLogged()
    {
        // 25 - 20 = 5 bucks appears on both bucks labels. The event line reads reason-amount then
        // the new balance. AddCoins lets coins go below zero: 0 - 50 = -50 is saved and shown.
        StartGame(bucks: 25);
        Shop.BuyCar(2);
        Assert.Equal(new[] { "5", "5" }, new[] { "totalBills0", "totalBills1" }.Select(n => GameObject.Find(n).GetComponent<UILabel>().text));
        Assert.Contains("event BucksBalanceChange/Car_Car_Sport-20/5", Bridge.AnalyticsEvents);
        Shop.AddCoins(-50, "Test");
        Assert.Equal(-50, GameData.LoadCoin());
        Assert.Equal("-50", Gui.consTotalCoins.text);
        Assert.Contains("event CoinsBalanceChange/Test-50/-50", Bridge.AnalyticsEvents);
    }

    [Fact]
    public void OpeningABoxFromTheShopRevealsAndGrantsTheReward()
    {
        // Buying the 300-coin box leaves 0 coins before the reward panel opens. The first tap
        // plays the Open animation and hides the prompt; a second tap 0.9 s later shows the item
        // text 0.3 s after that.
        StartGame(coins: 300);
        GameObject.Find("GUI").SendMessage("OpenPanelShop", false);
        Click("GUI", "OpenPanelBuyBox");
        Assert.True(Shop.BuyBox());
        Gui.OpenPanelReward(GUIController.RewardType.Box);
        Assert.Equal("Tap the safe to open it", Gui.textBoxOpen.text);
        Assert.True(Gui.textBoxOpen.gameObject.activeSelf);
        Assert.False(Gui.textBoxClose.gameObject.activeSelf);
        Engine.Step(2f);
        Assert.Equal(0, GameData.LoadCoin());
        Click("GUI", "OnPlayerTapsBoxRewardPanel");
        Assert.Equal("Open", Gui.box.GetComponent<Animation>().lastPlayed);
        Assert.False(Gui.textBoxOpen.gameObject.activeSelf);
        Engine.Step(0.9f);
        Click("GUI", "OnPlayerTapsBoxRewardPanel");
        Assert.True(Gui.IsPanelReward());
        Assert.False(Gui.textBoxItem.gameObject.activeSelf);
        Engine.Step(0.3f);
        Assert.True(Gui.textBoxItem.gameObject.activeSelf);
        Assert.Equal("Tap to continue", Gui.textBoxClose.text);
        // This sum equals the amount won, assuming every other balance starts at zero. Exactly one
        // Safe/Buy event is logged, the panel closes on the third tap, and the box camera is
        // switched off.
        int granted = GameData.LoadCoin() + GameData.LoadBill() + GameData.LoadShields() + GameData.LoadImpulses() + GameData.LoadFullMultiplys();
        Assert.Contains(granted + " ", Gui.textBoxItem.text);
        Assert.Single(Bridge.AnalyticsEvents, e => e.StartsWith("event Safe/Buy/"));
        Assert.Equal(new[] { "Play BoxOpen", "Play BoxReward" }, SoundManager.Instance.Log);
        Click("GUI", "OnPlayerTapsBoxRewardPanel");
        Assert.False(Gui.IsPanelReward());
        Assert.False(Gui.cameraItemBox.activeSelf);
    }

    [Fact]
    public void AnOpenedBoxClosesByItselfAfterTwelveSeconds()
    {
        // A free box that has been tapped open is still up 11.5 s later and gone by 12.5 s without
        // another tap. Its analytics event is tagged Video instead of Buy.
        StartGame();
        Shop.UseFreeBox();
        Click("GUI", "OnPlayerTapsBoxRewardPanel");
        Engine.Step(11.5f);
        Assert.True(Gui.IsPanelReward());
        Engine.Step(1f);
        Assert.False(Gui.IsPanelReward());
        Assert.Equal(1, Bridge.AnalyticsEvents.Count(e => e.StartsWith("event Safe/Video/")));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ACarOrSkinWonFromTheBoxIsShownAndLogged(bool carsOwned)
    {
        // When cars 1 and 2 are saved as owned, every car is owned, so a car-band roll falls to a
        // skin.
        GameData.SaveUnlockCar(carsOwned, 1); GameData.SaveUnlockCar(carsOwned, 2);
        StartGame();
        Shop.UseFreeBox();
        Click("GUI", "OnPlayerTapsBoxRewardPanel");
        // Stepping to one frame short of the reveal and seeding then means the reward roll made
        // during the next 0.2 s is forced into the car band.
        Engine.Step(1f - Engine.FrameTime);
        Random.InitState(Seed(99.4f, 99.6f));
        Engine.Step(0.2f);
        int won = carsOwned ? GameData.LoadSelectSkin() : GameData.LoadSelectPlayer();
        string id = carsOwned ? "Skin_" + Shop.skins[won].analyticsId : "Car_" + Shop.players[won].analyticsId;
        Assert.True(carsOwned ? GameData.LoadUnlockSkinBox(won) : GameData.LoadUnlockCarBox(won));
        Assert.True((carsOwned ? Gui.boxSkin : Gui.boxCar)[won].activeSelf);
        Assert.Equal(carsOwned ? "New skin!" : "New car!", Gui.textBoxItem.text);
        Assert.Contains("event Safe/Video/" + id, Bridge.AnalyticsEvents);
        // The win adds no coins, bucks or consumables.
        Assert.Equal(0, GameData.LoadCoin() + GameData.LoadBill() + GameData.LoadShields() + GameData.LoadImpulses() + GameData.LoadFullMultiplys());
    }
}
