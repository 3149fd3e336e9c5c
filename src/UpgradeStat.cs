/// <summary>
/// Player stats whose upgrade other parts of the game follow.
/// </summary>
public enum UpgradeStat
{
	LUCK
}
