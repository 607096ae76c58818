using UnityEngine;
using GoogleMobileAds.Api;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Parse;
using I2.Loc;

/// <summary>
/// Game-wide logic and bridge to the SDKs. It also holds the store product ids.
/// It is a singleton created in the first scene. Awake initializes the SDKs. Because it is a MonoBehaviour,
/// it also receives Unity life cycle events. For example, OnApplicationPause is called when the app goes to
/// the background and comes back.
/// 
/// Sample of usage: AlleTro.Bridge.loadCurrentPlayerScore(LeaderboardId);
/// </summary>
public class AppEventHandler : MonoBehaviour {

    public static string bundleVersion = "2.8.0";
    public static string gameName = "Robber Race Escape";
    public const string LeaderboardId = "YOUR_LEADERBOARD_ID";
    public const string DoubleCoinsId = "com.alletro.robberraceescape.doublecoins";
    public const string NoAdsId = "com.alletro.robberraceescape.noads";

    public const string PackIniId = "com.alletro.robberraceescape.pack_01";
    public const string PackStarterId = "com.alletro.robberraceescape.packstarter";
    public const string PackSkinsId = "com.alletro.robberraceescape.pack02";
    public const string PackCarsId = "com.alletro.robberraceescape.pack03";

    public const string PackStarterShopId = "com.alletro.robberraceescape.starterpackshop";
    public const string PackBoostId = "com.alletro.robberraceescape.boostpack";
    public const string PackShopSkinsId = "com.alletro.robberraceescape.unlockallskins";
    public const string PackShopCarsId = "com.alletro.robberraceescape.unlockallcars";

#if UNITY_ANDROID
    private const string admobPremiumAdUnit = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
#elif UNITY_IOS
    private const string admobPremiumAdUnit = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
#else
    private const string admobPremiumAdUnit = "";
#endif

    /// <summary>
    /// Events that use .NET naming with predefined delegates. If an event needs more information, create more delegates
    /// with the needed arguments.
    /// 
    /// You can subscribe to these events at any point in the code through the AppEventHandler singleton:
    ///     AppEventHandler.Instance.OnApplicationDidBecameActive += new AppEventHandler.ApplicationDidBecameActive(show);  
    /// </summary>
#region DELEGATES SUBSCRIPTION EXAMPLE
    // Raised when the application returns from background
    public delegate void ApplicationDidBecameActive();
    public event ApplicationDidBecameActive OnApplicationDidBecameActive = delegate() { };

    // Raised when a store transaction finishes, successfully or not
    public delegate void TransactionCompleteEventHandler(bool succeeded);
    public event TransactionCompleteEventHandler OnTransactionFinished = delegate(bool succeeded){ };
#endregion 

    //STATIC REFERENCES
    static AppEventHandler instance = null;
    public static AppEventHandler Instance { get { return instance; } }
    // INSTANCE REFERENCES 
    private AlleTro.AdMobAds admobAds = null;
    
    // Timer tuning for the periodical show of interstitial ads after x seconds
    public float TimeBetweenAds = 30;
    private bool firstAd = true;
    //Timer for the periodical main menu interstitial
    static float totalTime = 0;
    // Races counter
    static int addRaces = 0;
    /**
     * Notifications messages
     * */
    private string [] NotificationsText;
    private readonly int[] NotificationsTime = new int[] {172800, 432000, 604800, 1296000, 2074000, 2592000, 5184000};
    private string FreeGiftText;
    //Ref to know if we are running in mobiles 
    private bool isiOSorAndroid;
    private bool firstAppLauch = true;
    private bool achievementsLoaded = false;
    public static readonly string[] Achievements= {"achievement_slow_robber", "achievement_regular_robber", "achievement_fast_robber", "achievement_faster_robber", "achievement_the_fastest_robber"};
    public static readonly int[] AchievementPoints = {2500,10000,100000,1000000,2000000};
    private int playerConnectionAttemps = 0;
    private int maxConnectionAttemps = 3;

    public static int RacesBetweenAds = 2;

