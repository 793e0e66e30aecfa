/*
 * Relays ad availability between a native Android bridge class and the Chartboost and AppLovin
 * listeners. The bridge calls requestAd, showAd and destroyAd by method name. Init subscribes to
 * the listeners' events, and each one is turned into a static OnLoaded or OnClosed call on the
 * Java class with a platform tag. Those Java calls are queued through UnityRunner rather than made
 * inside the SDK callback. Init must run before requestAd needs to preload, because only Init sets
 * the listener fields.
 */
using UnityEngine;

public class AdmobCustomEventListener : MonoBehaviour
{
    /// <summary>
    /// Both listeners are set only by Init and stay null until it runs.
    /// </summary>
    private ChartboostStatusListener chartboostListener;
    private AppLovinStatusListener applovinListener;

    /// <summary>
    /// Fully qualified name of the Java class that receives every static call made from this
    /// component.
    /// </summary>
    private static string PLUGIN_NAME = "com.calretro.admobcustominterstitial.SimpleUnityBridge";


    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Maps each listener event to a tag. For example, AppLovin's OnInterHidden, which the listener
    /// raises for its hidden-rewarded event, is reported as "applovin-reward". Calling Init twice
    /// subscribes every handler twice, and each notification is then sent twice.
    /// </summary>
    public void Init(ChartboostStatusListener chartboost, AppLovinStatusListener applovin)
    {
        chartboostListener = chartboost;
        applovinListener = applovin;
        chartboostListener.OnClosed += chartboostListener_OnClosed;
        chartboostListener.OnPreloaded += chartboostListener_OnPreloaded;
        chartboostListener.OnRewardAdClosed += chartboostListenerr_OnRewardClosed;
        chartboostListener.OnRewardAdLoaded += chartboostListenerr_OnRewardLoaded;
        applovinListener.OnClosed += applovinListener_OnClosed;
        applovinListener.OnPreloaded += applovinListener_OnPreloaded;
        applovinListener.OnInterHidden += applovinListener_OnRewardClosed;
        applovinListener.OnRewardAdLoaded += applovinListener_OnRewardLoaded;
    }

    /// <summary>
    /// Forwards app pause and resume to the Java side as static OnPause or OnResume calls.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        using (var myClass = new AndroidJavaClass(PLUGIN_NAME))
        {
            myClass.CallStatic(pauseStatus ? "OnPause" : "OnResume");
        }
    }

    void chartboostListener_OnClosed()
    {
        adClosed("chartboost");
    }

    void chartboostListener_OnPreloaded()
    {
        // notify bridge
        adCached("chartboost");
    }

    void chartboostListenerr_OnRewardClosed()
    {
        adClosed("chartboost-reward");
    }

    void chartboostListenerr_OnRewardLoaded()
    {
        adCached("chartboost-reward");
    }

    void applovinListener_OnClosed()
    {
        adClosed("applovin");
    }

    void applovinListener_OnRewardClosed()
    {
        adClosed("applovin-reward");
    }

    void applovinListener_OnPreloaded()
    {
        // notify bridge
        adCached("applovin");
    }

    void applovinListener_OnRewardLoaded()
    {
        adCached("applovin-reward");
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The bridge asks for an interstitial; an ad already cached is reported back at once, else
    /// the listener's OnPreloaded reports it.
    /// </summary>
    public void requestAd(string platform)
    {
        // Only "chartboost" and "applovin" are recognised; any other platform string falls through
        // every branch and nothing is reported back.
        if ((platform == "chartboost" && ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Default)) || (platform == "applovin" && AppLovin.HasPreloadedInterstitial()))
        {
            adCached(platform);
        }
        else if (platform == "chartboost")
        {
            chartboostListener.Preload();
        }
        else if (platform == "applovin")
        {
            applovinListener.Preload();
        }
    }

    public void showAd(string platform)
    {
        if (platform == "chartboost")
        {
            ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
        }
        else if (platform == "applovin")
        {
            AppLovin.ShowInterstitial();
        }
    }

    /// <summary>
    /// The Java call runs later, when UnityRunner executes the queued action, not in the caller's
    /// frame.
    /// </summary>
    void adCached(string platform)
    {
        UnityRunner.Instance.QueueAction(() =>
        {
            using (var myClass = new AndroidJavaClass(PLUGIN_NAME))
            {
                myClass.CallStatic("OnLoaded", platform);
                Debug.Log("CUSTOM: Admob notify cached successfully callback from unity plugin for: " + platform);
            }
        });
    }

    /// <summary>
    /// Same queued pattern as adCached, but it calls the static OnClosed method.
    /// </summary>
    void adClosed(string platform)
    {
        UnityRunner.Instance.QueueAction(() =>
        {
            using (var myClass = new AndroidJavaClass(PLUGIN_NAME))
            {
                myClass.CallStatic("OnClosed", platform);
                Debug.Log("CUSTOM: Ad closed successfully callback from unity plugin for: " + platform);
            }
        });
    }

    /// <summary>
    /// Only logs; nothing is released or unsubscribed here.
    /// </summary>
    public void destroyAd(string platform)
    {
        Debug.Log("CUSTOM: Ad destroyed for:" + platform);
    }

}
