/// <summary>
/// The background colour of a machine's lobby card; each channel is 0 to 1.
/// </summary>
public class LobbyCardColor
{
	public string MachineName { get; set; }
	public float RedPercent { get; set; }
	public float GreenPercent { get; set; }
	public float BluePercent { get; set; }
	public float AlphaPercent { get; set; }
}
