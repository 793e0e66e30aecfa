/// <summary>
/// A map card that shows the download of its machine's bundle on a progress bar.
/// </summary>
public class DownloadableLobbyCard : MapCard
{
	public tk2dUIProgressBar DownloadProgress;
}
