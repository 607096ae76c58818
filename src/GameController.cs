// The race: starts a run (intro and countdown), keeps the run's counters, turns a crash into the
// save-me offer and ends the run when the offer runs out. Also the lanes' geometry.
using System;
using System.Collections;
using UnityEngine;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// The single instance, set in Awake and read by other scripts through Instance or this field
    /// directly (Missions subscribes through it in Start); a second GameController would replace
    /// it.
    /// </summary>
    public static GameController instace;
    public static GameController Instance { get { return instace; } }

    /// <summary>
    /// Lanes are counted from 0 and Play starts the player in lane lanes / 2, which is the middle
    /// lane for an odd count (lane 1 of 0..2 when lanes is 3).
    /// </summary>
    public int lanes = 3;
    public float laneWidth = 2.5f;
    public float introTime = 3f;
    public float tutorialTime = 15f;
    /// <summary>
    /// Seconds of the save-me offer after a crash; time while the game is paused or the countdown
    /// is held does not count.
    /// </summary>
    public float saveMeTime = 5f;
    // Bucks asked for the 1st, 2nd, ... save me of a run; the last one repeats.
    public int[] saveMeCosts = { 1, 2, 4 };
    public int consumibleItemsMax = 10;
    public int coinMultiplyValue = 2;
    public GameObject billParticles;
    public GameObject dustParticles;
    public GameObject newspaperParticles;
    public GameObject roadParticles;

    [HideInInspector] public bool noAds;
    [HideInInspector] public bool coinsx2;
    /// <summary>
    /// Grows only while PlayerIsRunning, so the intro, pauses and the save-me offer are left out of
    /// it.
    /// </summary>
    [HideInInspector] public float raceTime;
    [HideInInspector] public int raceTapTurbo;
    [HideInInspector] public int raceShieldHits;
    [HideInInspector] public int raceMultiplyValue = 1;
    [HideInInspector] public int magicBoxCount;

    /// <summary>
    /// Each event starts with an empty delegate, so it can be raised without a null check even when
    /// nothing has subscribed.
    /// </summary>
    public event Action OnPlay = delegate { };
    public event Action OnGameFinished = delegate { };
    public event Action OnPlayerUsedSaveMe = delegate { };

    public bool Tutorial { get; set; }

    /// <summary>
    /// True from Play until EndPlaying, including after GameOver; runSaved keeps SaveRun to one
    /// call per run.
    /// </summary>
    private bool playing;
    private bool runSaved;
    private bool saveMePaused;
    private float saveMeLeft;
    private Controller player;

    void Awake()
    {
        instace = this;
        noAds = GameData.LoadNoAds();
        coinsx2 = GameData.LoadCoinsx2();
        Tutorial = GameData.LoadTutorial();
    }

    void Update()
    {
        if (PlayerIsRunning())
            raceTime += Time.deltaTime;
    }

    /// <summary>
    /// The run's counters are reset before the intro, while isPlaying stays false, so raceTime and
    /// the tutorial timer stand still until the countdown ends. OnPlay is raised last, so
    /// subscribers such as Missions read the counters after they are zeroed.
    /// </summary>
    public IEnumerator Play()
    {
        GameAttribute attr = GameAttribute.gameAttribute;
        attr.isPlaying = false;
        attr.pause = false;
        attr.suspended = false;
        attr.coin = 0;
        attr.bill = 0;
        attr.distance = 0;
        attr.life = 1;
        attr.saveMeCount = 0;
        raceTime = 0;
        raceTapTurbo = 0;
        raceShieldHits = 0;
        raceMultiplyValue = 1;
        magicBoxCount = 0;
        runSaved = false;
        playing = true;

        ShopCharacter shop = ShopCharacter.instance;
        player = shop.GetPlayer().GetComponent<Controller>();
        player.enabled = true;
        // lanes / 2 with integer division: 3 gives lane 1, 4 gives lane 2.
        player.ResetRun(lanes / 2);
        PatternSystem.instance.ResetItems(player.transform.position.z);

        shop.StartAnimation();
        shop.StartEnemyAnimation();
        shop.AnimationRace(shop.GetSelectedCar());
        GUIController.instance.EnableCountDown();
        // The intro clock only moves while not paused: with introTime 3 and a one-second pause,
        // the countdown takes four seconds of real time.
        float t = 0;
        while (t < introTime)
        {
            if (!attr.pause)
                t += Time.deltaTime;
            yield return null;
        }
        shop.EndAnimation();
        shop.EndEnemyAnimation();

        GUIController.instance.StartPlaying();
        GUIController.instance.EnableGo();
        // IsDoingTutorial also needs playing, which was set to true above.
        if (IsDoingTutorial())
        {
            GUIController.instance.EnableTutorial();
            StartCoroutine("EndTutorial");
        }
        else
        {
            GUIController.instance.EnablePauseBtt();
            GUIController.instance.ShowConsumiblesBtt();
        }
        attr.isPlaying = true;
        OnPlay();
    }

    /// <summary>
    /// Counts only time in which the player is running, so pauses, the intro and a save-me offer do
    /// not shorten the tutorial. If the run ends first, EndPlaying stops this coroutine and the
    /// saved flag stays on for the next run.
    /// </summary>
    private IEnumerator EndTutorial()
    {
        float t = 0;
        while (t < tutorialTime)
        {
            if (PlayerIsRunning())
                t += Time.deltaTime;
            yield return null;
        }
        Tutorial = false;
        GameData.SaveTutorial(false);
        GameData.SaveToDisk();
        GUIController.instance.OnTutorialFinished();
    }

    // Home, restart and the shop end a run here; the score panel stays up until then.
    public void EndPlaying()
    {
        if (!playing)
            return;
        playing = false;
        StopAllCoroutines();
        SaveRun();
        GameAttribute.gameAttribute.isPlaying = false;
        GameAttribute.gameAttribute.pause = false;
        player.enabled = false;
        player = null;
        PatternSystem.instance.ResetItems(0);
        GUIController.instance.StopPlaying();
    }

    public bool IsPlaying()
    {
        return playing;
    }

    /// <summary>
    /// False during the intro (isPlaying not yet set), while paused, and after a crash until SaveMe
    /// restores life to 1.
    /// </summary>
    public bool PlayerIsRunning()
    {
        GameAttribute attr = GameAttribute.gameAttribute;
        return attr.isPlaying && !attr.pause && attr.life > 0;
    }

    /// <summary>
    /// Tutorial alone stays true between runs; this also needs a run in progress.
    /// </summary>
    public bool IsDoingTutorial()
    {
        return Tutorial && playing;
    }

    /// <summary>
    /// Rereads the saved flag, which EndTutorial may have cleared, and hides all tutorial UI.
    /// </summary>
    public void TutorialInit()
    {
        Tutorial = GameData.LoadTutorial();
        TutorialHide();
    }

    public void TutorialHide()
    {
        GUIController.instance.DisableTutorial();
        GUIController.instance.DisableTutorialText();
        GUIController.instance.DisableTutorialBack();
    }

    public Controller GetPlayerController()
    {
        return player;
    }

    /// <summary>
    /// The lanes are centred on x = 0: 3 lanes 2.5 apart give -2.5 and 2.5, and 4 lanes give -3.75
    /// and 3.75.
    /// </summary>
    public float GetLeftLaneX()
    {
        return -(lanes - 1) * laneWidth / 2f;
    }

    public float GetRightLaneX()
    {
        return (lanes - 1) * laneWidth / 2f;
    }

    public float GetSizeLaneX()
    {
        return laneWidth;
    }

    // SAVE ME

    // Called by the player's Controller when it hits an obstacle without a shield.
    public void Crash()
    {
        GameAttribute.gameAttribute.life = 0;
        saveMeLeft = saveMeTime;
        saveMePaused = false;
        GUIController.instance.SaveMeOn(saveMeTime);
        StartCoroutine("SaveMeCountDown");
    }

    /// <summary>
    /// It counts down only while neither held nor paused, and it never shows a value below 0. With
    /// saveMeTime 5 and a two-second hold, it ends seven seconds after the crash. It is started by
    /// name so that SaveMe can stop it with StopCoroutine("SaveMeCountDown").
    /// </summary>
    private IEnumerator SaveMeCountDown()
    {
        while (saveMeLeft > 0)
        {
            if (!saveMePaused && !GameAttribute.gameAttribute.pause)
                saveMeLeft -= Time.deltaTime;
            GUIController.instance.SaveMeUpdate(Mathf.Max(0, saveMeLeft));
            yield return null;
        }
        GameOver();
    }

    /// <summary>
    /// The save-me count is clamped to the last cost: with { 1, 2, 4 }, counts 0, 1 and 2 cost 1, 2
    /// and 4, and a count of 5 also costs 4.
    /// </summary>
    public int GetSaveMeCost()
    {
        return saveMeCosts[Mathf.Clamp(GameAttribute.gameAttribute.saveMeCount, 0, saveMeCosts.Length - 1)];
    }

    // Continues the run once the save me is paid (bucks) or earned (video).
    public void SaveMe()
    {
        // It is stopped before anything else, so the countdown cannot reach GameOver after the run
        // was saved.
        StopCoroutine("SaveMeCountDown");
        // The increment raises the next GetSaveMeCost, and life 1 makes PlayerIsRunning true
        // again.
        GameAttribute.gameAttribute.saveMeCount++;
        GameAttribute.gameAttribute.life = 1;
        GUIController.instance.SaveMeOff();
        PatternSystem.instance.ResetItems(player.transform.position.z);
        OnPlayerUsedSaveMe();
    }

    // A purchase or video for the save me failed: the offer starts over.
    public void ResetSaveMe()
    {
        // The countdown coroutine is still running, so the offer simply continues from the full
        // time.
        saveMeLeft = saveMeTime;
        saveMePaused = false;
    }

    public void PauseSaveMeCountDown()
    {
        // This hold is separate from the game's pause flag; the countdown stands still while
        // either one is set.
        saveMePaused = true;
    }

    public void ResumeSaveMeCountDown()
    {
        saveMePaused = false;
    }

    /// <summary>
    /// Reached only when the save-me countdown runs out. It clears isPlaying but leaves playing
    /// true, so EndPlaying still tears the run down later. The high score compares the distance
    /// truncated to an int: 123.9 counts as 123.
    /// </summary>
    private void GameOver()
    {
        GameAttribute attr = GameAttribute.gameAttribute;
        attr.isPlaying = false;
        GUIController.instance.SaveMeOff();
        SaveRun();
        if ((int)attr.distance > GameData.LoadHighScore())
            GameData.SaveHighScore((int)attr.distance);
        // The total number of finished runs is kept directly in PlayerPrefs under "Races". It is
        // written to disk with the save that follows.
        PlayerPrefs.SetInt("Races", PlayerPrefs.GetInt("Races", 0) + 1);
        GameData.SaveToDisk();
        OnGameFinished();
        GUIController.instance.StartCoroutine(GUIController.instance.EndRace());
    }

    // The run's coins and bucks join the saved totals once per run.
    private void SaveRun()
    {
        if (runSaved)
            return;
        runSaved = true;
        GameData.SaveCoin(GameData.LoadCoin() + GameAttribute.gameAttribute.coin);
        GameData.SaveBill(GameData.LoadBill() + GameAttribute.gameAttribute.bill);
        GameData.SaveToDisk();
    }

    // Every RacesBetweenAds runs the "score-menu" interstitial is asked for.
    public IEnumerator OnScorePanelOpened()
    {
        // Every opening is counted. The counter is reset only when an ad is asked for, so with
        // noAds or Tutorial set it keeps rising past the threshold.
        AppEventHandler.UpdateAddRaces();
        if (AppEventHandler.GetAddRaces() >= AppEventHandler.RacesBetweenAds && !noAds && !Tutorial)
        {
            AppEventHandler.RasetAddRaces();
            AlleTro.Bridge.showHZInterstitialAd("score-menu");
            AlleTro.Bridge.logEventGoogleAnalytics("Ads", "Show Static", "score-menu");
        }
        // The coroutine finishes in its first step; it never waits.
        yield break;
    }
}
