/*
 * Refreshes and opens the mission and shop screens of the menu GUI. Mission widgets are filled
 * from the Missions, DailyMission, CollectMission and ShopCharacter singletons and from progress
 * saved in GameData. Each Open method hides the sibling panels, restarts the tab, spark and title
 * tweens, refills its widgets and then marks its bottom-bar button as selected. The coroutines
 * hide some elements for half a second of Time.time before showing them again. The Update*GUI
 * methods only write timer text and call Set3D while their panel is the one shown.
 */
using UnityEngine;
using System.Collections;

public partial class GUIController : MonoBehaviour {

	/// <summary>
	/// Refreshes the collect-mission timer state first, so that UpdateCollectMission further down
	/// reads CollectMission after that check.
	/// </summary>
	public void OpenPanelMissionCollect() {
		CollectMission.instance.CheckTimeCollectMission ();
		panelMissionGP.SetActive (false);
		panelMissionDaily.SetActive (false);
		panelMissionCollect.SetActive (true);

		// All three tab tweens are rewound, but only the collect tab plays; the other two are
		// disabled so they stay at their start position.
		buyMissionGpBtt.GetComponent<TweenPosition>().ResetToBeginning();
		buyMissionDailyBtt.GetComponent<TweenPosition>().ResetToBeginning();
		buyMissionCollectBtt.GetComponent<TweenPosition>().ResetToBeginning();
		buyMissionGpBtt.GetComponent<TweenPosition>().enabled = false;
		buyMissionDailyBtt.GetComponent<TweenPosition>().enabled = false;
		buyMissionCollectBtt.GetComponent<TweenPosition>().PlayForward();
		
		// Each title part is rewound and played, then its scale is set to zero so it starts hidden
		// until the TweenScale drives it back up.
		titleIconCL.GetComponent<TweenScale>().ResetToBeginning();
		titleIconCL.GetComponent<TweenScale>().PlayForward();
		titleIconCL.GetComponent<TweenScale> ().transform.localScale = new Vector3 (0, 0, 0);
		titleTextCL.GetComponent<TweenScale>().ResetToBeginning();
		titleTextCL.GetComponent<TweenScale>().PlayForward();
		titleTextCL.GetComponent<TweenScale> ().transform.localScale = new Vector3 (0, 0, 0);
		titleText2CL.GetComponent<TweenScale>().ResetToBeginning();
		titleText2CL.GetComponent<TweenScale>().PlayForward();
		titleText2CL.GetComponent<TweenScale> ().transform.localScale = new Vector3 (0, 0, 0);
		timeCL.GetComponent<TweenScale>().ResetToBeginning();
		timeCL.GetComponent<TweenScale>().PlayForward();
		timeCL.GetComponent<TweenScale> ().transform.localScale = new Vector3 (0, 0, 0);
		titleDescCL.GetComponent<TweenScale>().ResetToBeginning();
		titleDescCL.GetComponent<TweenScale>().PlayForward();
		titleDescCL.GetComponent<TweenScale> ().transform.localScale = new Vector3 (0, 0, 0);

		// The TweenScale for each completion mark sits on the sprite's parent, so the parent is
		// the object that is rewound and zeroed.
		foreach (UISprite sp in completeCL) {
			sp.transform.parent.GetComponent<TweenScale>().ResetToBeginning();
			sp.transform.parent.GetComponent<TweenScale>().PlayForward();
			sp.transform.parent.GetComponent<TweenScale> ().transform.localScale = new Vector3 (0, 0, 0);
		}

		// Only the spark under the collect tab plays, matching the tab tween above.
		gpSpark.GetComponent<TweenPosition>().ResetToBeginning();
		dailySpark.GetComponent<TweenPosition>().ResetToBeginning();
		weeklySpark.GetComponent<TweenPosition>().ResetToBeginning();
		gpSpark.GetComponent<TweenPosition>().enabled = false;
		dailySpark.GetComponent<TweenPosition>().enabled = false;
		weeklySpark.GetComponent<TweenPosition>().PlayForward();

		// Fills the labels before EnableCollectAmounts hides the reward amounts for half a second.
		UpdateCollectMission ();

		StartCoroutine (EnableCollectAmounts ());

		setDownBarButtonSelected(buyMissionCollectBtt);
		setDownBarButtonUnselected(buyMissionGpBtt);
		setDownBarButtonUnselected(buyMissionDailyBtt);

		// Reports the screen under the name "Collect Missions".
		AlleTro.Bridge.logScreenGoogleAnalytics ("Collect Missions");
	}
	
