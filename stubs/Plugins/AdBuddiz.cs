// Stand-in for the AdBuddiz interstitial ads plugin: offline, logs every call; no ad is ever ready to show.
using System;
using System.Collections;
using System.Collections.Generic;

public static class AdBuddizBinding
{
    public enum ABLogLevel
    {
        Info
    }

    public static void SetAndroidPublisherKey(string k)
    {
        Log("SetAndroidPublisherKey " + k);
    }

    public static void SetIOSPublisherKey(string k)
    {
        Log("SetIOSPublisherKey " + k);
    }

    public static void SetLogLevel(ABLogLevel l)
    {
        Log("SetLogLevel " + l);
    }

    public static void CacheAds()
    {
        Log("CacheAds");
    }

    public static bool IsReadyToShowAd()
    {
        Log("IsReadyToShowAd -> False");
        return false;
    }

    public static void ShowAd()
    {
        Log("ShowAd (no ad offline)");
    }

    private static void Log(string message)
    {
        UnityEngine.Debug.Log("[AdBuddiz] " + message);
    }
}
