using Engine;
using UnityEngine;

/// <summary>
/// The root of the machine screen: which machine it shows, and the UI it shows it in.
/// </summary>
public class GameLogic : MonoBehaviour
{
	private string m_machineName;
	private UILogic m_ui;

	// The UI root outlives the scenes, so it is looked up rather than linked.
	public UILogic UI
	{
		get
		{
			if (m_ui == null)
			{
				m_ui = FindObjectOfType<UILogic>();
			}
			return m_ui;
		}
	}

	void Awake()
	{
		m_machineName = SlotLoader.LatestMachine;
	}

	/// <summary>
	/// The machine the lobby opened for this screen.
	/// </summary>
	public string GetMachineName()
	{
		return m_machineName;
	}

	public static bool IsMachineProgressive(string machineName)
	{
		return GameConfig.Instance.HasProgressiveConfigForMachine(machineName);
	}
}
