using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The received-gift list of the gift dialog: one FBGiftCell per request, a button that opens them
/// all and a button that switches to sending gifts.
/// </summary>
public class FBGiftInbox : MonoBehaviour
{
	public FBGiftCell CellPrefab;
	// Cells are stacked downwards from here, CellSpacing apart.
	public Transform CellParent;
	public float CellSpacing = 1f;
	public tk2dUIItem OpenGiftsButton;
	public tk2dUIItem SendGiftButton;

	private readonly List<FBGiftCell> m_cells = new List<FBGiftCell>();
	private Action m_onSendGift;
	private Action<int> m_onGiftOpened;

	void Awake()
	{
		if (OpenGiftsButton != null)
		{
			OpenGiftsButton.OnClick += OpenGiftsButton_OnClick;
		}
		if (SendGiftButton != null)
		{
			SendGiftButton.OnClick += SendGiftButton_OnClick;
		}
	}

	public void ClearDisplay()
	{
		foreach (FBGiftCell cell in m_cells)
		{
			if (cell != null)
			{
				Destroy(cell.gameObject);
			}
		}
		m_cells.Clear();
	}

	/// <summary>
	/// Shows a cell for each request. onGiftOpened gets the number of gifts opened; onSendGift runs
	/// when the user asks to send gifts.
	/// </summary>
	public void Populate(List<FBRequest> requests, List<FBUser> friends, Action onSendGift, Action<int> onGiftOpened)
	{
		ClearDisplay();
		m_onSendGift = onSendGift;
		m_onGiftOpened = onGiftOpened;

		Transform parent = CellParent != null ? CellParent : transform;
		foreach (FBRequest request in requests)
		{
			FBGiftCell cell = (FBGiftCell)Instantiate(CellPrefab);
			cell.transform.parent = parent;
			cell.transform.localPosition = new Vector3(0f, -CellSpacing * m_cells.Count, 0f);
			cell.gameObject.SetActive(true);
			// A sender not among the friends is unknown, and the cell shows its generic sender.
			cell.Populate(request, friends.Find(f => request.FromId != null && f.Id == request.FromId));
			m_cells.Add(cell);
		}
	}

	private void OpenGiftsButton_OnClick()
	{
		int opened = m_cells.Count;
		if (opened == 0)
		{
			return;
		}
		ClearDisplay();
		if (m_onGiftOpened != null)
		{
			m_onGiftOpened(opened);
		}
	}

	private void SendGiftButton_OnClick()
	{
		if (m_onSendGift != null)
		{
			m_onSendGift();
		}
	}
}
