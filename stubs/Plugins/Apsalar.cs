// Stand-in for the Apsalar analytics plugin: offline, logs every event it is given.
using System;
using System.Collections;
using System.Collections.Generic;

public static class Apsalar
{
    public static void SetAllowAutoIAPComplete(bool allow)
    {
        Log("SetAllowAutoIAPComplete " + allow);
    }

    public static void SendEvent(string name)
    {
        Log("SendEvent " + name);
    }

    public static void SendEvent(Dictionary<string, object> args, string name)
    {
        List<string> pairs = new List<string>();
        if (args != null)
        {
            foreach (KeyValuePair<string, object> pair in args)
                pairs.Add(pair.Key + "=" + pair.Value);
        }
        Log("SendEvent " + name + " {" + string.Join(", ", pairs) + "}");
    }

    private static void Log(string message)
    {
        UnityEngine.Debug.Log("[Apsalar] " + message);
    }
}
