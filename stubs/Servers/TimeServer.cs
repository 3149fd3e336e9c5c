// Stand-in for the game's time server, which OnlineTimeManager asks for the current time: it cannot be had, so this
// answers every request on the next frame (through the engine loop, as a reply from the network would come) with
// this machine's clock. Nothing dials out.
using System;

public static class TimeServer
{
    /// <summary>
    /// Asks for the current time; callback gets it on the next frame.
    /// </summary>
    public static void RequestTime(Action<DateTime> callback)
    {
        UnityEngine.Debug.Log("[TimeServer] time requested");
        UnityEngine.Engine.Post(() => callback(DateTime.Now));
    }
}
