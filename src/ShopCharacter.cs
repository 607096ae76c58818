/*
 * Runs the shop and menu scene of a racing game. It holds the inspector-configured cars (players)
 * and skins, restores their unlock state, upgrade levels and consumable counts from GameData, and
 * lets the player buy, unlock, select and refund them with coins, bucks or store purchases. A
 * soft-currency purchase checks the balance, deducts through AddCoins or AddBills, persists
 * through GameData and reports to Bridge analytics. When money is short, AskForCoinsPackage or
 * AskForBillsPackage offers the first pack that covers the gap. Awake sets the static instance,
 * Start localizes names and runs Init, and Update drifts the menu camera and blinks lights until
 * StartAnimation hands over to the race intro; the class also rolls mystery box rewards, runs the
 * consumable item coroutines and tracks free box timing.
 */
using System.Collections;
using System;
using UnityEngine;
using AlleTro;
using I2.Loc;

public class ShopCharacter : MonoBehaviour
{
    public const string textPurchased = "DONE!";
    /// <summary>
    /// Shared material whose main texture SelectSkin replaces, so every renderer using this
    /// material shows the chosen skin at once.
    /// </summary>
    public Material skinsMaterial;
    /// <summary>
    /// Skin catalogue. The array index is the id used for saved unlocks, selection, the SKIN_nn
    /// localization terms and analytics names, so reordering entries changes what saved data refers
    /// to.
    /// </summary>
    public SkinData[] skins;
    public delegate void ProductUnlockedEventHandler();
    /// <summary>
    /// Raised at the end of UnlockCharacter, which works on the skins array. Both events start with
    /// an empty handler, so they can be raised without a null check.
    /// </summary>
    public event ProductUnlockedEventHandler OnCharacterUnlocked = delegate {};
    
    /// <summary>
    /// Raised at the end of UnlockVehicle, after the unlock has been stored and any selection and
    /// logging are done.
    /// </summary>
    public event ProductUnlockedEventHandler OnVehicleUnlocked = delegate {};
    /// <summary>
    /// Reward kinds that UseBox can return. For Car and Skin, the paired amount holds the unlocked
    /// index rather than a quantity.
    /// </summary>
    public enum BoxItem
    {
        Impulse,
        Shield,
        FullMultiply,
        Coin,
        Bill,
        Car,
        Skin,
        Superpack_Coins,
        Superpack_Bills
    }
    
    /// <summary>
    /// Result of one UseBox roll: the kind and amount granted. The grant has already been applied
    /// by the time this is returned.
    /// </summary>
    public class BoxItemInfo
    {
        public BoxItem item;
        public int amount;
    }
    
    /// <summary>
    /// Coin and Buck items are paid from the GameData coin and bill balances. RealMoney items go
    /// through Bridge.buyProduct and are not unlocked by the buy methods themselves.
    /// </summary>
    public enum PriceType{ Coin, Buck, RealMoney}
    
    /// <summary>
    /// One car entry: its player object, pricing, unlock cache and per-car upgrade levels. The
    /// three level fields set in the inspector serve as lower bounds when saved levels are clamped,
    /// and Init then overwrites them with the saved levels.
    /// </summary>
    [System.Serializable]
    public class CharacterData
    {
        /// <summary>
        /// Key for the string lookups (GetVehicleById, GetVehicleIndex, UnlockVehicle by id) and
        /// part of each analytics event name.
        /// </summary>
        public string analyticsId;
        /// <summary>
        /// Store product whose localized price LoadVehiclePrices shows when this car is priced in
        /// real money.
        /// </summary>
        public string productId;
        public GameObject player;
        public string name;
        public MeshRenderer skinRenderer;
        /// <summary>
        /// Float so that LoadVehiclePrices can mark an unloaded store price with -1. Purchase code
        /// compares the float but casts it to int when deducting, e.g. a price of 99.5 deducts 99.
        /// </summary>
        public float price;
        [HideInInspector]
        public string priceText;
        public PriceType priceType;
        /// <summary>
        /// Runtime copy of the saved unlock. InitUnlockPlayer fills it, and the unlock and refund
        /// methods keep it in step with GameData.
        /// </summary>
        public bool isUnLock;
        /// <summary>
        /// Acts as the minimum when InitNitro clamps the saved nitro level. At runtime it holds the
        /// saved level and UpgradeNitro increments it.
        /// </summary>
        public int nitroLevel = 0;
        /// <summary>
        /// Upper bound for InitNitro's clamp only. UpgradeNitro limits upgrades by
        /// nitroLevels.Length instead.
        /// </summary>
        public int nitroMaxLevel = 10;
        public int shieldLevel = 0;
        public int shieldMaxLevel = 10;
        public int multScoreLevel = 0;
        public int scoreMultiplierMaxLevel = 10;
        public bool cameraNearer;
        public string achievementId;
        public ShopInfo shopInfo;
    }

    /// <summary>
    /// One skin: a texture for skinsMaterial, pricing and an unlock cache. It is handled like
    /// CharacterData but has no upgrade levels.
    /// </summary>
    [System.Serializable]
    public class SkinData
    {
        public string analyticsId;
        public string productId;
        public Texture skin;
        public string name;
        public float price;
        [HideInInspector]
        public string priceText;
        public PriceType priceType;
        public bool isUnLock;
        public string achievementId;
        public ShopInfo shopInfo;
    }
    
    /// <summary>
    /// Car catalogue. The index is the id for saved unlocks, upgrade levels, selection and the
    /// CAR_nn localization terms.
    /// </summary>
    public CharacterData[] players;
    [SerializeField]
    private  Purchases.Pack[] packs;

    //Item config
    public int NitroMaxLevel;
    public int ShieldMaxLevel;
    public int MultiplierMaxLevel;
    public GameObject enemyFollow;

    [System.Serializable]
    public class ItemData
    {
        public int price;
        public PriceType priceType;
    }

    /// <summary>
    /// Cost of the next upgrade, indexed by the car's current saved level. A level at or past the
    /// array length is priced with the last entry, and no further upgrade is sold.
    /// </summary>
    public ItemData[] nitroLevels;   
    public ItemData[] shieldLevels;
    public ItemData[] multScoreLevels;

    /// <summary>
    /// Price of one shield consumable, used by BuyShield.
    /// </summary>
    public ItemData shield;
    /// <summary>
    /// Cached count of shields owned. InitShield() loads it, and AddShields and UseShield keep it
    /// in step with GameData and the HUD.
    /// </summary>
    private int shieldsOwned;
    /// <summary>
    /// Price of one full-multiply consumable, and below it the cached count, which follows the same
    /// rules as shieldsOwned.
    /// </summary>
    public ItemData fullMultiply;
    private int fullMultiplysOwned;
    /// <summary>
    /// Price of a mystery box, charged by BuyBox. UseBox then rolls and grants the contents.
    /// </summary>
    public ItemData box;
    public ItemData impulse;
    /// <summary>
    /// Cached impulse count, which follows the same rules as shieldsOwned.
    /// </summary>
    private int impulsesOwned;

    
    /// <summary>
    /// Skip cost for each mission, indexed by the mission's position in the whole pool rather than
    /// within the current group.
    /// </summary>
    public int[] missionPrice;
    /// <summary>
    /// Coins that FreeCoins grants directly on platforms other than Android and iOS.
    /// </summary>
    public int freeCoins;
    /// <summary>
    /// Number of free boxes allowed between resets, compared with the saved free box count.
    /// </summary>
    public int maxFreeBoxes;
    /// <summary>
    /// Minutes after a free box is used before the next one becomes usable. The field below gives
    /// the hours between count resets.
    /// </summary>
    public int freeBoxWaitPeriod;
    public int freeBoxResetPeriod;

    /// <summary>
    /// Coin pack sizes, parallel to buyCoinsIds: pack i grants buyCoinsAmount[i] coins and is
    /// bought through the store id buyCoinsIds[i].
    /// </summary>
    public int[] buyCoinsAmount;
    public string[] buyCoinsIds;
    /// <summary>
    /// Bill pack sizes, parallel to buyBucksIds in the same way as the coin arrays.
    /// </summary>
    public int[] buyBillsAmount;
    public string[] buyBucksIds;

    //Animation config
    public float startPosZ;
    /// <summary>
    /// True between StartAnimation and EndAnimation and read through IsAnimation. enemyAnim does
    /// the same for the enemy intro.
    /// </summary>
    private bool anim;
    private bool enemyAnim;
    /// <summary>
    /// Euler angles that Init applies to the camera's local rotation.
    /// </summary>
    public Vector3 camRot;
    /// <summary>
    /// Initial offset along world forward that CamPos adds to the camera position.
    /// </summary>
    public float camDespIni;
    public float camDistIni;
    /// <summary>
    /// Bounds between which CamSpring drifts the menu camera distance.
    /// </summary>
    public float camDistMax;
    public float camDistMin;
    public float camHeight;
    public AnimationClip animacionIni;
    public AnimationClip animacionRace;
    /// <summary>
    /// Enables the menu camera drift. Init sets it and StartAnimation clears it.
    /// </summary>
    private bool camSpring = true;
    private float camDist;
    private float camDesp;
    /// <summary>
    /// Direction of the drift: true moves the camera toward camDistMin.
    /// </summary>
    private bool camCloser;
    /// <summary>
    /// Last time the drift moved. CamSpring uses it to hold the camera at each bound for two
    /// seconds.
    /// </summary>
    private float camUpdateTime;
    
    /// <summary>
    /// Gates the blinking police lights and headlights in Update. StartAnimation clears it.
    /// </summary>
    private bool lightsMM = true;
    /// <summary>
    /// Index of the selected car. CamPos, the light blinkers and GetPlayer all read it, so it must
    /// always index a valid players entry.
    /// </summary>
    private int carIndex;
    private int skinIndex;
    private Vector3 getMousePos;
    private string getKeyDir;

    /// <summary>
    /// Blink state and the time of its last change, for PlayerPoliceLights. The headlight pair
    /// below serves PlayerHeadLights in the same way.
    /// </summary>
    private bool policeLightsOn;
    private float policeLightsTime;
    private bool headLightsOn;
    private float headLightsTime;
    [HideInInspector]
    public bool buying;
    public float buyingEnd;
    
    /// <summary>
    /// Each flag is true while its Use* coroutine runs. UseShield waits while usingImpulse is true.
    /// </summary>
    private bool usingImpulse;
    private bool usingShield;
    private bool usingFullMultiply;

    /// <summary>
    /// Optional, because the Show*Behind methods null-check it. buildingsBehind has no such check
    /// and must be assigned.
    /// </summary>
    public GameObject sidewalksBehind;
    public GameObject buildingsBehind;
    /// <summary>
    /// Object with an Animator; InitSkinDommy shows it and restarts it on its Ini state.
    /// </summary>
    public GameObject skinMM;

    /// <summary>
    /// Scene animations that Init poses at their first frame and StartAnimation plays.
    /// </summary>
    public Animation[] bankDoors;
    public Animation[] bankPolices;
    