	public bool IsPanelMissionCollect() {
		return panelMissionCollect.activeInHierarchy;
	}

	/// <summary>
	/// Hides both daily-mission reward objects, waits about half a second measured with Time.time,
	/// then shows them again.
	/// </summary>
	public IEnumerator EnableDMRewards() {
		rewardDM1.SetActive (false);
		rewardDM2.SetActive (false);
		
		float t = Time.time;
		// While the time scale is zero the loop yields WaitForFixedUpdate; otherwise it waits one
		// frame.
		while (Time.time - t < .5f) {
			if(Time.timeScale == 0){
				yield return new WaitForFixedUpdate ();
			}else{
				yield return 0;
			}
		}
		
		rewardDM1.SetActive (true);
		rewardDM2.SetActive (true);
	}

	/// <summary>
	/// Disables each reward amount label component rather than its GameObject, then re-enables it
	/// after the same half-second wait used by EnableDMRewards.
	/// </summary>
	public IEnumerator EnableCollectAmounts() {		
		for (int i = 0; i < amountRewardCL.Length; i++){
			amountRewardCL [i].enabled = false;
		}	
		float t = Time.time;
		while (Time.time - t < .5f) {
			if(Time.timeScale == 0){
				yield return new WaitForFixedUpdate ();
			}else{
				yield return 0;
			}
		}		
		for (int i = 0; i < amountRewardCL.Length; i++){
			amountRewardCL [i].enabled = true;
		}
	}

	/// <summary>
	/// Shrinks all backMissionMM sprites together, starting from the first sprite's scale and
	/// losing 0.2 on each axis per frame, then opens the GP mission panel.
	/// </summary>
	public IEnumerator ChangeMissionGroup() {
		Vector3 scale = backMissionMM [0].transform.localScale;
		float dif = 0.2f;
		// Only x is tested, and the loop stops once it is no longer positive, so the last scale
		// can be zero or slightly below zero. For example, starting at 1 gives 0.8, 0.6, 0.4, 0.2
		// and about 0.
		while (scale.x > 0) {

			if(Time.timeScale == 0){
				yield return new WaitForFixedUpdate ();
			}else{
				yield return 0;
			}

			scale -= new Vector3(dif,dif,dif);
			foreach(UISprite sp in backMissionMM){
				sp.transform.localScale = scale;
			}
		}
		
		OpenPanelMissionGP (false);
	}

