using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Engine;
using UnityEngine;

/// <summary>
/// The challenges from the config and the user's progress in them. Progress, redemption and the
/// seen flags are kept on the user as resources and flags; a daily (repeatable) challenge keeps
/// them per UTC day.
/// </summary>
public class ChallengeManager
{
	private const string CreditsResource = "Credits";

	private static ChallengeManager instance;

	public static ChallengeManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new ChallengeManager();
			}
			return instance;
		}
	}

	private List<Challenge> m_challenges = new List<Challenge>();

	/// <summary>
	/// The dialog InitChallengeDialog made last.
	/// </summary>
	public ChallengeDialog CurrentChallengeDialog { get; private set; }

	/// <summary>
	/// The first challenge that is not daily and not yet redeemed, or null.
	/// </summary>
	public Challenge ActiveChallenge
	{
		get
		{
			User user = UserManager.Instance.User;
			return m_challenges.FirstOrDefault(c => !c.Repeatable && !FetchOrCreateUserData(user, c).Redeemed);
		}
	}

	/// <summary>
	/// Replaces the challenges with the config's list. Each entry has Key and Goal, Target and
	/// Reward, and optional Repeatable and Machine; a bad entry is logged and skipped.
	/// </summary>
	public void ParseChallenges(List<object> challengesData)
	{
		m_challenges = new List<Challenge>();
		foreach (object entry in challengesData)
		{
			try
			{
				var data = (Dictionary<string, object>)entry;
				m_challenges.Add(new Challenge
				{
					Key = (string)data["Key"],
					Goal = (string)data["Goal"],
					Target = Convert.ToDouble(data["Target"], CultureInfo.InvariantCulture),
					Reward = Convert.ToDouble(data["Reward"], CultureInfo.InvariantCulture),
					Repeatable = data.ContainsKey("Repeatable") && Convert.ToBoolean(data["Repeatable"], CultureInfo.InvariantCulture),
					Machine = data.ContainsKey("Machine") ? (string)data["Machine"] : string.Empty,
				});
			}
			catch (Exception e)
			{
				Debug.LogError("Bad challenge entry in config.txt: " + e.Message);
			}
		}
	}

	public IEnumerable<Challenge> GetChallenges()
	{
		return m_challenges;
	}

	/// <summary>
	/// The user's standing in the challenge; a challenge not yet started reads as no progress.
	/// </summary>
	public ChallengeUserData FetchOrCreateUserData(User user, Challenge challenge)
	{
		string key = UserKey(challenge);
		double progress = user.GetResource(key + "_Progress").Count;
		return new ChallengeUserData
		{
			Progress = progress,
			Completed = progress >= challenge.Target,
			Redeemed = user.HasFlag(key + "_Redeemed"),
		};
	}

	public bool IsCompleted(Challenge challenge)
	{
		return FetchOrCreateUserData(UserManager.Instance.User, challenge).Completed;
	}

	/// <summary>
	/// Whether today's daily challenges have all been completed and celebrated.
	/// </summary>
	public bool IsDailyChallengesCompleted(User user)
	{
		return user.HasFlag("DailyChallengesCompleted_" + Today());
	}

	/// <summary>
	/// Counts the spin toward the active challenge and the daily ones that it applies to: one
	/// spin, and the credits it won.
	/// </summary>
	public void OnSpinResult(Spin spin, SlotConfig config, UILogic ui)
	{
		User user = UserManager.Instance.User;
		double won = spin.AllWinnings().Where(r => r.Name == CreditsResource).Sum(r => r.Count);
		foreach (Challenge challenge in CountingChallenges())
		{
			if (!string.IsNullOrEmpty(challenge.Machine) && (config == null || challenge.Machine != config.Name))
			{
				continue;
			}
			if (challenge.Goal == Challenge.SpinsGoal)
			{
				AddProgress(user, challenge, 1);
			}
			else if (challenge.Goal == Challenge.WinsGoal)
			{
				AddProgress(user, challenge, won);
			}
		}
		RefreshChallengeUI(ui);
	}

	/// <summary>
	/// Counts a purchase toward the purchase challenges. With showDialog, a challenge that the
	/// purchase completes is celebrated at once.
	/// </summary>
	public void UpdatePurchaseChallenge(UILogic ui, User user, bool showDialog)
	{
		foreach (Challenge challenge in CountingChallenges().Where(c => c.Goal == Challenge.PurchasesGoal))
		{
			bool wasCompleted = FetchOrCreateUserData(user, challenge).Completed;
			AddProgress(user, challenge, 1);
			if (showDialog && ui != null && !wasCompleted && FetchOrCreateUserData(user, challenge).Completed)
			{
				InitChallengeDialog(ui, challenge, "purchase", null, false);
			}
		}
		RefreshChallengeUI(ui);
	}

	/// <summary>
	/// Shows the challenge's dialog through the UI's DialogManager (at once when immediate): the
	/// completion when it is completed, else its introduction, which marks it seen. A null
	/// challenge celebrates today's daily challenges. Closing a completion redeems its reward;
	/// onClosed then runs.
	/// </summary>
	public void InitChallengeDialog(UILogic ui, Challenge challenge, string source, Action onClosed, bool immediate)
	{
		ChallengeDialog dialog = ui.DialogManager.CreateDialog<ChallengeDialog>("ChallengeDialog");
		if (dialog == null)
		{
			return;
		}
		User user = UserManager.Instance.User;
		string shown;
		if (challenge == null)
		{
			shown = "daily";
			dialog.Init("Daily Challenges Complete!", "You completed today's challenges.");
			dialog.OnDialogClosed += () => user.SetFlag("DailyChallengesCompleted_" + Today());
		}
		else if (FetchOrCreateUserData(user, challenge).Completed)
		{
			shown = "completion";
			dialog.Init("Challenge Complete!", challenge.Description + ": " + Util.CreditFormat(challenge.Reward) + " credits");
			dialog.OnDialogClosed += () => Redeem(user, challenge);
		}
		else
		{
			shown = "introduction";
			dialog.Init("New Challenge!", challenge.Description + " to win " + Util.CreditFormat(challenge.Reward) + " credits");
			user.SetFlag("ChallengeDialogSeen_" + challenge.Key);
		}
		if (onClosed != null)
		{
			dialog.OnDialogClosed += onClosed;
		}
		CurrentChallengeDialog = dialog;
		ui.DialogManager.Queue(dialog, immediate);

		StatsManager.Instance.LogEvent("challengeDialogView", new Dictionary<string, object>
		{
			{ "challenge", challenge != null ? challenge.Key : "daily" },
			{ "dialog", shown },
			{ "source", source },
		});
	}

	// The active challenge and every daily one, none of them redeemed yet.
	private IEnumerable<Challenge> CountingChallenges()
	{
		Challenge active = ActiveChallenge;
		User user = UserManager.Instance.User;
		return m_challenges.Where(c => (c == active || c.Repeatable) && !FetchOrCreateUserData(user, c).Redeemed).ToList();
	}

	private void AddProgress(User user, Challenge challenge, double amount)
	{
		user.GetResource(UserKey(challenge) + "_Progress").Count += amount;
	}

	// Grants the reward once.
	private void Redeem(User user, Challenge challenge)
	{
		string redeemed = UserKey(challenge) + "_Redeemed";
		if (user.HasFlag(redeemed))
		{
			return;
		}
		user.SetFlag(redeemed);
		user.Credits += challenge.Reward;
		user.Stats.TrackGenericInflow("challenge", CreditsResource, challenge.Reward);
	}

	private static void RefreshChallengeUI(UILogic ui)
	{
		if (ui != null && ui.CurrentSlotMachineUI != null)
		{
			ui.CurrentSlotMachineUI.UpdateChallengeUI();
		}
	}

	// A daily challenge's keys carry the day, so that its progress starts again each day.
	private static string UserKey(Challenge challenge)
	{
		return "Challenge_" + challenge.Key + (challenge.Repeatable ? "_" + Today() : string.Empty);
	}

	private static string Today()
	{
		return DateTime.UtcNow.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
	}
}
