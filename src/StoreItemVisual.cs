/*
 * Drives one store entry's UI from a StoreItem logic object. Awake caches child widgets by fixed
 * names, Init attaches the logic object, and Refresh reads its current visual properties and
 * redraws the entry as AVAILABLE, NOT_AVAILABLE or MAXED. The Buy paths delegate the purchase to
 * the logic object, play a sound and redraw on success. The cached m_state gates buying. The buy
 * button's GameObject name, rewritten on each AVAILABLE redraw, is what click handlers compare to
 * match a press to this entry. Init must come before Refresh or any Buy call, since those
 * dereference the logic object.
 */
using System;
using UnityEngine;

public class StoreItemVisual : MonoBehaviour
{
	private enum State
	{
		AVAILABLE,
		NOT_AVAILABLE,
		MAXED
	}

	/// <summary>
	/// Number of level pip sprites, found as ItemLevel1 to ItemLevel4.
	/// </summary>
	private const int LEVELS = 4;

	private const string REQUIREMENT_STRING_ID = "REQUIREMENT_LABEL";

	private const string SUCCESS_SOUND_ID = "BUY_UPGRADE";

	private const string FAILURE_SOUND_ID = "";

	/// <summary>
	/// Starts at AVAILABLE, the enum's zero value, until the first Refresh, so CheckIfCanBuy and
	/// Buy(string) treat an entry that was never refreshed as available.
	/// </summary>
	private StoreItemVisual.State m_state;

	private StoreItem m_storeItemLogical;

	private UISprite m_currencyImage;

	private UISprite[] m_levelImages;

	private UISprite m_itemBackground;

	private UISprite m_itemIcon;

	private UILabel m_itemTitleLabel;

	private UILabel m_itemDescriptionLabel;

	private UILabel m_itemPriceLabel;

	private UIImageButton m_buyButton;

	private Transform m_disabledButtonParent;

	private UISprite m_disabledButtonImage;

	private UILabel m_disabledButtonLabel;

	private UILabel m_buttonLabel;

	private Transform m_promoParent;

	private UILabel m_promoLabel;

	public void Awake()
	{
		// Each child is located by exact name, so these strings must match the prefab's hierarchy.
		this.m_currencyImage = UnityEx.FindChild(base.transform, "ItemCurrencyImage", false).GetComponent<UISprite>();
		this.m_levelImages = new UISprite[LEVELS];
		for (int i = 0; i < LEVELS; i++)
		{
			this.m_levelImages[i] = UnityEx.FindChild(base.transform, "ItemLevel" + (i + 1).ToString(), false).GetComponent<UISprite>();
		}
		this.m_itemBackground = UnityEx.FindChild(base.transform, "ItemBackgroundImage", false).GetComponent<UISprite>();
		this.m_itemIcon = UnityEx.FindChild(base.transform, "ItemIconImage", false).GetComponent<UISprite>();
		this.m_itemTitleLabel = UnityEx.FindChild(base.transform, "ItemTitleLabel", false).GetComponent<UILabel>();
		this.m_itemDescriptionLabel = UnityEx.FindChild(base.transform, "ItemDescriptionLabel", false).GetComponent<UILabel>();
		this.m_itemPriceLabel = UnityEx.FindChild(base.transform, "ItemPriceLabel", false).GetComponent<UILabel>();
		this.m_buyButton = UnityEx.FindChild(base.transform, "ItemBuyButton", false).GetComponent<UIImageButton>();
		this.m_disabledButtonImage = UnityEx.FindChild(base.transform, "ItemDisabledButtonImage", false).GetComponent<UISprite>();
		// The label is found under the buy button before SetState renames that button, so the
		// cached reference survives the rename.
		this.m_buttonLabel = UnityEx.FindChild(this.m_buyButton.transform, "Label", false).GetComponent<UILabel>();
		this.m_disabledButtonLabel = UnityEx.FindChild(base.transform, "ItemDisabledButtonLabel", false).GetComponent<UILabel>();
		this.m_disabledButtonParent = UnityEx.FindChild(base.transform, "ItemDisabledButton", false);
		this.m_promoParent = UnityEx.FindChild(base.transform, "ItemPromoArea", false);
		this.m_promoLabel = UnityEx.FindChild(this.m_promoParent, "ItemPromoAreaLabel", false).GetComponent<UILabel>();
	}

