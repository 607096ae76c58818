using UnityEngine;

// Handlers of the game's own buttons and app events: play from the menu, sound on/off, buy a box,
// pause in a race, suspend and resume when the app leaves and comes back, and save me (paid with
// bucks, or after a video).
public class GUICallbacks : MonoBehaviour
{
    public static GUICallbacks instance;
    public static GUICallbacks Instance { get { return instance; } }

    [SerializeField]
    private float resumeCountDown = 3f;

    void Awake()
    {
        instance = this;
    }

    public void OnClickPlay()
    {
        GUIController.instance.Play();
    }

    public void OnClickSound()
    {
        GameData.SaveSound(!GameData.LoadSound());
        GUIController.instance.UpdateSoundBtt();
    }

    /// <summary>
    /// The box page's buy button: a paid box opens at once.
    /// </summary>
    public void OnClickBuyBox()
    {
        if (ShopCharacter.instance.BuyBox())
            GUIController.instance.OpenPanelReward(GUIController.RewardType.Box);
    }

    /// <summary>
    /// Only a race on screen is paused (the back key calls this from any screen).
    /// </summary>
    public void OnClickGPPause()
    {
        if (GUIController.instance.IsPanelPlay())
            GUIController.instance.Pause();
    }

    public void OnClickGPSuspend()
    {
        if (!GUIController.instance.IsPanelPlay())
            return;
        GUIController.instance.Pause();
        GameAttribute.gameAttribute.suspended = true;
    }

    /// <summary>
    /// A race suspended when the app left goes on after the countdown.
    /// </summary>
    public void OnClickGPResumeSuspend()
    {
        GameAttribute.gameAttribute.suspended = false;
        GUIController.instance.Resume(resumeCountDown);
    }

    /// <summary>
    /// The first save me ever is free. With too few bucks, the smallest bucks pack (from the
    /// second) that covers the cost is bought, with the countdown paused; once it is credited
    /// ShopCharacter calls this again, and a failed purchase resets the save me (AppEventHandler).
    /// </summary>
    public void OnClickGPSaveMe()
    {
        int cost = GameData.LoadUsedSaveMe() ? GameController.instace.GetSaveMeCost() : 0;
        if (GameData.LoadBill() >= cost)
        {
            if (cost > 0)
                ShopCharacter.instance.AddBills(-cost, "SaveMe");
            saveMe();
            return;
        }
        int pack = System.Array.FindIndex(ShopCharacter.instance.buyBillsAmount, 1, amount => GameData.LoadBill() + amount >= cost);
        if (pack < 0)
            return;
        GameData.SaveBuyingNutsFromSaveMe(true);
        GameController.instace.PauseSaveMeCountDown();
        ShopCharacter.instance.buying = true;
        AlleTro.Bridge.buyProduct(ShopCharacter.instance.buyBucksIds[pack]);
    }

    public void OnGPSaveMeVideoComplete()
    {
        saveMe();
    }

    private void saveMe()
    {
        GameData.SaveUsedSaveMe(true);
        GameController.instace.SaveMe();
    }
}
