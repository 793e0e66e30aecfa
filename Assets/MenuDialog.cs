/*
 * Awake wires the three buttons once, and Init refreshes the labels and logs the view with its
 * source. Each switch flips the user's mute flag, then SoundSettingsChanged relabels both switches
 * and tells UILogic and any OnSoundSettingsChanged listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game menu: music and sound switches, and a close button.
/// </summary>
public class MenuDialog : DialogView
{
	public tk2dUIItem MusicButton;
	public tk2dUIItem SoundButton;
	public tk2dUIItem CloseButton;
	public tk2dTextMesh MusicText;
	public tk2dTextMesh SoundText;

	public event Action OnSoundSettingsChanged;

	void Awake()
	{
		if (MusicButton != null)
		{
			MusicButton.OnClick += MusicButton_OnClick;
		}
		if (SoundButton != null)
		{
			SoundButton.OnClick += SoundButton_OnClick;
		}
		if (CloseButton != null)
		{
			CloseButton.OnClick += Close;
		}
	}

	/// <summary>
	/// Init adds no handlers, so it can run each time the menu is shown.
	/// </summary>
	public void Init(string source)
	{
		RefreshSoundButtons();
		StatsManager.Instance.LogEvent("menuDialogView", new Dictionary<string, object> { { "source", source } }, false);
	}

	private void RefreshSoundButtons()
	{
		if (MusicText != null)
		{
			// A label reads "Off" when the user's mute flag is set.
			MusicText.text = UserManager.Instance.User.MuteMusic ? "Music: Off" : "Music: On";
		}
		if (SoundText != null)
		{
			SoundText.text = UserManager.Instance.User.MuteSound ? "Sound: Off" : "Sound: On";
		}
	}

	private void MusicButton_OnClick()
	{
		UserManager.Instance.User.MuteMusic = !UserManager.Instance.User.MuteMusic;
		SoundSettingsChanged();
	}

	private void SoundButton_OnClick()
	{
		UserManager.Instance.User.MuteSound = !UserManager.Instance.User.MuteSound;
		SoundSettingsChanged();
	}

	private void SoundSettingsChanged()
	{
		RefreshSoundButtons();
		// UILogic is looked up on every change and may be absent, in which case only the event
		// listeners hear of it.
		UILogic ui = FindObjectOfType<UILogic>();
		if (ui != null)
		{
			ui.NotifySoundSettingsChanged();
		}

		if (OnSoundSettingsChanged != null)
		{
			OnSoundSettingsChanged();
		}
	}
}
