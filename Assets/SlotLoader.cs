/// <summary>
/// Where machines are loaded from, and the machine loaded last.
/// </summary>
public static class SlotLoader
{
	/// <summary>
	/// The scene that shows a machine; it opens the machine in LatestMachine.
	/// </summary>
	public const string MachineScene = "Machine";

	/// <summary>
	/// Where the downloadable asset bundles live: machines under "Machines/", lobbies under
	/// "Lobbies/".
	/// </summary>
	public const string AssetBaseUrl = "https://assets.example/slots/";

	/// <summary>
	/// The machine opened last; null before any.
	/// </summary>
	public static string LatestMachine { get; set; }
}
