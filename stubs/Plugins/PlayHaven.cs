// Stand-in for the PlayHaven SDK (content placements and rewards): offline, logs every content request. A request
// gets an increasing id and completes on the next frame (OnRequestCompleted); no content is shown, except that the
// reward placements of REWARDS grant their local reward (OnRewardGiven) first.
using System;
using System.Collections;
using System.Collections.Generic;

namespace PlayHaven
{
    /// <summary>
    /// A reward granted by a content unit; the stand-in grants one at its reward placements.
    /// </summary>
    public class Reward
    {
        public string name { get; private set; }
        public int quantity { get; private set; }

        internal Reward(string name, int quantity)
        {
            this.name = name;
            this.quantity = quantity;
        }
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

    // The local reward of each reward placement: placement, reward name and quantity.
    private static readonly Dictionary<string, PlayHaven.Reward> REWARDS = new Dictionary<string, PlayHaven.Reward>()
    {
        { "crystal_reward", new PlayHaven.Reward("crystal", 5) },
        { "coin_reward", new PlayHaven.Reward("coin", 50) }
    };

    private static PlayHavenManager m_instance;
    private static int m_lastRequestId;

    public event RewardTriggerHandler OnRewardGiven;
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
            PlayHaven.Reward reward;
            if (REWARDS.TryGetValue(placement, out reward))
            {
                UnityEngine.Debug.Log("[PlayHaven] -> OnRewardGiven " + requestId + " " + reward.name + " x" + reward.quantity);
                if (OnRewardGiven != null)
                    OnRewardGiven(requestId, reward);
            }
            UnityEngine.Debug.Log("[PlayHaven] -> OnRequestCompleted " + requestId + " (" + placement + ", no content offline)");
            if (OnRequestCompleted != null)
                OnRequestCompleted(requestId);
        });
        return requestId;
    }
}
