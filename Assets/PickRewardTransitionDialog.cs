/// <summary>
/// The transition in which the player picks the reward of the coming feature.
/// </summary>
public class PickRewardTransitionDialog : TransitionDialog
{
}
