using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using Parse;
using AlleTro;

public partial class GUIController : MonoBehaviour {
    /*
     * ---------- Box -------------
     */

    private void OpenPanelRewardCL() {
        //Hide legacy stuff
        textBoxOpen.gameObject.SetActive(false);
        textBoxClose.gameObject.SetActive(false);
        textBoxItem.gameObject.SetActive(false);

        //Display new element
        textRewardClItem.gameObject.SetActive(true);
        textRewardClDesc.text = Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_115");
        textRewardClDesc.gameObject.SetActive(true);
        textRewardClNum.text = CollectMission.instance.GetCurrentAmount() + "/" + CollectMission.instance.GetMissionAmount();
        textRewardClNum.gameObject.SetActive(true);

        //Received box without opening
        cameraItemBox.SetActive(true);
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
        boxCoin.SetActive(false);
        boxBill.SetActive(false);
        boxPackCoin.SetActive(false);
        boxPackBill.SetActive(false);

        //Show item
        CollectMission.Reward reward = CollectMission.instance.GetReward();
        switch (reward.item) {
            case CollectMission.RewardType.Impulse:
                boxImpulse.SetActive(true);
                if (reward.amount == 1) {
                    textRewardClItem.text = reward.amount + " " + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_54");
                } else {
                    textRewardClItem.text = reward.amount + " " + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_55");
                }
                break;
            case CollectMission.RewardType.Shield:
                boxShield.SetActive(true);
                if (reward.amount == 1) {
                    textRewardClItem.text = reward.amount + " " + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_56");
                } else {
                    textRewardClItem.text = reward.amount + " " + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_57");
                }
                break;
            case CollectMission.RewardType.Coin:
                boxCoin.SetActive(true);
                textRewardClItem.text = reward.amount + " " + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_59");
                break;
            case CollectMission.RewardType.Bill:
                boxBill.SetActive(true);
                if (reward.amount == 1) {
                    textRewardClItem.text = reward.amount + " " + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_60");
                } else {
                    textRewardClItem.text = reward.amount + " " + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_61");
                }
                break;
        }

        //Hide all cars & skins
        for (int i = 0; i < boxCar.Length; ++i) {
            boxCar[i].SetActive(false);
        }
        for (int i = 0; i < boxSkin.Length; ++i) {
            boxSkin[i].SetActive(false);
        }

        boxOpenTime = Time.time;
    }


    public void ClosePanelRewardBox() {
        panelReward.SetActive(false);
        panelBuyBoxInfo.SetActive(false);

        cameraItemBox.SetActive(false);

        boxOpened = false;
        boxEnded = false;
        boxItemsGiven = false;

        if (IsPanelBuyBox()) {
            box3D.SetActive(true);
        }
    }

    public void UpdateBoxScreen() {
        CheckBoxAnimationEnded();

        CheckGiveItems();

        CheckCloseBoxScreen();
    }

    public void OnPlayerTapsBoxRewardPanel() {
        CheckOpenBoxAnim();

        if (boxItemsGiven && textBoxClose.enabled) {
            ClosePanelRewardBox();
        }
    }

    public void CheckOpenBoxAnim() {
        if (cameraItemBox.activeInHierarchy && !boxOpened) {
            boxInfoButton.SetActive(false);

            boxItemBack.SetActive(true);
            boxItemBack2.SetActive(true);
            boxInParticles.SetActive(true);

            textBoxOpen.gameObject.SetActive(false);

            box.GetComponent<Animation>().CrossFade("Open");
            boxOpenTime = Time.time;
            boxOpened = true;
        }
    }