    /// <summary>
    /// Label for where a currency shortfall came from. It is set before asking for a pack and sent
    /// with the real-money purchase event in BuyPackCoins and BuyPackBills.
    /// </summary>
    public string CurrentAffiliation { get; set; }

    /// <summary>
    /// Set in Awake. Other classes, and a few methods here such as LoadVehiclePrices and
    /// MaxFreeBoxes, reach the shop through it.
    /// </summary>
    public static ShopCharacter instance;

    public static ShopCharacter Instance { get{ return instance; }}
    public Purchases.Pack[] Packs { get{ return packs; }}

    /// <summary>
    /// Clears saved progress picked by each flag: skin and car unlocks, upgrade levels and
    /// consumable counts, coin and bill balances, the no-ads and double-coins flags, and missions.
    /// It writes only through GameData setters, so runtime fields such as isUnLock and the owned
    /// counts keep their values until Init reloads them.
    /// </summary>
    void ResetData(bool resetSkins, bool resetPlayers, bool resetItems, bool coins, bool noAds, bool coinsx2, bool missions)
    {
        for(int i=0; i<skins.Length; i++)
        {
            if(resetSkins)
                GameData.SaveUnlockSkin(false, i);
        }
        for(int i=0; i<players.Length; i++)
        {
            if(resetPlayers)
                GameData.SaveUnlockCar(false, i);
            if(resetItems)
            {
                GameData.SaveNitroLevel(0,i);
                GameData.SaveShieldLevel(0,i);
                GameData.SaveMultScoreLevel(0,i);
                GameData.SaveImpulses(0);
                GameData.SaveShields(0);
                GameData.SaveFullMultiplys(0);
            }
            if(coins)
            {
                GameData.SaveCoin(0);
                GameData.SaveBill(0);
            }
            if(noAds)
            {
                GameData.SaveNoAds(false);
            }
            if(coinsx2)
            {
                GameData.SaveCoinsx2(false);
            }
            if(missions)
            {
                Missions.instance.ResetMissions();
            }
        }
        
    }
    /// <summary>
    /// Sets the singleton before any Start runs. It also stops the bank animations and disables
    /// each car's AudioSource, so nothing moves or sounds until the intro starts them.
    /// </summary>
    void Awake()
    {
        instance = this;

        // Renames the enemy object and disables its follow controller while in the menu.
        InitEnemyFollow();
        for(int i=0; i<bankDoors.Length; i++)
        {
            bankDoors[i].Stop();
        }
		for(int i=0; i<bankPolices.Length; i++)
        {
            bankPolices[i].Stop();
        }
        for(int i=0; i<players.Length; i++)
        {
            CharacterData player = players[i];
            // Each car object needs an AudioSource here, or GetComponent returns null and this
            // line throws.
            player.player.GetComponent<AudioSource>().enabled = false;
        }
    }

    /// <summary>
    /// Names are localized first, then Init restores the saved shop state.
    /// </summary>
    void Start()
    {
        SetNames();
        Init();
    }

    /// <summary>
    /// Builds a localization term for each entry from its one-based position, zero-padded to two
    /// digits. Index 0 gives CARS/CAR_01, index 9 gives CARS/CAR_10 and index 99 gives
    /// CARS/CAR_100. The translation overwrites the inspector name.
    /// </summary>
    void SetNames()
    {
        // Only the first registered language source is consulted.
        LanguageSource languageSource = LocalizationManager.Sources[0];
        for(int i=0; i<players.Length; i++)
        {
            CharacterData player = players[i];
            string term = "CARS/CAR_";
            int number = i+1;
            if(number < 10)
                term += "0" + number;
            else
                term += number;
            player.name = languageSource.GetTermTranslation(term);
        }
        for(int i=0; i<skins.Length; i++)
        {
            SkinData skin = skins[i];
            string term = "SKINS/SKIN_";
            int number = i+1;
            if(number < 10)
                term += "0" + number;
            else
                term += number;
            skin.name = languageSource.GetTermTranslation(term);
        }
    }

    /// <summary>
    /// Restores the shop from saved data in order: consumable counts, each car's unlock and upgrade
    /// levels, skin unlocks and pack unlocks, then the selected car and skin, and finally the
    /// camera and bank animation poses. It also resets the camera drift and the light timers, so
    /// calling it again returns the menu to its idle state.
    /// </summary>
    public void Init()
    {
        ShowSidewalksBehind();
        StartCoroutine(InitParticles());
        
        camSpring = true;

        // carIndex must be loaded before CamPos runs below, since CamPos reads it to find the car
        // to follow.
        carIndex = GameData.LoadSelectPlayer();

        policeLightsOn = false;
        policeLightsTime = Time.time;
        headLightsOn = false;
        headLightsTime = Time.time;

        lightsMM = true;

        // Owned counts are loaded before anything can buy or use a consumable.
        InitShield();
        InitFullMultiply();
        InitImpulse();

        // Every car is activated, its controller disabled and its animation and pose reset.
        // Activating them first lets GetComponentInChildren reach their active children, and
        // SelectCar below then hides all but the chosen car.
        for(int i=0; i<players.Length; i++)
        {
            Controller controller = players[i].player.GetComponent<Controller>();
            controller.TurnPoliceLightsOff();
            controller.enabled = false;
            players[i].player.SetActive(true);
            AnimationIni(i);
            
            InitPlayerPos(i);

            InitSkinDommy();
            InitUnlockPlayer(i);
            // Each of these clamps the saved upgrade level on a first or new-version load and then
            // copies it into the car's runtime field.
            InitNitro(i);
            InitShield(i);
            InitMultScore(i);
        }
        skinIndex = GameData.LoadSelectSkin();
        for(int i=0; i<skins.Length;i++)
        {
            InitUnlockSkin(i);
        }

        // Each pack restores its own unlock state.
        foreach(Purchases.Pack p in packs)
            p.InitUnlock();

        // Selection runs after every car's state is restored, so only the saved car and skin are
        // shown.
        SelectCar(carIndex);
        SelectSkin(skinIndex);

        // Distance and offset restart from their initial values, and CamPos then places the camera
        // behind the selected car.
        camDist = camDistIni;
        camDesp = camDespIni;
        CameraFollow.instace.transform.localRotation = Quaternion.Euler(camRot.x, camRot.y, camRot.z);
        
        CameraFollow.instace.transform.localPosition = CamPos(CameraFollow.instace.transform.forward);

        // Rewind, Play, Sample and Stop apply the clip's first frame to the scene and leave the
        // animation stopped, so the later Play in StartAnimation begins from the start.
        for(int i=0; i<bankDoors.Length; i++)
        {
            bankDoors[i].Rewind();
            bankDoors[i].Play();
            bankDoors[i].Sample();
            bankDoors[i].Stop();
        }
        for(int i=0; i<bankPolices.Length; i++)
        {
            bankPolices[i].Rewind();
            bankPolices[i].Play();
            bankPolices[i].Sample();
            bankPolices[i].Stop();
        }
    }
    
    /// <summary>
    /// Moves every car back to the start pose without changing which one is active.
    /// </summary>
    public void InitPlayersPos()
    {
        for(int i=0; i<players.Length; i++)
        {
            InitPlayerPos(i);
        }
    }
    
    void InitPlayerPos(int i)
    {
        players[i].player.transform.localPosition = GetIniPlayerPos();
        players[i].player.transform.localRotation = GetIniPlayerRot();
    }

    /// <summary>
    /// Shows the skin display object and restarts its Animator on the Ini state.
    /// </summary>
    public void InitSkinDommy()
    {
        skinMM.SetActive(true);
        skinMM.GetComponent<Animator>().Play("Ini");
    }

    public void DisableSkinDommy()
    {
        skinMM.SetActive(false);
    }

    /// <summary>
    /// Skin 0 is always unlocked, and that unlock is written and flushed to disk. Any other skin is
    /// unlocked if its own saved flag or either all-skins pack flag is set.
    /// </summary>
    void InitUnlockSkin(int nskin)
    {
        if(nskin == 0)
        {
            skins[nskin].isUnLock = true;
            GameData.SaveUnlockSkin(true, nskin);
            GameData.SaveToDisk();
        }
        else
            skins[nskin].isUnLock = GameData.LoadUnlockSkin(nskin) || GameData.IsPackUnlocked("AllSkins") || GameData.IsPackUnlocked("AllSkinsShop");
    }

    /// <summary>
    /// Car 0 is always unlocked and saved. Any other car is unlocked if its saved flag or either
    /// all-cars pack flag is set.
    /// </summary>
    void InitUnlockPlayer(int nplayer)
    {
        if(nplayer == 0)
        {
            players[nplayer].isUnLock = true;
            GameData.SaveUnlockCar(true, nplayer);
            GameData.SaveToDisk();
        }
        else
            players[nplayer].isUnLock = GameData.LoadUnlockCar(nplayer) || GameData.IsPackUnlocked("AllPlayers") || GameData.IsPackUnlocked("AllPlayersShop");
    }

    /// <summary>
    /// Only on the first load or the first run of a new version, the saved level is clamped into
    /// the range from the inspector nitroLevel to nitroMaxLevel and written back. The runtime level
    /// is then taken from save in every case. Example: saved 12 with an inspector range of 0 to 10
    /// is saved back as 10.
    /// </summary>
    void InitNitro(int nplayer)
    {
        if(AppEventHandler.FirstTimeNewVersion() || GameData.IsFirstLoad())
            GameData.SaveNitroLevel(EncloseCurrentLevel(GameData.LoadNitroLevel(nplayer), players[nplayer].nitroLevel, players[nplayer].nitroMaxLevel), nplayer);
        players[nplayer].nitroLevel = GameData.LoadNitroLevel(nplayer);
    }

    /// <summary>
    /// Same clamp-then-load sequence as InitNitro, applied to the shield upgrade level.
    /// </summary>
    void InitShield(int nplayer)
    {
        if(AppEventHandler.FirstTimeNewVersion() || GameData.IsFirstLoad())
            GameData.SaveShieldLevel(EncloseCurrentLevel(GameData.LoadShieldLevel(nplayer), players[nplayer].shieldLevel, players[nplayer].shieldMaxLevel), nplayer);
        players[nplayer].shieldLevel = GameData.LoadShieldLevel(nplayer);
    }
    /// <summary>
    /// Same clamp-then-load sequence as InitNitro, applied to the score multiplier level.
    /// </summary>
    void InitMultScore(int nplayer)
    {
        if(AppEventHandler.FirstTimeNewVersion() || GameData.IsFirstLoad())
            GameData.SaveMultScoreLevel(EncloseCurrentLevel(GameData.LoadMultScoreLevel(nplayer), players[nplayer].multScoreLevel, players[nplayer].scoreMultiplierMaxLevel), nplayer);
        players[nplayer].multScoreLevel = GameData.LoadMultScoreLevel(nplayer);
    }

    /// <summary>
    /// Clamps into the range from minLevel to maxLevel. For example, (-1, 0, 10) gives 0, (12, 0,
    /// 10) gives 10 and (5, 0, 10) gives 5. If minLevel is greater than maxLevel, minLevel wins
    /// because it is checked first.
    /// </summary>
    int EncloseCurrentLevel(int currentLevel, int minLevel, int maxLevel)
    {
        if(currentLevel < minLevel)
            return minLevel;
        else if(currentLevel > maxLevel)
            return maxLevel;
        else
            return currentLevel;
    }

