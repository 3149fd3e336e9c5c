// Stand-in for the AdBuddiz interstitial ads plugin: offline, logs every call. Once CacheAds has been called a local
// interstitial is ready; showing it only logs it (nothing is drawn), and the next one is ready at once.
using System;
using System.Collections;
using System.Collections.Generic;

public static class AdBuddizBinding
{
    private static bool m_cached;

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
        m_cached = true;
    }

    public static bool IsReadyToShowAd()
    {
        Log("IsReadyToShowAd -> " + m_cached);
        return m_cached;
    }

    public static void ShowAd()
    {
        Log("ShowAd: local interstitial shown and closed");
    }

    private static void Log(string message)
    {
        UnityEngine.Debug.Log("[AdBuddiz] " + message);
    }
}
