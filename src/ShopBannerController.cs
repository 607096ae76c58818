/*
 * Drives a shop banner made of three parts: an entry button that slides in, a popup panel that
 * scales open and shut, and an in-app purchase of productId. The entry button shows when the
 * purchase is consumable or the banner's content is still available, unless ForceDisableIf has
 * suppressed it. Opening the panel logs an analytics screen by banner type and fills in the
 * localized price. Buying listens for one transaction result from the app event handler; on
 * success it closes the panel and hides the entry button, and either way it re-raises the result
 * through OnTransactionFinished.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopBannerController : MonoBehaviour
{
    [SerializeField]
    GameObject panel;

    [SerializeField]
    TweenScale bannerScaleTweener;

    [SerializeField]
    UILabel priceLabel;

    [SerializeField]
    UIButton showBannerButton;

    [SerializeField]
    GameObject buttonDecoration;

    [SerializeField]
    string productId;

    [SerializeField]
    BannerType bannerType;

	[SerializeField]
	bool isConsumiblePurchase;

    /// <summary>
    /// Set by ForceDisableIf and checked on enable and disable, so a forced hide holds when the
    /// object is re-enabled.
    /// </summary>
    bool forceDisable = false;

    enum BannerType
    {
        Skins,
        Cars,
        Starter,
		Boost
    }

    /// <summary>
    /// Every BannerType has an entry; a type missing from here would make the dictionary lookup in
    /// OnShowBannerButtonClicked throw.
    /// </summary>
    Dictionary<BannerType, string> bannerAnalyticsScreenName = new Dictionary<BannerType, string>()   
    {
        {BannerType.Cars, "BannerVehicles"},
        {BannerType.Skins, "BannerCharacters"},
        {BannerType.Starter, "BannerStarter"},
		{BannerType.Boost, "BannerBoost"}
    };

    public delegate void TransactionFinished (bool purchased);
    /// <summary>
    /// The empty default delegate lets the event be raised without a null check when nobody
    /// listens.
    /// </summary>
    public event TransactionFinished OnTransactionFinished = delegate { };
    
    void Start()
    {
        panel.SetActive(false);
        // The same callback runs after both the opening and the closing tween, so
        // onTweenerFinished tells them apart by scale.
        bannerScaleTweener.AddOnFinished(onTweenerFinished);
    }

    void OnEnable()
    {
        bool showBanner = (isConsumiblePurchase || IsBannerAvailable()) && !forceDisable;
        showBannerButton.gameObject.SetActive(showBanner);
        if (buttonDecoration != null)
            buttonDecoration.SetActive(showBanner);

        if (showBanner)
        {
            TweenPosition buttonTweenPosition = showBannerButton.GetComponent<TweenPosition>();
            if (buttonTweenPosition != null)
                buttonTweenPosition.PlayForward();
        }
    }

    void OnDisable()
    {
        bool showBanner = (isConsumiblePurchase || IsBannerAvailable()) && !forceDisable;
        if (showBanner)
        {
            TweenPosition buttonTweenPosition = showBannerButton.GetComponent<TweenPosition>();
            // Rewinding the slide tween on disable lets the next enable replay it from the start.
            if (buttonTweenPosition != null)
                buttonTweenPosition.ResetToBeginning();
        }
    }

    public void OnShowBannerButtonClicked()
    {
        bannerScaleTweener.PlayForward();

        panel.SetActive(true);
        AlleTro.Bridge.logScreenGoogleAnalytics(bannerAnalyticsScreenName[bannerType]);
        priceLabel.text = AlleTro.Bridge.getProductLocalizedPrice(productId);
    }

    public void OnCloseBannerButtonClicked ()
    {
        bannerScaleTweener.PlayReverse();
    }

    public void OnBuyClicked()
    {
        AppEventHandler.Instance.OnTransactionFinished += onTransactionFinished;
        ShopCharacter.instance.buying = true;
        AlleTro.Bridge.buyProduct(productId);
    }

    void onTransactionFinished (bool succeded)
    {
        if (succeded)
            onProductBought();

        OnTransactionFinished(succeded);
        // Unsubscribing after the first result means a later transaction from elsewhere does not
        // reach this banner.
        AppEventHandler.Instance.OnTransactionFinished -= onTransactionFinished;
    }

    void onProductBought()
    {
        // Only starts the reverse tween; the panel itself is deactivated when that tween ends.
        OnCloseBannerButtonClicked();
        showBannerButton.gameObject.SetActive(false);
        if (buttonDecoration != null)
            buttonDecoration.SetActive(false);
    }

	private void onTweenerFinished ()
	{
		// A scale below 1 means the reverse (closing) tween has just ended.
		if (bannerScaleTweener.gameObject.transform.localScale.x < 1)
            panel.SetActive (false);
	}

	public bool IsBannerAvailable ()
	{
        // With no shop instance, the banner counts as available.
        if (ShopCharacter.instance == null)
            return true;

        if (bannerType == BannerType.Starter)
            return !ShopCharacter.Instance.IsStarterPackUnlocked();

		// Only Cars checks the vehicles; Skins and Boost both fall through to the skins check.
		return bannerType == BannerType.Cars ? !ShopCharacter.instance.AllPlayersUnlocked() : !ShopCharacter.instance.AllSkinsUnlocked();
	}

	public string BannerPrice
	{
		get { return AlleTro.Bridge.getProductLocalizedPrice(productId); }
	}

    public void ForceDisableIf (bool condition)
    {
        if (condition)
        {
            showBannerButton.gameObject.SetActive(false);
            if (buttonDecoration != null)
                buttonDecoration.SetActive(false);
        }
        else
        {
            // Lifting the suppression recomputes visibility with the same rule OnEnable uses.
            showBannerButton.gameObject.SetActive(isConsumiblePurchase || IsBannerAvailable());
            if (buttonDecoration != null)
                buttonDecoration.SetActive(isConsumiblePurchase || IsBannerAvailable());
        }
        forceDisable = condition;
    }
}
