/*
 * Drives whole races through the game's own scene and checks what the player would see: the intro,
 * the run, pickups, power-ups, boosts, save-me, pause, Home, the tutorial and the screens after a
 * crash. Each test builds a level from pattern rows with LoadLevel or StartRace, then moves time
 * with Engine.Step and Engine.Frame and presses buttons with Click, which sends the named message
 * to the named object. Progress is set through GameData before the race starts, and the tests read
 * run counters on Run, labels on Gui and saved values back from GameData. The race timings rest on
 * the row spacing noted above DriveToRow.
 */
using System.Linq;
using AlleTro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The race: play, run, pickups, boosts, save me, pause, end and score.</summary>
public class RaceTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for every test, so clearing here leaves each test with only the
    /// analytics events its own race sends.
    /// </summary>
    public RaceTests() { Bridge.AnalyticsEvents.Clear(); }

    /// <summary>
    /// These accessors read the singletons on every call, so after a scene load they return the new
    /// instances; Player can be null once the race is left (see the Home test).
    /// </summary>
    static GUIController Gui { get { return GUIController.instance; } }
    static GameController Game { get { return GameController.instace; } }
    static GameAttribute Run { get { return GameAttribute.gameAttribute; } }
    static Controller Player { get { return Game.GetPlayerController(); } }

    // Scene 0 with a level of one pattern (a string a row, a character a lane), the menu, then Play.
    static void LoadLevel(params string[] rows)
    {
        // The patterns are overwritten before the first frame, so the race is laid from these
        // rows. For rows ".C." and ".B." the JSON becomes {"patterns": [{"rows": [".C.",
        // ".B."]}]}.
        SceneManager.LoadScene(0);
        JsonUtility.FromJsonOverwrite("{\"patterns\": [{\"rows\": [\"" + string.Join("\", \"", rows) + "\"]}]}", PatternSystem.instance);
        Engine.Frame();
        // Half a second lets the menu settle before a test clicks Play.
        Engine.Step(0.5f);
    }

    static void StartRace(params string[] rows)
    {
        // Stepping exactly introTime after Play leaves the race just started, so the player is at
        // the start line when the first row's timing begins.
        LoadLevel(rows);
        Click("Callbacks", "OnClickPlay");
        Engine.Step(Game.introTime);
    }

    static void Key(KeyCode key)
    {
        // One frame lets the press be read before the next step moves the car.
        Input.PressKey(key);
        Engine.Frame();
    }

    // The rows, then enough empty ones that the pattern comes back only after 15 seconds.
    static string[] Once(params string[] rows) { return rows.Concat(Enumerable.Repeat("...", 30)).ToArray(); }

    // The first row is laid 30 units ahead, the next ones 6 apart; the car runs 12 units a second.
    static void DriveToRow(int row) { Engine.Step((30 + 6 * row) / Player.speed); }

    /// <summary>
    /// The waits are unbounded, so the level must lead into a crash. The panel opens at the crash
    /// and closes when its countdown runs out with no choice made.
    /// </summary>
    static void CrashAndLetSaveMeRunOut()
    {
        while (!Gui.IsPanelSaveMe()) Engine.Frame();
        while (Gui.IsPanelSaveMe()) Engine.Frame();
    }

    [Fact]
    public void PlayRunsTheIntroThenTheRace()
    {
        // The handler is added after LoadLevel because the scene load replaces the GameController
        // whose event it listens to.
        bool started = false;
        LoadLevel("...");
        Game.OnPlay += () => started = true;
        Click("Callbacks", "OnClickPlay");
        Assert.Empty(OpenPanels());
        Assert.True(Gui.countDownAnim.activeSelf);
        // 0.2 s before the intro ends nothing has run; 0.3 s later, 0.1 s past it, the race is on.
        Engine.Step(Game.introTime - 0.2f);
        Assert.False(Run.isPlaying);
        Assert.Equal(0f, Run.distance);
        Engine.Step(0.3f);
        Assert.Equal(new[] { "panelPlay" }, OpenPanels());
        Assert.True(started && Run.isPlaying && Game.PlayerIsRunning());
        Assert.True(Gui.pauseBtt.isEnabled);
        Assert.Equal("X1", Gui.x2score.text);
        Assert.Contains("screen Gameplay", Bridge.AnalyticsEvents);
        Engine.Step(1f);
        // The race starts at introTime, so it has run 0.1 + 1 = 1.1 s here.
        Assert.InRange(Game.raceTime, 1f, 1.2f);
        Assert.Equal(((int)Run.distance).ToString(), Gui.score.text);
    }

    [Fact]
    public void TheIntroPlaysTheCameraAndBringsTheChaserBehind()
    {
        LoadLevel("...");
        Click("Callbacks", "OnClickPlay");
        Animation camera = CameraFollow.instace.GetComponent<Animation>();
        Assert.True(camera.isPlaying);
        Assert.Equal("Ini", camera.lastPlayed);
        Assert.True(ShopCharacter.instance.IsAnimation() && ShopCharacter.instance.IsEnemyAnimation());
        Assert.False(Player.pilot.activeSelf);
        // The chaser starts 5 units behind the player while the intro plays.
        Assert.Equal(-5f, GameObject.Find("EnemyFollow").transform.localPosition.z);
        Assert.Equal(1f, Player.GetComponentInChildren<WheelRotation>().GetSpeed());
        Engine.Step(Game.introTime + 0.1f);
        Assert.False(ShopCharacter.instance.IsAnimation() || ShopCharacter.instance.IsEnemyAnimation());
        Assert.False(camera.isPlaying);
    }

    [Fact]
    public void CoinsAndBucksAreCountedAndTheScoreFollowsTheDistance()
    {
        // Row 0 sits 30 units ahead and row 2 sits 42, so DriveToRow(2) steps 42 / 12 = 3.5 s.
        // That passes both coins and the buck, and the distance lands in 41 to 44.
        StartRace(".C.", ".B.", ".C.");
        DriveToRow(2);
        Assert.Equal(2, Run.coin);
        Assert.Equal(1, Run.bill);
        Assert.Equal("2", Gui.coins.text);
        Assert.Equal("1", Gui.bills.text);
        Assert.True(Gui.coinIcon.GetComponent<TweenScale>().enabled);
        Assert.InRange(Run.distance, 41f, 44f);
        Assert.Equal(((int)Run.distance).ToString(), Gui.score.text);
    }

    [Fact]
    public void ALaneChangeDodgesAnObstacle()
    {
        // The car leaves the middle lane before row 0 comes. DriveToRow(6) steps 66 units, past
        // row 0 at 30, and the car stays running.
        StartRace(".O.");
        Key(KeyCode.LeftArrow);
        DriveToRow(6);
        Assert.True(Game.PlayerIsRunning());
        Assert.False(Gui.IsPanelSaveMe());
        Assert.Equal(Game.GetLeftLaneX(), Player.transform.position.x, 3);
        // Back in the middle lane, the repeating one-row pattern puts another obstacle ahead
        // within the next 42 units, so the crash opens save-me.
        Key(KeyCode.RightArrow);
        DriveToRow(2);
        Assert.True(Gui.IsPanelSaveMe());
    }

    [Fact]
    public void APowerUpShowsABarThatEmptiesWithItsTimer()
    {
        // Once keeps the pattern from coming back during the test. The sprint is picked up at row
        // 0 and fills the first bar slot; the magnet at row 1 fills the second slot with a full
        // bar.
        StartRace(Once(".N.", ".M."));
        DriveToRow(1);
        Assert.True(Player.IsSprintActive());
        Assert.True(Gui.itemIcon1.enabled && Gui.itemIcon2.enabled);
        Assert.Equal(Player.timeSprint / Player.sprintDuration, Gui.itemBar1.value, 2);
        Assert.Equal(1f, Gui.itemBar2.value, 1);
        float z = Player.transform.position.z;
        Engine.Frame();
        // While the sprint runs, the car moves sprintSpeed times the frame time in a frame, not
        // speed.
        Assert.Equal(Player.sprintSpeed * Engine.FrameTime, Player.transform.position.z - z, 3);
        Engine.Step(Player.sprintDuration);
        // the sprint ended: the magnet's bar moved down to the first slot
        Assert.False(Player.IsSprintActive());
        Assert.True(Gui.itemIcon1.enabled);
        Assert.False(Gui.itemIcon2.enabled);
        Assert.Equal(Player.timeMagnet / Player.magnetDuration, Gui.itemBar1.value, 2);
    }

    [Fact]
    public void TheMagnetPullsTheCoinsOfEveryLane()
    {
        // Standing in the middle lane, the magnet from row 0 collects the four side-lane coins of
        // rows 1 and 2. Row 2's coins are still ahead when this is checked.
        StartRace(Once(".M.", "C.C", "C.C"));
        DriveToRow(1);
        Assert.Equal(4, Run.coin);
    }

    [Fact]
    public void CoinsAreDoubledByTheCoinMultiplierAndTheDoubleCoinsPurchase()
    {
        // The purchase flag is reset in finally, so it does not outlive this test even when an
        // assertion fails.
        Bridge.SetProductPurchasedForTest(AppEventHandler.DoubleCoinsId, true);
        try
        {
            StartRace(".C.", ".D.", ".C.");
            DriveToRow(2);
            // The purchase doubles every coin and the D row's multiplier applies to the coin after
            // it. With coinMultiplyValue 2 that is 1×2 + 1×2×2 = 6.
            Assert.Equal(2 + 2 * Game.coinMultiplyValue, Run.coin);
        }
        finally { Bridge.SetProductPurchasedForTest(AppEventHandler.DoubleCoinsId, false); }
    }

    [Fact]
    public void AMissionGroupDoneMidRunLeavesTheRunAtTheMultiplierItStartedWith()
    {
        // Missions 0 and 2 are done and mission 1 stands at 49, so the row's single coin completes
        // the group mid-run.
        GameData.SaveMissionDone(0, true); GameData.SaveMissionDone(2, true);
        PlayerPrefs.SetFloat("MissionProgress1", 49);
        StartRace(Once(".C."));
        DriveToRow(0);
        Assert.Equal(2, Missions.instance.GetScoreMultiplyReward());
        float before = Run.distance;
        Engine.Step(1f);
        // With precision 0, both values are rounded to whole units, so the distance still grows at
        // speed × 1, not at the doubled rate.
        Assert.Equal(Player.speed, Run.distance - before, 0);
        Assert.Equal("X1", Gui.x2score.text);
    }

    [Fact]
    public void TheMultiplierLabelShowsTheMultiplyPowerUp()
    {
        // The X row turns on the multiply power-up for multiplyDuration seconds.
        StartRace(Once(".X."));
        DriveToRow(0);
        float before = Run.distance;
        Assert.Equal("X2", Gui.x2score.text);
        Engine.Step(1f);
        // Over 1 s the distance grows by twice the speed, for example 24 units at 12 units a
        // second.
        Assert.Equal(2 * Player.speed, Run.distance - before, 0);
        Color c = Gui.x2score.color;
        Engine.Step(0.25f);
        // The label's colour changes within a quarter second while the power-up lasts.
        Assert.NotEqual(c, Gui.x2score.color);
        Engine.Step(Player.multiplyDuration);
        Assert.Equal("X1", Gui.x2score.text);
    }

    [Fact]
    public void APickupRisesAsFloatingTextThenHides()
    {
        StartRace(Once(".C."));
        DriveToRow(0);
        Assert.True(Gui.textAdd.gameObject.activeSelf);
        Assert.Equal("+1", Gui.textAdd.text);
        // The label's top anchor rises from the pickup on, and the label hides within 1.2 s.
        float top = Gui.textAdd.topAnchor.absolute;
        Engine.Step(0.2f);
        Assert.True(Gui.textAdd.topAnchor.absolute > top);
        Engine.Step(1f);
        Assert.False(Gui.textAdd.gameObject.activeSelf);
    }

    [Fact]
    public void TheBoostButtonShowsInTheFirstSecondsAndItsPanelPausesTheRace()
    {
        StartRace("...");
        // The boost button shows only right after the intro.
        Assert.True(Gui.IsShowingConsumiblesBtt());
        Click("GUI", "OpenPanelConsumibles");
        Assert.True(Gui.IsPanelConsumibles() && Run.pause);
        Assert.False(Gui.IsShowingConsumiblesBtt());
        float z = Player.transform.position.z;
        Engine.Step(1f);
        // While the boost panel is open, the car does not move at all.
        Assert.Equal(z, Player.transform.position.z);
        Click("GUI", "ClosePanelConsumibles");
        Assert.False(Run.pause);
        Assert.True(Gui.pauseBtt.isEnabled);

        // A fresh race; left alone past showConsumiblesDuration, the button hides by itself.
        StartRace("...");
        Engine.Step(Gui.showConsumiblesDuration + 0.1f);
        Assert.False(Gui.IsShowingConsumiblesBtt());
    }

    [Fact]
    public void BoostsAreUsedUpToTheCarsLevelAndBoughtWithCoins()
    {
        // Two impulses are owned but nitro level 1 allows one a race, so the second UseImpulse is
        // refused and the use button is turned off.
        GameData.SaveImpulses(2);
        GameData.SaveNitroLevel(1, 0);
        GameData.SaveCoin(100);
        StartRace("...");
        Click("GUI", "OpenPanelConsumibles");
        Click("GUI", "UseImpulse");
        Click("GUI", "UseImpulse");
        Assert.Equal(1, Game.raceTapTurbo);
        Assert.Equal(1, ShopCharacter.instance.GetImpulsesOwned());
        Assert.Equal("1", Gui.consumibleUsed1.text);
        Assert.False(Gui.useConsumibleBtt1.isEnabled);
        // Buying costs the 100 coins saved above and leaves the balance at 0.
        Click("GUI", "BuyImpulse");
        Assert.Equal(2, ShopCharacter.instance.GetImpulsesOwned());
        Assert.Equal(0, GameData.LoadCoin());
        // none owned and no coins to buy one: the shield stays unused
        GameData.SaveShieldLevel(1, 0);
        Click("GUI", "UseShield");
        Assert.Equal(0, Game.raceShieldHits);
    }

    [Fact]
    public void AUsedBoostStartsOnceThePanelClosesAndItsCounterShows()
    {
        // One of each boost is owned, with level 1 for each.
        GameData.SaveImpulses(1); GameData.SaveNitroLevel(1, 0);
        GameData.SaveShields(1); GameData.SaveShieldLevel(1, 0);
        GameData.SaveFullMultiplys(1); GameData.SaveMultScoreLevel(1, 0);
        StartRace("...");
        Click("GUI", "OpenPanelConsumibles");
        Click("GUI", "UseImpulse");
        Click("GUI", "UseShield");
        Click("GUI", "UseFullMultiply");
        Engine.Step(0.5f);
        // Boosts chosen in the open panel wait: none is active and nothing is taken from the saved
        // counts until the panel closes.
        Assert.False(Player.IsImpulseActive() || Player.IsShieldActive() || Player.IsFullMultiplyActive());
        Assert.Equal(1, GameData.LoadImpulses());
        Click("GUI", "ClosePanelConsumibles");
        Assert.True(Gui.powerUpImpulse.gameObject.activeSelf && Gui.powerUpShield.gameObject.activeSelf);
        Assert.Equal("1", Gui.powerUpImpulseAmount.text);
        // 0.2 s after closing, all three run and every saved count is down to 0. The label shows 1
        // plus raceMultiplyValue, X3 for a value of 2.
        Engine.Step(0.2f);
        Assert.True(Player.IsImpulseActive() && Player.IsShieldActive() && Player.IsFullMultiplyActive());
        Assert.Equal(0, GameData.LoadImpulses() + GameData.LoadShields() + GameData.LoadFullMultiplys());
        Assert.Equal("X" + (1 + Game.raceMultiplyValue), Gui.x2score.text);
        Assert.Contains("event ItemUsed/Impulse/Owned_0", Bridge.AnalyticsEvents);
    }

    [Fact]
    public void AShieldTakesOneCrash()
    {
        GameData.SaveShields(1); GameData.SaveShieldLevel(1, 0);
        StartRace(".O.");
        Click("GUI", "OpenPanelConsumibles");
        Click("GUI", "UseShield");
        Click("GUI", "ClosePanelConsumibles");
        // The shield takes the row-0 crash and is used up by it.
        DriveToRow(0);
        Assert.True(Game.PlayerIsRunning());
        Assert.False(Player.IsShieldActive());
        // The next obstacle of the repeating pattern then ends in save-me.
        DriveToRow(1);
        Assert.True(Gui.IsPanelSaveMe());
    }

    [Fact]
    public void ACrashOffersSaveMeForItsTimeThenTheRunEnds()
    {
        StartRace(".O.");
        DriveToRow(0);
        Assert.Equal(new[] { "panelSaveMe" }, OpenPanels());
        Assert.False(Game.PlayerIsRunning());
        // The first save-me is free and offers no video.
        Assert.Equal("Free", Gui.saveMeCostBills.text);
        Assert.False(Gui.saveMeVideo.gameObject.activeSelf);
        Assert.True(Gui.saveMeHighscore.gameObject.activeSelf);
        float z = Player.transform.position.z;
        Engine.Step(Game.saveMeTime / 2);
        // Half the countdown leaves the fill at about 0.5, and the car stays still meanwhile.
        Assert.Equal(0.5f, Gui.saveMeCountDown.fillAmount, 1);
        Assert.Equal(z, Player.transform.position.z);
        // With no choice made, the panel closes just after saveMeTime and the run ends.
        Engine.Step(Game.saveMeTime / 2 + 0.1f);
        Assert.False(Gui.IsPanelSaveMe());
        Assert.False(Run.isPlaying);
    }

    [Fact]
    public void SaveMeContinuesTheRunAndASecondOneOffersNoVideo()
    {
        // Marking save-me as used makes this crash cost bucks: 1 at the first crash, and 2 at the
        // second one in the same run, which offers no video.
        GameData.SaveUsedSaveMe(true);
        GameData.SaveBill(5);
        bool saved = false;
        StartRace(".O.");
        Game.OnPlayerUsedSaveMe += () => saved = true;
        DriveToRow(0);
        Assert.True(Gui.saveMeVideo.gameObject.activeSelf);
        Assert.Equal("1", Gui.saveMeCostBills.text);
        Click("Callbacks", "OnClickGPSaveMe");
        Assert.True(saved && Game.PlayerIsRunning());
        Assert.Equal(new[] { "panelPlay" }, OpenPanels());
        // The paid save-me takes 1 of the 5 saved bucks.
        Assert.Equal(4, GameData.LoadBill());
        DriveToRow(0);
        Assert.True(Gui.IsPanelSaveMe());
        Assert.False(Gui.saveMeVideo.gameObject.activeSelf);
        Assert.Equal("2", Gui.saveMeCostBills.text);
    }

    [Fact]
    public void SaveMeIsPaidWithTheBucksPickedUpInTheRun()
    {
        GameData.SaveUsedSaveMe(true);
        // The buck at row 0 pays the save-me at row 1, so no purchase is started and none is left
        // afterwards.
        StartRace(".B.", ".O.");
        DriveToRow(1);
        Assert.Equal("1", Gui.saveMeTotalBills.text);
        Click("Callbacks", "OnClickGPSaveMe");
        Assert.True(Game.PlayerIsRunning());
        Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Bridge: ON_PRODUCT_PURCHASED"));
        Assert.Equal(0, GameData.LoadBill() + Run.bill);
    }

    [Fact]
    public void ACancelledBucksPurchaseForASaveMeStartsItsCountdownAgain()
    {
        // No bucks are owned, so clicking save-me starts a bucks purchase.
        GameData.SaveUsedSaveMe(true);
        StartRace(".O.");
        DriveToRow(0);
        Engine.Step(3f);
        Click("Callbacks", "OnClickGPSaveMe");
        // The purchase is cancelled and the buying flag is cleared.
        Assert.Contains("Bridge: ON_PRODUCT_PURCHASED bucks_50 cancelled", Engine.Log);
        Assert.False(GameData.LoadBuyingNutsFromSaveMe());
        // The panel still shows 4 s after the click, 7 s after the crash, and is gone 2 s later,
        // so its countdown ran again from the click.
        Engine.Step(4f);
        Assert.True(Gui.IsPanelSaveMe());
        Engine.Step(2f);
        Assert.False(Gui.IsPanelSaveMe());
        Assert.Equal(0, GameData.LoadBill());
    }

    [Fact]
    public void TheSaveMeVideoWithNoAdReadyShowsADialogAndTheOfferRunsOn()
    {
        GameData.SaveUsedSaveMe(true);
        StartRace(".O.");
        DriveToRow(0);
        Engine.Log.Clear();
        // With no rewarded ad ready, a dialog opens over save-me and the save-me countdown keeps
        // going.
        Click("ShopCharacter", "FreeSaveMe");
        Assert.True(Gui.IsPanelDialog() && Gui.IsPanelSaveMe());
        Assert.Contains("Bridge: no rewarded ad for save-me", Engine.Log);
        Engine.Step(Game.saveMeTime);
        Assert.False(Run.isPlaying);
    }

    [Fact]
    public void PauseFreezesTheRaceAndItsTimersUntilTheResumeCountdownEnds()
    {
        StartRace(".N.");
        DriveToRow(0);
        Click("Callbacks", "OnClickGPPause");
        Assert.Equal(new[] { "panelPause" }, OpenPanels());
        Assert.Contains("screen Pause", Bridge.AnalyticsEvents);
        // The car's position, the sprint's timer and the race time are taken here and must not
        // move during the pause.
        float z = Player.transform.position.z, sprint = Player.timeSprint, time = Game.raceTime;
        Engine.Step(2f);
        Assert.Equal(z, Player.transform.position.z);
        Assert.Equal(sprint, Player.timeSprint);
        Assert.Equal(time, Game.raceTime);
        Assert.Equal("100", Gui.amountDMpause.text);
        // Resume closes the pause panel at once but starts a countdown, and the race stays paused
        // for more than 3.6 s of it and less than 3.8 s.
        Click("GUI", "Resume", 3f);
        Assert.Equal(new[] { "panelPlay" }, OpenPanels());
        Assert.True(Gui.IsCountDownEnabled() && Gui.IsResuming());
        Engine.Step(3.6f);
        Assert.True(Run.pause);
        Engine.Step(0.2f);
        Assert.False(Run.pause);
        Assert.True(Player.transform.position.z > z);
        // a pause during the countdown cancels it
        Click("Callbacks", "OnClickGPPause");
        Click("GUI", "Resume", 3f);
        Click("Callbacks", "OnClickGPPause");
        Assert.False(Gui.IsResuming() || Gui.IsCountDownEnabled());
        Engine.Step(5f);
        Assert.True(Run.pause);
    }

    [Fact]
    public void HomeLeavesTheRaceForTheMenuAndKeepsItsCoins()
    {
        // 10 saved coins plus the coin picked up make the 11 kept after Home, and the buck picked
        // up is saved too.
        GameData.SaveCoin(10);
        StartRace(".C.", ".B.");
        DriveToRow(1);
        Click("Callbacks", "OnClickGPPause");
        Click("GUI", "Home");
        Assert.Equal(new[] { "panelIni" }, OpenPanels());
        Assert.False(Game.IsPlaying() || Run.isPlaying);
        Assert.Null(Game.GetPlayerController());
        Assert.Equal(11, GameData.LoadCoin());
        Assert.Equal(1, GameData.LoadBill());
        Assert.Contains("event BucksBalanceChange/Gameplay-1/1", Bridge.AnalyticsEvents);
        // A further second in the menu adds no coins again.
        Engine.Step(1f);
        Assert.Equal(11, GameData.LoadCoin());
    }

    [Fact]
    public void TheTutorialRaceEndsWithGoAndThePauseButton()
    {
        // With the tutorial flag set, the race starts from LoadLevel with no Play click. The pause
        // button stays hidden and the boost button does not show.
        GameData.SaveTutorial(true);
        LoadLevel("...");
        Engine.Step(Game.introTime);
        Assert.True(Gui.tutorial.activeSelf);
        Assert.False(Gui.pauseBtt.gameObject.activeSelf);
        Assert.False(Gui.IsShowingConsumiblesBtt());
        // After tutorialTime the tutorial ends, Go shows, the pause button works and the flag is
        // cleared so the next race has no tutorial.
        Engine.Step(Game.tutorialTime + 0.1f);
        Assert.False(Gui.tutorial.activeSelf);
        Assert.True(Gui.goAnim.activeSelf);
        Assert.True(Gui.pauseBtt.gameObject.activeSelf && Gui.pauseBtt.isEnabled);
        Assert.False(GameData.LoadTutorial());
        // Go hides within 2.1 s.
        Engine.Step(2.1f);
        Assert.False(Gui.goAnim.activeSelf);
    }

    [Fact]
    public void TheRunEndsWithTheRecordThenTheBoxThenTheScoreCountingUp()
    {
        GameData.SaveCoin(100);
        // Coin, K, buck, then the obstacle at row 3. With no saved high score, any distance is a
        // record.
        StartRace(".C.", ".K.", ".B.", ".O.");
        CrashAndLetSaveMeRunOut();
        int score = (int)Run.distance;
        Assert.Equal(score, GameData.LoadHighScore());
        // 100 saved coins plus 1 picked up make 101.
        Assert.Equal(101, GameData.LoadCoin());
        Assert.Equal(1, GameData.LoadBill());
        Assert.Equal(new[] { "panelInfoRecord" }, OpenPanels());
        Assert.Equal(score.ToString(), Gui.recordLb.text);
        Assert.True(Gui.ShowRecordLabel);
        Engine.Step(1f);
        Assert.True(Gui.IsPanelInfoRecord());
        // A tap anywhere closes the record panel, and two frames let the reward panel open.
        Input.Tap(new Vector2(0, 0));
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(new[] { "panelReward" }, OpenPanels());
        // The box is tapped once to open it and, 3 s later, once more to go on to the score panel.
        Click("GUI", "OnPlayerTapsBoxRewardPanel");
        Engine.Step(3f);
        Click("GUI", "OnPlayerTapsBoxRewardPanel");
        Assert.Equal(new[] { "panelScore" }, OpenPanels());
        Assert.Contains("event Score/Level_0/" + Run.distance, Bridge.AnalyticsEvents);
        // The score labels count up within 4 s.
        Engine.Step(4f);
        Assert.Equal(GameData.LoadCoin().ToString(), Gui.totalCoins[0].text);
        Assert.Equal(score.ToString(), Gui.finalScore.text);
        Assert.Equal("1", Gui.finalCoins.text);
        Assert.Equal("1", Gui.finalBills.text);
    }

    [Fact]
    public void ARaceFromTheMenuPicksUpTheBoxBesideTheWallAndItsEndOpensIt()
    {
        // A high score this large keeps the record panel out, so the reward panel opens first.
        GameData.SaveHighScore(100000);
        LoadMainScene();
        Engine.Step(3f);
        Click("Callbacks", "OnClickPlay");
        Engine.Step(Game.introTime);
        // the scene's patterns: coins, missions, then the wall (rows 10 to 12) with the box in its left lane
        DriveToRow(7);
        // Switching to the left lane before the wall lets the car take the box; the wait ends when
        // the box is counted or the distance reaches 120.
        Key(KeyCode.LeftArrow);
        while (Game.magicBoxCount == 0 && Run.distance < 120) Engine.Frame();
        // Back in the middle lane the car hits the wall, ending the run.
        Key(KeyCode.RightArrow);
        CrashAndLetSaveMeRunOut();
        Assert.Equal(new[] { "panelReward" }, OpenPanels());
        Click("GUI", "OnPlayerTapsBoxRewardPanel");
        Engine.Step(3f);
        Assert.Contains(Bridge.AnalyticsEvents, e => e.StartsWith("event Safe/Ingame/"));
    }

    [Fact]
    public void TheScoreCountsUpFromTheBalancesBeforeTheRun()
    {
        // The high score of 10000 is beyond reach, so no record panel opens and the score panel
        // comes straight after save-me.
        GameData.SaveCoin(100);
        GameData.SaveHighScore(10000);
        StartRace(".C.", ".C.", ".C.", ".O.");
        CrashAndLetSaveMeRunOut();
        while (!Gui.IsPanelScore()) Engine.Frame();
        // The coin total starts from the 100 saved before the run.
        Assert.InRange(int.Parse(Gui.totalCoins[0].text), 100, 101);
        Engine.Step(1f);
        // One second in, the score is still counting: above 0 and below the distance.
        Assert.InRange(int.Parse(Gui.finalScore.text), 1, (int)Run.distance - 1);
        Engine.Step(3f);
        Assert.Equal(((int)Run.distance).ToString(), Gui.finalScore.text);
        Assert.Equal("3", Gui.finalCoins.text);
        // After 4 s the totals stand at 100 + 3 = 103 and the score at the distance.
        Assert.Equal("103", Gui.totalCoins[0].text);
        // a record only when the high score is beaten
        Assert.Equal(10000, GameData.LoadHighScore());
        Assert.False(Gui.ShowRecordLabel);
    }

    [Fact]
    public void PlayAgainFromTheScorePanelStartsAFreshRun()
    {
        StartRace(".C.", ".O.");
        CrashAndLetSaveMeRunOut();
        // The record panel closes, and one second later the score panel is up.
        Click("GUI", "ClosePanelInfoRecord");
        Engine.Step(1f);
        // Play starts a new intro at once with the run's counters at zero; the coin from the
        // crashed run stays saved.
        Click("GUI", "Play");
        Assert.Empty(OpenPanels());
        Assert.Equal(0, Run.coin);
        Assert.Equal(0f, Run.distance);
        Engine.Step(Game.introTime);
        Assert.True(Game.PlayerIsRunning());
        Assert.Equal(new[] { "panelPlay" }, OpenPanels());
        Assert.Equal("0", Gui.coins.text);
        Assert.Equal(1, GameData.LoadCoin());
    }

    [Fact]
    public void TheScorePanelShowsTheNextOfferBanner()
    {
        StartRace(".O.");
        // Set after the start so this crash is no record and the score panel follows save-me.
        GameData.SaveHighScore(10000);
        CrashAndLetSaveMeRunOut();
        int shown = System.Array.FindIndex(Gui.banners, b => b.activeSelf);
        Assert.Equal(1, Gui.banners.Count(b => b.activeSelf));
        // Exactly one banner shows, and its index differs from the pack GameData returns; its
        // price label comes from the list by that index.
        Assert.NotEqual(shown, GameData.LoadPack());
        Assert.Equal(new[] { "$4.99", "$3.99", "$2.99", "$1.99" }[shown], Gui.bannerPrice[shown].text);
    }

    [Fact]
    public void TheMenuShowsTheHighScoreAndANewRecordBadgeOnce()
    {
        StartRace(".O.");
        CrashAndLetSaveMeRunOut();
        // The crash set a first high score, so the record badge shows on the menu.
        Click("GUI", "ClosePanelInfoRecord");
        Click("GUI", "Home");
        GameObject badge = GameObject.Find("NewRecord").transform.Find("NewRecordBadge").gameObject;
        Assert.Equal(GameData.LoadHighScore().ToString(), Find<UILabel>("BestScore").text);
        Assert.True(badge.activeSelf);
        // a label first shown after loading shows it too
        GameObject best = new GameObject("BestScore2");
        best.AddComponent<UILabel>();
        Assert.Equal(GameData.LoadHighScore().ToString(), Add<ShowHighestScore>(on: best).GetComponent<UILabel>().text);
        // Leaving the menu and coming back hides the badge.
        Click("GUI", "OpenPanelPlayer");
        Click("GUI", "OpenPanelIni");
        Assert.False(badge.activeSelf);
    }
}
