/*
 * Forwards a tracking event to a Java activity on Android by reading its static OverrideInstance
 * and calling sendEvent. On every other platform it does nothing.
 */
using P31RestKit.TinyJSON;
using UnityEngine;

public class AdXTracking
{
	public static void SendAdXEvent(string clientID, string eventname, string valuestr, string currency)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.zalnolixentertainment.AdXOverride.AdXActivity");
			AndroidJavaObject overrideInstance = androidJavaClass.GetStatic<AndroidJavaObject>("OverrideInstance");
			// A null instance skips the call.
			if (overrideInstance != null)
			{
				overrideInstance.Call("sendEvent", new object[]
				{
					eventname,
					valuestr,
					currency
				});
			}
		}
	}
}
