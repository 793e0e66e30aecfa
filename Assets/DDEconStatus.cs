/// <summary>
/// The DDEcon economy mode, set by the experiment of that name. With it on, VIP daily bonuses
/// are shown as multipliers rather than percents.
/// </summary>
public enum DDEconStatus
{
	Off,
	On
}
