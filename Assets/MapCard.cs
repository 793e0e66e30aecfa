using System;
using Engine;
using UnityEngine;

/// <summary>
/// A machine's card on the lobby map. Its play button raises OnPlayClicked with the card's machine.
/// </summary>
public class MapCard : MonoBehaviour
{
	public tk2dTextMesh DescriptionText;
	public tk2dSprite HeaderSprite;
	public tk2dSprite Background;
	public GameObject ProgressiveBackground;
	public tk2dUIItem PlayButton;

	public IncludedBundles LoadType;
	public string MachineName;
	public int MachineLevel;
	public bool IsProgressive;

	public event EventHandler<MachineClickedEvent> OnPlayClicked;

	void Start()
	{
		if (PlayButton != null)
		{
			PlayButton.OnClick += PlayButton_OnClick;
		}
	}

	private void PlayButton_OnClick()
	{
		if (OnPlayClicked != null)
		{
			OnPlayClicked(this, new MachineClickedEvent { MachineName = MachineName, LoadType = LoadType, MachineLevel = MachineLevel });
		}
	}
}
