/*
 * Sends the Debug object's messages and checks that the language cycles between English and
 * Spanish with its label, that saved data is wiped across a restart, and that scene 0 is rebuilt.
 */
using I2.Loc;
using UnityEngine;
using Xunit;

/// <summary>The debug object's buttons.</summary>
public class DebugToolsTests : GameTest
{
    [Fact]
    public void ChangeLanguageCyclesAndTheLabelFollows()
    {
        LoadMainScene();
        UILabel label = Find<UILabel>("LanguageLabel");
        Assert.Equal("English", label.text);
        GameObject.Find("Debug").SendMessage("ChangeLanguage");
        Assert.Equal("Spanish", label.text);
        Assert.Equal("Spanish", LocalizationManager.CurrentLanguage);
        GameObject.Find("Debug").SendMessage("ChangeLanguage");
        Assert.Equal("English", label.text);
    }

    [Fact]
    public void ResetDataWipesSavedData()
    {
        LoadMainScene();
        PlayerPrefs.SetInt("Coins", 50);
        PlayerPrefs.Save();
        GameObject.Find("Debug").SendMessage("ResetData");
        PlayerPrefs.Save();
        Engine.Reset();
        Assert.False(PlayerPrefs.HasKey("Coins"));
    }

    [Fact]
    public void ReloadBuildsSceneZeroAgain()
    {
        LoadMainScene();
        // The lamp can start inactive, which GameObject.Find may not reach, so the test falls back
        // to the path under Scenery.
        GameObject lamp = GameObject.Find("Lamp") ?? GameObject.Find("Scenery").transform.Find("Lamp").gameObject;
        GameObject.Find("Debug").SendMessage("Reload");
        Engine.Frame();
        // Once the frame has run the reload, the old lamp compares equal to null under the
        // engine's destroyed-object equality.
        Assert.True(lamp == null);
        Assert.NotNull(GameObject.Find("Debug"));
        Assert.NotNull(GUIResolution.instance.GetDevice());
    }
}
