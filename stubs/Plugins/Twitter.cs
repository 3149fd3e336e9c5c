// Stand-in for the Prime31 Twitter (Android) plugin: offline, logs what it is asked and plays a local user.
// The log-in dialog succeeds on the next frame; a status update is reported through tweetSheetCompletedEvent on the
// next frame (true while logged in). Nothing is posted anywhere.
using System;
using System.Collections;
using System.Collections.Generic;

public static class TwitterAndroid
{
    // The screen name of the local user the stand-in logs in as.
    private const string USER_NAME = "local_player";

    private static bool m_loggedIn;

    public static void init(string consumerKey, string consumerSecret)
    {
        Log("init " + consumerKey);
    }

    public static void showLoginDialog()
    {
        Log("showLoginDialog");
        UnityEngine.Engine.Post(() =>
        {
            m_loggedIn = true;
            TwitterManager.RaiseLoginSucceeded(USER_NAME);
        });
    }

    public static void postStatusUpdate(string status)
    {
        Log("postStatusUpdate " + status);
        bool posted = m_loggedIn;
        UnityEngine.Engine.Post(() => TwitterManager.RaiseTweetSheetCompleted(posted));
    }

    public static void logout()
    {
        Log("logout");
        m_loggedIn = false;
    }

    internal static void Log(string message)
    {
        UnityEngine.Debug.Log("[Twitter] " + message);
    }
}

public static class TwitterManager
{
    public static event Action<string> loginSucceededEvent;
#pragma warning disable 0067 // the local log-in never fails, but the game subscribes to it
    public static event Action<string> loginFailedEvent;
#pragma warning restore 0067
    public static event Action<bool> tweetSheetCompletedEvent;

    internal static void RaiseLoginSucceeded(string userName)
    {
        TwitterAndroid.Log("-> loginSucceededEvent " + userName);
        if (loginSucceededEvent != null)
            loginSucceededEvent(userName);
    }

    internal static void RaiseTweetSheetCompleted(bool success)
    {
        TwitterAndroid.Log("-> tweetSheetCompletedEvent " + success);
        if (tweetSheetCompletedEvent != null)
            tweetSheetCompletedEvent(success);
    }
}
