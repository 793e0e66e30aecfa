using System;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Base of every dialog. UILogic's DialogManager shows it (Open) and hears when it closes through
/// OnDialogClosed, so that the next queued dialog can follow.
/// </summary>
public class DialogView : MonoBehaviour
{
	private const float OpenTime = 0.3f;

	public event Action OnDialogClosed;

	// When set, Open scales the dialog in from nothing; dialogs with their own entrance leave it off.
	protected bool animateIn;

	private bool m_closed;

	/// <summary>
	/// Runs when the dialog is shown, after its object has been activated.
	/// </summary>
	public virtual void Open()
	{
		if (animateIn)
		{
			Vector3 endScale = transform.localScale;
			transform.localScale = Vector3.zero;
			HOTween.To(transform, OpenTime, new TweenParms().Prop("localScale", endScale));
		}
	}

	/// <summary>
	/// Raises OnDialogClosed and destroys the dialog. Closing again does nothing.
	/// </summary>
	public virtual void Close()
	{
		if (m_closed)
		{
			return;
		}
		m_closed = true;

		if (OnDialogClosed != null)
		{
			OnDialogClosed();
		}
		Destroy(gameObject);
	}
}
