using UnityEngine;

// Handlers of the game's own buttons and app events: play from the menu, sound on/off, buy a box,
// a coin or bucks pack or a consumable in the shop, pause in a race, suspend and resume when the app
// leaves and comes back, and save me (paid with bucks, or after a video).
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
    /// The shop's pack buttons: real-money purchases, credited by AppEventHandler when the store answers.
    /// </summary>
    public void OnClickBuyCoinsPack(int index)
    {
        ShopCharacter.instance.buying = true;
        AlleTro.Bridge.buyProduct(ShopCharacter.instance.buyCoinsIds[index]);
    }

    public void OnClickBuyBucksPack(int index)
    {
        ShopCharacter.instance.buying = true;
        AlleTro.Bridge.buyProduct(ShopCharacter.instance.buyBucksIds[index]);
    }

    /// <summary>
    /// The consumables page's buy buttons: a bought item sparks.
    /// </summary>
    public void OnClickBuyImpulse()
    {
        if (ShopCharacter.instance.BuyImpulse())
            GUIController.instance.ImpulseSpark();
    }

    public void OnClickBuyShield()
    {
        if (ShopCharacter.instance.BuyShield())
            GUIController.instance.ShieldSpark();
    }

    public void OnClickBuyFullMultiply()
    {
        if (ShopCharacter.instance.BuyFullMultiply())
            GUIController.instance.FullMultSpark();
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
    /// The first save me ever is free. The bucks are the saved ones plus this run's, as the panel
    /// shows them. With too few, the smallest bucks pack (from the second) that covers the cost is
    /// bought, with the countdown paused; once it is credited ShopCharacter calls this again, and a failed purchase resets the save me (AppEventHandler).
    /// </summary>
    public void OnClickGPSaveMe()
    {
        int cost = GameData.LoadUsedSaveMe() ? GameController.instace.GetSaveMeCost() : 0;
        int bucks = GameData.LoadBill() + GameAttribute.gameAttribute.bill;
        if (bucks >= cost)
        {
            if (cost > 0)
                ShopCharacter.instance.AddBills(-cost, "SaveMe");
            saveMe();
            return;
        }
        int pack = System.Array.FindIndex(ShopCharacter.instance.buyBillsAmount, 1, amount => bucks + amount >= cost);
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
