using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's standing in the server-run tournaments. Until the server has answered GetPlayer,
/// no tournament counts as running.
/// </summary>
public class TournamentManager
{
	public const string ServerUrl = "http://tournaments.example/";

	private DateTime m_tournamentEnd = DateTime.MinValue;

	public bool Ready { get; private set; }
	public bool InitializingUser { get; private set; }

	public bool IsTournamentRunning()
	{
		return Ready && DateTime.UtcNow < m_tournamentEnd;
	}

	public void GetPlayer()
	{
		InitializingUser = true;
		UnityRunner.Instance.StartCoroutine(RequestPlayer());
	}

	/// <summary>
	/// The server answers with the UTC end of the tournament the player is in, or an empty text
	/// when the player is in none. A failed request leaves the manager not ready, to be asked again.
	/// </summary>
	private IEnumerator RequestPlayer()
	{
		var request = new WWW(ServerUrl + "player");
		yield return request;

		InitializingUser = false;
		if (!string.IsNullOrEmpty(request.error))
		{
			Debug.Log("Tournament player request failed: " + request.error);
			yield break;
		}

		m_tournamentEnd = string.IsNullOrEmpty(request.text) ? DateTime.MinValue
			: DateTime.Parse(request.text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		Ready = true;
	}
}
