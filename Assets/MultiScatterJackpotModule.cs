using UnityEngine;

/// <summary>
/// One jackpot panel of the multi-scatter jackpot feature: the scatter count that wins it and its reward.
/// </summary>
public class MultiScatterJackpotModule : MonoBehaviour
{
	public tk2dTextMesh CountText;
	public tk2dTextMesh RewardText;
}
