/// <summary>
/// How a move target is given: not at all (straight to the last row), as a grid point, or as a
/// direction and distance from the enemy.
/// </summary>
public enum MoveTargetType
{
	UNDEFINED,
	POINT,
	RELATIVE
}
