/// <summary>
/// A lobby's background: a resource path, or a remote asset bundle when IsRemote.
/// </summary>
public class LobbyConfig
{
	public string Filename { get; set; }
	public bool IsRemote { get; set; }
}
