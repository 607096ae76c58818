/*
 * Drives the in-race and menu panels of the GUI controller. It handles the three consumable slots
 * (use, buy and refresh) and the pause screen with its scale-in tweens. It also runs the resume
 * countdown, the save-me offer, the score screen with its rotating pack banner, and the
 * mission-info, record and reward panels. Resume, WaitForResume and ResetResume share the
 * resuming, resumeTime and countDown fields. The mission-info coroutines share
 * closingPanelInfoMission and changeInfoMissionGroupTime with the auto-close check.
 * EnableCountDown, DisableCountDown and AbortCountDown cooperate through a coroutine started by
 * name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class GUIController : MonoBehaviour
{
    /// <summary>
    /// Refreshes the full-multiply slot. It highlights the slot while the multiplier is active,
    /// enables the use button only when one more can be used, and rewrites the owned count and the
    /// coin total.
    /// </summary>
    private void UpdatePanelConsumiblesFullMultiply()
    {
        // Only the active look is applied here; this method never turns the colour or the rotation
        // effects back off.
        if (ShopCharacter.instance.IsUsingFullMultiply())
        {
            consumibleBackgrounds[2].color = consumibleUsedColor;
            foreach (GUIRotation cons in consumibleUsedEffect3)
                cons.enabled = true;
            // The label shows the current race multiplier, e.g. "x3".
            consumibleUsed3.text = "x" + GameController.Instance.raceMultiplyValue;
        }

        // The cap is the car's saved multiplier level plus one: with level 2 saved, the button
        // turns off once raceMultiplyValue reaches 3. This is the same test as the early return in
        // UseFullMultiply, so the button state and the use guard always agree.
        if (GameController.Instance.raceMultiplyValue - 1 == GameData.LoadMultScoreLevel(ShopCharacter.instance.GetSelectedCar()) ||
            ShopCharacter.Instance.GetFullMultiplysOwned() == 0)
        {
            useConsumibleBtt3.isEnabled = false;
        }
        else
        {
            useConsumibleBtt3.isEnabled = true;
        }

        // ownText is used as a composite format pattern, with the owned count as argument 0.
        consumibleOwned3.text = "" + string.Format(ownText, ShopCharacter.Instance.GetFullMultiplysOwned());
        
        // With none left, the owned badge switches to the "none left" colour.
        if (ShopCharacter.Instance.GetFullMultiplysOwned() == 0)
        {
            consumibleOwnedBack3.color = noMoreConsumiblesOwnedColor;
        }
        else
        {
            consumibleOwnedBack3.color = consumiblesOwnedColor;
        }

        consTotalCoins.text = "" + GameData.LoadCoin();
    }

    /// <summary>
    /// Uses one impulse unless the race's tap-turbo count already equals the selected car's saved
    /// nitro level, or none are owned.
    /// </summary>
    public void UseImpulse()
    {
        if (GameController.Instance.raceTapTurbo == GameData.LoadNitroLevel(ShopCharacter.instance.GetSelectedCar()))
            return;

        if (ShopCharacter.instance.GetImpulsesOwned() > 0)
        {
            // The coroutine is started on ShopCharacter, so it belongs to that component and is
            // stopped with it, not with this controller.
            ShopCharacter.instance.StartCoroutine(ShopCharacter.instance.UseImpulse());
            SoundManager.Instance.Play("UseItem");

            // StartCoroutine runs the coroutine up to its first yield before returning, so this
            // refresh sees only what it changed by then.
            UpdatePanelConsumiblesImpulse();
        }
    }

    public void BuyImpulse()
    {
        // The refresh runs whether or not BuyImpulse actually completed a purchase.
        ShopCharacter.instance.BuyImpulse(1);
        UpdatePanelConsumiblesImpulse();
    }

    /// <summary>
    /// Works like UseImpulse, but the cap compares the shield hits used this race with the car's
    /// saved shield level.
    /// </summary>
    public void UseShield()
    {
        if (GameController.Instance.raceShieldHits == GameData.LoadShieldLevel(ShopCharacter.instance.GetSelectedCar()))
            return;

        // During the tutorial a shield can be used even with zero owned.
        if (ShopCharacter.instance.GetShieldsOwned() > 0 || GameController.Instance.IsDoingTutorial())
        {
            ShopCharacter.instance.StartCoroutine(ShopCharacter.instance.UseShield());
            SoundManager.Instance.Play("UseItem");

            UpdatePanelConsumiblesShield();
        }
    }

    public void BuyShield()
    {
        ShopCharacter.instance.BuyShield(1);
        UpdatePanelConsumiblesShield();
    }

    public void UseFullMultiply()
    {
        // The cap test matches the one in UpdatePanelConsumiblesFullMultiply: the value may not
        // exceed the saved level plus one.
        if (GameController.Instance.raceMultiplyValue - 1 == GameData.LoadMultScoreLevel(ShopCharacter.instance.GetSelectedCar()))
            return;

        if (ShopCharacter.instance.GetFullMultiplysOwned() > 0)
        {
            ShopCharacter.instance.StartCoroutine(ShopCharacter.instance.UseFullMultiply());
            SoundManager.Instance.Play("UseItem");

            UpdatePanelConsumiblesFullMultiply();
        }
    }

    public void BuyFullMultiply()
    {
        ShopCharacter.instance.BuyFullMultiply(1);
        UpdatePanelConsumiblesFullMultiply();
    }


    /// <summary>
    /// A pending resume countdown is cancelled first. Otherwise WaitForResume could still unpause
    /// the game while the pause panel is showing.
    /// </summary>
    public void Pause()
    {
        if(resuming)
            ResetResume();

        UpdateDailyMission();

		HideAll();
		// HideAll runs before the pause panel is activated, so the pause panel ends up as the one
		// shown.
		panelPause.SetActive(true);
		UpdateMissions();
		UpdateSoundBtt();

        //TWEEN ANIM
        missionTitleTextGP.GetComponent<TweenScale>().ResetToBeginning();
        // Each tween is rewound and replayed, then localScale is zeroed. The element starts from
        // nothing until the tween's next update writes its scale.
        missionTitleTextGP.GetComponent<TweenScale>().PlayForward();
        missionTitleTextGP.transform.localScale = new Vector3(0f,0f,0f);

        missionTitleText2GP.GetComponent<TweenScale>().ResetToBeginning();
        missionTitleText2GP.GetComponent<TweenScale>().PlayForward();
        missionTitleText2GP.transform.localScale = new Vector3(0f, 0f, 0f);

        // GetComponentsInChildren also returns a TweenScale on the bar's own object, so the root
        // animates together with its children.
        TweenScale[] progressBarsTweenScale = progressBarMissionsGP.GetComponentsInChildren<TweenScale>();
        foreach(TweenScale child in progressBarsTweenScale)
        {
            child.GetComponent<TweenScale>().ResetToBeginning();
            child.GetComponent<TweenScale>().PlayForward();
            child.transform.localScale = new Vector3(0f, 0f, 0f);
        }

        foreach (UISprite back in backMissionGP)
        {
            back.GetComponent<TweenScale>().ResetToBeginning();
            back.GetComponent<TweenScale>().PlayForward();
            back.GetComponent<TweenScale>().transform.localScale = new Vector3(0f, 0f, 0f);
        }

        //TweenDM2 
        titleDM2Text.GetComponent<TweenScale>().ResetToBeginning();
        titleDM2Text.GetComponent<TweenScale>().PlayForward();
        titleDM2Text.GetComponent<TweenScale>().transform.localScale = new Vector3(0f, 0f, 0f);
        
        // Each daily-mission symbol's tween sits on its parent transform, so the symbol scales
        // with everything under that parent.
        symbolDM2Label1.parent.GetComponent<TweenScale>().ResetToBeginning();
        symbolDM2Label1.parent.GetComponent<TweenScale>().PlayForward();
        symbolDM2Label1.parent.GetComponent<TweenScale>().transform.localScale = new Vector3(0f, 0f, 0f);

        symbolDM2Label2.parent.GetComponent<TweenScale>().ResetToBeginning();
        symbolDM2Label2.parent.GetComponent<TweenScale>().PlayForward();
        symbolDM2Label2.parent.GetComponent<TweenScale>().transform.localScale = new Vector3(0f, 0f, 0f);

        symbolDM2Label3.parent.GetComponent<TweenScale>().ResetToBeginning();
        symbolDM2Label3.parent.GetComponent<TweenScale>().PlayForward();
        symbolDM2Label3.parent.GetComponent<TweenScale>().transform.localScale = new Vector3(0f, 0f, 0f);

        symbolDM2Label4.parent.GetComponent<TweenScale>().ResetToBeginning();
        symbolDM2Label4.parent.GetComponent<TweenScale>().PlayForward();
        symbolDM2Label4.parent.GetComponent<TweenScale>().transform.localScale = new Vector3(0f, 0f, 0f);

        timeDM2.GetComponent<TweenScale>().ResetToBeginning();
        timeDM2.GetComponent<TweenScale>().PlayForward();
        timeDM2.GetComponent<TweenScale>().transform.localScale = new Vector3(0f, 0f, 0f);

        // The coroutine blanks the reward models and amount, then fills them half a second later.
        StartCoroutine(EnableDM2Rewards());

        // Both reward models receive the world centre of the pause panel's reward widget.
        Set3D(rewardDMpause.worldCenter, reward3D);
        Set3D(rewardDMpause.worldCenter, reward23D);

        // The game itself is paused only after all the UI has been set up.
        GameAttribute.gameAttribute.Pause();

		AlleTro.Bridge.logScreenGoogleAnalytics("Pause");
    }

	/// <summary>
	/// Does not unpause directly. It returns to the play panel and records when the countdown
	/// started and how long it runs. WaitForResume unpauses once count + 0.8 s have passed; e.g.
	/// Resume(3) at Time.time 10 unpauses at the first check at or after 13.8.
	/// </summary>
	public void Resume(float count)
	{
        OpenPanelPlay();
        resuming = true;
        resumeTime = Time.time;
        countDown = count;
        EnableCountDown();
    }

    public bool IsPanelPause()
    {
        return panelPause.activeInHierarchy;
	}

    public bool IsResuming()
    {
        return resuming;
    }

	/// <summary>
	/// Does nothing unless a resume is pending. Once the countdown plus a 0.8 s margin has elapsed,
	/// it unpauses the game and clears the resume state.
	/// </summary>
	private void WaitForResume()
    {
        if (resuming)
        {
            if (Time.time - resumeTime >= countDown + 0.8f)
            {
                GameAttribute.gameAttribute.Resume();
                ResetResume();
            }
        }
    }

    /// <summary>
    /// Called both after a completed resume and when Pause interrupts one. It zeroes the timing
    /// fields and stops the countdown sound and animation.
    /// </summary>
    private void ResetResume()
    {
        resumeTime = 0f;
        countDown = 0f;
        resuming = false;
        AbortCountDown();
    }

    /// <summary>
    /// Between frames it waits for a fixed-update step when timeScale is zero and a normal frame
    /// otherwise. It finishes after 0.5 s of Time.time.
    /// </summary>
    public IEnumerator EnableDM2Rewards()
    {
        reward3D.SetActive(false);
        reward23D.SetActive(false);
        amountDMpause.text = string.Empty;

        float t = Time.time;
        while (Time.time - t < 0.5f) 
        {
            if(Time.timeScale == 0f)
                yield return new WaitForFixedUpdate();  
            else
                yield return 0;
        }

        UpdateDailyMissionRewardPause();
	}

    /// <summary>
    /// An active countdown is aborted first, so only one DisableCountDown coroutine runs and the
    /// sound restarts. The coroutine is started by name because AbortCountDown stops it by that
    /// name.
    /// </summary>
    public void EnableCountDown()
    {
        if(IsCountDownEnabled())
            AbortCountDown();
            
        SoundManager.Instance.Play("CountDown");
        countDownAnim.SetActive(true);
        StartCoroutine("DisableCountDown");
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so the 4 s hide delay does not advance while timeScale is
    /// zero.
    /// </summary>
    public IEnumerator DisableCountDown()
    {
		if (Time.timeScale == 0f)
			yield return new WaitForFixedUpdate(); //Con esto controlamos el tema del cronometro pausado en el cuenta atrás cuando pausas
		
        yield return new WaitForSeconds(4);

		if (Time.timeScale == 0f)
			yield return new WaitForFixedUpdate(); //Con esto controlamos el tema del cronometro pausado en el cuenta atrás cuando pausas
		
        countDownAnim.SetActive(false);
    }

    public void AbortCountDown()
    {
        SoundManager.Instance.Stop("CountDown");
        // This stops only coroutines that were started with the "DisableCountDown" string, which
        // matches how EnableCountDown starts it.
        StopCoroutine("DisableCountDown");
        countDownAnim.SetActive(false);
    }

    /// <summary>
    /// The countdown counts as running exactly while its animation object is active in the
    /// hierarchy; an inactive parent also makes it read as not running.
    /// </summary>
    public bool IsCountDownEnabled()
    {
        if (countDownAnim.activeInHierarchy)
            return true;
        else
            return false;
    }

	/// <summary>
	/// Opens the save-me offer in place of the play panel. On mobile it first asks the native
	/// bridge to fetch the "save-me" rewarded ad if none is ready.
	/// </summary>
	public void SaveMeOn(float time)
	{
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (!AlleTro.Bridge.isAvailableHZIncentivizedAd("save-me"))
                AlleTro.Bridge.fetchHZIncentivizedAd("save-me");
        }

        // Shows the stored bill balance plus the bills collected in the current run.
        saveMeTotalBills.text = "" + (GameData.LoadBill() + GameAttribute.gameAttribute.bill);

        saveMeVideoCostBills.text = Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_102");

        // If LoadUsedSaveMe is true, the numeric cost is shown, and the video option appears only
        // on the run's first save-me (saveMeCount 0). If it is false, the cost label shows a
        // localized term and the video option is hidden.
        if (GameData.LoadUsedSaveMe())
        {
            saveMeCostBills.text = "" + GameController.instace.GetSaveMeCost();

            //Show/Hide SaveMeVideo
            if (GameAttribute.gameAttribute.saveMeCount == 0)
            {
                saveMeVideo.gameObject.SetActive(true);

                // With the video button visible, the bills button takes the left half of its
                // parent (0.01 to 0.5); alone, it is centred over 0.25 to 0.75.
                saveMeBucksButtons.leftAnchor.Set(0.01f, 0f);
                saveMeBucksButtons.rightAnchor.Set(0.5f, 0f);
            }
            else
            {
                saveMeVideo.gameObject.SetActive(false);

                saveMeBucksButtons.leftAnchor.Set(0.25f, 0f);
                saveMeBucksButtons.rightAnchor.Set(0.75f, 0f);
            }
        }
        else
        {
            saveMeCostBills.text = Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_102");
		    saveMeVideo.gameObject.SetActive(false);

		    saveMeBucksButtons.leftAnchor.Set(0.25f, 0f);
		    saveMeBucksButtons.rightAnchor.Set(0.75f, 0f);
        }

        // The new-high-score note appears only when the distance strictly beats the saved high
        // score; a tie hides it.
        if (GameData.LoadHighScore() < GameAttribute.gameAttribute.distance)
        {
            saveMeHighscore.text = Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_52") + '\n' + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_53");
            saveMeHighscore.gameObject.SetActive(true);
        }
        else saveMeHighscore.gameObject.SetActive(false);

		panelPlay.SetActive(false);
		panelSaveMe.SetActive(true);

        // The tutorial hint is hidden while the offer is on screen.
        GameController.instace.TutorialHide();

		SoundManager.Instance.Play("SaveMe");
	}

	public void SaveMeUpdate(float time)
	{
		// The radial fill is the remaining share of the offer time, e.g. time 2 with saveMeTime 4
		// gives 0.5.
		saveMeCountDown.fillAmount = time / GameController.instace.saveMeTime;
	}

	public void SaveMeOff()
	{
		panelPlay.SetActive(true);
		panelSaveMe.SetActive(false);

        // Stops the sound that SaveMeOn started.
        SoundManager.Instance.Stop("SaveMe");    
	}

    public bool IsPanelSaveMe()
    {
        return panelSaveMe.activeInHierarchy;
    }

	public void OpenPanelScore() 
	{
        // The high score is written before the panel is shown, so the 3D labels never appear with
        // old text.
        SetHighScore(GameData.LoadHighScore());

		HideAll();
		panelScore.SetActive(true);

        ShowBanner();
        skinScore3D.GetComponentInChildren<Animator>().Play("Score");

        finalScore.transform.parent.GetComponent<TweenPosition>().ResetToBeginning();
        finalScore.transform.parent.GetComponent<TweenPosition>().PlayForward();

        finalCoins.transform.parent.GetComponent<TweenPosition>().ResetToBeginning();
        finalCoins.transform.parent.GetComponent<TweenPosition>().PlayForward();

        finalBills.transform.parent.GetComponent<TweenPosition>().ResetToBeginning();
        finalBills.transform.parent.GetComponent<TweenPosition>().PlayForward();

        highScore.transform.parent.GetComponent<TweenPosition>().ResetToBeginning();
        highScore.transform.parent.GetComponent<TweenPosition>().PlayForward();

		// Logs the boss level reached in the last game and the distance as an analytics event,
		// then logs the screen view.
		AlleTro.Bridge.logEventGoogleAnalytics("Score", BossManager.Instance.LevelReachedLastGame, GameAttribute.gameAttribute.distance.ToString());
		AlleTro.Bridge.logScreenGoogleAnalytics("Score");
	}

    public bool IsPanelScore() 
	{
		return panelScore.activeInHierarchy;
	}

    public void SetHighScore(int amount)
    {
        // The front and back 3D labels get the same text, with a line break between the caption
        // and the number.
        highscore3D.text = "HIGH SCORE" + '\n' + amount;
        highscore3D_back.text = "HIGH SCORE" + '\n' + amount;
    }

    /// <summary>
    /// Shows exactly one pack banner. It starts from the saved index and moves on to the next valid
    /// one if that index is not valid. Then it fills in the pack contents and saves the next valid
    /// index, so the following score screen shows a different banner when one is available.
    /// </summary>
    public void ShowBanner()
    {
        SetBannerPrices();

        int bannerIndex = GameData.LoadPack();
        if(!isValidBanner(bannerIndex))
            bannerIndex = selectNextBanner(bannerIndex);

        for (int i = 0; i < banners.Length; i++)
        {
            if (i == bannerIndex)
                banners[i].SetActive(true);
            else
                banners[i].SetActive(false);
        }

        //update pack amounts
        if(bannerIndex == 3)
        {
            // The banner-3 and starter-pack label arrays list contents in different orders: slot 1
            // is multipliers here but shields below. Each array must match its own banner's
            // layout.
            Purchases.Pack pack3 = ShopCharacter.Instance.GetPackWithId("com.alletro.robberraceescape.pack_01");
            banner1Amounts[0].text = "X" + pack3.ImpulsesAmount;
            banner1Amounts[1].text = "X" + pack3.MultipliersAmount;
            banner1Amounts[2].text = "X" + pack3.ShieldsAmount;
            banner1Amounts[3].text = "X" + pack3.BucksAmount;
            banner1Amounts[4].text = "X" + pack3.CoinsAmount;
        }
        else if (bannerIndex == 0)
        {
            Purchases.Pack packStarter = ShopCharacter.Instance.GetPackWithId("com.alletro.robberraceescape.pack_01");
            starterPackAmounts[0].text = "X" + packStarter.ImpulsesAmount;
            starterPackAmounts[1].text = "X" + packStarter.ShieldsAmount;
            starterPackAmounts[2].text = "X" + packStarter.MultipliersAmount;
            starterPackAmounts[3].text = "X" + packStarter.BucksAmount;
            starterPackAmounts[4].text = "X" + packStarter.CoinsAmount;
        }

        // Example with four banners, starter pack unlocked and all skins owned: banner 3 is shown,
        // the index wraps to 0 (invalid) and then 1 (invalid), and 2 is saved if all players are
        // not yet owned.
        GameData.SavePack(selectNextBanner(bannerIndex));
    }

    /// <summary>
    /// Steps forward at least once, wrapping from the last banner to 0, until it reaches a valid
    /// one. Exactly one of banners 0 and 3 is always valid, so the loop ends whenever there are at
    /// least four banners.
    /// </summary>
    private int selectNextBanner(int bannerIndex)
    {
        do
        {
            if (bannerIndex < banners.Length - 1)
                bannerIndex++;
            else
                bannerIndex = 0;
        } while (!isValidBanner(bannerIndex));

        return bannerIndex;
    }

    /// <summary>
    /// Banner 1 is valid while the all-skins pack is not owned and not every skin is unlocked;
    /// banner 2 is the same for players. Banner 0 is valid only before the starter pack is unlocked
    /// and banner 3 only after. Any other index is never valid.
    /// </summary>
    private bool isValidBanner(int bannerIndex)
    {
        if ((bannerIndex == 1 && !GameData.IsPackUnlocked("AllSkins") && !GameData.IsPackUnlocked("AllSkinsShop") && !ShopCharacter.instance.AllSkinsUnlocked())
            || (bannerIndex == 2 && !GameData.IsPackUnlocked("AllPlayers") && !GameData.IsPackUnlocked("AllPlayersShop") && !ShopCharacter.instance.AllPlayersUnlocked())
            || (bannerIndex == 0 && !ShopCharacter.Instance.IsStarterPackUnlocked())
            || (bannerIndex == 3 && ShopCharacter.Instance.IsStarterPackUnlocked()))
            return true;
        else
            return false;
    }

    /// <summary>
    /// On mobile, with the store loaded and connected, each price label gets the store's localized
    /// price for its product; slots 0 to 2 are the numbered packs and slot 3 the starter pack. In
    /// every other case the labels show textBuy.
    /// </summary>
    public void SetBannerPrices()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (AlleTro.Bridge.IsStoreLoaded && AlleTro.Bridge.IsConnected)
            {
                //Price pack1
                bannerPrice[0].text = AlleTro.Bridge.getProductLocalizedPrice("com.alletro.robberraceescape.pack_01");

                //Price pack2
                bannerPrice[1].text = AlleTro.Bridge.getProductLocalizedPrice("com.alletro.robberraceescape.pack02");

                //Price pack3
                bannerPrice[2].text = AlleTro.Bridge.getProductLocalizedPrice("com.alletro.robberraceescape.pack03");

                //Price pack4
                bannerPrice[3].text = AlleTro.Bridge.getProductLocalizedPrice("com.alletro.robberraceescape.packstarter");
            }
            else
            {
                // This call shows only textBuy; localized prices are written only by a later call
                // that finds the store ready.
                AlleTro.Bridge.loadStore();
                bannerPrice[0].text = textBuy;
                bannerPrice[1].text = textBuy;
                bannerPrice[2].text = textBuy;
                bannerPrice[3].text = textBuy;
            }
        }
        else
        {
            bannerPrice[0].text = textBuy;
            bannerPrice[1].text = textBuy;
            bannerPrice[2].text = textBuy;
            bannerPrice[3].text = textBuy;
        }
    }

    public void OpenPanelInfoMission()
    {
        // Activating the panel comes first, so the tweens it replays belong to objects that are
        // active.
        panelInfoMission.SetActive(true);

        infoMissionTitleText.GetComponent<TweenScale>().ResetToBeginning();
        infoMissionTitleText.GetComponent<TweenScale>().PlayForward();
        
        infoMissionTitleText2.GetComponent<TweenScale>().ResetToBeginning();
        infoMissionTitleText2.GetComponent<TweenScale>().PlayForward();

        TweenScale[] progressBarsTweenScale = progressBarInfoMissions.GetComponentsInChildren<TweenScale>();
        foreach (TweenScale child in progressBarsTweenScale)
        {
            child.GetComponent<TweenScale>().ResetToBeginning();
            child.GetComponent<TweenScale>().PlayForward();
            child.transform.localScale = new Vector3(0f, 0f, 0f);
        }

        foreach (UISprite back in backInfoMission)
        {
            back.GetComponent<TweenScale>().ResetToBeginning();
            back.GetComponent<TweenScale>().PlayForward();
            back.GetComponent<TweenScale>().transform.localScale = new Vector3(0f, 0f, 0f);
        }

        AlleTro.Bridge.logScreenGoogleAnalytics("Info Mission");
    }
    /// <summary>
    /// closingPanelInfoMission stops CheckCloseInfoMissionScreen from starting a second close. All
    /// mission backgrounds take the first one's scale and shrink by 0.2 per frame until x is no
    /// longer positive; from scale 1 that takes about five steps. Then the panel is hidden.
    /// </summary>
    public IEnumerator ClosePanelInfoMission()
    {
        closingPanelInfoMission = true;
        // Index 0 is read without a check, so backInfoMission must hold at least one sprite.
        Vector3 scaleIni = backInfoMission[0].transform.localScale;
        Vector3 scale = scaleIni;

        float dif = 0.2f;
        while (scale.x > 0)
        {
            if (Time.timeScale == 0f)
                yield return new WaitForFixedUpdate();  
            else
                yield return 0;

            scale -= new Vector3(dif, dif, dif);

            foreach (UISprite sp in backInfoMission)
                sp.transform.localScale = scale;
        }

        panelInfoMission.SetActive(false);
        closingPanelInfoMission = false;
    }

    public bool IsPanelInfoMission()
    {
        return panelInfoMission.activeInHierarchy;
    }

    /// <summary>
    /// Waits 2 s, shrinks the backgrounds the same way as ClosePanelInfoMission, then rebuilds the
    /// list in finished-group mode and reopens the panel, which replays the scale-in tweens. The
    /// start time it records also sets the auto-close time: 4.5 s after this coroutine starts,
    /// about 2.5 s after its wait ends.
    /// </summary>
    public IEnumerator ChangeInfoMissionGroup()
    {
        changeInfoMissionGroupTime = Time.time;
        while (Time.time - changeInfoMissionGroupTime < 2f)
        {
            if (Time.timeScale == 0f)
                yield return new WaitForFixedUpdate();  
            else
                yield return 0;
        }

        Vector3 scaleIni = backInfoMission[0].transform.localScale;
        Vector3 scale = scaleIni;

        float dif = 0.2f;
        while (scale.x > 0)
        {
            if (Time.timeScale == 0f)
                yield return new WaitForFixedUpdate();  
            else
                yield return 0;

            scale -= new Vector3(dif, dif, dif);

            foreach (UISprite sp in backInfoMission)
                sp.transform.localScale = scale;
        }

        UpdateInfoMissions(true);
        OpenPanelInfoMission();
    }

    public void UpdateInfoMissionScreen()
    {
        // The auto-close check runs only while the panel is visible.
        if (IsPanelInfoMission())
            CheckCloseInfoMissionScreen();
        
    }

    private void CheckCloseInfoMissionScreen()
    {
        // Closes once 4.5 s have passed since the last ChangeInfoMissionGroup start and no close
        // is already running.
        if (Time.time - changeInfoMissionGroupTime > 4.5f && !closingPanelInfoMission)
            StartCoroutine(ClosePanelInfoMission());
    }

    /// <summary>
    /// Fills the mission rows, the reward multiplier and the progress bar. The label, arrow,
    /// number, complete and incomplete arrays are indexed by row, so each must have at least
    /// GetNumMissionsInGroup entries.
    /// </summary>
    public void UpdateInfoMissions(bool missionGroupDone)
    {
        int missionsDone = 0;

        if (Missions.instance.AllMissionsDone())
        {
            rewardInfoMissions.text = "X" + Missions.instance.GetScoreMultiplyReward();
        
            for(int i = 0; i < Missions.instance.GetNumMissionsInGroup(); i++)
            {
                // This shows the group just before the current one, e.g. first mission 6 with 3
                // per group gives indexes 3, 4 and 5, all marked complete.
                int infoMissionIndex = Missions.instance.GetFirstMissionInGroup() - Missions.instance.GetNumMissionsInGroup() + i;

                infoMissionLabels[i].GetComponent<I2.Loc.Localize>().SetTerm(Missions.instance.GetKey(infoMissionIndex), string.Empty);
                // Each label is two-thirds as wide as its background, e.g. 300 gives 200.
                infoMissionLabels[i].width = (int)(backInfoMission[i].width / 1.5f);
                infoMissionLabels[i].height = backInfoMission[i].height;

                arrowInfoMissions[i].spriteName = arrowCompleteSprite;

                numberArrowInfoMissions[i].text = "" + (i + 1);

                completeInfoMissions[i].gameObject.SetActive(true);
                uncompleteInfoMissions[i].gameObject.SetActive(false);
            }

            missionsDone = Missions.instance.GetNumMissionsInGroup();
        }
        else
        {
            // The reward shows the next multiplier, e.g. a reward of 2 reads "X3".
            rewardInfoMissions.text = "X" + (Missions.instance.GetScoreMultiplyReward() + 1);

            for (int i = 0; i < Missions.instance.GetNumMissionsInGroup(); i++)
            {
                int infoMissionIndex = Missions.instance.GetFirstMissionInGroup() + i;

                // With missionGroupDone false, every row takes the completed look regardless of
                // the saved state.
                if (GameData.LoadMissionDone(infoMissionIndex) || !missionGroupDone)
                {
                    infoMissionLabels[i].GetComponent<I2.Loc.Localize>().SetTerm(Missions.instance.GetKey(infoMissionIndex), string.Empty);
                    infoMissionLabels[i].width = (int)(backInfoMission[i].width / 1.5f);
                    infoMissionLabels[i].height = backInfoMission[i].height;

                    arrowInfoMissions[i].spriteName = arrowCompleteSprite;

                    numberArrowInfoMissions[i].text = "" + (i + 1);

                    completeInfoMissions[i].gameObject.SetActive(true);
                    uncompleteInfoMissions[i].gameObject.SetActive(false);

                    missionsDone++;
                }
                else
                {
                    infoMissionLabels[i].GetComponent<I2.Loc.Localize>().SetTerm(Missions.instance.GetKey(infoMissionIndex), string.Empty);
                    infoMissionLabels[i].width = (int)(backInfoMission[i].width / 1.5f);
                    infoMissionLabels[i].height = backInfoMission[i].height;

                    // Only incomplete rows reset their label colour to white; completed rows keep
                    // whatever colour they had.
                    infoMissionLabels[i].color = Color.white;

                    arrowInfoMissions[i].spriteName = arrowIncompleteSprite;

                    numberArrowInfoMissions[i].text = "" + (i + 1);
						
                    completeInfoMissions[i].gameObject.SetActive(false);
                    uncompleteInfoMissions[i].gameObject.SetActive(true);
                }
            }
        }
            
        // The progress bar is the share of rows shown complete, e.g. 2 of 3 gives about 0.667.
        progressBarInfoMissions.value = (float) missionsDone / (float) Missions.instance.GetNumMissionsInGroup();
    }

    public void OpenPanelInfoRecord()
    {
        panelInfoRecord.SetActive(true);
        // The distance is truncated, not rounded, e.g. 152.9 shows as 152.
        recordLb.text = "" + (int)GameAttribute.gameAttribute.distance;

        Set3D(skinRecordBack.worldCenter, skinRecord3D);
        skinRecord3D.GetComponentInChildren<Animator>().Play("Record");

        SoundManager.Instance.Play("NewRecord");

        AlleTro.Bridge.logScreenGoogleAnalytics("Info Record");
    }

    public void ClosePanelInfoRecord()
    {
        panelInfoRecord.SetActive(false);
    }

    public bool IsPanelInfoRecord()
    {
        return panelInfoRecord.activeInHierarchy;
    }

    public void UpdateInfoRecordScreen()
    {
        if (IsPanelInfoRecord())
        {
            CheckCloseInfoRecordScreen();
        }
    }

    private void CheckCloseInfoRecordScreen()
    {
        // && binds tighter than ||, so either a new first touch or a left mouse press closes the
        // panel.
        if(Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began || Input.GetMouseButtonDown(0))
            ClosePanelInfoRecord();
    }

    public void OpenPanelReward(RewardType type)
    {
        // The buy-box 3D model is hidden so it does not show behind the reward panel.
        if(IsPanelBuyBox())
            box3D.SetActive(false);

		panelReward.SetActive(true);
        // The info button starts hidden; only the box path turns it back on.
        boxInfoButton.SetActive(false);

        AlleTro.Bridge.logScreenGoogleAnalytics("Reward");

        // Any other reward type opens the panel without configuring its contents.
        if (type == RewardType.Collect)
            OpenPanelRewardCL();
        else if (type == RewardType.Box)
            OpenPanelRewardBox();
        else if (type == RewardType.DailyMission)
            OpenPanelRewardDM();
    }

    public bool IsPanelReward()
    {
        return panelReward.activeInHierarchy;
    }

    /// <summary>
    /// Resets the box reward to its closed state. Every item model and text is hidden, only the
    /// opening prompt is shown, and all five progress flags are cleared.
    /// </summary>
    private void OpenPanelRewardBox()
    {
        textBoxOpen.text = Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_62");
        textBoxOpen.gameObject.SetActive(true); 
        textBoxOpen.GetComponent<TweenPosition>().ResetToBeginning();
        textBoxOpen.GetComponent<TweenPosition>().PlayForward();

        textBoxClose.gameObject.SetActive(false);
        
        textBoxItem.gameObject.SetActive(false);

        textRewardClItem.gameObject.SetActive(false);
        textRewardClDesc.gameObject.SetActive(false);
        textRewardClNum.gameObject.SetActive(false);

        cameraItemBox.SetActive(true);

        boxOpened = false;
        boxEnded = false;
        boxItemsGiven = false;
        boxOpenSoundDone = false;
        boxOpenSoundItemDone = false;

        boxInfoButton.SetActive(true);

        box.SetActive(true);
        Animation anim = box.GetComponent<Animation>();
        // Sampling "Open" at normalized time 0 applies its first-frame pose at once, so a box left
        // open by an earlier reward appears closed again before Idle plays.
        anim["Open"].normalizedTime = 0f;
        anim.Play("Open");
        anim.Sample();
        anim.Stop();
        anim.Play("Idle");

        boxParticles.SetActive(false);
        boxInParticles.SetActive(false);

        boxItemBack.SetActive(false);
        boxItemBack2.SetActive(false);

        boxImpulse.SetActive(false);
        boxShield.SetActive(false);
        boxFullMultiply.SetActive(false);
        boxCoin.SetActive(false);
        boxBill.SetActive(false);
        boxPackCoin.SetActive(false);
        boxPackBill.SetActive(false);
        
        for (int i = 0; i < boxCar.Length; i++)
        {
            boxCar[i].SetActive(false);
        }
        
        for (int i = 0; i < boxSkin.Length; i++)
        {
            boxSkin[i].SetActive(false);
        }
    }

    /// <summary>
    /// Shows the daily-mission reward already finished: no box, particles and backgrounds on, the
    /// coin model shown, and a closing text with the reward amount.
    /// </summary>
    private void OpenPanelRewardDM()
    {
        textBoxOpen.gameObject.SetActive(false);

        textBoxClose.text = Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_114");
        textBoxClose.gameObject.SetActive(true);
        
        textBoxItem.text = DailyMission.instance.GetReward().amount + " " + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_59");
        textBoxItem.gameObject.SetActive(true);

        textRewardClItem.gameObject.SetActive(false);
        textRewardClDesc.gameObject.SetActive(false);
        textRewardClNum.gameObject.SetActive(false);

        cameraItemBox.SetActive(true);

        // Setting all five progress flags true marks the opening sequence as already done, the
        // reverse of what OpenPanelRewardBox sets.
        boxOpened = true;
        boxEnded = true;
        boxItemsGiven = true;
        boxOpenSoundDone = true;
        boxOpenSoundItemDone = true;

        box.SetActive(false);

        boxParticles.SetActive(true);
        boxInParticles.SetActive(false);

        boxItemBack.SetActive(true);
        boxItemBack2.SetActive(true);

        boxImpulse.SetActive(false);
        boxShield.SetActive(false);
        boxFullMultiply.SetActive(false);
        boxCoin.SetActive(true);
        boxBill.SetActive(false);
        boxPackCoin.SetActive(false);
        boxPackBill.SetActive(false);

        for (int i = 0; i < boxCar.Length; i++)
        {
            boxCar[i].SetActive(false);
        }

        for (int i = 0; i < boxSkin.Length; i++)
        {
            boxSkin[i].SetActive(false);
        }

        // The open time is stamped here; in this file only the daily-mission path sets
        // boxOpenTime.
        boxOpenTime = Time.time;
    }
}
