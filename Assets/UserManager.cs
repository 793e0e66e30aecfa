using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Engine;
using UnityEngine;

/// <summary>
/// Holds the current user: loading and saving it (as JSON in PlayerPrefs), experiments, bets and
/// purchase trust.
/// </summary>
public class UserManager
{
	public const string USER_PREFS_KEY = "User";
	private const string INVALID_PURCHASE_FLAG = "InvalidPurchase";

	/// <summary>
	/// The user's save format, also used for the config's starting user: the writable properties,
	/// enums by name.
	/// </summary>
	public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
	{
		IgnoreReadOnlyProperties = true,
		Converters = { new JsonStringEnumConverter() }
	};

	private static UserManager instance;

	private readonly Queue<Action> m_delayedActions = new Queue<Action>();
	private bool m_savePending;

	public static UserManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new UserManager();
			}
			return instance;
		}
	}

	/// <summary>
	/// Null until LoadOrCreateUser.
	/// </summary>
	public User User { get; private set; }

	/// <summary>
	/// Loads the saved user, or creates one from the config's starting user when none is saved,
	/// and gives it the loaded bundle config.
	/// </summary>
	public User LoadOrCreateUser()
	{
		User user = null;
		string saved = PlayerPrefs.GetString(USER_PREFS_KEY, null);
		if (!string.IsNullOrEmpty(saved))
		{
			try
			{
				user = JsonSerializer.Deserialize<User>(saved, JsonOptions);
			}
			catch (JsonException e)
			{
				Debug.LogError("The saved user could not be read, so a new user starts: " + e.Message);
			}
		}

		if (user == null)
		{
			user = string.IsNullOrEmpty(RemoteConfig.StartingUser) ? new User() : JsonSerializer.Deserialize<User>(RemoteConfig.StartingUser, JsonOptions);
		}

		user.LastBundleConfig = RemoteConfig.BundleConfig ?? new BundleConfig();
		User = user;
		m_delayedActions.Clear();
		m_savePending = false;
		return user;
	}

	/// <summary>
	/// Writes the user now, or with immediate false at the next CheckAndRunDelayedActions.
	/// </summary>
	public void Save(bool immediate)
	{
		if (immediate)
		{
			Write();
		}
		else if (!m_savePending)
		{
			m_savePending = true;
			AddDelayedAction(Write);
		}
	}

	/// <summary>
	/// The variant the server assigned, else the config's, else 0.
	/// </summary>
	public int GetExperiment(string name)
	{
		int variant = Astro.NetworkConfig.Experiments.GetVariant(name);
		if (variant != 0)
		{
			return variant;
		}
		return RemoteConfig.Experiments.TryGetValue(name, out variant) ? variant : 0;
	}

	public DDEconStatus GetDDEconStatus()
	{
		return GetExperiment("DDEcon") != 0 ? DDEconStatus.On : DDEconStatus.Off;
	}

	/// <summary>
	/// Whether a purchase is granted only after its receipt is verified: for users who have sent
	/// an invalid receipt, or under the StrictPurchaseGranting experiment.
	/// </summary>
	public bool StrictPurchaseGranting()
	{
		return User.HasFlag(INVALID_PURCHASE_FLAG) || GetExperiment("StrictPurchaseGranting") != 0;
	}

	public void MarkInvalidPurchase()
	{
		User.SetFlag(INVALID_PURCHASE_FLAG);
		StatsManager.Instance.QuickEvent("invalidPurchase");
		Save(true);
	}

	/// <summary>
	/// After a purchase: a user with a recorded purchase becomes a payer, and the VIP tier is
	/// logged and saved.
	/// </summary>
	public void UpdateVIPData()
	{
		if (User.GetResource("LargestPurchase").Count > 0)
		{
			User.Stats.PayerStatus = true;
		}
		User.VIP.LastSeenTier = VIPUserEx.CalculateVIPTier(User);
		StatsManager.Instance.LogEvent("vipStatus", new Dictionary<string, object>
		{
			{ "tier", VIPUserEx.CalculateVIPTier(User) },
			{ "vipPoints", User.GetResource(VIPUserEx.VIP_POINTS_RESOURCE).Count }
		}, false);
		Save(true);
	}

	/// <summary>
	/// Gifts from the game server can be claimed only while signed in to it.
	/// </summary>
	public bool CanGetGiftFromRocket()
	{
		return Astro.RocketNetwork.AuthenticationState == Astro.RocketNetwork.State.Authenticated;
	}

	/// <summary>
	/// Queues an action for the lobby to run (LobbyLogic.Update calls CheckAndRunDelayedActions).
	/// </summary>
	public void AddDelayedAction(Action action)
	{
		m_delayedActions.Enqueue(action);
	}

	/// <summary>
	/// Runs the queued actions, in order; those queued meanwhile wait for the next call.
	/// </summary>
	public void CheckAndRunDelayedActions()
	{
		int count = m_delayedActions.Count;
		for (int i = 0; i < count; i++)
		{
			m_delayedActions.Dequeue()();
		}
	}

	public void SetBet(double bet)
	{
		User.BetAmount = bet;
	}

	/// <summary>
	/// The user's current bet when the machine offers it at the user's level, else the machine's
	/// lowest bet there, else its MinBet.
	/// </summary>
	public double GetDefaultBet(SlotConfig config)
	{
		List<Bet> bets = Util.GetBets(User.Level != null ? User.Level.LevelNum : 1, config);
		if (bets.Count == 0)
		{
			return config.MinBet;
		}
		Bet current = bets.Find(b => b.BetAmount == User.BetAmount);
		return current != null ? current.BetAmount : bets[0].BetAmount;
	}

	/// <summary>
	/// Shows the symbol's art, upgraded to the user's level of that symbol on the machine
	/// (resource "SymbolLevel_machine_symbol") when the art set has a sprite "art_level".
	/// </summary>
	public void SetUpgradedSymbolAsset(Symbol symbol, tk2dSprite sprite, tk2dSpriteCollectionData artset, string machine)
	{
		string art = string.IsNullOrEmpty(symbol.ArtAsset) ? symbol.Name : symbol.ArtAsset;
		int level = (int)User.GetResource("SymbolLevel_" + machine + "_" + symbol.Name).Count;
		string upgraded = art + "_" + level;
		sprite.SetSprite(artset, level > 0 && artset.GetSpriteIdByName(upgraded, -1) >= 0 ? upgraded : art);
	}

	private void Write()
	{
		m_savePending = false;
		if (User != null)
		{
			PlayerPrefs.SetString(USER_PREFS_KEY, JsonSerializer.Serialize(User, JsonOptions));
		}
	}
}
