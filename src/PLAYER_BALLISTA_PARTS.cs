/// <summary>
/// The upgradeable parts of the ballista, as the store sells them.
/// </summary>
public enum PLAYER_BALLISTA_PARTS
{
	ARROW_SPEED,
	ARROW_RADIUS,
	RATE_OF_FIRE,
	CRITICAL
}
