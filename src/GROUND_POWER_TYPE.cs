/// <summary>
/// The elemental powers of the ground weapon; WATER is the ice power.
/// </summary>
public enum GROUND_POWER_TYPE
{
	WATER,
	FIRE,
	EARTH,
	WIND
}
