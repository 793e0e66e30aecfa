/*
 * Runs an ad placement through a chain of states; each checks one condition in EnterState and then
 * passes the placement on or abandons it. The order is sale check, active check, new-user check,
 * payer check and group throttle. AttemptFillAdState then walks the placement's Networks list
 * until a network show state is entered, and fill callbacks lead to success or failure states.
 * AbandonPlacement restarts the chain at the active check with the fallback placement, or returns
 * to IdleAdState if there is none. Throttles are UTC timestamps in User.Dates under each
 * throttle's date key, read by the check states and written by UpdateThrottles.
 */
using System.Collections.Generic;
using Engine;
using UnityEngine;
using System;
public class AdMediationStateMachine : BaseStateMachine
{
	/// <summary>
	/// Counts consecutive triggers that arrived while a placement was still running; reset by every
	/// trigger that finds the machine idle.
	/// </summary>
	public int NotIdleFailures = 0;


	public AdMediationStateMachine()
	{
		TransitionTo(new IdleAdState());
	}

	/// <summary>
	/// Returns true only when the machine is idle and the named placement exists in the config for
	/// the current promo platform. A busy machine ignores the trigger. When five ignored triggers
	/// in a row have the counter at 5, the sixth pushes it to 6 and forces Idle, but that trigger
	/// still returns false and shows nothing.
	/// </summary>
	public bool TriggerPlacement(string placement)
	{
		AdLog("Trigger placement: " + placement);
		if (CurrentState is IdleAdState)
		{
			NotIdleFailures = 0;
			AdPlacement p = UserManager.Instance.User.LastBundleConfig.GetAdPlacements(Util.GetPromoPlatform()).Find(candidate => candidate.Name == placement);

			if(p != null)
			{
				// Starts with no fallback; SaleCheckAdState may put the requested placement behind
				// a sale as its fallback.
				TransitionTo(new SaleCheckAdState(p, null));
				return true;
			}
			else
			{
				AdLog("Configured placement not found");
			}
		}
		else
		{
			AdLog("State machine not idle. Ignored.");
			NotIdleFailures++;
			if (NotIdleFailures > 5)
			{
				// dunno why, but we were stuck in a state. force it back.
				TransitionTo(new IdleAdState());
			}
		}
		return false;
	}

	public void AdLog(string message)
	{
	}
}

public class AdPreloadStateMachine : BaseStateMachine
{
	public AdPreloadStateMachine()
	{
		// Uses the "PreloadOrder" placement, or "slot_machine_load" when that is absent, starting
		// at network index 0; if neither exists the preload state receives null.
		AdPlacement placement = UserManager.Instance.User.LastBundleConfig.GetAdPlacements(Util.GetPromoPlatform()).Find(p => p.Name == "PreloadOrder");
		if(placement == null)
		{
			placement = UserManager.Instance.User.LastBundleConfig.GetAdPlacements(Util.GetPromoPlatform()).Find(p => p.Name == "slot_machine_load");
		}
		TransitionTo(new AttemptPreloadAdState(placement, 0));
	}
}

public partial class AdState : BaseState
{
	public AdPlacement Placement;
	public AdPlacement FallbackPlacement;

	/// <summary>
	/// Logs the placement name with the state type on each entry; states without a placement, such
	/// as Idle, log as "Idle".
	/// </summary>
	public override void EnterState()
	{
		base.EnterState();
		if(Placement != null)
		{
			AdLog(Placement.Name + ": " + GetType().Name);
		}
		else
		{
			AdLog("Idle: " + GetType().Name);
		}
	}

	public void AdLog(string message)
	{
		(StateMachine as AdMediationStateMachine).AdLog(message);
	}

	public void AdStat(string eventName, Dictionary<string, object> eventParams)
	{
		StatsManager.Instance.LogEvent(eventName, eventParams, false, 0, false);
	}

