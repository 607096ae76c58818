/*
 * Groups the parts of a buy button and switches them between three states: hidden, disabled with a
 * message, and showing a price. Both SetPrice overloads re-enable the button first. They then show
 * either the game-currency label with the matching coin or buck icon, or the real-money label with
 * no icon. The button's sprite is looked up on first access and cached.
 */
using UnityEngine;

[System.Serializable]
public class BuyButtonGuiReferences
{
    public UIButton Button;

    public UILabel GameCurrencyPriceLabel;

    public UILabel RealMoneyPriceLabel;

    public GameObject CoinIcon;

    public GameObject BuckIcon;

    private UISprite buttonSpriteComponent;
    public UISprite ButtonSpriteComponent
    {
        get
        {
            // Button must already be assigned, since the first read goes through it.
            if (buttonSpriteComponent == null)
            {
                buttonSpriteComponent = Button.GetComponent<UISprite>();
            }
            return buttonSpriteComponent;
        }
    }

    public void HideButton()
    {
        Button.gameObject.SetActive(false);
    }

    /// <summary>
    /// The real-money label is reused to carry the message, so both icons and the game-currency
    /// label are hidden here.
    /// </summary>
    public void DisableButton(string disabledMessage)
    {
        Button.gameObject.SetActive(true);
        Button.isEnabled = false;
        CoinIcon.SetActive(false);
        BuckIcon.SetActive(false);
        GameCurrencyPriceLabel.gameObject.SetActive(false);
        RealMoneyPriceLabel.gameObject.SetActive(true);
        RealMoneyPriceLabel.text = disabledMessage;
    }

    public void SetPrice(ShopCharacter.ItemData purchaseInfo)
    {
        SetPrice(purchaseInfo.priceType, purchaseInfo.price.ToString());
    }

    public void SetPrice(ShopCharacter.PriceType priceType, string price)
    {
        enableButton();

        // Any type other than RealMoney takes this branch. A type that is neither Buck nor Coin
        // shows the price with no icon, because each icon turns on only for its own type.
        if (priceType != ShopCharacter.PriceType.RealMoney)
        {
            RealMoneyPriceLabel.gameObject.SetActive(false);
            BuckIcon.SetActive(priceType == ShopCharacter.PriceType.Buck);
            CoinIcon.SetActive(priceType == ShopCharacter.PriceType.Coin);
            GameCurrencyPriceLabel.gameObject.SetActive(true);
            GameCurrencyPriceLabel.text = price;
        }
        else
        {
            GameCurrencyPriceLabel.gameObject.SetActive(false);
            BuckIcon.SetActive(false);
            CoinIcon.SetActive(false);
            RealMoneyPriceLabel.gameObject.SetActive(true);
            RealMoneyPriceLabel.text = price;
        }
    }

    private void enableButton ()
    {
        Button.gameObject.SetActive(true);
        Button.isEnabled = true;
    }
}
