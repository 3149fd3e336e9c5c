using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The store screen: upgrades, spells, pickups, crystal packs and offer walls. One row per item of
/// Game/Store, built once at Awake under the grid of its tab; the parameter of Show names the tab.
/// </summary>
public class ScreenArmory : MenuScreen
{
	public enum Tabs
	{
		ALL,
		UPGRADES,
		SPELLBOOK,
		PICKUPS,
		CRYSTALS
	}

	/// <summary>
	/// Tab names by Tabs value: the parameters of Show, the grids ("UpgradesGrid") and the tab
	/// buttons ("TabUpgrades") carry them.
	/// </summary>
	private static readonly string[] TAB_NAMES = { "All", "Upgrades", "Spellbook", "Pickups", "Crystals" };

	/// <summary>
	/// Seconds the player has spent in the store this visit.
	/// </summary>
	public float durationInStore;

	public GameObject m_itemPrefab;

	private Dictionary<Tabs, List<StoreItemVisual>> m_items = new Dictionary<Tabs, List<StoreItemVisual>>();
	private Dictionary<Tabs, UIGrid> m_grids = new Dictionary<Tabs, UIGrid>();
	private List<StoreItemVisual> m_realMoneyItems = new List<StoreItemVisual>();
	private Tabs m_tab = Tabs.ALL;
	private float m_durationInTab;

	private StoreManagerBase m_storeManager;
	private UILabel m_goldLabel;
	private UILabel m_crystalsLabel;
	private Transform m_storeMessageParent;
	private UILabel m_storeMessageTitle;
	private UILabel m_storeMessageDescription;
	private Transform m_storeMessageButton;

	// What this visit bought, for the left-store events.
	private int m_goldSpent;
	private int m_crystalsSpent;
	private bool m_boughtRealMoney;

	/// <summary>
	/// Builds the rows and starts the store with the real-money products and the lives refill.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		m_goldLabel = UnityEx.FindChild(transform, "GoldLabel", false).GetComponent<UILabel>();
		m_crystalsLabel = UnityEx.FindChild(transform, "CrystalsLabel", false).GetComponent<UILabel>();
		m_storeMessageParent = UnityEx.FindChild(transform, "StoreMessage", false);
		m_storeMessageTitle = UnityEx.FindChild(m_storeMessageParent, "StoreMessageTitle", false).GetComponent<UILabel>();
		m_storeMessageDescription = UnityEx.FindChild(m_storeMessageParent, "StoreMessageDescription", false).GetComponent<UILabel>();
		m_storeMessageButton = UnityEx.FindChild(m_storeMessageParent, "StoreMessageButtonClose", false);

		for (int i = 1; i < TAB_NAMES.Length; i++)
		{
			m_grids[(Tabs)i] = UnityEx.FindChild(transform, TAB_NAMES[i] + "Grid", false).GetComponent<UIGrid>();
			m_items[(Tabs)i] = new List<StoreItemVisual>();
		}

		XDocument doc = FileManager.m_instance.GetFile("Game/Store");
		foreach (XElement tab in XMLHelper.GetElements("store/tab", doc))
		{
			Tabs tabType = GetTab(XMLHelper.GetAttributeString(tab, "name", string.Empty));
			foreach (XElement xmlItem in XMLHelper.GetElements("item", tab))
			{
				StoreItem item = new StoreItem(XMLHelper.GetAttributeString(xmlItem, "type", string.Empty), xmlItem);
				StoreItemVisual itemVisual = NGUITools.AddChild(m_grids[tabType].gameObject, m_itemPrefab).GetComponent<StoreItemVisual>();
				itemVisual.Init(item);
				m_items[tabType].Add(itemVisual);
				if (item.LevelProperties[0].currencyType == CurrencyType.REAL_MONEY)
				{
					m_realMoneyItems.Add(itemVisual);
				}
			}
			m_grids[tabType].Reposition();
		}
		AttachButtons();

