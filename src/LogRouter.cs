/*
 * Registers with Unity's log callback when constructed and re-raises only errors and exceptions
 * through two static events. Repeats are dropped: each message is hashed from its condition, stack
 * trace and log type. A hash found among the last few reported messages is skipped. Warnings,
 * asserts and plain logs are neither raised nor recorded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LogRouter
{
    public delegate void LogEvent(string type, string condition, string stack);

    public static event LogEvent OnExceptionLogEvent;
    public static event LogEvent OnErrorLogEvent;

    #region Class members section

    /// <summary>
    /// Size of the sliding window of remembered hashes. With 10, the eleventh reported message
    /// pushes out the oldest.
    /// </summary>
    const int HASHED_EVENTS_COUNT = 10;

    private List<int> m_hashedEvents;

    #endregion

    #region Constructor section

    public LogRouter()
    {
        m_hashedEvents = new List<int>();

        Application.RegisterLogCallback(HandleLogEvent);
    }

    #endregion

    #region Event handlers section

    private void HandleLogEvent(string condition, string stacktrace, LogType logType)
    {
        int hash = HashLogEvent(condition, stacktrace, logType.ToString());

        // The duplicate check comes before the type filter. Only errors and exceptions are ever
        // added, so ignored log types never enter the window.
        if (m_hashedEvents.Contains(hash)) {
            // This event was already hashed before
            return;
        }

        if (logType == LogType.Warning ||
            logType == LogType.Assert  ||
            logType == LogType.Log) {
            // Only report the following logs: exception and error
            return;
        }

        if (logType == LogType.Exception) {
            if (OnExceptionLogEvent != null) {
                OnExceptionLogEvent(logType.ToString(), condition, stacktrace);
            }
        }

        if (logType == LogType.Error) {
            if (OnErrorLogEvent != null) {
                OnErrorLogEvent(logType.ToString(), condition, stacktrace);
            }
        }

        // Keep track of the last hashed events
        m_hashedEvents.Add(hash);
        // Trims from the front, so the list acts as a first-in, first-out window of the most
        // recently reported messages.
        if (m_hashedEvents.Count > HASHED_EVENTS_COUNT) {
            m_hashedEvents.RemoveAt(0);
        }
    }

    #endregion

    #region Helper functions section

    private int HashLogEvent(string a, string b, string c)
    {
        string hash = string.Format("{0}:{1}:{2}", a, b, c);
        return hash.GetHashCode();
    }

    #endregion
}
