/*
 * Switches the shop between its bills, single-use item and box pages, opens and closes the box
 * info view and the options panel, and fills in prices and owned counts. Each shop Open method
 * deactivates the other shop panels, rewinds all four tab buttons' and sparks' TweenPosition,
 * plays only the chosen pair forward while disabling the rest, marks that tab selected in the
 * bottom bar and logs a screen name through Bridge. The box page and its info view share the
 * follow camera and the box object: opening the info view disables the camera and hides the box,
 * and ClosePanelBuyBoxInfo, which OpenPanelBuyBox also calls first, restores both. Prices come
 * from ShopCharacter and owned counts from GameData, while store prices are only read once Bridge
 * reports the store loaded and connected.
 */
using UnityEngine;
using AlleTro;

public partial class GUIController : MonoBehaviour
{
	/// <summary>
	/// Shows the bills page; unlike the single-use items page it also replays the bucks title
	/// grow-in.
	/// </summary>
	public void OpenPanelBills()
	{
		this.panelCoins.SetActive(false);
		this.panelBills.SetActive(true);
		this.panelBuyConsum.SetActive(false);
		this.panelBuyBox.SetActive(false);
		// All four tab tweens are rewound before one is chosen, so a button left mid-slide by an
		// earlier tab goes back to its start pose; the three others are then disabled rather than
		// played, so they stay at that start pose.
		this.buyCoinsBtt.GetComponent<TweenPosition>().ResetToBeginning();
		this.buyBillsBtt.GetComponent<TweenPosition>().ResetToBeginning();
		this.buyConsumBtt.GetComponent<TweenPosition>().ResetToBeginning();
		this.buyBoxBtt.GetComponent<TweenPosition>().ResetToBeginning();
		this.buyCoinsBtt.GetComponent<TweenPosition>().enabled = false;
		this.buyBillsBtt.GetComponent<TweenPosition>().PlayForward();
		this.buyConsumBtt.GetComponent<TweenPosition>().enabled = false;
		this.buyBoxBtt.GetComponent<TweenPosition>().enabled = false;
		// The sparks follow the same pattern as the tab buttons: all rewound, only the bill spark
		// played.
		this.consumSpark.GetComponent<TweenPosition>().ResetToBeginning();
		this.boxSpark.GetComponent<TweenPosition>().ResetToBeginning();
		this.coinSpark.GetComponent<TweenPosition>().ResetToBeginning();
		this.billSpark.GetComponent<TweenPosition>().ResetToBeginning();
		this.consumSpark.GetComponent<TweenPosition>().enabled = false;
		this.boxSpark.GetComponent<TweenPosition>().enabled = false;
		this.coinSpark.GetComponent<TweenPosition>().enabled = false;
		this.billSpark.GetComponent<TweenPosition>().PlayForward();
		this.bucksShopTitle.ResetToBeginning();
		this.bucksShopTitle.PlayForward();
		// Scale is zeroed after the tween is started, so until the tween's next update writes its
		// own value the title is hidden instead of flashing at its previous size.
		this.bucksShopTitle.transform.localScale = new Vector3(0f, 0f, 0f);
		this.bucksShopTitleText.ResetToBeginning();
		this.bucksShopTitleText.PlayForward();
		this.bucksShopTitleText.transform.localScale = new Vector3(0f, 0f, 0f);
		// Exactly one of the four bottom-bar buttons ends up selected; the same four calls appear
		// in each page opener with a different button chosen.
		this.setDownBarButtonSelected(this.buyBillsBtt);
		this.setDownBarButtonUnselected(this.buyCoinsBtt);
		this.setDownBarButtonUnselected(this.buyConsumBtt);
		this.setDownBarButtonUnselected(this.buyBoxBtt);
		Bridge.logScreenGoogleAnalytics("Buy Bills");
	}

	/// <summary>
	/// Uses activeInHierarchy, so this is false when the panel itself is active but a parent object
	/// is not.
	/// </summary>
	public bool IsPanelBills()
	{
		return this.panelBills.activeInHierarchy;
	}
	
