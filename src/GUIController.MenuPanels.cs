/*
 * Drives the menu panels of GUIController. WaitLoading polls PatternSystem until loading finishes
 * and feeds its percentage into the loading bar. It then rebases the tween endpoints, hides every
 * panel and either starts play at once or opens the main menu. Top-level openers clear the screen
 * through HideAll and enable a single panel. Tab openers (skin, car and offers; gameplay and daily
 * missions) only swap sibling panels and restart the tweens of the chosen tab button, its spark
 * and its content. InitTweens reads the current layout positions, so it runs before any tween has
 * moved an element.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using AlleTro;

public partial class GUIController : MonoBehaviour {

	// LOAD
	private IEnumerator WaitLoading(){
		// The 3D GUI camera stays off while the loading bar is shown and is switched back on as
		// the last step, after the menu or game has been set up.
		cameraGUI3D.SetActive(false);
		// When the pattern system has no instance yet, the coroutine waits a single step and then
		// starts polling it.
		if(PatternSystem.instance == null){
			// When time is paused (timeScale 0) the coroutine waits for a fixed update; otherwise
			// yield 0 resumes on the next frame.
			if(Time.timeScale == 0){
				yield return new WaitForFixedUpdate();
			}else{
				yield return 0;
			}
		}
		while(!PatternSystem.instance.GetLoadingComplete()){
			// GetLoadingPercent returns a 0–100 value and the slider expects 0–1, so 45 becomes
			// 0.45.
			loadingBar.value = PatternSystem.instance.GetLoadingPercent()/100f;
			if(Time.timeScale == 0){
				yield return new WaitForFixedUpdate();
			}else{
				yield return 0;
			}
		}
		// Tweens are rebased here, once, while every element still sits at its laid-out position
		// and before any panel plays a tween.
		InitTweens();
		SetHighScore(GameData.LoadHighScore());
		// Every banner object is deactivated before the first panel appears.
		for(var i = 0; i < banners.Length; ++i){
			banners[i].SetActive(false);
		}
		HideAll();
		// When GameData.LoadTutorial returns true, the menu is skipped: the selected car and skin
		// are applied and play starts through the same callback as the play button. Otherwise the
		// main menu opens.
		if(GameData.LoadTutorial()){
			SetSceneIni();
			GUICallbacks.Instance.OnClickPlay();
		}else{
			OpenPanelIni();
		}
		// Listeners of OnLoadScreenDisappeared run after the next screen has been chosen, and
		// before the 3D GUI camera is re-enabled.
		OnLoadScreenDisappeared.Invoke ();
		cameraGUI3D.SetActive(true);
	}

	// ALL PANELS
	private void ShowAll(){
		SetAllPanelsActiveIf (true);
	}
	private void HideAll(){
		SetAllPanelsActiveIf (false);
	}


	/// <summary>
	/// Switches all 27 panel objects, the shop camera and both 3D high-score objects to the given
	/// state in one pass. Hiding also disables guiWait and the blur. Showing enables guiWait and
	/// does nothing about the blur.
	/// </summary>
	private void SetAllPanelsActiveIf(bool conditionResult){
		panelLoad.SetActive(conditionResult);
		panelIni.SetActive(conditionResult);
		panelPlayer.SetActive(conditionResult);
		panelMission.SetActive(conditionResult);
		panelShop.SetActive(conditionResult);
		panelPlay.SetActive(conditionResult);
		panelSaveMe.SetActive(conditionResult);
		panelPause.SetActive(conditionResult);
		panelScore.SetActive(conditionResult);
		panelOptions.SetActive(conditionResult);
		panelReward.SetActive(conditionResult);
		panelInfoMission.SetActive(conditionResult);
		panelInfoRecord.SetActive(conditionResult);
		panelNews.SetActive(conditionResult);
		panelDialog.SetActive(conditionResult);
		panelSkin.SetActive(conditionResult);
		panelCar.SetActive(conditionResult);
		panelUpgrades.SetActive(conditionResult);
		panelMissionGP.SetActive(conditionResult);
		panelMissionDaily.SetActive(conditionResult);
		panelMissionCollect.SetActive(conditionResult);
		panelCoins.SetActive(conditionResult);
		panelBills.SetActive(conditionResult);
		panelBuyConsum.SetActive(conditionResult);
		panelBuyBox.SetActive(conditionResult);
		panelBuyBoxInfo.SetActive(conditionResult);
		panelConsumibles.SetActive(conditionResult);
		
		cameraShop.SetActive(conditionResult);
		highscore3D.gameObject.SetActive(conditionResult);
		highscore3D_back.gameObject.SetActive(conditionResult);

		// guiWait tracks the same state as the panels: it is enabled when everything is shown and
		// disabled when everything is hidden.
		if (conditionResult) {
			guiWait.Enable();
		} else {
			guiWait.Disable();
			cameraShop.SetActive(false);
			highscore3D.gameObject.SetActive(false);
			highscore3D_back.gameObject.SetActive(false);
			// The blur is only turned off on the hide path, so a panel opened after HideAll starts
			// without blur.
			DisableBlur ();
		}
	}


	// TWEEN ANIMATIONS
	private void DisableTweens(){
		// Stops every position tween listed here where it currently is. This includes the spark
		// tweens, which InitTweens never rebases.
		DisableTween (buySkinBtt.GetComponent<TweenPosition>());
		DisableTween (buyCarBtt.GetComponent<TweenPosition>());
		DisableTween (buyUpgradeBtt.GetComponent<TweenPosition>());
		DisableTween (buyMissionGpBtt.GetComponent<TweenPosition>());
		DisableTween (buyMissionDailyBtt.GetComponent<TweenPosition>());
		DisableTween (buyMissionCollectBtt.GetComponent<TweenPosition>());
		DisableTween (buyCoinsBtt.GetComponent<TweenPosition>());
		DisableTween (buyBillsBtt.GetComponent<TweenPosition>());
		DisableTween (buyConsumBtt.GetComponent<TweenPosition>());
		DisableTween (buyBoxBtt.GetComponent<TweenPosition>());

		DisableTween (mailButton.GetComponent<TweenPosition>());
		DisableTween (crossPromotion.transform.parent.GetComponent<TweenPosition>());  
		DisableTween (facebookButton.GetComponent<TweenPosition>());
		DisableTween (twitterButton.GetComponent<TweenPosition>());
		DisableTween (googlePlusButton.GetComponent<TweenPosition>());

		DisableTween(playLabel.GetComponent<TweenPosition>());
		DisableTween(textBoxOpen.GetComponent<TweenPosition>());

		DisableTween(finalScore.transform.parent.GetComponent<TweenPosition>());  
		DisableTween(finalCoins.transform.parent.GetComponent<TweenPosition>());
		DisableTween(finalBills.transform.parent.GetComponent<TweenPosition>());  
		DisableTween(highScore.transform.parent.GetComponent<TweenPosition>());

		DisableTween(soundOptions.GetComponent<TweenPosition>());
		DisableTween(rankingOptions.GetComponent<TweenPosition>());
		DisableTween(rateUsOptions.GetComponent<TweenPosition>());
		DisableTween(restoreOptions.GetComponent<TweenPosition>());

		DisableTween(carSpark.GetComponent<TweenPosition>());
		DisableTween(skinSpark.GetComponent<TweenPosition>());
		DisableTween(upgradeSpark.GetComponent<TweenPosition>());
		DisableTween(gpSpark.GetComponent<TweenPosition>());
		DisableTween(dailySpark.GetComponent<TweenPosition>());
		DisableTween(weeklySpark.GetComponent<TweenPosition>());
		DisableTween(consumSpark.GetComponent<TweenPosition>());
		DisableTween(boxSpark.GetComponent<TweenPosition>());
		DisableTween(coinSpark.GetComponent<TweenPosition>());
		DisableTween(billSpark.GetComponent<TweenPosition>());
		DisableTween(dailyHubSpark.GetComponent<TweenPosition>());
		DisableTween(rewardHubSpark.GetComponent<TweenPosition>());
		DisableTween(billIconSpark.GetComponent<TweenPosition>());
		DisableTween(collectIconSpark.GetComponent<TweenPosition>());
		DisableTween(icon1Spark.GetComponent<TweenPosition>());
		DisableTween(icon2Spark.GetComponent<TweenPosition>());
		DisableTween(icon3Spark.GetComponent<TweenPosition>());
		DisableTween(shieldSpark.GetComponent<TweenPosition>());
		DisableTween(fullmultSpark.GetComponent<TweenPosition>());
		DisableTween(impulseSpark.GetComponent<TweenPosition>());
	}

	private void DisableTween(TweenPosition tween){
		// Disabling the component freezes the element at its current position and does not reset
		// it.
		tween.enabled = false;
	}

	/// <summary>
	/// Two rebase modes are used. Elements passed to InitTweenFrom start at their layout position
	/// and slide away from it. Elements passed to InitTweenTo end at their layout position and
	/// slide in from an offset.
	/// </summary>
	private void InitTweens(){
		InitTweenFrom (buySkinBtt.GetComponent<TweenPosition>());
		InitTweenFrom (buyCarBtt.GetComponent<TweenPosition>());
		InitTweenFrom (buyUpgradeBtt.GetComponent<TweenPosition>());
		InitTweenFrom (buyMissionGpBtt.GetComponent<TweenPosition>());
		InitTweenFrom (buyMissionDailyBtt.GetComponent<TweenPosition>());
		InitTweenFrom (buyMissionCollectBtt.GetComponent<TweenPosition>());
		InitTweenFrom (buyCoinsBtt.GetComponent<TweenPosition>());
		InitTweenFrom (buyBillsBtt.GetComponent<TweenPosition>());
		InitTweenFrom (buyConsumBtt.GetComponent<TweenPosition>());
		InitTweenFrom (buyBoxBtt.GetComponent<TweenPosition>());

		// The mail and social buttons and the cross-promotion group are rebased so that their
		// layout position is where the slide ends.
		InitTweenTo (mailButton.GetComponent<TweenPosition>());
		InitTweenTo (crossPromotion.transform.parent.GetComponent<TweenPosition>());  
		InitTweenTo (facebookButton.GetComponent<TweenPosition>());
		InitTweenTo (twitterButton.GetComponent<TweenPosition>());
		InitTweenTo (googlePlusButton.GetComponent<TweenPosition>());

		InitTweenFrom(playLabel.GetComponent<TweenPosition>());
		InitTweenFrom(textBoxOpen.GetComponent<TweenPosition>());

		// The parents of the final score, coins, bills and high-score labels are rebased the same
		// way, so each group settles at its laid-out spot.
		InitTweenTo(finalScore.transform.parent.GetComponent<TweenPosition>());  
		InitTweenTo(finalCoins.transform.parent.GetComponent<TweenPosition>());
		InitTweenTo(finalBills.transform.parent.GetComponent<TweenPosition>());  
		InitTweenTo(highScore.transform.parent.GetComponent<TweenPosition>());	

		InitTweenTo(soundOptions.GetComponent<TweenPosition>());
		InitTweenTo(rankingOptions.GetComponent<TweenPosition>());
		InitTweenTo(rateUsOptions.GetComponent<TweenPosition>());
		InitTweenTo(restoreOptions.GetComponent<TweenPosition>());
	}

	private void InitTweenFrom(TweenPosition tween){
		// The tween's start is moved to the element's current local position, and its end is moved
		// by the same amount, so the travel vector stays the same. For example, from (0,-100,0),
		// to (0,0,0) and localPosition (0,20,0) give from (0,20,0) and to (0,120,0).
		Vector3 oldFrom = tween.from;
		tween.from = tween.transform.localPosition;
		tween.to += tween.from - oldFrom;
	}

	private void InitTweenTo(TweenPosition tween){
		// This mirrors InitTweenFrom: the end snaps to the current local position and the start
		// shifts by the same amount. For example, to (0,0,0), from (-200,0,0) and localPosition
		// (50,0,0) give to (50,0,0) and from (-150,0,0).
		Vector3 oldTo = tween.to;
		tween.to = tween.transform.localPosition;
		tween.from += tween.to - oldTo;
	}

	private void Set3D(Vector3 elem2Dpos, GameObject elem3D){
		// The 2D element's world position is projected to screen pixels through the 2D GUI camera.
		// The 3D element is then placed at that same screen point, 2 units beyond the near clip
		// plane of the 3D GUI camera, so it overlays the 2D element.
		Vector3 screenPos = cameraGUI.GetComponent<Camera>().WorldToScreenPoint(elem2Dpos);
		screenPos.z = cameraGUI3D.GetComponent<Camera>().nearClipPlane + 2f;
		elem3D.transform.position = cameraGUI3D.GetComponent<Camera>().ScreenToWorldPoint (screenPos);
	}


	private void EnableCameraGUI3D(){
		cameraGUI3D.SetActive (true);
	}



	// INI SCEEN
	public void OpenPanelIni(){
		// While the options panel is active, a call that arrives less than 0.1 s of Time.time
		// after openOptionsTime is ignored.
		if(IsPanelOptions() && Time.time - openOptionsTime < .1f){
			return;
		}

		// HideAll also deactivates the 3D high-score objects, which is why they are turned back on
		// explicitly further down.
		HideAll ();
		EnableMailBtt ();

		// The free-box button state is refreshed before the panel appears, so a reset that happens
		// now is visible immediately.
		FreeBox ();
		SetSceneIni ();

		SetHighScore (GameData.LoadHighScore ());
		
		highscore3D.gameObject.SetActive(true);
		highscore3D_back.gameObject.SetActive(true);
		if (IsCrossPromotionEnabled ()) {
			ShowCrossPromotion ();
		}
		panelIni.SetActive(true);

		// Only on iOS and Android, an incentivized ad for the "free-box" placement is fetched when
		// none is available yet.
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android){
			if(!Bridge.isAvailableHZIncentivizedAd("free-box")){
				Bridge.fetchHZIncentivizedAd("free-box");
			}
		}

		// animIniDone makes the mail, cross-promotion and social buttons slide in only the first
		// time the main menu opens. The play label below replays its slide on every opening.
		if(!animIniDone){
			animIniDone = true;
			// ResetToBeginning before PlayForward restarts each slide from its rebased start
			// point, even if it played before.
			mailButton.GetComponent<TweenPosition>().ResetToBeginning();
			mailButton.GetComponent<TweenPosition>().PlayForward();
			crossPromotion.transform.parent.GetComponent<TweenPosition>().ResetToBeginning();
			crossPromotion.transform.parent.GetComponent<TweenPosition>().PlayForward();
			facebookButton.GetComponent<TweenPosition>().ResetToBeginning();
			facebookButton.GetComponent<TweenPosition>().PlayForward();
			twitterButton.GetComponent<TweenPosition>().ResetToBeginning();
			twitterButton.GetComponent<TweenPosition>().PlayForward();
			googlePlusButton.GetComponent<TweenPosition>().ResetToBeginning();
			googlePlusButton.GetComponent<TweenPosition>().PlayForward();
		}
		playLabel.GetComponent<TweenPosition>().ResetToBeginning();
		playLabel.GetComponent<TweenPosition>().PlayForward();

		// The normal snow setting is applied first; the weather coroutine then starts on
		// SettingMaterial's own instance, so it does not run on this GUI object.
		SettingMaterial.instance.SnowNormal();
		SettingMaterial.instance.StartCoroutine(SettingMaterial.instance.SmoothStartWeather());

		Bridge.logEventGoogleAnalytics("MainMenu", "Start", "Start");
		Bridge.logScreenGoogleAnalytics ("Main Menu");

		GameData.DisableFirstTimeUseBehaviourIfNecessary ();
	}

	/// <summary>
	/// The stored car and skin are reapplied when they are unlocked. Otherwise index 0 of each goes
	/// through BuyCar or BuySkin. The player models are then repositioned and the pilots are
	/// disabled; OpenPanelPlayer turns the pilots back on.
	/// </summary>
	public void SetSceneIni(){
		if(ShopCharacter.instance.IsPlayerUnlocked(ShopCharacter.instance.GetSelectedCar())){
			ShopCharacter.instance.SelectCar(ShopCharacter.instance.GetSelectedCar());
		}else{
			ShopCharacter.instance.BuyCar(0);
		}
		if(ShopCharacter.instance.IsSkinUnlocked(ShopCharacter.instance.GetSelectedSkin())){
			ShopCharacter.instance.SelectSkin(ShopCharacter.instance.GetSelectedSkin());
		}else{
			ShopCharacter.instance.BuySkin(0);
		}

		ShopCharacter.instance.InitPlayersPos();
		ShopCharacter.instance.DisablePilots();
	}

	public bool IsPanelIni(){
		// activeInHierarchy is false whenever the panel or any of its parents is inactive, not
		// only when the panel itself is switched off.
		return panelIni.activeInHierarchy;
	}

	public void EnableMailBtt(){
		mailButton.GetComponent<UIButton>().enabled = true;
		// Besides re-enabling the button, this resets its default tint to white.
		mailButton.GetComponent<UIButton>().defaultColor = Color.white;
	}

	public void DisableMailBtt(){
		mailButton.GetComponent<UIButton>().enabled = false;
	}

	public void EnableFreeBoxBtt(){
		freeBoxButton.enabled = true;
		// A stored free-box count of 0 selects the first-time text. Any other count selects the
		// regular text, so exactly one of the two labels is shown.
		bool firstTime = GameData.LoadFreeBoxCount () == 0;
		freeBoxFirstText.enabled = firstTime;
		freeBoxText.enabled = !firstTime;
	}

	public void DisableFreeBoxBtt(){
		freeBoxButton.enabled = false;
		freeBoxFirstText.enabled = false;
		freeBoxText.enabled = false;
	}

	public void FreeBox(){
		// The reset check runs before the availability check. When the reset time has been
		// reached, the box is reset and can become available within the same call.
		if(ShopCharacter.instance.IsFreeBoxResetTime()){
			ShopCharacter.instance.ResetFreeBox ();
		}
		
		if(ShopCharacter.instance.IsFreeBoxAvailable()){
			EnableFreeBoxBtt(); 
		}else{
			DisableFreeBoxBtt();
		}
	}



	// PLAYER
	public void OpenPanelPlayer(){
		// Opens the player screen with the pilots enabled and the car tab selected by default.
		// Weather is disabled here, while the main menu restarts it.
		HideAll ();
		panelPlayer.SetActive(true);

		ShopCharacter.instance.EnablePilots();

		OpenPanelCar();

		SettingMaterial.instance.DisableWeather ();
	}

	public bool IsPanelPlayer(){
		return panelPlayer.activeInHierarchy;
	}


	/// <summary>
	/// All three shop tabs follow the same pattern. Every tab-button and spark tween is reset to
	/// its start, only the chosen one plays forward, and the others are disabled so they stay at
	/// their start pose.
	/// </summary>
	public void OpenPanelSkin(){
		panelSkin.SetActive(true);
		panelCar.SetActive(false);
		panelUpgrades.SetActive(false);
		cameraShop.SetActive (true);
		// The skin and car tabs move the shop camera back to cameraShopIniPos. The offers tab
		// leaves the camera where it is.
		cameraShop.transform.position = cameraShopIniPos;

		buySkinBtt.GetComponent<TweenPosition>().ResetToBeginning ();
		buyCarBtt.GetComponent<TweenPosition>().ResetToBeginning ();
		buyUpgradeBtt.GetComponent<TweenPosition>().ResetToBeginning ();
		buySkinBtt.GetComponent<TweenPosition>().PlayForward ();
		buyCarBtt.GetComponent<TweenPosition>().enabled = false;
		buyUpgradeBtt.GetComponent<TweenPosition>().enabled = false;

		skinSpark.GetComponent<TweenPosition>().ResetToBeginning();
		carSpark.GetComponent<TweenPosition>().ResetToBeginning();
		upgradeSpark.GetComponent<TweenPosition>().ResetToBeginning();
		carSpark.GetComponent<TweenPosition>().enabled = false;
		upgradeSpark.GetComponent<TweenPosition>().enabled = false;
		skinSpark.GetComponent<TweenPosition>().PlayForward();


		// The chosen tab button gets the selected look and the other two get the unselected look.
		setDownBarButtonSelected (buySkinBtt);
		setDownBarButtonUnselected (buyCarBtt);
		setDownBarButtonUnselected (buyUpgradeBtt);

		Bridge.logScreenGoogleAnalytics ("Skins");
	}

	public bool IsPanelSkin(){
		return panelSkin.activeInHierarchy;
	}

	public void OpenPanelCar(){
		panelSkin.SetActive(false);
		panelCar.SetActive(true);
		panelUpgrades.SetActive(false);
		cameraShop.SetActive (true);
		cameraShop.transform.position = cameraShopIniPos;

		// The stored skin is reapplied each time the car tab opens.
		ShopCharacter.instance.SelectSkin(ShopCharacter.instance.GetSelectedSkin());

		buySkinBtt.GetComponent<TweenPosition>().ResetToBeginning ();
		buyCarBtt.GetComponent<TweenPosition>().ResetToBeginning ();
		buyUpgradeBtt.GetComponent<TweenPosition>().ResetToBeginning ();
		buySkinBtt.GetComponent<TweenPosition>().enabled = false;
		buyCarBtt.GetComponent<TweenPosition>().PlayForward ();
		buyUpgradeBtt.GetComponent<TweenPosition>().enabled = false;

		skinSpark.GetComponent<TweenPosition>().ResetToBeginning();
		carSpark.GetComponent<TweenPosition>().ResetToBeginning();
		upgradeSpark.GetComponent<TweenPosition>().ResetToBeginning();
		skinSpark.GetComponent<TweenPosition>().enabled = false;
		upgradeSpark.GetComponent<TweenPosition>().enabled = false;
		carSpark.GetComponent<TweenPosition>().PlayForward();

		setDownBarButtonSelected (buyCarBtt);
		setDownBarButtonUnselected (buySkinBtt);
		setDownBarButtonUnselected (buyUpgradeBtt);

		Bridge.logScreenGoogleAnalytics ("Cars");
	}

	public bool IsPanelCar(){
		return panelCar.activeInHierarchy;
	}

	/// <summary>
	/// Unlike the skin and car tabs, this only swaps panels and tweens. It neither activates nor
	/// repositions the shop camera.
	/// </summary>
	public void OpenPanelOffers(){
		panelSkin.SetActive(false);
		panelCar.SetActive(false);
		panelUpgrades.SetActive(true);

		buySkinBtt.GetComponent<TweenPosition>().ResetToBeginning ();
		buyCarBtt.GetComponent<TweenPosition>().ResetToBeginning ();
		buyUpgradeBtt.GetComponent<TweenPosition>().ResetToBeginning ();
		buySkinBtt.GetComponent<TweenPosition>().enabled = false;
		buyCarBtt.GetComponent<TweenPosition>().enabled = false;
		buyUpgradeBtt.GetComponent<TweenPosition>().PlayForward ();

		skinSpark.GetComponent<TweenPosition>().ResetToBeginning();
		carSpark.GetComponent<TweenPosition>().ResetToBeginning();
		upgradeSpark.GetComponent<TweenPosition>().ResetToBeginning();
		skinSpark.GetComponent<TweenPosition>().enabled = false;
		carSpark.GetComponent<TweenPosition>().enabled = false;
		upgradeSpark.GetComponent<TweenPosition>().PlayForward();

		setDownBarButtonSelected (buyUpgradeBtt);
		setDownBarButtonUnselected (buySkinBtt);
		setDownBarButtonUnselected (buyCarBtt);

		Bridge.logScreenGoogleAnalytics ("Offers");
	}

	public bool IsPanelUpgrades(){
		return panelUpgrades.activeInHierarchy;
	}



	// MISSION
	public void OpenPanelMission(){
		HideAll ();
		// Opening the missions screen always lands on the gameplay-missions tab, and that tab logs
		// its own screen event.
		panelMission.SetActive(true);

		OpenPanelMissionGP ();
	}

	public bool IsPanelMission(){
		return panelMission.activeInHierarchy;
	}

	/// <summary>
	/// logScreen lets a caller refresh this tab without sending a screen-view event.
	/// </summary>
	public void OpenPanelMissionGP(bool logScreen = true){
		// Mission data is updated before the panels and tweens are shown.
		UpdateMissions ();
		panelMissionGP.SetActive(true);
		panelMissionDaily.SetActive(false);
		panelMissionCollect.SetActive(false);

		buyMissionGpBtt.GetComponent<TweenPosition>().ResetToBeginning ();
		buyMissionDailyBtt.GetComponent<TweenPosition>().ResetToBeginning ();
		buyMissionCollectBtt.GetComponent<TweenPosition>().ResetToBeginning ();
		buyMissionGpBtt.GetComponent<TweenPosition>().PlayForward ();
		buyMissionDailyBtt.GetComponent<TweenPosition>().enabled = false;
		buyMissionCollectBtt.GetComponent<TweenPosition>().enabled = false;

		missionTitleMM.GetComponent<TweenScale>().ResetToBeginning ();
		missionTitleMM.GetComponent<TweenScale>().PlayForward ();
		missionTitleTextMM.GetComponent<TweenScale>().ResetToBeginning ();
		missionTitleTextMM.GetComponent<TweenScale>().PlayForward ();
		// The scale is forced to zero after PlayForward, so the text starts invisible and grows
		// in. missionTitleMM itself is not zeroed.
		missionTitleTextMM.transform.localScale = new Vector3(0, 0, 0);
		missionTitleText2MM.GetComponent<TweenScale>().ResetToBeginning ();
		missionTitleText2MM.GetComponent<TweenScale>().PlayForward ();
		missionTitleText2MM.transform.localScale = new Vector3(0, 0, 0);
		foreach(UISprite missionStar in missionStarsMM){
			missionStar.GetComponent<TweenScale>().ResetToBeginning ();
			missionStar.GetComponent<TweenScale>().PlayForward ();
			missionStar.transform.localScale = new Vector3(0, 0, 0);
		}
		// Every TweenScale under the progress-bar object is restarted and zeroed, however many
		// bars it holds.
		foreach(TweenScale prog in progressBarMissionsMM.GetComponentsInChildren<TweenScale>()){
			prog.ResetToBeginning ();
			prog.PlayForward ();
			prog.transform.localScale = new Vector3(0, 0, 0);
		}
		foreach(UISprite backMission in backMissionMM){
			backMission.GetComponent<TweenScale>().ResetToBeginning ();
			backMission.GetComponent<TweenScale>().PlayForward ();
			backMission.GetComponent<TweenScale>().transform.localScale = new Vector3(0, 0, 0);
		}

		gpSpark.GetComponent<TweenPosition>().ResetToBeginning();
		dailySpark.GetComponent<TweenPosition>().ResetToBeginning();
		weeklySpark.GetComponent<TweenPosition>().ResetToBeginning();
		dailySpark.GetComponent<TweenPosition>().enabled = false;
		weeklySpark.GetComponent<TweenPosition>().enabled = false;
		gpSpark.GetComponent<TweenPosition>().PlayForward();

		setDownBarButtonSelected (buyMissionGpBtt);
		setDownBarButtonUnselected (buyMissionCollectBtt);
		setDownBarButtonUnselected (buyMissionDailyBtt);


		if (logScreen) {
			Bridge.logScreenGoogleAnalytics ("Gameplay Missions");
		}
	}

	public bool IsPanelMissionGP(){
		return panelMissionGP.activeInHierarchy;
	}

	public void OpenPanelMissionDaily(){
		// The daily-mission time is checked before the panel is shown, so the content built below
		// uses the current state.
		DailyMission.instance.CheckTimeDailyMission ();

		panelMissionGP.SetActive(false);
		panelMissionDaily.SetActive(true);
		panelMissionCollect.SetActive(false);

		buyMissionGpBtt.GetComponent<TweenPosition>().ResetToBeginning ();
		buyMissionDailyBtt.GetComponent<TweenPosition>().ResetToBeginning ();
		buyMissionCollectBtt.GetComponent<TweenPosition>().ResetToBeginning ();
		buyMissionGpBtt.GetComponent<TweenPosition>().enabled = false;
		buyMissionDailyBtt.GetComponent<TweenPosition>().PlayForward ();
		buyMissionCollectBtt.GetComponent<TweenPosition>().enabled = false;

		titleDMText.GetComponent<TweenScale>().ResetToBeginning ();
		titleDMText.GetComponent<TweenScale>().PlayForward ();
		titleDMText.GetComponent<TweenScale>().transform.localScale = new Vector3(0, 0, 0);
		// For each symbol label, the tween sits on the label's parent, so the whole parent group
		// scales in.
		symbolDMLabel1.parent.GetComponent<TweenScale>().ResetToBeginning ();
		symbolDMLabel1.parent.GetComponent<TweenScale>().PlayForward ();
		symbolDMLabel1.parent.GetComponent<TweenScale>().transform.localScale = new Vector3(0, 0, 0);
		symbolDMLabel2.parent.GetComponent<TweenScale>().ResetToBeginning ();
		symbolDMLabel2.parent.GetComponent<TweenScale>().PlayForward ();
		symbolDMLabel2.parent.GetComponent<TweenScale>().transform.localScale = new Vector3(0, 0, 0);
		symbolDMLabel3.parent.GetComponent<TweenScale>().ResetToBeginning ();
		symbolDMLabel3.parent.GetComponent<TweenScale>().PlayForward ();
		symbolDMLabel3.parent.GetComponent<TweenScale>().transform.localScale = new Vector3(0, 0, 0);
		symbolDMLabel4.parent.GetComponent<TweenScale>().ResetToBeginning ();
		symbolDMLabel4.parent.GetComponent<TweenScale>().PlayForward ();
		symbolDMLabel4.parent.GetComponent<TweenScale>().transform.localScale = new Vector3(0, 0, 0);
		timeDM.GetComponent<TweenScale>().ResetToBeginning ();
		timeDM.GetComponent<TweenScale>().PlayForward ();
		timeDM.GetComponent<TweenScale>().transform.localScale = new Vector3(0, 0, 0);
		// Each entry of dayDM gets the same treatment through its parent, so the loop covers any
		// number of days.
		for(int i = 0; i < dayDM.Length; ++i){
			dayDM[i].parent.GetComponent<TweenScale>().ResetToBeginning ();
			dayDM[i].parent.GetComponent<TweenScale>().PlayForward ();
			dayDM[i].parent.GetComponent<TweenScale>().transform.localScale = new Vector3(0, 0, 0);
		}

		rewardDM1_Back.GetComponent<TweenScale>().ResetToBeginning ();
		rewardDM1_Back.GetComponent<TweenScale>().PlayForward ();
		rewardDM1_Back.GetComponent<TweenScale>().transform.localScale = new Vector3(0, 0, 0);
		rewardDM2_Back.GetComponent<TweenScale>().ResetToBeginning ();
		rewardDM2_Back.GetComponent<TweenScale>().PlayForward ();
		rewardDM2_Back.GetComponent<TweenScale>().transform.localScale = new Vector3(0, 0, 0);

		gpSpark.GetComponent<TweenPosition>().ResetToBeginning();
		dailySpark.GetComponent<TweenPosition>().ResetToBeginning();
		weeklySpark.GetComponent<TweenPosition>().ResetToBeginning();
		gpSpark.GetComponent<TweenPosition>().enabled = false;
		weeklySpark.GetComponent<TweenPosition>().enabled = false;
		dailySpark.GetComponent<TweenPosition>().PlayForward();

		// EnableDMRewards runs as a coroutine on this component, and UpdateDailyMission fills in
		// the panel contents right after it starts.
		StartCoroutine (EnableDMRewards ());

		UpdateDailyMission ();

		// The daily tab becomes the selected bottom-bar button, and the gameplay and collect
		// buttons are shown unselected.
		setDownBarButtonSelected (buyMissionDailyBtt);
		setDownBarButtonUnselected (buyMissionCollectBtt);
		setDownBarButtonUnselected (buyMissionGpBtt);

		Bridge.logScreenGoogleAnalytics ("Daily Missions");
	}
	
	public bool IsPanelMissionDaily(){
		return panelMissionDaily.activeInHierarchy;
	}
}
