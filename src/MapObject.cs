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
}
