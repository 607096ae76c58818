/*
 * Checks the roadside scenery laid during a race: pieces are taken from a pool, laid ahead of the
 * player and returned when passed or out of view, and their moving parts are checked as the player
 * comes near. StartRace seeds the random generator, loads scene 0 with the given level patterns
 * and plays through the intro. Pieces and Laid find the pool's clones, and Part reaches a named
 * child. Pause and Resume open and close the boost panel, which stops and restarts the race.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The run's scenery: the pool of roadside pieces, run-time timers, effects, traffic and set pieces.</summary>
public class SceneryTests : GameTest
{
    static Controller Player { get { return GameController.instace.GetPlayerController(); } }

    // Scene 0 with the given level patterns, then Play from the menu and the intro (or that many seconds of it).
    static void StartRace(string patterns = "[{\"rows\": [\"...\"]}]", int seed = 1, float intro = -1)
    {
        // A fixed seed lets random choices, such as which cars drive or which fireworks launch,
        // come out the same on every run.
        Random.InitState(seed);
        SceneManager.LoadScene(0);
        JsonUtility.FromJsonOverwrite("{\"patterns\": " + patterns + "}", PatternSystem.instance);
        Engine.Frame();
        Engine.Step(0.5f);
        GameObject.Find("Callbacks").SendMessage("OnClickPlay");
        // By default the step lasts 0.1 s past the intro, so the race is running. A given intro
        // stops mid-intro instead.
        Engine.Step(intro < 0 ? GameController.instace.introTime + 0.1f : intro);
    }

    /// <summary>
    /// Pieces counts every clone, laid or waiting in the pool. Laid keeps the active ones and sorts
    /// them nearest first by z.
    /// </summary>
    static GameObject[] Pieces() { return Engine.Objects.Where(o => o.name == "Block(Clone)").ToArray(); }
    static GameObject[] Laid() { return Pieces().Where(p => p.activeSelf).OrderBy(p => p.transform.position.z).ToArray(); }
    static GameObject Part(GameObject piece, string name) { return piece.transform.Find(name).gameObject; }

    static void Pause() { GUIController.instance.OpenPanelConsumibles(); }
    static void Resume() { GUIController.instance.ClosePanelConsumibles(); }

    [Fact]
    public void PassedPiecesGoBackToThePoolAndAreReused()
    {
        StartRace();
        Assert.NotEmpty(Laid());
        // New pieces are laid no further than layDistance plus 12 ahead of the car.
        Assert.All(Laid(), p => Assert.True(p.transform.position.z < Player.transform.position.z + PatternSystem.instance.layDistance + 12));
        Engine.Step(20f);
        // After 20 s no piece stays more than 5.5 units behind the car, and the pool holds at most
        // two pieces beyond those laid, so passed pieces are reused.
        Assert.All(Laid(), p => Assert.True(p.transform.position.z >= Player.transform.position.z - 5.5f));
        Assert.InRange(Pieces().Length, Laid().Length, Laid().Length + 2);
        // the pool takes every piece back when the race ends
        GameController.instace.Crash();
        Engine.Step(GameController.instace.saveMeTime + 0.1f);
        Assert.Empty(Laid());
    }

    [Fact]
    public void APieceOutOfViewGoesBackAfterTwoSecondsOfRunning()
    {
        StartRace();
        GameObject piece = Laid().Last();
        // Out of view, a piece goes back after 2 s of running time. The 3 s spent paused do not
        // count: 1.9 s of running keeps it, and 0.2 s more removes it.
        piece.SendMessage("OnBecameInvisible");
        Pause();
        Engine.Step(3f);
        Assert.True(piece.activeSelf);
        Resume();
        Engine.Step(1.9f);
        Assert.True(piece.activeSelf);
        Engine.Step(0.2f);
        Assert.False(piece.activeSelf);
        // a piece taken back and laid again within the two seconds stays out
        GameObject other = Laid().Last();
        other.SendMessage("OnBecameInvisible");
        Engine.Step(1f);
        // Turning the piece off and on lays it again and drops its pending return, so it is still
        // there at 1 + 1.5 = 2.5 s.
        other.SetActive(false); other.SetActive(true);
        Engine.Step(1.5f);
        Assert.True(other.activeSelf);
        // a periodic timer more than one period behind each frame keeps firing
        int fired = 0;
        // The timer repeats every 0.01 s and fires 15 times in 0.5 s, far fewer than the 50
        // periods that pass, while it keeps firing on every step.
        AlleTro.Timer.TimerManager.Instance.AddTimer(0.01f, () => fired++, Player, true);
        Engine.Step(0.5f);
        Assert.Equal(15, fired);
    }

    [Fact]
    public void PickupsAndCrashesShowTheirEffects()
    {
        StartRace("[{\"rows\": [\".C.\", \".N.\", \"...\", \"...\", \"...\", \"...\", \"...\", \"...\", \"...\", \"...\", \"...\", \"...\", \"...\", \"...\", \".O.\", \".O.\"]}]");
        ParticlesSystem fx = Player.GetComponent<ParticlesSystem>();
        // Just before the coin at row 0 (30 units), the coin effect shows at coinY; 0.6 s later
        // the car has passed the N at row 1 and the nitro runs.
        Engine.Step(29f / Player.speed);
        Assert.True(fx.coin.activeSelf);
        Assert.Equal(fx.coinY, fx.coin.transform.position.y, 3);
        Engine.Step(0.6f);
        Assert.True(fx.IsNitroActive());
        Engine.Step(fx.coin.GetComponent<ParticleSystem>().duration);
        Assert.False(fx.coin.activeSelf);
        // With the shield on, the obstacle at row 14 breaks it and shows the broken-shield effect.
        Player.StartShield();
        Assert.True(fx.shield.activeSelf);
        while (fx.shield.activeSelf) Engine.Frame();
        Assert.True(fx.brokenShield.activeSelf);
        Assert.False(fx.crashNitro.activeSelf);
        // a crash during the sprint shows the nitro crash
        Engine.Step(0.6f);
        Assert.True(fx.crashNitro.activeSelf);
        Assert.False(fx.crash.activeSelf);
        // a nitro crash again while another crash shows leaves that one's timer running
        fx.EnableCrash(Player.transform.position, true, false, false);
        fx.EnableCrash(Player.transform.position, true, false, true);
        Engine.Step(fx.crash.GetComponent<ParticleSystem>().duration + 0.1f);
        Assert.False(fx.crash.activeSelf);
    }

    [Fact]
    public void ARunStartsWithASkidASprintOrImpulseWithTheStartNitroAndTheNitroPausesWithTheRace()
    {
        GameData.SaveImpulses(1); GameData.SaveNitroLevel(1, 0);
        // The impulse and nitro level are saved so one impulse can be used later. Stopping 0.1 s
        // into the intro shows the starting skid.
        StartRace("[{\"rows\": [\".N.\", \"...\", \"...\", \"...\", \"...\", \"...\", \"...\", \"...\", \"...\", \"...\"]}]", intro: 0.1f);
        ParticlesSystem fx = Player.GetComponent<ParticlesSystem>();
        ParticleSystem nitro = fx.nitro.GetComponent<ParticleSystem>();
        Assert.True(fx.derrapeInicial.activeSelf);
        Engine.Step(GameController.instace.introTime);
        Assert.False(fx.derrapeInicial.activeSelf || fx.startNitro.activeSelf);
        // 31 units runs past the N at row 0, which shows the start nitro.
        Engine.Step(31f / Player.speed);
        Assert.True(fx.startNitro.activeSelf && fx.IsNitroActive());
        Engine.Step(fx.startNitro.GetComponent<ParticleSystem>().duration + 0.1f);
        Assert.False(fx.startNitro.activeSelf);
        Click("GUI", "OpenPanelConsumibles");
        // Opening the boost panel pauses the nitro particles; closing it with an impulse chosen
        // plays them again with the start nitro.
        Assert.True(nitro.isPaused);
        Click("GUI", "UseImpulse");
        Click("GUI", "ClosePanelConsumibles");
        Engine.Frame();
        Assert.True(nitro.isPlaying && !nitro.isPaused);
        Assert.True(Player.IsImpulseActive() && fx.startNitro.activeSelf);
    }

    [Fact]
    public void TunnelCarsDriveOnlyWhileTheRaceRunsAndTheirWheelsTurnNearThePlayer()
    {
        StartRace();
        Engine.Step(1f);
        // Each laid piece has a tunnel car, and only some of them show.
        GameObject[] cars = Laid().Select(p => Part(p, "TunnelCar")).ToArray();
        GameObject driving = cars.First(c => c.GetComponent<MeshRenderer>().enabled);
        Assert.Contains(cars, c => !c.GetComponent<MeshRenderer>().enabled);
        Dictionary<GameObject, float> z = cars.ToDictionary(c => c, c => c.transform.position.z);
        Engine.Step(1f);
        // Over one second a shown car moves 2 units forward and a hidden car stays in place.
        Assert.All(cars, c => Assert.Equal(c.GetComponent<MeshRenderer>().enabled ? 2f : 0f, c.transform.position.z - z[c], 1));
        Transform wheel = driving.transform.Find("TunnelWheel");
        Assert.Equal(-1.5f, wheel.GetComponent<WheelRotation>().GetSpeed());
        Pause();
        float stopped = driving.transform.position.z, angle = wheel.localEulerAngles.x;
        Engine.Step(1f);
        // While paused, the car does not move.
        Assert.Equal(stopped, driving.transform.position.z);
        Resume();
        // near the player the wheel turns
        while (driving.transform.position.z - Player.transform.position.z > 20) Engine.Frame();
        angle = wheel.localEulerAngles.x;
        Engine.Step(0.2f);
        Assert.NotEqual(angle, wheel.localEulerAngles.x);
    }

    [Fact]
    public void CrossingCarsTurnRoundBeyondTheRoad()
    {
        StartRace();
        Transform car = Part(Laid().First(), "CrossCar").transform;
        float x = car.position.x;
        Engine.Step(1f);
        // A crossing car moves between 1.9 and 7.1 units sideways in a second.
        Assert.InRange(car.position.x - x, 1.9f, 7.1f);
        while (car.position.x <= 25) Engine.Frame();
        Engine.Step(0.2f);
        Assert.Equal(270f, car.eulerAngles.y, 1);
        x = car.position.x;
        Engine.Step(0.5f);
        Assert.True(car.position.x < x);
    }

    [Fact]
    public void ATruckIsShownOnlyWhenItMoves()
    {
        StartRace();
        // For 15 s, each laid truck is checked over one frame: its model shows only when it moved
        // during that frame.
        for (int i = 0; i < 15; i++)
        {
            Engine.Step(1f);
            foreach (GameObject piece in Laid())
            {
                Transform truck = piece.transform.Find("Truck");
                float z = truck.position.z;
                Engine.Frame();
                Assert.Equal(truck.Find("TruckModel").gameObject.activeSelf, truck.position.z != z);
            }
        }
    }

    [Fact]
    public void FireworksMayLaunchAndExplodeAsThePlayerComesNear()
    {
        StartRace();
        HashSet<GameObject> launched = new HashSet<GameObject>(), passed = new HashSet<GameObject>();
        // Over 600 frames, rockets more than 30 units ahead stay at height 0, and an exploded
        // rocket is between 5 and 20.5 high.
        for (int i = 0; i < 600; i++)
        {
            Engine.Frame();
            foreach (GameObject piece in Laid())
            {
                GameObject firework = Part(piece, "Firework");
                float ahead = firework.transform.position.z - Player.transform.position.z;
                if (ahead > 30)
                    Assert.Equal(0f, Part(firework, "Rocket").transform.localPosition.y);
                else if (ahead < 0)
                    passed.Add(piece);
                if (Part(firework, "Explosion").activeSelf)
                {
                    launched.Add(piece);
                    Assert.InRange(Part(firework, "Rocket").transform.localPosition.y, 5f, 10f + 10f + 0.5f);
                }
            }
        }
        Assert.NotEmpty(launched);
        // Some fireworks launch, but fewer than the pieces passed, so not every one goes off.
        Assert.True(launched.Count < passed.Count);
    }

    [Fact]
    public void TheBallIsThrownTowardTheRoadAndKnockedAwayByThePlayer()
    {
        StartRace();
        GameObject piece = Laid().Last();
        Rigidbody ball = Part(piece, "Ball").GetComponent<Rigidbody>();
        // The ball waits at BallStart and does not move.
        Assert.True(ball.isKinematic);
        Assert.Equal(Part(piece, "BallStart").transform.position, ball.transform.position);
        while (ball.transform.position.z - Player.transform.position.z > 20) Engine.Frame();
        Engine.Frame();
        Assert.False(ball.isKinematic);
        Assert.Equal(-5f, ball.velocity.x);
        ball.gameObject.SendMessage("OnCollisionEnter", new Collision(Player.gameObject));
        // A hit by the player sets its upward velocity to 25.
        Assert.Equal(25f, ball.velocity.y);
    }

    [Fact]
    public void FansShowOnceThePlayerComesNear()
    {
        StartRace();
        GameObject crowd = Part(Laid().Last(), "Crowd"), fans = Part(crowd, "Fans");
        Assert.False(fans.activeSelf);
        while (crowd.transform.position.z - Player.transform.position.z > 15.5f) Engine.Frame();
        Assert.False(fans.activeSelf);
        Engine.Step(0.1f);
        Assert.True(fans.activeSelf);
    }

    [Fact]
    public void APiecesFloorAndSnowmenFollowItsPatternsTheme()
    {
        // Two one-row patterns with themes 0 and 1 alternate, so even-indexed pieces get
        // FloorTheme0 and no snowman, and odd ones get FloorTheme1 with a snowman.
        StartRace("[{\"themeId\": 0, \"rows\": [\"...\"]}, {\"themeId\": 1, \"rows\": [\"...\"]}]");
        GameObject[] laid = Laid();
        Assert.True(laid.Length > 4);
        for (int i = 0; i < laid.Length; i++)
        {
            Assert.Equal(i % 2 == 1, Part(Part(laid[i], "Snowmen"), "Snowman").activeSelf);
            Assert.Equal("FloorTheme" + i % 2, Part(laid[i], "Floor").GetComponent<Renderer>().material.name);
        }
    }
}
