/// <summary>
/// Where a moving enemy heads: a grid point picked from the x and y ranges (POINT), or amount cells
/// in direction dir from where it stands (RELATIVE). A struct, so behaviours copy it by value when
/// they clone.
/// </summary>
public struct MoveTarget
{
	public MoveTargetType type;
	public RangeInt x;
	public RangeInt y;
	public RangeInt amount;
	public RelativeDirection dir;
}
