// The game's saved data: every value the game keeps between sessions, over PlayerPrefs.
// A Load returns what its Save stored, or a new player's default.
using System;
using UnityEngine;

public static class GameData
{
    /// <summary>
    /// A bool is stored as the int 1 or 0, and any other stored int reads as false.
    /// </summary>
    static bool GetBool(string key, bool defaultValue) { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1; }
    static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
    /// <summary>
    /// PlayerPrefs has no long type, so longs are kept as decimal strings; a missing key reads as
    /// 0.
    /// </summary>
    static long GetLong(string key) { return long.Parse(PlayerPrefs.GetString(key, "0")); }
    /// <summary>
    /// Stores the current UTC time in ticks, as text for GetLong to parse.
    /// </summary>
    static void SetNow(string key) { PlayerPrefs.SetString(key, DateTime.UtcNow.Ticks.ToString()); }

    /// <summary>
    /// Set calls may stay in memory until PlayerPrefs.Save writes them out, which is why callers
    /// such as SaveRun and GameOver call this method after their changes.
    /// </summary>
    public static void SaveToDisk() { PlayerPrefs.Save(); }

    /// <summary>
    /// Does nothing when no Missions object exists, such as in a scene without one.
    /// </summary>
    public static void SaveMissionsAttributes()
    {
        if (Missions.instance != null)
            Missions.instance.SaveAttributes();
    }

    // First use lasts until loading is over with no tutorial to play (the first main menu): the
    // first call after that ends it, so the first start still counts as first use.
    public static bool IsFirstLoad() { return !GetBool("FirstUseDone", false); }

    /// <summary>
    /// All four conditions must hold. While the saved tutorial flag is on, or before PatternSystem
    /// reports that loading is complete, first use goes on. Once "FirstUseDone" is set it is
    /// written to disk at once, and nothing here sets it back.
    /// </summary>
    public static void DisableFirstTimeUseBehaviourIfNecessary()
    {
        if (IsFirstLoad() && !LoadTutorial() && PatternSystem.instance != null && PatternSystem.instance.GetLoadingComplete())
        {
            SetBool("FirstUseDone", true);
            SaveToDisk();
        }
    }

    /// <summary>
    /// OnRecordAchieved adds one in memory only; the new count reaches the disk with the next
    /// SaveToDisk.
    /// </summary>
    public static int RecordsDone { get { return PlayerPrefs.GetInt("RecordsDone", 0); } }
    public static void OnRecordAchieved() { PlayerPrefs.SetInt("RecordsDone", RecordsDone + 1); }

