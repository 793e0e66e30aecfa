/*
 * Shows the remote config's source and version on an attached GUIText that starts hidden, colored
 * by source; callers can overwrite the text or toggle it visible.
 */
using UnityEngine;
using System.Collections.Generic; //to be able to use the dictionary

public class ConfigTracker : MonoBehaviour
{
	private static Dictionary<string, int> _pendingReports;
	// Use this for initialization
	void Start ()
	{
		// Without a GUIText the script disables itself and skips setup.
		if (!GetComponent<GUIText>()) {
			enabled = false;
			return;
		}
		updateText ();
		GetComponent<GUIText>().enabled = false;
	}

	// optional way to set the Text after start
	public void updateText(){
		// Any other source value keeps the current color but still updates the text.
		switch(RemoteConfig.CONFIG_LOADED_FROM)
		{
			case "Web":
				GetComponent<GUIText>().material.color = Color.green; 
				break;
			case "Disk":
				GetComponent<GUIText>().material.color = Color.white; 
				break;
			case "App":
				GetComponent<GUIText>().material.color = Color.yellow; 
				break;
		}
		GetComponent<GUIText>().text = "Using Config " + RemoteConfig.CONFIG_LOADED_FROM +  " version "  + RemoteConfig.LastLoadedVersion;
	}

	public void setText(string inStr){
		GetComponent<GUIText>().text = inStr;
	}

	public void ToggleVisible(bool visible){
		GetComponent<GUIText>().enabled = visible;
	}

}
