using System;
using System.Collections;
using Engine;
using UnityEngine;

/// <summary>
/// Base of the lobby scene's controller: scrolling the map with the scroll buttons, the
/// cross-promotion image, and opening a machine, downloading its bundle first when it is remote.
/// </summary>
public abstract class LobbyBaseBehaviour : MonoBehaviour
{
	public tk2dUIItem ScrollLeftButton;
	public tk2dUIItem ScrollRightButton;

	private bool m_enteringSlot;
	private WWW m_machineDownload;
	private DownloadableLobbyCard m_downloadingCard;

	/// <summary>
	/// The map the scroll buttons move.
	/// </summary>
	public abstract tk2dUIScrollableArea BaseScrollArea { get; }

	/// <summary>
	/// The share of the map (0 to 1) that one press of a scroll button moves.
	/// </summary>
	public float ScrollButtonInterval { get; set; }

	public virtual void Start()
	{
		if (ScrollLeftButton != null)
		{
			ScrollLeftButton.OnClick += () => Scroll(-1);
		}
		if (ScrollRightButton != null)
		{
			ScrollRightButton.OnClick += () => Scroll(1);
		}
	}

	public virtual void Update()
	{
		if (m_machineDownload != null && m_downloadingCard != null && m_downloadingCard.DownloadProgress != null)
		{
			m_downloadingCard.DownloadProgress.Value = m_machineDownload.progress;
		}
	}

	/// <summary>
	/// Tells the user about a change made to their account.
	/// </summary>
	public abstract void ShowUserMod(UserMod userMod);

	/// <summary>
	/// Shows the cross-promotion's lobby image, a collection holding the sprite "Image".
	/// </summary>
	public abstract void ShowPromoImage(CrossPromotion promo, tk2dSpriteCollectionData promoSpriteData);

	/// <summary>
	/// A machine or lobby bundle failed to download: the machine that was opening stays closed.
	/// </summary>
	public virtual void OnAssetBundleLoadError()
	{
		Debug.LogWarning("An asset bundle failed to download.");
		m_enteringSlot = false;
		if (m_downloadingCard != null && m_downloadingCard.DownloadProgress != null)
		{
			m_downloadingCard.DownloadProgress.gameObject.SetActive(false);
		}
		m_downloadingCard = null;
	}

	/// <summary>
	/// Runs at the end of the lobby's Start: fetches the cross-promotion's lobby image for
	/// ShowPromoImage.
	/// </summary>
	public void PostStart()
	{
		CrossPromotion promo = CrossPromotionManager.GetCrossPromotion();
		if (promo != null && promo.Placements.ContainsKey(CrossPromotion.Placement.LobbyDialog))
		{
			CrossPromotionManager.GetCrossPromoImage(promo, CrossPromotion.Placement.LobbyDialog, promoSpriteData =>
			{
				// The image may arrive after the lobby is gone.
				if (this != null)
				{
					ShowPromoImage(promo, promoSpriteData);
				}
			});
		}
	}

	/// <summary>
	/// Opens the machine's scene once the user's level reaches the machine's. A REMOTE machine's
	/// bundle is downloaded first, with its progress on the card when the card shows downloads.
	/// Clicks while a machine is opening are ignored.
	/// </summary>
	public void TransitionToSlot(string machine, IncludedBundles loadType, DownloadableLobbyCard card, int level)
	{
		if (m_enteringSlot)
		{
			return;
		}
		Level userLevel = UserManager.Instance.User.Level;
		if (userLevel != null && userLevel.LevelNum < level)
		{
			Debug.Log(machine + " opens at level " + level + ".");
			return;
		}
		m_enteringSlot = true;
		StartCoroutine(EnterSlot(machine, loadType, card));
	}

	private IEnumerator EnterSlot(string machine, IncludedBundles loadType, DownloadableLobbyCard card)
	{
		if (loadType == IncludedBundles.REMOTE)
		{
			m_downloadingCard = card;
			if (card != null && card.DownloadProgress != null)
			{
				card.DownloadProgress.gameObject.SetActive(true);
			}
			m_machineDownload = new WWW(SlotLoader.AssetBaseUrl + "Machines/" + machine + ".unity3d");
			yield return m_machineDownload;
			string error = m_machineDownload.error;
			m_machineDownload = null;
			if (!string.IsNullOrEmpty(error))
			{
				Debug.LogWarning("Machine " + machine + " failed to download: " + error);
				OnAssetBundleLoadError();
				yield break;
			}
		}
		SlotLoader.LatestMachine = machine;
		Application.LoadLevelAsync(SlotLoader.MachineScene);
	}

	// Moves the map by one interval of its length, within its ends.
	private void Scroll(int direction)
	{
		tk2dUIScrollableArea area = BaseScrollArea;
		if (area == null || area.contentContainer == null || area.ContentLength <= 0)
		{
			return;
		}
		Transform content = area.contentContainer.transform;
		double value = -content.localPosition.x / area.ContentLength + direction * ScrollButtonInterval;
		value = Math.Max(0, Math.Min(1, value));
		content.localPosition = new Vector3((float)(-value * area.ContentLength), content.localPosition.y, content.localPosition.z);
	}
}
