/*
 * Plays unsteered races in the main scene to check the three mission kinds. Gameplay missions come
 * in groups of three and can be skipped for coins. The others are daily symbol missions and timed
 * collect missions. Open saves a high score and any extra PlayerPrefs seeding before the scene
 * loads, since missions are read at startup. Race records the reward, group and score panels in
 * the order they appear and returns Home. Tests then compare that sequence or open the missions
 * tabs and read their labels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Gameplay, daily and collect missions through races.</summary>
public class MissionTests : GameTest
{
    static GUIController Gui { get { return GUIController.instance; } }

    /// <summary>A player who has raced before (a race sets no record, so no record panel waits for a tap), on the main menu.</summary>
    static void Open(Action saved = null)
    {
        // A high score of 100000 keeps any test race from setting a record.
        GameData.SaveHighScore(100000);
        if (saved != null) saved();
        LoadMainScene();
        Engine.Step(3);
    }

    static void StepUntil(Func<bool> done)
    {
        // The wait stops after 1800 frames, so a screen that never comes fails the assertion
        // instead of looping forever.
        for (int i = 0; i < 60 * 30 && !done(); i++) Engine.Frame();
        Assert.True(done());
    }

    /// <summary>A race without steering: the middle lane's 3 coins, a buck, daily symbol 1 and 2 collect items, then the
    /// wall; the save-me offer runs out, reward panels are tapped away, the score panel comes; then Home.</summary>
    static List<string> Race()
    {
        List<string> seen = new List<string>();
        Click("Callbacks", "OnClickPlay");
        StepUntil(() =>
        {
            // A reward panel counts as daily when its box item text is shown and as collect
            // otherwise. The info-mission panel counts as group. A panel seen again on the next
            // frame is not added twice.
            string now = Gui.IsPanelReward() ? (Gui.textBoxItem.gameObject.activeSelf ? "daily " + Gui.textBoxItem.text : "collect " + Gui.textRewardClItem.text)
                : Gui.IsPanelInfoMission() ? "group" : Gui.IsPanelScore() ? "score" : null;
            if (now != null && (seen.Count == 0 || seen[seen.Count - 1] != now)) seen.Add(now);
            // Reward panels are tapped away as soon as they appear, so the race can move on to the
            // next panel.
            if (Gui.IsPanelReward()) Gui.OnPlayerTapsBoxRewardPanel();
            return Gui.IsPanelScore();
        });
        Click("GUI", "Home");
        return seen;
    }

    /// <summary>The skip button of the missions tab's row n.</summary>
    static void Skip(int n)
    {
        // The mission row index is sent straight to the shop's BuyMission handler, the same one
        // the tab's skip button calls.
        ShopCharacter.instance.gameObject.SendMessage("BuyMission", n);
        Engine.Frame();
    }

    static void OpenTab(string tab)
    {
        Click("GUI", "OpenPanelMission");
        Click("GUI", tab);
    }

    /// <summary>
    /// Today is the date as whole days from DateTime's epoch, the form stored in DailyMissionDay,
    /// so Today - 1 seeds yesterday.
    /// </summary>
    static int Today { get { return (int)(DateTime.Today.Ticks / TimeSpan.TicksPerDay); } }

    [Fact]
    public void ARaceMeetsTheFirstMissionAndTheMissionsTabShowsItDone()
    {
        Open();
        Race();
        Click("GUI", "OpenPanelMission");
        Assert.True(GameData.LoadMissionDone(0));
        Assert.True(Gui.completeMissionsMM[0].gameObject.activeSelf);
        Assert.False(Gui.buyMissionButtons[0].gameObject.activeSelf);
        Assert.True(Gui.buyMissionButtons[1].gameObject.activeSelf);
        Assert.Equal("Play a race", Gui.missionLabelsGP[0].text);
        // One race completes the first of the group's three missions, so progress reads 1/3.
        Assert.Equal(1 / 3f, Gui.progressBarMissionsMM.value, 3);
        Assert.Equal("X2", Gui.rewardMissionsMM.text);
    }

    [Fact]
    public void MissionLabelsTellWhatIsLeft()
    {
        Open();
        Race();
        Click("GUI", "OpenPanelMission");
        Assert.Equal("Play a race", Find<UILabel>("MissionLabel0").text);
        // The race collects 3 coins toward 50, leaving 50 - 3 = 47.
        Assert.Equal("Collect 50 coins: 47 to go", Find<UILabel>("MissionLabel1").text);
        Assert.Equal("Use a speed boost", Find<UILabel>("MissionLabel2").text);
    }

    [Fact]
    public void TheDailyTabShowsTheSymbolPickedUpInARace()
    {
        Open();
        Race();
        OpenTab("OpenPanelMissionDaily");
        // The unsteered race picks up symbol 1, so its label drops to 0 and shows as complete.
        // Symbol 2 still needs 1.
        Assert.Equal("0", Gui.symbolDMLabel1.text);
        Assert.True(Gui.symbolDMComplete1.enabled);
        Assert.Equal("1", Gui.symbolDMLabel2.text);
        Assert.False(Gui.symbolDMComplete2.enabled);
        Assert.True(Gui.timeDM.gameObject.activeSelf);
        Assert.Equal("Today", Gui.dayDM[0].text);
        Assert.Equal("100", Gui.rewardDM[0].text);
    }

    [Fact]
    public void TheCollectAmountGrowsWithRaces()
    {
        Open();
        Race();
        Race();
        OpenTab("OpenPanelMissionCollect");
        // Each race picks up 2 collect items, so two races reach 4 of 10. The next mission starts
        // at 0/20.
        Assert.Equal("4/10", Gui.amountCL[0].text);
        Assert.Equal(Gui.arrowCLgreen, Gui.arrowCL[0].spriteName);
        Assert.Equal("X1", Gui.amountRewardCL[0].text);
        Assert.Equal("0/20", Gui.amountCL[1].text);
    }

    [Fact]
    public void APickedUpSymbolIsNoticedInTheRaceForFourSeconds()
    {
        Open();
        Click("Callbacks", "OnClickPlay");
        StepUntil(() => Gui.IsPanelPlay());
        // Holding the right arrow moves the car off the middle lane, and it picks up symbol 3
        // instead of symbol 1.
        Input.PressKey(KeyCode.RightArrow);
        StepUntil(() => Gui.dailyMissionHub.gameObject.activeInHierarchy);
        Assert.Equal("1", Gui.dailyMissionHubText1.text);
        Assert.Equal("0", Gui.dailyMissionHubText3.text);
        Assert.True(Gui.dailyMissionHubDone3.enabled);
        Assert.False(Gui.dailyMissionHubDone1.enabled);
        // The symbol notice is still shown 3.5 seconds later and is gone by 5 seconds.
        Engine.Step(3.5f);
        Assert.True(Gui.dailyMissionHub.gameObject.activeSelf);
        Engine.Step(1.5f);
        Assert.False(Gui.dailyMissionHub.gameObject.activeSelf);
    }

    [Fact]
    public void TheRaceEndsWithTheDailyRewardTheCollectRewardAndTheNewGroup()
    {
        Open(() =>
        {
            // Symbols 1 to 3 are already collected and the collect count is 8 of 10. Missions 1
            // and 2 are already done. One race therefore finishes the daily mission, the collect
            // mission (8 + 2 = 10) and the group, in that order.
            for (int i = 1; i < 4; i++) PlayerPrefs.SetInt("DailyMissionSymbol" + i, 1);
            PlayerPrefs.SetInt("CollectAmount", 8);
            GameData.SaveMissionDone(1, true);
            GameData.SaveMissionDone(2, true);
        });
        Assert.Equal(new[] { "daily 100 coins", "collect 1 speed boost", "group", "score" }, Race());
    }

    [Fact]
    public void TheCollectRewardPanelShowsTheItemAndClosesByItself()
    {
        // The collect count of 8 plus the race's 2 items reaches 10/10 and grants one impulse. The
        // panel closes by itself between 11.5 and 12.5 seconds.
        Open(() => PlayerPrefs.SetInt("CollectAmount", 8));
        Click("Callbacks", "OnClickPlay");
        StepUntil(() => Gui.IsPanelReward());
        Assert.Equal("10/10", Gui.textRewardClNum.text);
        Assert.Equal("1 speed boost", Gui.textRewardClItem.text);
        Assert.Equal("Collect mission complete", Gui.textRewardClDesc.text);
        Assert.False(Gui.textBoxItem.gameObject.activeSelf);
        Assert.Equal(1, GameData.LoadImpulses());
        Engine.Step(11.5f);
        Assert.True(Gui.IsPanelReward());
        Engine.Step(1f);
        Assert.False(Gui.IsPanelReward());
    }

    [Fact]
    public void TheGroupPanelShowsTheFinishedGroupThenTheNextOne()
    {
        Open(() =>
        {
            GameData.SaveMissionDone(1, true);
            GameData.SaveMissionDone(2, true);
        });
        Click("Callbacks", "OnClickPlay");
        StepUntil(() => Gui.IsPanelInfoMission());
        Assert.Equal("Play a race", Gui.infoMissionLabels[0].text);
        Assert.True(Gui.completeInfoMissions[0].gameObject.activeSelf);
        Assert.Equal(1f, Gui.progressBarInfoMissions.value);
        Assert.Equal("X2", Gui.rewardInfoMissions.text);
        // After 2.5 seconds the panel swaps to the next group, whose first mission is undone and
        // whose reward is X3.
        Engine.Step(2.5f);
        Assert.Equal("Score 500 points in one race", Gui.infoMissionLabels[0].text);
        Assert.True(Gui.uncompleteInfoMissions[0].gameObject.activeSelf);
        Assert.Equal(0f, Gui.progressBarInfoMissions.value);
        Assert.Equal("X3", Gui.rewardInfoMissions.text);
        StepUntil(() => Gui.IsPanelScore());
        Assert.False(Gui.IsPanelInfoMission());
    }

    [Fact]
    public void AMissionIsSkippedForCoinsOnlyWhenThePlayerHasThem()
    {
        Open(() => GameData.SaveCoin(250));
        Click("GUI", "OpenPanelMission");
        // With 250 coins, skipping row 1 costs more than the player has, so a dialog opens and
        // nothing changes. Row 0 costs 200, leaving 50.
        Skip(1);
        Assert.True(Gui.IsPanelDialog());
        Assert.Equal(250, GameData.LoadCoin());
        Assert.False(GameData.LoadMissionDone(1));
        Skip(0);
        Assert.Equal(50, GameData.LoadCoin());
        Assert.True(GameData.LoadMissionDone(0));
        Assert.False(Gui.buyMissionButtons[0].gameObject.activeSelf);
        Assert.True(Gui.completeMissionsMM[0].gameObject.activeSelf);
    }

    // Rules

    [Fact]
    public void TheLastSkipChangesTheGroupAndRaisesTheScoreMultiplier()
    {
        Open(() =>
        {
            GameData.SaveCoin(1000);
            GameData.SaveMissionDone(0, true);
            GameData.SaveMissionDone(1, true);
        });
        Click("GUI", "OpenPanelMission");
        // Skipping the group's last open mission replaces the group. The menu now shows the next
        // group, with a 500-coin skip and reward X3. The race uses X2, the reward of the group
        // just finished.
        Skip(2);
        Engine.Step(1);
        Assert.Equal("Score 500 points in one race", Find<UILabel>("MissionLabel0").text);
        Assert.Equal("Collect 5 bucks: 5 to go", Find<UILabel>("MissionLabel1").text);
        Assert.True(Gui.buyMissionButtons[0].gameObject.activeSelf);
        Assert.Equal("500", Gui.buyMissionPrices[0].text);
        Assert.Equal("X3", Gui.rewardMissionsMM.text);
        Click("GUI", "Home");
        Click("Callbacks", "OnClickPlay");
        StepUntil(() => Gui.IsPanelPlay());
        Assert.Equal("X2", Gui.x2score.text);
    }

    [Fact]
    public void ANewDayStartsTheSymbolsOverAndCountsTheDaysInARow()
    {
        Action yesterdayDone = () =>
        {
            // Symbols 0 to 3 and the daily reward are all marked done for the seeded day.
            for (int i = 0; i < 4; i++) PlayerPrefs.SetInt("DailyMissionSymbol" + i, 1);
            PlayerPrefs.SetInt("DailyMissionRewardDone", 1);
        };
        Open(() => { yesterdayDone(); PlayerPrefs.SetInt("DailyMissionDay", Today - 1); });
        OpenTab("OpenPanelMissionDaily");
        // A new day resets the symbols and moves the streak to the second day. That day shows as
        // today, the first day shows as done, and the reward is 200.
        Assert.Equal("1", Gui.symbolDMLabel1.text);
        Assert.False(Gui.symbolDMComplete1.enabled);
        Assert.Equal("Today", Gui.dayDM[1].text);
        Assert.True(Gui.doneDM[0].gameObject.activeSelf);
        Assert.Equal("200", Gui.amountDMpause.text);

        // a day missed: back to the first day's reward
        yesterdayDone();
        // With DailyMissionDay two days back, a day was missed. The streak restarts at the first
        // day, whose reward is 100.
        PlayerPrefs.SetInt("DailyMissionDay", Today - 2);
        Open();
        OpenTab("OpenPanelMissionDaily");
        Assert.Equal("Today", Gui.dayDM[0].text);
        Assert.Equal("100", Gui.amountDMpause.text);
    }

    [Fact]
    public void EachRewardIsGivenOnce()
    {
        Open(() =>
        {
            for (int i = 1; i < 4; i++) PlayerPrefs.SetInt("DailyMissionSymbol" + i, 1);
            PlayerPrefs.SetInt("CollectAmount", 8);
        });
        Race();
        // The first race pays 3 race coins plus the 100-coin daily reward and one impulse from
        // collecting. A second race shows only the score panel and adds just its 3 coins.
        Assert.Equal(3 + 100, GameData.LoadCoin());
        Assert.Equal(1, GameData.LoadImpulses());
        Assert.Equal(new[] { "score" }, Race());
        Assert.Equal(3 + 100 + 3, GameData.LoadCoin());
        Assert.Equal(1, GameData.LoadImpulses());
    }

    [Fact]
    public void AnExpiredCollectMissionRollsOverToTheNextOne()
    {
        Open(() =>
        {
            // The collect mission started 25 hours ago with 5 items, so it has expired. Mission 0
            // shows as incomplete at 0/10 with a gray arrow, and mission 1 becomes current with a
            // green arrow. Its clock reads between 22 and 23 hours.
            PlayerPrefs.SetString("CollectStart", DateTime.UtcNow.AddHours(-25).Ticks.ToString());
            PlayerPrefs.SetInt("CollectAmount", 5);
        });
        OpenTab("OpenPanelMissionCollect");
        Assert.Equal("0/10", Gui.amountCL[0].text);
        Assert.Equal(Gui.arrowCLgray, Gui.arrowCL[0].spriteName);
        Assert.True(Gui.incompleteCL[0].gameObject.activeSelf);
        Assert.Equal("0/20", Gui.amountCL[1].text);
        Assert.Equal(Gui.arrowCLgreen, Gui.arrowCL[1].spriteName);
        Assert.StartsWith("22:", Gui.timeCL.text);

        // after the last one, the first comes again
        PlayerPrefs.SetInt("CollectMission", 3);
        PlayerPrefs.SetString("CollectStart", DateTime.UtcNow.AddHours(-24).Ticks.ToString());
        Open();
        OpenTab("OpenPanelMissionCollect");
        Assert.Equal(Gui.arrowCLgreen, Gui.arrowCL[0].spriteName);
        Assert.Equal(Gui.arrowCLgray, Gui.arrowCL[3].spriteName);
    }
}
