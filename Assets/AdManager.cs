/*
 * Owns the ad SDK listeners and the ad mediation state machine as a lazily created singleton. Game
 * code asks for ads through it. TriggerAdHook saves the user and passes a placement name to
 * AdMediationStateMachine, which runs the checks and network attempts. PreloadAds separately
 * starts one shared preload machine.
 */
using System.Collections.Generic;
using Engine;
using System;
using UnityEngine;

public class AdManager
{
	private static AdManager instance;
	public AppLovinStatusListener AppLovinListener;
	public AdmobStatusListener AdmobListener;
	public ChartboostStatusListener ChartboostListener;
	public AdMediationStateMachine AdAndSaleStateMachine;
	public static AdPreloadStateMachine AdPreloadStateMachine;
	public bool LoadedLobbyOnce = false;

	public string LastSalePlacement ="";
	public bool WaitingForPostBonusAd = false;
	private string lastRequestAdHook = null;

	/// <summary>
	/// Needs an AdmobCustomEventListener in the loaded scene when Instance is first read, because
	/// the constructor hands it the new Chartboost and AppLovin listeners.
	/// </summary>
	private AdManager()
	{
		AppLovin.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");
		AppLovin.InitializeSdk();

		AppLovinListener = new GameObject("AppLovinStatusListener").AddComponent<AppLovinStatusListener>();
		ChartboostListener = new GameObject("ChartboostStatusListener").AddComponent<ChartboostStatusListener>();
		AdmobListener = new GameObject("AdmobListener").AddComponent<AdmobStatusListener>();
		
		UnityEngine.Object.FindObjectOfType<AdmobCustomEventListener>().Init(ChartboostListener, AppLovinListener);
		
		AdAndSaleStateMachine = new AdMediationStateMachine();
	}

	public static AdManager Instance
    {
        get
        {
            if (instance == null)
            {
				instance = new AdManager();
            }
            return instance;
        }
    }

	public void PreloadAds()
	{
		if (UserManager.Instance.GetExperiment("AdsDisabled") == 0)
		{
			// The preload machine is static, so it is built at most once per run however often
			// PreloadAds is called. It is not built while the "AdsDisabled" experiment is nonzero.
			if (AdPreloadStateMachine == null)
				AdPreloadStateMachine = new AdPreloadStateMachine();
		}
	}

	public void TriggerAdHook(string name, bool blockable = true)
	{
		// Hooks passed with blockable false still fire during a tournament.
		if (blockable && PersistedLogicManager.Instance.TournamentManager.IsTournamentRunning())
		{
			Debug.Log("Blocked ad due to tournament");
			return;
		}

		UserManager.Instance.Save(true);
		// TriggerPlacement's bool result is dropped here; a trigger ignored by a busy machine is
		// only counted inside the machine.
		AdAndSaleStateMachine.TriggerPlacement(name);
	}

	public void LogEvent(string eventName, string source)
	{
		// A null or empty source logs the event with an empty parameter dictionary, with no
		// "source" entry.
		if(string.IsNullOrEmpty(source))
		{
			StatsManager.Instance.LogEvent(eventName, new Dictionary<string, object>());
			return;
		}

		StatsManager.Instance.LogEvent(eventName, new Dictionary<string, object> {
			{ "source", source },
		});	
	}
}
