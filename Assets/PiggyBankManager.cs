using System.Collections.Generic;

public class PiggyBankManager
{
	private static PiggyBankManager instance;

	public static PiggyBankManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new PiggyBankManager();
			}
			return instance;
		}
	}

	public List<PiggyBank> PiggyBanks { get; private set; }

	public PiggyBankManager()
	{
		PiggyBanks = new List<PiggyBank>();
	}

	/// <summary>
	/// Replaces the piggy banks with the config's list; each entry has a Name and optional Conditions.
	/// </summary>
	public void ParsePiggyBanks(List<object> piggyBanksData)
	{
		PiggyBanks = new List<PiggyBank>();
		foreach (Dictionary<string, object> piggyBankData in piggyBanksData)
		{
			PiggyBanks.Add(new PiggyBank
			{
				Name = piggyBankData["Name"] as string,
				Conditions = piggyBankData.ContainsKey("Conditions") ? Condition.ParseConditions(piggyBankData["Conditions"] as List<object>, "in piggy bank " + piggyBankData["Name"]) : new List<Condition>()
			});
		}
	}

	/// <summary>
	/// The first piggy bank in config order whose conditions all hold, or null.
	/// </summary>
	public PiggyBank GetCurrentPiggyBank()
	{
		return PiggyBanks.Find(piggyBank => Condition.AreConditionsValid(piggyBank.Conditions));
	}
}