	/// <summary>
	/// The fallback restarts at ActiveCheckAdState, so the fallback's own SaleCheck is not
	/// consulted. It carries no further fallback, so a second abandon ends in Idle. Example: "X"
	/// with SaleCheck "S" runs S with fallback X. If S is abandoned, X runs from the active check.
	/// If X is then abandoned, "adPlacementSkipped" is logged for X and the machine goes idle.
	/// </summary>
	public void AbandonPlacement()
	{
		if(FallbackPlacement != null)
		{
			StateMachine.TransitionTo(new ActiveCheckAdState(FallbackPlacement, null));
		}
		else
		{
			// no fallback, transition back to idle
			StatsManager.Instance.LogEvent("adPlacementSkipped", new Dictionary<string, object>() { {"placement", Placement.Name} });
			StateMachine.TransitionTo(new IdleAdState());
		}
	}

	/// <summary>
	/// Stamps the current UTC time on the group throttle (named after Placement.Group, else
	/// "default"). When the placement uses network throttles, it also stamps the throttle of the
	/// network at index, else "defaultNetwork". The check states then see both closed until
	/// ThrottleTime minutes pass. Example: Networks ["applovin","admob"] with index 1 stamps the
	/// "admob" throttle, or "defaultNetwork" if none has that name.
	/// </summary>
	public void UpdateThrottles(int index)
	{
		var group = Placement.Group;
		var throttle = UserManager.Instance.User.LastBundleConfig.AdThrottles.Find(t => t.Name == group);
		if (throttle == null)
		{
			throttle = UserManager.Instance.User.LastBundleConfig.AdThrottles.Find(t => t.Name == "default");
		}
		if (throttle != null)
		{
			UserManager.Instance.User.Dates[throttle.GetThrottleDateKey()] = DateTime.UtcNow;
		}

		if (Placement.UseNetworkThrottle)
		{
			var netName = "";
			if (Placement.Networks.Count > index)
			{
				netName = Placement.Networks[index];
			}
			throttle = UserManager.Instance.User.LastBundleConfig.AdThrottles.Find(t => t.Name == netName);
			if (throttle == null)
			{
				throttle = UserManager.Instance.User.LastBundleConfig.AdThrottles.Find(t => t.Name == "defaultNetwork");
			}
			if (throttle != null)
			{
				UserManager.Instance.User.Dates[throttle.GetThrottleDateKey()] = DateTime.UtcNow;
			}
		}
	}

}

/// <summary>
/// Resting state with no placement; TriggerPlacement only starts new work from here.
/// </summary>
public class IdleAdState : AdState
{
	public IdleAdState() : base(null, null)
	{
	}
}

public class SaleCheckAdState : AdState
{
	public SaleCheckAdState(AdPlacement placement, AdPlacement fallback) : base(placement, fallback)
	{
	}

	public override void EnterState()
	{
		base.EnterState();

		bool saleAdTransition = false;
		// When SaleCheck names another configured placement, that one runs first and the requested
		// placement becomes its fallback, replacing any fallback passed in. An unknown name just
		// runs the requested placement.
		if(!String.IsNullOrEmpty(Placement.SaleCheck))
		{
			AdPlacement p = UserManager.Instance.User.LastBundleConfig.GetAdPlacements(Util.GetPromoPlatform()).Find(candidate => candidate.Name == Placement.SaleCheck);
			if(p != null)
			{
				StateMachine.TransitionTo(new ActiveCheckAdState(p, Placement));
				saleAdTransition = true;
			}
		}

		if(!saleAdTransition)
		{
			StateMachine.TransitionTo(new ActiveCheckAdState(Placement, FallbackPlacement));
		}
	}
}

public class ActiveCheckAdState : AdState
{
	public ActiveCheckAdState(AdPlacement placement, AdPlacement fallback) : base(placement, fallback)
	{
	}

	public override void EnterState()
	{
		base.EnterState();

		// A nonzero "AdsDisabled" value abandons every placement, sale placements included.
		bool adsDisabled = UserManager.Instance.GetExperiment("AdsDisabled") != 0;
		if (Placement.IsActive && !adsDisabled)
		{
			StateMachine.TransitionTo(new NewUserStatusCheckAdState(Placement, FallbackPlacement));
		}
		else
		{
			AbandonPlacement();
		}
	}
}

