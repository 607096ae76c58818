// The score-multiplier missions: groups of missions played in order; each finished group raises the
// score multiplier by one. A mission's key is its localized term; the part before the first '/'
// is what it counts (RUN_DISTANCE, COLLECT_COINS, COLLECT_BILLS, PLAY_RACES, USE_IMPULSE, USE_SHIELD,
// USE_FULLMULTIPLY, USE_MAGIC_BOX). Also holds the game's language source.
using System;
using System.Linq;
using I2.Loc;
using UnityEngine;

public class Missions : MonoBehaviour
{
    [Serializable]
    public class Mission
    {
        /// <summary>
        /// A key with no '/' is its own kind in full.
        /// </summary>
        public string key;
        /// <summary>
        /// Progress is clamped to this value once it is reached.
        /// </summary>
        public int objective = 1;
        // the objective is to be met within one race
        public bool oneRace;
        // the objective is to be met by a single action
        public bool oneAction;
    }

    public static Missions instance;
    public static Missions Instance { get { return instance; } }

    /// <summary>
    /// Laid out group by group: group g holds indexes g * missionsPerGroup up to (g + 1) *
    /// missionsPerGroup - 1, so with 3 per group, group 1 is 3..5. GroupCount rounds down, so with
    /// 10 missions only 0..8 form groups.
    /// </summary>
    public Mission[] missions;
    public int missionsPerGroup = 3;

    public event Action<int> OnMissionCompleted;
    public event Action OnMissionGroupCompleted;

    public int TotalMagicBoxesObtained { get; private set; }

    /// <summary>
    /// missionGroup is the group now in play; missionGroupRace is the group in play when the
    /// current race started.
    /// </summary>
    int missionGroup, missionGroupRace;
    float[] progress;
    /// <summary>
    /// The race's values at the last count, so that CountRace adds only what changed since then.
    /// </summary>
    float lastDistance;
    int lastCoin, lastBill;

    /// <summary>
    /// Progress is loaded first, then missionGroup moves past every finished group. With all groups
    /// done it stops at GroupCount, which AllMissionsDone reports.
    /// </summary>
    void Awake()
    {
        instance = this;
        progress = new float[missions.Length];
        for (int i = 0; i < missions.Length; i++)
            progress[i] = PlayerPrefs.GetFloat("MissionProgress" + i, 0f);
        TotalMagicBoxesObtained = GameData.LoadTotalMagicBoxes();
        while (missionGroup < GroupCount && GroupDone(missionGroup))
            missionGroup++;
        missionGroupRace = missionGroup;
    }

    /// <summary>
    /// Subscribing here rather than in Awake relies on GameController.Awake having set instace by
    /// then, as Unity runs Awake before Start for objects loaded with the scene.
    /// </summary>
    void Start()
    {
        GameController.instace.OnPlay += OnRaceStarted;
        GameController.instace.OnGameFinished += OnRaceFinished;
    }

    // a race runs from its start to the game over, or until it is left (Home, restart)
    static bool Racing { get { return GameAttribute.gameAttribute.isPlaying; } }

    void Update()
    {
        if (Racing)
            CountRace();
        // a mission skipped for coins (ShopCharacter.BuyMission) may have closed the group
        CheckGroup();
    }

    /// <summary>
    /// Only the change since the last call is counted: distance going from 120 to 135 adds 15. A
    /// drop, such as counters reset by Play, gives a negative amount, which Count ignores.
    /// </summary>
    void CountRace()
    {
        GameAttribute race = GameAttribute.gameAttribute;
        Count("RUN_DISTANCE", race.distance - lastDistance);
        Count("COLLECT_COINS", race.coin - lastCoin);
        Count("COLLECT_BILLS", race.bill - lastBill);
        lastDistance = race.distance;
        lastCoin = race.coin;
        lastBill = race.bill;
    }

    /// <summary>
    /// Called through OnPlay after Play has zeroed the counters, so the baselines start at 0.
    /// One-race missions that are not done start over at 0.
    /// </summary>
    void OnRaceStarted()
    {
        missionGroupRace = missionGroup;
        GameAttribute race = GameAttribute.gameAttribute;
        lastDistance = race.distance;
        lastCoin = race.coin;
        lastBill = race.bill;
        for (int i = 0; i < missions.Length; i++)
            if (missions[i].oneRace && !IsMissionDone(i))
                progress[i] = 0;
    }

    /// <summary>
    /// Counts the last change before the game over, then one race. The progress goes to PlayerPrefs
    /// but not to disk; GameOver writes it out after OnGameFinished.
    /// </summary>
    void OnRaceFinished()
    {
        CountRace();
        Count("PLAY_RACES", 1);
        SaveAttributes();
    }

    int GroupCount { get { return missions.Length / missionsPerGroup; } }

    /// <summary>
    /// Indexes past the end count as done through IsMissionDone.
    /// </summary>
    bool GroupDone(int group)
    {
        for (int i = group * missionsPerGroup; i < (group + 1) * missionsPerGroup; i++)
            if (!IsMissionDone(i))
                return false;
        return true;
    }

    static string Kind(Mission mission)
    {
        int slash = mission.key.IndexOf('/');
        return slash < 0 ? mission.key : mission.key.Substring(0, slash);
    }