	/// <summary>
	/// Costs and owned counts are refreshed before the panel is activated, so the page never shows
	/// values left from an earlier visit.
	/// </summary>
	public void OpenPanelBuyConsum()
	{
		InitSingleUseItemsCost();
		this.panelCoins.SetActive(false);
		this.panelBills.SetActive(false);
		this.panelBuyConsum.SetActive(true);
		this.panelBuyBox.SetActive(false);
		this.buyCoinsBtt.GetComponent<TweenPosition>().ResetToBeginning();
		this.buyBillsBtt.GetComponent<TweenPosition>().ResetToBeginning();
		this.buyConsumBtt.GetComponent<TweenPosition>().ResetToBeginning();
		this.buyBoxBtt.GetComponent<TweenPosition>().ResetToBeginning();
		this.buyCoinsBtt.GetComponent<TweenPosition>().enabled = false;
		this.buyBillsBtt.GetComponent<TweenPosition>().enabled = false;
		this.buyConsumBtt.GetComponent<TweenPosition>().PlayForward();
		this.buyBoxBtt.GetComponent<TweenPosition>().enabled = false;
		this.consumSpark.GetComponent<TweenPosition>().ResetToBeginning();
		this.boxSpark.GetComponent<TweenPosition>().ResetToBeginning();
		this.coinSpark.GetComponent<TweenPosition>().ResetToBeginning();
		this.billSpark.GetComponent<TweenPosition>().ResetToBeginning();
		this.boxSpark.GetComponent<TweenPosition>().enabled = false;
		this.coinSpark.GetComponent<TweenPosition>().enabled = false;
		this.billSpark.GetComponent<TweenPosition>().enabled = false;
		this.consumSpark.GetComponent<TweenPosition>().PlayForward();
		this.setDownBarButtonSelected(this.buyConsumBtt);
		this.setDownBarButtonUnselected(this.buyBillsBtt);
		this.setDownBarButtonUnselected(this.buyCoinsBtt);
		this.setDownBarButtonUnselected(this.buyBoxBtt);
		Bridge.logScreenGoogleAnalytics("Buy Consumibles");
	}

	/// <summary>
	/// Restarts the spark's slide from its start pose each call, so repeated calls replay it rather
	/// than leaving a finished tween in place.
	/// </summary>
	public void ImpulseSpark()
	{
		this.impulseSpark.GetComponent<TweenPosition>().ResetToBeginning();
		this.impulseSpark.GetComponent<TweenPosition>().PlayForward();
	}

	/// <summary>
	/// Same restart-and-play as ImpulseSpark, for the shield spark.
	/// </summary>
	public void ShieldSpark()
	{
		this.shieldSpark.GetComponent<TweenPosition>().ResetToBeginning();
		this.shieldSpark.GetComponent<TweenPosition>().PlayForward();
	}

	/// <summary>
	/// Same restart-and-play as ImpulseSpark, for the full-multiply spark.
	/// </summary>
	public void FullMultSpark()
	{
		this.fullmultSpark.GetComponent<TweenPosition>().ResetToBeginning();
		this.fullmultSpark.GetComponent<TweenPosition>().PlayForward();
	}
	
	public bool IsPanelBuyConsum()
	{
		return this.panelBuyConsum.activeInHierarchy;
	}