public class NewUserStatusCheckAdState : AdState
{
	public NewUserStatusCheckAdState(AdPlacement placement, AdPlacement fallback) : base(placement, fallback)
	{
	}

	public override void EnterState()
	{
		base.EnterState();

		// Sale placements always pass; others need a level above 4 or an active stage whose ID is
		// at least 3. Example: level 3 on stage ID 2 abandons, while level 5 passes whatever the
		// stage.
		bool allow = Placement.IsSale || (UserManager.Instance.User.Level.LevelNum > 4 ||(StageManager.Instance.GetActiveStage() != null && !(StageManager.Instance.GetActiveStage().ID < 3)));
		if(allow)
		{
			StateMachine.TransitionTo(new PayerStatusCheckAdState(Placement, FallbackPlacement));
		}
		else
		{
			AbandonPlacement();
		}
	}
}

public class PayerStatusCheckAdState : AdState
{
	public PayerStatusCheckAdState(AdPlacement placement, AdPlacement fallback) : base(placement, fallback)
	{
	}

	public override void EnterState()
	{
		base.EnterState();
		bool isPayer = UserManager.Instance.User.Stats.PayerStatus;
		// The network payer flag is merged in only when the session is authenticated and the
		// "NoAdsForPayers" variant is 1; otherwise only the local Stats.PayerStatus counts.
		if (Astro.RocketNetwork.AuthenticationState == Astro.RocketNetwork.State.Authenticated)
		{
			if (Astro.NetworkConfig.Experiments.GetVariant("NoAdsForPayers") == 1)
			{
				isPayer = isPayer || Astro.RocketNetwork.PayerStatus;
			}
		}

		// Reduces to ShowToPayers or not a payer: payers only see placements marked ShowToPayers.
		if(Placement.ShowToPayers || (!Placement.ShowToPayers && !isPayer))
		{
			StateMachine.TransitionTo(new GroupThrottleCheckAdState(Placement, FallbackPlacement));
		}
		else
		{
			AbandonPlacement();
		}
	}
}

public class GroupThrottleCheckAdState : AdState
{
	public GroupThrottleCheckAdState(AdPlacement placement, AdPlacement fallback) : base(placement, fallback)
	{
	}

	public override void EnterState()
	{
		base.EnterState();
		bool groupOpen = false;

		// An empty Group uses "default", and a group with no matching throttle also falls back to
		// the "default" throttle.
		string group = "default";
		if(!String.IsNullOrEmpty(Placement.Group))
		{
			group = Placement.Group;
		}

		var throttle = UserManager.Instance.User.LastBundleConfig.AdThrottles.Find(t => t.Name == group);
		if (throttle == null)
		{
			throttle = UserManager.Instance.User.LastBundleConfig.AdThrottles.Find(t => t.Name == "default");
		}

		// With no throttle configured the group counts as closed; with no recorded date it counts
		// as open.
		if (throttle == null)
		{
			groupOpen = false;
		} 
		else if (UserManager.Instance.User.Dates.ContainsKey(throttle.GetThrottleDateKey()))
		{
			// Open only once strictly more than ThrottleTime minutes have passed. Example:
			// ThrottleTime 30 with the last stamp 20 minutes ago abandons the placement; at 31
			// minutes it proceeds.
			if ((DateTime.UtcNow - UserManager.Instance.User.Dates[throttle.GetThrottleDateKey()]).TotalMinutes > throttle.ThrottleTime)
			{
				groupOpen = true;
			}
		}
		else
		{
			groupOpen = true;
		}

		if(groupOpen)
		{
			StateMachine.TransitionTo(new AttemptFillAdState(Placement, FallbackPlacement, 0));
		}
		else
		{
			AbandonPlacement();
		}
	}
}