    /// <summary>
    /// A one-action mission keeps its best single amount; any other mission adds amounts up. For
    /// RUN_DISTANCE with objective 1000, progress 990 plus 15 gives 1005, which is clamped to 1000
    /// and marks the mission done. The loop has no length bound, because IsMissionDone is true past
    /// the end, so missions[i] is never read there.
    /// </summary>
    void Count(string kind, float amount)
    {
        if (amount <= 0 || AllMissionsDone())
            return;
        for (int i = GetFirstMissionInGroup(); i < GetFirstMissionInGroup() + missionsPerGroup; i++)
        {
            if (IsMissionDone(i) || Kind(missions[i]) != kind)
                continue;
            progress[i] = missions[i].oneAction ? Mathf.Max(progress[i], amount) : progress[i] + amount;
            if (progress[i] >= missions[i].objective)
            {
                progress[i] = missions[i].objective;
                GameData.SaveMissionDone(i, true);
                if (OnMissionCompleted != null)
                    OnMissionCompleted(i);
                if (Racing)
                    GUIController.instance.ShowRewardHud(false, true, false);
            }
        }
        CheckGroup();
    }

    /// <summary>
    /// A loop, so several finished groups in a row advance at once; it stops at GroupCount. The
    /// missions panel is only switched when not racing.
    /// </summary>
    void CheckGroup()
    {
        while (!AllMissionsDone() && GroupDone(missionGroup))
        {
            // the info panel at the end of the race shows the finished group, all done, first
            GUIController.instance.UpdateInfoMissions(false);
            missionGroup++;
            SaveAttributes();
            if (OnMissionGroupCompleted != null)
                OnMissionGroupCompleted();
            if (!Racing && GUIController.instance.IsPanelMissionGP())
                GUIController.instance.StartCoroutine(GUIController.instance.ChangeMissionGroup());
        }
    }

    /// <summary>
    /// Writes to PlayerPrefs only; saving to disk is left to GameData.SaveToDisk.
    /// </summary>
    public void SaveAttributes()
    {
        for (int i = 0; i < missions.Length; i++)
            PlayerPrefs.SetFloat("MissionProgress" + i, progress[i]);
        GameData.SaveTotalMagicBoxes(TotalMagicBoxesObtained);
    }

    /// <summary>
    /// Every mission is cleared and play returns to group 0, including the group recorded at race
    /// start.
    /// </summary>
    public void ResetMissions()
    {
        for (int i = 0; i < missions.Length; i++)
        {
            GameData.SaveMissionDone(i, false);
            progress[i] = 0;
        }
        TotalMagicBoxesObtained = 0;
        missionGroup = missionGroupRace = 0;
        SaveAttributes();
    }

    /// <summary>
    /// The first localization source, or null when there is none.
    /// </summary>
    public LanguageSource GetLanguageSource() { return LocalizationManager.Sources.FirstOrDefault(); }

    // Indexes past the last mission (all groups done) read as done missions.
    Mission Get(int missionIndex) { return missions[Math.Min(missionIndex, missions.Length - 1)]; }

    public string GetKey(int missionIndex) { return missions[missionIndex].key; }
    public bool AllMissionsDone() { return missionGroup >= GroupCount; }
    public int GetFirstMissionInGroup() { return missionGroup * missionsPerGroup; }
    public int GetNumMissionsInGroup() { return missionsPerGroup; }
    public int GetMissionGroup() { return missionGroup; }
    public int GetMissionGroupRace() { return missionGroupRace; }
    public int GetMissionObjective(int missionIndex) { return Get(missionIndex).objective; }
    /// <summary>
    /// Indexes past the end report their objective, so they show as full.
    /// </summary>
    public float GetMissionProgress(int missionIndex) { return missionIndex < missions.Length ? progress[missionIndex] : Get(missionIndex).objective; }
    /// <summary>
    /// The current group plus one: 1 while group 0 is in play, 3 after two groups are finished.
    /// </summary>
    public int GetScoreMultiplyReward() { return missionGroup + 1; }
    public bool IsMissionDone(int missionIndex) { return missionIndex >= missions.Length || GameData.LoadMissionDone(missionIndex); }
    public bool IsOneActionMission(int missionIndex) { return Get(missionIndex).oneAction; }
    public bool IsOneRaceMission(int missionIndex) { return Get(missionIndex).oneRace; }

    /// <summary>
    /// Compares kinds only; unlike Count, it also bounds the index by the list length.
    /// </summary>
    public bool IsMissionKeyActive(string missionKey)
    {
        for (int i = GetFirstMissionInGroup(); i < GetFirstMissionInGroup() + missionsPerGroup && i < missions.Length; i++)
            if (!IsMissionDone(i) && Kind(missions[i]) == missionKey)
                return true;
        return false;
    }

    /// <summary>
    /// The total grows even when no magic-box mission is active or every mission is done.
    /// </summary>
    public void OnPlayerGetsMagicBox()
    {
        TotalMagicBoxesObtained++;
        Count("USE_MAGIC_BOX", 1);
    }

    public void OnPlayerUsesImpulse() { Count("USE_IMPULSE", 1); }
    public void OnPlayerUsesShield() { Count("USE_SHIELD", 1); }
    public void OnPlayerUsesFullMultiply() { Count("USE_FULLMULTIPLY", 1); }
}