    /// <summary>
    /// The singleton starts in the Main scene, where the main menu appears first.
    /// It checks whether we run on a mobile platform and initializes the SDKs.
    /// </summary>
    private void Awake () {
        instance = this;
        isiOSorAndroid = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; 
        InitIOS ();
        InitAndroid ();
        InitBilling();

        AlleTro.Bridge.RegisterForRemoteNotifications ();

#if UNITY_ANDROID
        ParsePush.ParsePushNotificationReceived += (sender, args) => {
            var pushManager = new AndroidJavaClass ("com.parse.ParsePushUnityHelper");
            var unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
            var activity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
            pushManager.CallStatic ("handleParsePushNotificationReceived", activity, args.StringPayload);
		};
#endif
    }
    /**
     * Register every achievement on Apple or Android
     * 
      * */    
    private void InitAchievements(){
        //Lets register every skins settings that has an achievement id ( action id )
        for (int i = 0; i < ShopCharacter.instance.skins.Length; i++){
            if(!string.IsNullOrEmpty(ShopCharacter.instance.skins[i].achievementId)){
                AlleTro.Bridge.RegisterAchievement(ShopCharacter.instance.skins[i].achievementId);
                Debug.Log(ShopCharacter.instance.skins[i].achievementId);
            }
        }

        //Lets register every car settings that has an achievement id ( action id )
        for (int i = 0; i < ShopCharacter.instance.players.Length; i++)
        {
            if(!string.IsNullOrEmpty(ShopCharacter.instance.players[i].achievementId)){
                Debug.Log(ShopCharacter.instance.players[i].achievementId);
                AlleTro.Bridge.RegisterAchievement(ShopCharacter.instance.players[i].achievementId);
            }
        }

        //We will want to know when registered achievements are loaded - either we are already authenticated and its loaded instantly 
        //or game center authenticates and we try again
        AlleTro.Bridge.LoadAchievements();

        AlleTro.Bridge.OnAchievementsLoaded += OnAchievementsLoaded;
        AlleTro.Bridge.addEventListener("GAME_CENTER_ACHIEVEMENTS_LOADED");
    }

    /// <summary>
    /// Callback invoked when achievements are loaded. The argument is the list of already created achievements.
    /// </summary>
    private void OnAchievementsLoaded(List<AchievementInfo> achievementList){
        //Iterate through all game skins to update its value.
        for (int i = 0; i < ShopCharacter.instance.skins.Length; i++)
        {
            //No unlock skin has a action id
            if(ShopCharacter.instance.skins[i].priceType != ShopCharacter.PriceType.RealMoney){
                AchievementInfo achievement = getAchievement(ShopCharacter.instance.skins[i].achievementId, achievementList);

                //Ignore error if there is no achievement associated
                if(achievement == null){
                     continue;
                }

                //If the skin should be unlock but game center doesn't know
                if (ShopCharacter.instance.skins[i].isUnLock && !achievement.Obtained)
                { 
                    AlleTro.Bridge.UnlockAchievement(achievement.Id);
                }
                //If the skin should not be unlock but game center says it is
                else if (!ShopCharacter.instance.skins[i].isUnLock && achievement.Obtained)
                { 
                    //Just apply unlock
                    ShopCharacter.instance.UnlockCharacter(i, false, false, true, true);
                }
            }

        }

        //Iterate through all game cars to update its value.
        for (int i = 0; i < ShopCharacter.instance.players.Length; i++)
        {
            //No unlock car has a action id
            if(ShopCharacter.instance.players[i].priceType != ShopCharacter.PriceType.RealMoney){
                AchievementInfo achievement = getAchievement(ShopCharacter.instance.players[i].achievementId, achievementList);

                //Ignore error if there is no achievement associated
                if(null == achievement){
                    continue;
                }

                //If the car should be unlock but game center doesn't know
                if (ShopCharacter.instance.players[i].isUnLock && !achievement.Obtained)
                { 
                    AlleTro.Bridge.UnlockAchievement(achievement.Id);
                }
                //If the car should not be unlock but game center says it is
                else if (!ShopCharacter.instance.players[i].isUnLock && achievement.Obtained)
                { 
                    //Just apply unlock
                    ShopCharacter.instance.UnlockVehicle(i, false, false, true, true);
                }
            }
        }

        //Ready.
        achievementsLoaded = true;

        AlleTro.Bridge.removeEventListener("GAME_CENTER_ACHIEVEMENTS_LOADED");
        AlleTro.Bridge.OnAchievementsLoaded -= OnAchievementsLoaded;
    }
    