/// <summary>
/// Tries the network at FillIndex. A closed throttle or missing SDK enters a new AttemptFillAdState
/// at FillIndex + 1, and running past the end of Networks abandons the placement. Example: Networks
/// ["applovin","admob"] with AppLovin unavailable goes from index 0 to 1, then to ShowAdMobAdState.
/// </summary>
public class AttemptFillAdState : ShowAdState
{
	public AttemptFillAdState(AdPlacement placement, AdPlacement fallback, int index) : base(placement, fallback, index)
	{
	}

	public override void EnterState()
	{
		base.EnterState();
		bool networkOpen = false;

		if (Placement.Networks.Count > FillIndex)
		{
			string networkName = Placement.Networks[FillIndex];
			// Network throttles follow the group rules: "defaultNetwork" as fallback, closed if
			// none is configured, and open if never stamped or stamped more than ThrottleTime
			// minutes ago.
			if (Placement.UseNetworkThrottle)
			{
				var throttle = UserManager.Instance.User.LastBundleConfig.AdThrottles.Find(t => t.Name == networkName);
				if (throttle == null)
				{
					throttle = UserManager.Instance.User.LastBundleConfig.AdThrottles.Find(t => t.Name == "defaultNetwork");
				}

				if (throttle == null)
				{
					networkOpen = false;
				}
				else if (UserManager.Instance.User.Dates.ContainsKey(throttle.GetThrottleDateKey()))
				{
					TimeSpan diff = DateTime.UtcNow - UserManager.Instance.User.Dates[throttle.GetThrottleDateKey()];
					if (diff.TotalMinutes > throttle.ThrottleTime)
					{
						networkOpen = true;
					}
				}
				else
				{
					networkOpen = true;
				}
			}
			else
			{
				networkOpen = true;
			}

			// SDK availability overrides an open throttle; network names not listed here pass this
			// check.
			if ( (networkName == "chartboost" && !Util.HasChartboost()) || 
			     (networkName == "chartboostsecondary" && !Util.HasChartboost()) || 
			     (networkName == "chartboostxpromo" && !Util.HasChartboost()) || 
			     (networkName == "applovin" && !Util.HasApplovin())  || 
			     (networkName == "amazon" && !Util.HasAmazonAds()) ||
			 	 (networkName == "lifestreet" && !Util.HasLifestreetAds()) ||
				 (networkName == "admob" && !Util.HasAdMobAds()))
			{
				networkOpen = false;
			}
			if(networkOpen)
			{
				if(Placement.IsSale)
				{
					switch(networkName)
					{
						default:
							// No network shows a sale, so the next index is tried.
							StateMachine.TransitionTo(new AttemptFillAdState(Placement, FallbackPlacement, FillIndex + 1));
							break;
					}
				}
				else
				{
					// Logged once for each network actually handed a request, before its show
					// state is entered.
					AdStat("adRequested", new Dictionary<string, object>(){{"source", networkName},{"placement", Placement.Name}});
					switch(networkName)
					{
						case "chartboostsecondary":
							StateMachine.TransitionTo(new ShowSecondaryChartboostAdState(Placement, FallbackPlacement, FillIndex));
							break;
						case "chartboostxpromo":
							StateMachine.TransitionTo(new ShowCrossPromoChartboostAdState(Placement, FallbackPlacement, FillIndex));
							break;
						case "applovin":
							StateMachine.TransitionTo(new ShowAppLovinAdState(Placement, FallbackPlacement, FillIndex));
							break;
						case "lifestreet":
							StateMachine.TransitionTo(new ShowLifestreetAdState(Placement, FallbackPlacement, FillIndex));
							break;
						case "admob":
							StateMachine.TransitionTo(new ShowAdMobAdState(Placement, FallbackPlacement, FillIndex));
							break;
						// Any unmatched name, including "chartboost" and "amazon", lands in the
						// Chartboost state.
						default:
							StateMachine.TransitionTo(new ShowChartboostAdState(Placement, FallbackPlacement, FillIndex));
							break;
					}
				}
			}
			else
			{
				StateMachine.TransitionTo(new AttemptFillAdState(Placement, FallbackPlacement, FillIndex + 1));
			}
		}
		else
		{
			AbandonPlacement();
		}
	}
}

