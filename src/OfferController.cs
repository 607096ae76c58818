/*
 * Mirrors a shop banner's price and availability on an offer panel. Buy clicks go to that banner,
 * and the offer listens for the transaction result and then unsubscribes.
 */
using UnityEngine;

public class OfferController : MonoBehaviour
{
	[SerializeField]
	ShopBannerController referencedBanner;

	[SerializeField]
	GameObject ownedMessage;

	[SerializeField]
	UIButton buyButton;

	[SerializeField]
	UILabel price;

	void OnEnable ()
	{
		price.text = referencedBanner.BannerPrice;
		ownedMessage.SetActive(!referencedBanner.IsBannerAvailable());
		buyButton.enabled = referencedBanner.IsBannerAvailable();
	}

	public void OnBuyClicked ()
	{
		referencedBanner.OnTransactionFinished += OnTransactionFinished;
		referencedBanner.OnBuyClicked();
	}

	public void OnTransactionFinished (bool purchased)
	{
		// A completed purchase shows the owned message and turns the buy button off; a failed one
		// does the reverse.
		ownedMessage.SetActive(purchased);
		buyButton.enabled = !purchased;
		referencedBanner.OnTransactionFinished -= OnTransactionFinished;
	}
}
