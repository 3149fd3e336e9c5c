using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Lookups by name in a Transform hierarchy, plus small helpers shared by the game's scripts.
/// </summary>
public static class UnityEx
{
	/// <summary>
	/// Finds a descendant of parent by name at any depth, the shallowest match first (children before
	/// grandchildren), so a name repeated deeper in the tree does not shadow the nearer one. Inactive
	/// objects are searched whatever includeInactive says, because several callers look up children of
	/// screens that are still hidden. Returns null when nothing matches; parent itself is not a match.
	/// </summary>
	public static Transform FindChild(this Transform parent, string name, bool includeInactive = false)
	{
		Queue<Transform> open = new Queue<Transform>();
		open.Enqueue(parent);
		while (open.Count > 0)
		{
			Transform current = open.Dequeue();
			for (int i = 0; i < current.childCount; i++)
			{
				Transform child = current.GetChild(i);
				if (child.name == name)
				{
					return child;
				}
				open.Enqueue(child);
			}
		}
		return null;
	}

	/// <summary>
	/// The same search as FindChild.
	/// </summary>
	public static Transform FindTransform(this Transform parent, string name, bool includeInactive = false)
	{
		return FindChild(parent, name, includeInactive);
	}

	/// <summary>
	/// The GameObject of the descendant FindChild finds, or null.
	/// </summary>
	public static GameObject FindGameObject(this Transform parent, string name, bool includeInactive = false)
	{
		Transform child = FindChild(parent, name, includeInactive);
		return child != null ? child.gameObject : null;
	}

	/// <summary>
	/// True when the date (any form DateTime.Parse reads) lies at least the given number of years
	/// before today; an unreadable date fails.
	/// </summary>
	public static bool ValidateYearsDelta(string date, int years)
	{
		DateTime parsed;
		if (!DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
		{
			return false;
		}
		return parsed.AddYears(years) <= DateTime.Now;
	}

	/// <summary>
	/// Writes every key and value of the dictionary to the log, one pair a line.
	/// </summary>
	public static void LogDictionary(this Dictionary<string, object> dict)
	{
		foreach (KeyValuePair<string, object> pair in dict)
		{
			Debug.Log(string.Format("{0} = {1}", pair.Key, pair.Value));
		}
	}
}
