using System;

/// <summary>
/// A timed store sale, active from Start until End (UTC).
/// </summary>
public class Sale
{
	public string Key { get; set; }
	/// <summary>
	/// A fraction, e.g. 0.25 shows as "25%".
	/// </summary>
	public float PercentageDiscount { get; set; }
	/// <summary>
	/// The sprite of the sale dialog's title.
	/// </summary>
	public string TitleGraphicOverride { get; set; }
	public DateTime Start { get; set; }
	public DateTime End { get; set; }
}
