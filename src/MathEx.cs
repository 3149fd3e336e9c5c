/// <summary>
/// Shared physical constants.
/// </summary>
public static class MathEx
{
	/// <summary>
	/// Gravity for projectile flight, set by GameSettings from game/constants/gravity.
	/// </summary>
	public static float fGravity = -9.81f;
}