	/// <summary>
	/// Fills the same per-mission widgets on two panels (MM and GP) and sets both progress bars
	/// from the count of finished missions.
	/// </summary>
	public void UpdateMissions() {
		float totalDone = 0;
		// When the whole group is done, every row is drawn as complete and the multiplier shows
		// its current value.
		if (Missions.instance.AllMissionsDone ()) {
			rewardMissionsMM.text = "X" + Missions.instance.GetScoreMultiplyReward ();
			rewardMissionsGP.text = "X" + Missions.instance.GetScoreMultiplyReward ();

			for(int i = 0; i < Missions.instance.GetNumMissionsInGroup(); i++) {
				// The rows are indexed from the count of missions before GetFirstMissionInGroup.
				// For example, first 6 and count 3 gives missions 3, 4 and 5.
				int indMission = Missions.instance.GetFirstMissionInGroup () - Missions.instance.GetNumMissionsInGroup () + i;

				buyMissionLabelsMM[i].GetComponent<I2.Loc.Localize>().SetTerm(Missions.instance.GetKey(indMission));
				buyMissionButtons[i].gameObject.SetActive(false);
				arrowMissionsMM[i].spriteName = arrowCompleteSprite;
				numberArrowMissionsMM[i].text = "" + (i+1);
				completeMissionsMM[i].gameObject.SetActive(true);
				
				missionLabelsGP[i].GetComponent<I2.Loc.Localize>().SetTerm(Missions.instance.GetKey(indMission));
				// The label gets two thirds of its background width, truncated to an int. For
				// example, 300 gives 200.
				missionLabelsGP[i].width = (int)(backMissionGP[i].width / 1.5f);
				missionLabelsGP[i].height = backMissionGP[i].height;
				arrowMissionsGP[i].spriteName = arrowCompleteSprite;
				numberArrowMissionsGP[i].text = "" + (i+1);
				uncompleteMissionsGP[i].gameObject.SetActive(false);
				completeMissionsGP[i].gameObject.SetActive(true);
			}
			// Forces the bar to full for a finished group.
			totalDone = Missions.instance.GetNumMissionsInGroup();
		} else {
			// With missions still open, both labels show one more than the current multiplier. For
			// example, a multiplier of 2 is shown as "X3".
			rewardMissionsMM.text = "X" + (Missions.instance.GetScoreMultiplyReward () + 1);
			rewardMissionsGP.text = "X" + (Missions.instance.GetScoreMultiplyReward () + 1);

			for(int i = 0; i < Missions.instance.GetNumMissionsInGroup(); i++) {
				// Here the rows start at GetFirstMissionInGroup itself, unlike the all-done
				// branch.
				int indMission = Missions.instance.GetFirstMissionInGroup () + i;

				// Completion of each mission is read from saved data by its global index.
				if(GameData.LoadMissionDone(indMission))
				{
					buyMissionLabelsMM[i].GetComponent<I2.Loc.Localize>().SetTerm(Missions.instance.GetKey(indMission));
					buyMissionButtons[i].gameObject.SetActive(false);
					arrowMissionsMM[i].spriteName = arrowCompleteSprite;
					numberArrowMissionsMM[i].text = "" + (i+1);
					completeMissionsMM[i].gameObject.SetActive(true);
					
					missionLabelsGP[i].GetComponent<I2.Loc.Localize>().SetTerm(Missions.instance.GetKey(indMission));
					missionLabelsGP[i].width = (int)(backMissionGP[i].width / 1.5f);
					missionLabelsGP[i].height = backMissionGP[i].height;
					arrowMissionsGP[i].spriteName = arrowCompleteSprite;
					numberArrowMissionsGP[i].text = "" + (i+1);
					uncompleteMissionsGP[i].gameObject.SetActive(false);
					completeMissionsGP[i].gameObject.SetActive(true);
					totalDone++;
				}
				else
				{
					// The price is looked up by the global mission index, and the color is reset
					// to white on every refresh.
					buyMissionPrices[i].text = "" + ShopCharacter.instance.missionPrice [indMission];
					buyMissionPrices[i].color = Color.white;
					buyMissionLabelsMM[i].GetComponent<I2.Loc.Localize>().SetTerm(Missions.instance.GetKey(indMission));
					buyMissionButtons[i].gameObject.SetActive(true);
					arrowMissionsMM[i].spriteName = arrowIncompleteSprite;
					numberArrowMissionsMM[i].text = "" + (i+1);
					completeMissionsMM[i].gameObject.SetActive(false);
					
					missionLabelsGP[i].GetComponent<I2.Loc.Localize>().SetTerm(Missions.instance.GetKey(indMission));
					missionLabelsGP[i].width = (int)(backMissionGP[i].width / 1.5f);
					missionLabelsGP[i].height = backMissionGP[i].height;
					arrowMissionsGP[i].spriteName = arrowIncompleteSprite;
					numberArrowMissionsGP[i].text = "" + (i+1);
					uncompleteMissionsGP[i].gameObject.SetActive(true);
					completeMissionsGP[i].gameObject.SetActive(false);
				}
			}
		}
		// totalDone is a float, so this is float division. For example, 2 of 3 gives about 0.667,
		// and a group of zero missions gives NaN rather than throwing.
		progressBarMissionsMM.value = totalDone / Missions.instance.GetNumMissionsInGroup ();
		progressBarMissionsGP.value = totalDone / Missions.instance.GetNumMissionsInGroup ();
	}