	public void Start()
	{
	}

	public void OnEnable()
	{
		EventManager.OnStoreGoldTransactionComplete += new EventManager.StoreGoldTransactionCompleteEventHandler(this.OnStoreGoldTransactionComplete);
		EventManager.OnStoreCrystalsTransactionComplete += new EventManager.StoreCrystalsTransactionCompleteEventHandler(this.OnStoreCrystalsTransactionComplete);
	}

	public void OnDisable()
	{
		EventManager.OnStoreGoldTransactionComplete -= new EventManager.StoreGoldTransactionCompleteEventHandler(this.OnStoreGoldTransactionComplete);
		EventManager.OnStoreCrystalsTransactionComplete -= new EventManager.StoreCrystalsTransactionCompleteEventHandler(this.OnStoreCrystalsTransactionComplete);
	}

	public void Update()
	{
	}

	/// <summary>
	/// m_state is assigned first because SetUpgradeLevels reads it to decide whether to fill every
	/// pip.
	/// </summary>
	private void SetState(StoreItemVisual.State state, StoreItemVisualProperties visual)
	{
		this.m_state = state;
		string padding = string.Empty;
		string priceText = string.Empty;
		switch (this.m_state)
		{
		case State.AVAILABLE:
			// Example: a price of 1500 formats as 1,500 under comma grouping, which is five
			// characters, so the padding is six spaces and the label reads six spaces followed by
			// 1,500.
			priceText = string.Format("{0:n0}", visual.m_properties.price);
			padding = padding.PadRight(priceText.Length + 1, ' ');
			if (visual.m_properties.currencyType == CurrencyType.CRYSTALS)
			{
				this.m_currencyImage.enabled = true;
				this.m_currencyImage.spriteName = "crystal_small";
				this.m_itemPriceLabel.text = padding + priceText;
			}
			else if (visual.m_properties.currencyType == CurrencyType.GOLD)
			{
				this.m_currencyImage.enabled = true;
				this.m_currencyImage.spriteName = "Gold_coin";
				this.m_itemPriceLabel.text = padding + priceText;
			}
			else if (visual.m_properties.currencyType == CurrencyType.FREE)
			{
				// FREE disables the price label, and no branch of SetState enables it again.
				this.m_itemPriceLabel.enabled = false;
				this.m_currencyImage.enabled = false;
			}
			else
			{
				// Other currencies, such as REAL_MONEY, hide the coin image and leave the price
				// text as set elsewhere, for example by UpdateItemFromProductInfo.
				this.m_currencyImage.enabled = false;
			}
			// An empty promo key hides the promo area; any other value is looked up through
			// StringManager.
			if (visual.m_properties.promoText != string.Empty)
			{
				NGUITools.SetActive(this.m_promoParent.gameObject, true);
				this.m_promoLabel.text = StringManager.Instance.GetString(visual.m_properties.promoText);
			}
			else
			{
				NGUITools.SetActive(this.m_promoParent.gameObject, false);
			}
			this.SetUpgradeLevels();
			this.m_itemBackground.enabled = true;
			this.m_itemIcon.spriteName = visual.m_properties.icon;
			this.m_itemIcon.MakePixelPerfect();
			this.m_itemTitleLabel.text = StringManager.Instance.GetString(visual.m_properties.title);
			this.m_itemDescriptionLabel.text = StringManager.Instance.GetString(visual.m_properties.description);
			NGUITools.SetActive(this.m_buyButton.gameObject, true);
			NGUITools.SetActive(this.m_disabledButtonParent.gameObject, false);
			// The button object is renamed to the properties' button name, which Buy(string) and
			// CheckIfOfferWallPressed compare against the pressed name.
			this.m_buyButton.name = visual.m_buttonName;
			this.m_buttonLabel.text = StringManager.Instance.GetString(visual.m_properties.buttonText);
			break;
		// Same layout as AVAILABLE, but the buy button is swapped for the disabled one, labelled
		// with the localized LEVEL_SHORT text plus the required level.
		case State.NOT_AVAILABLE:
			priceText = string.Format("{0:n0}", visual.m_properties.price);
			padding = padding.PadRight(priceText.Length + 1, ' ');
			if (visual.m_properties.currencyType == CurrencyType.CRYSTALS)
			{
				this.m_currencyImage.enabled = true;
				this.m_currencyImage.spriteName = "crystal_small";
				this.m_itemPriceLabel.text = padding + priceText;
			}
			else if (visual.m_properties.currencyType == CurrencyType.GOLD)
			{
				this.m_currencyImage.enabled = true;
				this.m_currencyImage.spriteName = "Gold_coin";
				this.m_itemPriceLabel.text = padding + priceText;
			}
			else if (visual.m_properties.currencyType == CurrencyType.FREE)
			{
				this.m_itemPriceLabel.enabled = false;
				this.m_currencyImage.enabled = false;
			}
			else
			{
				this.m_currencyImage.enabled = false;
			}
			if (visual.m_properties.promoText != string.Empty)
			{
				NGUITools.SetActive(this.m_promoParent.gameObject, true);
				this.m_promoLabel.text = StringManager.Instance.GetString(visual.m_properties.promoText);
			}
			else
			{
				NGUITools.SetActive(this.m_promoParent.gameObject, false);
			}
			this.SetUpgradeLevels();
			this.m_itemBackground.enabled = true;
			this.m_itemIcon.spriteName = visual.m_properties.icon;
			this.m_itemIcon.MakePixelPerfect();
			this.m_itemTitleLabel.text = StringManager.Instance.GetString(visual.m_properties.title);
			this.m_itemDescriptionLabel.text = StringManager.Instance.GetString(visual.m_properties.description);
			NGUITools.SetActive(this.m_buyButton.gameObject, false);
			NGUITools.SetActive(this.m_disabledButtonParent.gameObject, true);
			this.m_disabledButtonLabel.text = StringManager.Instance.GetString("LEVEL_SHORT") + " " + visual.m_properties.requiredLevel.ToString();
			break;
		// Deactivates the price label and currency image GameObjects, which neither other branch
		// reactivates. The disabled button is then labelled by currency: BUTTON_MAX for crystals
		// or gold, the literal OWNED for real money, and BUTTON_NO_OFFERS for free items.
		case State.MAXED:
			this.m_currencyImage.enabled = false;
			this.m_itemPriceLabel.enabled = false;
			if (visual.m_properties.promoText != string.Empty)
			{
				NGUITools.SetActive(this.m_promoParent.gameObject, true);
				this.m_promoLabel.text = StringManager.Instance.GetString(visual.m_properties.promoText);
			}
			else
			{
				NGUITools.SetActive(this.m_promoParent.gameObject, false);
			}
			this.SetUpgradeLevels();
			this.m_itemBackground.enabled = true;
			this.m_itemIcon.spriteName = visual.m_properties.icon;
			this.m_itemIcon.MakePixelPerfect();
			this.m_itemTitleLabel.text = StringManager.Instance.GetString(visual.m_properties.title);
			this.m_itemDescriptionLabel.text = StringManager.Instance.GetString(visual.m_properties.description);
			NGUITools.SetActive(this.m_buyButton.gameObject, false);
			NGUITools.SetActive(this.m_itemPriceLabel.gameObject, false);
			NGUITools.SetActive(this.m_currencyImage.gameObject, false);
			NGUITools.SetActive(this.m_disabledButtonParent.gameObject, true);
			if (visual.m_properties.currencyType == CurrencyType.CRYSTALS || visual.m_properties.currencyType == CurrencyType.GOLD)
			{
				this.m_disabledButtonLabel.text = StringManager.Instance.GetString("BUTTON_MAX");
			}
			else if (visual.m_properties.currencyType == CurrencyType.REAL_MONEY)
			{
				this.m_disabledButtonLabel.text = "OWNED";
			}
			else if (visual.m_properties.currencyType == CurrencyType.FREE)
			{
				this.m_disabledButtonLabel.text = StringManager.Instance.GetString("BUTTON_NO_OFFERS");
			}
			break;
		}
		// Runs after SetUpgradeLevels, so for pack, doubler and offer-wall items the pips just set
		// are hidden whatever the state.
		if (visual.m_type == StoreItemType.CRYSTAL_PACK || visual.m_type == StoreItemType.GOLD_PACK || visual.m_type == StoreItemType.COIN_DOUBLER || visual.m_type == StoreItemType.OFFER_WALL_TRIALPAY || visual.m_type == StoreItemType.OFFER_WALL_SUPERSONIC)
		{
			for (int i = 0; i < LEVELS; i++)
			{
				this.m_levelImages[i].enabled = false;
			}
		}
	}