    /// <summary>
    /// The parameterless overload loads the owned shield count, while InitShield(int) handles a
    /// car's shield upgrade level.
    /// </summary>
    void InitShield()
    {
        shieldsOwned = GameData.LoadShields();
    }
    void InitFullMultiply()
    {
        fullMultiplysOwned = GameData.LoadFullMultiplys();
    }

    void InitImpulse()
    {
        impulsesOwned = GameData.LoadImpulses();
    }

    /// <summary>
    /// Checks once per frame, or once per fixed step while timeScale is 0, until the game clock
    /// reaches three seconds. It then enables the GameController particle objects, placing bill
    /// particles 2.5 units behind the camera's z and dust particles at the camera's z. Update keeps
    /// both aligned after that.
    /// </summary>
    IEnumerator InitParticles()
    {
        while(Time.time < 3)
        {
            if(Time.timeScale == 0)
                yield return new WaitForFixedUpdate();
            else
                yield return 0;
        }
        GameController.instace.billParticles.SetActive(true);
        GameController.instace.billParticles.transform.position = new Vector3(GameController.instace.billParticles.transform.position.x, GameController.instace.billParticles.transform.position.y, CameraFollow.instace.transform.position.z - 2.5f);
        GameController.instace.roadParticles.SetActive(true);
        GameController.instace.newspaperParticles.SetActive(true);
        GameController.instace.dustParticles.SetActive(true);
        GameController.instace.dustParticles.transform.position = new Vector3(GameController.instace.dustParticles.transform.position.x, GameController.instace.dustParticles.transform.position.y, CameraFollow.instace.transform.position.z);
    }

    /// <summary>
    /// Local start pose used by InitPlayerPos: on the local z axis at startPosZ, with no rotation.
    /// </summary>
    public Vector3 GetIniPlayerPos()
    {
        return new Vector3(0, 0, startPosZ);
    }

    public Quaternion GetIniPlayerRot()
    {
        return Quaternion.Euler(0, 0, 0);
    }

    /// <summary>
    /// Each frame this drifts the camera, blinks the selected car's lights while lightsMM is set,
    /// and keeps the bill and dust particles at the camera's z as the camera moves.
    /// </summary>
    void Update()
    {
        CamSpring();
        if(lightsMM)
        {
            PlayerPoliceLights();
            PlayerHeadLights();
        }

        GameController.instace.billParticles.transform.position = new Vector3(GameController.instace.billParticles.transform.position.x, GameController.instace.billParticles.transform.position.y, CameraFollow.instace.transform.position.z - 2.5f);
        GameController.instace.dustParticles.transform.position = new Vector3(GameController.instace.dustParticles.transform.position.x, GameController.instace.dustParticles.transform.position.y, CameraFollow.instace.transform.position.z);
    }


    /// <summary>
    /// Moves the camera distance back and forth between camDistMin and camDistMax. At each bound it
    /// holds until two seconds have passed since the last move, then reverses. The camera is
    /// re-placed behind the selected car every frame, so it also follows the car.
    /// </summary>
    void CamSpring()
    {
        if(camSpring)
        {
            
            // The step size is fixed per frame, not per second, and shrinks as the device
            // pixelSize grows. For example, a pixelSize of 0.01 gives 0.05 units per frame.
            float displacement = .0005f / GUIResolution.instance.GetDevice().pixelSize;
            float waitTime = 2;

            // camUpdateTime is refreshed on every move, so the two-second hold counts from the
            // last frame that moved.
            if(camCloser)
            {
                if(camDist > camDistMin)
                {
                    camDist -= displacement;
                    camUpdateTime = Time.time;
                }
                else if(Time.time - camUpdateTime > waitTime)
                    camCloser = false;
            }
            else
            {
                if(camDist < camDistMax)
                {
                    camDist += displacement;
                    camUpdateTime = Time.time;
                }
                else if(Time.time - camUpdateTime > waitTime)
                    camCloser = true;
            }
            
            CameraFollow.instace.transform.position = CamPos(CameraFollow.instace.transform.forward);
        }
    }

    /// <summary>
    /// Places the camera at the car's x and z and at height camHeight, pulled back along its view
    /// direction by camDist and shifted along world forward by camDesp. Example: car at (0,0,10),
    /// forward (0,0,1), camDist 5, camDesp 1, camHeight 3 gives (0,3,6).
    /// </summary>
    Vector3 CamPos(Vector3 camForward)
    {
        return new Vector3(
            players[carIndex].player.transform.position.x, 
            camHeight, 
            players[carIndex].player.transform.position.z) - camForward * camDist + Vector3.forward * camDesp;
    }
    
    /// <summary>
    /// Returns true for an empty players array.
    /// </summary>
    public bool AllPlayersUnlocked()
    {
        for (int i=0; i<players.Length; i++)
        {
            if(!IsPlayerUnlocked(i))
                return false;
        }
        return true;
    }
    
    /// <summary>
    /// Ignores RealMoney cars. UseBox uses this check to decide whether a car reward is possible,
    /// which also ensures its random search can find one.
    /// </summary>
    public bool AllNonRealMoneyPlayerUnlocked()
    {
        for (int i=0; i<players.Length; i++)
        {
            if(players[i].priceType != PriceType.RealMoney && !IsPlayerUnlocked(i))
                return false;
        }
        return true;
    }
    
    public bool AllSkinsUnlocked()
    {
        for(int i=0; i<skins.Length;i++)
        {
            if(!IsSkinUnlocked(i))
                return false;
        }
        return true;
    }
    
    /// <summary>
    /// Skin counterpart of AllNonRealMoneyPlayerUnlocked, used by UseBox in the same way.
    /// </summary>
    public bool AllNonRealMoneySkinsUnlocked()
    {
        for(int i=0; i<skins.Length;i++)
        {
            if(skins[i].priceType != PriceType.RealMoney && !IsSkinUnlocked(i))
                return false;
        }
        return true;
    }
    
    public bool IsCurrentPlayerUnlocked()
    {
        return IsPlayerUnlocked(carIndex);
    }

    public bool IsCurrentSkinUnlocked()
    {
        return IsSkinUnlocked(skinIndex);
    }

    public bool IsPlayerUnlocked(int index)
    {
        return players[index].isUnLock;
    }

    public bool IsSkinUnlocked(int index)
    {
        return skins[index].isUnLock;
    }

    /// <summary>
    /// If the car is already owned, this only selects it and saves the selection. Otherwise it pays
    /// with the currency named by priceType; a shortfall offers a pack instead of failing silently.
    /// </summary>
    public void BuyCar(int index)
    {
        if(players[index].isUnLock)
        {
            carIndex = index;
            GameData.SaveSelectPlayer(carIndex);
            SelectCar(carIndex);
        }
        else if(players[index].priceType == PriceType.Coin)
        {
            // The check uses the float price, while the deduction below casts it to int.
            if(GameData.LoadCoin() >= players[index].price)
            {
                // A negative amount makes AddCoins deduct, save and log the change. UnlockVehicle
                // then selects the car and logs the purchase.
                AddCoins((int)-players[index].price, "Car_" + players[index].analyticsId);
                
                UnlockVehicle(index, true);
            }
            else
            {
                // The affiliation is set before asking, so a pack bought from the dialog is logged
                // as coming from cars.
                CurrentAffiliation = "Cars";
                AskForCoinsPackage((int)players[index].price);
            }
        }
        else if(players[index].priceType == PriceType.Buck)
        {
            if(GameData.LoadBill() >= players[index].price)
            {
                AddBills((int)-players[index].price, "Car_" + players[index].analyticsId);
                
                UnlockVehicle(index, true);
            }
            else
            {
                CurrentAffiliation = "Cars";
                AskForBillsPackage((int)players[index].price);
            }
        }
        else if(players[index].priceType == PriceType.RealMoney)
        {
            // This only starts the store flow; the car is not unlocked here.
            buying = true;
            Bridge.buyProduct(AppEventHandler.GetPlayerId(index));
        }
    }

    /// <summary>
    /// Same flow as BuyCar but for skins, with unlocking done through UnlockCharacter and store ids
    /// taken from AppEventHandler.GetSkinId.
    /// </summary>
    public void BuySkin(int index)
    {
        if(skins[index].isUnLock)
        {
            skinIndex = index;
            GameData.SaveSelectSkin(skinIndex);
            SelectSkin(skinIndex);
        }
        else if(skins[index].priceType == PriceType.Coin)
        {
            if(GameData.LoadCoin() >= skins[index].price)
            {
                AddCoins((int)-skins[index].price, "Skin_" + skins[index].analyticsId);
                UnlockCharacter(index, true);
            }
            else
            {
                CurrentAffiliation = "Skins";
                AskForCoinsPackage((int)skins[index].price);
            }
        }
        else if(skins[index].priceType == PriceType.Buck)
        {
            if(GameData.LoadBill() >= skins[index].price)
            {
                AddBills((int)-skins[index].price, "Skin_" + skins[index].analyticsId);
                
                UnlockCharacter(index, true);
            }
            else
            {
                CurrentAffiliation = "Skins";
                AskForBillsPackage((int)skins[index].price);
            }
        }
        else if(skins[index].priceType == PriceType.RealMoney)
        {
            buying = true;
            Bridge.buyProduct(AppEventHandler.GetSkinId(index));
        }
    }

    /// <summary>
    /// An out-of-range index is ignored and nothing changes. Otherwise exactly the chosen car
    /// object is left active. carIndex is not changed here; callers set it.
    /// </summary>
    public void SelectCar(int index)
    {
        if(index < 0 || index >= players.Length)
            return;

        for(int i=0; i<players.Length; i++)
        {
            if(i == index)
                players[i].player.SetActive(true);
            else
                players[i].player.SetActive(false);
        }
    }

    /// <summary>
    /// Swaps _MainTex on the shared material. skinIndex is set by the callers, not here.
    /// </summary>
    public void SelectSkin(int index)
    {
        if(index < 0 || index >= skins.Length)
            return;

        skinsMaterial.SetTexture("_MainTex", skins[index].skin);
    }

    /// <summary>
    /// Records that the car came from a box, then unlocks and selects it with logging and sound
    /// turned on.
    /// </summary>
    public void UnlockCarBox(int index)
    {
        GameData.SaveUnlockCarBox(true, index);
        UnlockVehicle(index, true);
    }

    /// <summary>
    /// Skin counterpart of UnlockCarBox.
    /// </summary>
    public void UnlockSkinBox(int index)
    {
        GameData.SaveUnlockSkinBox(true, index);
        UnlockCharacter(index, true);
    }

    /// <summary>
    /// Unlocks every car without selecting and without writing per-car save flags. After a restart,
    /// the unlocks then depend on InitUnlockPlayer's pack flag checks. The purchase sound plays
    /// once per car.
    /// </summary>
    public void UnlockAllVehicles(bool logAnalytics=true)
    {
        for(int i=0; i<players.Length; i++)
        {
            UnlockVehicle(i, false, logAnalytics, false, true);
        }
    }

