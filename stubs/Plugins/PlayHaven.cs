// Stand-in for the PlayHaven SDK (content placements and rewards): offline, logs every content request. A request
// gets an increasing id and completes on the next frame (OnRequestCompleted) with no content shown and no reward.
using System;
using System.Collections;
using System.Collections.Generic;

namespace PlayHaven
{
    /// <summary>
    /// A reward granted by a content unit. The offline stand-in never grants one.
    /// </summary>
    public class Reward
    {
        public string name { get; private set; }
        public int quantity { get; private set; }
    }

    /// <summary>
    /// A purchase offered by a content unit. The game only names the type.
    /// </summary>
    public class Purchase
    {
    }
}

public class PlayHavenManager : UnityEngine.MonoBehaviour
{
    public delegate void RewardTriggerHandler(int requestId, PlayHaven.Reward reward);
    public delegate void SuccessHandler(int requestId);

    private static PlayHavenManager m_instance;
    private static int m_lastRequestId;

#pragma warning disable 0067 // the offline stand-in grants no reward, but the game subscribes to it
    public event RewardTriggerHandler OnRewardGiven;
#pragma warning restore 0067
    public event SuccessHandler OnRequestCompleted;

    /// <summary>
    /// The live manager; one is made on a new GameObject "PlayHavenManager" when none exists.
    /// </summary>
    public static PlayHavenManager instance
    {
        get { return Live(); }
    }

    /// <summary>
    /// The same manager as instance (the game uses both casings).
    /// </summary>
    public static PlayHavenManager Instance
    {
        get { return Live(); }
    }

    private static PlayHavenManager Live()
    {
        if (m_instance == null)
            m_instance = UnityEngine.Object.FindObjectOfType(typeof(PlayHavenManager)) as PlayHavenManager;

        if (m_instance == null)
        {
            UnityEngine.Debug.Log("[PlayHaven] creating PlayHavenManager");
            m_instance = new UnityEngine.GameObject("PlayHavenManager").AddComponent<PlayHavenManager>();
        }
        return m_instance;
    }

    private void Awake()
    {
        if (m_instance == null)
            m_instance = this;
    }

    public int ContentRequest(string placement)
    {
        int requestId = ++m_lastRequestId;
        UnityEngine.Debug.Log("[PlayHaven] ContentRequest " + placement + " -> request " + requestId);

        UnityEngine.Engine.Post(() =>
        {
            UnityEngine.Debug.Log("[PlayHaven] -> OnRequestCompleted " + requestId + " (" + placement + ", no content offline)");
            if (OnRequestCompleted != null)
                OnRequestCompleted(requestId);
        });
        return requestId;
    }
}
