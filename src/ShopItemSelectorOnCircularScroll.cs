using UnityEngine;

// Base of the garage selectors (vehicles, skins): the carousel they drive and the widgets that show
// the item in front (name, "new" badge, buy button with price, select button, "selected" mark).
public abstract class ShopItemSelectorOnCircularScroll : ScrollSelectorController
{
    [SerializeField]
    protected CircularScroll circularScroll;

    [SerializeField]
    protected UILabel itemName;

    [SerializeField]
    protected GameObject newItemSprite;

    [SerializeField]
    protected BuyButtonGuiReferences buyButtonReferences;

    [SerializeField]
    protected UIButton selectItemButton;

    [SerializeField]
    protected UIWidget itemSelectedWidget;

    protected void onScrollEnabled()
    {
        circularScroll.Show(this);
    }

    protected void OnScrollDisabled()
    {
        circularScroll.gameObject.SetActive(false);
    }

    /// <summary>
    /// The item in front becomes the selected one: the Select button gives way to the mark.
    /// </summary>
    protected void selectItem()
    {
        selectItemButton.gameObject.SetActive(false);
        itemSelectedWidget.gameObject.SetActive(true);
    }

    /// <summary>
    /// The item in front was bought: no badge or buy button any more, and Select or the mark.
    /// </summary>
    protected void onCharacterUnlocked(bool unlockedItemIsSelected)
    {
        newItemSprite.SetActive(false);
        buyButtonReferences.HideButton();
        selectItemButton.gameObject.SetActive(!unlockedItemIsSelected);
        itemSelectedWidget.gameObject.SetActive(unlockedItemIsSelected);
    }

    protected void anchorItemModelToScrollElement(CircularScrollElement element, GameObject model, Vector3 originalScale, Vector3 originalRotation)
    {
        model.transform.parent = element.transform;
        model.transform.localPosition = Vector3.zero;
        model.transform.localScale = originalScale;
        model.transform.localEulerAngles = originalRotation;
        model.SetActive(true);
    }
}
