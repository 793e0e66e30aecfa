using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Analytics. There is no analytics service: the events are kept in memory and written to the
/// log.
/// </summary>
public class StatsManager
{
	public class LoggedEvent
	{
		public string Name { get; set; }
		public Dictionary<string, object> Data { get; set; }
	}

	private static StatsManager instance;

	public static StatsManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new StatsManager();
			}
			return instance;
		}
	}

	public StatsManager()
	{
		Events = new List<LoggedEvent>();
		HeartbeatData = new Dictionary<string, Dictionary<string, double>>();
	}

	public List<LoggedEvent> Events { get; private set; }

	/// <summary>
	/// Session totals for the periodic heartbeat, by category and then by source.
	/// </summary>
	public Dictionary<string, Dictionary<string, double>> HeartbeatData { get; private set; }

	/// <summary>
	/// Logs an event. withUserState adds the user's credits and level (userCredits, userLevel); a
	/// nonzero value is recorded as "value"; once logs the event only the first time in the
	/// session.
	/// </summary>
	public void LogEvent(string name, Dictionary<string, object> data, bool withUserState = true, int value = 0, bool once = false)
	{
		if (once && Events.Exists(e => e.Name == name))
		{
			return;
		}

		var eventData = new Dictionary<string, object>(data ?? new Dictionary<string, object>());
		if (withUserState && UserManager.Instance.User != null)
		{
			eventData["userCredits"] = UserManager.Instance.User.Credits;
			if (UserManager.Instance.User.Level != null)
			{
				eventData["userLevel"] = UserManager.Instance.User.Level.LevelNum;
			}
		}
		if (value != 0)
		{
			eventData["value"] = value;
		}

		Events.Add(new LoggedEvent { Name = name, Data = eventData });
		Debug.Log("Stats: " + name + " {" + string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value)) + "}");
	}

	public void QuickEvent(string name)
	{
		LogEvent(name, new Dictionary<string, object>());
	}

	public void AppendHeartbeatStatsData(string category, string source, double amount)
	{
		Engine.UserStats.Add(HeartbeatData, category, source, amount);
	}

	public void TrackPurchaseVerification(string sku, double credits, int priceCents, double vipPoints, PurchaseVerificationResult result, PurchaseAttempt attempt)
	{
		LogEvent("purchaseVerification", new Dictionary<string, object>
		{
			{ "sku", sku },
			{ "credits", credits },
			{ "price", priceCents },
			{ "vipPoints", vipPoints },
			{ "result", result.ToString() },
			{ "source", attempt.Source },
			{ "detail", attempt.Detail }
		}, false);
	}
}
