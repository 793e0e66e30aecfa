/// <summary>
/// Machine UI that also shows the secondary currency, the resource that ResourceConfig names.
/// </summary>
public class MissionMachineSpecificUI : BaseMachineSpecificUI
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
