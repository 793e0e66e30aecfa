using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;
using UnityEngine;

/// <summary>
/// The machine screen's view of its machine: builds the machine from its workbook when it starts,
/// then runs what waited for that, and runs the post-spin operations in turn.
/// </summary>
public class SimpleMachineView : MonoBehaviour
{
	public GameLogic Root;

	private readonly List<Action> m_initSubscribers = new List<Action>();

	/// <summary>
	/// The machine; null until the view has started.
	/// </summary>
	public SlotMachine Machine { get; private set; }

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
		foreach (Action subscriber in m_initSubscribers)
		{
			subscriber();
		}
		m_initSubscribers.Clear();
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
