using UnityEngine;

/// <summary>
/// Moves the menu camera with the device's tilt.
/// </summary>
public class MenuCameraController : MonoBehaviour
{
	/// <summary>
	/// Largest camera offset along x and y, and how fast the camera follows the tilt; the debug
	/// console tunes them.
	/// </summary>
	public static float MAX_X;
	public static float MAX_Y;
	public static float ACCELEROMETER_SPEED;
}
