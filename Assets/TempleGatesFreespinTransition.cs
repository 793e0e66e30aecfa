using UnityEngine;

/// <summary>
/// The temple-gates free-spin transition. Given the pick-reward dialog, it stays up while the
/// player picks and goes once the dialog closes; otherwise BGManager hides it.
/// </summary>
public class TempleGatesFreespinTransition : MonoBehaviour
{
	private PickRewardTransitionDialog m_dialog;

	public void Init(PickRewardTransitionDialog dialog)
	{
		Release();
		m_dialog = dialog;
		if (m_dialog != null)
		{
			m_dialog.OnDialogClosed += Dialog_OnDialogClosed;
		}
	}

	private void Dialog_OnDialogClosed()
	{
		Release();
		if (this != null)
		{
			gameObject.SetActive(false);
		}
	}

	private void Release()
	{
		if (!ReferenceEquals(m_dialog, null))
		{
			m_dialog.OnDialogClosed -= Dialog_OnDialogClosed;
			m_dialog = null;
		}
	}

	void OnDestroy()
	{
		Release();
	}
}
