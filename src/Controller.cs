// The player's vehicle in a race: drives along +z, changes lane with the arrow keys, picks up the
// items that PatternSystem lays ahead and keeps the power-up timers that the HUD shows. Also its
// lights and pilot in the showroom.
using System;
using UnityEngine;

public class Controller : MonoBehaviour
{
    public float speed = 12f;
    // Speed while sprint or impulse runs.
    public float sprintSpeed = 20f;
    public float laneChangeSpeed = 15f;
    // An item in the player's lane is reached within this z-distance.
    public float hitDistance = 1f;
    // The magnet pulls the coins of every lane up to this far ahead.
    public float magnetDistance = 15f;
    public float sprintDuration = 5f;
    public float magnetDuration = 8f;
    public float multiplyDuration = 10f;
    public float coinMultiplyDuration = 10f;
    public float impulseDuration = 3f;
    public float shieldDuration = 10f;
    public float headLightsOn = 0.5f;
    public float headLightsOff = 4f;
    public GameObject headLights;
    public GameObject policeLights;
    public GameObject pilot;

    [HideInInspector] public float timeSprint;
    [HideInInspector] public float timeMagnet;
    [HideInInspector] public float timeMultiply;
    [HideInInspector] public float timeCoinMultiply;
    [HideInInspector] public float timeImpulse;
    [HideInInspector] public float timeShield;

    /// <summary>
    /// Index of the target lane, from 0 to the controller's lanes minus 1; ResetRun sets it and the
    /// arrow keys move it.
    /// </summary>
    private int lane;
    private bool fullMultiply;
    private int impulsesStarted;
    /// <summary>
    /// The mission's score multiplier reward, read once when the run starts and never below 1.
    /// </summary>
    private int missionMultiplier;
    /// <summary>
    /// The pause state last passed to the nitro particles, so they are paused or resumed only when
    /// the game's pause flag changes.
    /// </summary>
    private bool racePaused;
    private ParticlesSystem fx;

    void Awake()
    {
        fx = GetComponent<ParticlesSystem>();
    }

    // Called by GameController when a run starts.
    public void ResetRun(int startLane)
    {
        lane = startLane;
        timeSprint = timeMagnet = timeMultiply = timeCoinMultiply = timeImpulse = timeShield = 0;
        fullMultiply = false;
        impulsesStarted = 0;
        missionMultiplier = Math.Max(1, Missions.instance.GetScoreMultiplyReward());
        racePaused = false;
        if (fx)
        {
            fx.DisableAll();
            fx.EnableDerrapeInicial();
        }
    }

    void Update()
    {
        GameController gc = GameController.instace;
        // The nitro's particles stop while the race is paused and go on with it.
        if (fx && GameAttribute.gameAttribute.pause != racePaused)
        {
            racePaused = GameAttribute.gameAttribute.pause;
            if (racePaused)
                fx.PauseNitro();
            else
                fx.ResumeNitro();
        }
        if (!gc.PlayerIsRunning())
            return;
        float dt = Time.deltaTime;
        if (Input.GetKeyDown(KeyCode.LeftArrow) && lane > 0)
            lane--;
        if (Input.GetKeyDown(KeyCode.RightArrow) && lane < gc.lanes - 1)
            lane++;
        // Each impulse used from the boost panel runs once the race runs again.
        if (gc.raceTapTurbo > impulsesStarted)
        {
            impulsesStarted++;
            timeImpulse = impulseDuration;
            if (fx)
                fx.EnableStartNitro();
        }
        UpdateTimers(dt);

        float v = IsSprintActive() || IsImpulseActive() ? sprintSpeed : speed;
        Vector3 p = transform.position;
        float step = laneChangeSpeed * dt;
        // The vehicle moves toward the lane's x, which is the left lane's x plus lane times the
        // lane width, by at most laneChangeSpeed times dt each frame; at 15 and dt 0.02, that is
        // 0.3 units a frame.
        p.x += Mathf.Clamp(gc.GetLeftLaneX() + lane * gc.GetSizeLaneX() - p.x, -step, step);
        p.z += v * dt;
        transform.position = p;
        // Distance counts as score, so each metre driven is weighted by the current score
        // multiplier.
        GameAttribute.gameAttribute.distance += v * dt * ScoreMultiplier();
        if (IsCoinMultiplyActive())
            GUIController.instance.FlashCoins();
        CheckItems(p.z);
    }

    // As the HUD's "X<n>" shows it: the mission reward when the run started plus full multiply, times
    // the multiply power-up.
    private int ScoreMultiplier()
    {
        // Example: a mission reward of 2 plus a raceMultiplyValue of 2 gives 4, and an active
        // multiply power-up with multiplyValue 2 makes that 8.
        int m = missionMultiplier;
        if (fullMultiply)
            m += GameController.instace.raceMultiplyValue;
        if (IsMultiplyActive())
            m *= GameAttribute.gameAttribute.multiplyValue;
        return m;
    }

    private void UpdateTimers(float dt)
    {
        // The states are taken before the timers drop, so each end action runs only on the one
        // frame a timer reaches zero.
        bool sprint = IsSprintActive(), magnet = timeMagnet > 0, multiply = IsMultiplyActive(), shield = IsShieldActive();
        timeSprint = Mathf.Max(0, timeSprint - dt);
        timeMagnet = Mathf.Max(0, timeMagnet - dt);
        timeMultiply = Mathf.Max(0, timeMultiply - dt);
        timeCoinMultiply = Mathf.Max(0, timeCoinMultiply - dt);
        timeImpulse = Mathf.Max(0, timeImpulse - dt);
        timeShield = Mathf.Max(0, timeShield - dt);
        if (multiply && !IsMultiplyActive())
            GUIController.instance.EndScoreX2();
        if (fx && sprint && !IsSprintActive())
            fx.DisableNitro();
        if (fx && magnet && timeMagnet == 0)
            fx.DisableMagnet();
        if (fx && shield && !IsShieldActive())
            fx.DisableShield();
    }

