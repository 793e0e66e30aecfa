using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The UI root: hosts the dialogs through its DialogManager and opens the shared dialogs (menu,
/// purchase page, VIP membership).
/// </summary>
public class UILogic : MonoBehaviour
{
	public Camera Camera;

	public event Action OnDialogBlockComplete;
	// Declared for listeners; nothing in the game raises it yet.
	public event Action<string> OnRewardRedeemed;

	public DialogManager DialogManager { get; private set; }

	// The machine screen's UI while a machine is loaded, otherwise null.
	public BaseMachineSpecificUI CurrentSlotMachineUI
	{
		get { return FindObjectOfType<BaseMachineSpecificUI>(); }
	}

	void Awake()
	{
		DialogManager = new DialogManager(transform, DialogManager_OnBlockComplete);
	}

	private void DialogManager_OnBlockComplete()
	{
		if (OnDialogBlockComplete != null)
		{
			OnDialogBlockComplete();
		}
	}

	/// <summary>
	/// Brings what is playing in line with the user's mute settings after they change.
	/// </summary>
	public void NotifySoundSettingsChanged()
	{
		Engine.User user = UserManager.Instance.User;
		if (user.MuteSound)
		{
			SlotsAudioManager.Instance.Stop();
		}

		BGManager bg = FindObjectOfType<BGManager>();
		if (bg != null)
		{
			bg.MusicVolume = user.MuteMusic ? 0f : 1f;
		}
	}

	/// <summary>
	/// Opens the menu on top of any dialog; source says where it was opened from.
	/// </summary>
	public MenuDialog OpenMenu(string source)
	{
		MenuDialog menu = DialogManager.CreateDialog<MenuDialog>("MenuDialog");
		if (menu == null)
		{
			return null;
		}
		menu.Init(source);
		DialogManager.Queue(menu, true);
		return menu;
	}

	/// <summary>
	/// Opens the purchase page pageName on top of any dialog. onComplete is for a purchase made
	/// from the page.
	/// </summary>
	public void ShowPurchaseDialog(string source, string detail, Action onComplete, string pageName)
	{
		PurchaseDialog dialog = DialogManager.CreateDialog<PurchaseDialog>("PurchaseDialog");
		if (dialog == null)
		{
			return;
		}
		dialog.Init(pageName, source, detail, onComplete);
		DialogManager.Queue(dialog, true);
	}

	/// <summary>
	/// Shows the user's VIP tier at position. viewAm marks a tier the user has not seen yet;
	/// onClose runs when the dialog closes. Null when the dialog can't be made.
	/// </summary>
	public VIPMemberDialog ShowVIPMemberDialog(bool viewAm, Vector3 position, string source, VIPMemberDialog.AnimationType animation, Action onClose, bool immediate)
	{
		VIPMemberDialog dialog = DialogManager.CreateDialog<VIPMemberDialog>("VIPMemberDialog");
		if (dialog == null)
		{
			return null;
		}
		dialog.Init(viewAm, position, animation);
		if (onClose != null)
		{
			dialog.OnDialogClosed += onClose;
		}
		DialogManager.Queue(dialog, immediate);

		StatsManager.Instance.LogEvent("vipMemberDialogView", new Dictionary<string, object> { { "source", source } }, false);
		return dialog;
	}
}
