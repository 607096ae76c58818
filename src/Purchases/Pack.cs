/*
 * Serializable description of a store pack and what buying, restoring or refunding it does to the
 * player's data. OnPackBought grants the listed or all vehicles and characters plus impulse,
 * shield, multiplier, coin and bucks amounts through ShopCharacter, logs a real-money purchase,
 * and saves the pack as unlocked in GameData under GameDataId; restoring does the same without the
 * analytics event. InitUnlock silently re-applies a non-consumable pack's unlocks at start from
 * that saved flag, while OnRefund takes back unlocks the player doesn't own by other means and
 * clears the flag.
 */
using System;
using UnityEngine;

namespace Purchases
{
	[System.Serializable]
	public class Pack
	{
		[SerializeField]
		private string id;
		[SerializeField]
		private bool isConsumable;
		[SerializeField]
		private string analyticsName;
		/// <summary>
		/// Key of the saved unlocked flag; null or empty means the pack is never recorded in
		/// GameData, so InitUnlock does nothing for it.
		/// </summary>
		[SerializeField]
		private string gameDataId;
		[SerializeField]
		private string analyticsAffiliation;

		/// <summary>
		/// Read only when unlockAllVehicles is false; likewise characterIds only when
		/// unlockAllCharacters is false.
		/// </summary>
		[SerializeField]
		private string[] vehicleIds;
		[SerializeField]
		private bool unlockAllVehicles;

		[SerializeField]
		private string[] characterIds;
		[SerializeField]
		private bool unlockAllCharacters;

		/// <summary>
		/// These amounts are granted on purchase or restore only; InitUnlock never adds them and
		/// OnRefund never takes them back.
		/// </summary>
		[SerializeField]
		private int impulsesAmount;
		[SerializeField]
		private int shieldsAmount;
		[SerializeField]
		private int multipliersAmount;
		[SerializeField]
		private int coinsAmount;
		[SerializeField]
		private int bucksAmount;

		public string Id { get { return this.id; } }
		public bool IsConsumable { get { return this.isConsumable; } }
		public string GameDataId { get { return this.gameDataId; } }
		public int ImpulsesAmount { get { return this.impulsesAmount; } }
		public int ShieldsAmount { get { return this.shieldsAmount; } }
		public int MultipliersAmount { get { return this.multipliersAmount; } }
		public int CoinsAmount { get { return this.coinsAmount; } }
		public int BucksAmount { get { return this.bucksAmount; } }
		public string[] UnlockableCharactersId { get { return this.characterIds; } }
		public string[] UnlockableVehiclesId { get { return this.vehicleIds; } }

		public void OnPackBought(bool logAnalytics = true)
		{
			// A non-consumable pack whose items are all owned already skips every grant and the
			// analytics log, so restoring it again doesn't hand out its amounts twice; a
			// consumable pack always grants.
			if (!this.packAlreadyUnlocked())
			{
				this.unlockVehicles();
				this.unlockCharacters();

				ShopCharacter.Instance.AddImpulses(this.impulsesAmount);
				ShopCharacter.Instance.AddShields(this.shieldsAmount);
				ShopCharacter.Instance.AddFullMultiplys(this.multipliersAmount);
				ShopCharacter.Instance.AddCoins(this.coinsAmount, this.analyticsName);
				ShopCharacter.Instance.AddBills(this.bucksAmount, this.analyticsName);

				if (logAnalytics)
					AlleTro.Bridge.logRealMoneyPurchase(this.analyticsName, 1, this.analyticsAffiliation, AlleTro.Bridge.getProductLocalizedPrice(this.Id));
			}

			//se estiver na lista de SecretPackeUnlocked (usada para muy specific sales in the shop), salva esse estado no game data
			if (!string.IsNullOrEmpty(this.GameDataId))
				GameData.SavePackUnlocked(this.GameDataId, true);
		}

		public void OnPackRestored()
		{
			this.OnPackBought(false);
		}

		public void InitUnlock()
		{
			// Consumables aren't re-applied at start, and passing false for playSound keeps the
			// start-up unlocks silent.
			if (!this.IsConsumable && !string.IsNullOrEmpty(this.GameDataId))
			{
				if (GameData.IsPackUnlocked(this.GameDataId))
				{
					this.unlockVehicles(false);
					this.unlockCharacters(false);
				}
			}
		}

