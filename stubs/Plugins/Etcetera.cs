// Stand-in for the Prime31 Etcetera (Android) plugin: offline, logs what it is asked. An alert stays pending until
// the host answers it (EtceteraAndroid.AnswerAlert), as the user would; local notifications are only logged.
using System;
using System.Collections;
using System.Collections.Generic;

public static class EtceteraAndroid
{
    // The alert on screen: null when none.
    private static string m_alertTitle;
    private static string m_alertMessage;
    private static string m_alertButton;

    private static int m_lastNotificationId;

    /// <summary>
    /// HOST HOOK: the alert on screen as "title: message [button]", or null when none.
    /// </summary>
    public static string PendingAlert
    {
        get
        {
            if (m_alertTitle == null)
                return null;
            return m_alertTitle + ": " + m_alertMessage + " [" + m_alertButton + "]";
        }
    }

    public static void showAlert(string title, string message, string positiveButton)
    {
        m_alertTitle = title ?? string.Empty;
        m_alertMessage = message ?? string.Empty;
        m_alertButton = positiveButton ?? string.Empty;
        Log("showAlert " + PendingAlert);
    }

    /// <summary>
    /// HOST HOOK: answers the alert on screen as the user would. "cancel" dismisses it (alertCancelledEvent);
    /// anything else presses the button of that name (alertButtonClickedEvent(button)). The event comes on the next
    /// frame. Returns false, and raises nothing, when no alert is showing.
    /// </summary>
    public static bool AnswerAlert(string button)
    {
        if (m_alertTitle == null)
        {
            Log("AnswerAlert " + button + ": no alert is showing");
            return false;
        }

        Log("AnswerAlert " + button + " to " + PendingAlert);
        m_alertTitle = null;
        m_alertMessage = null;
        m_alertButton = null;

        UnityEngine.Engine.Post(() =>
        {
            if (button == "cancel")
                EtceteraAndroidManager.RaiseAlertCancelled();
            else
                EtceteraAndroidManager.RaiseAlertButtonClicked(button);
        });
        return true;
    }

    public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData)
    {
        int id = ++m_lastNotificationId;
        Log("scheduleNotification " + id + " in " + secondsFromNow + " s: " + title + " / " + subtitle + " / " + tickerText + " / " + extraData);
        return id;
    }

    public static void cancelNotification(int notificationId)
    {
        Log("cancelNotification " + notificationId);
    }

    internal static void Log(string message)
    {
        UnityEngine.Debug.Log("[Etcetera] " + message);
    }
}

public static class EtceteraAndroidManager
{
    public static event Action<string> alertButtonClickedEvent;
    public static event Action alertCancelledEvent;

    internal static void RaiseAlertButtonClicked(string button)
    {
        EtceteraAndroid.Log("-> alertButtonClickedEvent " + button);
        if (alertButtonClickedEvent != null)
            alertButtonClickedEvent(button);
    }

    internal static void RaiseAlertCancelled()
    {
        EtceteraAndroid.Log("-> alertCancelledEvent");
        if (alertCancelledEvent != null)
            alertCancelledEvent();
    }
}