    private void CheckItems(float z)
    {
        PatternSystem ps = PatternSystem.instance;
        // The list is walked from its end, so if Take removes the taken item from ps.items, the
        // items still to be checked keep their indices.
        for (int i = ps.items.Count - 1; i >= 0; i--)
        {
            PatternSystem.Item it = ps.items[i];
            float dz = it.gameObject.transform.position.z - z;
            // A hit needs the same lane and a z-distance of at most hitDistance either way; the
            // magnet takes coins of any lane from hitDistance behind up to magnetDistance ahead.
            bool reached = it.lane == lane && Mathf.Abs(dz) <= hitDistance;
            bool pulled = it.kind == PatternSystem.Coin && timeMagnet > 0 && dz >= -hitDistance && dz <= magnetDistance;
            if (reached || pulled)
            {
                // The position is read before Take so the pickup effect plays where the item was.
                Vector3 pos = it.gameObject.transform.position;
                ps.Take(it);
                Hit(it.kind, pos);
                // The loop stops once the player has no life left, so no more items are taken
                // after a fatal crash.
                if (GameAttribute.gameAttribute.life <= 0)
                    return;
            }
        }
    }

    private void Hit(char kind, Vector3 pos)
    {
        GameAttribute attr = GameAttribute.gameAttribute;
        GameController gc = GameController.instace;
        GUIController gui = GUIController.instance;
        switch (kind)
        {
            case PatternSystem.Coin:
                // Example: with a coinMultiplyValue of 3 during coin multiply and coinsx2 set, one
                // coin adds 6.
                int n = (IsCoinMultiplyActive() ? gc.coinMultiplyValue : 1) * (gc.coinsx2 ? 2 : 1);
                attr.coin += n;
                gui.HighlightCoinIcon();
                gui.TextAdd("+" + n, true);
                if (fx)
                    fx.EnableCoin(pos);
                return;
            case PatternSystem.Buck:
                attr.bill++;
                gui.HighlightBillIcon();
                if (fx)
                    fx.EnableBill(pos);
                return;
            case PatternSystem.Obstacle:
                // An active shield absorbs the obstacle and ends at once; there is no crash and no
                // other hit effect.
                if (IsShieldActive())
                {
                    timeShield = 0;
                    if (fx)
                        fx.DisableShield();
                    return;
                }
                if (fx)
                    fx.EnableCrash(pos, true, false, IsSprintActive());
                gc.Crash();
                return;
            case PatternSystem.Sprint:
                timeSprint = sprintDuration;
                if (fx)
                {
                    fx.EnableStartNitro();
                    fx.EnableNitro();
                }
                // Coins, bucks and obstacles return early with their own effects; the power-ups,
                // boxes, symbols and collect items leave the switch with break and share the
                // generic item effect below.
                break;
            case PatternSystem.Magnet:
                timeMagnet = magnetDuration;
                if (fx)
                    fx.EnableMagnet();
                break;
            case PatternSystem.Multiply:
                timeMultiply = multiplyDuration;
                gui.StartScoreX2();
                break;
            case PatternSystem.CoinMultiply:
                timeCoinMultiply = coinMultiplyDuration;
                break;
            case PatternSystem.Box:
                gc.magicBoxCount++;
                break;
            case PatternSystem.Symbol1:
            case PatternSystem.Symbol2:
            case PatternSystem.Symbol3:
            case PatternSystem.Symbol4:
                // The symbol's index is its kind's offset from Symbol1.
                DailyMission.instance.OnSymbolCollected(kind - PatternSystem.Symbol1);
                break;
            case PatternSystem.Collect:
                CollectMission.instance.OnItemCollected();
                break;
        }
        if (fx)
            fx.EnableItem(pos);
    }

    public bool IsSprintActive() { return timeSprint > 0; }
    public bool IsMultiplyActive() { return timeMultiply > 0; }
    public bool IsFullMultiplyActive() { return fullMultiply; }
    public bool IsCoinMultiplyActive() { return timeCoinMultiply > 0; }
    public bool IsImpulseActive() { return timeImpulse > 0; }
    public bool IsShieldActive() { return timeShield > 0; }

    // The lanes are flat: there are no ramps.
    public bool IsRamp() { return false; }

    /// <summary>
    /// Counts the power-up timers that are still running; a timer that has reached 0 is not
    /// counted.
    /// </summary>
    public int NumItemsWithTimeBarActive()
    {
        int n = 0;
        foreach (float t in new float[] { timeSprint, timeMagnet, timeMultiply, timeCoinMultiply, timeImpulse, timeShield })
        {
            if (t > 0)
                n++;
        }
        return n;
    }

    public void StartShield()
    {
        timeShield = shieldDuration;
        if (fx)
            fx.EnableShield();
    }

    // The full multiply bought in the race adds raceMultiplyValue to the score multiplier until the run ends.
    public void FullMultiply()
    {
        // Stays on until ResetRun clears it, unlike the timed power-ups.
        fullMultiply = true;
        GUIController.instance.ShowScoreReward();
    }

    public void TurnHeadLightsOn() { headLights.SetActive(true); }
    public void TurnHeadLightsOff() { headLights.SetActive(false); }
    public void TurnPoliceLightsOn() { policeLights.SetActive(true); }
    public void TurnPoliceLightsOff() { policeLights.SetActive(false); }
    public void EnablePilot() { pilot.SetActive(true); }
    public void DisablePilot() { pilot.SetActive(false); }
}
