using System.Collections;
using UnityEngine;

/// <summary>
/// The boot scene's component: runs the init steps in order, loads or creates the user, then
/// opens the lobby.
/// </summary>
public class Boot : MonoBehaviour
{
	// Seconds the web config load may take before the config on disk is used.
	public float ConfigTimeout = 10f;

	void Start()
	{
		StartCoroutine(Run());
	}

	private IEnumerator Run()
	{
		IInitStep[] steps = { new LoadRemoteConfig(new RemoteConfig(), UnityRunner.Instance, ConfigTimeout) };
		foreach (IInitStep step in steps)
		{
			Debug.Log("Init step: " + step.GetName());
			yield return StartCoroutine(step.Execute());
		}
		UserManager.Instance.LoadOrCreateUser();
		// With the config's experiments and the user loaded, the store consumes leftover purchases.
		PlatformConstants.PurchaseManager.DoGameStartActions();
		Application.LoadLevelAsync("Lobby1");
	}
}
