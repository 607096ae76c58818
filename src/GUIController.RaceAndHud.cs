/*
 * Runs the in-race HUD and the flow after a race on the shared GUIController partial class.
 * OpenPanelPlay and StartPlaying reset the play panel, counters and sparks. Home and StopPlaying
 * tear a run down. EndRace shows post-race panels one after another, waiting while each is open,
 * and then counts the score, coin and bill labels up to their final values. The mission banners
 * share showingHud and hubTime, which set a four-second display window. The nitro, magnet and
 * score-multiplier bars each claim one of three item slots while active and hand it back through
 * UpdateBars when they end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GUIController : MonoBehaviour
{
	public void OpenPanelPlay()
	{
		// Hides every panel first so only the play panel is left visible. The lines after it stop
		// icon pulses and rewind and hide all five sparks, so a new run starts with no animation
		// left over from the last one.
		HideAll();
		panelPlay.SetActive(true);
		// TweenScale is switched off here and switched back on by the Highlight methods. Disabling
		// it freezes the icon wherever its pulse was.
		coinIcon.GetComponent<TweenScale>().enabled = false;
		billIcon.GetComponent<TweenScale>().enabled = false;
		collectIcon.GetComponent<TweenScale>().enabled = false;
		billIconSpark.GetComponent<TweenPosition>().ResetToBeginning();
		billIconSpark.SetActive(false);
		collectIconSpark.GetComponent<TweenPosition>().ResetToBeginning();
		collectIconSpark.SetActive(false);
		// Each slot spark's parent SpriteMask is turned off along with the spark. The timed-item
		// updaters turn both back on when a bar claims that slot.
		icon3Spark.GetComponentInParent<SpriteMask>().enabled = false;
		icon3Spark.GetComponent<TweenPosition>().ResetToBeginning();
		icon3Spark.SetActive(false);
		icon2Spark.GetComponentInParent<SpriteMask>().enabled = false;
		icon2Spark.GetComponent<TweenPosition>().ResetToBeginning();
		icon2Spark.SetActive(false);
		icon1Spark.GetComponentInParent<SpriteMask>().enabled = false;
		icon1Spark.GetComponent<TweenPosition>().ResetToBeginning();
		icon1Spark.SetActive(false);
		// Shows or hides the impulse and shield buttons to match the counts GameController holds
		// for this race.
		UpdatePowerUps();
		AlleTro.Bridge.logScreenGoogleAnalytics("Gameplay");
	}
	public bool IsPanelPlay()
	{
		return panelPlay.activeInHierarchy;
	}
	public void Play()
	{
		// Ends the current run on GameController before starting its Play coroutine again, so the
		// restart begins from a stopped state.
		HideAll();
		GameController.instace.EndPlaying();
		GameController.instace.StopCoroutine(GameController.instace.Play());
		GameController.instace.StartCoroutine(GameController.instace.Play());
	}
	public void StartPlaying()
	{
		OpenPanelPlay();
		// Clears the consumables UI and both mission banners, so nothing from the menu stays over
		// the race.
		HideConsumiblesBtt();
		panelConsumibles.SetActive(false);
		missionRewardHub.gameObject.SetActive(false);
		dailyMissionHub.gameObject.SetActive(false);
		// When LoadTutorial returns true the pause button is removed entirely. Otherwise it stays
		// visible but greyed out and unclickable through DisablePauseBtt.
		if (GameData.LoadTutorial())
		{
			pauseBtt.gameObject.SetActive(false);
		}
		else { DisablePauseBtt(); }
		// Sets the multiplier label from mission rewards before the run begins. Player power-ups
		// cannot add to it yet.
		ShowScoreReward();
		HideHud();
		GameController.instace.TutorialHide();
		textAdd.gameObject.SetActive(false);
		// All three timed-item slots are hidden, because no nitro, magnet or multiplier bar is
		// active at the start.
		HideItemBar(itemBar1.transform, itemIcon1);
		HideItemBar(itemBar2.transform, itemIcon2);
		HideItemBar(itemBar3.transform, itemIcon3);
		// Concatenating with string.Empty turns the integer into text, so each label reads "0".
		score.text = string.Empty + 0;
		coins.text = string.Empty + 0;
		bills.text = string.Empty + 0;
		collects.text = "0/0";
        // Lets both mission systems roll over their time windows before the run starts counting
        // progress toward them.
        DailyMission.instance.CheckTimeDailyMission();
        CollectMission.instance.CheckTimeCollectMission();
	}
	public void StopPlaying()
	{
		// A countdown still running when play stops is aborted here, so it cannot fire after the
		// run has ended.
		if (IsCountDownEnabled())
		{
			AbortCountDown();
		}
		// Stops the score tally sound as well, because leaving EndRace part-way through its
		// count-up would otherwise leave it playing.
		SoundManager.Instance.Stop("Score");
        ShopCharacter.instance.Init();
	}
	public void Home()
	{
		// Puts the global audio volume back to full, since leaving the run from a screen that
		// lowered it would otherwise keep it low on the menu.
		AudioListener.volume = 1;
		// If the player leaves during the tutorial, the pending EndTutorial coroutine is cancelled
		// by name and the tutorial is set up again for its next start.
		if (GameController.instace.IsDoingTutorial()) { 
			GameController.instace.StopCoroutine("EndTutorial");
			GameController.instace.TutorialInit();
			goAnim.SetActive(false);
		}
		GameAttribute.gameAttribute.isPlaying = false;
		ChangeCrossPromotion();
		OpenPanelIni();
		GameController.instace.EndPlaying();
		SettingMaterial.instance.ResetCurve();
		// Shows the saved bill total on the menu, not the value a count-up animation may have been
		// showing.
		SetTotalBills(GameData.LoadBill());
		
		// The analytics event is sent only when this run earned bills. The label carries the run's
		// bill count and the value carries the saved total.
		if(GameAttribute.gameAttribute.bill > 0)
		{
		AlleTro.Bridge.logEventGoogleAnalytics("BucksBalanceChange", "Gameplay-"+GameAttribute.gameAttribute.bill, GameData.LoadBill().ToString());
		}
		GameData.SaveMissionsAttributes();
        // A daily mission that is complete but not yet rewarded is paid out on the way home. The
        // reward-done flag keeps this from paying twice.
        if (DailyMission.instance.IsDailyMissionDone() && !DailyMission.instance.IsDailyMissionRewardDone())
        {
            DailyMission.instance.GiveReward();
        }
	}
	/// <summary>
	/// Coroutine that runs the end-of-race screens strictly in order. Each optional panel opens
	/// only when its condition holds, and the coroutine loops until that panel reports closed.
	/// Every wait picks WaitForFixedUpdate when timeScale is 0 and a normal frame yield otherwise.
	/// After the panels, it opens the score panel and animates the totals. It then keeps yielding
	/// until GameController stops playing.
	/// </summary>
	public IEnumerator EndRace()
	{
		HideAll();
		// The distance is truncated toward zero. A record is recognised only when that integer is
		// equal to the stored high score.
		int score = (int)GameAttribute.gameAttribute.distance;
		if (score == GameData.LoadHighScore())
		{
			GameData.OnRecordAchieved();
			showRecordLabel = true;
			OpenPanelInfoRecord();
            while (IsPanelInfoRecord())
            {
                if (Time.timeScale == 0)
                {
                    yield return new WaitForFixedUpdate();
                }
                else
                {
                    yield return 0;
                }
            }
		}
		// A reward panel for boxes opens only if at least one magic box was collected during the
		// race.
		if (GameController.instace.magicBoxCount > 0)
		{
			OpenPanelReward(RewardType.Box);
            while (IsPanelReward())
            {
                if (Time.timeScale == 0)
                {
                    yield return new WaitForFixedUpdate();
                }
                else
                {
                    yield return 0;
                }
            }
		}
        if (DailyMission.instance.IsDailyMissionDone() && !DailyMission.instance.IsDailyMissionRewardDone())
        {
            // GiveReward is called only while the reward is still unpaid. If it opens no reward
            // panel, the wait loop below ends at once.
            DailyMission.instance.GiveReward();
            while (IsPanelReward())
            {
                if (Time.timeScale == 0)
                {
                    yield return new WaitForFixedUpdate();
                }
                else
                {
                    yield return 0;
                }
            }
        }
        if (CollectMission.instance.IsCollectMissionDone() && !CollectMission.instance.IsCollectMissionRewardDone())
        {
            CollectMission.instance.GiveReward();
            while (IsPanelReward())
            {
                if (Time.timeScale == 0)
                {
                    yield return new WaitForFixedUpdate();
                }
                else
                {
                    yield return 0;
                }
            }
        }
        // When the mission group differs from the group recorded for the race, the mission info
        // panel opens. ChangeInfoMissionGroup runs alongside it while this coroutine waits for the
        // panel to close.
        if (Missions.instance.GetMissionGroup() != Missions.instance.GetMissionGroupRace())
        {
            OpenPanelInfoMission();
            StartCoroutine(ChangeInfoMissionGroup());
            while (IsPanelInfoMission())
            {
                if (Time.timeScale == 0)
                {
                    yield return new WaitForFixedUpdate();
                }
                else
                {
                    yield return 0;
                }
            }
        }
		OpenPanelScore();
        // Started on GameController so that coroutine is owned by that object rather than by this
        // one.
        GameController.Instance.StartCoroutine(GameController.Instance.OnScorePanelOpened());
		// The outer loop keeps this coroutine alive until play ends, and this flag makes the
		// count-up run only once within it.
		bool labelsUpdated = false;
        while (GameController.instace.IsPlaying())
        {
			if(!labelsUpdated)
			{
	        	int ncoin = 0, nbill = 0, nscore = 0;
				// The saved totals already include this run's earnings, so subtracting the run
				// amount gives the starting point. For example, a saved total of 1000 with 250
				// coins this run counts up from 750 to 1000.
				int prevTotalCoins = GameData.LoadCoin() - GameAttribute.gameAttribute.coin;
				int prevTotalBills = GameData.LoadBill() - GameAttribute.gameAttribute.bill;
				// Each step adds one hundredth of the target, rounded up, so a counter needs at
				// most about 100 frames. For example, 250 coins gives a step of ceil(2.5) = 3: 0,
				// 3, ... 249, then 252, which the next pass clamps to 250. A target of 0 gives a
				// step of 0, but the clamp branch handles that.
				int incScore = (int)Mathf.Ceil(GameAttribute.gameAttribute.distance/100f);
				int incCoin = (int)Mathf.Ceil(GameAttribute.gameAttribute.coin/100f);
				int incBill = (int)Mathf.Ceil(GameAttribute.gameAttribute.bill/100f);
				SoundManager.Instance.Play("Score");
				// Runs while any counter is below its target. It also stops if play ends, and then
				// the lines after the loop jump every label straight to its final value.
				while((ncoin < GameAttribute.gameAttribute.coin || nbill < GameAttribute.gameAttribute.bill || nscore < GameAttribute.gameAttribute.distance) && GameController.instace.IsPlaying())
				{
					finalScore.text = string.Empty+nscore;
					finalCoins.text = string.Empty+ncoin;
					finalBills.text = string.Empty+nbill;
					// The menu totals climb together with the per-run counters, so the wallet
					// appears to fill as the run's earnings are added.
					SetTotalCoins(prevTotalCoins+ncoin);
					SetTotalBills(prevTotalBills+nbill);
					if(nscore < GameAttribute.gameAttribute.distance)
					{
						nscore+=incScore;
					}else
					{
						nscore = (int)GameAttribute.gameAttribute.distance;
					}
					
					if(ncoin < GameAttribute.gameAttribute.coin)
					{
						ncoin += incCoin;
					}else
					{
						ncoin = GameAttribute.gameAttribute.coin; 
					}
					
					if(nbill < GameAttribute.gameAttribute.bill)
					{
						nbill += incBill;
					}else
					{
						nbill = GameAttribute.gameAttribute.bill;
					}
	                // Yielding once per pass makes the count-up advance one step per frame, or per
	                // fixed step when timeScale is 0.
	                if (Time.timeScale == 0)
	                {
	                    yield return new WaitForFixedUpdate();
	                }
	                else
	                {
	                    yield return 0;
	                }
				}
				SoundManager.Instance.Stop("Score");
				// Writes the exact final values to all labels. This also replaces any overshoot
				// shown on the last animated frame and the saved totals for coins and bills.
				finalScore.text = string.Empty+(int)GameAttribute.gameAttribute.distance;
				finalCoins.text = string.Empty+GameAttribute.gameAttribute.coin;
				finalBills.text = string.Empty+GameAttribute.gameAttribute.bill;
				SetTotalCoins(GameData.LoadCoin());
				SetTotalBills(GameData.LoadBill());
				labelsUpdated = true;
			}
			if (Time.timeScale == 0)
			{
				yield return new WaitForFixedUpdate();
			}
			else
			{
				yield return 0;
			}
		}
	}
	/// <summary>
	/// Re-enables the button, makes it visible, and paints every child sprite in the button's
	/// default color. The manual tint is applied to the child sprites so the whole button looks
	/// active again.
	/// </summary>
	public void EnablePauseBtt()
	{
		pauseBtt.isEnabled = true;
		pauseBtt.gameObject.SetActive(true);
		foreach (UISprite s in pauseBtt.GetComponentsInChildren<UISprite>())
		{
			s.color = pauseBtt.defaultColor;
		}
	}
	/// <summary>
	/// Blocks clicks and tints the child sprites with the disabled color, but leaves the button
	/// visible. StartPlaying relies on this outside the tutorial.
	/// </summary>
	public void DisablePauseBtt()
	{
		pauseBtt.isEnabled = false;
		foreach (UISprite s in pauseBtt.GetComponentsInChildren<UISprite>())
		{
			s.color = pauseBtt.disabledColor;
		}
	}
	
	/// <summary>
	/// Every label listed in totalCoins gets the same value, and so does the consumables panel
	/// label.
	/// </summary>
	public void SetTotalCoins(int amount)
	{
		foreach (UILabel u in totalCoins)
		{
			u.text = string.Empty + amount;
		}
        consTotalCoins.text = string.Empty + amount;
	}
	
	/// <summary>
	/// Same as SetTotalCoins, except there is no consumables label to update for bills.
	/// </summary>
	public void SetTotalBills(int amount)
	{
		foreach (UILabel u in totalBills)
		{
			u.text = string.Empty + amount;
		}
	}
	
	public void EnableTutorial()
	{
		tutorial.SetActive(true);
	}
	public void DisableTutorial()
	{
		tutorial.SetActive(false);
	}
	public void EnableTutorialBack()
	{
		tutorialBack.enabled = true;
	}
	public void DisableTutorialBack()
	{
		tutorialBack.enabled = false;
	}
	public void EnableTutorialText(string text)
	{	
		tutorialText.enabled = true;
		tutorialText.text = text;
	}
	public void DisableTutorialText()
	{
		tutorialText.enabled = false;
	}
	/// <summary>
	/// Each Highlight method enables the TweenScale, rewinds it and plays it forward, so calling it
	/// again restarts the pulse from the beginning.
	/// </summary>
	public void HighlightCoinIcon()
    {
		coinIcon.GetComponent<TweenScale>().enabled = true;
        coinIcon.GetComponent<TweenScale>().ResetToBeginning();
        coinIcon.GetComponent<TweenScale>().PlayForward();
    }
	public void HighlightBillIcon()
    {
        billIcon.GetComponent<TweenScale>().enabled = true;
        billIcon.GetComponent<TweenScale>().ResetToBeginning();
        billIcon.GetComponent<TweenScale>().PlayForward();
        // The bill and collect highlights also fire a spark: they activate it and replay its
        // position tween from the start.
        billIconSpark.SetActive(true);
        billIconSpark.GetComponent<TweenPosition>().ResetToBeginning();
        billIconSpark.GetComponent<TweenPosition>().PlayForward();
    }
	public void HighlightCollectIcon()
    {
        collectIcon.GetComponent<TweenScale>().enabled = true;
        collectIcon.GetComponent<TweenScale>().ResetToBeginning();
        collectIcon.GetComponent<TweenScale>().PlayForward();
        collectIconSpark.SetActive(true);
        collectIconSpark.GetComponent<TweenPosition>().ResetToBeginning();
        collectIconSpark.GetComponent<TweenPosition>().PlayForward();
    }
    public void HighlightPowerUpImpulse()
    {
        powerUpImpulse.GetComponent<TweenScale>().enabled = true;
        powerUpImpulse.GetComponent<TweenScale>().ResetToBeginning();
        powerUpImpulse.GetComponent<TweenScale>().PlayForward();
    }
	public void HighlightPowerUpShield()
    {
        powerUpShield.GetComponent<TweenScale>().enabled = true;
        powerUpShield.GetComponent<TweenScale>().ResetToBeginning();
        powerUpShield.GetComponent<TweenScale>().PlayForward();
    }
	/// <summary>
	/// Impulse must be updated before shield, because EnablePowerUpShield reads whether the impulse
	/// button is active to choose its own position.
	/// </summary>
	public void UpdatePowerUps()
	{
		UpdatePowerUpImpulse();
		UpdatePowerUpShield();
	}
	public void UpdatePowerUpImpulse()
    {
        // The button is shown and pulsed only when turbo uses remain, and its label shows that
        // count. At zero the button is hidden.
        if (GameController.Instance.raceTapTurbo > 0)
        {
            EnablePowerUpImpulse();
            HighlightPowerUpImpulse();
            powerUpImpulseAmount.text = string.Empty + GameController.Instance.raceTapTurbo.ToString();
        }
        else
		{
            DisablePowerUpImpulse();
    	}
	}
	public void UpdatePowerUpShield()
    {
			        // Follows the same rule for shield hits: shown with its count while above
			        // zero, hidden otherwise.
			        if (GameController.Instance.raceShieldHits > 0)
        {
   	        EnablePowerUpShield();
            HighlightPowerUpShield();
            powerUpShieldAmount.text = string.Empty + GameController.Instance.raceShieldHits.ToString();
        }
        else
		{
            DisablePowerUpShield();
    	}
	}
	
	public void EnablePowerUpImpulse()
	{
        powerUpImpulse.gameObject.SetActive(true);
	}
	
    public void EnablePowerUpShield()
	{
        powerUpShield.gameObject.SetActive(true);
        // When the shield is the only power-up button, it copies the top anchors from
        // powerUpTopAnchor and so takes the upper position. When impulse is showing, the shield
        // moves below it using powerUpBottomAnchor's anchors.
        if (!powerUpImpulse.gameObject.activeInHierarchy)
        {
            powerUpShield.topAnchor = powerUpTopAnchor.topAnchor;
            powerUpShield.bottomAnchor = powerUpTopAnchor.bottomAnchor;
        }
        else
        {
            powerUpShield.topAnchor = powerUpBottomAnchor.topAnchor;
            powerUpShield.bottomAnchor = powerUpBottomAnchor.bottomAnchor;
        }
	}
	
	public void DisablePowerUpImpulse()
	{
		powerUpImpulse.gameObject.SetActive(false);
	}
	
	public void DisablePowerUpShield()
	{
		powerUpShield.gameObject.SetActive(false);
	}
    public void ShowScoreReward()
    {
        // If the mission multiplier is 1 or less and no full multiply is active, the label reads
        // "X1" and the method returns early. A regular multiply alone does not change the label in
        // this case.
        if (Missions.instance.GetScoreMultiplyReward() <= 1)
        {
            if (GameController.instace.GetPlayerController() == null || !GameController.instace.GetPlayerController().IsFullMultiplyActive())
            {
                x2score.text = "X1";
                return;
            }
        }
        // Starts from the mission multiplier, doubles it for a regular multiply, and then adds
        // raceMultiplyValue for a full multiply. For example, a base of 2 with both active and a
        // race value of 3 gives 2*2+3 = "X7".
        int m = Missions.instance.GetScoreMultiplyReward();
        if (GameController.instace.GetPlayerController() != null && GameController.instace.GetPlayerController().IsMultiplyActive())
        {
            m *= 2;
        }
        if (GameController.instace.GetPlayerController() != null && GameController.instace.GetPlayerController().IsFullMultiplyActive())
        {
            m += GameController.instace.raceMultiplyValue;
        }
        x2score.text = "X" + m;
        x2score.color = Color.white;
    }
    public void ShowRewardHud(bool isDailyMission, bool isGPMission, bool isCollectMission)
    {
        // Any banner already on screen is hidden, so only one mission banner shows at a time.
        // hubTime marks the start of this banner's four-second window.
        HideHud();
        hubTime = Time.time;
        showingHud = missionRewardHub;
        showingHud.gameObject.SetActive(true);
        showingHud.GetComponent<TweenPosition>().ResetToBeginning();
        showingHud.GetComponent<TweenPosition>().PlayForward();
        // Each of the three reward icons is shown or hidden on its own, so one banner can announce
        // several mission types together.
        missionRewardDM.gameObject.SetActive(isDailyMission);
        missionRewardM.gameObject.SetActive(isGPMission);
        missionRewardCL.gameObject.SetActive(isCollectMission);
        rewardHubSpark.GetComponent<TweenPosition>().ResetToBeginning();
        rewardHubSpark.GetComponent<TweenPosition>().PlayForward();
    }
    public void ShowSymbolsHud()
    {
        HideHud();
        showingHud = dailyMissionHub;
        showingHud.gameObject.SetActive(true);
        hubTime = Time.time;
        showingHud.GetComponent<TweenPosition>().ResetToBeginning();
        showingHud.GetComponent<TweenPosition>().PlayForward();
        dailyMissionHubText1.text = DailyMission.instance.GetSymbol1();
        dailyMissionHubText2.text = DailyMission.instance.GetSymbol2();
        dailyMissionHubText3.text = DailyMission.instance.GetSymbol3();
        dailyMissionHubText4.text = DailyMission.instance.GetSymbol4();
        // Each done mark follows its symbol's completion flag directly, so it is both set and
        // cleared on every call.
        if (DailyMission.instance.GetSymbolDone1())
        {
            dailyMissionHubDone1.enabled = true;
        }
        else
        {
            dailyMissionHubDone1.enabled = false;
        }
        if (DailyMission.instance.GetSymbolDone2())
        {
            dailyMissionHubDone2.enabled = true;
        }
        else
        {
            dailyMissionHubDone2.enabled = false;
        }
        if (DailyMission.instance.GetSymbolDone3())
        {
            dailyMissionHubDone3.enabled = true;
        }
        else
        {
            dailyMissionHubDone3.enabled = false;
        }
        if (DailyMission.instance.GetSymbolDone4())
        {
            dailyMissionHubDone4.enabled = true;
        }
        else
        {
            dailyMissionHubDone4.enabled = false;
        }
        dailyHubSpark.GetComponent<TweenPosition>().ResetToBeginning();
        dailyHubSpark.GetComponent<TweenPosition>().PlayForward();
    }
    public void UpdateHud()
    {
        // Once the banner has been up for more than four seconds, its slide tween is played in
        // reverse to move it off screen.
        if (showingHud != null && showingHud.gameObject.activeInHierarchy && ((Time.time - hubTime) > 4))
        {
            showingHud.GetComponent<TweenPosition>().PlayReverse();
        }
    }
    public void OnHudTweenerFinished()
    {
        // The tween also finishes when the slide-in ends. The time check makes sure only the
        // reverse slide after four seconds actually hides the banner.
        if ((Time.time - hubTime) > 4)
        {
            HideHud();
        }
    }
    public void HideHud()
    {
        if (showingHud != null)
        {
            showingHud.gameObject.SetActive(false);
        }
    }
    private void UpdateNitro()
    {
        // Handles the nitro bar while a sprint is active. It claims a slot on the first frame,
        // then sets the bar to the remaining sprint time as a fraction of the largest time seen.
        if (GameController.instace.GetPlayerController() != null && GameController.instace.GetPlayerController().IsSprintActive())
        {
            // A nitroTime of 0 means the last sprint already ended, so this sprint is handled as a
            // new start and gets a slot again.
            if (nitroTime == 0)
            {
                nitroEnable = false;
            }
            // If the sprint time goes above the stored maximum, for example because it was
            // extended, the maximum is raised. This keeps the fill fraction at or below 1.
            if (GameController.Instance.GetPlayerController().timeSprint > nitroTime)
            {
                nitroTime = GameController.instace.GetPlayerController().timeSprint;
            }
            if (!nitroEnable)
            {
                nitroTime = GameController.instace.GetPlayerController().timeSprint;
                nitroEnable = true;
                // The number of active timed items picks the slot: more than two uses slot 3,
                // exactly two uses slot 2, and anything else uses slot 1. That slot's widgets are
                // remembered in the nitro fields, and its spark is masked with the nitro texture.
                if (GameController.instace.GetPlayerController().NumItemsWithTimeBarActive() > 2)
                {
                    nitroIcon = itemIcon3;
                    nitroBar = itemBar3;
                    nitroBackground = itemBackground3;
                    nitroForeground = itemForeground3;
                    nitroMultIcon = itemIconMultiplier3;
                    icon3Spark.GetComponentInParent<SpriteMask>().enabled = true;
                    icon3Spark.SetActive(true);
                    icon3Spark.transform.parent.GetComponent<SpriteMask>().texture = sparkNitro;
                    icon3Spark.GetComponent<TweenPosition>().ResetToBeginning();
                    icon3Spark.GetComponent<TweenPosition>().PlayForward();
                }
                else if (GameController.instace.GetPlayerController().NumItemsWithTimeBarActive() == 2)
                {
                    nitroIcon = itemIcon2;
                    nitroBar = itemBar2;
                    nitroBackground = itemBackground2;
                    nitroForeground = itemForeground2;
                    nitroMultIcon = itemIconMultiplier2;
                    icon2Spark.GetComponentInParent<SpriteMask>().enabled = true;
                    icon2Spark.SetActive(true);
                    icon2Spark.transform.parent.GetComponent<SpriteMask>().texture = sparkNitro;
                    icon2Spark.GetComponent<TweenPosition>().ResetToBeginning();
                    icon2Spark.GetComponent<TweenPosition>().PlayForward();
                }
                else
                {
                    nitroIcon = itemIcon1;
                    nitroBar = itemBar1;
                    nitroBackground = itemBackground1;
                    nitroForeground = itemForeground1;
                    nitroMultIcon = itemIconMultiplier1;
                    icon1Spark.GetComponentInParent<SpriteMask>().enabled = true;
                    icon1Spark.SetActive(true);
                    icon1Spark.transform.parent.GetComponent<SpriteMask>().texture = sparkNitro;
                    icon1Spark.GetComponent<TweenPosition>().ResetToBeginning();
                    icon1Spark.GetComponent<TweenPosition>().PlayForward();
                }
                nitroIcon.spriteName = nitroIconName;
                // Nitro shows no multiplier badge, so the badge sprite of the claimed slot is
                // cleared.
                nitroMultIcon.spriteName = string.Empty;
                nitroBar.value = 1;
                nitroBackground.color = nitroColorBack;
                nitroForeground.color = nitroColorFore;
                ShowItemBar(nitroBar.transform, nitroIcon);
            }
            else
            {
                // The fill is remaining time over the largest time. For example, 3 seconds left of
                // 12 gives a value of 0.25.
                nitroBar.value = GameController.instace.GetPlayerController().timeSprint / nitroTime;
            }
        }
        else
        {
            if (nitroEnable)
            {
                // When the sprint ends, the stored time and the bar are zeroed. All three slots
                // and the nitro references are then passed by ref, so UpdateBars can rearrange the
                // slots and replace what nitro holds.
                nitroTime = 0;
                nitroBar.value = 0;
                nitroEnable = false;
                UpdateBars(itemBar1, itemBackground1, itemForeground1, itemIcon1, itemIconMultiplier1, itemBar2, itemBackground2, itemForeground2, itemIcon2, itemIconMultiplier2, itemBar3, itemBackground3, itemForeground3, itemIcon3, itemIconMultiplier3, ref nitroBar, ref nitroBackground, ref nitroForeground, ref nitroIcon, ref nitroMultIcon);
            }
        }
    }
    private void UpdateMagnet()
    {
        // The magnet counts as active while its timer is positive. Unlike nitro, the time stored
        // at the start is never raised.
        if (GameController.instace.GetPlayerController() != null && GameController.instace.GetPlayerController().timeMagnet > 0)
        {
            if (!magnetEnable)
            {
                magnetTime = GameController.instace.GetPlayerController().timeMagnet;
                magnetEnable = true;
                // Slot choice matches UpdateNitro, with the magnet spark texture applied to the
                // claimed slot's mask.
                if (GameController.instace.GetPlayerController().NumItemsWithTimeBarActive() > 2)
                {
                    magnetIcon = itemIcon3;
                    magnetBar = itemBar3;
                    magnetBackground = itemBackground3;
                    magnetForeground = itemForeground3;
                    magnetMultIcon = itemIconMultiplier3;
                    icon3Spark.GetComponentInParent<SpriteMask>().enabled = true;
                    icon3Spark.SetActive(true);
                    icon3Spark.transform.parent.GetComponent<SpriteMask>().texture = sparkMagnet;
                    icon3Spark.GetComponent<TweenPosition>().ResetToBeginning();
                    icon3Spark.GetComponent<TweenPosition>().PlayForward();
                }
                else if (GameController.instace.GetPlayerController().NumItemsWithTimeBarActive() == 2)
                {
                    magnetIcon = itemIcon2;
                    magnetBar = itemBar2;
                    magnetBackground = itemBackground2;
                    magnetForeground = itemForeground2;
                    magnetMultIcon = itemIconMultiplier2;
                    icon2Spark.GetComponentInParent<SpriteMask>().enabled = true;
                    icon2Spark.SetActive(true);
                    icon2Spark.transform.parent.GetComponent<SpriteMask>().texture = sparkMagnet;
                    icon2Spark.GetComponent<TweenPosition>().ResetToBeginning();
                    icon2Spark.GetComponent<TweenPosition>().PlayForward();
                }
                else
                {
                    magnetIcon = itemIcon1;
                    magnetBar = itemBar1;
                    magnetBackground = itemBackground1;
                    magnetForeground = itemForeground1;
                    magnetMultIcon = itemIconMultiplier1;
                    icon1Spark.GetComponentInParent<SpriteMask>().enabled = true;
                    icon1Spark.SetActive(true);
                    icon1Spark.transform.parent.GetComponent<SpriteMask>().texture = sparkMagnet;
                    icon1Spark.GetComponent<TweenPosition>().ResetToBeginning();
                    icon1Spark.GetComponent<TweenPosition>().PlayForward();
                }
                magnetIcon.spriteName = magnetIconName;
                magnetMultIcon.spriteName = string.Empty;
                magnetBar.value = 1;
                magnetBackground.color = magnetColorBack;
                magnetForeground.color = magnetColorFore;
                ShowItemBar(magnetBar.transform, magnetIcon);
            }
            else
            {
                // The fill is the remaining magnet time divided by the time recorded when the
                // magnet started.
                magnetBar.value = GameController.instace.GetPlayerController().timeMagnet / magnetTime;
            }
        }
        else
        {
            if (magnetEnable)
            {
                // When the magnet ends, its bar is zeroed and its slot is given back through
                // UpdateBars. That call can reassign the magnet references.
                magnetTime = 0;
                magnetBar.value = 0;
                magnetEnable = false;
                UpdateBars(itemBar1, itemBackground1, itemForeground1, itemIcon1, itemIconMultiplier1, itemBar2, itemBackground2, itemForeground2, itemIcon2, itemIconMultiplier2, itemBar3, itemBackground3, itemForeground3, itemIcon3, itemIconMultiplier3, ref magnetBar, ref magnetBackground, ref magnetForeground, ref magnetIcon, ref magnetMultIcon);
            }
        }
    }
    private void UpdateMultScore()
    {
        // The score-multiplier bar is driven by IsMultiplyActive and timeMultiply, and its slot is
        // claimed the same way as nitro's and magnet's.
        if (GameController.instace.GetPlayerController() != null && GameController.instace.GetPlayerController().IsMultiplyActive())
        {
            if (!multScoreEnable)
            {
                multScoreTime = GameController.instace.GetPlayerController().timeMultiply;
                multScoreEnable = true;
                if (GameController.instace.GetPlayerController().NumItemsWithTimeBarActive() > 2)
                {
                    multScoreIcon = itemIcon3;
                    scoreMultValueIcon = itemIconMultiplier3;
                    multScoreBar = itemBar3;
                    multScoreBackground = itemBackground3;
                    multScoreForeground = itemForeground3;
                    icon3Spark.GetComponentInParent<SpriteMask>().enabled = true;
                    icon3Spark.SetActive(true);
                    icon3Spark.transform.parent.GetComponent<SpriteMask>().texture = sparkScoreMult;
                    icon3Spark.GetComponent<TweenPosition>().ResetToBeginning();
                    icon3Spark.GetComponent<TweenPosition>().PlayForward();
                }
                else if (GameController.instace.GetPlayerController().NumItemsWithTimeBarActive() == 2)
                {
                    multScoreIcon = itemIcon2;
                    scoreMultValueIcon = itemIconMultiplier2;
                    multScoreBar = itemBar2;
                    multScoreBackground = itemBackground2;
                    multScoreForeground = itemForeground2;
                    icon2Spark.GetComponentInParent<SpriteMask>().enabled = true;
                    icon2Spark.SetActive(true);
                    icon2Spark.transform.parent.GetComponent<SpriteMask>().texture = sparkScoreMult;
                    icon2Spark.GetComponent<TweenPosition>().ResetToBeginning();
                    icon2Spark.GetComponent<TweenPosition>().PlayForward();
                }
                else
                {
                    multScoreIcon = itemIcon1;
                    scoreMultValueIcon = itemIconMultiplier1;
                    multScoreBar = itemBar1;
                    multScoreBackground = itemBackground1;
                    multScoreForeground = itemForeground1;
                    icon1Spark.GetComponentInParent<SpriteMask>().enabled = true;
                    icon1Spark.SetActive(true);
                    icon1Spark.transform.parent.GetComponent<SpriteMask>().texture = sparkScoreMult;
                    icon1Spark.GetComponent<TweenPosition>().ResetToBeginning();
                    icon1Spark.GetComponent<TweenPosition>().PlayForward();
                }
                multScoreIcon.spriteName = multScoreIconName;
                // The badge is chosen by scanning every entry whose multiplierValue equals the
                // current multiplyValue, and the last match wins. If nothing matches, the slot
                // keeps whatever badge sprite it already had.
                for (int i = 0; i < multValueIconName.Length; i++)
                {
                    if (multValueIconName[i].multiplierValue == GameAttribute.Instance.multiplyValue)
                    {
                        scoreMultValueIcon.spriteName = multValueIconName[i].multiplierIconName;
                    }
                }
                multScoreBar.value = 1;
                multScoreBackground.color = multScoreColorBack;
                multScoreForeground.color = multScoreColorFore;
                ShowItemBar(multScoreBar.transform, multScoreIcon);
            }
            else
            {
                // The fill is the remaining multiply time as a fraction of the time recorded when
                // the multiplier started.
                multScoreBar.value = GameController.instace.GetPlayerController().timeMultiply / multScoreTime;
            }
        }
        else
        {
            if (multScoreEnable)
            {
                // When the multiplier ends, its bar is zeroed and its slot is given back through
                // UpdateBars. Its badge reference is passed as the multiplier icon.
                multScoreTime = 0;
                multScoreBar.value = 0;
                multScoreEnable = false;
                UpdateBars(itemBar1, itemBackground1, itemForeground1, itemIcon1, itemIconMultiplier1, itemBar2, itemBackground2, itemForeground2, itemIcon2, itemIconMultiplier2, itemBar3, itemBackground3, itemForeground3, itemIcon3, itemIconMultiplier3, ref multScoreBar, ref multScoreBackground, ref multScoreForeground, ref multScoreIcon, ref scoreMultValueIcon);
            }
        }
    }
}