    private AchievementInfo getAchievement(string id, List<AchievementInfo> achievementList){
        return achievementList.Find(achievement => {return achievement.Id == id;});
    }
    //Defines the localised strings for notifications and starts the SDKs
    private void Start(){

        LanguageSource ls = LocalizationManager.Sources[0];

        NotificationsText = new string[7];
        NotificationsText[0] = ls.GetTermTranslation("NOTIFICACIONES/NOTIFICACION_01");
        NotificationsText[1] = ls.GetTermTranslation("NOTIFICACIONES/NOTIFICACION_02"); 
        NotificationsText[2] = ls.GetTermTranslation("NOTIFICACIONES/NOTIFICACION_03");
        NotificationsText[3] = ls.GetTermTranslation("NOTIFICACIONES/NOTIFICACION_04");
        NotificationsText[4] = ls.GetTermTranslation("NOTIFICACIONES/NOTIFICACION_05");
        NotificationsText[5] = ls.GetTermTranslation("NOTIFICACIONES/NOTIFICACION_06");
        NotificationsText[6] = ls.GetTermTranslation("NOTIFICACIONES/NOTIFICACION_07");

        string alert = "⛽";
        FreeGiftText = alert + " " + ls.GetTermTranslation("NOTIFICACIONES/FREE_GIFT") + " " + alert;

        AlleTro.Bridge.StartSessionGoogleAnalytics(this.GetComponent<GoogleAnalyticsV3>());

        //Setup the mobile SDKs
        if(isiOSorAndroid)
        {
            AlleTro.Bridge.startHeyzapAds("YOUR_HEYZAP_PUBLISHER_ID","FLAG_DISABLE_AUTOMATIC_FETCHING");
            AlleTro.Bridge.setDisplayListenerHeyzapAds("InterstitialAdDisplayListener");
            AlleTro.Bridge.setDisplayListenerHeyzapAds("VideoAdDisplayListener");
            AlleTro.Bridge.setDisplayListenerHeyzapAds("IncentivizedAdDisplayListener");
            AlleTro.Bridge.InterstitialAdDisplayListenerDelegate += InterstitialAdDisplayListener;   
            AlleTro.Bridge.VideoAdDisplayListenerDelegate += VideoAdDisplayListener;            
            AlleTro.Bridge.IncentivizedAdDisplayListenerDelegate += IncentivizedAdDisplayListener;

            AlleTro.Bridge.fetchHZInterstitialAd("main-menu");
            AlleTro.Bridge.fetchHZInterstitialAd("score-menu");
            AlleTro.Bridge.fetchHZIncentivizedAd("free-coins");
            AlleTro.Bridge.fetchHZIncentivizedAd("free-box");
            AlleTro.Bridge.fetchHZIncentivizedAd("save-me");

            if(!GameData.LoadNoAds() && !GameData.LoadTutorial()){
                admobAds = AlleTro.AdMobAds.Create(admobPremiumAdUnit);
                admobAds.OnAdClosed += HandleOnAdClosed;
                admobAds.OnAdFailedToLoad += HandleOnAdFailedLoaded;
                admobAds.OnAdOpening += HandleOnAdOpened;
                admobAds.OnAdLoaded += HandleOnAdLoaded  ;
                admobAds.requestAdmobAd();
            }

            if(isiOSorAndroid && GameData.LoadNoAds()){
                AlleTro.Bridge.initGameCenterManager();
            }

            AlleTro.Bridge.RequestNotificationPermissions();

            AlleTro.Bridge.CancelAllLocalNotifications();
            AlleTro.Bridge.ApplicationIconBadgeNumber(0);
        }

	    GameData.DisableFirstTimeUseBehaviourIfNecessary();

    }
            
    private void InitIOS(){
    }
    
    /// <summary>
    /// Registers the game center listeners and starts the game center connection when allowed
    /// </summary>
    private void InitAndroid(){
        AlleTro.Bridge.addEventListener("GAME_CENTER_PLAYER_AUTHENTICATED");
        AlleTro.Bridge.addEventListener("GAME_CENTER_LEADERBOARD_SCORE_LOADED");
        AlleTro.Bridge.addEventListener("PLAYER_DISCONNECTED");

        AlleTro.Bridge.OnGameCenterAuth += OnGameCenterAuth;
        AlleTro.Bridge.OnScoreLoaded += OnScoreLoaded;
        AlleTro.Bridge.OnPlayerDisconnected += OnPlayerDisconnected;

        if(AlleTro.Bridge.IsPlayerConnected)
            OnGameCenterAuth(true);
        
        int connectionAttemps = GameData.LoadPlayerConnectionAttemps();

        if(GameData.LoadPlayerConnected() || connectionAttemps < maxConnectionAttemps)
        {
            connectionAttemps++;
            GameData.SavePlayerConnectionAttemps(connectionAttemps);
            
            AlleTro.Bridge.initGameCenterManager();
        }

    }
    
    //Guards against adding the billing listeners more than once
    static private bool listnersAddedBilling = false;

    /// <summary>
    /// Registers every store product and the billing callbacks. Only done once.
    /// </summary>
    private void InitBilling()  {

        if (listnersAddedBilling) return;

        AlleTro.Bridge.addProduct(DoubleCoinsId);
		AlleTro.Bridge.addProduct(NoAdsId);

        //Add coins and bucks products
        foreach (string buyCoinsId in ShopCharacter.Instance.buyCoinsIds)
            AlleTro.Bridge.addProduct(buyCoinsId);

        foreach (string buyBucksId in ShopCharacter.Instance.buyBucksIds)
            AlleTro.Bridge.addProduct(buyBucksId);

        //Cars bought with real money
        foreach (ShopCharacter.CharacterData player in ShopCharacter.instance.players)
            if (player.priceType == ShopCharacter.PriceType.RealMoney && !string.IsNullOrEmpty(player.productId))
                AlleTro.Bridge.addProduct(player.productId);

        //Just the same but skins
        foreach (ShopCharacter.SkinData skin in ShopCharacter.instance.skins)
            if (skin.priceType == ShopCharacter.PriceType.RealMoney && !string.IsNullOrEmpty(skin.productId))
                AlleTro.Bridge.addProduct(skin.productId);

        //Packs
        foreach (Purchases.Pack pack in ShopCharacter.Instance.Packs)
            AlleTro.Bridge.addProduct(pack.Id);
        

    	//We add IAP callbacks
        AlleTro.Bridge.addEventListener("ON_PRODUCT_PURCHASED");
        AlleTro.Bridge.addEventListener("ON_PRODUCT_CONSUMED");
        AlleTro.Bridge.OnProductConsumed += OnProductConsumed;
        AlleTro.Bridge.addEventListener("ON_BILLING_SETUP_FINISHED");
        AlleTro.Bridge.OnBillingConnected += OnBillingConnected;
      
        AlleTro.Bridge.OnTransactionComplete += OnTransactionComplete;

        AlleTro.Bridge.SubscribeInAppPurchases();
        AlleTro.Bridge.loadStore();
        listnersAddedBilling = true;
    }


