using UnityEngine;

/// <summary>
/// A button with a text label.
/// </summary>
public class GenericButton : MonoBehaviour
{
	public tk2dTextMesh Label;

	public void SetText(string text)
	{
		if (Label != null)
		{
			Label.text = text;
			Label.Commit();
		}
	}
}