    void CheckBoxAnimationEnded() {
        if (cameraItemBox.activeInHierarchy && boxOpened && !boxEnded) {
            if (!box.GetComponent<Animation>().isPlaying) {
                box.SetActive(false);
                textBoxClose.text = Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_63");
                textBoxClose.gameObject.SetActive(true);
                textBoxItem.gameObject.SetActive(true);
                boxEnded = true;
            }
        }
        if (cameraItemBox.activeInHierarchy && boxOpened) {
            if (Time.time - boxOpenTime > boxOpenWaitSound && !boxOpenSoundDone) {
                SoundManager.Instance.Play("BoxOpen");
                boxOpenSoundDone = true;
            } else if (Time.time - boxOpenTime > boxOpenWaitSoundItem && !boxOpenSoundItemDone) {
                SoundManager.Instance.Play("BoxReward");
                boxOpenSoundItemDone = true;
            }
        }
    }

    void CheckGiveItems() {
        string openFrom = "Ingame";
        if (panelShop.activeInHierarchy) {
            openFrom = "Buy";
        }
        else if (panelIni.activeInHierarchy) {
            openFrom = "Video";
        }
        if (cameraItemBox.activeInHierarchy && boxOpened && !boxItemsGiven && Time.time - boxOpenTime > boxOpenWaitItem) {
            ShopCharacter.BoxItemInfo reward = ShopCharacter.instance.UseBox();
            switch (reward.item) {
                case ShopCharacter.BoxItem.Impulse:
                    Bridge.logEventGoogleAnalytics("Safe", openFrom, "Item_SpeedBoost_"+reward.amount);
                    boxImpulse.SetActive(true);
                    if (reward.amount == 1) {
                        textBoxItem.text = reward.amount + " " + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_54");
                    } else {
                        textBoxItem.text = reward.amount + " " + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_55");
                    }
                    break;
                case ShopCharacter.BoxItem.Shield:
                    Bridge.logEventGoogleAnalytics("Safe", openFrom, "Item_Shield_"+reward.amount);
                    boxShield.SetActive(true);
                    if (reward.amount == 1) {
                        textBoxItem.text = reward.amount + " " + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_56");
                    } else {
                        textBoxItem.text = reward.amount + " " + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_57");
                    }
                    break;
                case ShopCharacter.BoxItem.FullMultiply:
                    Bridge.logEventGoogleAnalytics("Safe", openFrom, "Item_Multiplier_"+reward.amount);
                    boxFullMultiply.SetActive(true);
                    textBoxItem.text = reward.amount + " " + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_58");
                    break;
                case ShopCharacter.BoxItem.Coin:
                    Bridge.logEventGoogleAnalytics("Safe", openFrom, "Coins_"+reward.amount);
                    boxCoin.SetActive(true);
                    textBoxItem.text = reward.amount + " " + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_59");
                    break;
                case ShopCharacter.BoxItem.Bill:
                    Bridge.logEventGoogleAnalytics("Safe", openFrom, "Bucks_"+reward.amount);
                    boxBill.SetActive(true);
                    if (reward.amount == 1) {
                        textBoxItem.text = reward.amount + " " + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_60");
                    } else {
                        textBoxItem.text = reward.amount + " " + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_61");
                    }
                    break;
                case ShopCharacter.BoxItem.Car:
                    ShopCharacter car = GameObject.Find("ShopCharacter").GetComponent<ShopCharacter>();
                    Bridge.logEventGoogleAnalytics("Safe", openFrom, "Car_"+car.players[reward.amount].analyticsId);
                    boxCar[reward.amount].SetActive(true);
                    textBoxItem.text = Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_116");
                    break;
                case ShopCharacter.BoxItem.Skin:
                    ShopCharacter skin = GameObject.Find("ShopCharacter").GetComponent<ShopCharacter>();
                    Bridge.logEventGoogleAnalytics("Safe", openFrom, "Skin_"+skin.skins[reward.amount].analyticsId);
                    boxSkin[reward.amount].SetActive(true);
                    textBoxItem.text = Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_117");
                    break;
                case ShopCharacter.BoxItem.Superpack_Coins:
                    Bridge.logEventGoogleAnalytics("Safe", openFrom, "Coins_"+reward.amount);
                    boxPackCoin.SetActive(true);
                    textBoxItem.text = Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_118") + " " + reward.amount + " " + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_59");
                    break;
                case ShopCharacter.BoxItem.Superpack_Bills:
                    Bridge.logEventGoogleAnalytics("Safe", openFrom, "Bucks_"+reward.amount);
                    boxPackBill.SetActive(true);
                    textBoxItem.text = Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_118") + " " + reward.amount + " " + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_61");
                    break;
            }
            boxParticles.SetActive(true);
            boxItemsGiven = true;
        }
    }
    
    void CheckCloseBoxScreen() {
        if (boxItemsGiven && textBoxClose.enabled && Time.time - boxOpenTime > boxEndWait) {
            ClosePanelRewardBox();
        }
    }

    /*
     * NEWS SCREEN
     */

    public void OpenPanelNews() {
        if (AppEventHandler.FirstTimeNewVersion()) {
            GameData.SaveTutorial(true);
            AppEventHandler.UpdateToNewVersion();
            panelNews.SetActive(true);
            EnableBlur();
            Bridge.logScreenGoogleAnalytics("News");
        }
        else {
            if (GameData.LoadBundleVersion() == String.Empty) {
                AppEventHandler.UpdateToNewVersion();
            }		
        }
    }

    public void ClosePanelNews() {
        DisableBlur();
        GameController.Instance.Tutorial = GameData.LoadTutorial();
        OpenPanelIni();
    }

    public bool IsPanelNews() {
        return panelNews.activeInHierarchy;
    }

    /*
     * DIALOG
     */
	public void OpenPanelDialog(string title, string message, string yes, string no) {
		panelDialog.SetActive(true);
		dialogTitle.text = title;
		dialogMessage.text = message;
		dialogYes.text = yes;
		dialogNo.text = no;

		if (no == string.Empty) {
			dialogYes.parent.GetComponent<UISprite>().leftAnchor.absolute = -dialogYesAnchorRight - 1;
			dialogYes.parent.GetComponent<UISprite>().rightAnchor.absolute = dialogYesAnchorRight;
			dialogNo.transform.parent.gameObject.SetActive(false);
		}
		else {
			dialogYes.parent.GetComponent<UISprite>().leftAnchor.absolute = dialogYesAnchorLeft;
			dialogYes.parent.GetComponent<UISprite>().rightAnchor.absolute = dialogYesAnchorRight;
			dialogNo.transform.parent.gameObject.SetActive(true);
		}
		EnableBlur();
	}
	
	public void ClosePanelDialog() {
		panelDialog.SetActive(false);
		DisableBlur();
	}
	
	public bool IsPanelDialog() {
		return panelDialog.activeInHierarchy;
	}
	
	/*
     * WAIT
     */
	public void OpenPanelWait() {
		guiWait.OpenPanelWait();
	}
	
	public void ClosePanelWait() {
		guiWait.ClosePanelWait();
	}
	
	public bool IsPanelWait() {
		return guiWait.IsPanelWait();
	}
	
	/*
	 *  BLUR
	 */
	public void EnableBlur() {
#if !UNITY_WEBGL
        blurNGUI.enabled = true;
        blurNGUI3D.enabled = true;
#endif
    }
	
	public void DisableBlur() {
#if !UNITY_WEBGL
        blurNGUI.enabled = false;
		blurNGUI3D.enabled = false;
#endif
    }
	
	public bool IsBlurEnabled() {
        return blurNGUI.enabled;
    }

    /*
	 *  CROSSPROMOTION
	 */

    IEnumerator DownloadCrossPromotion() {
        DisableCrossPromotion();
        iconsCrossPromotion.Clear();
        urlsCrossPromotion.Clear();
        namesCrossPromotion.Clear();
        if (!File.Exists(Path.Combine(Application.persistentDataPath, "iconUp.png")) ||
            !File.Exists(Path.Combine(Application.persistentDataPath, "iconDown.png")) ||
            ValidTimeCrossPromotion(GameData.LoadTimeCrossPromotion())) {
            var query = ParseObject.GetQuery(crossParse).WhereEqualTo("show", "yes").OrderBy("order");
            var task = query.FindAsync();

            while (!task.IsCompleted) {
                yield return null;
            }

            IEnumerable<ParseObject> results = null;

            try {
                results = task.Result;
            }
            catch (Exception) {
                results = null;
            }

            if (results != null) {
                foreach (ParseObject result in results) {
                    urlsCrossPromotion.Add(result.Get<string>("url"));
                    namesCrossPromotion.Add(result.Get<string>("title"));
                    GameData.SaveCheckTimeCrossPromotion(result.Get<float>("time"));
                    ParseFile icon = result.Get<ParseFile>("icon");
                    WWW webResource = new WWW(icon.Url.ToString());
                    yield return webResource;
                    if (webResource.texture != null) {
                        iconsCrossPromotion.Add(webResource.texture);
                    }
                }
                if (iconsCrossPromotion.Count == 2) {
                    iconCrossPromotionUp.mainTexture = iconsCrossPromotion[0];
                    iconCrossPromotionDown.mainTexture = iconsCrossPromotion[1];
                    ShowCrossPromotion();
                    SaveTextureInDisk(iconsCrossPromotion[0], 0);
                    SaveTextureInDisk(iconsCrossPromotion[1], 1);
                    GameData.SaveUrlIconUpCrossPromotion(urlsCrossPromotion[0]);
                    GameData.SaveUrlIconDownCrossPromotion(urlsCrossPromotion[1]);
                    GameData.SaveNameIconUpCrossPromotion(namesCrossPromotion[0]);
                    GameData.SaveNameIconDownCrossPromotion(namesCrossPromotion[1]);
                    GameData.SaveTimeCrossPromotion();
                }
            }
        }
        else {
            iconCrossPromotionUp.mainTexture = ReadTextureFromDisk(0);
            iconCrossPromotionDown.mainTexture = ReadTextureFromDisk(1);
            ShowCrossPromotion();
        }
    }

    public void DisableCrossPromotion() {
        crossPromotion.enabled = false;
        iconCrossPromotionUp.enabled = false;
        iconCrossPromotionDown.enabled = false;
    }

    public bool IsCrossPromotionEnabled() {
        return crossPromotion.enabled;
    }

    public void ShowCrossPromotion() {
#if !UNITY_WEBGL
        crossPromotion.enabled = true;
#endif
        String prevIcon = GameData.LoadPrevIconCrossPromotion();
        if (changeCrossPromotion) {
            if (prevIcon == "Up") {
                iconCrossPromotionUp.enabled = false;
                iconCrossPromotionDown.enabled = true;
                GameData.SavePrevIconCrossPromotion("Down");
            }
            else if (prevIcon == "Down") {
                iconCrossPromotionUp.enabled = true;
                iconCrossPromotionDown.enabled = false;
                GameData.SavePrevIconCrossPromotion("Up");
            }
            changeCrossPromotion = false;
        }
        else {
            if (prevIcon == "Up") {
                iconCrossPromotionUp.enabled = true;
                iconCrossPromotionDown.enabled = false;
            }
            else if (prevIcon == "Down") {
                iconCrossPromotionUp.enabled = false;
                iconCrossPromotionDown.enabled = true;
            }
        }
    }

    public void ChangeCrossPromotion() {
        changeCrossPromotion = true;
    }

    public void SaveTextureInDisk(Texture2D texture, int index) {
        byte[] bytes = texture.EncodeToPNG();
        if (index == 0) {
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "iconUp.png"), bytes);
        }
        else if (index == 1) {
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "iconDown.png"), bytes);
        }
    }

    public Texture2D ReadTextureFromDisk(int index) {
        Texture2D texture = new Texture2D(192, 192, TextureFormat.RGB24, false);
        if (index == 0) {
            byte[] fileData = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "iconUp.png"));
            texture.LoadImage(fileData);
            return texture;
        }
        else if (index == 1) {
            byte[] fileData = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "iconDown.png"));
            texture.LoadImage(fileData);
            return texture;
        }
        return texture;
    }

    public bool ValidTimeCrossPromotion(long time) {
        TimeSpan timeSpan = new TimeSpan(DateTime.UtcNow.Ticks - time);
        return timeSpan.TotalHours > GameData.LoadCheckTimeCrossPromotion();
    }

    /*
	 * SOCIAL
	 */

    public Dictionary<string, GameObject> GetSocialButtons()
	{
		Dictionary<string, GameObject> socialButtons = new Dictionary<string, GameObject>();
		socialButtons.Add("Facebook", facebookButton);
		socialButtons.Add("Twitter", twitterButton);
		socialButtons.Add("GooglePlus", googlePlusButton);
		
		return socialButtons;
	}
	
	public Dictionary<string, UILabel> GetSocialRewardLabels()
	{
		Dictionary<string, UILabel> socialRewardLabels = new Dictionary<string, UILabel>();
		socialRewardLabels.Add("Facebook", facebookRw);
		socialRewardLabels.Add("Twitter", twitterRw);
		socialRewardLabels.Add("GooglePlus", googlePlusRw);
		
		return socialRewardLabels;
	}

    public string GetActivePanelName() {
        if (IsPanelNews()) return "News";

        if (IsPanelPause()) return "Pause";

        if (IsPanelSaveMe()) return "SaveMe";

        if (IsPanelPlay()) return "Gameplay";

        if (IsPanelDialog()) return "BuyDialog";

        if (IsPanelWait()) return "Waiting";

        if (IsPanelInfoRecord()) return "NewRecord";

        if (IsPanelReward()) return "Reward";

        if (IsPanelScore()) return "Score";

        if (IsPanelCar()) return "PlayerCars";

        if (IsPanelSkin()) return "PlayerSkins";

        if (IsPanelUpgrades()) return "PlayerUpgrades";

        if (IsPanelCoins()) return "ShopCoinsPacks";

        if (IsPanelOptions()) return "Options";

        if (IsPanelMissionGP()) return "ScoreMultiplierMissions";

        if (IsPanelMissionDaily()) return "DailyMission";

        if (IsPanelMissionCollect()) return "WeeklyMissions";

        if (IsPanelInfoMission()) return "MissionComplete";

        if (IsPanelConsumibles()) return "GameplayConsumables";

        if (IsPanelBuyConsum()) return "ShopConsumables";

        if (IsPanelBuyBoxInfo()) return "BoxInfoRewards";

        if (IsPanelBuyBox()) return "ShopBox";

        if (IsPanelBills()) return "ShopBillsPacks";

        if (IsPanelIni()) return "HomeScreen";
        else return "Unknown";
    }

    public bool PlayerIsOnPremiunScreen() {
        return IsPanelReward() || IsPanelShop();
    }

    public void OnTutorialFinished() {
        DisableTutorial();
        EnableGo();
        pauseBtt.gameObject.SetActive(true);
        EnablePauseBtt();
    }

    /**
     * Classes and enums
     */
    [Serializable] public class MultiplierIconName {
        public string multiplierIconName;
        public int multiplierValue;
    }

    public class PowerUpAnchor {
        public UIRect.AnchorPoint topAnchor;
        public UIRect.AnchorPoint bottomAnchor;

        public PowerUpAnchor(UIRect.AnchorPoint topAnchor, UIRect.AnchorPoint bottomAnchor) {
            this.topAnchor = topAnchor;
            this.bottomAnchor = bottomAnchor;
        }
    }

    public enum RewardType {Box, Collect, DailyMission};

    public delegate void LoadScreenDisappearedEventHandler();
}
