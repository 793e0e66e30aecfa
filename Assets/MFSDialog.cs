using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The multi-friend selector of the gift dialog: a gift cell for each friend who plays and an
/// invite cell for each who does not, filtered by the search box. A gift is sent from a cell's
/// button, or to every checked friend with SendButton.
/// </summary>
public class MFSDialog : MonoBehaviour
{
	public tk2dUITextInput SearchBox;
	public FBFriendCell CellPrefab;
	// Cells are stacked downwards from here, CellSpacing apart.
	public Transform CellParent;
	public float CellSpacing = 1f;
	public tk2dUIItem SendButton;

	private readonly List<FBFriendCell> m_cells = new List<FBFriendCell>();
	private string m_search = string.Empty;

	void Awake()
	{
		if (SendButton != null)
		{
			SendButton.OnClick += SendButton_OnClick;
		}
	}

	public void Init()
	{
		Clear();
		if (SearchBox != null)
		{
			SearchBox.Text = string.Empty;
		}
		m_search = string.Empty;

		FacebookManager.Instance.GetAppFriends(delegate(List<FBUser> appFriends)
		{
			AddCells(appFriends, false);
			FacebookManager.Instance.GetNonAppFriends(delegate(List<FBUser> nonAppFriends)
			{
				AddCells(nonAppFriends, true);
				Layout();
			});
		});
	}

	// The filter follows the search box as the user types.
	void Update()
	{
		string search = SearchBox != null ? SearchBox.Text ?? string.Empty : string.Empty;
		if (search != m_search)
		{
			m_search = search;
			Layout();
		}
	}

	private void AddCells(List<FBUser> friends, bool isInvite)
	{
		if (friends == null || this == null)
		{
			return;
		}
		Transform parent = CellParent != null ? CellParent : transform;
		foreach (FBUser friend in friends)
		{
			FBFriendCell cell = (FBFriendCell)Instantiate(CellPrefab);
			cell.transform.parent = parent;
			cell.gameObject.SetActive(true);
			FBUser captured = friend;
			cell.Populate(friend, () => SendGift(cell, captured), isInvite);
			tk2dUIItem button = cell.GetComponentInChildren<tk2dUIItem>();
			if (button != null)
			{
				button.OnClick += cell.SendGift;
			}
			m_cells.Add(cell);
		}
	}

	// Shows the cells whose friend's name contains the search text, ignoring case.
	private void Layout()
	{
		int shown = 0;
		foreach (FBFriendCell cell in m_cells)
		{
			string name = cell.User != null ? cell.User.Name ?? string.Empty : string.Empty;
			bool visible = name.IndexOf(m_search, StringComparison.OrdinalIgnoreCase) >= 0;
			cell.gameObject.SetActive(visible);
			if (visible)
			{
				cell.transform.localPosition = new Vector3(0f, -CellSpacing * shown, 0f);
				shown++;
			}
		}
	}

	private void SendButton_OnClick()
	{
		foreach (FBFriendCell cell in m_cells.ToArray())
		{
			if (cell.gameObject.activeSelf && cell.IsChecked())
			{
				cell.SendGift();
			}
		}
	}

	// Records the send for the friend (an invite carries a gift too) and drops the friend's cell.
	private void SendGift(FBFriendCell cell, FBUser friend)
	{
		Engine.User user = UserManager.Instance.User;
		if (user.PendingGiftSends == null)
		{
			user.PendingGiftSends = new Dictionary<string, DateTime>();
		}
		if (!string.IsNullOrEmpty(friend.Id))
		{
			user.PendingGiftSends[friend.Id] = DateTime.UtcNow;
		}
		m_cells.Remove(cell);
		Destroy(cell.gameObject);
		Layout();
	}

	private void Clear()
	{
		foreach (FBFriendCell cell in m_cells)
		{
			if (cell != null)
			{
				Destroy(cell.gameObject);
			}
		}
		m_cells.Clear();
	}
}
