using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// This class is the base for the store system, contains all the common functionality between android, win8, wp8
/// , ffos, ios manager classes
/// 
/// This class shall be independent and only depend of a string list product key for its operation
/// </summary>
public class StoreManagerBase : MonoBehaviour
{
    protected const float TIME_FOR_CALLBACK_SIMULATION = 2.0f;
    /// <summary>
    /// Matched case-insensitively as a substring by CheckGoldItem.
    /// </summary>
    protected const string GOLD_KEY = "gold";
    /// <summary>
    /// Store manager state
    /// </summary>
    public enum State
    {
        NOT_READY = 0,            // Store not ready to take payments
        /// <summary>
        /// An alias with the value 0, so a switch cannot list it beside NOT_READY. READY continues
        /// from it as 1.
        /// </summary>
        IDLE_NO_CONNECTION = NOT_READY,
        READY,                  // Store ready to take payments
        REFRESHING,             // Fetching Products Information
        PURCHASING,             // Purchase of a product in progress
    };

    /// <summary>
    /// In seconds of Time.deltaTime. Only the REFRESHING state in Update reads it.
    /// </summary>
    protected const float TIME_OUT = 3.0f;                  // Timeout used to confirm fetching is completed
    
    protected List<string> m_productKeys;                   // List of the product keys ( product ids of IAB, not really backwards )
    protected ScreenArmory m_armory;                        // Armory reference provides a list of items ( its model )
    protected State m_state;                                // Active state
    protected float m_timer;                                // Flow time count
    protected string m_productBeingPurchased;               // Current product in purchase mode
    protected string m_source = "Unknown";                  // Source of the event ( For analytics )

    protected Dictionary<string, StoreProduct> m_productsInfoDictionary = new Dictionary<string,StoreProduct>();   // Products available

    public string source { get { return m_source; } set { m_source = value; } }

    /// <summary>
    /// Creates some arrays
    /// </summary>
    public virtual void Awake()
    {
        // Keeps a list already assigned before Awake runs instead of replacing it.
        if(m_productKeys == null)
        {
            m_productKeys = new List<string>();
        }
    }

    /// <summary>
    /// Manual start
    /// </summary>
    public virtual void Start()
    {
    }

    /// <summary>
    /// If connecting to a product service ( which is not the armory per se, then this method can be used to start it with
    /// a list of string ids
    /// </summary>
    /// <param name="productKeys">IDs from the store service (aka product ids)</param>
    public virtual void ManualStart(List<string> productKeys)
    {
        // The list is kept by reference. Refresh runs immediately, and it only builds products
        // when a ScreenArmory was found.
        m_productKeys = productKeys;
        m_armory = FindObjectOfType(typeof(ScreenArmory)) as ScreenArmory;
        Refresh();
    }

    public virtual void OnEnable()
    {
        
    }

    public virtual void OnDisable()
    {
        
    }

    public virtual void Update()
    {
        // Counts in every state. The count is meaningful only because SetState resets it on each
        // state change.
        m_timer += Time.deltaTime;

        switch(m_state)
        {
            // If no callback within time out for refreshing, notify finish
            case State.REFRESHING:
                if(m_timer > TIME_OUT)
                {
                    // Assigned directly, so m_timer keeps running. No state other than REFRESHING
                    // reads it.
                    m_state = State.NOT_READY;
                    EventManager.RaiseOnStoreRefreshComplete(false, string.Empty);
                }
                break;
        }
    }

    /// <summary>
    /// Changes the state of the store
    /// </summary>
    /// <param name="state">Current state</param>
    protected void SetState(State state)
    {
        // Every state change made through this method restarts the timer that the REFRESHING
        // timeout measures from.
        m_state = state;
        m_timer = 0.0f;

        switch(m_state)
        {
            case State.REFRESHING:
                break;
            case State.PURCHASING:
                break;
            case State.NOT_READY:
                break;
            case State.READY:
                break;
        }
    }

    /// <summary>
    /// Retrieve store status
    /// </summary>
    public State state
    {
        get { return m_state; }
    }

    /// <summary>
    /// Confirms device can make payments
    /// </summary>
    /// <returns>Result</returns>
    public virtual bool CanMakePayments()
    {
        return true;
    }

    /// <summary>
    /// Refreshes the list of products from the server
    /// </summary>
    public virtual void Refresh()
    {
        // Without an armory, nothing changes: no products are built, the state stays the same, and
        // no refresh event is raised.
        if(m_armory != null)
        {
            if (GameManager.DEBUG_ENABLED)
                Debug.Log("Editor products ( Not from server )");

            // Generate products list

            m_productsInfoDictionary.Clear();

            List<StoreItemVisual> realMoneyItems = m_armory.GetRealMoneyItems();

            foreach(StoreItemVisual visual in realMoneyItems)
            {
                // Add throws if two armory items share a store id. The reward type comes from the
                // item properties, not from NONE.
                m_productsInfoDictionary.Add(visual.GetStoreId(), StoreProduct.CreateProduct(visual.GetStoreId(), visual.GetItemProperties().m_properties, RealMoneyStoreRewardType.NONE)); 
            }

            foreach(string key in m_productKeys)
            {
                // Keys with no armory item become products with an empty title and price. The
                // recharge id gets LIVES so that buying it refills lives.
                if(!m_productsInfoDictionary.ContainsKey(key))
			   {
				    if(key == GameSettings.m_rechargeItemIdAndroid)
					   m_productsInfoDictionary.Add(key, StoreProduct.CreateProduct(key,null,RealMoneyStoreRewardType.LIVES));
				    else
				     	m_productsInfoDictionary.Add(key, StoreProduct.CreateProduct(key,null,RealMoneyStoreRewardType.NONE));
			   }
		   }
		   


            // Almost immediately set the state to ready
            m_state = State.READY;
            EventManager.RaiseOnStoreRefreshComplete(true, string.Empty);
        }

    }
    /// <summary>
    /// Returns a product by Id from the current store product
    /// </summary>
    /// <param name="productIdentifier">Id of the product inside the store</param>
    /// <returns></returns>
    public virtual StoreProduct GetProduct(string productIdentifier)
    {
        // An unknown id throws KeyNotFoundException rather than returning null.
        return m_productsInfoDictionary[productIdentifier];
    }

