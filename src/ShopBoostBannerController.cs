/*
 * Shows either the starter pack or the boost pack, depending on whether the starter pack is
 * unlocked, once pattern loading has completed. Prices come from the store bridge by product id.
 * The starter product id switches to the shop version once the limited-time offer has expired.
 * Item counts are read from the matching packs in the shop. Clicking a pack starts a purchase and
 * listens for one result. A success while the starter pack is showing swaps the display to the
 * boost pack.
 */
using UnityEngine;

public class ShopBoostBannerController : MonoBehaviour
{
	[SerializeField]
	private UILabel starterPackPrice;

	[SerializeField]
	private UILabel boostPackPrice;

	[SerializeField]
	private UILabel starterPackImpulsesAmount;

	[SerializeField]
	private UILabel starterPackShieldsAmount;

	[SerializeField]
	private UILabel starterPackMultipliersAmount;

	[SerializeField]
	private UILabel starterPackCoinsAmount;

	[SerializeField]
	private UILabel starterPackBucksAmount;

	[SerializeField]
	private UILabel boostPackImpulsesAmount;

	[SerializeField]
	private UILabel boostPackShieldsAmount;

	[SerializeField]
	private UILabel boostPackMultipliersAmount;

	[SerializeField]
	private UILabel boostPackCoinsAmount;

	[SerializeField]
	private UILabel boostPackBucksAmount;

	[SerializeField]
	private GameObject starterPack;

	[SerializeField]
	private GameObject boostPack;

	[SerializeField]
	private TimerOfferController starterLimitedOfferController;

	void OnEnable ()
	{
		// Until loading is complete, both packs keep whatever active state and labels they already
		// had.
		if (PatternSystem.instance != null && PatternSystem.instance.GetLoadingComplete())
		{
			starterPack.SetActive(!ShopCharacter.Instance.IsStarterPackUnlocked());
			boostPack.SetActive(ShopCharacter.Instance.IsStarterPackUnlocked());
			setPrices();
			setStarterPackAmounts();
			setBoostPackAmounts();
		}
	}

	private void setPrices ()
	{
		// Expired offer uses the shop starter product, otherwise the limited-offer product;
		// OnStarterPackClicked makes the same choice, so the price shown matches what gets bought.
		starterPackPrice.text = AlleTro.Bridge.getProductLocalizedPrice(starterLimitedOfferController.OfferHasExpired() ? "com.alletro.robberraceescape.starterpackshop" : "com.alletro.robberraceescape.packstarter");
		boostPackPrice.text = AlleTro.Bridge.getProductLocalizedPrice("com.alletro.robberraceescape.boostpack");
	}

	private void setStarterPackAmounts ()
	{
		Purchases.Pack starterPack = ShopCharacter.Instance.GetPackWithId("com.alletro.robberraceescape.starterpackshop");
		starterPackImpulsesAmount.text = "X" + starterPack.ImpulsesAmount;
		starterPackShieldsAmount.text = "X" + starterPack.ShieldsAmount;
		starterPackMultipliersAmount.text = "X" + starterPack.MultipliersAmount;
		starterPackBucksAmount.text = "X" + starterPack.BucksAmount;
		starterPackCoinsAmount.text = "X" + starterPack.CoinsAmount;
	}

	private void setBoostPackAmounts ()
	{
		Purchases.Pack boostPack = ShopCharacter.Instance.GetPackWithId("com.alletro.robberraceescape.boostpack");
		boostPackImpulsesAmount.text = "X" + boostPack.ImpulsesAmount;
		boostPackShieldsAmount.text = "X" + boostPack.ShieldsAmount;
		boostPackMultipliersAmount.text = "X" + boostPack.MultipliersAmount;
		boostPackBucksAmount.text = "X" + boostPack.BucksAmount;
		boostPackCoinsAmount.text = "X" + boostPack.CoinsAmount;
	}

	public void OnStarterPackClicked()
    {
		buyPack(starterLimitedOfferController.OfferHasExpired() ? "com.alletro.robberraceescape.starterpackshop" : "com.alletro.robberraceescape.packstarter");
    }

	public void OnBoostPackClicked ()
	{
		buyPack("com.alletro.robberraceescape.boostpack");
	}

	private void buyPack (string packId)
	{
		// Clicks before loading completes do nothing.
		if (PatternSystem.instance.GetLoadingComplete())
		{
			AppEventHandler.Instance.OnTransactionFinished += onTransactionFinished;
			ShopCharacter.instance.buying = true;
			AlleTro.Bridge.buyProduct(packId);
		}
	}

	void onTransactionFinished(bool succeded)
	{
		// Both conditions must hold: the purchase succeeded and the starter pack is the one on
		// screen.
		if (succeded)
			if (starterPack.activeSelf)
			{
				starterPack.SetActive(false);
				boostPack.SetActive(true);
			}

		// Unsubscribes after every result, whether it succeeded or not.
		AppEventHandler.Instance.OnTransactionFinished -= onTransactionFinished;
	}
}
