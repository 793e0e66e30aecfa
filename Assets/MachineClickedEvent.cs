using System;
using Engine;

/// <summary>
/// The machine a lobby card's play button asks for.
/// </summary>
public class MachineClickedEvent : EventArgs
{
	public string MachineName { get; set; }
	public IncludedBundles LoadType { get; set; }
	public int MachineLevel { get; set; }
}
