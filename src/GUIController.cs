/*
 * Builds and drives the game's NGUI interface from one scene component. Awake registers the static
 * instance and resets the screen state, and Start caches anchors, colours and camera positions,
 * fills the shop labels and starts the loading and cross-promotion coroutines. Update counts time
 * toward opening the news panel once pattern loading completes. While a run is playing, it
 * refreshes the score, currency, power-up and consumable HUD no faster than every 0.01 seconds of
 * game time. The box, mission and info-screen updates run on every frame whatever the game state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using I2.Loc;
using AlleTro;

public partial class GUIController : MonoBehaviour
{
	[SpaceAttribute(10,order=0)]
	[HeaderAttribute("IOS - ANDROID",order=1)]
	public const string crossParse 										= "CrossAndroid";
	[SpaceAttribute(30)]
	public const string textBuy											= "BUY";
	[HeaderAttribute("Cameras",order=1)]
	[SpaceAttribute(10,order=0)]
	public GameObject cameraScore; 
	public GameObject cameraShop;
	public GameObject cameraItemBox;
	public GameObject cameraGUI;
	public GameObject cameraGUI3D;
	/// <summary>
	/// Read in Start from the shop camera right after it is deactivated, so it holds the camera's
	/// scene position before any code at runtime moves it.
	/// </summary>
	private Vector3 cameraShopIniPos;
	
	[HeaderAttribute("Panels",order=1)]
	[SpaceAttribute(10,order=0)]
	public GameObject panelLoad;
	public GameObject panelIni;
	public GameObject panelPlayer;
	public GameObject panelMission;
	public GameObject panelShop;
	public GameObject panelPlay;
	public GameObject panelSaveMe;
	public GameObject panelPause;
	public GameObject panelScore;
	public GameObject panelOptions;
	public GameObject panelReward;
	public GameObject panelInfoMission;
	public GameObject panelInfoRecord;
	public GameObject panelNews;
	public GameObject panelDialog;
	
	
	[HeaderAttribute("Panel Load",order=1)]	
	[SpaceAttribute(10,order=0)]
	public UISlider loadingBar;	
	[SpaceAttribute(10,order=0)]
	[HeaderAttribute("Panel Ini",order=1)]	
	public GameObject mailButton;
	public UIButton freeBoxButton;
	public UILabel freeBoxFirstText;
	public UILabel freeBoxText;
	public UILabel playLabel;
	public TextMesh highscore3D;
	public TextMesh highscore3D_back;
	[SpaceAttribute(10,order=0)]
	public GameObject facebookButton;
	public UILabel facebookRw;
	public GameObject twitterButton;
	public UILabel twitterRw;
	public GameObject googlePlusButton;
	public UILabel googlePlusRw;
	
	private bool animIniDone;

	[SpaceAttribute(10,order=0)]	
	[HeaderAttribute("Panel Player",order=1)]	
	public GameObject panelSkin;	
	public GameObject panelCar;
	public GameObject panelUpgrades;
	public GameObject carSpark;
	public GameObject skinSpark;
	public GameObject upgradeSpark;

	[HeaderAttribute("Panel Mission",order=1)]
	[SpaceAttribute(10,order=0)]
	public GameObject panelMissionGP;
	public GameObject panelMissionDaily;
	public GameObject panelMissionCollect;
	[SpaceAttribute(10,order=0)]
	public UISprite[] alertMission;
	public GameObject gpSpark;
	public GameObject dailySpark;
	public GameObject weeklySpark;	
	
	[HeaderAttribute("Missions Collect",order=1)]	
	[SpaceAttribute(10,order=0)]
	public UILabel timeCL;
	public UISprite[] arrowCL;
	public string arrowCLgray;
	public string arrowCLgreen;
	public UISprite[] doneCL;
	public UISprite[] completeCL;
	public UISprite[] incompleteCL;
	public UILabel[] amountCL;
	/// <summary>
	/// Copied in Awake from the first amountCL label, so amountCL must have at least one element or
	/// Awake throws IndexOutOfRangeException.
	/// </summary>
	private Color amountCLcolor;
	public UISprite[] iconCL;
	public UISprite[] rewardCL;
	public UILabel[] amountRewardCL;
	public UISprite titleIconCL;
	public UILabel titleTextCL;
	public UILabel titleText2CL;
	public UILabel titleDescCL;
	public UILabel[] indCL;
	public UISprite[] rayosCL;
	public GameObject titleIconCL_3D;
	public UISprite titleIconCL_Back;
	public GameObject[] rewardCL_3D;
	public UISprite[] rewardCL_Back;

	[SpaceAttribute(10,order=0)]
	[HeaderAttribute("Missions Daily Main Menu",order=1)]	
	public UILabel symbolDMLabel1;
	public UILabel symbolDMLabel2;
	public UILabel symbolDMLabel3;
	public UILabel symbolDMLabel4;
	[SpaceAttribute(10,order=0)]
	public UISprite symbolDMComplete1;
	public UISprite symbolDMComplete2;
	public UISprite symbolDMComplete3;
	public UISprite symbolDMComplete4;
	[SpaceAttribute(10,order=0)]
	public Transform titleParentDM;
	public UILabel titleDMText;
	public Transform daysParentDM;
	public UILabel timeDM;
	[SpaceAttribute(10,order=0)]
	public UILabel[] dayDM;
	public UILabel[] rewardDM;
	public UISprite[] iconDM;
	public UISprite[] completeDM;
	public UISprite[] currentDM;
	public UISprite[] doneDM;
	public GameObject rewardDM1;
	public UISprite rewardDM1_Back;
	public GameObject rewardDM2;
	public UISprite rewardDM2_Back;
	
	[SpaceAttribute(10,order=0)]
	[HeaderAttribute("Missions Daily Pause",order=1)]	
	public UILabel titleDM2Text;
	
	[SpaceAttribute(10,order=0)]
	public UILabel symbolDM2Label1;
	public UILabel symbolDM2Label2;
	public UILabel symbolDM2Label3;
	public UILabel symbolDM2Label4;
	[SpaceAttribute(10,order=0)]
	public UISprite symbolDM2Complete1;
	public UISprite symbolDM2Complete2;
	public UISprite symbolDM2Complete3;
	public UISprite symbolDM2Complete4;
	[SpaceAttribute(10,order=0)]
	public UILabel timeDM2;
	
	[SpaceAttribute(10,order=0)]	
	public UILabel amountDMpause;	
	public UISprite rewardDMpause;	
	public string spriteRewardName1;
	public string spriteRewardName2;
	public GameObject reward3D;
	public GameObject reward23D;
	
	[SpaceAttribute(10,order=0)]
	[HeaderAttribute("Missions GP Main Menu",order=1)]
	//Mini misiones
	public UIButton[] buyMissionButtons;
	public UISprite[] buyMissionIconsMM;
	public UILabel[] buyMissionPrices;
	public UILabel[] buyMissionLabelsMM;
	public UISlider progressBarMissionsMM;
	public UISprite[] arrowMissionsMM;
	public UILabel[] numberArrowMissionsMM;
	public UISprite[] completeMissionsMM;
	public UILabel rewardMissionsMM;
	public UISprite[] backMissionMM;
	public UISprite missionTitleMM;
	public UILabel missionTitleTextMM;
	public UILabel missionTitleText2MM;
	public UISprite[] missionStarsMM;

	[SpaceAttribute(10,order=0)]	
	public string arrowCompleteSprite;
	public string arrowIncompleteSprite;
	
	[SpaceAttribute(10,order=0)]
	[HeaderAttribute("Missions GP Pause",order=1)]	
	public UILabel[] missionLabelsGP;	
	public UISlider progressBarMissionsGP;
	public UISprite[] arrowMissionsGP;
	public UILabel[] numberArrowMissionsGP;
	public UISprite[] completeMissionsGP;
	public UISprite[] uncompleteMissionsGP;
	public UILabel rewardMissionsGP;
	public UISprite[] backMissionGP;
	public UILabel missionTitleTextGP;
	public UILabel missionTitleText2GP;
	
	[SpaceAttribute(10,order=0)]
	[HeaderAttribute("Panel Shop",order=1)]
	//Panels
	public GameObject panelCoins;
	public GameObject panelBills;
	public GameObject panelBuyConsum;
	public GameObject panelBuyBox;
	public GameObject panelBuyBoxInfo;
	[SpaceAttribute(10,order=0)]
	//Sparklings
	public GameObject consumSpark;
	public GameObject boxSpark;
	public GameObject coinSpark;
	public GameObject billSpark;
	public GameObject impulseSpark;
	public GameObject shieldSpark;	
	public GameObject fullmultSpark;
	[SpaceAttribute(10,order=0)]	
	[HeaderAttribute("Panel Buy Box Info",order=1)]		
	public GameObject boxInfoReward13D;
	public GameObject boxInfoReward13D_2;
	public GameObject boxInfoReward13D_3;
	public GameObject boxInfoReward13D_4;
	public UISprite boxInfoReward1Back;
	public GameObject boxInfoReward23D;
	public UISprite boxInfoReward2Back;
	public GameObject boxInfoReward33D;
	public UISprite boxInfoReward3Back;
	public GameObject boxInfoReward43D;
	public GameObject boxInfoReward43D_2;
	public UISprite boxInfoReward4Back;
	[SpaceAttribute(10,order=0)]	
	//Botones
	public UILabel[] buyCoinsPrice;
	public UILabel[] buyCoinsAmount;
	public UILabel[] buyBillsPrice;
	public UILabel[] buyBillsAmount;
	public GameObject[] buyCoinsButtons;
	public GameObject[] buyBillsButtons;
	public TweenScale coinsShopTitle;
	public TweenScale coinsShopTitleText;
	public TweenScale bucksShopTitle;
	public TweenScale bucksShopTitleText;
	[SpaceAttribute(10,order=0)]
	//Consumibles
	public UILabel impulsePrice;
	public UILabel impulseAmount;
	public UISprite impulseCoinPrice;
	public UISprite impulseBillPrice;
	public UILabel shieldPrice;
	public UILabel shieldAmount;
	public UISprite shieldCoinPrice;
	public UISprite shieldBillPrice;
	public UILabel fullMultiplyPrice;
	public UILabel fullMultiplyAmount;
	public UISprite fullMultiplyCoinPrice;
	public UISprite fullMultiplyBillPrice;
	[SpaceAttribute(10,order=0)]
	//Box
	
	public UILabel boxPrice;
	public UISprite boxCoinPrice;
	public UISprite boxBillPrice;
	public UITexture boxBack;
	public UISprite boxTitle;
	public UILabel boxTitleText;
	[SpaceAttribute(10,order=0)]
	//3D
	public GameObject box3D;
	[SpaceAttribute(10,order=0)]
	//Botones
	public UIButton buySkinBtt;
	public UIButton buyCarBtt;
	public UIButton buyUpgradeBtt;
	[SpaceAttribute(10,order=0)]
	public UIButton buyMissionGpBtt;
	public UIButton buyMissionDailyBtt;
	public UIButton buyMissionCollectBtt;
	[SpaceAttribute(10,order=0)]
	public UIButton buyCoinsBtt;
	public UIButton buyBillsBtt;
	public UIButton buyConsumBtt;
	public UIButton buyBoxBtt;
	
	[HeaderAttribute("Panel Options",order=1)]
	[SpaceAttribute(10,order=0)]
	public GameObject soundBttMM;
	public GameObject restoreButton;	
	public GameObject restoreLabel;
	
	public GameObject soundOptions;
	public GameObject rankingOptions;
	public GameObject rateUsOptions;
	public GameObject restoreOptions;
	
	public GameObject leaderboardText;
	
	private float openOptionsTime = -1f;



	[HeaderAttribute("Panel Play",order=1)]
	[SpaceAttribute(10,order=0)]
	public UIButton pauseBtt;
	public UILabel x2score;
	public UILabel score;
	public UILabel coins;
	public UILabel bills;
	public UILabel collects;
	public GameObject billIconSpark;
	public GameObject collectIconSpark;
	public UISprite powerUpImpulse;
	public UILabel powerUpImpulseAmount;
	public UISprite powerUpShield;
	public UILabel powerUpShieldAmount;
	/// <summary>
	/// Built once in Start from the impulse icon's top and bottom anchors; powerUpBottomAnchor
	/// takes the shield icon's anchors the same way.
	/// </summary>
	private PowerUpAnchor powerUpTopAnchor;
	private PowerUpAnchor powerUpBottomAnchor;
	[SpaceAttribute(10,order=0)]
	public UISprite coinIcon;
	public UISprite billIcon;
	public UISprite collectIcon;
	[SpaceAttribute(10,order=0)]
	//Tutorial Boost
	public GameObject tutorial;
	public UISprite tutorialBack;
	public UILabel tutorialText;
	[SpaceAttribute(10,order=0)]

	//Reward
	public UISprite missionRewardHub;
	public UISprite missionRewardDM;
	public UISprite missionRewardM;
	public UISprite missionRewardCL;

	
	//Daily missions HUD
	public UISprite dailyMissionHub;
	public UILabel dailyMissionHubText1;
	public UISprite dailyMissionHubDone1;
	public UILabel dailyMissionHubText2;
	public UISprite dailyMissionHubDone2;
	public UILabel dailyMissionHubText3;
	public UISprite dailyMissionHubDone3;
	public UILabel dailyMissionHubText4;
	public UISprite dailyMissionHubDone4;
	private UISprite showingHud;
	private float hubTime;
	private int hubMaxAnchorLeft 						= -700;
	private int hubMinAnchorLeft						= 100;
	private int hubDeltaAnchor 							= 20;
	private int hubWidthAnchor;
	public GameObject rewardHubSpark;
	public GameObject dailyHubSpark;

	[SpaceAttribute(10,order=0)]
	public GameObject panelConsumibles;
	public UILabel consTotalCoins;
	public GameObject showConsumibles;
	public UIButton showConsumiblesBtt;
	public UILabel showConsumiblesLabel;
	public float showConsumiblesDuration 				= 5f;
	private float showConsumiblesTime;
	//Consumibles HUD
	[SpaceAttribute(10,order=0)]
	public UIButton useConsumibleBtt1;
	public UILabel consumibleUsed1;
	public UILabel consumiblePrice1;
	public UILabel consumibleOwned1;
	public UISprite consumibleOwnedBack1;
	public UIButton useConsumibleBtt2;
	public UILabel consumibleUsed2;
	public UILabel consumiblePrice2;
	public UILabel consumibleOwned2;
	public UISprite consumibleOwnedBack2;
	public UIButton useConsumibleBtt3;
	public UILabel consumibleUsed3;
	public UILabel consumiblePrice3;
	public UILabel consumibleOwned3;
	public UISprite consumibleOwnedBack3;
	public UISprite[] consumibleBackgrounds;
	public GUIRotation[] consumibleUsedEffect1;
	public GUIRotation[] consumibleUsedEffect2;
	public GUIRotation[] consumibleUsedEffect3;
	
	public Color consumibleNormalColor;
	public Color consumibleUsedColor;
	public Color consumiblesOwnedColor;
	public Color noMoreConsumiblesOwnedColor;
	
	public string useSpriteName;
	public string buySpriteName;
	
	[SpaceAttribute(10,order=0)]
	public UISlider itemBar1;
	public UISprite itemForeground1;
	public UISprite itemBackground1;
	public UISprite itemIcon1;
	public UISprite itemIconMultiplier1;
	public UISlider itemBar2;
	public UISprite itemForeground2;
	public UISprite itemBackground2;
	public UISprite itemIcon2;
	public UISprite itemIconMultiplier2;
	public UISlider itemBar3;
	public UISprite itemForeground3;
	public UISprite itemBackground3;
	public UISprite itemIcon3;
	public UISprite itemIconMultiplier3;
	public string nitroIconName;
	public string magnetIconName;
	public string multScoreIconName;
	public string impulseIconName;
	public string shieldIconName;
	public string multCoinIconName;	
	public  MultiplierIconName[] multValueIconName;
    public GameObject icon1Spark;
    public GameObject icon2Spark;
    public GameObject icon3Spark;
    public Texture2D sparkShield;
    public Texture2D sparkImpulse;
    public Texture2D sparkNitro;
    public Texture2D sparkMagnet;
    public Texture2D sparkScoreMult;
    public Texture2D sparkCoinMult;
	
	[SpaceAttribute(10,order=0)]
	public Color32 nitroColorFore;
	public Color32 nitroColorBack;
	public Color32 magnetColorFore;
	public Color32 magnetColorBack;
	public Color32 multScoreColorFore;	
	public Color32 multScoreColorBack;
	public Color32 impulseColorFore;
	public Color32 impulseColorBack;
	public Color32 shieldColorFore;
	public Color32 shieldColorBack;
	/// <summary>
	/// Cached in Start from the highScore label's scene colour, so it can be put back after
	/// newHighScoreColor has been applied.
	/// </summary>
	private Color32 defHighScoreColor;
	public Color32 newHighScoreColor;
	public Color32 scoreAddColor;
	public Color32 coinsAddColor;

	[SpaceAttribute(10,order=0)]
	public UILabel textAdd;
	private float textAddTime;
	private string nextTextAdd 							= string.Empty;
	private bool textAdding;
	/// <summary>
	/// Start copies textAdd's absolute top and bottom anchor offsets here, keeping the label's
	/// starting position after its anchors are changed.
	/// </summary>
	private int textAddIniTop;
	private int textAddIniBottom;
	/// <summary>
	/// Alpha of textAdd's colour as set in the scene, read once in Start.
	/// </summary>
	private float textAddAlpha;
	private float scCountDown;
	private float incAlpha;
	private bool nextTextAddCoins;
	
	[SpaceAttribute(10,order=0)]
	private bool nitroEnable;
	private float nitroTime;
	private bool magnetEnable;
	private float magnetTime;
	private bool multScoreEnable;
	private float multScoreTime;
	private bool multCoinEnable;
	private float multCoinTime;
	private bool impulseEnable;
	private float impulseTime;
	private bool shieldEnable;
	private float shieldTime;
	
	private UISlider nitroBar;
	private UISlider magnetBar;
	private UISlider multScoreBar;
	private UISlider impulseBar;
	private UISlider shieldBar;
	private UISlider multCoinBar;
	
	private UISprite nitroForeground;
	private UISprite magnetForeground;
	private UISprite multScoreForeground;
	private UISprite impulseForeground;
	private UISprite shieldForeground;
	private UISprite multCoinForeground;

	private UISprite nitroBackground;
	private UISprite magnetBackground;
	private UISprite multScoreBackground;
	private UISprite impulseBackground;
	private UISprite shieldBackground;
	private UISprite multCoinBackground;

	private UISprite nitroIcon;
	private UISprite magnetIcon;
	private UISprite multScoreIcon;
	private UISprite impulseIcon;
	private UISprite shieldIcon;
	private UISprite multCoinIcon;
	
	private UISprite nitroMultIcon;
	private UISprite magnetMultIcon;
	private UISprite scoreMultValueIcon;	
	private UISprite impulseMultIcon;
	private UISprite shieldMultIcon;
	private UISprite coinMultValueIcon;

	[SpaceAttribute(10,order=0)]	
	private float x2ColorTime;
	
	[HeaderAttribute("Panel Save Me",order=1)]	
	[SpaceAttribute(10,order=0)]
	public UISprite saveMeCountDown;
	public UILabel saveMeTotalBills;
	public UILabel saveMeCostBills;
	public UILabel saveMeVideoCostBills;
	public UILabel saveMeHighscore;
	public UIButton saveMeVideo;
	public UIWidget saveMeBucksButtons;
	
	[HeaderAttribute("Panel Pause",order=1)]
	[SpaceAttribute(10,order=0)]
	public GameObject soundBttGP;
	private string resumeText;
	private float resumeTime;
	private bool resuming;
	private float countDown;
	
	[SpaceAttribute(10,order=0)]
	[HeaderAttribute("Panel Score",order=1)]
	
	public UILabel highScore;
	public UILabel finalScore;
	public UILabel finalCoins;
	public UILabel finalBills;
	
	//Ofertas
	public GameObject[] banners;
	public GameObject[] bannersBtt;
	public UILabel[] bannerPrice;
	public UILabel[] banner1Amounts;
	public UILabel[] starterPackAmounts;
	
	[SpaceAttribute(10,order=0)]
	// Record skin 3D
	public GameObject skinScore3D;

	[SpaceAttribute(10,order=0)]	
	[SpaceAttribute(10,order=0)]
	[HeaderAttribute("Panel Reward",order=1)]	
	public UILabel textBoxItem;
	public UILabel textBoxOpen;
	public UILabel textBoxClose;
	public UILabel textRewardClItem;
	public UILabel textRewardClDesc;
	public UILabel textRewardClNum;
	public GameObject box;
	public GameObject boxInfoButton;
	public GameObject boxParticles;
	public GameObject boxInParticles;
	public GameObject boxItemBack;
	public GameObject boxItemBack2;
	public GameObject boxImpulse;
	public GameObject boxShield;
	public GameObject boxFullMultiply;
	public GameObject boxCoin;
	public GameObject boxBill;
	public GameObject boxPackCoin;
	public GameObject boxPackBill;
	public GameObject[] boxCar;
	public GameObject[] boxSkin;
	private float boxOpenTime;
	private float boxOpenWaitItem						= 1f;
	private float boxOpenWaitSound						= 0f;
	private float boxOpenWaitSoundItem					= 1.15f;
	private float boxEndWait							= 12f;
	private bool boxOpenSoundDone;
	private bool boxOpenSoundItemDone;
	private bool boxOpened;
	private bool boxEnded;
	private bool boxItemsGiven;
		
	[SpaceAttribute(10,order=0)]	
	[HeaderAttribute("Panel Info Mission",order=1)]	
	public UILabel[] infoMissionLabels;	
	public UISlider progressBarInfoMissions;
	public UISprite[] arrowInfoMissions;
	public UILabel[] numberArrowInfoMissions;
	public UISprite[] completeInfoMissions;
	public UISprite[] uncompleteInfoMissions;
	public UILabel rewardInfoMissions;
	public UISprite[] backInfoMission;
	public UILabel infoMissionTitleText;
	public UILabel infoMissionTitleText2;
	private float changeInfoMissionGroupTime;
	private bool closingPanelInfoMission;
	
		
	[SpaceAttribute(10,order=0)]
	[HeaderAttribute("Panel Info Record",order=1)]	
	public GameObject skinRecord3D;
	public UISprite skinRecordBack;
	public UILabel recordLb;
		
	/// <summary>
	/// Update adds Time.deltaTime here only after PatternSystem reports loading complete. Update
	/// never resets it, so once it passes waitNews, OpenPanelNews is called on every frame where
	/// IsPanelIni returns true.
	/// </summary>
	private float timeNews;
	[SpaceAttribute(10,order=0)]
	[HeaderAttribute("Panel News",order=1)]	
	private float waitNews								= 3f;
	
	[HeaderAttribute("Panel Dialog",order=1)]	
	[SpaceAttribute(10,order=0)]
	public UILabel dialogTitle;
	public UILabel dialogMessage;
	public UILabel dialogYes;
	public UILabel dialogNo;
	/// <summary>
	/// Start caches the absolute left and right anchor offsets of the UISprite on the dialogYes
	/// label's parent widget.
	/// </summary>
	private int dialogYesAnchorLeft;
	private int dialogYesAnchorRight;
	
	[SpaceAttribute(10,order=0)]
	[HeaderAttribute("Panel Wait Buying",order=1)]
	public GUIWait guiWait;

	[HeaderAttribute("Miscelaneus",order=1)]	
	[SpaceAttribute(10,order=0)]
	//Monedas y Billetes
	public UILabel[] totalCoins;
	public UILabel[] totalBills;

	[SpaceAttribute(10,order=0)]
	[HeaderAttribute("Animations",order=1)]
	public GameObject countDownAnim;
	public GameObject goAnim;

	[SpaceAttribute(10,order=0)]
	[HeaderAttribute("Parse",order=1)]
	//Cross Promotion
	public UISprite crossPromotion;
	public UITexture iconCrossPromotionUp;
	public UITexture iconCrossPromotionDown;
	/// <summary>
	/// Created empty along with the object, so these lists already exist before Start launches
	/// DownloadCrossPromotion.
	/// </summary>
	private List<Texture2D> iconsCrossPromotion 		= new List<Texture2D>();
	private List<string> urlsCrossPromotion 			= new List<string>();
	private List<string> namesCrossPromotion 			= new List<string>();
	private bool changeCrossPromotion 					= true;
	
	//Blurs
	private UnityStandardAssets.ImageEffects.Blur blurNGUI;
	private UnityStandardAssets.ImageEffects.Blur blurNGUI3D;

	/// <summary>
	/// Time.time of the last HUD refresh in Update, used to limit how often the playing-state
	/// labels and bars are rebuilt.
	/// </summary>
	private float updateTime;
	private bool showRecordLabel;
	/// <summary>
	/// Assigned in Awake; if more than one GUIController wakes, the last one to run Awake is the
	/// one kept here.
	/// </summary>
	public static GUIController instance;

	[SpaceAttribute(30)]
	public string downBarNormalButtonSpriteName			= "button_dawn_bar";
	public string downBarActiveButtonSpriteName			= "button_dawn_bar_active";
	private string ownText;
	
	/// <summary>
	/// Starts with an empty handler, so raising the event never meets a null delegate even when
	/// nothing has subscribed.
	/// </summary>
	public event LoadScreenDisappearedEventHandler OnLoadScreenDisappeared = delegate{};

	public bool ShowRecordLabel
	{
	    get { return showRecordLabel; }
	    set { showRecordLabel = value; }
	}
	/// <summary>
	/// Returns null until Awake has run on a GUIController in the scene.
	/// </summary>
	public static GUIController Instance
	{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// Runs before Start, so instance is set and the countdown and go animations are hidden before
	/// any Start method in the scene runs.
	/// </summary>
	void Awake()
	{
		instance						= this;
		// Called unconditionally, so the restore button, restore label and leaderboard text start
		// hidden; only a later call to EnableiOSGUI shows them again.
		EnableAndroidGUI();
		DisableTweens();
		ShowAll();
		countDownAnim.SetActive(false);
		goAnim.SetActive(false);
		// Indexing element 0 throws if amountCL is empty in the inspector, which would stop the
		// rest of Awake.
		amountCLcolor = amountCL[0].color;
	}
	
	// Use this for initialization
	void Start () 
	{
		// The Install event is decided before DisableFirstTimeUseBehaviourIfNecessary runs, while
		// the label on the next event reads IsFirstLoad again after that call.
		if (GameData.IsFirstLoad())
			Bridge.logEventGoogleAnalytics("Install", "_", "_");

		GameData.DisableFirstTimeUseBehaviourIfNecessary();
		// The label is "Start_ftue" when IsFirstLoad is true at this point, otherwise plain
		// "Start".
		Bridge.logEventGoogleAnalytics("LoadScreen", "Start", "Start" + (GameData.IsFirstLoad() ? "_ftue" : string.Empty));
		Bridge.logScreenGoogleAnalytics("LoadScreen");
		
		// All three cameras are turned off at startup. Reading cameraShop's transform afterwards
		// still works because an inactive object keeps its position.
		cameraScore.SetActive(false);
		cameraShop.SetActive(false);
		cameraItemBox.SetActive(false);
		cameraShopIniPos				= cameraShop.transform.position;

		//Blurs
		blurNGUI						= cameraGUI.GetComponent<UnityStandardAssets.ImageEffects.Blur>();
		blurNGUI3D						= cameraGUI3D.GetComponent<UnityStandardAssets.ImageEffects.Blur>();
		DisableBlur();

		//UISprite.leftAnchor y UISprite.rightAnchor
		dialogYesAnchorLeft = dialogYes.parent.GetComponent<UISprite>().leftAnchor.absolute;
		dialogYesAnchorRight = dialogYes.parent.GetComponent<UISprite>().rightAnchor.absolute;
		
		//Monedas y Billetes
		SetTotalCoins(GameData.LoadCoin());
		SetTotalBills(GameData.LoadBill());
		
		// Read before any run can change the highScore label, so it captures the colour set in the
		// scene.
		defHighScoreColor				= highScore.color;
				
		// ToString("N0") groups thousands with the current culture's separator and Replace turns
		// commas into dots. For example, 25000 gives "25,000" under en-US and the label becomes
		// "x25.000". ShopCharacter's arrays must be at least as long as these label arrays or
		// indexing throws.
		for (int i = 0; i < buyCoinsAmount.Length; i++)
			buyCoinsAmount[i].text		= "x" + ShopCharacter.instance.buyCoinsAmount[i].ToString("N0").Replace(",", ".");
		for (int i = 0; i < buyBillsAmount.Length; i++)
			buyBillsAmount[i].text		= "x" + ShopCharacter.instance.buyBillsAmount[i].ToString("N0").Replace(",", ".");
		// Price labels get the same placeholder text for every pack, whatever its cost.
		for (int i = 0; i < buyCoinsPrice.Length; i++)
			buyCoinsPrice[i].text		= textBuy;
		for (int i = 0; i < buyBillsPrice.Length; i++)
			buyBillsPrice[i].text		= textBuy;
			
		// Captured once here. Later moves of textAdd can return to these offsets instead of
		// whatever the anchors hold at that moment.
		textAddIniTop					= textAdd.topAnchor.absolute;
		textAddIniBottom				= textAdd.bottomAnchor.absolute;
		textAddAlpha					= textAdd.color.a;
		
		// PowerUpAnchor keeps the two anchors passed to it, so the impulse and shield slots are
		// remembered as they were at startup.
		powerUpTopAnchor				= new PowerUpAnchor(powerUpImpulse.topAnchor, powerUpImpulse.bottomAnchor);
		powerUpBottomAnchor				= new PowerUpAnchor(powerUpShield.topAnchor, powerUpShield.bottomAnchor);			
						
		//***************** Localizaciones *******************
		ownText							= LocalizationManager.Sources[0].GetTermTranslation("TEXTOS/ITEMS_OWNED");
		// Both coroutines start in the same frame and advance side by side on Unity's coroutine
		// scheduler; neither waits for the other.
		StartCoroutine(WaitLoading());
		StartCoroutine(DownloadCrossPromotion());
	}

	// Update is called once per frame
	void Update() 
	{
		// The news timer only starts once the pattern system reports its loading as finished, so
		// time spent on the load screen does not count.
		if (PatternSystem.instance.GetLoadingComplete())
		{
			timeNews					+= Time.deltaTime;
			if(timeNews > waitNews && IsPanelIni())
	        {
	            OpenPanelNews();
	        }
		}

		// The HUD refreshes only while playing and only if more than 0.01 s of game time has
		// passed since the last refresh. At 60 fps, with frames about 0.0167 s apart, every frame
		// refreshes; frames are skipped only above 100 fps.
		if (GameController.instace.IsPlaying() && Time.time - updateTime > 0.01f)
		{
			// Stored before the updates run, so the next gap is measured from the start of this
			// refresh.
			updateTime 					= Time.time;
					
			//Updateo los labels de score, coins y bills
			score.text					= string.Empty + (int)GameAttribute.gameAttribute.distance;
			coins.text					= string.Empty + GameAttribute.gameAttribute.coin;
			bills.text					= string.Empty + GameAttribute.gameAttribute.bill;
			// Shows progress as current over target, for example "3/10" when 3 of 10 items are
			// collected.
			collects.text				= string.Concat(CollectMission.instance.GetCurrentAmount(), "/", CollectMission.instance.GetMissionAmount());
			
			//Updateo powerups
			UpdateNitro();
			UpdateMagnet();
			UpdateMultScore();
			UpdateMultCoin();
			UpdateImpulse();
			UpdateShield();

			//Flasheo el score
			FlashScore();
			
			//HUD misiones diarias
			UpdateHud();
			
			//Consumibles HUD
			UpdateConsumiblesBtt();

			//Esperar para resumir el juego
			WaitForResume();
			
			//Esperar para que se muestre texto
			WaitForTextAdd();
		}
		
		// Everything from here on runs every frame, even when no run is playing, so the box,
		// mission and info screens keep animating in menus and on pause.
		UpdateBoxScreen();
				
		//Updateo missions diarias
		UpdateDailyMissionGUI();
		
		//Updateo misión de collect
		UpdateCollectMissionGUI();
		
		UpdateInfoMissionScreen();
		UpdateInfoRecordScreen();
	}

	/// <summary>
	/// Hides the restore purchase controls and leaderboard text. Awake calls it unconditionally,
	/// and EnableiOSGUI is its exact inverse.
	/// </summary>
	public void EnableAndroidGUI () 
	{
		restoreButton.SetActive(false);
		restoreLabel.SetActive(false);
		leaderboardText.SetActive(false);
	}
	/// <summary>
	/// Shows the same three objects that EnableAndroidGUI hides.
	/// </summary>
	public void EnableiOSGUI()
	{
		restoreButton.SetActive(true);
		restoreLabel.SetActive(true);
		leaderboardText.SetActive(true);
	}
}
