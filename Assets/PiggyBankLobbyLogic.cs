using UnityEngine;

/// <summary>
/// The lobby's piggy bank: which piggy bank is current, and the money saved in it.
/// </summary>
public class PiggyBankLobbyLogic : MonoBehaviour
{
	public tk2dTextMesh PiggyBankName;
	public tk2dTextMesh AmountText;
	// Shown while the piggy bank holds money.
	public GameObject CoinStack;

	// Hidden when there is no current piggy bank.
	public void UpdateCurrentPiggyBank()
	{
		var piggyBank = PiggyBankManager.Instance.GetCurrentPiggyBank();
		if (PiggyBankName != null)
		{
			PiggyBankName.gameObject.SetActive(piggyBank != null);
			if (piggyBank != null)
			{
				PiggyBankName.text = piggyBank.Name;
			}
		}
	}

	public void UpdateCoinStack()
	{
		double money = UserManager.Instance.User.MoneyInThePiggyBank;
		if (AmountText != null)
		{
			AmountText.text = Astro.Util.CreditFormat(money);
		}
		if (CoinStack != null)
		{
			CoinStack.SetActive(money > 0);
		}
	}
}
