using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The live connection to the tournament the player has joined.
/// </summary>
public class RTTournamentManager
{
	private static RTTournamentManager instance;

	public static RTTournamentManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new RTTournamentManager();
			}
			return instance;
		}
	}

	public bool IsConnected { get; private set; }

	/// <summary>
	/// Joins again so the tournament server takes the player's current credits, e.g. after a
	/// purchase. The player stays disconnected if the server cannot be reached.
	/// </summary>
	public void Rejoin()
	{
		IsConnected = false;
		UnityRunner.Instance.StartCoroutine(Join());
	}

	private IEnumerator Join()
	{
		var form = new WWWForm();
		form.AddField("credits", UserManager.Instance.User.Credits.ToString(CultureInfo.InvariantCulture));
		var request = new WWW(TournamentManager.ServerUrl + "join", form);
		yield return request;

		IsConnected = string.IsNullOrEmpty(request.error);
	}
}