	/// <summary>
	/// Shows the box page with its price, tab animation, title grow-in and a 3D box model placed
	/// over the box background.
	/// </summary>
	public void OpenPanelBuyBox()
	{
		// Called first so the camera, the box object and its Idle animation are restored and the
		// info panel hidden, whether or not the info view was open.
		this.ClosePanelBuyBoxInfo();
		this.SetBoxCost(ShopCharacter.instance.box.price, ShopCharacter.instance.box.priceType);
		this.panelCoins.SetActive(false);
		this.panelBills.SetActive(false);
		this.panelBuyConsum.SetActive(false);
		this.panelBuyBox.SetActive(true);
		this.buyCoinsBtt.GetComponent<TweenPosition>().ResetToBeginning();
		this.buyBillsBtt.GetComponent<TweenPosition>().ResetToBeginning();
		this.buyConsumBtt.GetComponent<TweenPosition>().ResetToBeginning();
		this.buyBoxBtt.GetComponent<TweenPosition>().ResetToBeginning();
		this.buyCoinsBtt.GetComponent<TweenPosition>().enabled = false;
		this.buyBillsBtt.GetComponent<TweenPosition>().enabled = false;
		this.buyConsumBtt.GetComponent<TweenPosition>().enabled = false;
		this.buyBoxBtt.GetComponent<TweenPosition>().PlayForward();
		this.boxTitle.GetComponent<TweenScale>().ResetToBeginning();
		this.boxTitle.GetComponent<TweenScale>().PlayForward();
		this.boxTitle.transform.localScale = new Vector3(0f, 0f, 0f);
		this.boxTitleText.GetComponent<TweenScale>().ResetToBeginning();
		this.boxTitleText.GetComponent<TweenScale>().PlayForward();
		this.boxTitleText.transform.localScale = new Vector3(0f, 0f, 0f);
		// Places the 3D box 0.1 world units above the centre of its background.
		this.Set3D(this.boxBack.worldCenter + new Vector3(0f, 0.1f, 0f), this.box3D);
		// Only the device name changes the box scale: iPhone4 gives 300 and iPhone5 gives 400,
		// while every other name, and a null device, gives 250.
		GUIResolution.Device device = GUIResolution.instance.GetDevice();
		if (device != null)
		{
			switch (device.name)
			{
			case "iPad2x":
				this.box3D.transform.localScale = new Vector3(250f, 250f, 250f);
				break;
			case "iPad":
				this.box3D.transform.localScale = new Vector3(250f, 250f, 250f);
				break;
			case "iPhone4":
				this.box3D.transform.localScale = new Vector3(300f, 300f, 300f);
				break;
			case "iPhone5":
				this.box3D.transform.localScale = new Vector3(400f, 400f, 400f);
				break;
			case "Nexus7":
				this.box3D.transform.localScale = new Vector3(250f, 250f, 250f);
				break;
			default:
				this.box3D.transform.localScale = new Vector3(250f, 250f, 250f);
				break;
			}
		}
		else
		{
			this.box3D.transform.localScale = new Vector3(250f, 250f, 250f);
		}
		this.consumSpark.GetComponent<TweenPosition>().ResetToBeginning();
		this.boxSpark.GetComponent<TweenPosition>().ResetToBeginning();
		this.coinSpark.GetComponent<TweenPosition>().ResetToBeginning();
		this.billSpark.GetComponent<TweenPosition>().ResetToBeginning();
		this.consumSpark.GetComponent<TweenPosition>().enabled = false;
		this.coinSpark.GetComponent<TweenPosition>().enabled = false;
		this.billSpark.GetComponent<TweenPosition>().enabled = false;
		this.boxSpark.GetComponent<TweenPosition>().PlayForward();

		this.setDownBarButtonSelected(this.buyBoxBtt);
		this.setDownBarButtonUnselected(this.buyBillsBtt);
		this.setDownBarButtonUnselected(this.buyConsumBtt);
		this.setDownBarButtonUnselected(this.buyCoinsBtt);
		Bridge.logScreenGoogleAnalytics("Buy Box");
	}

	/// <summary>
	/// Uses activeInHierarchy, so a hidden parent makes this false.
	/// </summary>
	public bool IsPanelBuyBox()
	{
		return this.panelBuyBox.activeInHierarchy;
	}

