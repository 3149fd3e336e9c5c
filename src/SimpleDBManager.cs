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

	private void Awake()
	{
		instance = this;
	}

	public void Connect(Intent intent)
	{
	}

	/// <summary>
	/// Answers as Connect would, without the database.
	/// </summary>
	public void ConnectSimulation(Intent intent)
	{
	}

	public void ClearFriends()
	{
	}

	/// <summary>
	/// Stores the player's scores.
	/// </summary>
	public void Save()
	{
	}

	/// <summary>
	/// Friend Facebook id to (battle number to best score).
	/// </summary>
	public Dictionary<string, Dictionary<int, int>> GetFriends()
	{
		return null;
	}
}