    /// <summary>
    /// Finds the first car whose analyticsId equals id. An unknown id does nothing.
    /// </summary>
    public void UnlockVehicle(string id, bool autoselect, bool logAnalytics=true, bool saveGameData=true, bool playSound=true)
    {
        int i = 0;
        for(; i<players.Length && id != players[i].analyticsId; i++);
        if(i < players.Length)
        {
            UnlockVehicle(i, autoselect, logAnalytics, saveGameData, playSound);
        }
    }

    /// <summary>
    /// Linear search by analyticsId that returns the first match, or null if there is none.
    /// </summary>
    public CharacterData GetVehicleById(string id)
    {
        int i = 0;
        for (; i < players.Length && id != players[i].analyticsId; i++) ;
        return i < players.Length ? players[i] : null;
    }

    /// <summary>
    /// Same search as GetVehicleById, but returns the index, or -1 if there is no match.
    /// </summary>
    public int GetVehicleIndex(string vehicleId)
    {
        int i = 0;
        for (; i < players.Length && vehicleId != players[i].analyticsId; i++) ;
        return i < players.Length ? i : -1;
    }

    /// <summary>
    /// Skin version of GetVehicleById.
    /// </summary>
    public SkinData GetCharacterById(string id)
    {
        int i = 0;
        for (; i < skins.Length && id != skins[i].analyticsId; i++) ;
        return i < skins.Length ? skins[i] : null;
    }

    public int GetCharacterIndex(string characterId)
    {
        int i = 0;
        for (; i < skins.Length && characterId != skins[i].analyticsId; i++) ;
        return i < skins.Length ? i : -1;
    }

    /// <summary>
    /// Sets the unlock, optionally saves and selects it, plays the sound and logs the purchase.
    /// RealMoney cars report their store priceText. Soft-currency cars report the numeric price and
    /// currency, increment that currency's purchase count and flush GameData to disk. Every call
    /// ends by raising OnVehicleUnlocked.
    /// </summary>
    public void UnlockVehicle(int index, bool autoselect, bool logAnalytics=true, bool saveGameData=true, bool playSound=true)
    {
        players[index].isUnLock = true;
        if(saveGameData)
            GameData.SaveUnlockCar(true, index);
        if(autoselect)
        {
            carIndex = index;
            GameData.SaveSelectPlayer(carIndex);
            SelectCar(carIndex);
        }
        if(playSound)
            SoundManager.Instance.Play("BuyClick");
        if (logAnalytics)
        {
            if(players[index].priceType == PriceType.RealMoney)
            {
                // Event names use the one-based index. For example, index 2 with analyticsId abc
                // logs 3_Car_abc, or pur_3_Car_abc on the soft-currency path.
                Bridge.logRealMoneyPurchase((index + 1) + "_Car_" + players[index].analyticsId, 1, "Cars", players[index].priceText);
            }
            else
            {
                Bridge.logSoftCurrencyPurchase("pur_" + (index + 1) + "_Car_" + players[index].analyticsId, players[index].price.ToString(), players[index].priceType.ToString());
                GameData.AddPurchaseOfType(players[index].priceType);
                GameData.SaveToDisk();
            } 
        }
        OnVehicleUnlocked();
    }
    
    /// <summary>
    /// Skin counterpart of UnlockAllVehicles: no selection and no per-skin save flags, with sound
    /// for each skin.
    /// </summary>
    public void UnlockAllCharacters(bool logAnalytics=true)
    {
        for(int i=0; i<skins.Length; i++)
        {
            UnlockCharacter(i, false, logAnalytics, false, true);
        }
    }

    /// <summary>
    /// Finds the first skin whose analyticsId equals id. An unknown id does nothing.
    /// </summary>
    public void UnlockCharacter(string id, bool autoselect, bool logAnalytics=true, bool saveGameData=true, bool playSound=true)
    {
        int i = 0;
        for (; i < skins.Length && id != skins[i].analyticsId; i++) ;
        if (i < skins.Length)
        {
            UnlockCharacter(i, autoselect, logAnalytics, saveGameData, playSound);
        }
    }

    /// <summary>
    /// Skin counterpart of UnlockVehicle(int). It ends by raising OnCharacterUnlocked.
    /// </summary>
    public void UnlockCharacter(int index, bool autoselect, bool logAnalytics=true, bool saveGameData=true, bool playSound=true)
    {
        skins[index].isUnLock = true;
        if(saveGameData)
            GameData.SaveUnlockSkin(true, index);
        if(autoselect)
        {
            skinIndex = index;
            GameData.SaveSelectSkin(skinIndex);
            SelectSkin(skinIndex);
        }
        if(playSound)
        	SoundManager.Instance.Play("BuyClick");
        if (logAnalytics)
        {
            if (skins[index].priceType == PriceType.RealMoney)
            {
                Bridge.logRealMoneyPurchase((index + 1) + "_Skin_" + skins[index].analyticsId, 1, "Skins", skins[index].priceText);
            }
            else
            {
                Bridge.logSoftCurrencyPurchase("pur_" + (index + 1) + "_Skin_" + skins[index].analyticsId, skins[index].price.ToString(), skins[index].priceType.ToString());
                GameData.AddPurchaseOfType(skins[index].priceType);
                GameData.SaveToDisk();
            }   
        }
        OnCharacterUnlocked();
    }

    /// <summary>
    /// Relocks the car and flushes the change to disk. The current selection and carIndex are left
    /// as they are.
    /// </summary>
    public void RefundCar(int index)
    {
        players[index].isUnLock = false;

        GameData.SaveUnlockCar(false, index);
        GameData.SaveToDisk();
    }

    /// <summary>
    /// Skin counterpart of RefundCar.
    /// </summary>
    public void RefundSkin(int index)
    {
        skins[index].isUnLock = false;

        GameData.SaveUnlockSkin(false, index);
        GameData.SaveToDisk();
    }

    /// <summary>
    /// Converts the position within the current group to a pool index. Example: a group starting at
    /// 6 with nMission 1 uses missionPrice[7] and logs pur_SkipMission_8.
    /// </summary>
    public void BuyMission(int nMission)
    {
        int nMissionInPool = Missions.instance.GetFirstMissionInGroup() + nMission;

        if(GameData.LoadCoin() >= missionPrice[nMissionInPool])
        {
            AddCoins(-missionPrice[nMissionInPool], "SkipMission");
            // Marks the mission done directly in save data and refreshes the missions UI.
            GameData.SaveMissionDone(nMissionInPool, true);
            GUIController.instance.UpdateMissions();
            SoundManager.Instance.Play("BuyClick");
            Bridge.logSoftCurrencyPurchase("pur_SkipMission_" + (nMissionInPool + 1), missionPrice[nMissionInPool].ToString(), "Coin");
            GameData.AddPurchaseOfType(PriceType.Coin);
            GameData.SaveToDisk();
        }
        else
        {
            CurrentAffiliation = "GameplayMissions";
            AskForCoinsPackage(missionPrice[nMissionInPool]);
        }  
    }

