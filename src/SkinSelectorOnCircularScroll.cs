/*
 * Fills a circular scroll with character skins and keeps the shop controls in step with the
 * centered skin. Scroll slots map to skins through each skin's shopInfo.IndexInShop, found by a
 * linear search. When a slot gets a new index, its children other than the pedestal are hidden and
 * detached, and the skin's cached model is anchored there with its shop animation started at a
 * random point. Selection shows the price through buyButtonReferences for a locked skin, or the
 * select button or selected marker for an unlocked one. Buying listens for the shop's unlock event
 * and passes on whether the unlocked skin is the selected one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkinSelectorOnCircularScroll : ShopItemSelectorOnCircularScroll
{
    [SerializeField]
    private GameObject characterSpotLight;
    ShopCharacter.SkinData selectedCharacter;

    public override int ElementsCount
    {
		get{ return ShopCharacter.Instance.skins.Length; }
    }

    public override int SelectedElementIndex
    {
        get { return GameData.LoadSelectSkin(); }
    }

    void OnEnable()
    {
        characterSpotLight.SetActive(true);
        ShopCharacter.Instance.LoadCharacterPrices();
        base.onScrollEnabled();
    }

    void OnDisable()
    {
        characterSpotLight.SetActive(false);
        base.OnScrollDisabled();
    }

	public override void InitStartingElements (List<CircularScrollElement> elements)
	{
		foreach (CircularScrollElement scrollElement in elements)
		{
			// A random normalized start time keeps the idle animations of neighboring models out
			// of step.
			scrollElement.gameObject.GetComponentInChildren<Animator>().Play("Shop", -1, Random.value);
		}
	}

    public override void OnSelectedElementChanged(CircularScrollElement selectedElement)
    {
        selectedCharacter = getCharacterAtShopIndex(selectedElement.Index);
        itemName.text = selectedCharacter.name;

        if (selectedCharacter.isUnLock)
        {
            newItemSprite.SetActive(false);

            buyButtonReferences.HideButton();
            // Compares references: the selected marker shows only when this skin object is the
            // currently selected skin.
            bool itemIsSelected = ShopCharacter.Instance.skins[ShopCharacter.Instance.GetSelectedSkin()] == selectedCharacter;
            selectItemButton.gameObject.SetActive(!itemIsSelected);
            itemSelectedWidget.gameObject.SetActive(itemIsSelected);
        }
        else
        {
            newItemSprite.SetActive(selectedCharacter.shopInfo.IsNew);
            selectItemButton.gameObject.SetActive(false);
            itemSelectedWidget.gameObject.SetActive(false);
            buyButtonReferences.SetPrice(selectedCharacter.priceType, selectedCharacter.priceText);
        }
    }

    public override void OnElementChangedIndex(CircularScrollElement element)
    {
        ShopCharacter.SkinData charData = getCharacterAtShopIndex(element.Index);
        GameObject charModel = charData.shopInfo.Model;

        // The children are copied to an array first, because setting parent to null changes the
        // child list while it is being walked.
        foreach (Transform child in element.transform.Cast<Transform>().ToArray())
        {
            if (child.name != "Pedestal")
            {
                child.gameObject.SetActive(false);
                // Detached, not destroyed: each model is the instance cached in its ShopInfo and
                // can be anchored again later.
                child.parent = null;
            }
        }

        anchorItemModelToScrollElement(element, charModel, charData.shopInfo.OriginalScale, charData.shopInfo.OriginalRotation);
        charModel.GetComponentInChildren<Animator>().Play("Shop", -1, Random.value);
    }

    private ShopCharacter.SkinData getCharacterAtShopIndex (int shopIndex)
    {

        int foundIndex = 0;
        while (foundIndex < ShopCharacter.Instance.skins.Length && ShopCharacter.Instance.skins[foundIndex].shopInfo.IndexInShop != shopIndex) foundIndex++;

        // Null when no skin has that shop index.
        return foundIndex < ShopCharacter.Instance.skins.Length ? ShopCharacter.Instance.skins[foundIndex] : null;
    }

    public void BuyCharacter()
    {
        // Removing before adding leaves exactly one handler however many times buy is clicked.
        ShopCharacter.Instance.OnCharacterUnlocked -= onCharacterUnlocked;
        ShopCharacter.Instance.OnCharacterUnlocked += onCharacterUnlocked;
        ShopCharacter.Instance.BuySkin(ShopCharacter.Instance.GetCharacterIndex(selectedCharacter.analyticsId));
    }

    void onCharacterUnlocked ()
    {
        bool unlockedCharacterIsSelected = ShopCharacter.Instance.skins[ShopCharacter.Instance.GetSelectedSkin()] == selectedCharacter;
        onCharacterUnlocked(unlockedCharacterIsSelected);
    }

    public void SelectCharacter()
    {
        base.selectItem();
		ShopCharacter.Instance.BuySkin(ShopCharacter.Instance.GetCharacterIndex(selectedCharacter.analyticsId));
    }
}
