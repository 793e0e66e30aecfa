// Stand-in for the AppLovin ad SDK: a preload fills on the next frame (or fails to, while FailToFill is set) and show raises displayed and then hidden; events go as strings to the listener object's onAppLovinEventReceived.
using System.Reflection;
using UnityEngine;

public static class AppLovin
{
    // Set only by a test's own call: requests then fail to fill.
    public static bool FailToFill;

    private static string s_listenerName;
    private static bool s_preloaded;

    // There is no ad server to sign in to.
    public static void SetSdkKey(string sdkKey)
    {
    }

    public static void InitializeSdk()
    {
    }

    public static void SetUnityAdListener(string gameObjectName)
    {
        s_listenerName = gameObjectName;
    }

    public static bool HasPreloadedInterstitial()
    {
        return s_preloaded;
    }

    public static void PreloadInterstitial()
    {
        bool fail = FailToFill;
        StandInDriver.NextFrame(() =>
        {
            if (fail)
            {
                Send("LOADFAILED");
                return;
            }
            s_preloaded = true;
            Send("LOADEDINTER");
        });
    }

    // Shows the preloaded ad, or loads one first as the SDK does when none is preloaded.
    public static void ShowInterstitial()
    {
        bool fail = !s_preloaded && FailToFill;
        s_preloaded = false;
        StandInDriver.NextFrame(() =>
        {
            if (fail)
            {
                Send("LOADFAILED");
                return;
            }
            Send("DISPLAYEDINTER");
            Send("HIDDENINTER");
        });
    }

    // As the SDK's message to the named object: every script on it with the method gets the event.
    private static void Send(string eventName)
    {
        GameObject listener = s_listenerName == null ? null : Runtime.Find(s_listenerName);
        if (listener == null)
        {
            return;
        }
        foreach (Component component in listener.m_components.ToArray())
        {
            MethodInfo method = component is MonoBehaviour ? Runtime.FindMethod(component.GetType(), "onAppLovinEventReceived", 1) : null;
            if (method != null)
            {
                method.Invoke(component, new object[] { eventName });
            }
        }
    }
}
