using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Talks to the friends-scores database: stores the player's best score per battle under the
/// Facebook id and fetches the friends' scores.
/// </summary>
public class SimpleDBManager : MonoBehaviour
{
	public enum Intent
	{
		GET_FRIENDS
	}

	public static SimpleDBManager instance;

	/// <summary>
	/// Scores a simulated friend holds at each battle the player has reached: the first friend the
	/// first value, and so on.
	/// </summary>
	private static readonly int[] SIMULATED_SCORES = { 1500, 900, 400 };

	/// <summary>
	/// Null until the friends' scores arrive, and after ClearFriends.
	/// </summary>
	private Dictionary<string, Dictionary<int, int>> m_friends;

	private void Awake()
	{
		instance = this;
	}

	public void Connect(Intent intent)
	{
		switch (intent)
		{
			case Intent.GET_FRIENDS:
				SimpleDB.GetScores(GameManager.instance.m_facebook.GetFriendsIds(), OnGotFriends);
				break;
		}
	}

	/// <summary>
	/// Answers as Connect would, without the database.
	/// </summary>
	public void ConnectSimulation(Intent intent)
	{
		switch (intent)
		{
			case Intent.GET_FRIENDS:
				Dictionary<string, Dictionary<int, int>> friends = new Dictionary<string, Dictionary<int, int>>();
				string[] ids = GameManager.instance.m_facebook.GetFriendsIds();
				for (int i = 0; i < ids.Length; ++i)
				{
					friends[ids[i]] = new Dictionary<int, int>();
					for (int battle = 1; battle <= PlayerData.m_currentBattle; ++battle)
					{
						friends[ids[i]][battle] = SIMULATED_SCORES[i % SIMULATED_SCORES.Length];
					}
				}
				OnGotFriends(friends);
				break;
		}
	}

	public void ClearFriends()
	{
		m_friends = null;
	}

	/// <summary>
	/// Stores the player's scores.
	/// </summary>
	public void Save()
	{
		Dictionary<int, int> scores = new Dictionary<int, int>();
		for (int i = 0; i < PlayerData.m_battlesHistory.Count; ++i)
		{
			if (PlayerData.m_battlesHistory[i].bestScore > 0)
			{
				scores[i + 1] = PlayerData.m_battlesHistory[i].bestScore;
			}
		}
		SimpleDB.PutScores(PlayerData.m_facebookID, scores);
	}

	/// <summary>
	/// Friend Facebook id to (battle number to best score).
	/// </summary>
	public Dictionary<string, Dictionary<int, int>> GetFriends()
	{
		return m_friends;
	}

	private void OnGotFriends(Dictionary<string, Dictionary<int, int>> friends)
	{
		m_friends = friends;
		EventManager.RaiseOnSimpleDBGotFriends();
	}
}
