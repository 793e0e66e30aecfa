using UnityEngine;
using System.Collections;

public class LoadRemoteConfig : IInitStep 
{
	private RemoteConfig config;
	private MonoBehaviour unityRunner;
	private float timeout;
	private bool remoteLoadCanceled = false;

	/// <summary>
	/// Initializes a new instance of the <see cref="LoadRemoteConfig"/> class.
	/// </summary>
	/// <param name="config">Config.</param>
	/// <param name="unityRunner">Unity runner.</param>
	/// <param name="timeout">Seconds.</param>
	public LoadRemoteConfig(RemoteConfig config,  MonoBehaviour unityRunner, float timeout )
	{
		this.config = config;
		this.unityRunner = unityRunner;
		this.timeout = timeout;
	}
	/* (non-Javadoc)
	 * @see IInitStep#GetName ()
	 */
	public string GetName(){
		return "LoadRemoteConfig";
	}

	public IEnumerator Execute(){
		return DoRemoteLoad ();
	}

	/// <summary>
	/// Does the remote load.
	/// This *can* timeout, but timing out is a valid progression condition
	/// </summary>
	private IEnumerator DoRemoteLoad(){
		// Starts the timeout on the runner, in seconds, before the web load starts.
		IEnumerator timeoutRoutine = CancelConfigLoad();
		unityRunner.StartCoroutine(timeoutRoutine);
		yield return unityRunner.StartCoroutine(config.LoadFromWeb());
		// Drop the pending timeout once the web load returns so it cannot fire later.
		unityRunner.StopCoroutine(timeoutRoutine);

		// The cancel path already loads from disk, so skip it here to avoid loading twice.
		if (!remoteLoadCanceled && !config.Loaded) {
			config.LoadFromDisk ();
		}
		yield return null;
	}

	/// <summary>
	/// Cancels the config load once the timeout has passed.
	/// </summary>
	private IEnumerator CancelConfigLoad(){
		yield return new WaitForSeconds(timeout);
		// A load that finished in time is kept.
		if (!config.Loaded) {
			remoteLoadCanceled = true;
			config.CancelWebLoad = true;
			unityRunner.StopCoroutine("DoRemoteLoad");
			config.LoadFromDisk();
		}
	}
}