    void OnApplicationQuit(){
        GameData.SaveToDisk();
        ParsePush.UnsubscribeAsync("Test");
    }

    void OnApplicationPause(bool paused){
        if (paused) {
			GameData.SaveMissionsAttributes();
            SoundManager.Instance.PauseAllSounds();
            GameData.SaveToDisk();
            //Notifications
            if(isiOSorAndroid && NotificationsText != null){
                for (int i = 0; i < NotificationsTime.Length; i++)
                    AlleTro.Bridge.ScheduleNotification(NotificationsTime[i], NotificationsText[i], true, 1);
                //Free Boxes notification
                if(!ShopCharacter.instance.IsFreeBoxAvailable()){
                    int timeToReward = (int)new TimeSpan (ShopCharacter.instance.GetNextFreeBoxTime().Ticks - DateTime.UtcNow.Ticks).TotalSeconds;
                    int timeToReset = (int)new TimeSpan (ShopCharacter.instance.GetNextFreeBoxResetTime().Ticks - DateTime.UtcNow.Ticks).TotalSeconds;
                    if(ShopCharacter.instance.MaxFreeBoxes())
                        AlleTro.Bridge.ScheduleNotification(timeToReset, FreeGiftText, true, 1);                        
                    else
                        AlleTro.Bridge.ScheduleNotification(timeToReward < timeToReset ? timeToReward : timeToReset, FreeGiftText, true, 1);
                }
            }

            //Suspend a running game
            if (GameAttribute.gameAttribute != null && GUIController.instance != null) {
                if(!GameAttribute.gameAttribute.pause || GUIController.instance.IsResuming())
                    GUICallbacks.instance.OnClickGPSuspend();
            }

        }else {
            SoundManager.Instance.ResumeAllSounds();
            GUIController.instance.FreeBox();
            if(isiOSorAndroid){
                AlleTro.Bridge.CancelAllLocalNotifications();
                AlleTro.Bridge.ApplicationIconBadgeNumber(0);
            }
            
            if (GameAttribute.gameAttribute != null && GameAttribute.gameAttribute.suspended){
                GUICallbacks.instance.OnClickGPResumeSuspend();
            }
            OnApplicationDidBecameActive ();
        }
    }
    /// <summary>
    /// Shows the promotion after a delay, once the news panel is closed
    /// </summary>
    /// <returns>The promotion.</returns>
    private IEnumerator DelayedShowPromotion() {
        yield return new WaitForSeconds(5);
        while (GUIController.instance.IsPanelNews())
            yield return 0;
        ShowPromotion();
    }

    private bool checkPurchases = false;

    private void Update(){	

        //Show static ads periodically in the main menu
	    if(isiOSorAndroid && PatternSystem.instance.GetLoadingComplete() && !GameData.LoadTutorial() && GameAttribute.gameAttribute != null && !GameAttribute.gameAttribute.isPlaying  && GUIController.instance.IsPanelIni() && !GUIController.instance.IsPanelReward() && !GUIController.instance.IsPanelNews()){
			totalTime = totalTime + Time.deltaTime;
            if(totalTime >= TimeBetweenAds && GUIController.instance.IsPanelIni() && !GameController.instace.noAds){
                AlleTro.Bridge.showHZInterstitialAd("main-menu");
                AlleTro.Bridge.logEventGoogleAnalytics("Ads","Show Static","main-menu");//Google Analytics log event
                totalTime = 0;
            }
        }

        if (checkPurchases) {
            checkPendingPurchases();
            checkPurchases = false;
        }

        if (Input.GetKeyUp (KeyCode.Escape)) {
            if(!GUIController.instance.IsPanelPause() && !GUIController.instance.IsPanelConsumibles()){
                GUICallbacks.instance.OnClickGPPause();
            }
            Dialog dialog = Dialog.Create (Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_48"), Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_49"), Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_50"), Missions.instance.GetLanguageSource ().GetTermTranslation ("TEXTOS/TEXTO_51"));
            dialog.OnComplete += OnQuitDialogComplete;
        }
    }


