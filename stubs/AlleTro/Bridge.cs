// Stand-in for the game's native bridge to the phone's store, ads, sign-in, leaderboards, analytics and notifications.
// Once billing is set up and product details are asked for, the store is loaded and the registered products'
// prices are the texts of AlleTro/Prices.json (one a product id). Every purchase still ends cancelled by the
// user (unpaid); only a test's own call marks a product owned.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace AlleTro
{
    // Billing loads its prices but answers unpaid, no ad is ever available, the player is never signed in.
    public static class Bridge
    {
        public static event Action<bool> OnBillingConnected;
        public static event Action<bool> OnRetrieveProductFinished;
        public static event Action<string, string, string, bool> OnTransactionComplete;
        public static event Action<bool, string, string> OnProductConsumed;
        public static event Action<string, bool> OnPackageInstalled;
        public static event Action<string, string> InterstitialAdDisplayListenerDelegate;
        public static event Action<string, string> IncentivizedAdDisplayListenerDelegate;
#pragma warning disable 67 // raised only for a signed-in player or a shown video ad, which never happen here
        public static event Action<List<AchievementInfo>> OnAchievementsLoaded;
        public static event Action<bool> OnGameCenterAuth;
        public static event Action OnPlayerDisconnected;
        public static event Action<bool, int> OnScoreLoaded;
        public static event Action<string, string> VideoAdDisplayListenerDelegate;
#pragma warning restore 67

        // What tests read: analytics entries, scheduled notifications, badge numbers, opened URLs.
        public static readonly List<string> AnalyticsEvents = new List<string>();
        public static readonly List<(int Seconds, string Message, bool Sound, int Badge)> Notifications = new List<(int, string, bool, int)>();
        public static readonly List<int> BadgeNumbers = new List<int>();
        public static readonly List<string> OpenedUrls = new List<string>();

        static readonly HashSet<string> listeners = new HashSet<string>();
        static readonly HashSet<string> adListeners = new HashSet<string>();
        static readonly HashSet<string> purchased = new HashSet<string>();
        static readonly HashSet<string> products = new HashSet<string>();
        static readonly Dictionary<string, string> prices = new Dictionary<string, string>();

        public static bool IsConnected { get; private set; }
        public static bool IsStoreLoaded { get; private set; }
        public static bool IsPlayerConnected { get { return false; } }

        // Stand-in only: a test's own call marks a product as owned in the store (or not).
        public static void SetProductPurchasedForTest(string productId, bool isPurchased)
        {
            if (isPurchased) purchased.Add(productId); else purchased.Remove(productId);
        }

        public static void addEventListener(string eventName) { listeners.Add(eventName); }
        public static void removeEventListener(string eventName) { listeners.Remove(eventName); }

        static bool PassOn(string eventName, string what)
        {
            Debug.Log("Bridge: " + eventName + " " + what + (listeners.Contains(eventName) ? "" : " (no listener)"));
            return listeners.Contains(eventName);
        }

        // Notifications
        public static void RegisterForRemoteNotifications() { Debug.Log("Bridge: remote notifications registered"); }
        public static void RequestNotificationPermissions() { Debug.Log("Bridge: notification permissions requested"); }
        public static void CancelAllLocalNotifications() { Notifications.Clear(); Debug.Log("Bridge: notifications cancelled"); }
        public static void ApplicationIconBadgeNumber(int number) { BadgeNumbers.Add(number); Debug.Log("Bridge: badge " + number); }
        public static void ScheduleNotification(int seconds, string message, bool sound, int badgeNumber)
        {
            Notifications.Add((seconds, message, sound, badgeNumber));
            Debug.Log("Bridge: notification in " + seconds + " s: " + message);
        }

        // Sign-in, achievements, leaderboards: the player is never signed in, so nothing answers.
        public static void initGameCenterManager() { Debug.Log("Bridge: sign-in requested, player not signed in"); }
        public static void RegisterAchievement(string achievementId) { Debug.Log("Bridge: achievement registered " + achievementId); }
        public static void LoadAchievements() { Debug.Log("Bridge: achievements not loaded, player not signed in"); }
        public static void UnlockAchievement(string achievementId) { Debug.Log("Bridge: achievement not unlocked, player not signed in: " + achievementId); }
        public static void showLeaderboard(string leaderboardId) { Debug.Log("Bridge: leaderboard not shown, player not signed in"); }
        public static void loadCurrentPlayerScore(string leaderboardId) { Debug.Log("Bridge: score not loaded, player not signed in"); }
        public static void reportScore(int score, string leaderboardId) { Debug.Log("Bridge: score not reported, player not signed in: " + score); }

        // Store: billing connects, owned products are known and the registered products' prices load from
        // the data file, but every purchase ends cancelled by the user.
        public static void addProduct(string productId) { products.Add(productId); Debug.Log("Bridge: product " + productId); }
        public static void SubscribeInAppPurchases() { Debug.Log("Bridge: in-app purchases subscribed"); }

        // The set-up answers on a later frame, as the phone's store does (not inside the caller's Awake).
        public static void loadStore()
        {
            IsConnected = true;
            Later(BillingSetUpFinished);
        }

        static void BillingSetUpFinished()
        {
            if (PassOn("ON_BILLING_SETUP_FINISHED", "true") && OnBillingConnected != null) OnBillingConnected(true);
        }

        static Answers answers;
        static void Later(Action answer)
        {
            if (answers == null) answers = new GameObject("AlleTro.Bridge").AddComponent<Answers>();
            answers.pending.Add(answer);
        }

        // The native side's messages to the game: delivered in the next Update.
        class Answers : MonoBehaviour
        {
            internal readonly List<Action> pending = new List<Action>();
            void Update() { Action[] now = pending.ToArray(); pending.Clear(); foreach (Action a in now) a(); }
        }

        public static void RetrieveProducDetails()
        {
            // Prices come from a local file next to the program, read at once in this call rather
            // than asked of the store; a missing file or malformed JSON throws here
            // (File.ReadAllText, JsonSerializer), and ids not given to addProduct are left out.
            var details = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "AlleTro", "Prices.json")));
            foreach (KeyValuePair<string, string> detail in details)
                if (products.Contains(detail.Key)) prices[detail.Key] = detail.Value;
            IsStoreLoaded = true;
            if (PassOn("ON_RETRIEVE_PRODUC_FINISHED", "true") && OnRetrieveProductFinished != null) OnRetrieveProductFinished(true);
        }

        public static void buyProduct(string productId)
        {
            if (PassOn("ON_PRODUCT_PURCHASED", productId + " cancelled") && OnTransactionComplete != null)
                OnTransactionComplete("cancelled", productId, "BILLINGHELPERR_USER_CANCELLED", false);
        }

        public static void Consume(string productId)
        {
            bool owned = purchased.Remove(productId);
            if (PassOn("ON_PRODUCT_CONSUMED", productId + " " + owned) && OnProductConsumed != null)
                OnProductConsumed(owned, productId, owned ? "" : "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED");
        }

        public static bool IsProductPurchased(string productId) { return purchased.Contains(productId); }
        public static string getProductLocalizedPrice(string productId) { return prices.TryGetValue(productId, out string price) ? price : string.Empty; }

        // Ads: none is ever available; a show answers "failed".
        public static void startHeyzapAds(string publisherId, string flags) { Debug.Log("Bridge: ads started"); }
        public static void setDisplayListenerHeyzapAds(string listenerName) { adListeners.Add(listenerName); }
        public static void fetchHZInterstitialAd(string tag) { Debug.Log("Bridge: no interstitial ad for " + tag); }
        public static void fetchHZVideoAd(string tag) { Debug.Log("Bridge: no video ad for " + tag); }
        public static void fetchHZIncentivizedAd(string tag) { Debug.Log("Bridge: no rewarded ad for " + tag); }
        public static bool isAvailableHZIncentivizedAd(string tag) { return false; }
        public static void showMediationTestSuiteHeyzapAds() { Debug.Log("Bridge: no ad test suite"); }

        public static void showHZInterstitialAd(string tag)
        {
            Debug.Log("Bridge: interstitial ad failed " + tag);
            if (adListeners.Contains("InterstitialAdDisplayListener") && InterstitialAdDisplayListenerDelegate != null) InterstitialAdDisplayListenerDelegate("failed", tag);
        }

        public static void showHZIncentivizedAd(string tag)
        {
            Debug.Log("Bridge: rewarded ad failed " + tag);
            if (adListeners.Contains("IncentivizedAdDisplayListener") && IncentivizedAdDisplayListenerDelegate != null) IncentivizedAdDisplayListenerDelegate("failed", tag);
        }

        // Analytics: kept and logged.
        static void Track(string entry) { AnalyticsEvents.Add(entry); Debug.Log("Analytics: " + entry); }
        public static void StartSessionGoogleAnalytics(GoogleAnalyticsV3 googleAnalytics) { Track("session"); }
        public static void logEventGoogleAnalytics(string category, string action, string label) { Track("event " + category + "/" + action + "/" + label); }
        public static void logScreenGoogleAnalytics(string screenName) { Track("screen " + screenName); }
        public static void logSoftCurrencyPurchase(string itemName, string price, string currency) { Track("soft " + itemName + "/" + price + "/" + currency); }
        public static void logRealMoneyPurchase(string itemName, int quantity, string affiliation, string localizedPrice) { Track("real " + itemName + "/" + quantity + "/" + affiliation + "/" + localizedPrice); }

        // Other apps: none is installed; opened URLs are kept.
        public static void CheckIsPackageInstalled(string packageName)
        {
            if (PassOn("PACKAGE_INSTALLED", packageName + " false") && OnPackageInstalled != null) OnPackageInstalled(packageName, false);
        }

        public static void openUrl(string url) { OpenedUrls.Add(url); Debug.Log("Bridge: open " + url); }

        public static long secondsFromUnixStartUntillNow() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
    }
}
