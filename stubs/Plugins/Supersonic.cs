// Stand-in for the Supersonic offer wall plugin: offline, logs every call. It plays a local account: with demo
// campaigns on ("demoCampaigns" = 1 in the init parameters) one demo offer is available after init
// (onInitSuccessEvent with "availableAds" on the next frame, or onInitFailEvent without demo campaigns); showing the
// wall completes the demo offer, worth DEMO_CREDITS, on the next frame (onAdFinishedEvent with "credits").
using System;
using System.Collections.Generic;

public static class Supersonic
{
    // The credits the demo offer earns.
    private const int DEMO_CREDITS = 100;

    private static bool m_demoCampaigns;

    public static void initOfferWall(string applicationKey, string userId, Dictionary<string, object> parameters)
    {
        m_demoCampaigns = parameters != null && parameters.ContainsKey("demoCampaigns") && Convert.ToInt32(parameters["demoCampaigns"]) == 1;
        Log("initOfferWall " + applicationKey + " " + userId + " demoCampaigns=" + m_demoCampaigns);
        UnityEngine.Engine.Post(() =>
        {
            Dictionary<string, object> answer = new Dictionary<string, object>();
            if (m_demoCampaigns)
            {
                answer.Add("availableAds", 1);
                Log("-> onInitSuccessEvent availableAds=1");
                SupersonicManager.RaiseInitSuccess(answer);
            }
            else
            {
                answer.Add("error", "no offers offline");
                Log("-> onInitFailEvent no offers offline");
                SupersonicManager.RaiseInitFail(answer);
            }
        });
    }

    public static void showOfferWall()
    {
        Log("showOfferWall" + (m_demoCampaigns ? ": the demo offer completes" : ": no offers"));
        if (!m_demoCampaigns)
            return;

        UnityEngine.Engine.Post(() =>
        {
            Dictionary<string, object> answer = new Dictionary<string, object>();
            answer.Add("credits", DEMO_CREDITS);
            Log("-> onAdFinishedEvent credits=" + DEMO_CREDITS);
            SupersonicManager.RaiseAdFinished(answer);
        });
    }

    private static void Log(string message)
    {
        UnityEngine.Debug.Log("[Supersonic] " + message);
    }
}

public static class SupersonicManager
{
    public static event Action<Dictionary<string, object>> onInitSuccessEvent;
    public static event Action<Dictionary<string, object>> onInitFailEvent;
    public static event Action<Dictionary<string, object>> onAdFinishedEvent;
#pragma warning disable 0067 // the demo offer never runs out, but the game subscribes to it
    public static event Action noMoreOffersEvent;
#pragma warning restore 0067

    internal static void RaiseInitSuccess(Dictionary<string, object> answer)
    {
        if (onInitSuccessEvent != null)
            onInitSuccessEvent(answer);
    }

    internal static void RaiseInitFail(Dictionary<string, object> answer)
    {
        if (onInitFailEvent != null)
            onInitFailEvent(answer);
    }

    internal static void RaiseAdFinished(Dictionary<string, object> answer)
    {
        if (onAdFinishedEvent != null)
            onAdFinishedEvent(answer);
    }
}
