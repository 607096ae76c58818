/*
 * Drives the vehicle upgrade panel. For nitro, shield and score multiplier, it builds a row of
 * level sprites sized to the shop's maximum level and colours them for the selected vehicle. It
 * also sets each buy button to a price or to the max-level text. Selecting an unlocked vehicle
 * slides the panel forward, and selecting a locked one reverses it. An unlock event received while
 * the component is enabled plays it forward for the current selection. Buy methods ask
 * ShopCharacter to upgrade and, on success, recolour a sprite and refresh the buttons.
 */
using UnityEngine;

namespace UI {
	public class UpgradesController : MonoBehaviour {
		public Color unreachebleLevelColor;
		public Color lockedLevelColor;
		public Color unlockedLevelColor;

		public UISprite spriteLevelPrefab;
		public float spriteSize;
		public UIWidget nitroLevelsContainer;
		public UIWidget shieldLevelsContainer;
		public UIWidget multiplierLevelsContainer;

		private UISprite[] nitroLevels;
		private UISprite[] shieldLevels;
		private UISprite[] multiplierLevels;

		public BuyButtonGuiReferences buyNitroUpgradeReferences;
		public BuyButtonGuiReferences buyShieldUpgradeReferences;
		public BuyButtonGuiReferences buyMultiplierUpgradeReferences;
		public string maxLevelPriceText;
		public TweenPosition upgradesTweener;

		/// <summary>
		/// Null until the first selection event. onVehicleUnlocked checks for null, but the Buy
		/// methods read it directly.
		/// </summary>
		private ShopCharacter.CharacterData selectedVehicleInfo;

		private void Start() {
			GetComponent<VehicleSelectorOnCircularScroll>().OnVehicleSelected += onVehicleSelected;
			// Arrays use the shop-wide maximum levels. A vehicle whose own maximum is lower shows
			// the extra sprites in the unreachable colour.
			nitroLevels = new UISprite[ShopCharacter.Instance.NitroMaxLevel];
			shieldLevels = new UISprite[ShopCharacter.Instance.ShieldMaxLevel];
			multiplierLevels = new UISprite[ShopCharacter.Instance.MultiplierMaxLevel];
			initLevels(ShopCharacter.Instance.NitroMaxLevel, nitroLevels, nitroLevelsContainer);
			initLevels(ShopCharacter.Instance.ShieldMaxLevel, shieldLevels, shieldLevelsContainer);
			initLevels(ShopCharacter.Instance.MultiplierMaxLevel, multiplierLevels, multiplierLevelsContainer);
		}

		private void initLevels(int maxLevel, UISprite[] levels, UIWidget levelsContainer) {
			// Splits the width into sprites of spriteSize units with one-unit gaps. Example:
			// maxLevel 3 and spriteSize 2 give 1/10. The sprites span 0.1–0.3, 0.4–0.6 and
			// 0.7–0.9, with 0.1 gaps at both ends.
			var anchorsSpace = 1.0f / ((maxLevel * spriteSize) + maxLevel + 1.0f);
			for (int i = 0; i < maxLevel; i++) {
				levels[i] = Instantiate(spriteLevelPrefab);
				levels[i].transform.parent = levelsContainer.transform;
				levels[i].leftAnchor.Set(levelsContainer.transform,
										anchorsSpace * (i + 1) + anchorsSpace * spriteSize * i, 0.0f);
				levels[i].rightAnchor.Set(levelsContainer.transform,
										anchorsSpace * (i + 1) + anchorsSpace * spriteSize * (i + 1), 0.0f);
				// Spans the container's height, inset 6 from the top and 4 from the bottom.
				levels[i].topAnchor.Set(levelsContainer.transform, 1.0f, -6.0f);
				levels[i].bottomAnchor.Set(levelsContainer.transform, 0.0f, 4.0f);
				// Assigning parent keeps the world transform, so the local scale is set back to
				// one.
				levels[i].transform.localScale = Vector3.one;
			}
		}

		private void OnEnable() {
			ShopCharacter.Instance.OnVehicleUnlocked += onVehicleUnlocked;
		}

		private void OnDisable() {
			ShopCharacter.Instance.OnVehicleUnlocked -= onVehicleUnlocked;
		}

