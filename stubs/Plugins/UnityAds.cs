// Stand-in for the Unity Ads (Applifier) video ads plugin: offline, logs every call and keeps the callbacks it is
// given. A local campaign is available on the next frame after the game gives its callback; show plays a local
// rewarded video over the next frames (show, video started, video completed with the reward key REWARD_ITEM_KEY, not
// skipped, hide). Nothing is drawn or fetched.
using System;
using System.Collections;
using System.Collections.Generic;

public static class UnityAds
{
    // The reward item of the local video zone, in the "currency_amount" form of the Unity Ads dashboard.
    private const string REWARD_ITEM_KEY = "crystal_5";

    private static bool m_campaignsAvailable;

    private static Action m_show;
    private static Action m_hide;
    private static Action m_videoStarted;
    private static Action<string, bool> m_videoCompleted;

    public static void setCampaignsAvailableDelegate(Action action)
    {
        Log("setCampaignsAvailableDelegate");
        UnityEngine.Engine.Post(() =>
        {
            m_campaignsAvailable = true;
            Log("-> campaigns available (a local video)");
            action();
        });
    }

    public static void setCampaignsFetchFailedDelegate(Action action)
    {
        Log("setCampaignsFetchFailedDelegate");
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
        Log("canShow -> " + m_campaignsAvailable);
        return m_campaignsAvailable;
    }

    public static bool canShowAds()
    {
        Log("canShowAds -> " + m_campaignsAvailable);
        return m_campaignsAvailable;
    }

    public static bool show(string zoneId)
    {
        Log("show " + zoneId + " -> " + m_campaignsAvailable);
        if (!m_campaignsAvailable)
            return false;

        UnityEngine.Engine.Post(() =>
        {
            Log("-> show, video started");
            Call(m_show);
            Call(m_videoStarted);
            UnityEngine.Engine.Post(() =>
            {
                Log("-> video completed " + REWARD_ITEM_KEY + " (not skipped), hide");
                if (m_videoCompleted != null)
                    m_videoCompleted(REWARD_ITEM_KEY, false);
                Call(m_hide);
            });
        });
        return true;
    }

    private static void Call(Action action)
    {
        if (action != null)
            action();
    }

    private static void Log(string message)
    {
        UnityEngine.Debug.Log("[UnityAds] " + message);
    }
}
