using System.Collections.Generic;

/// <summary>
/// A promotion of another app: where it links to, and the image it shows at each placement.
/// </summary>
public class CrossPromotion
{
	public enum Placement
	{
		CarouselTall,
		LobbyDialog
	}

	public CrossPromotion()
	{
		Placements = new Dictionary<Placement, string>();
	}

	public string Key { get; set; }

	/// <summary>
	/// The address the promotion opens.
	/// </summary>
	public string Url { get; set; }

	/// <summary>
	/// The image address for each placement the promotion appears at.
	/// </summary>
	public Dictionary<Placement, string> Placements { get; private set; }
}
