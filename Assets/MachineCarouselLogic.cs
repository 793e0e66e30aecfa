using UnityEngine;

/// <summary>
/// A machine banner of the lobby carousel: clicking it opens the machine as its lobby card would.
/// </summary>
public class MachineCarouselLogic : MonoBehaviour
{
	public string machineName;
	public string friendlyName;

	void Start()
	{
		tk2dUIItem button = GetComponent<tk2dUIItem>();
		if (button != null)
		{
			button.OnClick += Button_OnClick;
		}
	}

	private void Button_OnClick()
	{
		LobbyBaseBehaviour lobby = GameStateMachine.Instance.Lobby;
		MapCard card = Util.FindAllLobbyCards().Find(c => c.MachineName == machineName);
		if (lobby == null || card == null)
		{
			Debug.LogWarning(friendlyName + " (" + machineName + ") is not in this lobby.");
			return;
		}
		lobby.TransitionToSlot(card.MachineName, card.LoadType, card as DownloadableLobbyCard, card.MachineLevel);
	}
}
