/*
 * Checks the frame-rate counter, how objects are hidden under a target rate, tweens and spinning
 * icons, grid focus, UI Root scaling per screen size, and random prop helpers. Some tests load the
 * main scene and step time; others attach one component configured from JSON through the Add
 * helper.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Frame rate, resolution and UI motion helpers.</summary>
public class DisplayTests : GameTest
{
    // The frame rate's line among what OnGUI drew (the debug pattern overlay draws too).
    static GUI.Drawing Fps() { return GUI.Drawn.Single(d => d.text.EndsWith(" fps")); }

    [Fact]
    public void FrameRateIsMeasuredOverAWindowAndDrawnInColour()
    {
        LoadMainScene();
        // No measuring window has closed yet, so the rate is 0 and shown in red.
        Assert.Equal("0 fps", Fps().text);
        Assert.Equal(Color.red, Fps().style.normal.textColor);
        Engine.Step(1f);
        // One second at the engine's frame time gives 30 fps, still red, so the red band reaches
        // above 30.
        Assert.Equal(30f, FrameRateController.Instance.CurrentFrameRate, 2);
        Assert.Equal("30 fps", Fps().text);
        Assert.Equal(Color.red, Fps().style.normal.textColor);
        // Halving the time scale halves each frame's game time, so the same 30 frames per real
        // second count as 60 per game second, and the label turns green.
        Time.timeScale = 0.5f;
        Engine.Step(2f);
        Assert.Equal(60f, FrameRateController.Instance.CurrentFrameRate, 2);
        Assert.Equal(Color.green, Fps().style.normal.textColor);
    }

    [Fact]
    public void TheFrameThatClosesAWindowGoesUncounted()
    {
        // With a 0.45 s window, 14 frames of 1/30 s come to about 0.467 s. One frame at time scale
        // 3 follows, and the rate must still read exactly 30, so a window's closing frame does not
        // change the measured rate.
        FrameRateController rate = Add<FrameRateController>("{\"m_refreshTime\": 0.45}");
        Engine.Step(14 * Engine.FrameTime);
        Time.timeScale = 3f;
        Engine.Frame();
        Assert.Equal(30f, rate.CurrentFrameRate, 2);
    }

    [Fact]
    public void ObjectsAreHiddenUnderTheTargetRate()
    {
        LoadMainScene();
        GameObject scenery = GameObject.Find("Scenery"), lamp = scenery.transform.Find("Lamp").gameObject;
        // The lamp starts hidden because the measured rate is still 0 at load.
        Assert.False(lamp.activeSelf);
        Engine.Step(1f);
        // Scenery is switched off and on around each overwrite so that the check runs again on
        // activation against the measured rate of 30: a target of 25 shows the lamp and a target
        // of 31 hides it.
        scenery.SetActive(false);
        JsonUtility.FromJsonOverwrite("{\"targetFps\": 25}", scenery.GetComponent<DisableWhenUnderTargetFps>());
        scenery.SetActive(true);
        Assert.True(lamp.activeSelf);
        scenery.SetActive(false);
        JsonUtility.FromJsonOverwrite("{\"targetFps\": 31}", scenery.GetComponent<DisableWhenUnderTargetFps>());
        scenery.SetActive(true);
        Assert.False(lamp.activeSelf);
    }

    [Fact]
    public void TheTweenIsReplayedEachPeriod()
    {
        LoadMainScene();
        Transform badge = GameObject.Find("NewBadge").transform;
        Engine.Step(0.25f);
        // 0.25 s into the tween the badge is partway up. At 1.25 s it rests at 0.1, the end. At
        // 2.2 s it is partway again, which shows the tween restarted.
        Assert.InRange(badge.localPosition.y, 0.02f, 0.08f);
        Engine.Step(1f);
        Assert.Equal(0.1f, badge.localPosition.y, 3);
        Engine.Step(0.95f);
        Assert.InRange(badge.localPosition.y, 0.02f, 0.08f);
    }

    [Fact]
    public void BoostIconSpinsEachFrame()
    {
        LoadMainScene();
        Transform icon = GameObject.Find("BoostUsed").transform;
        Engine.Step(10 * Engine.FrameTime);
        // Ten frames turn the icon 44 degrees, 4.4 degrees per frame.
        Assert.Equal(44f, icon.localEulerAngles.z, 2);
    }

    [Fact]
    public void TheGridFocusesTheElementNearestTheCentre()
    {
        LoadMainScene();
        GUIGrid grid = Find<GUIGrid>("Grid");
        Engine.Step(1f);
        // Once settled, the focused element has scale 1 and its neighbours 0.6. FocusOn(2) moves
        // both the focus and the scaling.
        Assert.Equal(1, grid.GetFocusedElement());
        Assert.Equal(1f, grid.elements[1].localScale.x, 2);
        Assert.Equal(0.6f, grid.elements[0].localScale.x, 2);
        grid.FocusOn(2);
        Engine.Step(1f);
        Assert.Equal(2, grid.GetFocusedElement());
        Assert.Equal(1f, grid.elements[2].localScale.x, 2);
        Assert.Equal(0.6f, grid.elements[1].localScale.x, 2);
    }

    [Fact]
    public void TheUIRootIsScaledForTheScreen()
    {
        // A 720 by 1280 portrait screen matches the Phone HD entry, whose constrained scaling sets
        // the manual, minimum and maximum heights to 1920.
        Screen.width = 720; Screen.height = 1280;
        LoadMainScene();
        UIRoot root = Find<UIRoot>("UI Root");
        Assert.Equal("Phone HD", GUIResolution.instance.GetDevice().name);
        Assert.Equal(UIRoot.Scaling.Constrained, root.scalingStyle);
        Assert.Equal(1920, root.manualHeight);
        Assert.Equal(1920, root.minimumHeight);
        Assert.Equal(1920, root.maximumHeight);
    }

    [Fact]
    public void ARotatedScreenUsesTheEntrysWidthAndAnOddSizeTheNearestAspect()
    {
        // A 1920 by 1080 landscape screen is taken as a rotated Phone Full HD and uses the entry's
        // width, 1080, as its height. 1500 by 2000 picks Tablet. 1000 by 2000 is not taken as
        // rotated, so the UI Root keeps 1920.
        Screen.width = 1920; Screen.height = 1080;
        LoadMainScene();
        Assert.Equal("Phone Full HD", GUIResolution.instance.GetDevice().name);
        Assert.Equal(1080, Find<UIRoot>("UI Root").manualHeight);
        Screen.width = 1500; Screen.height = 2000;
        GUIResolution.instance.GetResolution();
        Assert.Equal("Tablet", GUIResolution.instance.GetDevice().name);
        // an odd size nearest an entry as it stands is not taken as rotated
        Screen.width = 1000; Screen.height = 2000;
        GUIResolution.instance.GetResolution();
        GUIResolution.instance.RefreshPanel(GameObject.Find("UI Root"));
        Assert.Equal(1920, Find<UIRoot>("UI Root").manualHeight);
    }

    [Fact]
    public void APropGetsARandomRotationInsideItsRange()
    {
        // Twenty runs test the random angle: yaw must stay within 30 to 60 degrees, allowing float
        // error, while the preset X tilt of 10 and the Z of 0 are kept.
        for (int i = 0; i < 20; i++)
        {
            GameObject prop = new GameObject("Prop");
            prop.transform.localEulerAngles = new Vector3(10, 0, 0);
            Add<PropRangedRandomRotationY>("{\"minRotation\": 30, \"maxRotation\": 60}", prop);
            Vector3 angles = prop.transform.eulerAngles;
            Assert.InRange(angles.y, 29.99f, 60.01f);
            Assert.Equal(10f, angles.x, 2);
            Assert.Equal(0f, angles.z, 2);
        }
    }

    [Fact]
    public void AtMostOneRandomPropIsShownPerActivation()
    {
        // On the first activation both props end up hidden. Toggling the holder then shows exactly
        // one, since a showNothingProbability of 0 rules out showing none.
        new GameObject("A"); new GameObject("B");
        PropsRandomAppearance props = Add<PropsRandomAppearance>("{\"showNothingProbability\": 0, \"props\": [\"A\", \"B\"]}");
        Engine.Frame();
        Assert.DoesNotContain(new[] { "A", "B" }, n => GameObject.Find(n) != null);
        props.gameObject.SetActive(false);
        props.gameObject.SetActive(true);
        Assert.Single(new[] { "A", "B" }, n => GameObject.Find(n) != null);
    }

    [Fact]
    public void AFloorMaterialFallsBackToTheDefaultForAnUnknownThemeOrEmptySlot()
    {
        FloorMaterialSelector floors = ScriptableObject.CreateInstance<FloorMaterialSelector>();
        // The JSON path leaves object references it omits as null. Theme 0 has no cross-side
        // material, so it falls back to the default's lines, and theme 3, beyond the list, falls
        // back to asphalt.
        JsonUtility.FromJsonOverwrite("{\"defaultFloor\": {\"defaultMaterial\": {\"name\": \"asphalt\"}, \"crossSideMaterial\": {\"name\": \"lines\"}}," +
            "\"floorMaterialsByTheme\": [{\"defaultMaterial\": {\"name\": \"sand\"}}]}", floors);
        Assert.Equal("sand", floors.GetMaterialForTheme(0).name);
        Assert.Equal("asphalt", floors.GetMaterialForTheme(3).name);
        Assert.Equal("lines", floors.GetCrossSideMaterialForTheme(0).name);
    }

    [Fact]
    public void DebugObjectsStayOnlyInDebugBuilds()
    {
        // isDebugBuild is static, so finally restores it even when an assertion fails, leaving the
        // other tests unaffected.
        Debug.isDebugBuild = false;
        try
        {
            LoadMainScene();
            Assert.Null(GameObject.Find("Debug"));
        }
        finally { Debug.isDebugBuild = true; }
    }
}
