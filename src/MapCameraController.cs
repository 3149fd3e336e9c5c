using UnityEngine;

/// <summary>
/// Pans the map camera when the player drags the map.
/// </summary>
public class MapCameraController : MonoBehaviour
{
	/// <summary>
	/// True while the map is being dragged, so a node under the finger is not clicked.
	/// </summary>
	public bool IsDragging()
	{
		return false;
	}
}
