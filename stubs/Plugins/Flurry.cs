// Stand-in for the Prime31 Flurry (Android) analytics plugin: offline, logs every session and event it is given.
using System;
using System.Collections;
using System.Collections.Generic;

public static class FlurryAndroid
{
    public static void onStartSession(string apiKey, bool initializeInMainThread, bool enableTestAds, bool enableLogging)
    {
        Log("onStartSession " + apiKey + " " + initializeInMainThread + " " + enableTestAds + " " + enableLogging);
    }

    public static void logEvent(string eventName, bool isTimed)
    {
        Log("logEvent " + eventName + (isTimed ? " (timed)" : ""));
    }

    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        List<string> pairs = new List<string>();
        if (parameters != null)
        {
            foreach (KeyValuePair<string, string> pair in parameters)
                pairs.Add(pair.Key + "=" + pair.Value);
        }
        Log("logEvent " + eventName + (isTimed ? " (timed)" : "") + " {" + string.Join(", ", pairs) + "}");
    }

    public static void endTimedEvent(string eventName)
    {
        Log("endTimedEvent " + eventName);
    }

    private static void Log(string message)
    {
        UnityEngine.Debug.Log("[Flurry] " + message);
    }
}