    /// <summary>
    /// Walks the coin packs from minimunPackIndex (default 1, so pack 0 is skipped) and offers the
    /// first pack whose amount plus the current balance covers the price. Example: price 1200,
    /// balance 300 and amounts [100, 500, 1000, 5000] give diff 900; pack 1 reaches only 800, so
    /// pack 2 (1300) is offered. If no pack is large enough, nothing is shown.
    /// </summary>
    void AskForCoinsPackage(int price, int minimunPackIndex = 1)
    {
        int diff = price - GameData.LoadCoin();

        for(int i=minimunPackIndex; i<buyCoinsAmount.Length; i++)
        {
            if(GameData.LoadCoin() + buyCoinsAmount[i] >= price)
            {
                // With the store loaded and connected, a confirm dialog shows the shortfall, the
                // pack size and its localized price. The pack id is saved so that
                // OnBuyMoreCoinsDialogComplete can buy it.
                if(Bridge.IsStoreLoaded && Bridge.IsConnected)
                {
                    Dialog dialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_03"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_04") + diff.ToString() + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_05") + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_06") + buyCoinsAmount[i].ToString() + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_07") + Bridge.getProductLocalizedPrice(buyCoinsIds[i]) + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_08"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_01"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_02"));
                    GameData.SavePackageToBuy(buyCoinsIds[i]);
                    dialog.OnComplete += OnBuyMoreCoinsDialogComplete;
                    break;
                }
                else
                {
                    // Otherwise this starts loading the store and shows a notice with the
                    // shortfall. No pack id is saved in this case.
                    Bridge.loadStore();
                    Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_15"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_16") + diff.ToString() + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_17") + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_18"));
                    break;
                }
                    
            }
        }
    }

    /// <summary>
    /// Bill version of AskForCoinsPackage. It always starts from pack 1 and uses its own dialog
    /// terms, but shares the same confirm handler.
    /// </summary>
    void AskForBillsPackage(int price)
    {
        int diff = price - GameData.LoadBill();
        
        for(int i=1; i<buyBillsAmount.Length; i++)
        {
            if(GameData.LoadBill() + buyBillsAmount[i] >= price)
            {
                if(Bridge.IsStoreLoaded && Bridge.IsConnected)
                {
                    Dialog dialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_09"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_10") + diff.ToString() + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_11") + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_12") + buyBillsAmount[i].ToString() + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_13") + Bridge.getProductLocalizedPrice(buyBucksIds[i]) + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_14"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_01"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_02")); 
                    GameData.SavePackageToBuy(buyBucksIds[i]);
                    dialog.OnComplete += OnBuyMoreCoinsDialogComplete;
                    break;
                }
                else
                {
                    Bridge.loadStore();
                    Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_19"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_20") + diff.ToString() + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_21") + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_22"));
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Confirm handler for both pack dialogs. On yes, it flags a purchase in progress and buys the
    /// id saved by whichever Ask method ran last.
    /// </summary>
    void OnBuyMoreCoinsDialogComplete(bool result)
    {
        if(result)
        {
            instance.buying = true;
            Bridge.buyProduct(GameData.LoadPackageToBuy());
        }
        
    }

    /// <summary>
    /// The parameter hides the carIndex field, so the upgrade applies to the given car, not
    /// necessarily the selected one. It returns true only when a level was bought; shortfalls open
    /// a pack offer and return false.
    /// </summary>
    public bool UpgradeNitro(int carIndex)
    {
        int level = GameData.LoadNitroLevel(carIndex);
        // The price comes from the saved level, clamped to the last entry. With 5 entries, a saved
        // level of 7 is priced at entry 4.
        if(level >= nitroLevels.Length)
            level = nitroLevels.Length - 1;

        if(nitroLevels[level].priceType == PriceType.Coin)
        {
            // Both conditions must hold. A car already at nitroLevels.Length that has enough coins
            // matches neither branch, so the method returns false without showing a dialog.
            if(GameData.LoadCoin() >= nitroLevels[level].price && players[carIndex].nitroLevel < nitroLevels.Length)
            {
                AddCoins(-nitroLevels[level].price, "Upgrade_nitro");
                // The runtime level was loaded from the same saved value in Init, so incrementing
                // it and saving keeps both in step.
                players[carIndex].nitroLevel += 1;
                GameData.SaveNitroLevel(players[carIndex].nitroLevel, carIndex);
                Bridge.logSoftCurrencyPurchase("pur_Upgrade_nitro_" + players[carIndex].analyticsId, nitroLevels[level].price.ToString(), nitroLevels[level].priceType.ToString());
                GameData.AddPurchaseOfType(nitroLevels[level].priceType);
                GameData.SaveToDisk();
                return true;
            }
            else if(GameData.LoadCoin() < nitroLevels[level].price)
            {
                CurrentAffiliation = "Upgrade_nitro";
                AskForCoinsPackage(nitroLevels[level].price);
            }
                
        }
        else if(nitroLevels[level].priceType == PriceType.Buck)
        {
            if(GameData.LoadBill() >= nitroLevels[level].price && players[carIndex].nitroLevel < nitroLevels.Length)
            {
                AddBills(-nitroLevels[level].price, "Upgrade_nitro");
                players[carIndex].nitroLevel += 1;
                GameData.SaveNitroLevel(players[carIndex].nitroLevel, carIndex);
                Bridge.logSoftCurrencyPurchase("pur_Upgrade_nitro_" + players[carIndex].analyticsId, nitroLevels[level].price.ToString(), nitroLevels[level].priceType.ToString());
                GameData.AddPurchaseOfType(nitroLevels[level].priceType);
                GameData.SaveToDisk();
                return true;
            }
            else if(GameData.LoadBill() < nitroLevels[level].price)
            {
                CurrentAffiliation = "Upgrade_nitro";
                AskForBillsPackage(nitroLevels[level].price);
            }
        }
        return false;
    }

    /// <summary>
    /// Same flow as UpgradeNitro, using shieldLevels and the shield level fields.
    /// </summary>
    public bool UpgradeShield(int carIndex)
    {
        int level = GameData.LoadShieldLevel(carIndex);
        if(level >= shieldLevels.Length)
            level = shieldLevels.Length - 1;
        if(shieldLevels[level].priceType == PriceType.Coin)
        {
            if(GameData.LoadCoin() >= shieldLevels[level].price && players[carIndex].shieldLevel < shieldLevels.Length)
            {
                AddCoins(-shieldLevels[level].price, "Upgrade_shield");
                players[carIndex].shieldLevel += 1;
                GameData.SaveShieldLevel(players[carIndex].shieldLevel, carIndex);
                Bridge.logSoftCurrencyPurchase("pur_Upgrade_shield_" + players[carIndex].analyticsId, shieldLevels[level].price.ToString(), shieldLevels[level].priceType.ToString());
                GameData.AddPurchaseOfType(shieldLevels[level].priceType);
                GameData.SaveToDisk();
                return true;
            }
            else if(GameData.LoadCoin() < shieldLevels[level].price)
            {
                CurrentAffiliation = "Upgrade_shield";
                AskForCoinsPackage(shieldLevels[level].price);
            }
        }
        else if(shieldLevels[level].priceType == PriceType.Buck)
        {
            if(GameData.LoadBill() >= shieldLevels[level].price && players[carIndex].shieldLevel < shieldLevels.Length)
            {
                AddBills(-shieldLevels[level].price, "Upgrade_shield");
                players[carIndex].shieldLevel += 1;
                GameData.SaveShieldLevel(players[carIndex].shieldLevel, carIndex);
                Bridge.logSoftCurrencyPurchase("pur_Upgrade_shield_" + players[carIndex].analyticsId, shieldLevels[level].price.ToString(), shieldLevels[level].priceType.ToString());
                GameData.AddPurchaseOfType(shieldLevels[level].priceType);
                GameData.SaveToDisk();
                return true;
            }
            else if(GameData.LoadBill() < shieldLevels[level].price)
            {
                CurrentAffiliation = "Upgrade_shield";
                AskForBillsPackage(shieldLevels[level].price);
            } 
        }
        return false;
    }

    /// <summary>
    /// Same flow as UpgradeNitro, using multScoreLevels and the multiplier level fields.
    /// </summary>
    public bool UpgradeMultScore(int carIndex)
    {
        int level = GameData.LoadMultScoreLevel(carIndex);
        if(level >= multScoreLevels.Length)
            level = multScoreLevels.Length - 1;

        if(multScoreLevels[level].priceType == PriceType.Coin)
        {
            if(GameData.LoadCoin() >= multScoreLevels[level].price && players[carIndex].multScoreLevel < multScoreLevels.Length)
            {
                AddCoins(-multScoreLevels[level].price, "Upgrade_multiplier");
                players[carIndex].multScoreLevel += 1;
                GameData.SaveMultScoreLevel(players[carIndex].multScoreLevel, carIndex);
                Bridge.logSoftCurrencyPurchase("pur_Upgrade_multiplier_" + players[carIndex].analyticsId, multScoreLevels[level].price.ToString(), multScoreLevels[level].priceType.ToString());
                GameData.AddPurchaseOfType(multScoreLevels[level].priceType);
                GameData.SaveToDisk();
                return true;
            }
            else if(GameData.LoadCoin() < multScoreLevels[level].price)
            {
                CurrentAffiliation = "Upgrade_multiplier";
                AskForCoinsPackage(multScoreLevels[level].price);
            }
        }
        else if(multScoreLevels[level].priceType == PriceType.Buck)
        {
            if(GameData.LoadBill() >= multScoreLevels[level].price && players[carIndex].multScoreLevel < multScoreLevels.Length)
            {
                AddBills(-multScoreLevels[level].price, "Upgrade_multiplier");
                players[carIndex].multScoreLevel += 1;
                GameData.SaveMultScoreLevel(players[carIndex].multScoreLevel, carIndex);
                Bridge.logSoftCurrencyPurchase("pur_Upgrade_multiplier_" + players[carIndex].analyticsId, multScoreLevels[level].price.ToString(), multScoreLevels[level].priceType.ToString());
                GameData.AddPurchaseOfType(multScoreLevels[level].priceType);
                GameData.SaveToDisk();
                return true;
            }
            else if(GameData.LoadBill() < multScoreLevels[level].price)
            {
                CurrentAffiliation = "Upgrade_multiplier";
                AskForBillsPackage(multScoreLevels[level].price);
            } 
        }
        return false;
    }

    /// <summary>
    /// Only charges for the box and returns true on payment. It grants nothing itself; UseBox rolls
    /// and applies the contents.
    /// </summary>
    public bool BuyBox()
    {
        if(box.priceType == PriceType.Coin)
        {
            if(GameData.LoadCoin() >= box.price)
            {
                AddCoins(-box.price, "Safe");
                Bridge.logSoftCurrencyPurchase("pur_MisterySafe", box.price.ToString(), "Coin");
                GameData.AddPurchaseOfType(PriceType.Coin);
                GameData.SaveToDisk();
                return true;
            }
            else if(GameData.LoadCoin() < box.price)
            {
                CurrentAffiliation = "BuyBox";
                AskForCoinsPackage(box.price);
            }
        }
        else if(box.priceType == PriceType.Buck)
        {
            if(GameData.LoadBill() >= box.price)
            {
                AddBills(-box.price, "Safe");
                Bridge.logSoftCurrencyPurchase("pur_MisterySafe", box.price.ToString(), "Buck");
                GameData.AddPurchaseOfType(PriceType.Buck);
                GameData.SaveToDisk();
                return true;
            }
            else if(GameData.LoadBill() < box.price)
            {
                CurrentAffiliation = "BuyBox";
                AskForBillsPackage(box.price);
            }
        }
        return false;
    }
    

    /// <summary>
    /// Rolls one mystery box, applies the reward immediately through the Add* or Unlock*Box
    /// methods, and returns what was granted. When the magic-box mission is active, it first counts
    /// the box and saves the running total.
    /// </summary>
    public BoxItemInfo UseBox()
    {
        if(Missions.instance.IsMissionKeyActive("USE_MAGIC_BOX"))
        {
            Missions.Instance.OnPlayerGetsMagicBox();
            GameData.SaveTotalMagicBoxes(Missions.Instance.TotalMagicBoxesObtained);
            GameData.SaveToDisk();
        }
        BoxItemInfo info = new BoxItemInfo();
        // nItem picks the reward kind against cumulative cut-offs out of 100: shield below 12,
        // impulse below 36, full multiply below 60, coins below 84.55, bills below 99.4, car below
        // 99.6, skin below 99.8, the coin superpack below 99.9, and the bill superpack otherwise.
        float nItem = UnityEngine.Random.Range(0.0f,100.0f);
        // tierRoll is an integer from 0 to 100 (101 values) that picks the amount tier. The bands
        // are below 36, 36 to 58, 59 to 76, 77 to 91, and 92 to 100, so the largest tier has 9
        // chances in 101.
        int tierRoll = UnityEngine.Random.Range(0, 101);
        // A consumable already at consumibleItemsMax is skipped, and the roll falls through to the
        // next cut-off. For example, nItem 5 with shields full but impulses not gives impulses,
        // and with all three consumables full it gives coins.
        if(nItem < 12 && shieldsOwned < GameController.instace.consumibleItemsMax)
        {
            info.item = BoxItem.Shield;

            if(tierRoll < 36)
            {
                info.amount = 1;
            }
            else if(tierRoll < 59)
            {
                info.amount = 2;
            }
            else if(tierRoll < 77)
            {
                info.amount = 3;
            }
            else if(tierRoll < 92)
            {
                info.amount = 4;
            }
            else
            {
                info.amount = 5;
            }
            AddShields(info.amount);
        }
        else if(nItem < 36 && impulsesOwned < GameController.instace.consumibleItemsMax)
        {
            info.item = BoxItem.Impulse;

            if(tierRoll < 36)
            {
                info.amount = 1;
            }
            else if(tierRoll < 59)
            {
                info.amount = 2;
            }
            else if(tierRoll < 77)
            {
                info.amount = 3;
            }
            else if(tierRoll < 92)
            {
                info.amount = 4;
            }
            else
            {
                info.amount = 5;
            }
            AddImpulses(info.amount);
        }
        else if(nItem < 60 && fullMultiplysOwned < GameController.instace.consumibleItemsMax)
        {
            info.item = BoxItem.FullMultiply;

            if(tierRoll < 36)
            {
                info.amount = 1;
            }
            else if(tierRoll < 59)
            {
                info.amount = 2;
            }
            else if(tierRoll < 77)
            {
                info.amount = 3;
            }
            else if(tierRoll < 92)
            {
                info.amount = 4;
            }
            else
            {
                info.amount = 5;
            }
            
            AddFullMultiplys(info.amount);
        }
        else if(nItem < 84.55)
        {
            // Coin tiers are 200, 500, 1000, 2500 and 5000, in the same tierRoll bands as the
            // consumables.
            info.item = BoxItem.Coin;

            if(tierRoll < 36)
            {
                info.amount = 200;
            }
            else if(tierRoll < 59)
            {
                info.amount = 500;
            }
            else if(tierRoll < 77)
            {
                info.amount = 1000;
            }
            else if(tierRoll < 92)
            {
                info.amount = 2500;
            }
            else
            {
                info.amount = 5000;
            }
            
            AddCoins(info.amount, "Safe");
        }
        else if(nItem < 99.4)
        {
            // Bill tiers are 1, 3, 5, 7 and 10.
            info.item = BoxItem.Bill;
            if(tierRoll < 36)
            {
                info.amount = 1;
            }
            else if(tierRoll < 59)
            {
                info.amount = 3;
            }
            else if(tierRoll < 77)
            {
                info.amount = 5;
            }
            else if(tierRoll < 92)
            {
                info.amount = 7;
            }
            else
            {
                info.amount = 10;
            }
            
            AddBills(info.amount, "Safe");
        }
        else if(nItem < 99.6 && !AllNonRealMoneyPlayerUnlocked())
        {
            info.item = BoxItem.Car;

            int car = 0;
            do
            {
                // Draws uniformly among all cars and retries until it hits a locked car that is
                // not priced in real money.
                car = UnityEngine.Random.Range(0, players.Length);
            }
            while(players[car].priceType == PriceType.RealMoney || IsPlayerUnlocked(car));

            UnlockCarBox(car);
            // The amount carries the car index, which callers can use to show the reward.
            info.amount = car;
        }
        else if(nItem < 99.8 && !AllNonRealMoneySkinsUnlocked())
        {
            info.item = BoxItem.Skin;

            int skin = 0;
            do
            {
                skin = UnityEngine.Random.Range(0, skins.Length);
            }
            while(skins[skin].priceType == PriceType.RealMoney || IsSkinUnlocked(skin));

            UnlockSkinBox(skin);
            info.amount = skin;
        }
        else if(nItem < 99.9f)
        {
            info.item = BoxItem.Superpack_Coins;
            info.amount = 50000;
            AddCoins(info.amount, "Safe");
        }
        else
        {
            info.item = BoxItem.Superpack_Bills;
            info.amount = 100;
            AddBills(info.amount, "Safe");
        }
        return info;
    }

    /// <summary>
    /// Returns false, without showing a dialog, when the count is already at consumibleItemsMax.
    /// minimunPackIndex limits which coin packs are offered on a shortfall; the bill path does not
    /// use it.
    /// </summary>
    public bool BuyImpulse(int minimunPackIndex=1)
    {
        if(impulsesOwned >= GameController.instace.consumibleItemsMax)
        {
            return false;
        }
        if(impulse.priceType == PriceType.Coin)
        {
            if(GameData.LoadCoin() >= impulse.price)
            {
                AddCoins(-impulse.price, "Item_SpeedBoost");
                AddImpulses(1);
                Bridge.logSoftCurrencyPurchase("pur_Item_SpeedBoost", impulse.price.ToString(), "Coin");
                GameData.AddPurchaseOfType(PriceType.Coin);
                GameData.SaveToDisk();
                return true;
            }
            else if(GameData.LoadCoin() < impulse.price)
            {
                CurrentAffiliation = "BuyConsumibles_Impulse";
                AskForCoinsPackage(impulse.price, minimunPackIndex);
            }
        }
        else if(impulse.priceType == PriceType.Buck)
        {
            if(GameData.LoadBill() >= impulse.price)
            {
                AddBills(-impulse.price, "Impulse");
                AddImpulses(1);
                Bridge.logSoftCurrencyPurchase("pur_Item_SpeedBoost", impulse.price.ToString(), "Buck");
                GameData.AddPurchaseOfType(PriceType.Buck);
                GameData.SaveToDisk();
                return true;
            }
            else if(GameData.LoadBill() < impulse.price)
            {
                CurrentAffiliation = "BuyConsumibles_Impulse";
                AskForBillsPackage(impulse.price);
            }
        }
        return false; 
    }
    
    /// <summary>
    /// Updates the cache, the saved value, the disk and the HUD together. A negative amount removes
    /// impulses.
    /// </summary>
    public void AddImpulses(int amount)
    {
        impulsesOwned += amount;
        GameData.SaveImpulses(impulsesOwned);
        GameData.SaveToDisk();
        GUIController.instance.SetImpulseAmount(impulsesOwned);
    }

    /// <summary>
    /// The count and the race turbo counter change at once. Logging, saving and the HUD update wait
    /// until the consumables panel is closed and the game is not paused; the impulse mission hook
    /// runs after that.
    /// </summary>
    public IEnumerator UseImpulse()
    {
        usingImpulse = true;
        GameController.Instance.raceTapTurbo++;
        impulsesOwned--;
        while((GUIController.instance.IsPanelConsumibles() || GameAttribute.gameAttribute.pause))
        {
            if(Time.timeScale == 0)
                yield return new WaitForFixedUpdate();
            else
                yield return 0;
        }
        // One more frame passes before the bookkeeping.
        yield return 0;
        Bridge.logEventGoogleAnalytics("ItemUsed", "Impulse", "Owned_" + impulsesOwned);
        GameData.SaveImpulses(impulsesOwned);
        GUIController.instance.SetImpulseAmount(impulsesOwned);
        GameData.SaveToDisk();
        if(Missions.instance.IsMissionKeyActive("USE_IMPULSE"))
        {
            Missions.Instance.OnPlayerUsesImpulse();
        }
        if(Time.timeScale == 0)
            yield return new WaitForFixedUpdate();
        else
            yield return 0;
        // usingImpulse stays true for one frame after the bookkeeping, so a UseShield waiting on
        // it resumes only after that frame.
        usingImpulse = false;
    }

    public bool IsUsingImpulse()
    {
        return usingImpulse;
    }
    /// <summary>
    /// Changes only the cached count, not GameData or the HUD.
    /// </summary>
    public void SetImpulsesOwned(int count)
    {
        impulsesOwned = count;
    }

    public int GetImpulsesOwned()
    {
        return impulsesOwned;
    }

    /// <summary>
    /// Same flow as BuyImpulse, for shields.
    /// </summary>
    public bool BuyShield(int minimunPackIndex=1)
    {
        if(shieldsOwned >= GameController.instace.consumibleItemsMax)
        {
            return false;
        }
        if(shield.priceType == PriceType.Coin)
        {
            if(GameData.LoadCoin() >= shield.price)
            {
                AddCoins(-shield.price, "Item_Shield");
                AddShields(1);
                Bridge.logSoftCurrencyPurchase("pur_Item_Shield", shield.price.ToString(), "Coin");
                GameData.AddPurchaseOfType(PriceType.Coin);
                GameData.SaveToDisk();
                return true;
            }
            else if(GameData.LoadCoin() < shield.price)
            {
                CurrentAffiliation = "BuyConsumibles_Shield";
                AskForCoinsPackage(shield.price, minimunPackIndex);
            }
        }
        else if(shield.priceType == PriceType.Buck)
        {
            if(GameData.LoadBill() >= shield.price)
            {
                AddBills(-shield.price, "Shield");
                AddShields(1);
                Bridge.logSoftCurrencyPurchase("pur_Item_Shield", shield.price.ToString(), "Buck");
                GameData.AddPurchaseOfType(PriceType.Buck);
                GameData.SaveToDisk();
                return true;
            }
            else if(GameData.LoadBill() < shield.price)
            {
                CurrentAffiliation = "BuyConsumibles_Shield";
                AskForBillsPackage(shield.price);
            }
        }
        return false; 
    }

    /// <summary>
    /// Same as AddImpulses, for shields.
    /// </summary>
    public void AddShields(int amount)
    {
        shieldsOwned += amount;
        GameData.SaveShields(shieldsOwned);
        GameData.SaveToDisk();
        GUIController.instance.SetShieldAmount(shieldsOwned);
    }

    /// <summary>
    /// In the tutorial, the HUD count and the shield effect start at once. Outside the tutorial,
    /// the shield starts only after the wait, which also holds while an impulse is being used.
    /// StartShield is called after the wait in both cases.
    /// </summary>
    public IEnumerator UseShield()
    {
        usingShield = true;
        GameController.Instance.raceShieldHits++;
        shieldsOwned--;
        if(GameController.instace.IsDoingTutorial())
        {
            GUIController.instance.SetShieldAmount(shieldsOwned);
            GameController.instace.GetPlayerController().StartShield();
        }
        while((GUIController.instance.IsPanelConsumibles() || GameAttribute.gameAttribute.pause || IsUsingImpulse()))
        {
            if(Time.timeScale == 0)
                yield return new WaitForFixedUpdate();
            else
                yield return 0;
        }
        yield return 0;
        Bridge.logEventGoogleAnalytics("ItemUsed", "Shield", "Owned_" + shieldsOwned);
        GameData.SaveShields(shieldsOwned);
        GUIController.instance.SetShieldAmount(shieldsOwned);
        GameData.SaveToDisk();
        if(Missions.instance.IsMissionKeyActive("USE_SHIELD"))
        {
            Missions.Instance.OnPlayerUsesShield();
        }
        GameController.instace.GetPlayerController().StartShield();
        usingShield = false;
    }

    public bool IsUsingShield()
    {
        return usingShield;
    }

    /// <summary>
    /// Changes only the cached count.
    /// </summary>
    public void SetShieldsOwned(int count)
    {
        shieldsOwned = count;
    }

    public int GetShieldsOwned()
    {
        return shieldsOwned;
    }

    /// <summary>
    /// Same flow as BuyImpulse, for full multiplies.
    /// </summary>
    public bool BuyFullMultiply(int minimunPackIndex=1)
    {
        if(fullMultiplysOwned >= GameController.instace.consumibleItemsMax)
        {
            return false;
        }
        if(fullMultiply.priceType == PriceType.Coin)
        {
            if(GameData.LoadCoin() >= fullMultiply.price)
            {
                AddCoins(-fullMultiply.price, "Item_Multiplier");
                AddFullMultiplys(1);
                Bridge.logSoftCurrencyPurchase("pur_Item_Multiplier", fullMultiply.price.ToString(), "Coin");
                GameData.AddPurchaseOfType(PriceType.Coin);
                GameData.SaveToDisk();
                return true;
            }
            else if(GameData.LoadCoin() < fullMultiply.price)
            {
                CurrentAffiliation = "BuyConsumibles_Multiplier";
                AskForCoinsPackage(fullMultiply.price, minimunPackIndex);
            }
        }
        else if(fullMultiply.priceType == PriceType.Buck)
        {
            if(GameData.LoadBill() >= fullMultiply.price)
            {
                AddBills(-fullMultiply.price, "Multiplier");
                AddFullMultiplys(1);
                Bridge.logSoftCurrencyPurchase("pur_Item_Multiplier", fullMultiply.price.ToString(), "Buck");
                GameData.AddPurchaseOfType(PriceType.Buck);
                GameData.SaveToDisk();
                return true;
            }
            else if(GameData.LoadBill() < fullMultiply.price)
            {
                CurrentAffiliation = "BuyConsumibles_Multiplier";
                AskForBillsPackage(fullMultiply.price);
            }
        }
        return false;    
    }

    /// <summary>
    /// Same as AddImpulses, for full multiplies.
    /// </summary>
    public void AddFullMultiplys(int amount)
    {
        fullMultiplysOwned += amount;
        GameData.SaveFullMultiplys(fullMultiplysOwned);
        GameData.SaveToDisk();
        GUIController.instance.SetFullMultiplyAmount(fullMultiplysOwned);
    }
    
    /// <summary>
    /// Like UseImpulse, but it increments raceMultiplyValue and calls the player's FullMultiply
    /// once the wait ends.
    /// </summary>
    public IEnumerator UseFullMultiply()
    {
        usingFullMultiply = true;
        GameController.Instance.raceMultiplyValue++;
        fullMultiplysOwned--;
        while((GUIController.instance.IsPanelConsumibles() || GameAttribute.gameAttribute.pause))
        {
            if(Time.timeScale == 0)
                yield return new WaitForFixedUpdate();
            else
                yield return 0;
        }
        yield return 0;
        Bridge.logEventGoogleAnalytics("ItemUsed", "FullMultiply", "Owned_" + fullMultiplysOwned);
        GameData.SaveFullMultiplys(fullMultiplysOwned);
        GUIController.instance.SetFullMultiplyAmount(fullMultiplysOwned);
        GameData.SaveToDisk();
        if(Missions.instance.IsMissionKeyActive("USE_FULLMULTIPLY"))
        {
            Missions.Instance.OnPlayerUsesFullMultiply();
        }
        GameController.instace.GetPlayerController().FullMultiply();
        usingFullMultiply = false;
    }

    public bool IsUsingFullMultiply()
    {
        return usingFullMultiply;
    }

    public void SetFullMultiplysOwned(int count)
    {
        fullMultiplysOwned = count;
    }

    public int GetFullMultiplysOwned()
    {
        return fullMultiplysOwned;
    }

    /// <summary>
    /// A car whose first child Animation is tagged IdleAnimIni crossfades to the intro clip at
    /// normal speed. Any other car has its animation stopped. The wheels stop spinning in both
    /// cases.
    /// </summary>
    public void AnimationIni(int carIndex)
    {
        
        Animation anim = players[carIndex].player.GetComponentInChildren<Animation>();
        
        if(anim.gameObject.tag == "IdleAnimIni")
        {
            anim[animacionIni.name].speed = 1f;
            anim.CrossFade(animacionIni.name);
        }else
            anim.Stop();
            
            
        foreach(WheelRotation w in players[carIndex].player.GetComponentsInChildren<WheelRotation>())
            w.DisableRotation();
    }
    
    /// <summary>
    /// Race counterpart of AnimationIni: the tagged animation crossfades to the race clip, and any
    /// other animation plays its default clip. The wheels spin at rate 1.
    /// </summary>
    public void AnimationRace(int carIndex)
    {
        
        Animation anim = players[carIndex].player.GetComponentInChildren<Animation>();
        
        if(anim.gameObject.tag == "IdleAnimIni")
        {
            anim[animacionRace.name].speed = 1.0f;
            anim.CrossFade(animacionRace.name);
        }else
            anim.Play();
        
        foreach(WheelRotation w in players[carIndex].player.GetComponentsInChildren<WheelRotation>())
            w.EnableRotation(1f);
    }
    void InitEnemyFollow()
    {
        enemyFollow.name = "EnemyFollow";
        enemyFollow.GetComponent<ControllerEnemyFollow>().enabled = false;
    }

    /// <summary>
    /// Shows the enemy 5 units behind its parent origin, facing forward. The StopCoroutine calls
    /// use string names, which stop only coroutines started by name on this component.
    /// </summary>
    public void StartEnemyAnimation()
    {
        enemyAnim = true;
        enemyFollow.SetActive(true);
        StopCoroutine("WaitInput");
        StopCoroutine("MoveToCar");
        enemyFollow.transform.localPosition = new Vector3(0, 0, -5);
        enemyFollow.transform.localRotation = Quaternion.Euler(0, 0, 0);

    }
    /// <summary>
    /// Switches from the menu to the intro. It stops the camera drift and light blinking, halts
    /// coroutines started on this component (such as InitParticles if it is still waiting), sets
    /// headlights by time of day, and plays the camera and bank animations from the poses Init set.
    /// </summary>
    public void StartAnimation()
    {
        anim = true;
        camSpring = false;
        lightsMM = false;
        StopAllCoroutines();
        players[carIndex].player.GetComponent<Controller>().TurnPoliceLightsOff();
        if(SettingMaterial.instance.IsNight())
        {
            players[carIndex].player.GetComponent<Controller>().TurnHeadLightsOn();
            enemyFollow.GetComponent<ControllerEnemyFollow>().TurnHeadLightsOn();
        }
        else
        {
            players[carIndex].player.GetComponent<Controller>().TurnHeadLightsOff();
            enemyFollow.GetComponent<ControllerEnemyFollow>().TurnHeadLightsOff();
        }
        CameraFollow.instace.GetComponent<Animation>().Play("Ini");
        for(int i=0; i<bankDoors.Length; i++)
        {
            bankDoors[i].Play();
        }
		for(int i=0; i<bankPolices.Length; i++)
        {
            bankPolices[i].Play();
        }
        // The player controller may not exist yet, so it is checked for null before disabling its
        // pilot.
        if(GameController.instace.GetPlayerController()!=null)
            GameController.instace.GetPlayerController().DisablePilot();
    }

    public void EndEnemyAnimation()
    {
        enemyAnim = false;
    }

    /// <summary>
    /// Clears the intro flag and stops the camera animation that StartAnimation played.
    /// </summary>
    public void EndAnimation()
    {
        anim = false;
        CameraFollow.instace.GetComponent<Animation>().Stop();
    }

    public bool IsEnemyAnimation()
    {
        return enemyAnim;
    }

    public bool IsAnimation()
    {
        return anim;
    }

    /// <summary>
    /// Sets the runtime flag and the saved flag together. RefundNoAds reverses both.
    /// </summary>
    public void BuyNoAds()
    {
        GameController.instace.noAds = true;
        GameData.SaveNoAds(true);
        GameData.SaveToDisk();
    }

    public void RefundNoAds()
    {
        GameController.instace.noAds = false;
        GameData.SaveNoAds(false);
        GameData.SaveToDisk();
    }

    /// <summary>
    /// Same pattern as BuyNoAds, for the double-coins flag.
    /// </summary>
    public void BuyCoinsx2()
    {
        GameController.instace.coinsx2 = true;
        GameData.SaveCoinsx2(true);
        GameData.SaveToDisk();
    }

    public void RefundCoinsx2()
    {
        GameController.instace.coinsx2 = false;
        GameData.SaveCoinsx2(false);
        GameData.SaveToDisk();
    }
    
    /// <summary>
    /// Linear search by Id that returns null when no pack matches.
    /// </summary>
    public Purchases.Pack GetPackWithId(string id)
    {
        int i =0;
        for(; i<packs.Length && packs[i].Id != id; i++);
        return i < packs.Length ? packs[i] : null;
    }

    /// <summary>
    /// Counts as unlocked if either the default or the shop starter pack flag is saved, or if the
    /// first car and first skin that the default pack unlocks are both already owned. Both packs
    /// must exist and name existing entries, since the null results are used without checks.
    /// </summary>
    public bool IsStarterPackUnlocked()
    {
        Purchases.Pack defaulPack = GetPackWithId("com.alletro.robberraceescape.packstarter");
        Purchases.Pack shopPack = GetPackWithId("com.alletro.robberraceescape.starterpackshop");
        return GameData.IsPackUnlocked(defaulPack.GameDataId) 
                || GameData.IsPackUnlocked(shopPack.GameDataId)
                || (GetVehicleById(defaulPack.UnlockableVehiclesId[0]).isUnLock 
                    && GetCharacterById(defaulPack.UnlockableCharactersId[0]).isUnLock);
    }

    /// <summary>
    /// Called with a store id. It plays the sound, then credits and logs the matching coin pack
    /// under CurrentAffiliation. An unknown id credits nothing, but the sound still plays.
    /// </summary>
    public void BuyPackCoins(string packId)
    {
        SoundManager.Instance.Play("BuyClick");
        int i =0;
        for(; i<buyCoinsIds.Length && buyCoinsIds[i] != packId; i++);
        if(i < buyCoinsIds.Length)
        {
            Bridge.logRealMoneyPurchase("Coins_" + buyCoinsAmount[i], 1, CurrentAffiliation, Bridge.getProductLocalizedPrice(packId));
            AddCoins(buyCoinsAmount[i], "CoinPack");
        }
    }

    /// <summary>
    /// Bill version of BuyPackCoins. It also clears a pending save-me purchase, and resumes the
    /// save-me flow if that purchase started it.
    /// </summary>
    public void BuyPackBills(string packId)
    {
        SoundManager.Instance.Play("BuyClick");
        int i =0;
        for(; i<buyBucksIds.Length && buyBucksIds[i] != packId; i++);
        if(i < buyBucksIds.Length)
        {
            Bridge.logRealMoneyPurchase("Bucks_" + buyBillsAmount[i], 1, CurrentAffiliation, Bridge.getProductLocalizedPrice(packId));
            AddBills(buyBillsAmount[i], "BuckPack");
        }
        if(GameData.LoadBuyingNutsFromSaveMe())
        {
            GameData.SaveBuyingNutsFromSaveMe(false);
            // The flow resumes only if the game is still playing and the player has no life left.
            // DoSaveMe runs 0.1 seconds later through Invoke, which finds it by name, so renaming
            // the method breaks this call.
            if(GameController.instace.IsPlaying() && GameAttribute.gameAttribute.life<=0)
                Invoke("DoSaveMe", 0.1f);
        }

    }

    /// <summary>
    /// Fills priceText for every car. Soft-currency cars show their numeric price, e.g. 1500
    /// becomes 1500. RealMoney cars show the store's localized price on Android and iOS when the
    /// store is loaded and connected; otherwise they get price -1 and BUY, and on mobile a store
    /// load is started.
    /// </summary>
    public void LoadVehiclePrices()
    {
        for(int i=0; i<instance.players.Length; i++)
        {
            CharacterData character = instance.players[i];
            if(character.priceType != ShopCharacter.PriceType.RealMoney)
			{
                character.priceText = string.Empty + character.price;
            }
		}

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Bridge.IsStoreLoaded && Bridge.IsConnected)
            {
                foreach (CharacterData data in Instance.players)
                {
                    if (data.priceType == ShopCharacter.PriceType.RealMoney)
                    {
                        data.priceText = Bridge.getProductLocalizedPrice(data.productId);
                    }
                }
            }
            else
            {
                Bridge.loadStore();
                setDefaultPriceForVehicles();
            }
        }
        else
        {
            setDefaultPriceForVehicles();
        }
    }

    /// <summary>
    /// Marks RealMoney cars as unpriced with -1 and the text BUY.
    /// </summary>
    private void setDefaultPriceForVehicles()
    {
        foreach(CharacterData data in Instance.players)
        {
            if(data.priceType == ShopCharacter.PriceType.RealMoney)
            {
                data.price = -1;
                data.priceText = "BUY";
            }
        }
    }

    /// <summary>
    /// Skin counterpart of LoadVehiclePrices.
    /// </summary>
    public void LoadCharacterPrices()
    {
        for (int i=0; i<skins.Length; i++)
        {
            SkinData skin = skins[i];
            if(skin.priceType != ShopCharacter.PriceType.RealMoney)
			{
                skin.priceText = string.Empty + skin.price;
            }
		}

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Bridge.IsStoreLoaded && Bridge.IsConnected)
            {   
                foreach (SkinData skin in skins)
                {
                    if (skin.priceType == ShopCharacter.PriceType.RealMoney)
                    {
                        skin.priceText = Bridge.getProductLocalizedPrice(skin.productId);
                    }
                }
            }
            else
            {
                Bridge.loadStore();
                setDefaultPriceForCharacters();
            }
        }
        else
        {
            setDefaultPriceForCharacters();
        }
    }

    private void setDefaultPriceForCharacters()
    {
        foreach(SkinData skin in skins)
        {
            if(skin.priceType == ShopCharacter.PriceType.RealMoney)
            {
                skin.priceText = "BUY";
                skin.price = -1;
            }
        }
    }

    /// <summary>
    /// Reached only through Invoke by name from BuyPackBills. It resumes the countdown and then
    /// runs the save-me action.
    /// </summary>
    private void DoSaveMe()
    {
        GameController.instace.ResumeSaveMeCountDown();
        GUICallbacks.instance.OnClickGPSaveMe();
    }

    /// <summary>
    /// On mobile, shows the free-coins rewarded ad if one is ready and resets the ad timer; the
    /// coins are not granted here. If no ad is ready, it requests one and shows a notice. On other
    /// platforms, the coins are granted directly.
    /// </summary>
    public void FreeCoins()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) 
        {
            if(Bridge.isAvailableHZIncentivizedAd("free-coins"))
            {
                Bridge.showHZIncentivizedAd("free-coins");
                AppEventHandler.ResetAdvertisingTimer();
                Bridge.logEventGoogleAnalytics("Ads", "Show Rewarded", "free-coins");
            }
            else
            {
                Bridge.fetchHZIncentivizedAd("free-coins");
                Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_27"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_28"));
            }
        }
        else
        {
            SoundManager.Instance.Play("BuyClick");
            AddCoins(freeCoins, "FreeCoins");
        }
    }

    /// <summary>
    /// Same flow as FreeCoins for the free-box ad. Off mobile, it plays the sound and opens a free
    /// box at once through UseFreeBox.
    /// </summary>
    public void FreeBox()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) 
        {
            if(Bridge.isAvailableHZIncentivizedAd("free-box"))
            {
                Bridge.showHZIncentivizedAd("free-box");
                Bridge.logEventGoogleAnalytics("Ads", "Show Rewarded", "free-box");
                AppEventHandler.ResetAdvertisingTimer();
            }
            else
            {
                Bridge.fetchHZIncentivizedAd("free-box");
                Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_27"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_28"));
            }
        }
        else
        {
            SoundManager.Instance.Play("BuyClick");
            UseFreeBox();
        }
    }

    /// <summary>
    /// Counts one use and records the time; both feed IsFreeBoxAvailable. It then opens the box
    /// reward panel and disables the free box button.
    /// </summary>
    public void UseFreeBox()
    {
        GameData.SaveFreeBoxCount(GameData.LoadFreeBoxCount() + 1);
        GameData.SaveFreeBoxUsedTime();
        GUIController.instance.OpenPanelReward(GUIController.RewardType.Box);
        GUIController.instance.DisableFreeBoxBtt();
    }

    /// <summary>
    /// Records the reset time and zeroes the count, so maxFreeBoxes more boxes can be used.
    /// </summary>
    public void ResetFreeBox()
    {
        GameData.SaveFreeBoxResetTime();
        GameData.SaveFreeBoxCount(0);
    }

    /// <summary>
    /// Saved ticks plus freeBoxWaitPeriod minutes, e.g. a box used at time T with a wait of 30
    /// gives T plus 30 minutes. A saved value of 0 starts from the minimum DateTime, so the box is
    /// usable at once.
    /// </summary>
    public DateTime GetNextFreeBoxTime()
    {
        return new DateTime(GameData.LoadFreeBoxUsedTime()).AddMinutes(freeBoxWaitPeriod);
    }

    /// <summary>
    /// Compares against the current UTC ticks.
    /// </summary>
    public bool IsFreeBoxUsableTime()
    {
        return DateTime.UtcNow.Ticks > GetNextFreeBoxTime().Ticks;
    }

    public bool MaxFreeBoxes()
    {
        return GameData.LoadFreeBoxCount() >= instance.maxFreeBoxes;
    }
    
    /// <summary>
    /// Both the count limit and the wait period must allow another box.
    /// </summary>
    public bool IsFreeBoxAvailable()
    {
        return GameData.LoadFreeBoxCount() < instance.maxFreeBoxes && instance.IsFreeBoxUsableTime();
    }

    /// <summary>
    /// Saved reset ticks plus freeBoxResetPeriod hours.
    /// </summary>
    public DateTime GetNextFreeBoxResetTime()
    {
        return new DateTime(GameData.LoadFreeBoxResetTime()).AddHours(freeBoxResetPeriod);
    }

    /// <summary>
    /// Zero saved ticks means no reset has been recorded yet, so a reset is due at once.
    /// </summary>
    public bool IsFreeBoxResetTime()
    {
        return  GameData.LoadFreeBoxResetTime() == 0 || DateTime.UtcNow.Ticks > GetNextFreeBoxResetTime().Ticks;
    }

    /// <summary>
    /// On mobile, pauses the save-me countdown before showing the rewarded ad. If no ad is ready,
    /// it requests one and shows a notice. Off mobile, it completes the save-me as if the video had
    /// finished.
    /// </summary>
    public void FreeSaveMe()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) 
        {
            if(Bridge.isAvailableHZIncentivizedAd("save-me"))
            {
                GameController.instace.PauseSaveMeCountDown();
                Bridge.showHZIncentivizedAd("save-me");
                Bridge.logEventGoogleAnalytics("Ads", "Show Rewarded", "save-me");
            }
            else
            {
                Bridge.fetchHZIncentivizedAd("save-me");
                Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_27"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_28"));
            }
        }
        else
        {
            GUICallbacks.instance.OnGPSaveMeVideoComplete();
        }
    }

    /// <summary>
    /// Adds a signed amount, saves it, flushes to disk, refreshes the HUD and logs the new balance.
    /// The format +#;-#;+0 writes 200 as +200, -150 as -150 and 0 as +0, so the concept Safe with
    /// 200 logs Safe+200.
    /// </summary>
    public void AddCoins(int amount, string concept)
    {
        GameData.SaveCoin(GameData.LoadCoin() + amount);
        GameData.SaveToDisk();
        GUIController.instance.SetTotalCoins(GameData.LoadCoin());
        Bridge.logEventGoogleAnalytics("CoinsBalanceChange", concept + amount.ToString("+#;-#;+0"), GameData.LoadCoin().ToString());
    }

    /// <summary>
    /// Bill counterpart of AddCoins, with the same amount formatting.
    /// </summary>
    public void AddBills(int amount, string concept)
    {
        GameData.SaveBill(GameData.LoadBill() + amount);
        GameData.SaveToDisk();
        GUIController.instance.SetTotalBills(GameData.LoadBill());
        Bridge.logEventGoogleAnalytics("BucksBalanceChange", concept + amount.ToString("+#;-#;+0"), GameData.LoadBill().ToString());
    }

    public GameObject GetPlayer()
    {
        return players[carIndex].player;
    }

    public GameObject GetEnemy()
    {
        return enemyFollow;
    }

    public int GetSelectedCar()
    {
        return carIndex;
    }

    public Texture GetSkin()
    {
        return skins[skinIndex].skin;
    }

    public int GetSelectedSkin()
    {
        return skinIndex;
    }

    /// <summary>
    /// Enables the pilot on every car's Controller. DisablePilots below does the reverse.
    /// </summary>
    public void EnablePilots()
    {
        for(int i=0; i<players.Length; i++)
        {
            Controller controller = players[i].player.GetComponent<Controller>();
            controller.EnablePilot();
        }
    }

    public void DisablePilots()
    {
        for(int i=0; i<players.Length; i++)
        {
            Controller controller = players[i].player.GetComponent<Controller>();
            controller.DisablePilot();
        }
    }
    
    public void EnablePilot(int i)
    {
        Controller controller = players[i].player.GetComponent<Controller>();
        controller.EnablePilot();
    }
    public void DisablePilot(int i)
    {
        Controller controller = players[i].player.GetComponent<Controller>();
        controller.DisablePilot();
    }

    /// <summary>
    /// Shows the sidewalks if assigned and hides the buildings. ShowBuildingsBehind does the
    /// opposite.
    /// </summary>
    public void ShowSidewalksBehind()
    {
        if(sidewalksBehind)
            sidewalksBehind.SetActive(true);
        buildingsBehind.SetActive(false);
    }
    public void ShowBuildingsBehind()
    {
        if(sidewalksBehind)
            sidewalksBehind.SetActive(false);
        buildingsBehind.SetActive(true);
    }

    /// <summary>
    /// Blinks the selected car's police lights: on for just over one second, then off for just over
    /// three, re-applying the current state every frame. Example: lights turned on at t=10 go off
    /// on the first frame after t=11 and come on again after t=14.
    /// </summary>
    void PlayerPoliceLights()
    {
        if(policeLightsOn)
        {
            if(Time.time - policeLightsTime > 1)
            {
                players[carIndex].player.GetComponent<Controller>().TurnPoliceLightsOff();
                policeLightsOn = false;
                policeLightsTime = Time.time;
            }
            else
            {
                players[carIndex].player.GetComponent<Controller>().TurnPoliceLightsOn();
            }
        }
        else
        {
            if(Time.time - policeLightsTime > 3)
            {
                players[carIndex].player.GetComponent<Controller>().TurnPoliceLightsOn();
                policeLightsOn = true;
                policeLightsTime = Time.time;
            }
            else
            {
                players[carIndex].player.GetComponent<Controller>().TurnPoliceLightsOff();
            }
        }
        
    }

    /// <summary>
    /// Same blink cycle as PlayerPoliceLights, with the on and off durations taken from the
    /// selected car's Controller.headLightsOn and headLightsOff.
    /// </summary>
    void PlayerHeadLights()
    {
        Controller controller = players[carIndex].player.GetComponent<Controller>();
        if(headLightsOn)
        {
            if(Time.time - headLightsTime > controller.headLightsOn)
            {
                controller.TurnHeadLightsOff();
                headLightsOn = false;
                headLightsTime = Time.time;
            }
            else
            {
                controller.TurnHeadLightsOn();
            }
        }
        else
        {
            if(Time.time - headLightsTime > controller.headLightsOff)
            {
                controller.TurnHeadLightsOn();
                headLightsOn = true;
                headLightsTime = Time.time;
            }
            else
            {
                controller.TurnHeadLightsOff();
            }
        }
        
    }
}
