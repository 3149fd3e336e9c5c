// Stand-in for the business-intelligence collector that BIAnatylitcs sends its event sets to (OPENING,
// REAL_TRANSACTION, VIRTUAL_TRANSACTION). The collector cannot be had and the code names no address, so this only logs
// each set it is given. Nothing dials out.
using System.Collections.Generic;

public static class BIServer
{
    public static void Send(string eventName, Dictionary<string, string> parameters)
    {
        List<string> pairs = new List<string>();
        foreach (KeyValuePair<string, string> pair in parameters)
            pairs.Add(pair.Key + "=" + pair.Value);
        UnityEngine.Debug.Log("[BI] " + eventName + " {" + string.Join(", ", pairs) + "}");
    }
}
