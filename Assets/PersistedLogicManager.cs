using System;
using System.Collections;
using Engine;
using UnityEngine;

/// <summary>
/// Logic that lives on across scenes: the tournament standing and the progressive jackpot pools.
/// </summary>
public class PersistedLogicManager
{
	private static PersistedLogicManager instance;

	private readonly System.Random m_random = new System.Random();
	private string m_machineFilter = string.Empty;
	private IEnumerator m_jackpotResetLoop;

	public static PersistedLogicManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new PersistedLogicManager();
			}
			return instance;
		}
	}

	public TournamentManager TournamentManager { get; private set; }

	private PersistedLogicManager()
	{
		TournamentManager = new TournamentManager();
	}

	/// <summary>
	/// Limits the jackpot logic to the machine's own config; empty means every machine.
	/// </summary>
	public void SetMachineFilter(string machineName)
	{
		m_machineFilter = machineName;
	}

	/// <summary>
	/// Restarts the loop on the current runner, since a scene change may have replaced it.
	/// </summary>
	public void StartJackpotResetLogic()
	{
		SuspendJackpotResetLogic();
		m_jackpotResetLoop = JackpotResetLoop();
		UnityRunner.Instance.StartCoroutine(m_jackpotResetLoop);
	}

	public void SuspendJackpotResetLogic()
	{
		if (m_jackpotResetLoop != null)
		{
			UnityRunner.Instance.StopCoroutine(m_jackpotResetLoop);
			m_jackpotResetLoop = null;
		}
	}

	private IEnumerator JackpotResetLoop()
	{
		while (true)
		{
			foreach (ProgressiveJackpotConfig config in GameConfig.Instance.ProgressiveJackpotConfigs)
			{
				if (m_machineFilter != string.Empty && config.Id != m_machineFilter)
				{
					continue;
				}
				UpdateJackpot(config.Id, "MiniJackpot", config.MiniJackpotCap, ProgressiveJackpotConfig.MiniJackpotCapTime, config.MiniResetDelay, config.MiniResetStandardDeviation);
				UpdateJackpot(config.Id, "MajorJackpot", config.MajorJackpotCap, ProgressiveJackpotConfig.MajorJackpotCapTime, config.MajorResetDelay, config.MajorResetStandardDeviation);
				UpdateJackpot(config.Id, "GrandJackpot", config.GrandJackpotCap, ProgressiveJackpotConfig.GrandJackpotCapTime, config.GrandResetDelay, config.GrandResetStandardDeviation);
			}
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// A tier's pool fills from nothing to its cap over capTime seconds, stays at the cap for a reset
	/// delay drawn from a normal distribution (resetDelay seconds on average), then starts again. The
	/// cycle's dates live in the user, so it carries on across sessions. A cap of 0 or less disables
	/// the tier.
	/// </summary>
	private void UpdateJackpot(string configId, string tier, long cap, double capTime, long resetDelay, long resetStandardDeviation)
	{
		if (cap <= 0)
		{
			return;
		}

		User user = UserManager.Instance.User;
		string key = configId + "_" + tier;
		DateTime now = DateTime.UtcNow;
		DateTime start;
		if (!user.Dates.TryGetValue("JackpotStart_" + key, out start) || now >= user.Dates["JackpotReset_" + key])
		{
			// Box-Muller transform of two uniform draws.
			double normal = Math.Sqrt(-2.0 * Math.Log(1.0 - m_random.NextDouble())) * Math.Cos(2.0 * Math.PI * m_random.NextDouble());
			start = now;
			user.Dates["JackpotStart_" + key] = start;
			user.Dates["JackpotReset_" + key] = start.AddSeconds(capTime + Math.Max(0.0, resetDelay + normal * resetStandardDeviation));
		}

		user.GetResource("Jackpot_" + key).Count = cap * Math.Min(1.0, (now - start).TotalSeconds / capTime);
	}
}
