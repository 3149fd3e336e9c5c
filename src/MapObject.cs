using UnityEngine;

/// <summary>
/// Base of the objects placed on the battle map.
/// </summary>
public class MapObject : MonoBehaviour
{
	/// <summary>
	/// The map screen the object belongs to.
	/// </summary>
	protected ScreenMap m_screen;

	/// <summary>
	/// Map objects are made while the menu scene loads, when every screen is still active.
	/// </summary>
	public void Awake()
	{
		m_screen = FindObjectOfType(typeof(ScreenMap)) as ScreenMap;
	}
}
