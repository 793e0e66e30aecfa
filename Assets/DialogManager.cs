using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shows UILogic's dialogs one block at a time: a queued dialog waits, hidden, until every shown
/// dialog has closed, unless it is queued to show at once on top of them.
/// </summary>
public class DialogManager
{
	private readonly Transform m_root;
	private readonly System.Action m_onBlockComplete;
	private readonly List<DialogView> m_shown = new List<DialogView>();
	private readonly List<DialogView> m_waiting = new List<DialogView>();

	// Dialogs are made under root; onBlockComplete runs when the last shown or waiting dialog closes.
	public DialogManager(Transform root, System.Action onBlockComplete)
	{
		m_root = root;
		m_onBlockComplete = onBlockComplete;
	}

	/// <summary>
	/// Instantiates the prefab registered as a resource under that name and returns its T, or null
	/// when there is no such prefab or it has no T.
	/// </summary>
	public T CreateDialog<T>(string prefabName) where T : DialogView
	{
		Object prefab = Resources.Load(prefabName);
		if (prefab == null)
		{
			Debug.LogError("Dialog prefab '" + prefabName + "' couldn't be loaded.");
			return null;
		}

		Object copy = Object.Instantiate(prefab);
		GameObject go = copy is Component ? ((Component)copy).gameObject : copy as GameObject;
		if (go == null)
		{
			Debug.LogError("Resource '" + prefabName + "' is not a dialog prefab.");
			return null;
		}
		go.transform.parent = m_root;

		T dialog = go.GetComponent<T>();
		if (dialog == null)
		{
			Debug.LogError("Dialog prefab '" + prefabName + "' has no " + typeof(T).Name + ".");
			Object.Destroy(go);
		}
		return dialog;
	}

	/// <summary>
	/// Shows the dialog now when immediate or when nothing is shown; otherwise hides it until the
	/// shown dialogs have closed.
	/// </summary>
	public void Queue(DialogView dialog, bool immediate)
	{
		if (dialog == null || m_shown.Contains(dialog) || m_waiting.Contains(dialog))
		{
			return;
		}
		dialog.OnDialogClosed += () => Dialog_OnDialogClosed(dialog);

		Prune();
		if (immediate || m_shown.Count == 0)
		{
			Show(dialog);
		}
		else
		{
			dialog.gameObject.SetActive(false);
			m_waiting.Add(dialog);
		}
	}

	/// <summary>
	/// The shown dialogs, then the waiting ones in queue order.
	/// </summary>
	public IEnumerable<DialogView> GetQueuedDialogs()
	{
		Prune();
		return m_shown.Concat(m_waiting).ToList();
	}

	private void Show(DialogView dialog)
	{
		m_shown.Add(dialog);
		dialog.gameObject.SetActive(true);
		dialog.Open();
	}

	private void Dialog_OnDialogClosed(DialogView dialog)
	{
		m_shown.Remove(dialog);
		m_waiting.Remove(dialog);
		Prune();
		if (m_shown.Count > 0)
		{
			return;
		}

		if (m_waiting.Count > 0)
		{
			DialogView next = m_waiting[0];
			m_waiting.RemoveAt(0);
			Show(next);
		}
		else if (m_onBlockComplete != null)
		{
			m_onBlockComplete();
		}
	}

	// Drops dialogs destroyed without closing, for instance with their scene.
	private void Prune()
	{
		m_shown.RemoveAll(d => d == null);
		m_waiting.RemoveAll(d => d == null);
	}
}