public class ShowAdState : AdState
{
	/// <summary>
	/// Position in Placement.Networks being tried; it is passed on to the success and failure
	/// states.
	/// </summary>
	public int FillIndex = 0;
	public string NetworkName;

	public ShowAdState(AdPlacement placement, AdPlacement fallback, int index) : base(placement, fallback)
	{
		FillIndex = index;

	}
	/// <summary>
	/// NetworkName is set by each subclass constructor; when it is empty the state change still
	/// happens but no stat is logged.
	/// </summary>
	public void AdFilled()
	{
		StateMachine.TransitionTo(new FillSuccessfullAdState(Placement, FallbackPlacement, FillIndex));
		if(!String.IsNullOrEmpty(NetworkName))
		{
			AdStat("adFilled", new Dictionary<string, object>(){{"source", NetworkName},{"placement", Placement.Name}});		
		}
	}

	public void AdFillFailed()
	{
		StateMachine.TransitionTo(new FillFailedAdState(Placement, FallbackPlacement, FillIndex));
		if(!String.IsNullOrEmpty(NetworkName))
		{
			AdStat("adNotFilled", new Dictionary<string, object>(){{"source", NetworkName},{"placement", Placement.Name}});
		}
	}
}

public class ShowAppLovinAdState : ShowAdState
{
	public ShowAppLovinAdState(AdPlacement placement, AdPlacement fallback, int index) : base(placement, fallback, index)
	{
		NetworkName = "applovin";
	}

	public override void EnterState()
	{
		base.EnterState();
		// Handlers are added on enter and the same ones are removed in ExitState, so a state that
		// has been left stops reacting to the shared listener's callbacks.
		AdManager.Instance.AppLovinListener.OnAdFilled += AppLovinListener_OnAdFilled;
		AdManager.Instance.AppLovinListener.OnAdFillFailed += AppLovinListener_OnAdFillFailed;
		AppLovin.ShowInterstitial();
	}

	public override void ExitState()
	{
		base.ExitState();
		AdManager.Instance.AppLovinListener.OnAdFilled -= AppLovinListener_OnAdFilled;
		AdManager.Instance.AppLovinListener.OnAdFillFailed -= AppLovinListener_OnAdFillFailed;
	}

	void AppLovinListener_OnAdFillFailed()
	{
		AdFillFailed();
	}

	void AppLovinListener_OnAdFilled()
	{
		AdFilled();
	}
}




public class ShowAdMobAdState : ShowAdState
{
	public ShowAdMobAdState(AdPlacement placement, AdPlacement fallback, int index) : base(placement, fallback, index)
	{
		NetworkName = "admob";
	}
	
	public override void EnterState()
	{
		base.EnterState();
		AdManager.Instance.AdmobListener.OnAdFilled += AdmobListener_OnAdFilled;
		AdManager.Instance.AdmobListener.OnAdFillFailed += AdmobListener_OnAdFillFailed;

		// AdMob loads first; the ad is shown from the filled callback, before AdFilled moves the
		// machine on.
		AdManager.Instance.AdmobListener.Load();
	}
	
	void AdmobListener_OnAdFillFailed()
	{
		Debug.Log("Admob fill failed.");
		AdFillFailed();
	}
	
	void AdmobListener_OnAdFilled()
	{
		Debug.Log("Admob fill succeeded; attempting to show now.");
		AdManager.Instance.AdmobListener.Show();
		AdFilled();
	}
	
	public override void ExitState()
	{
		// Handlers are removed before base.ExitState here, the reverse order of the AppLovin
		// state; both leave no handler attached.
		AdManager.Instance.AdmobListener.OnAdFilled -= AdmobListener_OnAdFilled;
		AdManager.Instance.AdmobListener.OnAdFillFailed -= AdmobListener_OnAdFillFailed;
		base.ExitState();
	}
}
