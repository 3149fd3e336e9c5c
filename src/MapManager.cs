using UnityEngine;

/// <summary>
/// Owns the battle map and its nodes; the map screen shows and hides it.
/// </summary>
public class MapManager : MonoBehaviour
{
	/// <summary>
	/// Shows the map with every node brought up to date with the player's progress.
	/// </summary>
	public void Show()
	{
	}

	public void Hide()
	{
	}
}