    private void OnQuitDialogComplete(bool result){
        if(result){
            if(isiOSorAndroid){
                for (int i = 0; i < NotificationsTime.Length; i++)
                    AlleTro.Bridge.ScheduleNotification(NotificationsTime[i], NotificationsText[i], true, 1);
                //Free Boxes notification
                if(!ShopCharacter.instance.IsFreeBoxAvailable()){
                    int timeToReward = (int)new TimeSpan (ShopCharacter.instance.GetNextFreeBoxTime().Ticks - DateTime.UtcNow.Ticks).TotalSeconds;
                    int timeToReset = (int)new TimeSpan (ShopCharacter.instance.GetNextFreeBoxResetTime().Ticks - DateTime.UtcNow.Ticks).TotalSeconds;
                    if(ShopCharacter.instance.MaxFreeBoxes())
                        AlleTro.Bridge.ScheduleNotification(timeToReset, FreeGiftText, true, 1);                        
                    else
                        AlleTro.Bridge.ScheduleNotification(timeToReward < timeToReset ? timeToReward : timeToReset, FreeGiftText, true, 1);
                }
            }	
            Application.Quit ();
        }
    }

    private void OnApplicationDidEnterBackground(){}

    private void OnApplicationWillResignActive(){}

    private void OnApplicationDidBecomeActive(){}

    public static bool IsPlayerGameCenterAuthenticated(){
        return GameData.LoadPlayerConnected();
    }

    /// <summary>
    /// Called by the Bridge when the player is authenticated in game center
    /// </summary>
    public void OnGameCenterAuth(bool resultIsSucceeded) {
        if(!resultIsSucceeded)
            return;
        GameData.SavePlayerConnected(true);

        if(GameData.LoadShowingLeaderboard() == true) {
            GameData.SaveShowingLeaderboard(false);
            AlleTro.Bridge.showLeaderboard(LeaderboardId);
        }

        // Get High Score
        AlleTro.Bridge.loadCurrentPlayerScore(LeaderboardId);

        for (int i = 0 ; i < AchievementPoints.Length ; i++){
            if(GameData.LoadHighScore() >= AchievementPoints[i])
                AlleTro.Bridge.UnlockAchievement(Achievements[i]);
        }
    }
    
    public void OnScoreLoaded(bool resultIsSucceeded, int loadedScore) {
        if(resultIsSucceeded == true) {
            if(loadedScore > GameData.LoadHighScore()) {
                GameData.SaveHighScore(loadedScore);
                GUIController.instance.SetHighScore(GameData.LoadHighScore());
            }
            
            if(GameData.LoadHighScore() > 0 && GameData.LoadHighScore() > loadedScore)
                AlleTro.Bridge.reportScore(GameData.LoadHighScore(), LeaderboardId);
        }
    }

    private void OnPlayerDisconnected(){
        GameData.SavePlayerConnected (false);
    }

