/// <summary>
/// Machine UI that also shows the user's count of each of ResourceNames, in the matching
/// ResourceTexts.
/// </summary>
public class HourlyMachineSpecificUI : BaseMachineSpecificUI
{
	public string[] ResourceNames;
	public tk2dTextMesh[] ResourceTexts;

	public void UpdateResources()
	{
		if (ResourceNames == null || ResourceTexts == null)
		{
			return;
		}
		for (int i = 0; i < ResourceNames.Length && i < ResourceTexts.Length; i++)
		{
			if (ResourceTexts[i] != null)
			{
				ResourceTexts[i].text = Astro.Util.CreditFormat(UserManager.Instance.User.GetResource(ResourceNames[i]).Count);
			}
		}
	}
}
