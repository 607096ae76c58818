// The collect missions: missions[] played in turn, each for hoursPerMission hours, ask for an amount
// of collect items picked up in races and pay a reward (impulses, shields, coins or bucks) once. When a
// mission's time is over the next one starts, done or not; after the last one they start over.
using System;
using UnityEngine;

public class CollectMission : MonoBehaviour
{
    public enum RewardType { Impulse, Shield, Coin, Bill }

    [Serializable]
    public class Reward
    {
        public RewardType item;
        public int amount;
    }

    [Serializable]
    public class Mission
    {
        public int amount;
        public Reward reward;
    }

    public static CollectMission instance;

    /// <summary>
    /// Played in index order; current indexes this array and wraps to 0 after the last entry.
    /// </summary>
    public Mission[] missions;
    public float hoursPerMission = 24;

    /// <summary>
    /// current is the mission's index and amount is the items collected toward it, both saved under
    /// PlayerPrefs keys by Save.
    /// </summary>
    int current, amount;
    bool rewardDone;
    /// <summary>
    /// UTC ticks at which the current mission's period began; End adds hoursPerMission to it.
    /// </summary>
    long start;

    void Awake()
    {
        instance = this;
        current = PlayerPrefs.GetInt("CollectMission", 0);
        amount = PlayerPrefs.GetInt("CollectAmount", 0);
        rewardDone = PlayerPrefs.GetInt("CollectRewardDone", 0) == 1;
        // On first launch there is no saved start, so the current time becomes the start of
        // mission 0's period.
        start = long.Parse(PlayerPrefs.GetString("CollectStart", DateTime.UtcNow.Ticks.ToString()));
        CheckTimeCollectMission();
    }

    long End { get { return start + (long)(hoursPerMission * TimeSpan.TicksPerHour); } }

    public void CheckTimeCollectMission()
    {
        // A loop rather than a single check catches up on periods missed while the game was
        // closed: with 24 hours a mission and the app reopened 50 hours after start, it runs
        // twice, current goes up by 2 and start lands 48 hours after the old one, so periods stay
        // aligned to the first start.
        while (DateTime.UtcNow.Ticks >= End)
        {
            start = End;
            amount = 0;
            rewardDone = false;
            // Wrapping back to mission 0 clears every CollectSucceed flag, so the mission list
            // shows none as succeeded in the new round.
            if (++current >= missions.Length)
            {
                current = 0;
                for (int i = 0; i < missions.Length; i++)
                    PlayerPrefs.DeleteKey("CollectSucceed" + i);
            }
        }
        Save();
    }

    void Save()
    {
        PlayerPrefs.SetInt("CollectMission", current);
        PlayerPrefs.SetInt("CollectAmount", amount);
        PlayerPrefs.SetInt("CollectRewardDone", rewardDone ? 1 : 0);
        PlayerPrefs.SetString("CollectStart", start.ToString());
    }

    // A collect item picked up in a race.
    public void OnItemCollected()
    {
        // Once the goal is reached, further pickups are ignored, so amount never goes past the
        // mission's amount.
        if (IsCollectMissionDone())
            return;
        amount++;
        Save();
        GUIController.instance.HighlightCollectIcon();
        // This second check is true only on the pickup that reaches the goal, so the success flag
        // is set and the reward HUD is shown once per mission.
        if (IsCollectMissionDone())
        {
            PlayerPrefs.SetInt("CollectSucceed" + current, 1);
            GUIController.instance.ShowRewardHud(false, false, true);
        }
    }

    public void GiveReward()
    {
        // A reward is paid only once the goal is reached, and only once per mission, since
        // rewardDone is reset only when a new mission starts.
        if (!IsCollectMissionDone() || rewardDone)
            return;
        rewardDone = true;
        Save();
        Reward reward = GetReward();
        switch (reward.item)
        {
            case RewardType.Impulse: ShopCharacter.instance.AddImpulses(reward.amount); break;
            case RewardType.Shield: ShopCharacter.instance.AddShields(reward.amount); break;
            case RewardType.Coin: ShopCharacter.instance.AddCoins(reward.amount, "CollectMission"); break;
            case RewardType.Bill: ShopCharacter.instance.AddBills(reward.amount, "CollectMission"); break;
        }
        GUIController.instance.OpenPanelReward(GUIController.RewardType.Collect);
    }

    public string GetTimeLeftStr()
    {
        // Clamped at zero, so once the period has ended but CheckTimeCollectMission has not yet
        // run, the text reads 00:00:00.
        TimeSpan left = new TimeSpan(Math.Max(0, End - DateTime.UtcNow.Ticks));
        // Total hours are used for the first field, so 30 hours and 5 minutes left shows as
        // 30:05:00 rather than wrapping at 24.
        return string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
    }

    public int GetCurrentMission() { return current; }
    public int GetCurrentAmount() { return amount; }
    public int GetMissionAmount() { return missions[current].amount; }
    public Reward GetReward() { return missions[current].reward; }
    public bool IsCollectMissionDone() { return amount >= missions[current].amount; }
    public bool IsCollectMissionRewardDone() { return rewardDone; }
    public bool IsMissionSucceed(int missionIndex) { return PlayerPrefs.GetInt("CollectSucceed" + missionIndex, 0) == 1; }
}
