/*
 * Receives AppLovin SDK events as plain strings and turns them into the base listener events, plus
 * three events of its own for rewarded ads. Init hands the SDK this GameObject's name once,
 * guarded by a flag, so Start and Preload can both call it. Preload either reports a cached
 * interstitial at once or starts a load whose result arrives later through
 * onAppLovinEventReceived.
 */
using UnityEngine;

// this class is the event handler for all AppLovin events
// added to applovin object prefab
public class AppLovinStatusListener : AdStatusListener
{
    public event System.Action OnRewardAdLoaded;
    public event System.Action<double> OnRewardApproved;
    public event System.Action OnInterHidden;

    private bool initialized;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(gameObject);
        Init();
    }

    void Init()
    {
        if (!initialized)
		{
            // The SDK is given the object's name, so renaming the GameObject changes where events
            // are sent.
            AppLovin.SetUnityAdListener(gameObject.name);
		}

        initialized = true;
    }

    public void onAppLovinEventReceived(string eventName)
    {
        Debug.Log("APP LOVIN EVENT: " + eventName);

        const string displayedInter = "DISPLAYEDINTER";
        const string loadFail = "LOADFAILED";
        const string loadedInter = "LOADEDINTER";
        const string loadedRewarded = "LOADEDREWARDED";
        const string hideRewarded = "HIDDENREWARDED";
        const string rewardApproved = "REWARDAPPROVEDINFO";
        const string hideInter = "HIDDENINTER";


        // Checked with Contains and before the exact matches, because this message carries extra
        // fields. The message must have at least three '|' parts: "REWARDAPPROVEDINFO|10|coins"
        // gives 10. The invariant culture means "2.5" parses the same in every locale.
        if (eventName.Contains(rewardApproved))
        {
            char[] pipDelimiter = {'|'};
            string[] splitString = eventName.Split(pipDelimiter);
            double numPoints = double.Parse(splitString[1], System.Globalization.CultureInfo.InvariantCulture);
            string currency = splitString[2];
            if (OnRewardApproved != null) { OnRewardApproved(numPoints); }
        }
        else if (eventName.Equals("LOADED") || eventName.Equals(loadedInter))
        {
            // Preloaded is raised before filled, so the bridge is told about the cached ad before
            // any preload state reacts.
            RaiseOnPreloaded();
            RaiseAdFilled();
        }
        else if (eventName.Equals(displayedInter))
        {
            RaiseAdFilled();
        }
        else if (eventName.Equals(loadFail))
        {
            RaiseAdFillFailed();
        }
        else if (eventName.Equals(loadedRewarded))
        {
            if (OnRewardAdLoaded != null) { OnRewardAdLoaded(); }
        }
        else if (eventName.Equals(hideRewarded))
        {
            // The hidden-rewarded event is raised as OnInterHidden.
            if (OnInterHidden != null) { OnInterHidden(); }
        }
        else if (eventName.Equals(hideInter))
        {
            RaiseOnClosed();
        }
        
    }

    public override void Preload()
    {
        Init();
        // When an ad is already cached, fill is raised synchronously during this call.
        if (AppLovin.HasPreloadedInterstitial())
        {
            RaiseAdFilled();
        }
        else
        {
            AppLovin.PreloadInterstitial();
        }
    }
}
