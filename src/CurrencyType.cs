/// <summary>
/// What a price is paid in.
/// </summary>
public enum CurrencyType
{
	GOLD,
	CRYSTALS,
	REAL_MONEY,
	FREE
}