	/// <summary>
	/// Updates two copies of the four daily symbols, the DM set and the DM2 set, which
	/// UpdateDailyMissionGUI times with the pause panel. The three states are: done with reward
	/// collected, done with reward not collected, and not done.
	/// </summary>
	public void UpdateDailyMission() {
		if (DailyMission.instance.IsDailyMissionDone ()) {
			// Once the reward has been collected, the symbols read "0" in gray, the checks are
			// hidden and the timer is shown.
			if(DailyMission.instance.IsDailyMissionRewardDone ()) {
				symbolDMLabel1.text = "0";
				symbolDMLabel2.text = "0";
				symbolDMLabel3.text = "0";
				symbolDMLabel4.text = "0";
				symbolDMLabel1.color = Color.gray;
				symbolDMLabel2.color = Color.gray;
				symbolDMLabel3.color = Color.gray;
				symbolDMLabel4.color = Color.gray;
				symbolDMComplete1.enabled = false;
				symbolDMComplete2.enabled = false;
				symbolDMComplete3.enabled = false;
				symbolDMComplete4.enabled = false;
				timeDM.gameObject.SetActive (true);

				symbolDM2Label1.text = "0";
				symbolDM2Label2.text = "0";
				symbolDM2Label3.text = "0";
				symbolDM2Label4.text = "0";
				symbolDM2Label1.color = Color.gray;
				symbolDM2Label2.color = Color.gray;
				symbolDM2Label3.color = Color.gray;
				symbolDM2Label4.color = Color.gray;
				symbolDM2Complete1.enabled = false;
				symbolDM2Complete2.enabled = false;
				symbolDM2Complete3.enabled = false;
				symbolDM2Complete4.enabled = false;
				timeDM2.gameObject.SetActive (true);
			} else {
				// Done but reward not yet collected: the real symbols are shown in white, all four
				// checks are on and the timer is hidden.
				symbolDMLabel1.text = DailyMission.instance.GetSymbol1();
				symbolDMLabel2.text = DailyMission.instance.GetSymbol2();
				symbolDMLabel3.text = DailyMission.instance.GetSymbol3();
				symbolDMLabel4.text = DailyMission.instance.GetSymbol4();
				symbolDMLabel1.color = Color.white;
				symbolDMLabel2.color = Color.white;
				symbolDMLabel3.color = Color.white;
				symbolDMLabel4.color = Color.white;
				symbolDMComplete1.enabled = true;
				symbolDMComplete2.enabled = true;
				symbolDMComplete3.enabled = true;
				symbolDMComplete4.enabled = true;
				timeDM.gameObject.SetActive (false);

				symbolDM2Label1.text = DailyMission.instance.GetSymbol1();
				symbolDM2Label2.text = DailyMission.instance.GetSymbol2();
				symbolDM2Label3.text = DailyMission.instance.GetSymbol3();
				symbolDM2Label4.text = DailyMission.instance.GetSymbol4();
				symbolDM2Label1.color = Color.white;
				symbolDM2Label2.color = Color.white;
				symbolDM2Label3.color = Color.white;
				symbolDM2Label4.color = Color.white;
				symbolDM2Complete1.enabled = true;
				symbolDM2Complete2.enabled = true;
				symbolDM2Complete3.enabled = true;
				symbolDM2Complete4.enabled = true;
				timeDM2.gameObject.SetActive (false);
			}
		} else {
			// Mission still running: the symbols are white and each check follows its own done
			// flag, with the timer visible.
			symbolDMLabel1.text = DailyMission.instance.GetSymbol1();
			symbolDMLabel2.text = DailyMission.instance.GetSymbol2();
			symbolDMLabel3.text = DailyMission.instance.GetSymbol3();
			symbolDMLabel4.text = DailyMission.instance.GetSymbol4();
			symbolDMLabel1.color = Color.white;
			symbolDMLabel2.color = Color.white;
			symbolDMLabel3.color = Color.white;
			symbolDMLabel4.color = Color.white;

			symbolDM2Label1.text = DailyMission.instance.GetSymbol1();
			symbolDM2Label2.text = DailyMission.instance.GetSymbol2();
			symbolDM2Label3.text = DailyMission.instance.GetSymbol3();
			symbolDM2Label4.text = DailyMission.instance.GetSymbol4();
			symbolDM2Label1.color = Color.white;
			symbolDM2Label2.color = Color.white;
			symbolDM2Label3.color = Color.white;
			symbolDM2Label4.color = Color.white;

			// Each symbol's done flag drives the matching check in both sets at once.
			if(DailyMission.instance.GetSymbolDone1()) {
				symbolDMComplete1.enabled = true;
				symbolDM2Complete1.enabled = true;
			} else {
				symbolDMComplete1.enabled = false;
				symbolDM2Complete1.enabled = false;
			}

			if(DailyMission.instance.GetSymbolDone2()) {
				symbolDMComplete2.enabled = true;
				symbolDM2Complete2.enabled = true;
			} else {
				symbolDMComplete2.enabled = false;
				symbolDM2Complete2.enabled = false;
			}
			
			if(DailyMission.instance.GetSymbolDone3()) {
				symbolDMComplete3.enabled = true;
				symbolDM2Complete3.enabled = true;
			} else {
				symbolDMComplete3.enabled = false;
				symbolDM2Complete3.enabled = false;
			}
			
			if(DailyMission.instance.GetSymbolDone4()) {
				symbolDMComplete4.enabled = true;
				symbolDM2Complete4.enabled = true;
			} else {
				symbolDMComplete4.enabled = false;
				symbolDM2Complete4.enabled = false;
			}

			timeDM.gameObject.SetActive (true);
			timeDM2.gameObject.SetActive (true);
		}
		// Both reward strips are refreshed after every symbol update.
		UpdateDailyMissionReward ();
	}

