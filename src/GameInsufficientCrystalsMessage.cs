/*
 * Pauses the game and shows a scrollable list of real-money crystal packs read from the store XML,
 * then lets the player buy one. Awake builds the item visuals once. Show picks a starting state
 * from the store manager, and the store events subscribed in OnEnable then move a private state
 * machine between the list, progress, error and failure views. Timing uses
 * Time.realtimeSinceStartup because Show sets Time.timeScale to 0, and only the refreshing state
 * acts on the timer. Entering INACTIVE deactivates the object, which drops the event handlers
 * until the next Show.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public class GameInsufficientCrystalsMessage : MonoBehaviour
{
	/// <summary>
	/// Seconds of real time that REFRESHING waits for OnStoreRefreshComplete before falling back to
	/// IDLE_NO_CONNECTION.
	/// </summary>
	protected const float		TIME_OUT		= 3f; 

	private ScreenGame			m_game;
	private ScreenArmory		m_armory;
	private State				m_state;
	private float				m_timer;
	private float				m_lastUpdate;
	private float				m_dt;

	private	UILabel				m_titleLabel;
	private UIDraggablePanel	m_draggablePanel;
	private UIGrid				m_grid;
	private List<StoreItemVisual> m_items;
	
	/// <summary>
	/// Cap on crystal items taken from each real_money tab; the counter restarts for every tab.
	/// </summary>
	public int					m_maxItems = 5;
	
	public GameObject			m_itemPrefab;
	
	private StoreManagerBase	m_storeManager;
	private Transform			m_storeMessageParent;
	private UILabel				m_storeMessageTitle;
	private UILabel				m_storeMessageDescription;
	private UIImageButton		m_storeMessageButton;

	private enum State
	{
		INACTIVE,
		IDLE,
		IDLE_NO_CONNECTION,
		PURCHASING,
		REFRESHING,
		CONNECTION_ERROR,		
		PURCHASE_FAILED,
	}
	
	public void OnClick(GameObject button)
	{	
		// Closing an error or failure message goes back to the list when the store manager is
		// connected, otherwise to the no-connection title.
		if(button.name == "StoreMessageButtonClose")
		{
			if(m_storeManager.state != StoreManagerBase.State.IDLE_NO_CONNECTION)
			{
				SetState(State.IDLE);
			}
			else
			{
				SetState(State.IDLE_NO_CONNECTION);
			}
		}
		else
		{
			// Any other button is matched by name against every item, and each item whose button
			// name equals it gets Buy with that name.
			foreach(StoreItemVisual item in m_items)
			{
				if(GameManager.DEBUG_ENABLED) Debug.Log(string.Format("InsufficientCrystalsDialogue :: Trying to purchase item :: Button name = {0} :: Item button name = {1}", button.name, item.GetButtonName()));
				if(button.name == item.GetButtonName()) 
				{ 
					if(GameManager.DEBUG_ENABLED) Debug.Log("InsufficientCrystalsDialogue :: Trying to purchase item");
					item.Buy(button.name); 
				}
			}
		}
	}

	public void Hide(bool fromRevive)
	{
		// A hide coming from a revive leaves Time.timeScale at 0 and raises no unpause event.
		if (!fromRevive)
		{
			Time.timeScale = 1f;

			// Tell the world the game is no longer paused
			EventManager.RaiseOnGamePaused(false);
		}

		SetState(State.INACTIVE);
	}
	
	public void Show()
	{
		// Pause the game
		Time.timeScale = 0f;

		// Tell the world the game is paused
		EventManager.RaiseOnGamePaused(true);

		gameObject.SetActive(true);

		// List and title start hidden so the connecting message appears alone; IDLE and
		// IDLE_NO_CONNECTION are the states that turn them back on.
		m_draggablePanel.gameObject.SetActive(false);
		m_titleLabel.gameObject.SetActive(false);
			
		// A refresh already running is simply waited on, an offline store is asked to refresh, and
		// anything else shows the list straight away with current prices.
		if(m_storeManager.state == StoreManagerBase.State.REFRESHING)
		{
			SetState(State.REFRESHING);
		}
		else if(m_storeManager.state == StoreManagerBase.State.IDLE_NO_CONNECTION)
		{
			m_storeManager.Refresh();
			SetState(State.REFRESHING);
		}
		else
		{
			SetState(State.IDLE);
		}
	}
	
	public void Awake()
	{
		m_titleLabel 			= UnityEx.FindChild(transform, "CrystalsPurchaseTitle", false).GetComponent<UILabel>();
		m_draggablePanel		= UnityEx.FindChild(transform, "CrystalsPurchaseDraggable", false).GetComponent<UIDraggablePanel>();
		m_grid 					= UnityEx.FindChild(transform, "CrystalsPurchaseGrid", false).GetComponent<UIGrid>();
		m_items					= new List<StoreItemVisual>();
		CreateStoreItems();

		m_storeManager 			= GameManager.instance.m_storeManager;
		m_storeMessageParent 	= UnityEx.FindChild(transform, "StoreMessage", false);
		m_storeMessageTitle 	= UnityEx.FindChild(m_storeMessageParent, "StoreMessageTitle", false).GetComponent<UILabel>();
		m_storeMessageDescription = UnityEx.FindChild(m_storeMessageParent, "StoreMessageDescription", false).GetComponent<UILabel>();
		m_storeMessageButton 	= UnityEx.FindChild(m_storeMessageParent, "StoreMessageButtonClose", false).GetComponent<UIImageButton>();

		m_game = (ScreenGame)FindObjectOfType(typeof(ScreenGame));				
	}
	
	public void Start()
	{
		SetState(State.INACTIVE);
	}

	public virtual void OnApplicationPause(bool pause)
	{
		// On resume m_lastUpdate jumps to now, so the time spent suspended is not added to
		// m_timer; otherwise a pending refresh would time out on the first frame back.
		if (!pause)
		{
			m_lastUpdate = Time.realtimeSinceStartup;
		}
	}


	public void OnEnable()
	{
		// Handlers are only attached while the object is active, so store events raised while the
		// dialog is hidden change nothing here.
		EventManager.OnStoreRefreshComplete += OnStoreRefreshComplete;
		EventManager.OnStoreCrystalsTransactionComplete += OnStoreCrystalsTransactionComplete;
		EventManager.OnStoreCrystalsTransactionCancelled += OnStoreCrystalsTransactionCancelled;
		EventManager.OnStoreCrystalsStartingTransaction += OnStoreCrystalsStartingTransaction;
	}

	public void OnDisable()
	{
		EventManager.OnStoreRefreshComplete -= OnStoreRefreshComplete;
		EventManager.OnStoreCrystalsTransactionComplete -= OnStoreCrystalsTransactionComplete;
		EventManager.OnStoreCrystalsTransactionCancelled -= OnStoreCrystalsTransactionCancelled;
		EventManager.OnStoreCrystalsStartingTransaction -= OnStoreCrystalsStartingTransaction;
	}
	
	
	public void Update()
	{
		// The real-time delta keeps counting while Time.timeScale is 0. For example, entering
		// REFRESHING at 10.0 s resets m_lastUpdate to 10.0; once the summed deltas pass 3.0, at
		// about 13.0 s, the state falls to IDLE_NO_CONNECTION.
		m_dt 				= Time.realtimeSinceStartup - m_lastUpdate;
		m_lastUpdate 		= Time.realtimeSinceStartup;
		m_timer 			+= m_dt;
		
		switch(m_state)
		{
		case State.INACTIVE:
			break;
			
		case State.IDLE:
			break;
			
		case State.PURCHASING:
			break;
			
		case State.CONNECTION_ERROR:
			break;
			
		case State.PURCHASE_FAILED:
			break;
			
		case State.REFRESHING:
			if(m_timer > TIME_OUT) SetState(State.IDLE_NO_CONNECTION);
			break;
		}
	}
	
	private void SetState(State state)
	{
		// Each state entry restarts the real-time clock, so the timeout counts from entering
		// REFRESHING and not from Show.
		m_state 		= state;
		m_timer 		= 0;
		m_dt 			= 0;
		m_lastUpdate 	= Time.realtimeSinceStartup;
		
		switch(m_state)
		{
		case State.INACTIVE:
			gameObject.SetActive(false);
			break;
			
		case State.IDLE:
			m_storeMessageParent.gameObject.SetActive(false);
			m_draggablePanel.gameObject.SetActive(true);
			m_titleLabel.gameObject.SetActive(true);
			// Text is set before LocalizeLabel because that call chooses the font from the text it
			// finds.
			m_titleLabel.text = StringManager.Instance.GetString("INSUFFICIENT_CRYSTALS_MESSAGE_TITLE");
			I18NManager.instance.LocalizeLabel(m_titleLabel);
			// Prices are re-read from the store manager on every return to the list, then the grid
			// is laid out again.
			RefreshCrystalItems();
			Reposition();
			m_game.AttachButtons();
			break;

		case State.IDLE_NO_CONNECTION:
			m_storeMessageParent.gameObject.SetActive(false);
			m_titleLabel.gameObject.SetActive(true);
			m_titleLabel.text = StringManager.Instance.GetString("STORE_MESSAGE_NO_CONNECTION_TEXT");
			I18NManager.instance.LocalizeLabel(m_titleLabel);
			m_draggablePanel.gameObject.SetActive(false);
			break;
			
		case State.PURCHASING:
			m_storeMessageParent.gameObject.SetActive(true);
			m_storeMessageDescription.text		= StringManager.Instance.GetString("STORE_MESSAGE_PURCHASING_TEXT");
			I18NManager.instance.LocalizeLabel(m_storeMessageDescription);
			m_storeMessageTitle.text			= string.Empty;
			// No close button while purchasing, so the message stays until a transaction event
			// changes state.
			m_storeMessageButton.gameObject.SetActive(false);
			break;
			
		case State.CONNECTION_ERROR:
			m_storeMessageParent.gameObject.SetActive(true);
			m_storeMessageDescription.text 		= StringManager.Instance.GetString("STORE_MESSAGE_NO_CONNECTION_TEXT");
			m_storeMessageTitle.text			= StringManager.Instance.GetString("STORE_MESSAGE_NO_CONNECTION_TITLE");
			I18NManager.instance.LocalizeLabel(m_storeMessageDescription);
			I18NManager.instance.LocalizeLabel(m_storeMessageTitle);
			m_storeMessageButton.gameObject.SetActive(true);
			break;
			
		case State.PURCHASE_FAILED:
			m_storeMessageParent.gameObject.SetActive(true);
			m_storeMessageDescription.text 		= StringManager.Instance.GetString("STORE_MESSAGE_TRANSACTION_FAILED_TEXT");
			m_storeMessageTitle.text			= StringManager.Instance.GetString("STORE_MESSAGE_TRANSACTION_FAILED_TITLE");
			I18NManager.instance.LocalizeLabel(m_storeMessageDescription);
			I18NManager.instance.LocalizeLabel(m_storeMessageTitle);
			m_storeMessageButton.gameObject.SetActive(true);
			break;
			
		case State.REFRESHING:
			m_storeMessageParent.gameObject.SetActive(true);
			m_storeMessageDescription.text 		= StringManager.Instance.GetString("STORE_MESSAGE_CONNECTING_TEXT");
			m_storeMessageTitle.text			= string.Empty;
			m_storeMessageButton.gameObject.SetActive(false);
			// Completion comes back through OnStoreRefreshComplete; if it does not arrive within
			// TIME_OUT, Update gives up.
			m_storeManager.Refresh();
			break;
		}
	}

	/// <summary>
	/// Walks the store/tab elements of Game/Store. In tabs named real_money in any letter case, it
	/// keeps items whose level element has reward_currency exactly "crystal", up to m_maxItems per
	/// tab. A tab with no name attribute reads as empty and is skipped. Each kept item becomes a
	/// StoreItem wrapping its XML plus a visual under the grid, so m_grid and m_items must exist
	/// before this runs.
	/// </summary>
	private void CreateStoreItems()
	{
		XDocument doc 	= FileManager.m_instance.GetFile("Game/Store");
		IEnumerable<XElement> tabs = XMLHelper.GetElements("store/tab", doc);
		
		foreach(XElement tab in tabs)
		{
			if(XMLHelper.GetAttributeString(tab, "name", string.Empty).ToLower() == "real_money")
			{
				IEnumerable<XElement> xmlItems = XMLHelper.GetElements("item", tab);
				int itemCount = 0;
				foreach(XElement xmlItem in xmlItems)
				{
					XElement element = XMLHelper.GetElement("level", xmlItem);
					string reward_currency = XMLHelper.GetAttributeString(element, "reward_currency", string.Empty);
					if((reward_currency == "crystal") && (itemCount < m_maxItems))
					{
						StoreItem item 	= new StoreItem(XMLHelper.GetAttributeString(xmlItem, "type", string.Empty), xmlItem);
						GameObject obj 	= NGUITools.AddChild(m_grid.gameObject, m_itemPrefab);
						StoreItemVisual itemVisual = obj.GetComponent<StoreItemVisual>();
						itemVisual.Init(item);
						m_items.Add(itemVisual);
						itemCount++;
					}
				}
			}
		}
	}
	
	private void RefreshCrystalItems()
	{
		foreach(StoreItemVisual item in m_items)
		{
			StoreProduct product = m_storeManager.GetProduct(item.GetStoreId());
			
			if(product != null)
			{
				if(GameManager.DEBUG_ENABLED) 
				{ 
					Debug.Log(string.Format("Updating Item: ID:{0}, CurrencyCode:{1}, Price:{2}, Description:{3}, Title:{4}", 
						product.productIdentifier, product.currencyCode, product.price, product.description, product.description));
				}

				if(product != null)
				{
					item.UpdateItemFromProductInfo(product);
					item.Refresh();
					// Labels are localized after Refresh so the font choice sees the text the item
					// now shows.
					I18NManager.instance.LocalizeLabels(item.GetComponentsInChildren<UILabel>());					
				}
			}
		}
	}

	private void OnStoreRefreshComplete(bool result, string message)
	{
		if(result)
		{
			SetState(State.IDLE);
		}
		else
		{
			SetState(State.CONNECTION_ERROR);
		}
	}
	
	private void Reposition()
	{
		m_grid.Reposition();
		m_draggablePanel.ResetPosition();
	}
	
	/////////////////////////////////////////////
	// Purchase Handling
	/////////////////////////////////////////////	
	private void OnStoreCrystalsTransactionComplete(string productIdentifier, string productTitle, string price, string currencyCode, bool success, string msg, string source)
	{
		// Success goes back to the list, which also re-reads prices; failure shows a closable
		// failure message.
		if(success)
		{
			SetState(State.IDLE);
		}
		else
		{
			SetState(State.PURCHASE_FAILED);
		}
	}
	
	private void OnStoreCrystalsTransactionCancelled(string productIdentifier, string productTitle, string price, string currencyCode)
	{
		SetState(State.IDLE);
	}
	
	private void OnStoreCrystalsStartingTransaction(string id)
	{
		// PURCHASING is entered before Purchase, so a result event raised during that call lands
		// after it and is not overwritten by it.
		SetState(State.PURCHASING);
		if(GameManager.DEBUG_ENABLED) Debug.Log("Trying to purchase crystals");
		m_storeManager.source = "LightningDialogue";
		m_storeManager.Purchase(id);
	}
}
