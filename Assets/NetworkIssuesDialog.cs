/// <summary>
/// Tells the user that something could not be downloaded; the button closes it.
/// </summary>
public class NetworkIssuesDialog : DialogView
{
	public tk2dUIItem CloseButton;

	void Awake()
	{
		if (CloseButton != null)
		{
			CloseButton.OnClick += Close;
		}
	}
}