    /// <summary>
    /// The key is "Purchases" followed by the enum value's name, so each price type keeps its own
    /// count, starting from 0.
    /// </summary>
    public static void AddPurchaseOfType(ShopCharacter.PriceType priceType)
    {
        string key = "Purchases" + priceType;
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + 1);
    }

    /// <summary>
    /// Coins and bills are whole-game totals; GameController.SaveRun adds each run's amounts to
    /// them once.
    /// </summary>
    public static int LoadCoin() { return PlayerPrefs.GetInt("Coins", 0); }
    public static void SaveCoin(int coins) { PlayerPrefs.SetInt("Coins", coins); }
    public static int LoadBill() { return PlayerPrefs.GetInt("Bills", 0); }
    public static void SaveBill(int bills) { PlayerPrefs.SetInt("Bills", bills); }
    /// <summary>
    /// A whole number of distance units, as GameOver truncates the run's distance before comparing
    /// it.
    /// </summary>
    public static int LoadHighScore() { return PlayerPrefs.GetInt("HighScore", 0); }
    public static void SaveHighScore(int score) { PlayerPrefs.SetInt("HighScore", score); }

    public static string LoadBundleVersion() { return PlayerPrefs.GetString("BundleVersion", string.Empty); }
    public static void SaveBundleVersion(string version) { PlayerPrefs.SetString("BundleVersion", version); }

    // true while the tutorial is to be played (set when a new version is first run)
    public static bool LoadTutorial() { return GetBool("Tutorial", false); }
    /// <summary>
    /// Tutorial is off for a player with no saved flag.
    /// </summary>
    public static void SaveTutorial(bool value) { SetBool("Tutorial", value); }
    /// <summary>
    /// Sound is the only flag here that reads as true when nothing has been saved.
    /// </summary>
    public static bool LoadSound() { return GetBool("Sound", true); }
    public static void SaveSound(bool on) { SetBool("Sound", on); }

    /// <summary>
    /// GameController copies NoAds and Coinsx2 in Awake, so saving a new value here does not change
    /// the copy it already holds.
    /// </summary>
    public static bool LoadNoAds() { return GetBool("NoAds", false); }
    public static void SaveNoAds(bool value) { SetBool("NoAds", value); }
    public static bool LoadCoinsx2() { return GetBool("Coinsx2", false); }
    public static void SaveCoinsx2(bool value) { SetBool("Coinsx2", value); }
    public static bool LoadBuyingNutsFromSaveMe() { return GetBool("BuyingNutsFromSaveMe", false); }
    public static void SaveBuyingNutsFromSaveMe(bool value) { SetBool("BuyingNutsFromSaveMe", value); }

    public static bool LoadPlayerConnected() { return GetBool("PlayerConnected", false); }
    public static void SavePlayerConnected(bool value) { SetBool("PlayerConnected", value); }
    /// <summary>
    /// The key is spelled "Attemps" like the method names; renaming it would lose the saved count.
    /// </summary>
    public static int LoadPlayerConnectionAttemps() { return PlayerPrefs.GetInt("PlayerConnectionAttemps", 0); }
    public static void SavePlayerConnectionAttemps(int attempts) { PlayerPrefs.SetInt("PlayerConnectionAttemps", attempts); }
    public static bool LoadShowingLeaderboard() { return GetBool("ShowingLeaderboard", false); }
    public static void SaveShowingLeaderboard(bool value) { SetBool("ShowingLeaderboard", value); }

    public static bool LoadUsedSaveMe() { return GetBool("UsedSaveMe", false); }
    public static void SaveUsedSaveMe(bool value) { SetBool("UsedSaveMe", value); }

    /// <summary>
    /// Indexes of the selected car and skin; both start at 0.
    /// </summary>
    public static int LoadSelectPlayer() { return PlayerPrefs.GetInt("SelectPlayer", 0); }
    public static void SaveSelectPlayer(int carIndex) { PlayerPrefs.SetInt("SelectPlayer", carIndex); }
    public static int LoadSelectSkin() { return PlayerPrefs.GetInt("SelectSkin", 0); }
    public static void SaveSelectSkin(int skinIndex) { PlayerPrefs.SetInt("SelectSkin", skinIndex); }

    /// <summary>
    /// Each index has its own key, such as "UnlockCar2" for car 2. Cars are locked until one is
    /// saved as unlocked.
    /// </summary>
    public static bool LoadUnlockCar(int carIndex) { return GetBool("UnlockCar" + carIndex, false); }
    public static void SaveUnlockCar(bool unlocked, int carIndex) { SetBool("UnlockCar" + carIndex, unlocked); }
    /// <summary>
    /// The Box keys are separate from the plain unlock keys, so one item can be unlocked in either
    /// way.
    /// </summary>
    public static bool LoadUnlockCarBox(int carIndex) { return GetBool("UnlockCarBox" + carIndex, false); }
    public static void SaveUnlockCarBox(bool unlocked, int carIndex) { SetBool("UnlockCarBox" + carIndex, unlocked); }
    public static bool LoadUnlockSkin(int skinIndex) { return GetBool("UnlockSkin" + skinIndex, false); }
    public static void SaveUnlockSkin(bool unlocked, int skinIndex) { SetBool("UnlockSkin" + skinIndex, unlocked); }
    public static bool LoadUnlockSkinBox(int skinIndex) { return GetBool("UnlockSkinBox" + skinIndex, false); }
    public static void SaveUnlockSkinBox(bool unlocked, int skinIndex) { SetBool("UnlockSkinBox" + skinIndex, unlocked); }

    /// <summary>
    /// The pack's id is appended to "Pack_"; packs are locked until saved as unlocked.
    /// </summary>
    public static bool IsPackUnlocked(string packGameDataId) { return GetBool("Pack_" + packGameDataId, false); }
    public static void SavePackUnlocked(string packGameDataId, bool unlocked) { SetBool("Pack_" + packGameDataId, unlocked); }
    // the next score-screen banner
    public static int LoadPack() { return PlayerPrefs.GetInt("Banner", 0); }
    /// <summary>
    /// The same "Banner" key that LoadPack reads.
    /// </summary>
    public static void SavePack(int bannerIndex) { PlayerPrefs.SetInt("Banner", bannerIndex); }
    /// <summary>
    /// Holds a product id, stored as it was given.
    /// </summary>
    public static string LoadPackageToBuy() { return PlayerPrefs.GetString("PackageToBuy", string.Empty); }
    public static void SavePackageToBuy(string productId) { PlayerPrefs.SetString("PackageToBuy", productId); }

    /// <summary>
    /// One upgrade level per car and kind (nitro, shield, score multiplier); each starts at 0.
    /// </summary>
    public static int LoadNitroLevel(int carIndex) { return PlayerPrefs.GetInt("NitroLevel" + carIndex, 0); }
    public static void SaveNitroLevel(int level, int carIndex) { PlayerPrefs.SetInt("NitroLevel" + carIndex, level); }
    public static int LoadShieldLevel(int carIndex) { return PlayerPrefs.GetInt("ShieldLevel" + carIndex, 0); }
    public static void SaveShieldLevel(int level, int carIndex) { PlayerPrefs.SetInt("ShieldLevel" + carIndex, level); }
    public static int LoadMultScoreLevel(int carIndex) { return PlayerPrefs.GetInt("MultScoreLevel" + carIndex, 0); }
    public static void SaveMultScoreLevel(int level, int carIndex) { PlayerPrefs.SetInt("MultScoreLevel" + carIndex, level); }

    /// <summary>
    /// Counts of owned consumables, 0 when none are saved.
    /// </summary>
    public static int LoadImpulses() { return PlayerPrefs.GetInt("Impulses", 0); }
    public static void SaveImpulses(int amount) { PlayerPrefs.SetInt("Impulses", amount); }
    public static int LoadShields() { return PlayerPrefs.GetInt("Shields", 0); }
    public static void SaveShields(int amount) { PlayerPrefs.SetInt("Shields", amount); }
    public static int LoadFullMultiplys() { return PlayerPrefs.GetInt("FullMultiplys", 0); }
    public static void SaveFullMultiplys(int amount) { PlayerPrefs.SetInt("FullMultiplys", amount); }

    /// <summary>
    /// Missions.IsMissionDone reads this flag for indexes inside its list, and ResetMissions writes
    /// false for each one.
    /// </summary>
    public static bool LoadMissionDone(int missionIndex) { return GetBool("MissionDone" + missionIndex, false); }
    public static void SaveMissionDone(int missionIndex, bool done) { SetBool("MissionDone" + missionIndex, done); }
    // the daily reward's slot: days in a row
    public static int LoadDailyMissionReward() { return PlayerPrefs.GetInt("DailyMissionReward", 0); }
    public static void SaveDailyMissionReward(int day) { PlayerPrefs.SetInt("DailyMissionReward", day); }
    /// <summary>
    /// Missions keeps the running total in TotalMagicBoxesObtained and writes it here in
    /// SaveAttributes.
    /// </summary>
    public static int LoadTotalMagicBoxes() { return PlayerPrefs.GetInt("TotalMagicBoxes", 0); }
    public static void SaveTotalMagicBoxes(int total) { PlayerPrefs.SetInt("TotalMagicBoxes", total); }

    // times are UTC ticks, as ShopCharacter and GUIController compare them with DateTime.UtcNow.Ticks
    public static int LoadFreeBoxCount() { return PlayerPrefs.GetInt("FreeBoxCount", 0); }
    public static void SaveFreeBoxCount(int count) { PlayerPrefs.SetInt("FreeBoxCount", count); }
    /// <summary>
    /// A time that was never saved reads as 0, which is earlier than any tick SetNow stores.
    /// </summary>
    public static long LoadFreeBoxUsedTime() { return GetLong("FreeBoxUsedTime"); }
    public static void SaveFreeBoxUsedTime() { SetNow("FreeBoxUsedTime"); }
    public static long LoadFreeBoxResetTime() { return GetLong("FreeBoxResetTime"); }
    public static void SaveFreeBoxResetTime() { SetNow("FreeBoxResetTime"); }

    /// <summary>
    /// Each network has its own key, "SocialReward_" followed by the name given.
    /// </summary>
    public static bool IsSocialNetworkRewardClaimed(string socialNetworkName) { return GetBool("SocialReward_" + socialNetworkName, false); }
    public static void SocialNetworkRewardClaimed(string socialNetworkName, bool claimed) { SetBool("SocialReward_" + socialNetworkName, claimed); }

    /// <summary>
    /// Same tick format as the free-box times: 0 until the first save.
    /// </summary>
    public static long LoadTimeCrossPromotion() { return GetLong("CrossPromotionTime"); }
    public static void SaveTimeCrossPromotion() { SetNow("CrossPromotionTime"); }
    // hours between two fetches
    public static float LoadCheckTimeCrossPromotion() { return PlayerPrefs.GetFloat("CrossPromotionCheckHours", 0f); }
    public static void SaveCheckTimeCrossPromotion(float hours) { PlayerPrefs.SetFloat("CrossPromotionCheckHours", hours); }
    /// <summary>
    /// "Up" is returned until an icon has been saved.
    /// </summary>
    public static string LoadPrevIconCrossPromotion() { return PlayerPrefs.GetString("CrossPromotionPrevIcon", "Up"); }
    public static void SavePrevIconCrossPromotion(string icon) { PlayerPrefs.SetString("CrossPromotionPrevIcon", icon); }
    public static void SaveUrlIconUpCrossPromotion(string url) { PlayerPrefs.SetString("CrossPromotionUrlUp", url); }
    public static void SaveUrlIconDownCrossPromotion(string url) { PlayerPrefs.SetString("CrossPromotionUrlDown", url); }
    public static void SaveNameIconUpCrossPromotion(string name) { PlayerPrefs.SetString("CrossPromotionNameUp", name); }
    public static void SaveNameIconDownCrossPromotion(string name) { PlayerPrefs.SetString("CrossPromotionNameDown", name); }
}
