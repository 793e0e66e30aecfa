using Engine;

/// <summary>
/// A machine in the lobby map: the lobby it is in, the user level that opens it, and whether it
/// ships with the game (LOCAL) or is downloaded (REMOTE).
/// </summary>
public class BundleDescription
{
	public string Name { get; set; }
	public int Lobby { get; set; }
	public int Level { get; set; }
	public string Description { get; set; }
	public IncludedBundles LoadType { get; set; }
}
