using UnityEngine;

/// <summary>
/// The notice telling the user about a change made to their account; the button hides it.
/// </summary>
public class UserModNotif : MonoBehaviour
{
	public tk2dTextMesh Text;
	public tk2dUIItem CloseButton;

	void Start()
	{
		if (CloseButton != null)
		{
			CloseButton.OnClick += CloseButton_OnClick;
		}
	}

	private void CloseButton_OnClick()
	{
		gameObject.SetActive(false);
	}
}
