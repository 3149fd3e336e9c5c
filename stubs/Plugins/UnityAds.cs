// Stand-in for the Unity Ads (Applifier) video ads plugin: offline, logs every call and keeps the callbacks it is
// given; no campaign is ever available, so nothing can be shown and no callback is called.
using System;
using System.Collections;
using System.Collections.Generic;

public static class UnityAds
{
    private static Action m_campaignsAvailable;
    private static Action m_campaignsFetchFailed;
    private static Action m_show;
    private static Action m_hide;
    private static Action m_videoStarted;
    private static Action<string, bool> m_videoCompleted;

    public static void setCampaignsAvailableDelegate(Action action)
    {
        Log("setCampaignsAvailableDelegate");
        m_campaignsAvailable = action;
    }

    public static void setCampaignsFetchFailedDelegate(Action action)
    {
        Log("setCampaignsFetchFailedDelegate");
        m_campaignsFetchFailed = action;
    }

    public static void setShowDelegate(Action action)
    {
        Log("setShowDelegate");
        m_show = action;
    }

    public static void setHideDelegate(Action action)
    {
        Log("setHideDelegate");
        m_hide = action;
    }

    public static void setVideoStartedDelegate(Action action)
    {
        Log("setVideoStartedDelegate");
        m_videoStarted = action;
    }

    public static void setVideoCompletedDelegate(Action<string, bool> action)
    {
        Log("setVideoCompletedDelegate");
        m_videoCompleted = action;
    }

    public static bool canShow()
    {
        Log("canShow -> False");
        return false;
    }

    public static bool canShowAds()
    {
        Log("canShowAds -> False");
        return false;
    }

    public static bool show(string zoneId)
    {
        Log("show " + zoneId + " -> False (no campaign offline)");
        return false;
    }

    private static void Log(string message)
    {
        UnityEngine.Debug.Log("[UnityAds] " + message);
    }
}