		private void onVehicleSelected(ShopCharacter.CharacterData vehicleInfo) {
			selectedVehicleInfo = vehicleInfo;
			setUpgradeLevels(vehicleInfo);
			// Button prices are refreshed only for unlocked vehicles; a locked vehicle leaves the
			// buttons as they were.
			if (vehicleInfo.isUnLock) {
				upgradesTweener.PlayForward();
				updateBuyUpgradeButtons(vehicleInfo);
			} else {
				upgradesTweener.PlayReverse();
			}
		}

		private void setUpgradeLevels(ShopCharacter.CharacterData vehicleInfo) {
			setUpgradeLevels(nitroLevels, vehicleInfo.nitroLevel, vehicleInfo.nitroMaxLevel);
			setUpgradeLevels(shieldLevels, vehicleInfo.shieldLevel, vehicleInfo.shieldMaxLevel);
			setUpgradeLevels(multiplierLevels, vehicleInfo.multScoreLevel, vehicleInfo.scoreMultiplierMaxLevel);
		}

		/// <summary>
		/// Example: current 2, maximum 4 and five sprites give sprites 0–1 unlocked, 2–3 locked and
		/// 4 unreachable.
		/// </summary>
		private void setUpgradeLevels(UISprite[] levels, int currentLevel, int maximumLevel) {
			for (int i = 0; i < levels.Length; i++) {
				if (i < currentLevel) {
					levels[i].color = unlockedLevelColor;
				} else if (i < maximumLevel) {
					levels[i].color = lockedLevelColor;
				} else {
					levels[i].color = unreachebleLevelColor;
				}
			}
		}

		private void updateBuyUpgradeButtons(ShopCharacter.CharacterData vehicleInfo) {
			if (vehicleInfo.nitroLevel < vehicleInfo.nitroMaxLevel) {
				// The current level indexes the price table, so level 2 shows the price stored at
				// index 2, the next level's price.
				buyNitroUpgradeReferences.SetPrice(ShopCharacter.Instance.nitroLevels[vehicleInfo.nitroLevel]);
			} else {
				buyNitroUpgradeReferences.DisableButton(maxLevelPriceText);
			}

			if (vehicleInfo.shieldLevel < vehicleInfo.shieldMaxLevel) {
				buyShieldUpgradeReferences.SetPrice(ShopCharacter.Instance.shieldLevels[vehicleInfo.shieldLevel]);
			} else {
				buyShieldUpgradeReferences.DisableButton(maxLevelPriceText);
			}

			if (vehicleInfo.multScoreLevel < vehicleInfo.scoreMultiplierMaxLevel) {
				buyMultiplierUpgradeReferences
					.SetPrice(ShopCharacter.Instance.multScoreLevels[vehicleInfo.multScoreLevel]);
			} else {
				buyMultiplierUpgradeReferences.DisableButton(maxLevelPriceText);
			}
		}

		public void BuyNitroUpgrade() {
			if (ShopCharacter.Instance.UpgradeNitro(
				ShopCharacter.Instance.GetVehicleIndex(selectedVehicleInfo.analyticsId))) {
				// The index comes from nitroLevel as read after the upgrade call returns.
				nitroLevels[selectedVehicleInfo.nitroLevel - 1].color = unlockedLevelColor;
				updateBuyUpgradeButtons(selectedVehicleInfo);
			}
		}

		public void BuyShieldUpgrade() {
			if (ShopCharacter.Instance.UpgradeShield(
				ShopCharacter.Instance.GetVehicleIndex(selectedVehicleInfo.analyticsId))) {
				shieldLevels[selectedVehicleInfo.shieldLevel - 1].color = unlockedLevelColor;
				updateBuyUpgradeButtons(selectedVehicleInfo);
			}
		}

		public void BuyMultiplierUpgrade() {
			if (ShopCharacter.Instance.UpgradeMultScore(
				ShopCharacter.Instance.GetVehicleIndex(selectedVehicleInfo.analyticsId))) {
				multiplierLevels[selectedVehicleInfo.multScoreLevel - 1].color = unlockedLevelColor;
				updateBuyUpgradeButtons(selectedVehicleInfo);
			}
		}

		private void onVehicleUnlocked() {
			// No vehicle selected yet means there is nothing to show.
			if (selectedVehicleInfo != null) {
				upgradesTweener.PlayForward();
				setUpgradeLevels(selectedVehicleInfo);
				updateBuyUpgradeButtons(selectedVehicleInfo);
			}
		}
	}
}
