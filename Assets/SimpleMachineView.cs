using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;
using UnityEngine;

/// <summary>
/// The machine screen's view of its machine: builds the machine from its workbook when it starts,
/// then runs what waited for that and the machine-load ad, and runs the post-spin operations in
/// turn.
/// </summary>
public class SimpleMachineView : MonoBehaviour
{
	public GameLogic Root;
	public tk2dUIItem SpinButton;

	private readonly List<Action> m_initSubscribers = new List<Action>();
	private bool m_spinning;

	/// <summary>
	/// The machine; null until the view has started.
	/// </summary>
	public SlotMachine Machine { get; private set; }

	/// <summary>
	/// The last spin, and where its flush effects spawn (filled by CalculateFlushVFXOperation).
	/// </summary>
	public Engine.Spin LastSpin { get; private set; }
	public List<FlushSpawnDatum> FlushSpawnData { get; private set; }

	/// <summary>
	/// Where a machine's workbook is: Data/Machines/name.xls beside the game config.
	/// </summary>
	public static string GetWorkbookPath(string machineName)
	{
		return Path.Combine(Path.GetDirectoryName(RemoteConfig.ConfigPath), "Machines", machineName + ".xls");
	}

	void Start()
	{
		string machineName = Root.GetMachineName();
		using (FileStream workbook = File.OpenRead(GetWorkbookPath(machineName)))
		{
			Machine = new SlotMachine(new SlotConfig(workbook));
		}
		FlushSpawnData = new List<FlushSpawnDatum>();
		if (SpinButton != null)
		{
			SpinButton.OnClick += Spin;
		}
		ShowMachineUI();
		foreach (Action subscriber in m_initSubscribers)
		{
			subscriber();
		}
		m_initSubscribers.Clear();
		AdManager.Instance.TriggerAdHook("slot_machine_load");
	}

	// Opens at the default bet with the balance shown, offering the jackpot-qualifying bet when
	// the default is below it.
	private void ShowMachineUI()
	{
		User user = UserManager.Instance.User;
		UserManager.Instance.SetBet(UserManager.Instance.GetDefaultBet(Machine.Config));
		BaseMachineSpecificUI ui = Root.UI.CurrentSlotMachineUI;
		if (ui == null)
		{
			return;
		}
		ui.MachineName = Machine.Config.Name;
		ui.Bet = user.BetAmount;
		ui.UpdateCredits(user.Credits, false, false);
		if (SimpleProgressiveBetDialog.ShouldShowBetSelect(Machine.Config))
		{
			SimpleProgressiveBetDialog dialog = Root.UI.DialogManager.CreateDialog<SimpleProgressiveBetDialog>("SimpleProgressiveBetDialog");
			if (dialog != null)
			{
				dialog.Init(Machine.Config, ui);
				Root.UI.DialogManager.Queue(dialog, false);
			}
		}
	}

	/// <summary>
	/// Spins at the user's bet, shows the new balance, then runs the post-spin operations. Ignored
	/// until the last spin's operations are over, and when the user can't pay the bet.
	/// </summary>
	public void Spin()
	{
		User user = UserManager.Instance.User;
		if (Machine == null || m_spinning)
		{
			return;
		}
		if (!Machine.CanSpin(user.BetAmount, user))
		{
			Debug.Log("Not enough " + Machine.GetBetResourceName() + " to spin at " + user.BetAmount + ".");
			return;
		}
		m_spinning = true;
		LastSpin = Machine.Spin(user.BetAmount, user, new SpinOptions());
		BaseMachineSpecificUI ui = Root.UI.CurrentSlotMachineUI;
		if (ui != null)
		{
			ui.UpdateCredits(user.Credits, false, false);
		}
		StartCoroutine(RunSpinOperations(user));
	}

	private IEnumerator RunSpinOperations(User user)
	{
		yield return RunOperations(new MachineViewOperation[]
		{
			new CalculateFlushVFXOperation(this, LastSpin, FlushSpawnData),
			new ChallengeOnSpinResultOperation(this, LastSpin, user),
		});
		UserManager.Instance.Save(true);
		m_spinning = false;
	}

	/// <summary>
	/// Runs onInit once the machine is built: at once when it already is.
	/// </summary>
	public void SubscribeToInit(Action onInit)
	{
		if (Machine != null)
		{
			onInit();
		}
		else
		{
			m_initSubscribers.Add(onInit);
		}
	}

	/// <summary>
	/// Runs the operations one after another, each once the one before has completed.
	/// </summary>
	public IEnumerator RunOperations(IEnumerable<MachineViewOperation> operations)
	{
		foreach (MachineViewOperation operation in operations)
		{
			yield return operation.Run();
		}
	}
}
