/// <summary>
/// What a real-money purchase grants.
/// </summary>
public enum RealMoneyStoreRewardType
{
	NONE,
	GOLD,
	CRYSTALS,
	COIN_DOUBLER,
	LIVES
}
