using Engine;
using UnityEngine;

/// <summary>
/// Shows a user's credits, kept up to date as they change.
/// </summary>
public class CreditView : MonoBehaviour
{
	public tk2dTextMesh CreditsText;

	private User m_user;
	private double m_shown = double.NaN;

	public void ListenForChanges(User user)
	{
		m_user = user;
		m_shown = double.NaN;
		Refresh();
	}

	void Update()
	{
		Refresh();
	}

	// The text is rebuilt only when the credits differ from those shown.
	private void Refresh()
	{
		if (m_user == null || CreditsText == null || m_user.Credits == m_shown)
		{
			return;
		}
		m_shown = m_user.Credits;
		CreditsText.text = Util.CreditFormat(m_shown);
		CreditsText.Commit();
	}
}
