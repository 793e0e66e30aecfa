using System.Collections;
using Engine;

/// <summary>
/// One step the machine view runs after a spin, in turn with the others (SimpleMachineView.RunOperations).
/// Process does the work; the step is over once Complete is called, which happens by itself at the
/// end of Process while AutoComplete is set.
/// </summary>
public abstract class MachineViewOperation
{
	private readonly SimpleMachineView m_view;

	protected MachineViewOperation(SimpleMachineView view)
	{
		m_view = view;
		Skippable = true;
		AutoComplete = true;
	}

	/// <summary>
	/// Whether the player may skip the step.
	/// </summary>
	public bool Skippable { get; protected set; }

	public bool AutoComplete { get; protected set; }

	public bool IsComplete { get; private set; }

	/// <summary>
	/// The config of the view's machine.
	/// </summary>
	protected SlotConfig Config
	{
		get { return m_view.Machine.Config; }
	}

	/// <summary>
	/// Runs Process, then waits until the step is complete.
	/// </summary>
	public IEnumerator Run()
	{
		yield return Process();
		if (AutoComplete)
		{
			Complete();
		}
		while (!IsComplete)
		{
			yield return null;
		}
	}

	protected abstract IEnumerator Process();

	protected void Complete()
	{
		IsComplete = true;
	}
}
