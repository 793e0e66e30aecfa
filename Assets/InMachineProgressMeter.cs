using UnityEngine;

/// <summary>
/// Base of the meters that show a machine's progress toward a goal. The count itself is kept on
/// the user as a resource named after the machine; a meter only shows it.
/// </summary>
public abstract class InMachineProgressMeter : MonoBehaviour
{
	public float StepAnimationTime = 0.5f;
	public float CompletionAnimationTime = 2f;

	protected string m_machineName;

	/// <summary>
	/// The user's resource holding this machine's count, e.g. "InMachineProgress_Pharaoh".
	/// </summary>
	public string NamespacedResource
	{
		get { return "InMachineProgress_" + m_machineName; }
	}

	public virtual void Initialize(string machineName)
	{
		m_machineName = machineName;
	}

	/// <summary>
	/// Shows one more step.
	/// </summary>
	public abstract void IncrementIndicator();

	/// <summary>
	/// Shows that the goal is reached.
	/// </summary>
	public abstract void Complete();

	/// <summary>
	/// Shows the meter back at the start.
	/// </summary>
	public abstract void Reset();
}
