using UnityEngine;

/// <summary>
/// The lobby's display of the secondary currency, the resource that ResourceConfig names.
/// </summary>
public class LobbyMissionLogic : MonoBehaviour
{
	public tk2dTextMesh SecondaryResourceText;

	public void UpdateSecondaryResource()
	{
		ResourceConfig config = PlatformConstants.GetConfig<ResourceConfig>();
		if (SecondaryResourceText == null || config == null)
		{
			return;
		}
		SecondaryResourceText.text = Astro.Util.CreditFormat(UserManager.Instance.User.GetResource(config.ResourceName).Count);
	}
}