    private void OnTransactionComplete(string state, string productIdentifier, string error, bool isSuccess) {       
        if(isSuccess) {
            OnProcessingPurchasedProduct(productIdentifier);
            // we update a shop item to notice it was successfully bought
            OnTransactionFinished(true); 
        } else {
            // Purchase cancelled while buying from Save Me: restore the Save Me state
            if ((error == "ON_BILLING_SETUP_FINISHED" || error == "BILLINGHELPERR_USER_CANCELLED") &&  GameData.LoadBuyingNutsFromSaveMe() == true) {
                
                GameData.SaveBuyingNutsFromSaveMe(false);
                GameController.instace.ResetSaveMe();
            }else
            
            if(error == "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE") {                
                Dialog dialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_37"),Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_38"));
                dialog.OnComplete += OnCompleteMessage;
            } else if(error == "BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED") {
                Dialog dialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_40"),Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_41"));
                dialog.OnComplete += OnCompleteMessage;
            } else if(error == "BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE" || error == "BILLING_RESPONSE_RESULT_DEVELOPER_ERROR" || error == "BILLING_RESPONSE_RESULT_ERROR" || error == "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED") {
                Dialog dialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_35"),Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_36"));
                dialog.OnComplete += OnCompleteMessage;
            }
            
            ShopCharacter.instance.buying = false;
            OnTransactionFinished(false);

        }
      
    }

    private void OnProcessingPurchasedProduct(string packId) {

        for(int i = 0; i < ShopCharacter.Instance.players.Length; i++) {
            if(packId == ShopCharacter.Instance.players[i].productId) {
                ShopCharacter.instance.UnlockVehicle(i, true, true, true, true);
                ShopCharacter.instance.buying = false;
                return;
            }
        }

        for(int i = 0; i < ShopCharacter.Instance.skins.Length; i++) {
            if(packId == ShopCharacter.Instance.skins[i].productId) {
                ShopCharacter.instance.UnlockCharacter(i, true, true, true, true);
                ShopCharacter.instance.buying = false;
                return;
            }
        }

        foreach (string buyCoinId in ShopCharacter.Instance.buyCoinsIds) {
            if(buyCoinId == packId) {
                AlleTro.Bridge.Consume(packId);
                return;
            }
        }
		
        foreach (string buyBuckId in ShopCharacter.Instance.buyBucksIds) {
            if(buyBuckId == packId) {
                AlleTro.Bridge.Consume(packId);
                return;
            }
        }

        foreach (Purchases.Pack pack in ShopCharacter.Instance.Packs){
            if(pack.Id == packId){
                if(pack.IsConsumable)
                    AlleTro.Bridge.Consume(packId);
                else{
                    pack.OnPackBought(true);
                    ShopCharacter.instance.buying = false;
                    GUIController.Instance.ShowBanner();
                }
            }
        }
		
        switch(packId) {
	        case DoubleCoinsId:
	            ShopCharacter.instance.BuyCoinsx2();
	            ShopCharacter.instance.buying = false;
	            break;
	        case NoAdsId:
	            ShopCharacter.instance.BuyNoAds();
	            ShopCharacter.instance.buying = false;
	            break;
    	}
		   
    }

    public void OnProductConsumed(bool isSuccess, string productIdentifier, string error) {
        if(isSuccess) {
            OnProcessingConsumeProduct(productIdentifier);
        } else {
            if ((error == "ON_BILLING_SETUP_FINISHED" || error == "BILLINGHELPERR_USER_CANCELLED") && GameData.LoadBuyingNutsFromSaveMe() == true) {
                GameData.SaveBuyingNutsFromSaveMe(false);
                GameController.instace.ResetSaveMe();
            } else
            
            if (error == "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE") {
                Dialog dialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_37"),Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_38"));
                dialog.OnComplete += OnCompleteMessage;
            } else if(error == "BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED") {
                Dialog dialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_40"),Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_41"));
                dialog.OnComplete += OnCompleteMessage;
            } else if(error == "BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE" || error == "BILLING_RESPONSE_RESULT_DEVELOPER_ERROR" || error == "BILLING_RESPONSE_RESULT_ERROR" || error == "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED") {            
                Dialog dialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_35"),Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_36"));
                dialog.OnComplete += OnCompleteMessage;
            }
            
            ShopCharacter.instance.buying = false;
        }
    }

    private static void OnProcessingConsumeProduct(string packId) {
        foreach (string buyCoinsId in ShopCharacter.Instance.buyCoinsIds) {
            if(buyCoinsId == packId) {
                ShopCharacter.instance.BuyPackCoins(packId);
                ShopCharacter.instance.buying = false;
                return;
            }
        }


        foreach (string buyBucksIds in ShopCharacter.Instance.buyBucksIds) {
            if(buyBucksIds == packId) {
            	ShopCharacter.Instance.BuyPackBills(buyBucksIds);
                ShopCharacter.instance.buying = false;
                return;
			}
        }
        
        //Consumable packs
        foreach (Purchases.Pack pack in ShopCharacter.Instance.Packs){
            if(pack.Id == packId){
                pack.OnPackBought(true);
                ShopCharacter.instance.buying = false;
                GUIController.Instance.ShowBanner();
            }
        }
    }

    private void OnBillingConnected(bool isSuccess) {
        AlleTro.Bridge.OnBillingConnected -= OnBillingConnected;
        if(isSuccess) {
            AlleTro.Bridge.addEventListener("ON_RETRIEVE_PRODUC_FINISHED");
            AlleTro.Bridge.OnRetrieveProductFinished += OnRetriveProductsFinised;
            AlleTro.Bridge.RetrieveProducDetails();
        }
    }

    private void OnRetriveProductsFinised(bool isSuccess) {
        AlleTro.Bridge.OnRetrieveProductFinished -= OnRetriveProductsFinised;

        if(isSuccess) {
            UpdateStoreData();
            checkPurchases = true;
        } else {
            Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_42"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_43"));
        }
    }

    private static void UpdateStoreData() {
        foreach (string buyCoinId in ShopCharacter.Instance.buyCoinsIds) {
            if(AlleTro.Bridge.IsProductPurchased(buyCoinId)) {
                AlleTro.Bridge.Consume(buyCoinId);
            }
        }
        foreach (string buyBuckId in ShopCharacter.Instance.buyBucksIds) {
            if(AlleTro.Bridge.IsProductPurchased(buyBuckId)) {
                AlleTro.Bridge.Consume(buyBuckId);
            }
        }
    }

    private void checkPendingPurchases() {
        // coins x2
        if(AlleTro.Bridge.IsProductPurchased(DoubleCoinsId)) {
            if(GameData.LoadCoinsx2() == false) {
                ShopCharacter.instance.BuyCoinsx2();
            }
        } else {
            if(GameData.LoadCoinsx2() == true) {
                ShopCharacter.instance.RefundCoinsx2();
            }
        }

        if(AlleTro.Bridge.IsProductPurchased(NoAdsId)) {
            if(GameData.LoadNoAds() == false) {
                ShopCharacter.instance.BuyNoAds();
            }
        } else {
            if(GameData.LoadNoAds() == true) {
                ShopCharacter.instance.RefundNoAds();
            }
        }

        for(int i = 0; i < ShopCharacter.instance.players.Length; i++) {
            string productId = ShopCharacter.instance.players[i].productId;
            if(!string.IsNullOrEmpty(productId) && AlleTro.Bridge.IsProductPurchased(productId)) {
                if(GameData.LoadUnlockCar(i) == false) {
                    ShopCharacter.instance.UnlockVehicle(i, false, false, true, true);
                }
            } else {
                if(ShopCharacter.Instance.players[i].priceType == ShopCharacter.PriceType.RealMoney) {
                    if(GameData.LoadUnlockCar(i) == true && GameData.LoadUnlockCarBox(i) == false) {
                        ShopCharacter.instance.RefundCar(i);
                    }
                }
            }
        }


        for(int i = 0; i < ShopCharacter.instance.skins.Length; i++) {
            string productId = ShopCharacter.instance.skins[i].productId;
            if(!string.IsNullOrEmpty(productId) && AlleTro.Bridge.IsProductPurchased(productId)) {
                if(GameData.LoadUnlockSkin(i) == false) {
                    ShopCharacter.instance.UnlockCharacter(i, false, false, true, true);
                }
            } else {
                if(ShopCharacter.Instance.skins[i].priceType == ShopCharacter.PriceType.RealMoney) {
                    if(GameData.LoadUnlockSkin(i) == true && GameData.LoadUnlockSkinBox(i) == false) {
                        ShopCharacter.instance.RefundSkin(i);
                    }
                }
            }
        }

        foreach(Purchases.Pack pack in ShopCharacter.Instance.Packs) {
            if(AlleTro.Bridge.IsProductPurchased(pack.Id)) { // Esta comprado
                if(pack.IsConsumable || (!string.IsNullOrEmpty(pack.GameDataId) && !GameData.IsPackUnlocked (pack.GameDataId) )) { // No esta desbloqueado o es consumible
                    pack.OnPackRestored();
                }
            } else { // No esta comprado
                if(!string.IsNullOrEmpty(pack.GameDataId) && GameData.IsPackUnlocked (pack.GameDataId) ) { // Pero esta desbloqueado
                    pack.OnRefund();
                }
            }
        }
    }

    private void OnCompleteMessage(bool result) {
        if(GameData.LoadBuyingNutsFromSaveMe() == true) {
            GameData.SaveBuyingNutsFromSaveMe(false);
            GameController.instace.ResetSaveMe();
       }
    }

    public static string GetPlayerId(int nplayer){
        return ShopCharacter.Instance.players [nplayer].productId;
    }
 
    public static string GetSkinId(int nskin){
        return ShopCharacter.Instance.skins [nskin].productId;
    }
 
    public static int GetPlayerIndex(string playerId){
        for (int i = 0 ; i < ShopCharacter.Instance.players.Length ; i++) {
            if (playerId == ShopCharacter.Instance.players [i].productId) 
                return i;
        }
        return -1;
    }

    public static int GetSkinIndex(string skinId){
        for (int i = 0 ; i < ShopCharacter.Instance.skins.Length ; i++) {
            if (skinId == ShopCharacter.Instance.skins [i].productId) 
                return i;
        }
        return -1;
    }

    // ADMOB
    private void HandleOnAdLoaded(object sender, EventArgs args)
    {
        if(isiOSorAndroid){
            if(PatternSystem.Instance.GetLoadingComplete()) {
                showAdMobPremium();
           } else {
                GUIController.Instance.OnLoadScreenDisappeared += showAdMobPremium;
            }
        }
    }
    
    private void HandleOnAdFailedLoaded(object sender, AdFailedToLoadEventArgs args)
    {
        if(PatternSystem.Instance.GetLoadingComplete()) {
            ShowPromotion();
        } else {
            GUIController.Instance.OnLoadScreenDisappeared += ShowPromotion;
        }
        admobAds.destroyAdMobAd();
        admobAds.OnAdClosed -= HandleOnAdClosed;
        admobAds.OnAdFailedToLoad -= HandleOnAdFailedLoaded;
        admobAds.OnAdLoaded -= HandleOnAdLoaded;
        admobAds.OnAdOpening -= HandleOnAdOpened;
    }
    
    private void HandleOnAdOpened(object sender, EventArgs args)
    {
        SoundManager.Instance.PauseAllSounds();
    }
    
    private void HandleOnAdClosed(object sender, EventArgs args)
    {
        firstAd = false;
        SoundManager.Instance.ResumeAllSounds();
        playerConnectionAttemps = GameData.LoadPlayerConnectionAttemps();
        if(GameData.LoadPlayerConnected() || playerConnectionAttemps < maxConnectionAttemps)
        {
            playerConnectionAttemps++;            
            GameData.SavePlayerConnectionAttemps(playerConnectionAttemps);
            AlleTro.Bridge.initGameCenterManager();
        }
        admobAds.destroyAdMobAd();
        admobAds.OnAdClosed -= HandleOnAdClosed;
        admobAds.OnAdFailedToLoad -= HandleOnAdFailedLoaded;
        admobAds.OnAdLoaded -= HandleOnAdLoaded;
        admobAds.OnAdOpening -= HandleOnAdOpened;
    }
    
    /// <summary>
    /// Shows the AdMob ad after a delay, once the news panel is closed.
    /// </summary>
    private IEnumerator delayedPremiumAd() {
        yield return new WaitForSeconds(5);
        while (GUIController.Instance.IsPanelNews())
            yield return 0;
        showAdMobPremium();
    }


    
    private void showAdMobPremium() {
        admobAds.showAdmobAd();
    }

    public static void ResetAdvertisingTimer() {
        totalTime = 0f;
    }

    /// <summary>
    /// Updates the add races.
    /// </summary>
    public static void UpdateAddRaces(){
	    addRaces ++;
	}

    /// <summary>
    /// Raset add races.
    /// </summary>
    public static void RasetAddRaces(){
        addRaces = 0;
    }

    public static int GetAddRaces(){
	    return addRaces;
	}

    private void ShowPromotion(){
        if(isiOSorAndroid){
            if(!GameData.LoadTutorial() && !GameData.LoadNoAds()){
                AlleTro.Bridge.showHZInterstitialAd("main-menu");
                AlleTro.Bridge.logEventGoogleAnalytics("Ads","Show Static", "main-menu"); //Google Analytics log event
                totalTime = 0;
            }
        }
    }
    
