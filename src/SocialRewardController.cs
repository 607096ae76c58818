/*
 * Offers a one-time coin reward for visiting each social network's page. Start builds the network
 * table, fetches button and label dictionaries from the GUI controller, then shows a button for
 * each unclaimed network and asks the native bridge whether its app is installed. A positive reply
 * switches that entry's Url to the in-app link. Clicking opens the link and, when online, hides
 * the button and saves the claim at once, then waits for the app to become active again to show a
 * dialog that pays coins.
 */
using System.Collections.Generic;
using AlleTro;
using UnityEngine;

public class SocialRewardController : MonoBehaviour
{
	[SerializeField] 
	private GameObject rewardClaimedParticles;
	[SerializeField]
	private int coinsReward = 200;

	/// <summary>
	/// Keyed by "Facebook", "Twitter" and "GooglePlus"; the same keys index the button and label
	/// dictionaries, so a key absent there makes the indexer throw.
	/// </summary>
	private Dictionary<string, SocialNetworkInfo> socialNetworkDictionary;
	private Dictionary<string, UILabel> socialNetworkLabelRewards;
	private Dictionary<string, GameObject> socialNetworkButtons;
		
	private static string facebookPackageId = "com.facebook.katana";
	private static string twitterPackageId = "com.twitter.android";
	private static string googlePlusPackageId = "com.google.android.apps.plus";
	
	private static string facebookPackageUrl = "fb://facewebmodal/f?href=https://www.facebook.com/ExampleStudio";
	
	private void Start ()
	{
		rewardClaimedParticles.SetActive(false);
		
		// Order matters: the table and GUI references must exist before
		// enableSocialNetworksButtons walks them.
		initSocialNetworkDictionary();
		getGuiObjectsReferences();
		enableSocialNetworksButtons();
	}

	private void enableSocialNetworksButtons()
	{
		if (GUIResolution.instance.GetDevice().name == "iPhone5")
		{
			adjustAnchors(100, 50);
		}
		// The reply handler is attached before initGuiFor sends any install query.
		Bridge.addEventListener("PACKAGE_INSTALLED");
		Bridge.OnPackageInstalled += checkPackageInstalled;
		
		foreach(string socialNetwork in socialNetworkDictionary.Keys) {
			// Outside Android the GooglePlus button is hidden and no install query or label update
			// is made for it.
			if (socialNetwork == "GooglePlus" && Application.platform != RuntimePlatform.Android)
			{
				socialNetworkButtons["GooglePlus"].SetActive(false);
				continue;
			}
			initGuiFor(socialNetwork);
		}
	}

	/// <summary>
	/// Marks every entry whose package id matches. A false reply changes nothing, so Url stays the
	/// web link.
	/// </summary>
	private void checkPackageInstalled(string packageId, bool isInstalled)
	{
		foreach (string socialNetwork in socialNetworkDictionary.Keys)
		{
			if (socialNetworkDictionary[socialNetwork].PackageId == packageId && isInstalled)
			{
				socialNetworkDictionary[socialNetwork].PackageIsInstalled();
			}
		}
	}

	/// <summary>
	/// The claim is saved before any coins are paid; initGuiFor reads this flag on later starts, so
	/// the button stays hidden.
	/// </summary>
	private void disableButtonOf(string socialNetworkName)
	{
		socialNetworkButtons[socialNetworkName].SetActive(false);
		GameData.SocialNetworkRewardClaimed(socialNetworkName, true);
		GameData.SaveToDisk();
	}

	public void OnClickFacebookButton() {
		onClickSocialNetwork("Facebook");
    }
	
	public void OnClickTwitterButton() {
		onClickSocialNetwork("Twitter");
    }
	
	public void OnClickGoogleButton() {
		onClickSocialNetwork("GooglePlus");
    }

	/// <summary>
	/// When offline, the link still opens but nothing is claimed and the button stays. When online,
	/// the return handler is added per click and removes itself on its first call.
	/// </summary>
	private void onClickSocialNetwork(string socialNetworkName) {
		Debug.Log(socialNetworkDictionary[socialNetworkName].Url);
		Bridge.openUrl(socialNetworkDictionary[socialNetworkName].Url);
		
		if (deviceHasInternetConnection) {
			disableButtonOf(socialNetworkName);
			rewardClaimedParticles.SetActive(false);
			AppEventHandler.Instance.OnApplicationDidBecameActive += onPlayerReturnedFromSocialNetwork;
		}
	}

