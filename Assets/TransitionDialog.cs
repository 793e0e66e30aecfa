/// <summary>
/// Shown as the game moves into or out of a feature (free spins, bonus, progressive); the button
/// closes it.
/// </summary>
public class TransitionDialog : DialogView
{
	public tk2dUIItem ContinueButton;

	void Awake()
	{
		if (ContinueButton != null)
		{
			ContinueButton.OnClick += Close;
		}
	}
}