		public void OnRefund()
		{
			this.refundVehicles();
			this.refundCharacters();

			//se estiver na lista de SecretPackeUnlocked (usada para muy specific sales in the shop), salva esse estado no game data
			if (!string.IsNullOrEmpty(this.GameDataId))
				GameData.SavePackUnlocked(this.GameDataId, false);
		}

		void unlockVehicles(bool playSound = true)
		{
			if (this.unlockAllVehicles)
				ShopCharacter.Instance.UnlockAllVehicles(false);
			else
			{
				foreach (var vehicleId in this.UnlockableVehiclesId)
					ShopCharacter.Instance.UnlockVehicle(vehicleId, false, false, false, playSound);
			}
		}

		void unlockCharacters(bool playSound = true)
		{
			if (this.unlockAllCharacters)
				ShopCharacter.Instance.UnlockAllCharacters(false);
			else
			{
				foreach (var charaterId in this.UnlockableCharactersId)
					ShopCharacter.Instance.UnlockCharacter(charaterId, false, false, false, playSound);
			}
		}

		void refundVehicles()
		{
			if (this.unlockAllVehicles)
				refundAllVehicles();
			else
			{
				foreach (var vehicleId in this.UnlockableVehiclesId)
				{
					int vehicleIndex = ShopCharacter.Instance.GetVehicleIndex(vehicleId);

					// A vehicle is kept when GameData holds its own unlock or the AllPlayers or
					// AllPlayersShop pack flag is set; otherwise RefundCar takes it back.
					if ((!GameData.LoadUnlockCar(vehicleIndex) && !GameData.IsPackUnlocked("AllPlayers") && !GameData.IsPackUnlocked("AllPlayersShop")))
						ShopCharacter.Instance.RefundCar(vehicleIndex);
				}
			}
		}

		/// <summary>
		/// Unlike the per-id refund, this checks only each vehicle's own saved unlock, not the
		/// all-vehicle pack flags.
		/// </summary>
		void refundAllVehicles()
		{
			for (int i = 0; i < ShopCharacter.Instance.players.Length; i++)
			{
				if (!GameData.LoadUnlockCar(i))
					ShopCharacter.Instance.RefundCar(i);
			}
		}

		void refundCharacters()
		{
			if (this.unlockAllCharacters)
				this.refundAllCharacters();
			else
			{
				foreach (var characterId in this.UnlockableCharactersId)
				{
					int characterIndex = ShopCharacter.Instance.GetCharacterIndex(characterId);

					// Same rule as for vehicles, with the AllSkins and AllSkinsShop pack flags
					// keeping a character.
					if ((!GameData.LoadUnlockSkin(characterIndex) && !GameData.IsPackUnlocked("AllSkins") && !GameData.IsPackUnlocked("AllSkinsShop")))
						ShopCharacter.Instance.RefundSkin(characterIndex);
				}
			}
		}

		void refundAllCharacters()
		{
			for (int i = 0; i < ShopCharacter.Instance.skins.Length; i++)
			{
				if (!GameData.LoadUnlockSkin(i))
					ShopCharacter.Instance.RefundSkin(i);
			}
		}

		/// <summary>
		/// Consumables never count as owned. Otherwise the pack is owned only when every character
		/// and vehicle it grants is unlocked; with empty id lists and neither all-flag set, the
		/// loops find nothing and it counts as owned.
		/// </summary>
		private bool packAlreadyUnlocked()
		{
			if (this.IsConsumable)
				return false;

			if (this.unlockAllCharacters)
			{
				if (!ShopCharacter.Instance.AllSkinsUnlocked())
					return false;
			}
			else
			{
				foreach (var charaterId in this.UnlockableCharactersId)
				{
					if (!ShopCharacter.Instance.GetCharacterById(charaterId).isUnLock)
						return false;
				}
			}

			if (this.unlockAllVehicles)
			{
				if (!ShopCharacter.Instance.AllPlayersUnlocked())
					return false;
			}
			else
			{
				foreach (var vehicleId in this.UnlockableVehiclesId)
				{
					if (!ShopCharacter.Instance.GetVehicleById(vehicleId).isUnLock)
						return false;
				}
			}

			return true;
		}
	}
}
