/*
 * Fills a circular scroll with vehicles and keeps the shop controls in step with the centered one,
 * raising OnVehicleSelected after each selection change. Scroll slots map to vehicles through
 * shopInfo.IndexInShop, found by a linear search over the players array. When a slot gets a new
 * index, its non-pedestal children are hidden and detached, and the vehicle's cached model is
 * anchored there. Locked vehicles show a price; unlocked ones show the select button or the
 * selected marker. Buying listens for the shop's vehicle unlock event and passes on whether the
 * unlocked vehicle is the selected one.
 */
using System.Linq;
using UnityEngine;

public class VehicleSelectorOnCircularScroll : ShopItemSelectorOnCircularScroll
{

    ShopCharacter.CharacterData selectedVehicle;
    CircularScrollElement selectedElementInShop;

    public delegate void VehicleSelectedEventHandler (ShopCharacter.CharacterData vehicleInfo);
    /// <summary>
    /// The empty default delegate makes Invoke work even with no subscribers.
    /// </summary>
    public event VehicleSelectedEventHandler OnVehicleSelected = delegate {};

    public override int ElementsCount
    {
        get { return ShopCharacter.Instance.players.Length; }
    }

    public override int SelectedElementIndex
    {
        get { return GameData.LoadSelectPlayer(); }
    }

    void OnEnable()
    {
        ShopCharacter.Instance.LoadVehiclePrices();
        base.onScrollEnabled();
    }

    void OnDisable()
    {
        base.OnScrollDisabled();
    }

    public override void InitStartingElements (System.Collections.Generic.List<CircularScrollElement> elements)
    {
    }

    public override void OnSelectedElementChanged(CircularScrollElement selectedElement)
    {
        selectedVehicle = getVehicleAtShopIndex(selectedElement.Index);
        itemName.text = selectedVehicle.name;

        if (selectedVehicle.isUnLock)
        {
            newItemSprite.SetActive(false);

            buyButtonReferences.HideButton();
            // Compares references against the vehicle at the saved selected-car index.
            bool itemIsSelected = ShopCharacter.Instance.players[ShopCharacter.Instance.GetSelectedCar()] == selectedVehicle;
            selectItemButton.gameObject.SetActive(!itemIsSelected);
            itemSelectedWidget.gameObject.SetActive(itemIsSelected);
        }
        else
        {
            newItemSprite.SetActive(selectedVehicle.shopInfo.IsNew);
            selectItemButton.gameObject.SetActive(false);
            itemSelectedWidget.gameObject.SetActive(false);
            buyButtonReferences.SetPrice(selectedVehicle.priceType, selectedVehicle.priceText);
        }

        // Raised for locked and unlocked vehicles alike, after the controls have been updated.
        OnVehicleSelected.Invoke(selectedVehicle);
    }

    public override void OnElementChangedIndex(CircularScrollElement element)
    {
        ShopCharacter.CharacterData character = getVehicleAtShopIndex(element.Index);
        GameObject characterModel = character.shopInfo.Model;

        // The children are copied first, since detaching them changes the child list during the
        // loop.
        foreach (Transform child in element.transform.Cast<Transform>().ToArray())
        {
            if (child.name != "Pedestal")
            {
                child.gameObject.SetActive(false);
                child.parent = null;
            }
        }

        anchorItemModelToScrollElement(element, characterModel, character.shopInfo.OriginalScale, character.shopInfo.OriginalRotation);
    }

    private ShopCharacter.CharacterData getVehicleAtShopIndex(int shopIndex)
    {
        int foundIndex = 0;

        // Example: with IndexInShop values 2, 0, 1 across players, asking for shop index 1 stops
        // at array position 2; if no match is found, the result is null.
        while (foundIndex < ShopCharacter.Instance.players.Length && ShopCharacter.Instance.players[foundIndex].shopInfo.IndexInShop != shopIndex)
            foundIndex++;

        return foundIndex < ShopCharacter.Instance.players.Length ? ShopCharacter.Instance.players[foundIndex] : null;
    }

    public void BuyVehicle()
    {
        // Removing before adding leaves exactly one unlock handler however many times buy is
        // clicked.
        ShopCharacter.Instance.OnVehicleUnlocked -= onVehicleUnlocked;
        ShopCharacter.Instance.OnVehicleUnlocked += onVehicleUnlocked;
        ShopCharacter.Instance.BuyCar(ShopCharacter.Instance.GetVehicleIndex(selectedVehicle.analyticsId));
    }

    void onVehicleUnlocked()
    {
        // True when the vehicle just unlocked is also the currently selected car.
        bool unlockedVehicleIsSelected = ShopCharacter.Instance.players[ShopCharacter.Instance.GetSelectedCar()] == selectedVehicle;
        onCharacterUnlocked(unlockedVehicleIsSelected);
    }

    public void SelectVehicle()
    {
        base.selectItem();
		ShopCharacter.Instance.BuyCar(ShopCharacter.Instance.GetVehicleIndex(selectedVehicle.analyticsId));
    }

}
