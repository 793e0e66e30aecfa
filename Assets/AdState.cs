/// <summary>
/// The constructor half of AdState (the rest is in AdMediationStateMachine.cs). The idle state has
/// no placement; a fallback is tried when the placement is abandoned.
/// </summary>
public partial class AdState
{
	public AdState(AdPlacement placement, AdPlacement fallback)
	{
		Placement = placement;
		FallbackPlacement = fallback;
	}
}
