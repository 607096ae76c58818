// The daily mission: four symbols to collect in races during one (local) day. Its coin reward grows
// with the days in a row on which it was done (rewards[], the last one repeats); a new day starts over.
using System;
using UnityEngine;

public class DailyMission : MonoBehaviour
{
    [Serializable]
    public class Reward
    {
        public int amount;
    }

    public static DailyMission instance;

    public Reward[] rewards;
    // how many of each symbol a day asks for
    public int[] symbolAmounts = { 1, 1, 1, 1 };

    int[] symbols = new int[4];
    bool rewardDone;

    /// <summary>
    /// Counts whole local days since the DateTime epoch, so consecutive days differ by exactly one,
    /// which the streak test in CheckTimeDailyMission relies on.
    /// </summary>
    static int Today() { return (int)(DateTime.Today.Ticks / TimeSpan.TicksPerDay); }

    void Awake()
    {
        instance = this;
        for (int i = 0; i < symbols.Length; i++)
            symbols[i] = PlayerPrefs.GetInt("DailyMissionSymbol" + i, 0);
        rewardDone = PlayerPrefs.GetInt("DailyMissionRewardDone", 0) == 1;
        // Progress is loaded before the day check, so counts saved on an earlier day are cleared
        // before any use.
        CheckTimeDailyMission();
    }

    public void CheckTimeDailyMission()
    {
        // With no saved day the default is today, so a first run is never taken as a new day.
        int day = PlayerPrefs.GetInt("DailyMissionDay", Today());
        if (day != Today())
        {
            // The streak goes on only if the reward was claimed on the day just before; otherwise
            // the reward index drops to 0. With three rewards, a saved index of 2 stays 2.
            bool inARow = rewardDone && day == Today() - 1;
            GameData.SaveDailyMissionReward(inARow ? Math.Min(GameData.LoadDailyMissionReward() + 1, rewards.Length - 1) : 0);
            symbols = new int[4];
            rewardDone = false;
        }
        // Today is stored on every call, so the next check compares against the day of this one.
        PlayerPrefs.SetInt("DailyMissionDay", Today());
        Save();
    }

    void Save()
    {
        for (int i = 0; i < symbols.Length; i++)
            PlayerPrefs.SetInt("DailyMissionSymbol" + i, symbols[i]);
        PlayerPrefs.SetInt("DailyMissionRewardDone", rewardDone ? 1 : 0);
    }

    // A symbol (0 to 3) picked up in a race.
    public void OnSymbolCollected(int symbol)
    {
        // Once all symbols are done, further pickups are ignored, so the reward HUD shows only at
        // the pickup that completes the mission.
        if (IsDailyMissionDone())
            return;
        symbols[symbol]++;
        Save();
        if (IsDailyMissionDone())
            GUIController.instance.ShowRewardHud(true, false, false);
        else
            GUIController.instance.ShowSymbolsHud();
    }

    /// <summary>
    /// Reads the streak index saved by CheckTimeDailyMission, so rewards needs at least one entry.
    /// </summary>
    public Reward GetReward() { return rewards[GameData.LoadDailyMissionReward()]; }

    public void GiveReward()
    {
        // Pays at most once per day, and rewardDone is saved before the coins are added.
        if (!IsDailyMissionDone() || rewardDone)
            return;
        rewardDone = true;
        Save();
        ShopCharacter.instance.AddCoins(GetReward().amount, "DailyMission");
        GUIController.instance.OpenPanelReward(GUIController.RewardType.DailyMission);
    }

    public string GetTimeLeftStr()
    {
        // The span to local midnight is always under a day, so Hours, Minutes and Seconds cover
        // all of it.
        TimeSpan left = DateTime.Today.AddDays(1) - DateTime.Now;
        return string.Format("{0:00}:{1:00}:{2:00}", left.Hours, left.Minutes, left.Seconds);
    }

    public bool IsDailyMissionDone() { return GetSymbolDone1() && GetSymbolDone2() && GetSymbolDone3() && GetSymbolDone4(); }
    public bool IsDailyMissionRewardDone() { return rewardDone; }

    // what is still to collect of each symbol
    string Left(int symbol) { return Math.Max(0, symbolAmounts[symbol] - symbols[symbol]).ToString(); }
    public string GetSymbol1() { return Left(0); }
    public string GetSymbol2() { return Left(1); }
    public string GetSymbol3() { return Left(2); }
    public string GetSymbol4() { return Left(3); }
    public bool GetSymbolDone1() { return symbols[0] >= symbolAmounts[0]; }
    public bool GetSymbolDone2() { return symbols[1] >= symbolAmounts[1]; }
    public bool GetSymbolDone3() { return symbols[2] >= symbolAmounts[2]; }
    public bool GetSymbolDone4() { return symbols[3] >= symbolAmounts[3]; }
}