		List<string> productKeys = new List<string>();
		foreach (StoreItemVisual item in GetRealMoneyItems())
		{
			productKeys.Add(item.GetStoreId());
		}
		productKeys.Add(GameSettings.m_rechargeItemIdAndroid);
		m_storeManager = GameManager.instance.m_storeManager;
		m_storeManager.ManualStart(productKeys);
	}

	public override void OnEnable()
	{
		EventManager.OnStoreCrystalsStartingTransaction += OnStoreStartingTransaction;
		EventManager.OnStoreGoldStartingTransaction += OnStoreStartingTransaction;
		EventManager.OnStoreCoinDoublerStartingTransaction += OnStoreStartingTransaction;
		EventManager.OnStoreCrystalsTransactionComplete += OnStoreTransactionComplete;
		EventManager.OnStoreGoldTransactionComplete += OnStoreTransactionComplete;
		EventManager.OnStoreCoinDoublerTransactionComplete += OnStoreTransactionComplete;
	}

	public override void OnDisable()
	{
		EventManager.OnStoreCrystalsStartingTransaction -= OnStoreStartingTransaction;
		EventManager.OnStoreGoldStartingTransaction -= OnStoreStartingTransaction;
		EventManager.OnStoreCoinDoublerStartingTransaction -= OnStoreStartingTransaction;
		EventManager.OnStoreCrystalsTransactionComplete -= OnStoreTransactionComplete;
		EventManager.OnStoreGoldTransactionComplete -= OnStoreTransactionComplete;
		EventManager.OnStoreCoinDoublerTransactionComplete -= OnStoreTransactionComplete;
	}

	public override void Show(string param = null)
	{
		base.Show(param);

		durationInStore = 0f;
		m_goldSpent = 0;
		m_crystalsSpent = 0;
		m_boughtRealMoney = false;
		m_storeMessageParent.gameObject.SetActive(false);

		// Real-money rows show the store's price for their product.
		foreach (StoreItemVisual item in GetRealMoneyItems())
		{
			StoreProduct product = m_storeManager.GetProduct(item.GetStoreId());
			if (product != null)
			{
				item.UpdateItemFromProductInfo(product);
			}
		}
		SetTab(GetTab(param));
	}

	public override void Update()
	{
		base.Update();

		durationInStore += Time.deltaTime;
		m_durationInTab += Time.deltaTime;
		UpdateBalance();

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Leave();
		}
	}

	public override void OnClick(GameObject button)
	{
		base.OnClick(button);

		if (button.name == "ButtonBack")
		{
			Leave();
		}
		else if (button.name.StartsWith("Tab"))
		{
			SetTab(GetTab(button.name.Substring(3)));
		}
		else if (button.name == "StoreMessageButtonClose")
		{
			m_storeMessageParent.gameObject.SetActive(false);
		}
		else
		{
			int gold = PlayerData.m_currencyGold;
			int crystals = PlayerData.m_currencyCrystals;
			foreach (StoreItemVisual item in m_items[m_tab])
			{
				item.Buy(button.name);
				item.CheckIfOfferWallPressed(button.name);
			}
			m_goldSpent += gold - PlayerData.m_currencyGold;
			m_crystalsSpent += crystals - PlayerData.m_currencyCrystals;
			UpdateBalance();
		}
	}

	/// <summary>
	/// The tab of a parameter or a Game/Store tab name: the store's "real_money" tab and the offer
	/// walls are on the Crystals tab; an empty or unknown name gives Upgrades.
	/// </summary>
	private static Tabs GetTab(string name)
	{
		switch ((name ?? string.Empty).ToLower())
		{
			case "spellbook":
				return Tabs.SPELLBOOK;
			case "pickups":
				return Tabs.PICKUPS;
			case "crystals":
			case "real_money":
			case "trialpayofferwall":
			case "supersonicofferwall":
				return Tabs.CRYSTALS;
			default:
				return Tabs.UPGRADES;
		}
	}

	private void SetTab(Tabs tab)
	{
		foreach (KeyValuePair<Tabs, UIGrid> grid in m_grids)
		{
			grid.Value.gameObject.SetActive(grid.Key == tab);
		}
		UpdateBalance();

		EventManager.RaiseOnStoreTabOpened(TAB_NAMES[(int)tab], CheckAvailableItems(tab), TAB_NAMES[(int)m_tab], m_durationInTab);
		if (tab == Tabs.CRYSTALS)
		{
			EventManager.RaiseOnStoreRealMoneyTabOpened(GetType().ToString());
		}
		m_tab = tab;
		m_durationInTab = 0f;
	}

	private void UpdateBalance()
	{
		m_goldLabel.text = string.Format("{0:n0}", PlayerData.m_currencyGold);
		m_crystalsLabel.text = string.Format("{0:n0}", PlayerData.m_currencyCrystals);
	}

	/// <summary>
	/// Raises the left-store events, then returns to the screen the store was opened from, or to
	/// the map when it was opened with a cleared history (after a battle).
	/// </summary>
	private void Leave()
	{
		if (m_goldSpent > 0 || m_crystalsSpent > 0)
		{
			EventManager.RaiseOnLeftStoreAndBoughtItems(m_goldSpent, m_crystalsSpent);
		}
		else
		{
			EventManager.RaiseOnLeftStoreWithoutBuyingVirtualItems();
		}
		if (!m_boughtRealMoney)
		{
			EventManager.RaiseOnLeftStoreWithoutBuyingIAP();
		}

		m_menuManager.Back();
		if (gameObject.activeSelf)
		{
			m_menuManager.SetScreen("ScreenMap", string.Empty, true);
		}
	}

	private void ShowStoreMessage(string title, string description, bool closable)
	{
		m_storeMessageParent.gameObject.SetActive(true);
		m_storeMessageTitle.text = title == string.Empty ? string.Empty : StringManager.Instance.GetString(title);
		m_storeMessageDescription.text = StringManager.Instance.GetString(description);
		m_storeMessageButton.gameObject.SetActive(closable);
	}

	/// <summary>
	/// A pack or the coin doubler bought here goes to the store; its answer comes as a transaction
	/// complete event.
	/// </summary>
	private void OnStoreStartingTransaction(string id)
	{
		m_storeManager.source = GetType().ToString();
		if (m_storeManager.Purchase(id))
		{
			ShowStoreMessage(string.Empty, "STORE_MESSAGE_PURCHASING_TEXT", false);
		}
		else
		{
			ShowStoreMessage("STORE_MESSAGE_NO_CONNECTION_TITLE", "STORE_MESSAGE_NO_CONNECTION_TEXT", true);
		}
	}

	private void OnStoreTransactionComplete(string id, string title, string price, string currency, bool success, string message, string source)
	{
		if (success)
		{
			m_boughtRealMoney = true;
			m_storeMessageParent.gameObject.SetActive(false);
			SetTab(m_tab);
		}
		else
		{
			ShowStoreMessage("STORE_MESSAGE_TRANSACTION_FAILED_TITLE", "STORE_MESSAGE_TRANSACTION_FAILED_TEXT", true);
		}
	}

	private List<StoreItemVisual> GetItems(Tabs tab)
	{
		if (tab != Tabs.ALL)
		{
			return m_items[tab];
		}
		List<StoreItemVisual> items = new List<StoreItemVisual>();
		foreach (List<StoreItemVisual> tabItems in m_items.Values)
		{
			items.AddRange(tabItems);
		}
		return items;
	}

	/// <summary>
	/// How many items of the tab the player's level has unlocked.
	/// </summary>
	public int CheckUnlockedItems(Tabs tab)
	{
		int count = 0;
		foreach (StoreItemVisual item in GetItems(tab))
		{
			item.Refresh();
			if (item.CheckIfUnlocked())
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// How many items of the tab the player can buy now.
	/// </summary>
	public int CheckAvailableItems(Tabs tab)
	{
		return Buyable(tab).Count;
	}

	/// <summary>
	/// The rows of the tab, refreshed, that the player can buy now.
	/// </summary>
	private List<StoreItemVisual> Buyable(Tabs tab)
	{
		List<StoreItemVisual> items = new List<StoreItemVisual>();
		foreach (StoreItemVisual item in GetItems(tab))
		{
			item.Refresh();
			if (item.CheckIfCanBuy())
			{
				items.Add(item);
			}
		}
		return items;
	}

	/// <summary>
	/// Buys the real-money row of that product (a promotion's offer).
	/// </summary>
	public void BuyRealMoneyItem(string androidId)
	{
		foreach (StoreItemVisual item in GetRealMoneyItems())
		{
			if (item.GetStoreId() == androidId)
			{
				item.Buy();
			}
		}
	}

	/// <summary>
	/// Buys an item picked at random among those the player can buy now (AI simulation).
	/// </summary>
	public void BuyRandomItem()
	{
		List<StoreItemVisual> items = Buyable(Tabs.ALL);
		if (items.Count > 0)
		{
			items[Random.Range(0, items.Count)].Buy();
		}
	}

	/// <summary>
	/// The rows bought with real money: the packs and the coin doubler.
	/// </summary>
	public List<StoreItemVisual> GetRealMoneyItems()
	{
		return m_realMoneyItems;
	}

	public StoreItemProperties GetRealMoneyItemProperties(string productId)
	{
		foreach (StoreItemVisual item in GetRealMoneyItems())
		{
			if (item.GetStoreId() == productId)
			{
				return item.GetItemProperties().m_properties;
			}
		}
		return null;
	}
}
