/// <summary>
/// The offer walls the store can open.
/// </summary>
public enum OfferWallType
{
	TRIALPAY,
	SUPERSONIC
}