	/// <summary>
	/// Swaps the box page for the reward info view and lays out eight reward models over four
	/// backgrounds: two for reward 4 side by side, one each for rewards 3 and 2 at their centres,
	/// and four for reward 1 in a two-by-two grid. The follow camera is switched off and the box
	/// page and box hidden; ClosePanelBuyBoxInfo reverses each of these.
	/// </summary>
	public void OpenPanelBuyBoxInfo()
	{
		CameraFollow.instace.gameObject.GetComponent<Camera>().enabled = false;
		this.panelBuyBox.SetActive(false);
		this.box.SetActive(false);
		this.panelBuyBoxInfo.SetActive(true);
		// Only x offsets and scales vary by device. For example on iPhone4 the reward 4 models sit
		// at x ±0.27, 0.54 apart, against ±0.3, 0.6 apart, for most devices.
		GUIResolution.Device device = GUIResolution.instance.GetDevice();
		if (device != null)
		{
			switch (device.name)
			{
			// The iPad2x, iPad, Nexus7, default and null-device layouts use the same offsets and
			// scales, so a change to one normally needs repeating in all five.
			case "iPad2x":
				this.Set3D(this.boxInfoReward4Back.worldCenter + new Vector3(0.3f, 0.0f, 0.0f), this.boxInfoReward43D);
				this.Set3D(this.boxInfoReward4Back.worldCenter + new Vector3(-0.3f, 0.0f, 0.0f), this.boxInfoReward43D_2);
				this.Set3D(this.boxInfoReward3Back.worldCenter, this.boxInfoReward33D);
				this.Set3D(this.boxInfoReward2Back.worldCenter, this.boxInfoReward23D);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(0.1f, 0.1f, 0.0f), this.boxInfoReward13D);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(-0.1f, 0.1f, 0.0f), this.boxInfoReward13D_2);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(0.1f, -0.1f, 0.0f), this.boxInfoReward13D_3);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(-0.1f, -0.1f, 0.0f), this.boxInfoReward13D_4);
				this.boxInfoReward13D.transform.localScale = new Vector3(190f, 190f, 190f);
				this.boxInfoReward13D_2.transform.localScale = new Vector3(130f, 130f, 130f);
				this.boxInfoReward13D_3.transform.localScale = new Vector3(130f, 130f, 130f);
				this.boxInfoReward13D_4.transform.localScale = new Vector3(130f, 130f, 130f);
				// The reward 2 model is scaled 200 on y but 220 on x and z, so it is slightly
				// flattened.
				this.boxInfoReward23D.transform.localScale = new Vector3(220f, 200f, 220f);
				this.boxInfoReward33D.transform.localScale = new Vector3(120f, 120f, 120f);
				this.boxInfoReward43D.transform.localScale = new Vector3(200f, 200f, 200f);
				this.boxInfoReward43D_2.transform.localScale = new Vector3(190f, 190f, 190f);
				break;
			case "iPad":
				this.Set3D(this.boxInfoReward4Back.worldCenter + new Vector3(0.3f, 0.0f, 0.0f), this.boxInfoReward43D);
				this.Set3D(this.boxInfoReward4Back.worldCenter + new Vector3(-0.3f, 0.0f, 0.0f), this.boxInfoReward43D_2);
				this.Set3D(this.boxInfoReward3Back.worldCenter, this.boxInfoReward33D);
				this.Set3D(this.boxInfoReward2Back.worldCenter, this.boxInfoReward23D);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(0.1f, 0.1f, 0.0f), this.boxInfoReward13D);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(-0.1f, 0.1f, 0.0f), this.boxInfoReward13D_2);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(0.1f, -0.1f, 0.0f), this.boxInfoReward13D_3);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(-0.1f, -0.1f, 0.0f), this.boxInfoReward13D_4);
				this.boxInfoReward13D.transform.localScale = new Vector3(190f, 190f, 190f);
				this.boxInfoReward13D_2.transform.localScale = new Vector3(130f, 130f, 130f);
				this.boxInfoReward13D_3.transform.localScale = new Vector3(130f, 130f, 130f);
				this.boxInfoReward13D_4.transform.localScale = new Vector3(130f, 130f, 130f);
				this.boxInfoReward23D.transform.localScale = new Vector3(220f, 200f, 220f);
				this.boxInfoReward33D.transform.localScale = new Vector3(120f, 120f, 120f);
				this.boxInfoReward43D.transform.localScale = new Vector3(200f, 200f, 200f);
				this.boxInfoReward43D_2.transform.localScale = new Vector3(190f, 190f, 190f);
				break;
			// iPhone4 narrows the reward 1 grid to x ±0.08 and enlarges its models (220 and 140
			// against 190 and 130), and both reward 4 models get 200.
			case "iPhone4":
				this.Set3D(this.boxInfoReward4Back.worldCenter + new Vector3(0.27f, 0.0f, 0.0f), this.boxInfoReward43D);
				this.Set3D(this.boxInfoReward4Back.worldCenter + new Vector3(-0.27f, 0.0f, 0.0f), this.boxInfoReward43D_2);
				this.Set3D(this.boxInfoReward3Back.worldCenter, this.boxInfoReward33D);
				this.Set3D(this.boxInfoReward2Back.worldCenter, this.boxInfoReward23D);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(0.08f, 0.1f, 0.0f), this.boxInfoReward13D);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(-0.08f, 0.1f, 0.0f), this.boxInfoReward13D_2);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(0.08f, -0.1f, 0.0f), this.boxInfoReward13D_3);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(-0.08f, -0.1f, 0.0f), this.boxInfoReward13D_4);
				this.boxInfoReward13D.transform.localScale = new Vector3(220f, 220f, 220f);
				this.boxInfoReward13D_2.transform.localScale = new Vector3(140f, 140f, 140f);
				this.boxInfoReward13D_3.transform.localScale = new Vector3(140f, 140f, 140f);
				this.boxInfoReward13D_4.transform.localScale = new Vector3(140f, 140f, 140f);
				this.boxInfoReward23D.transform.localScale = new Vector3(220f, 200f, 220f);
				this.boxInfoReward33D.transform.localScale = new Vector3(120f, 120f, 120f);
				this.boxInfoReward43D.transform.localScale = new Vector3(200f, 200f, 200f);
				this.boxInfoReward43D_2.transform.localScale = new Vector3(200f, 200f, 200f);
				break;
			// iPhone5 matches iPhone4 except for a 240 main reward 1 model, reward 4 offsets of
			// ±0.25 and a uniform 200 for reward 2.
			case "iPhone5":
				this.Set3D(this.boxInfoReward4Back.worldCenter + new Vector3(0.25f, 0.0f, 0.0f), this.boxInfoReward43D);
				this.Set3D(this.boxInfoReward4Back.worldCenter + new Vector3(-0.25f, 0.0f, 0.0f), this.boxInfoReward43D_2);
				this.Set3D(this.boxInfoReward3Back.worldCenter, this.boxInfoReward33D);
				this.Set3D(this.boxInfoReward2Back.worldCenter, this.boxInfoReward23D);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(0.08f, 0.1f, 0.0f), this.boxInfoReward13D);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(-0.08f, 0.1f, 0.0f), this.boxInfoReward13D_2);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(0.08f, -0.1f, 0.0f), this.boxInfoReward13D_3);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(-0.08f, -0.1f, 0.0f), this.boxInfoReward13D_4);
				this.boxInfoReward13D.transform.localScale = new Vector3(240f, 240f, 240f);
				this.boxInfoReward13D_2.transform.localScale = new Vector3(140f, 140f, 140f);
				this.boxInfoReward13D_3.transform.localScale = new Vector3(140f, 140f, 140f);
				this.boxInfoReward13D_4.transform.localScale = new Vector3(140f, 140f, 140f);
				this.boxInfoReward23D.transform.localScale = new Vector3(200f, 200f, 200f);
				this.boxInfoReward33D.transform.localScale = new Vector3(120f, 120f, 120f);
				this.boxInfoReward43D.transform.localScale = new Vector3(200f, 200f, 200f);
				this.boxInfoReward43D_2.transform.localScale = new Vector3(200f, 200f, 200f);
				break;
			case "Nexus7":
				this.Set3D(this.boxInfoReward4Back.worldCenter + new Vector3(0.3f, 0.0f, 0.0f), this.boxInfoReward43D);
				this.Set3D(this.boxInfoReward4Back.worldCenter + new Vector3(-0.3f, 0.0f, 0.0f), this.boxInfoReward43D_2);
				this.Set3D(this.boxInfoReward3Back.worldCenter, this.boxInfoReward33D);
				this.Set3D(this.boxInfoReward2Back.worldCenter, this.boxInfoReward23D);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(0.1f, 0.1f, 0.0f), this.boxInfoReward13D);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(-0.1f, 0.1f, 0.0f), this.boxInfoReward13D_2);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(0.1f, -0.1f, 0.0f), this.boxInfoReward13D_3);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(-0.1f, -0.1f, 0.0f), this.boxInfoReward13D_4);
				this.boxInfoReward13D.transform.localScale = new Vector3(190f, 190f, 190f);
				this.boxInfoReward13D_2.transform.localScale = new Vector3(130f, 130f, 130f);
				this.boxInfoReward13D_3.transform.localScale = new Vector3(130f, 130f, 130f);
				this.boxInfoReward13D_4.transform.localScale = new Vector3(130f, 130f, 130f);
				this.boxInfoReward23D.transform.localScale = new Vector3(220f, 200f, 220f);
				this.boxInfoReward33D.transform.localScale = new Vector3(120f, 120f, 120f);
				this.boxInfoReward43D.transform.localScale = new Vector3(200f, 200f, 200f);
				this.boxInfoReward43D_2.transform.localScale = new Vector3(190f, 190f, 190f);
				break;
			default:
				this.Set3D(this.boxInfoReward4Back.worldCenter + new Vector3(0.3f, 0.0f, 0.0f), this.boxInfoReward43D);
				this.Set3D(this.boxInfoReward4Back.worldCenter + new Vector3(-0.3f, 0.0f, 0.0f), this.boxInfoReward43D_2);
				this.Set3D(this.boxInfoReward3Back.worldCenter, this.boxInfoReward33D);
				this.Set3D(this.boxInfoReward2Back.worldCenter, this.boxInfoReward23D);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(0.1f, 0.1f, 0.0f), this.boxInfoReward13D);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(-0.1f, 0.1f, 0.0f), this.boxInfoReward13D_2);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(0.1f, -0.1f, 0.0f), this.boxInfoReward13D_3);
				this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(-0.1f, -0.1f, 0.0f), this.boxInfoReward13D_4);
				this.boxInfoReward13D.transform.localScale = new Vector3(190f, 190f, 190f);
				this.boxInfoReward13D_2.transform.localScale = new Vector3(130f, 130f, 130f);
				this.boxInfoReward13D_3.transform.localScale = new Vector3(130f, 130f, 130f);
				this.boxInfoReward13D_4.transform.localScale = new Vector3(130f, 130f, 130f);
				this.boxInfoReward23D.transform.localScale = new Vector3(220f, 200f, 220f);
				this.boxInfoReward33D.transform.localScale = new Vector3(120f, 120f, 120f);
				this.boxInfoReward43D.transform.localScale = new Vector3(200f, 200f, 200f);
				this.boxInfoReward43D_2.transform.localScale = new Vector3(190f, 190f, 190f);
				break;
			}
		}
		else
		{
			this.Set3D(this.boxInfoReward4Back.worldCenter + new Vector3(0.3f, 0.0f, 0.0f), this.boxInfoReward43D);
			this.Set3D(this.boxInfoReward4Back.worldCenter + new Vector3(-0.3f, 0.0f, 0.0f), this.boxInfoReward43D_2);
			this.Set3D(this.boxInfoReward3Back.worldCenter, this.boxInfoReward33D);
			this.Set3D(this.boxInfoReward2Back.worldCenter, this.boxInfoReward23D);
			this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(0.1f, 0.1f, 0.0f), this.boxInfoReward13D);
			this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(-0.1f, 0.1f, 0.0f), this.boxInfoReward13D_2);
			this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(0.1f, -0.1f, 0.0f), this.boxInfoReward13D_3);
			this.Set3D(this.boxInfoReward1Back.worldCenter + new Vector3(-0.1f, -0.1f, 0.0f), this.boxInfoReward13D_4);
			this.boxInfoReward13D.transform.localScale = new Vector3(190f, 190f, 190f);
			this.boxInfoReward13D_2.transform.localScale = new Vector3(130f, 130f, 130f);
			this.boxInfoReward13D_3.transform.localScale = new Vector3(130f, 130f, 130f);
			this.boxInfoReward13D_4.transform.localScale = new Vector3(130f, 130f, 130f);
			this.boxInfoReward23D.transform.localScale = new Vector3(220f, 200f, 220f);
			this.boxInfoReward33D.transform.localScale = new Vector3(120f, 120f, 120f);
			this.boxInfoReward43D.transform.localScale = new Vector3(200f, 200f, 200f);
			this.boxInfoReward43D_2.transform.localScale = new Vector3(190f, 190f, 190f);
		}

		// Only the screen is logged; the bottom bar and tab tweens keep whatever state the box
		// page left them in.
		Bridge.logScreenGoogleAnalytics("Buy Box Info");
	}

	/// <summary>
	/// Returns from the info view to the box page and rewinds the box's animation to its closed
	/// pose.
	/// </summary>
	public void ClosePanelBuyBoxInfo()
	{		
		CameraFollow.instace.gameObject.GetComponent<Camera>().enabled = true;		
		this.panelBuyBox.SetActive(true);
		this.box.SetActive(true);
		// Setting Open to time 0, playing it and calling Sample applies the first frame of Open
		// right away; Stop then clears it so Idle starts from that pose instead of from wherever
		// Open last ended.
		Animation boxAnimation = this.box.GetComponent<Animation>();
		boxAnimation["Open"].normalizedTime = 0f;
		boxAnimation.Play("Open");
		boxAnimation.Sample();
		boxAnimation.Stop();
		boxAnimation.Play("Idle");
		// The info panel is hidden last, after the box page is back, so both panels are never
		// hidden at the same time within this call.
		this.panelBuyBoxInfo.SetActive(false);
	}

	public bool IsPanelBuyBoxInfo()
	{
		return this.panelBuyBoxInfo.activeInHierarchy;
	}

	/// <summary>
	/// Writes the store's localized prices onto the coin and bill buttons; on any platform other
	/// than iPhone or Android the labels are left untouched.
	/// </summary>
	public void SetCoinsAndBills()
	{
		if ((Application.platform == RuntimePlatform.IPhonePlayer) || (Application.platform == RuntimePlatform.Android))
		{
			// When the store is not loaded or not connected this only asks Bridge to load it, and
			// labels stay as they were until this method runs again once the store is ready.
			if (Bridge.IsStoreLoaded && Bridge.IsConnected)
			{								
				// Price labels are matched to product ids by index, so buyCoinsPrice must have at
				// least as many entries as buyCoinsIds, otherwise indexing throws.
				for (int i = 0; i < ShopCharacter.Instance.buyCoinsIds.Length; i++) 
				{
					buyCoinsPrice[i].text = Bridge.getProductLocalizedPrice( ShopCharacter.Instance.buyCoinsIds[i] );
				}				
				// Same index pairing for bucks: buyBillsPrice needs at least as many entries as
				// buyBucksIds.
				for (int i = 0; i < ShopCharacter.Instance.buyBucksIds.Length; i++) 
				{
					buyBillsPrice[i].text = Bridge.getProductLocalizedPrice( ShopCharacter.Instance.buyBucksIds[i] );
				}
			}
			else
			{
				Bridge.loadStore();
			}
		}		
	}

	/// <summary>
	/// Fills the three single-use items' costs from ShopCharacter and their owned counts from
	/// GameData; OpenPanelBuyConsum calls it each time the page opens.
	/// </summary>
	public void InitSingleUseItemsCost()
	{
		SetImpulseCost(ShopCharacter.instance.impulse.price, ShopCharacter.instance.impulse.priceType);
		SetShieldCost(ShopCharacter.instance.shield.price, ShopCharacter.instance.shield.priceType);
		SetFullMultiplyCost(ShopCharacter.instance.fullMultiply.price, ShopCharacter.instance.fullMultiply.priceType);
		SetImpulseAmount(GameData.LoadImpulses());
		SetShieldAmount(GameData.LoadShields());
		SetFullMultiplyAmount(GameData.LoadFullMultiplys());
	}

	/// <summary>
	/// Re-enables the buy button that holds the price label, then shows the price as a plain
	/// integer, so 50 becomes "50". Coin shows the coin icon, Buck shows the bill icon, and any
	/// other price type leaves both icons as they were.
	/// </summary>
	public void SetImpulseCost(int amount, ShopCharacter.PriceType priceType)
	{
		impulsePrice.transform.parent.GetComponent<UIButton>().isEnabled = true;
		impulsePrice.text = string.Empty + amount;
		if (priceType == ShopCharacter.PriceType.Coin)
		{
			impulseCoinPrice.gameObject.SetActive(true);
			impulseBillPrice.gameObject.SetActive(false);
		}
		else if (priceType == ShopCharacter.PriceType.Buck)
		{
			impulseCoinPrice.gameObject.SetActive(false);
			impulseBillPrice.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Same as SetImpulseCost, for the shield's label, button and icons.
	/// </summary>
	public void SetShieldCost(int amount, ShopCharacter.PriceType priceType)
	{
		shieldPrice.transform.parent.GetComponent<UIButton>().isEnabled = true;
		shieldPrice.text = string.Empty + amount;
		if (priceType == ShopCharacter.PriceType.Coin)
		{
			shieldCoinPrice.gameObject.SetActive(true);
			shieldBillPrice.gameObject.SetActive(false);
		}
		else if (priceType == ShopCharacter.PriceType.Buck)
		{
			shieldCoinPrice.gameObject.SetActive(false);
			shieldBillPrice.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Same as SetImpulseCost, for the full-multiply label, button and icons.
	/// </summary>
	public void SetFullMultiplyCost(int amount, ShopCharacter.PriceType priceType)
	{
		fullMultiplyPrice.transform.parent.GetComponent<UIButton>().isEnabled = true;
		fullMultiplyPrice.text = string.Empty + amount;
		if (priceType == ShopCharacter.PriceType.Coin)
		{
			fullMultiplyCoinPrice.gameObject.SetActive(true);
			fullMultiplyBillPrice.gameObject.SetActive(false);
		}
		else if (priceType == ShopCharacter.PriceType.Buck)
		{
			fullMultiplyCoinPrice.gameObject.SetActive(false);
			fullMultiplyBillPrice.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// The count is substituted as text for ownText's {0}, so a count of 3 appears as "3" there;
	/// ownText must not use any placeholder index above 0, or string.Format throws. The leading
	/// string.Empty does not change the result.
	/// </summary>
	public void SetImpulseAmount(int amount)
	{
		impulseAmount.text = string.Empty + string.Format(ownText, amount.ToString());
	}

	/// <summary>
	/// Same formatting as SetImpulseAmount, for the shield count.
	/// </summary>
	public void SetShieldAmount(int amount)
	{
		shieldAmount.text = string.Empty + string.Format(ownText, amount.ToString());
	}

	/// <summary>
	/// Same formatting as SetImpulseAmount, for the full-multiply count.
	/// </summary>
	public void SetFullMultiplyAmount(int amount)
	{
		fullMultiplyAmount.text = string.Empty + string.Format(ownText, amount.ToString());
	}

	/// <summary>
	/// Same as SetImpulseCost, for the box; OpenPanelBuyBox passes the box's price and price type.
	/// </summary>
	public void SetBoxCost(int amount, ShopCharacter.PriceType priceType)
	{
		boxPrice.transform.parent.GetComponent<UIButton>().isEnabled = true;
		boxPrice.text = string.Empty + amount;
		if (priceType == ShopCharacter.PriceType.Coin)
		{
			boxCoinPrice.gameObject.SetActive(true);
			boxBillPrice.gameObject.SetActive(false);
		}
		else if (priceType == ShopCharacter.PriceType.Buck)
		{
			boxCoinPrice.gameObject.SetActive(false);
			boxBillPrice.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Unlike the shop pages, this first hides everything through HideAll and then shows only the
	/// options panel.
	/// </summary>
	public void OpenPanelOptions()
	{
		this.HideAll();
		this.panelOptions.SetActive(true);
		// Sound icons are refreshed before the rows animate in, so the first visible frame already
		// shows the saved setting.
		this.UpdateSoundBtt();
		// All four option rows are rewound and played together, so they slide in at the same time
		// on each opening.
		this.soundOptions.GetComponent<TweenPosition>().ResetToBeginning();
		this.soundOptions.GetComponent<TweenPosition>().PlayForward();
		this.rankingOptions.GetComponent<TweenPosition>().ResetToBeginning();
		this.rankingOptions.GetComponent<TweenPosition>().PlayForward();
		this.rateUsOptions.GetComponent<TweenPosition>().ResetToBeginning();
		this.rateUsOptions.GetComponent<TweenPosition>().PlayForward();
		this.restoreOptions.GetComponent<TweenPosition>().ResetToBeginning();
		this.restoreOptions.GetComponent<TweenPosition>().PlayForward();
		Bridge.logScreenGoogleAnalytics("Options");
		// Records Time.time, the seconds since the game started, at the moment the options opened.
		this.openOptionsTime = Time.time;
	}
		
	public bool IsPanelOptions()
	{
		return this.panelOptions.activeInHierarchy;
	}

	/// <summary>
	/// Syncs the ON and OFF icons on both sound buttons with the saved sound setting, so exactly
	/// one icon shows on each. Each button needs children named "ON" and "OFF"; if either is
	/// missing, Find returns null and reading its gameObject throws.
	/// </summary>
	public void UpdateSoundBtt()
	{
		GameObject onIcon = this.soundBttMM.transform.Find("ON").gameObject;
		GameObject offIcon = this.soundBttMM.transform.Find("OFF").gameObject;
		if (GameData.LoadSound())
		{
			onIcon.SetActive(true);
			offIcon.SetActive(false);
		}
		else
		{
			onIcon.SetActive(false);
			offIcon.SetActive(true);
		}
		// The second button repeats the same steps and reads the saved setting again rather than
		// reusing the first result.
		onIcon = this.soundBttGP.transform.Find("ON").gameObject;
		offIcon = this.soundBttGP.transform.Find("OFF").gameObject;
		if (GameData.LoadSound())
		{
			onIcon.SetActive(true);
			offIcon.SetActive(false);
		}
		else
		{
			onIcon.SetActive(false);
			offIcon.SetActive(true);
		}
	}
}
