/*
 * Each time the object is enabled and the shop exists, fills the amount labels with "x" plus each
 * item count from the pack named by packId.
 */
using UnityEngine;
using Purchases;

public class SetPackAmounts : MonoBehaviour
{
	[SerializeField]
	private string packId;
	
	[SerializeField]
	private UILabel impulses;

	[SerializeField]
	private UILabel multipliers;

	[SerializeField]
	private UILabel shields;

	[SerializeField]
	private UILabel bucks;

	[SerializeField]
	private UILabel coins;

	void OnEnable ()
	{
		if (ShopCharacter.Instance != null)
		{
			Pack pack = ShopCharacter.Instance.GetPackWithId(packId);
			setAmountsOf(pack);
		}
	}

	void setAmountsOf (Pack pack)
	{
		setAmountOn(impulses, pack.ImpulsesAmount);
		setAmountOn(multipliers, pack.MultipliersAmount);
		setAmountOn(shields, pack.ShieldsAmount);
		setAmountOn(bucks, pack.BucksAmount);
		setAmountOn(coins, pack.CoinsAmount);
	}

	void setAmountOn (UILabel amountLabel, int itemAmount)
	{
		// Unassigned labels are skipped, so a prefab can show only some kinds of item.
		if (amountLabel != null)
			amountLabel.text = "x" + itemAmount;
	}
}
