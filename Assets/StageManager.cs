using System;
using System.Collections.Generic;
using System.Linq;

public class StageManager
{
	private static StageManager instance;

	public static StageManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new StageManager();
			}
			return instance;
		}
	}

	public List<Stage> Stages { get; private set; }

	public StageManager()
	{
		Stages = new List<Stage>();
	}

	/// <summary>
	/// Replaces the stages with the config's list; each entry has an ID and optional Conditions.
	/// </summary>
	public void ParseStages(List<object> stagesData)
	{
		Stages = new List<Stage>();
		foreach (Dictionary<string, object> stageData in stagesData)
		{
			Stages.Add(new Stage
			{
				ID = Convert.ToInt32(stageData["ID"]),
				Conditions = stageData.ContainsKey("Conditions") ? Condition.ParseConditions(stageData["Conditions"] as List<object>, "in stage " + stageData["ID"]) : new List<Condition>()
			});
		}
	}

	/// <summary>
	/// The furthest stage whose conditions all hold, or null when the user is in none.
	/// </summary>
	public Stage GetActiveStage()
	{
		return Stages.Where(stage => Condition.AreConditionsValid(stage.Conditions)).OrderByDescending(stage => stage.ID).FirstOrDefault();
	}
}
