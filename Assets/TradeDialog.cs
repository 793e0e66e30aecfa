/// <summary>
/// The transition of a resource trade; BGManager shows the custom transition named after its
/// TradeSource.
/// </summary>
public class TradeDialog : TransitionDialog
{
	public string TradeSource;
}
