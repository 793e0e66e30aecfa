/// <summary>
/// Introduces a challenge or celebrates its completion; the button closes it.
/// </summary>
public class ChallengeDialog : DialogView
{
	public tk2dTextMesh TitleText;
	public tk2dTextMesh BodyText;
	public tk2dUIItem CloseButton;

	void Awake()
	{
		if (CloseButton != null)
		{
			CloseButton.OnClick += Close;
		}
	}

	public void Init(string title, string body)
	{
		if (TitleText != null)
		{
			TitleText.text = title;
			TitleText.Commit();
		}
		if (BodyText != null)
		{
			BodyText.text = body;
			BodyText.Commit();
		}
	}
}