    /// <summary>
    /// Returns a product by index from the current store product
    /// </summary>
    /// <param name="index">Index of the product inside the m_productKeys list</param>
    /// <returns></returns>
    public virtual StoreProduct GetProduct(int index)
    {
        // An index outside the key list throws.
        return  GetProduct(m_productKeys[index]);
    }

    /// <summary>
    /// Initiate a purchase with a product Id
    /// </summary>
    /// <param name="productIdentifier">Id of the product inside the m_productKeys list</param>
    /// <returns></returns>
    public virtual bool Purchase(string productIdentifier)
    {
        if (GameManager.DEBUG_ENABLED)
            Debug.Log("successfull purchase");

        #region Reward User  (HACK FOR EDITOR ONLY)
        // Grants the reward at once, with no store round trip and no state check. Title and
        // description are used as StringManager keys.
        string title = StringManager.Instance.GetString(m_productsInfoDictionary[productIdentifier].description);
        string price = m_productsInfoDictionary[productIdentifier].price;
        string currencyCode = m_productsInfoDictionary[productIdentifier].currencyCode;

        // LIVES raises only OnLivesRecharge. NONE and any other type raise the general transaction
        // event.
        if (m_productsInfoDictionary[productIdentifier].rewardType == RealMoneyStoreRewardType.GOLD)
        {
            PlayerData.m_currencyGold += m_productsInfoDictionary[productIdentifier].rewardAmount;
            EventManager.RaiseOnStoreGoldTransactionComplete(productIdentifier, StringManager.Instance.GetString(m_productsInfoDictionary[productIdentifier].title),
                price, currencyCode, true, string.Empty, m_source);
        }
        else if (m_productsInfoDictionary[productIdentifier].rewardType == RealMoneyStoreRewardType.CRYSTALS)
        {
            PlayerData.m_currencyCrystals += m_productsInfoDictionary[productIdentifier].rewardAmount;
            EventManager.RaiseOnStoreCrystalsTransactionComplete(productIdentifier, StringManager.Instance.GetString(m_productsInfoDictionary[productIdentifier].title),
               price,currencyCode, true, string.Empty, m_source);
        }
        else if (m_productsInfoDictionary[productIdentifier].rewardType == RealMoneyStoreRewardType.COIN_DOUBLER)
        {
            PlayerData.m_coinDoublerEnabled = true;
            EventManager.RaiseOnStoreCoinDoublerTransactionComplete(productIdentifier, StringManager.Instance.GetString(m_productsInfoDictionary[productIdentifier].title),
                price, currencyCode, true, string.Empty, m_source);
        }
        else if (m_productsInfoDictionary[productIdentifier].rewardType == RealMoneyStoreRewardType.LIVES)
        {
            PlayerData.m_currentLives = GameSettings.m_maxLives;
            EventManager.RaiseOnLivesRecharge();
        }
        else
        {
            EventManager.RaiseOnStoreGeneralTransactionComplete(productIdentifier, StringManager.Instance.GetString(m_productsInfoDictionary[productIdentifier].title),
               price, currencyCode, true, string.Empty, m_source);
        }

        PlayerData.Save();

        m_state = State.READY;
        #endregion
       
        return true;
    }

    /// <summary>
    /// Initiate a purchase with an index
    /// </summary>
    /// <param name="index">Index of the product inside the m_productKeys list</param>
    /// <returns></returns>
    public virtual bool Purchase(int index)
    {
        SetState(State.PURCHASING);
        return true;
    }

    /// <summary>
    /// Restore store ( ios )
    /// </summary>
    public virtual void Restore()
    {
    }

    /// <summary>
    /// True if product information has been received
    /// </summary>
    /// <returns>Boolean result</returns>
    public bool IsReady()
    {
        return m_state == State.READY;
    }

    /// <summary>
    /// Returns true if the product is super sale of money ( platform indipendant )
    /// </summary>
    /// <param name="productId">Id to check</param>
    /// <returns>Boolean result</returns>
    public bool CheckGoldItem(string productId)
    {
        if (GameManager.DEBUG_ENABLED)
            Debug.Log("Checking if Gold item " + productId);

        // Case-insensitive substring test; for example "MyGoldPack" gives true. A null id throws.
        return productId.ToLower().Contains(GOLD_KEY) ? true : false;
    }

    public void AddItemKey(string key)
    {
       // Duplicate keys are ignored. This also adds to the list that was given to ManualStart.
       if (!m_productKeys.Contains(key))
       {
           m_productKeys.Add(key);
       }
    }
}
