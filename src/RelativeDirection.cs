/// <summary>
/// A direction on the navigation grid as the enemies see it: forward is +y (toward the wall), left
/// is +x, right is -x.
/// </summary>
public enum RelativeDirection
{
	FORWARD,
	FORWARD_RIGHT,
	FORWARD_LEFT,
	BACKWARD,
	BACKWARD_RIGHT,
	BACKWARD_LEFT,
	LEFT,
	RIGHT
}
