/// <summary>
/// What dealt damage to an enemy.
/// </summary>
public enum DamageType
{
	/// <summary>
	/// The enemy reached the wall; it loses its hitpoints but is not a kill.
	/// </summary>
	REACH_WALL,
	BOMB_EXPLOSION,
	ARROW,
	/// <summary>
	/// A critical ballista arrow; the enemies it hurts show CriticalHitOsf.
	/// </summary>
	ARROW_CRITICAL,
	LIGHTNING,
	FIRE,
	EARTH
}
