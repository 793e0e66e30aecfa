using Engine;
using UnityEngine;

/// <summary>
/// The machine screen's own UI: credits, bet, challenge and progressive jackpot displays.
/// </summary>
public class BaseMachineSpecificUI : MonoBehaviour
{
	public string MachineName;
	public tk2dTextMesh CreditsText;
	public tk2dTextMesh BetText;
	public tk2dTextMesh ChallengeText;
	public GameObject ProgressivePanel;
	public tk2dTextMesh ProgressiveText;
	public GameObject Toaster;
	public tk2dTextMesh ToasterText;
	public float ToasterTime = 3f;

	private double m_bet;

	public double Bet
	{
		get { return m_bet; }
		set
		{
			m_bet = value;
			if (BetText != null)
			{
				BetText.text = Astro.Util.CreditFormat(value);
			}
		}
	}

	/// <summary>
	/// Shows the balance at once: every caller passes rollUp and playSound false.
	/// </summary>
	public void UpdateCredits(double credits, bool rollUp, bool playSound)
	{
		if (CreditsText != null)
		{
			CreditsText.text = Astro.Util.CreditFormat(credits);
		}
	}

	/// <summary>
	/// Shows whether the active challenge is under way or complete; hidden when there is none.
	/// </summary>
	public void UpdateChallengeUI()
	{
		if (ChallengeText == null)
		{
			return;
		}
		var challenge = ChallengeManager.Instance.ActiveChallenge;
		ChallengeText.gameObject.SetActive(challenge != null);
		if (challenge != null)
		{
			ChallengeText.text = ChallengeManager.Instance.IsCompleted(challenge) ? "CHALLENGE COMPLETE!" : "CHALLENGE IN PROGRESS";
		}
	}

	// The bet plays for the progressive jackpot.
	public void ShowGreenProgressiveToaster()
	{
		ShowToaster("YOU QUALIFY FOR THE JACKPOT!", Color.green);
	}

	// The bet is below minBet, so it does not play for the progressive jackpot.
	public void ShowRedProgressiveToaster(double minBet)
	{
		ShowToaster("BET " + Astro.Util.CreditFormat(minBet) + " TO QUALIFY FOR THE JACKPOT", new Color(1f, 0f, 0f));
	}

	private void ShowToaster(string message, Color color)
	{
		if (ToasterText != null)
		{
			ToasterText.text = message;
			ToasterText.color = color;
		}
		if (Toaster != null)
		{
			Toaster.SetActive(true);
			CancelInvoke("HideToaster");
			Invoke("HideToaster", ToasterTime);
		}
	}

	private void HideToaster()
	{
		if (Toaster != null)
		{
			Toaster.SetActive(false);
		}
	}

	/// <summary>
	/// Shows or hides the progressive jackpot panel; shown, it says whether Bet plays for the
	/// machine's jackpot.
	/// </summary>
	public void ModifyProgressiveUI(bool show)
	{
		if (ProgressivePanel != null)
		{
			ProgressivePanel.SetActive(show);
		}
		if (!show || ProgressiveText == null)
		{
			return;
		}
		ProgressiveJackpotConfig config = GameConfig.Instance.GetProgressiveConfigForMachine(MachineName);
		if (config == null || Bet >= config.MinBet)
		{
			ProgressiveText.text = "PLAYING FOR THE JACKPOT";
		}
		else
		{
			ProgressiveText.text = "BET " + Astro.Util.CreditFormat(config.MinBet) + " TO PLAY FOR THE JACKPOT";
		}
	}
}