	public void UpdateDailyMissionReward() {
		UpdateDailyMissionRewardMM ();
		UpdateDailyMissionRewardPause ();
	}

	/// <summary>
	/// Draws the row of daily reward days around the saved reward index. Days before it are shown
	/// as collected, days after it as upcoming, and the current day's look depends on whether
	/// today's reward was collected.
	/// </summary>
	public void UpdateDailyMissionRewardMM() {
		int current = GameData.LoadDailyMissionReward ();
		for (int i = 0; i < DailyMission.instance.rewards.Length; i++) {
			Color white = new Color(1,1,1,1);
			Color gray = new Color(0.5f,0.5f,0.5f,1);

			// Only labels before the last one can show the current-day term. The last label always
			// shows the day number with a "+" suffix; for example, with seven labels, i = 6 gets "
			// 7+".
			if(i<dayDM.Length-1){
				UILabel dayLabel = dayDM[i];
				if(i == current) {
					dayLabel.text = Missions.instance.GetLanguageSource().GetTermTranslation ("TEXTOS/TEXTO_85");
				} else {
					dayLabel.text = Missions.instance.GetLanguageSource().GetTermTranslation ("TEXTOS/TEXTO_86")+" " + (i+1) + ":";
				}
			}else{
				dayDM[i].text = Missions.instance.GetLanguageSource().GetTermTranslation ("TEXTOS/TEXTO_86")+" " + (i+1) + "+";
			}

			// Each array is bounds-checked on its own, so rewards can outnumber these widgets. The
			// last reward label shows a translated term instead of an amount.
			if(i < rewardDM.Length) {
				UILabel rewardLabel = rewardDM[i];
				if(i < rewardDM.Length-1){
					rewardLabel.text = DailyMission.instance.rewards[i].amount.ToString();
				}else{
					rewardLabel.text = Missions.instance.GetLanguageSource().GetTermTranslation ("TEXTOS/TEXTO_95");
				}
			}

			// The icon is gray for past days and white for future ones. The current day turns gray
			// only when the mission is done and its reward collected.
			if(i < iconDM.Length) {
				UISprite iconSprite = iconDM[i];
				if(i == current) {
					if(DailyMission.instance.IsDailyMissionDone () && DailyMission.instance.IsDailyMissionRewardDone ()) {
						iconSprite.color = gray;
					}else{
						iconSprite.color = white;
					}
				} else if(i > current) {
					iconSprite.color = white;
				} else {
					iconSprite.color = gray;
				}
			}

			// Completion marks follow the same rule as the icons: shown for past days, hidden for
			// future ones, and shown on the current day only once its reward is collected.
			if(i < completeDM.Length) {
				UISprite completeSprite = completeDM[i];
				if(i == current) {
					if(DailyMission.instance.IsDailyMissionDone () && DailyMission.instance.IsDailyMissionRewardDone ()) {
						completeSprite.gameObject.SetActive(true);
					} else {
						completeSprite.gameObject.SetActive(false);
					}
				} else if(i > current) {
					completeSprite.gameObject.SetActive(false);
				} else {
					completeSprite.gameObject.SetActive(true);
				}
			}

			// The current-day marker appears only on the current day, and only while its reward is
			// still uncollected.
			if(i < currentDM.Length) {
				UISprite currentSprite = currentDM[i];
				if(i == current) {
					if(DailyMission.instance.IsDailyMissionDone () && DailyMission.instance.IsDailyMissionRewardDone ()) {
						currentSprite.gameObject.SetActive(false);
					} else {
						currentSprite.gameObject.SetActive(true);
					}
				} else {
					currentSprite.gameObject.SetActive(false);
				}


			}

			// The done marks repeat the completion-mark rule with their own sprites.
			if(i < doneDM.Length) {
				UISprite doneSprite = doneDM[i];
				if(i == current) {
					if(DailyMission.instance.IsDailyMissionDone () && DailyMission.instance.IsDailyMissionRewardDone ()) {
						doneSprite.gameObject.SetActive(true);
					} else {
						doneSprite.gameObject.SetActive(false);
					}
				} else if(i < current) {
					doneSprite.gameObject.SetActive(true);
				} else {
					doneSprite.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Shows the next reward to earn on the pause panel. It switches to the second sprite and
	/// second 3D object, with no amount, when that next reward is the last slot.
	/// </summary>
	public void UpdateDailyMissionRewardPause() {
		int current = GameData.LoadDailyMissionReward ();
		// The last slot is the next reward either when current is the final rewardDM index, or
		// when current is the one before it and today's reward is collected. For example, with
		// seven labels that is current 6, or current 5 after collecting.
		if (current == rewardDM.Length - 1
		    || (DailyMission.instance.IsDailyMissionDone () && DailyMission.instance.IsDailyMissionRewardDone () && current == rewardDM.Length - 2)) {
			amountDMpause.text = string.Empty;
			rewardDMpause.spriteName = spriteRewardName2;

			reward3D.SetActive(false);
			reward23D.SetActive(true);
		} else {
			// After collecting, the next day's amount is shown. For example, current 3 shows
			// rewards[4].amount.
			if(DailyMission.instance.IsDailyMissionDone () && DailyMission.instance.IsDailyMissionRewardDone ()
			   && current<DailyMission.instance.rewards.Length - 1) {
				amountDMpause.text = DailyMission.instance.rewards [current+1].amount.ToString ();
				rewardDMpause.spriteName = spriteRewardName1;

				reward3D.SetActive(true);
				reward23D.SetActive(false);
			} else {
				// Otherwise today's own reward amount is shown.
				amountDMpause.text = DailyMission.instance.rewards [current].amount.ToString ();
				rewardDMpause.spriteName = spriteRewardName1;

				reward3D.SetActive(true);
				reward23D.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Only the visible panel is updated. The else branch is reached only when the daily panel is
	/// hidden or its timer is inactive.
	/// </summary>
	public void UpdateDailyMissionGUI() {
		if (IsPanelMissionDaily () &&	timeDM.gameObject.activeInHierarchy) {
			timeDM.text = DailyMission.instance.GetTimeLeftStr ();

			// Passes each 2D background's world center to Set3D together with the 3D reward
			// object.
			Set3D (rewardDM1_Back.worldCenter, rewardDM1);
			Set3D (rewardDM2_Back.worldCenter, rewardDM2);

		} else if (IsPanelPause () &&
		           timeDM2.gameObject.activeInHierarchy) {
			timeDM2.text = DailyMission.instance.GetTimeLeftStr ();
		}
	}

	/// <summary>
	/// Each 3D reward is paired by index with its 2D background, so rewardCL_Back needs at least as
	/// many entries as rewardCL_3D.
	/// </summary>
	public void UpdateCollectMissionGUI() {
		if (IsPanelMissionCollect() ) {

			Set3D (titleIconCL_Back.worldCenter, titleIconCL_3D);
			
			for (int i = 0; i < rewardCL_3D.Length; i++){
				Set3D (rewardCL_Back[i].worldCenter, rewardCL_3D[i]);
			}
		}
	}

	/// <summary>
	/// Draws each collect mission as current, earlier or later relative to GetCurrentMission.
	/// Finished rows are grayed with their reward hidden and show a success or failure mark; open
	/// rows show their reward and rays.
	/// </summary>
	public void UpdateCollectMission() {
		timeCL.text = CollectMission.instance.GetTimeLeftStr ();
		for(int i = 0; i < CollectMission.instance.missions.Length; i++) {
			// When there is no language source, the index labels keep their previous text.
			if(Missions.instance.GetLanguageSource ()!=null){
				indCL[i].text = Missions.instance.GetLanguageSource().GetTermTranslation ("TEXTOS/TEXTO_91") + " " + (i+1);
			}
			if(i == CollectMission.instance.GetCurrentMission()) {
				arrowCL[i].spriteName = arrowCLgreen;
				if(CollectMission.instance.IsCollectMissionDone ()) {
					doneCL[i].gameObject.SetActive(true);
					// The current row shows live progress, for example "3/10", while the other
					// rows always show zero progress.
					amountCL[i].text = CollectMission.instance.GetCurrentAmount() + "/" + CollectMission.instance.missions[i].amount;
					amountCL[i].color = Color.white;
					iconCL[i].color = Color.gray;
					rewardCL[i].color = Color.gray;
					rewardCL_3D[i].SetActive (false);
					amountRewardCL[i].text = string.Empty;
					rayosCL[i].gameObject.SetActive (false);

					// A finished current mission shows either the complete or the incomplete mark,
					// depending on IsMissionSucceed.
					if(CollectMission.instance.IsMissionSucceed(i)) {
						completeCL[i].gameObject.SetActive (true);
						incompleteCL[i].gameObject.SetActive (false);
					} else {
						completeCL[i].gameObject.SetActive (false);
						incompleteCL[i].gameObject.SetActive (true);
					}
				} else {
					doneCL[i].gameObject.SetActive (false);
					amountCL[i].text = CollectMission.instance.GetCurrentAmount() + "/" + CollectMission.instance.missions[i].amount;
					amountCL[i].color = amountCLcolor;
					iconCL[i].color = Color.white;
					rewardCL[i].color = Color.white;
					rewardCL_3D[i].SetActive (true);
					amountRewardCL[i].text = "X" + CollectMission.instance.missions[i].reward.amount.ToString ();
					rayosCL[i].gameObject.SetActive (true);
					completeCL[i].gameObject.SetActive (false);
					incompleteCL[i].gameObject.SetActive (false);
				}
			} else if(i < CollectMission.instance.GetCurrentMission()) {
				arrowCL[i].spriteName = arrowCLgray;
				doneCL[i].gameObject.SetActive(true);
				amountCL[i].text = "0/" + CollectMission.instance.missions[i].amount;
				amountCL[i].color = Color.white;
				iconCL[i].color = Color.gray;
				rewardCL[i].color = Color.gray;
				rewardCL_3D[i].SetActive (false);
				amountRewardCL[i].text = string.Empty;
				rayosCL[i].gameObject.SetActive (false);
				if(CollectMission.instance.IsMissionSucceed(i)) {
					completeCL[i].gameObject.SetActive (true);
					incompleteCL[i].gameObject.SetActive (false);
				} else {
					completeCL[i].gameObject.SetActive (false);
					incompleteCL[i].gameObject.SetActive (true);
				}
			} else {
				// Later missions show their reward and rays with no mark, and their counter is at
				// zero.
				arrowCL[i].spriteName = arrowCLgray;
				doneCL[i].gameObject.SetActive(false);
				amountCL[i].text = "0/" + CollectMission.instance.missions[i].amount;
				amountCL[i].color = amountCLcolor;
				iconCL[i].color = Color.white;
				rewardCL[i].color = Color.white;
				rewardCL_3D[i].SetActive (true);
				amountRewardCL[i].text = "X" + CollectMission.instance.missions[i].reward.amount.ToString ();
				rayosCL[i].gameObject.SetActive (true);
				completeCL[i].gameObject.SetActive (false);
				incompleteCL[i].gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Ends a running game first, hiding the score camera, then hides every panel before showing
	/// the shop. openBucks takes priority and opens bills; otherwise openCoins picks coins over
	/// consumables.
	/// </summary>
	public void OpenPanelShop(bool openCoins, bool openBucks = false) {
		if(GameController.instace.IsPlaying()){
				cameraScore.SetActive(false);
			GameController.instace.EndPlaying();
		}
		HideAll ();
		panelShop.SetActive (true);
		if(!openBucks && openCoins){
			OpenPanelCoins();
		}else if(!openBucks){
			OpenPanelBuyConsum();
		}else{
			OpenPanelBills();
		}
	}

	public bool IsPanelShop() {
		return panelShop.activeInHierarchy;
	}

	/// <summary>
	/// Updates coin and bill values through SetCoinsAndBills, then switches to the coins sub-panel
	/// with the same rewind-and-play tween pattern as the mission tabs.
	/// </summary>
	public void OpenPanelCoins() {
		SetCoinsAndBills ();
		panelCoins.SetActive (true);
		panelBills.SetActive (false);
		panelBuyConsum.SetActive (false);
		panelBuyBox.SetActive (false);

		buyCoinsBtt.GetComponent<TweenPosition>().ResetToBeginning();
		buyBillsBtt.GetComponent<TweenPosition>().ResetToBeginning();
		buyConsumBtt.GetComponent<TweenPosition>().ResetToBeginning();
		buyBoxBtt.GetComponent<TweenPosition>().ResetToBeginning();
		buyCoinsBtt.GetComponent<TweenPosition>().PlayForward();
		buyBillsBtt.GetComponent<TweenPosition>().enabled = false;
		buyConsumBtt.GetComponent<TweenPosition>().enabled = false;
		buyBoxBtt.GetComponent<TweenPosition>().enabled = false;
		
		consumSpark.GetComponent<TweenPosition>().ResetToBeginning();
		boxSpark.GetComponent<TweenPosition>().ResetToBeginning();
		coinSpark.GetComponent<TweenPosition>().ResetToBeginning();
		billSpark.GetComponent<TweenPosition>().ResetToBeginning();
		consumSpark.GetComponent<TweenPosition>().enabled = false;
		boxSpark.GetComponent<TweenPosition>().enabled = false;
		billSpark.GetComponent<TweenPosition>().enabled = false;
		coinSpark.GetComponent<TweenPosition>().PlayForward();

		// The titles are zero-scaled after PlayForward so they start hidden until the tween scales
		// them back up.
		coinsShopTitle.ResetToBeginning ();
		coinsShopTitle.PlayForward ();
		coinsShopTitle.transform.localScale = new Vector3(0,0,0);

		coinsShopTitleText.ResetToBeginning ();
		coinsShopTitleText.PlayForward ();
		coinsShopTitleText.transform.localScale = new Vector3(0,0,0);

		setDownBarButtonSelected (buyCoinsBtt);
		setDownBarButtonUnselected (buyBillsBtt);
		setDownBarButtonUnselected (buyConsumBtt);
		setDownBarButtonUnselected (buyBoxBtt);

		// Reports the screen under the name "Buy Coins".
		AlleTro.Bridge.logScreenGoogleAnalytics ("Buy Coins");
	}

	
	/// <summary>
	/// The selected look hides the button's own sprite and shows its child named "Active".
	/// Transform.Find returns null when no such direct child exists, so every bar button needs one.
	/// </summary>
	private void setDownBarButtonSelected (UIButton button)	{
		button.GetComponent<UISprite>().enabled = false;
		button.transform.Find("Active").gameObject.SetActive(true);
	}

	/// <summary>
	/// Reverses setDownBarButtonSelected: the button's own sprite is shown again and the "Active"
	/// child is hidden.
	/// </summary>
	private void setDownBarButtonUnselected (UIButton button){
		button.GetComponent<UISprite>().enabled = true;
		button.transform.Find("Active").gameObject.SetActive(false);
	}
	
	public bool IsPanelCoins() {
		return panelCoins.activeInHierarchy;
	}
}
