using System;
using System.Collections.Generic;

public class IncentiveManager
{
	private static IncentiveManager instance;

	public static IncentiveManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new IncentiveManager();
			}
			return instance;
		}
	}

	public List<Incentive> Incentives { get; private set; }

	public IncentiveManager()
	{
		Incentives = new List<Incentive>();
	}

	/// <summary>
	/// Replaces the incentives with the config's list of Key, Trigger and DelayMinutes entries.
	/// </summary>
	public void ParseIncentives(List<object> incentivesData)
	{
		Incentives = new List<Incentive>();
		foreach (Dictionary<string, object> incentiveData in incentivesData)
		{
			Incentives.Add(new Incentive
			{
				Key = incentiveData["Key"] as string,
				Trigger = incentiveData["Trigger"] as string,
				DelayMinutes = Convert.ToSingle(incentiveData["DelayMinutes"])
			});
		}
	}

	/// <summary>
	/// Schedules each notification of the trigger by storing its time in the user's dates under
	/// "Notification_" + key; firing again moves the time on.
	/// </summary>
	public void ScheduleTriggeredNotifications<TTrigger, TParams>(TParams triggerParams) where TParams : TriggerParams
	{
		foreach (Incentive incentive in Incentives.FindAll(candidate => candidate.Trigger == typeof(TTrigger).Name))
		{
			UserManager.Instance.User.Dates["Notification_" + incentive.Key] = DateTime.UtcNow.AddMinutes(incentive.DelayMinutes);
		}
	}
}
