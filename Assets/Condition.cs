using System;
using System.Collections.Generic;
using System.Globalization;
using Engine;
using UnityEngine;

/// <summary>
/// A bound on one of the user's values, read from the config as
/// {"Key": "Level", "Min": 5, "Max": 10}; Min and Max are inclusive and either may be left out.
/// Key is "Level" (the user's level), "Payer" (1 for a payer, else 0) or else the name of a user
/// resource.
/// </summary>
public class Condition
{
	public string Key { get; set; }
	public double? Min { get; set; }
	public double? Max { get; set; }

	/// <summary>
	/// The conditions in the config's list (null reads as none). An entry without a Key is logged,
	/// naming source, and skipped.
	/// </summary>
	public static List<Condition> ParseConditions(List<object> conditionsData, string source)
	{
		var conditions = new List<Condition>();
		if (conditionsData == null)
		{
			return conditions;
		}
		foreach (object entry in conditionsData)
		{
			var data = entry as Dictionary<string, object>;
			if (data == null || !data.ContainsKey("Key"))
			{
				Debug.LogError("config.txt: a condition without a Key was skipped. " + source);
				continue;
			}
			conditions.Add(new Condition
			{
				Key = Convert.ToString(data["Key"], CultureInfo.InvariantCulture),
				Min = data.ContainsKey("Min") ? Convert.ToDouble(data["Min"], CultureInfo.InvariantCulture) : (double?)null,
				Max = data.ContainsKey("Max") ? Convert.ToDouble(data["Max"], CultureInfo.InvariantCulture) : (double?)null,
			});
		}
		return conditions;
	}

	/// <summary>
	/// Whether every condition holds for the current user; true for none.
	/// </summary>
	public static bool AreConditionsValid(List<Condition> conditions)
	{
		return conditions == null || conditions.TrueForAll(c => c.IsValid(UserManager.Instance.User));
	}

	public bool IsValid(User user)
	{
		double value = GetValue(user);
		return (Min == null || value >= Min.Value) && (Max == null || value <= Max.Value);
	}

	private double GetValue(User user)
	{
		if (Key == "Level")
		{
			return user.Level != null ? user.Level.LevelNum : 0;
		}
		if (Key == "Payer")
		{
			return user.Stats.PayerStatus ? 1 : 0;
		}
		Resource resource;
		return user.Resources.TryGetValue(Key, out resource) ? resource.Count : 0;
	}
}