///INTERSTITIAL ADS LISTENER
    /// <summary>
    /// Listens to every state of the interstitial ads: pauses sounds and disables the mail button on Android
    /// while the ad is shown, resumes sounds and fetches again when it is hidden, and starts the game center
    /// connection after the first ad or when no ad is available.
    /// </summary>
    private void InterstitialAdDisplayListener(string state, string tag){
        
        if(state.Equals("show"))
        {
            SoundManager.Instance.PauseAllSounds();
            
            if(Application.platform == RuntimePlatform.Android)
                GUIController.instance.DisableMailBtt();

        }else if(state.Equals("hide"))
        {   
            // First ad: start the game center
            if(firstAd) {
                AlleTro.Bridge.initGameCenterManager();
            }
            firstAd = false;
            
            SoundManager.Instance.ResumeAllSounds();
            
            if(Application.platform == RuntimePlatform.Android)
                StartCoroutine("EnableMailBtt");
            
            AlleTro.Bridge.fetchHZInterstitialAd(tag);
        }else if(state.Equals("failed"))
        {
            // No ad available, start the game center from here
            if (!AlleTro.Bridge.IsPlayerConnected) {
                AlleTro.Bridge.initGameCenterManager();
            }
        }
    }
    
/// <summary>
/// Equivalent for video ads
/// </summary>
    /// <param name="state">State.</param>
    /// <param name="tag">Tag.</param>
    private void VideoAdDisplayListener(string state, string tag){
        
        if(state.Equals("show"))
        {
            SoundManager.Instance.PauseAllSounds();
            
            if(Application.platform == RuntimePlatform.Android)
                GUIController.instance.DisableMailBtt();
            
        }else if(state.Equals("hide"))
        {   
            SoundManager.Instance.ResumeAllSounds();
            if(Application.platform == RuntimePlatform.Android)
                StartCoroutine("EnableMailBtt");
            
            AlleTro.Bridge.fetchHZVideoAd(tag);
        }else if(state.Equals("failed"))
        {
            if (!AlleTro.Bridge.IsPlayerConnected) {
                AlleTro.Bridge.initGameCenterManager();
            }
        }
    }
    
    private void IncentivizedAdDisplayListener(string state, string tag){

        if(state.Equals("show")) {
            SoundManager.Instance.PauseAllSounds();
        } else if(state.Equals("hide")) {
            SoundManager.Instance.ResumeAllSounds();
            AlleTro.Bridge.fetchHZIncentivizedAd(tag);
		} else if(state.Equals("failed")) {
			Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_27"),Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_28"));
        } else if(state.Equals("incentivized_result_complete")) { // Si se han visto los 30 segundos
            
            if(GUIController.instance.IsPanelSaveMe()) { // Si aparece en "Save Me"
                GUICallbacks.instance.OnGPSaveMeVideoComplete();
            } else if(GUIController.instance.IsPanelIni()) {   // Si aparece en el menu inicial
                ShopCharacter.instance.UseFreeBox();
            } else {   // Si aparece en cualquier otro menu
                SoundManager.Instance.Play("BuyClick");
                ShopCharacter.instance.AddCoins(ShopCharacter.instance.freeCoins, "FreeCoins");
            }
        } else if (state.Equals("incentivized_result_incomplete")) { // Si no se han visto los 30 segundos
            if(GUIController.instance.IsPanelSaveMe()) { // Si aparece en "Save Me"
                GameController.instace.ResetSaveMe();
            }
        }
    }
    public static bool FirstTimeNewVersion(){
        return bundleVersion != GameData.LoadBundleVersion() && GameData.LoadBundleVersion() != string.Empty;
    }
    
    public static void UpdateToNewVersion(){
        GameData.SaveBundleVersion(bundleVersion);
    }

    /// <summary>
    /// Enables the mail button again on the next frame
    /// </summary>
    private IEnumerator EnableMailBtt(){
        yield return 0;
        GUIController.instance.EnableMailBtt();
    }              
}