	private void onPlayerReturnedFromSocialNetwork() {
		var translations = I2.Loc.LocalizationManager.Sources[0];
		var dialog = Dialog.Create(translations.GetTermTranslation("TEXTOS/SOCIAL_REWARD_TITLE"),
			translations.GetTermTranslation("TEXTOS/SOCIAL_REWARD_THANKS"),
			translations.GetTermTranslation("TEXTOS/SOCIAL_REWARD_CLAIM_BUTTON"),
			string.Empty);

		// Coins are paid whatever dialogAccepted holds.
		dialog.OnComplete += onSocialRewardClaimed;

		AppEventHandler.Instance.OnApplicationDidBecameActive -= onPlayerReturnedFromSocialNetwork;
	}
	
	private void onSocialRewardClaimed(bool dialogAccepted) {
		SoundManager.Instance.Play("BuyClick");
		ShopCharacter.instance.AddCoins(coinsReward, "SocialReward");
		rewardClaimedParticles.SetActive(true);
	}

	private bool deviceHasInternetConnection {
		get {return Application.internetReachability != NetworkReachability.NotReachable;}
	}
	
	/// <summary>
	/// Button order follows the dictionary's key order. With a vertical correction of 100, button 0
	/// subtracts 0 from top and 100 from bottom, and button 1 subtracts 100 and 200. Every button
	/// also subtracts the horizontal value from its left anchor.
	/// </summary>
	private void adjustAnchors(int pixelVerticalCorrection, int pixelHorizontalCorrection)
	{
		List<string> socialNetworkKeys = new List<string>(socialNetworkButtons.Keys);
		for (int i = 0; i < socialNetworkKeys.Count; i++)
		{
			socialNetworkButtons[socialNetworkKeys[i]].GetComponent<UISprite>().topAnchor.absolute -= pixelVerticalCorrection * i;
			socialNetworkButtons[socialNetworkKeys[i]].GetComponent<UISprite>().bottomAnchor.absolute -= pixelVerticalCorrection * (i + 1);
			socialNetworkButtons[socialNetworkKeys[i]].GetComponent<UISprite>().leftAnchor.absolute -= pixelHorizontalCorrection;
		}
	}

	private void getGuiObjectsReferences()
	{
		socialNetworkButtons = GUIController.instance.GetSocialButtons();
		socialNetworkLabelRewards = GUIController.instance.GetSocialRewardLabels();
	}

	private void initGuiFor(string socialNetworkName)
	{
		// Claimed networks get neither a label nor an install query.
		var socialNetworkRewardClaimed = GameData.IsSocialNetworkRewardClaimed(socialNetworkName);
		if (!socialNetworkRewardClaimed)
		{
			socialNetworkLabelRewards[socialNetworkName].text = coinsReward.ToString();
			// The query sends PackageName, while replies are matched on PackageId. Every entry
			// below stores the same string in both.
			Bridge.CheckIsPackageInstalled(socialNetworkDictionary[socialNetworkName].PackageName);
		}
		socialNetworkButtons[socialNetworkName].SetActive(!socialNetworkRewardClaimed);
	}

	private void initSocialNetworkDictionary()
	{
		socialNetworkDictionary = new Dictionary<string, SocialNetworkInfo>();
		socialNetworkDictionary.Add("Facebook", new SocialNetworkInfo(
			"https://www.facebook.com/ExampleStudio",
			facebookPackageId,
			"com.facebook.katana",
			facebookPackageUrl));
		socialNetworkDictionary.Add("Twitter", new SocialNetworkInfo(
			"https://twitter.com/examplestudio",
			twitterPackageId,
			"com.twitter.android",
			"twitter://user?user_id=123456789"));
		socialNetworkDictionary.Add("GooglePlus", new SocialNetworkInfo(
			"https://plus.google.com/+ExampleStudio/posts",
			googlePlusPackageId,
			"com.google.android.apps.plus",
			"https://plus.google.com/+ExampleStudio/posts"));
	}
}
