using System.Xml.Linq;

/// <summary>
/// One level of a store item: its price, the texts and icon shown for it, and for real-money items
/// the store ids and what the purchase grants.
/// </summary>
public class StoreItemProperties
{
	public float price;
	public CurrencyType currencyType;
	public string androidStoreId;
	public string iosStoreId;

	/// <summary>
	/// Player level needed to buy this level.
	/// </summary>
	public int requiredLevel;

	/// <summary>
	/// Whether this level starts a new tier of the item.
	/// </summary>
	public bool newTier;

	public string icon;

	/// <summary>
	/// String ids of the texts; promoText is empty when the level has no promotion text.
	/// </summary>
	public string title;
	public string description;
	public string buttonText;
	public string promoText;

	public RealMoneyStoreRewardType realMoneyRewardType;
	public int realMoneyReward;

	/// <summary>
	/// Reads &lt;level price="100" currency="gold|crystals|real_money|free" required_level="1"
	/// new_tier="false" icon="sprite" title="ID" description="ID" button_text="ID" promo_text="ID"
	/// android_store_id="sku" ios_store_id="sku" reward="50" reward_currency="crystal|gold|coin_doubler|lives"/&gt;.
	/// Missing numbers read as 0, a missing currency as gold, missing texts as empty, a missing
	/// reward_currency as no reward.
	/// </summary>
	public StoreItemProperties(XElement node)
	{
		price = XMLHelper.GetAttributeFloat(node, "price", 0f);
		switch (XMLHelper.GetAttributeString(node, "currency", string.Empty))
		{
			case "crystals":
				currencyType = CurrencyType.CRYSTALS;
				break;
			case "real_money":
				currencyType = CurrencyType.REAL_MONEY;
				break;
			case "free":
				currencyType = CurrencyType.FREE;
				break;
			default:
				currencyType = CurrencyType.GOLD;
				break;
		}
		androidStoreId = XMLHelper.GetAttributeString(node, "android_store_id", string.Empty);
		iosStoreId = XMLHelper.GetAttributeString(node, "ios_store_id", string.Empty);
		requiredLevel = XMLHelper.GetAttributeInt(node, "required_level", 0);
		newTier = XMLHelper.GetAttributeBool(node, "new_tier", false);
		icon = XMLHelper.GetAttributeString(node, "icon", string.Empty);
		title = XMLHelper.GetAttributeString(node, "title", string.Empty);
		description = XMLHelper.GetAttributeString(node, "description", string.Empty);
		buttonText = XMLHelper.GetAttributeString(node, "button_text", string.Empty);
		promoText = XMLHelper.GetAttributeString(node, "promo_text", string.Empty);
		realMoneyReward = XMLHelper.GetAttributeInt(node, "reward", 0);
		switch (XMLHelper.GetAttributeString(node, "reward_currency", string.Empty))
		{
			case "crystal":
				realMoneyRewardType = RealMoneyStoreRewardType.CRYSTALS;
				break;
			case "gold":
				realMoneyRewardType = RealMoneyStoreRewardType.GOLD;
				break;
			case "coin_doubler":
				realMoneyRewardType = RealMoneyStoreRewardType.COIN_DOUBLER;
				break;
			case "lives":
				realMoneyRewardType = RealMoneyStoreRewardType.LIVES;
				break;
			default:
				realMoneyRewardType = RealMoneyStoreRewardType.NONE;
				break;
		}
	}
}
