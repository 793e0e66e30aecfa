/// <summary>
/// What the game is showing across scenes: the lobby while one is loaded.
/// </summary>
public class GameStateMachine
{
	private static GameStateMachine instance;

	public static GameStateMachine Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameStateMachine();
			}
			return instance;
		}
	}

	/// <summary>
	/// The lobby on screen, set by the lobby when it starts.
	/// </summary>
	public LobbyBaseBehaviour Lobby { get; set; }
}