	public void Init(StoreItem storeItemLogical)
	{
		this.m_storeItemLogical = storeItemLogical;
	}

	/// <summary>
	/// m_enabled wins even if m_maxed is also set; only a disabled item is split into NOT_AVAILABLE
	/// or MAXED by m_maxed.
	/// </summary>
	public void Refresh()
	{
		this.m_storeItemLogical.Refresh();
		StoreItemVisualProperties visualLevelProperties = this.m_storeItemLogical.GetVisualLevelProperties();
		if (visualLevelProperties.m_enabled)
		{
			this.SetState(State.AVAILABLE, visualLevelProperties);
		}
		else if (!visualLevelProperties.m_maxed)
		{
			this.SetState(State.NOT_AVAILABLE, visualLevelProperties);
		}
		else
		{
			this.SetState(State.MAXED, visualLevelProperties);
		}
	}

	/// <summary>
	/// Returns true only when the name matches the renamed buy button, the entry is AVAILABLE and
	/// the logic purchase succeeds; a name mismatch returns false without any sound.
	/// </summary>
	public bool Buy(string buttonName)
	{
		if (buttonName == this.m_buyButton.name && this.m_state == State.AVAILABLE)
		{
			if (this.m_storeItemLogical.Buy())
			{
				// Crystal packs, gold packs and the coin doubler get no sound here; the
				// transaction-complete handlers play it when their events report success.
				if (this.m_storeItemLogical.type != StoreItemType.CRYSTAL_PACK && this.m_storeItemLogical.type != StoreItemType.GOLD_PACK && this.m_storeItemLogical.type != StoreItemType.COIN_DOUBLER)
				{
					SoundManager.PlaySound(GameManager.instance.audio, SUCCESS_SOUND_ID, false);
				}
				this.Refresh();
				return true;
			}
			SoundManager.PlaySound(GameManager.instance.audio, FAILURE_SOUND_ID, false);
			if (GameManager.DEBUG_ENABLED)
			{
				UnityEngine.Debug.Log("Couldn't buy the item");
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Skips the button-name and state checks of the overload above and plays the success sound for
	/// every item type.
	/// </summary>
	public void Buy()
	{
		if (this.m_storeItemLogical.Buy())
		{
			SoundManager.PlaySound(GameManager.instance.audio, SUCCESS_SOUND_ID, false);
			this.Refresh();
		}
		else
		{
			SoundManager.PlaySound(GameManager.instance.audio, FAILURE_SOUND_ID, false);
			if (GameManager.DEBUG_ENABLED)
			{
				UnityEngine.Debug.Log("Couldn't buy the item");
			}
		}
	}

	/// <summary>
	/// Identifiers containing gold in any letter case get GOLD_PACK keys, and all others get
	/// CRYSTAL_PACK keys. The keys are written straight into the labels without a StringManager
	/// lookup, so GetItemTitle then returns the key itself.
	/// </summary>
	public void UpdateItemFromProductInfo(StoreProduct productInfo)
	{
		if (!productInfo.productIdentifier.ToLower().Contains("gold"))
		{
			// Example: for identifier pack1 the title text becomes CRYSTAL_PACK_pack1_TITLE.
			this.m_itemPriceLabel.text = productInfo.currencySymbol + string.Format("{0:n0}", productInfo.price);
			this.m_itemDescriptionLabel.text = string.Format("CRYSTAL_PACK_{0}_DESCRIPTION", productInfo.productIdentifier);
			this.m_itemTitleLabel.text = string.Format("CRYSTAL_PACK_{0}_TITLE", productInfo.productIdentifier);
		}
		else
		{
			this.m_itemPriceLabel.text = productInfo.currencySymbol + string.Format("{0:n0}", productInfo.price);
			this.m_itemDescriptionLabel.text = string.Format("GOLD_PACK_{0}_DESCRIPTION", productInfo.productIdentifier);
			this.m_itemTitleLabel.text = string.Format("GOLD_PACK_{0}_TITLE", productInfo.productIdentifier);
		}
	}

	/// <summary>
	/// True only when the last redraw was AVAILABLE and the logic object also allows the purchase.
	/// </summary>
	public bool CheckIfCanBuy()
	{
		return this.m_state == State.AVAILABLE && this.m_storeItemLogical.CheckIfCanBuy();
	}

	public bool CheckIfUnlocked()
	{
		return this.m_storeItemLogical.CheckIfUnlocked();
	}

	/// <summary>
	/// Compares against the buy button's current object name, which stays ItemBuyButton until an
	/// AVAILABLE redraw renames it.
	/// </summary>
	public void CheckIfOfferWallPressed(string button)
	{
		if (this.m_buyButton.name == button)
		{
			this.m_storeItemLogical.ShowOfferWall();
		}
	}

	public string GetStoreId()
	{
		return this.m_storeItemLogical.GetStoreId();
	}

	/// <summary>
	/// Reads the logic object's buttonName, not the name currently on the button object.
	/// </summary>
	public string GetButtonName()
	{
		return this.m_storeItemLogical.buttonName;
	}

	public StoreItemVisualProperties GetItemProperties()
	{
		return this.m_storeItemLogical.GetVisualLevelProperties();
	}

	/// <summary>
	/// First resets all four pips, giving the last one upgrade_level3 and the rest upgrade_level2.
	/// It then fills pips from the left with spell_level: all four when MAXED, otherwise
	/// currentLevel % 4 of them.
	/// </summary>
	public void SetUpgradeLevels()
	{
		for (int i = 0; i < LEVELS; i++)
		{
			if (i == 3)
			{
				this.m_levelImages[i].spriteName = "upgrade_level3";
			}
			else
			{
				this.m_levelImages[i].spriteName = "upgrade_level2";
			}
			this.m_levelImages[i].MakePixelPerfect();
		}
		if (this.m_state == State.MAXED)
		{
			for (int i = 0; i < LEVELS; i++)
			{
				this.m_levelImages[i].spriteName = "spell_level";
				this.m_levelImages[i].MakePixelPerfect();
			}
		}
		else
		{
			// Example: currentLevel 6 gives 6 % 4 = 2, filling pips 0 and 1; levels 4 and 8 fill
			// none.
			for (int i = 0; i < this.m_storeItemLogical.currentLevel % LEVELS; i++)
			{
				this.m_levelImages[i].spriteName = "spell_level";
				this.m_levelImages[i].MakePixelPerfect();
			}
		}
	}

	public bool CheckNewTierUnlock()
	{
		return this.m_storeItemLogical.IsNewTier();
	}

	public string GetIconName()
	{
		return this.m_storeItemLogical.GetIconName();
	}

	public string GetItemTitle()
	{
		// Returns the label's displayed text, so it reflects whichever of SetState or
		// UpdateItemFromProductInfo wrote last.
		return m_itemTitleLabel.text;
	}

	/// <summary>
	/// Every enabled StoreItemVisual is subscribed, so one successful transaction runs this handler
	/// in each enabled entry.
	/// </summary>
	private void OnStoreCrystalsTransactionComplete(string id, string title, string price, string currency, bool success, string message, string source)
	{
		if (success)
		{
			SoundManager.PlaySound(GameManager.instance.audio, SUCCESS_SOUND_ID, false);
		}
	}

	private void OnStoreGoldTransactionComplete(string id, string title, string price, string currency, bool success, string message, string source)
	{
		if (success)
		{
			SoundManager.PlaySound(GameManager.instance.audio, SUCCESS_SOUND_ID, false);
		}
	}
}
