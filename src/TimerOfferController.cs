/*
 * Runs a timed shop offer. On enable, once at least two records are done and no start time is
 * stored, it saves the current Unix seconds as the start and resets the race count in PlayerPrefs.
 * It then hides the banner and timer if the offer has expired or the banner is unavailable.
 * Otherwise it opens the banner when the race count is a multiple of racesBetweenOfferPopUps.
 */
using AlleTro;
using UnityEngine;

public class TimerOfferController : MonoBehaviour {
	[SerializeField] private ShopBannerController offerPopUp;
	[SerializeField] private int racesBetweenOfferPopUps;
	[SerializeField] private int offerTimeInHours;
	[SerializeField] private UILabel timerLabel;

	private bool popUpShown;

	private void OnEnable() {
		if (GameData.RecordsDone >= 2 && PlayerPrefs.GetInt("OfferTime", -1) < 0) {
			PlayerPrefs.SetInt("Races", 0);
			PlayerPrefs.SetInt("OfferTime", (int) Bridge.secondsFromUnixStartUntillNow());
			PlayerPrefs.Save();
		}
		
		offerPopUp.ForceDisableIf(OfferHasExpired() || !offerPopUp.IsBannerAvailable());
		timerLabel.gameObject.SetActive(!OfferHasExpired() && offerPopUp.IsBannerAvailable());
		
		if (!OfferHasExpired() && offerPopUp.IsBannerAvailable() && shouldShowOffer()) {
			offerPopUp.OnShowBannerButtonClicked();
		}
	}

	private void FixedUpdate() {
		if (!OfferHasExpired() && offerPopUp.IsBannerAvailable()) {
			var offerStarTime = PlayerPrefs.GetInt("OfferTime", -1);
			// Example: with 2 hours and 3725 s elapsed, 3475 s remain, which shows as 00:57:55.
			var timeLeft = (int) (offerStarTime + offerTimeInHours * 60 * 60 - Bridge.secondsFromUnixStartUntillNow());
			
			var hours = timeLeft / 3600;
			timeLeft -= hours * 3600;
			
			var mins = timeLeft / 60;
			timeLeft -= mins * 60;
			
			var secs = timeLeft;
			
			timerLabel.text = formatedStringOf(hours) + ":" + formatedStringOf(mins) + ":" + formatedStringOf(secs);
		} else {
			timerLabel.gameObject.SetActive(false);
		}
	}

	private bool shouldShowOffer() {
		// popUpShown blocks repeats while the count stays on the same multiple; a non-multiple
		// count re-arms it. A zero interval makes the modulo throw.
		if (PlayerPrefs.GetInt("Races", 0) % racesBetweenOfferPopUps == 0) {
			if (!popUpShown) {
				popUpShown = true;
				return true;
			}
		}
		
		if (PlayerPrefs.GetInt("Races", 0) % racesBetweenOfferPopUps != 0) {
			popUpShown = false;
		}
		
		return false;
	}

	public bool OfferHasExpired() {
		var offerStarTime = PlayerPrefs.GetInt("OfferTime", -1);
		// A missing start time counts as expired.
		if (offerStarTime < 0) return true;
		
		return (Bridge.secondsFromUnixStartUntillNow() - offerStarTime) > offerTimeInHours * 60 * 60;
	}

	private string formatedStringOf(int time) {
		return time < 10 ? "0" + time : time.ToString();
	}
}
