using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Globalization;

/// <summary>
/// Contains methods that refer to androids store
/// </summary>
public class StoreManagerAndroid : StoreManagerBase
{
    /// <summary>
    /// Passed to GoogleIAB.init in ManualStart, which is the only place this constant is read.
    /// </summary>
    private const string m_androidStoreKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

    /// <summary>
    /// Initialize store related data
    /// </summary>
    public void Awake()
    {
        // Starts with an empty key list so Refresh and GetProduct can run before ManualStart
        // supplies the real keys.
        m_productKeys = new List<string>();

        if (GameManager.DEBUG_ENABLED)
            Debug.Log("Android store: Creating products");
    }

    /// <summary>
    /// Probably will not be necessary
    /// </summary>
    /// <param name="productKeys"></param>
    public override void ManualStart(List<string> productKeys)
    { 
        m_armory = FindObjectOfType(typeof(ScreenArmory)) as ScreenArmory;
        // The caller's list is kept by reference, so later AddItemKey calls also add to that
        // caller's list.
        m_productKeys = productKeys;

        if (GameManager.DEBUG_ENABLED)
            Debug.Log("Android store: Init");

        // Unlike the base ManualStart, this does not call Refresh. The inventory query waits for
        // billingSupportedEvent, whose handler calls Refresh.
        GoogleIAB.init(m_androidStoreKey);
    }

    /// <summary>
    /// Subscribe to the billing event handlers
    /// </summary>
    public void OnEnable()
    {
        // Every handler added here is removed in OnDisable. Keep the two lists in pairs so a
        // re-enabled object is never subscribed twice.
        GoogleIABManager.billingSupportedEvent += OnBillingSupportedEvent;

        GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupportedEvent;

        GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceededEvent;

        GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailedEvent;

        GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceededEvent;

        GoogleIABManager.purchaseFailedEvent += OnPurchaseFailedEvent;

        GoogleIABManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceededEvent;

        GoogleIABManager.consumePurchaseFailedEvent += OnConsumePurchaseFailedEvent;
    }

    /// <summary>
    /// Unsubscribe from other events
    /// </summary>
    public void OnDisable()
    {
        GoogleIABManager.billingSupportedEvent -= OnBillingSupportedEvent;

        GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupportedEvent;

        GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceededEvent;

        GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailedEvent;

        GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceededEvent;

        GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailedEvent;

        GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceededEvent;

        GoogleIABManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailedEvent;
    }

    /// <summary>
    /// Returns a product by index from the current store product
    /// </summary>
    /// <param name="index">Index of the product inside the m_productKeys list</param>
    /// <returns></returns>
    public override StoreProduct GetProduct(int index)
    {
        // A null key list, or an index at or past the key count, gives null instead of throwing. A
        // known key with no loaded product also gives null.
        if((m_productKeys !=null)&& index < m_productKeys.Count)
        {
            return GetProduct(m_productKeys[index]);
        }

        if(GameManager.DEBUG_ENABLED)
        Debug.Log("Product not found");
        return null;
    }

    /// <summary>
    /// Returns a product by id from the current store product
    /// </summary>
    /// <param name="productIdentifier">Id of the product inside the store</param>
    /// <returns></returns>
    public override StoreProduct GetProduct(string productIdentifier)
    {
        // An unknown id returns null. The base version indexes the dictionary directly and throws
        // instead.
        if((m_productsInfoDictionary != null) && m_productsInfoDictionary.ContainsKey(productIdentifier))
        {
            return m_productsInfoDictionary[productIdentifier];
        }

        return null;
    }

    /// <summary>
    /// Initiate a purchase with an index
    /// </summary>
    /// <param name="index">Index of the product inside the m_productKeys list</param>
    /// <returns></returns>
    public override bool Purchase(int index)
    {
        if (GameManager.DEBUG_ENABLED)
            Debug.Log("Android store: trying to purchase a product" + m_productKeys[index]);
        // Goes through the string overload, so the READY check below also applies to purchases by
        // index.
        return Purchase(m_productKeys[index]);
    }

    /// <summary>
    /// Initiate a purchase with a product Id
    /// </summary>
    /// <param name="productIdentifier">Id of the product inside the m_productKeys list</param>
    /// <returns></returns>
    public override bool Purchase(string productIdentifier)
    {
        if (GameManager.DEBUG_ENABLED)
            Debug.Log("purchase was called");

        // Only one store operation runs at a time. REFRESHING, PURCHASING and NOT_READY all reject
        // the call with false.
        if (m_state != State.READY)
        {
            return false;
        }

        GoogleIAB.purchaseProduct(productIdentifier);
        // SetState resets m_timer. Base Update only times out REFRESHING, so PURCHASING lasts
        // until a failure callback or a consume callback sets READY.
        SetState(State.PURCHASING);

        // Read by the purchase-failed and consume-failed handlers, whose callbacks carry only a
        // message and no product id.
        m_productBeingPurchased = productIdentifier;
       
        return true;
    }

    /// <summary>
    /// Get virtual products from server
    /// </summary>
    public override void Refresh()
    {
        if (GameManager.DEBUG_ENABLED)
            Debug.Log("Android store: Retrieving products from server");

        foreach (string key in m_productKeys )
        {
            Debug.Log(key);
        } 
            
        GoogleIAB.setAutoVerifySignatures(true);
        GoogleIAB.queryInventory(m_productKeys.ToArray());

        

        // Base Update turns this into NOT_READY, with a failed refresh event, if no inventory
        // callback arrives within TIME_OUT seconds of this call.
        SetState(State.REFRESHING);
    }

    /// <summary>
    /// Confirms that the platform support real money purchases
    /// </summary>
    private void OnBillingSupportedEvent()
    {
        if (GameManager.DEBUG_ENABLED)
            Debug.Log("Billing supported: ");

        // Billing support is what triggers the first inventory query after GoogleIAB.init.
        Refresh();
    }

    /// <summary>
    /// Exception thrown if no support for real money store
    /// </summary>
    /// <param name="obj">Rejections reason</param>
    public void OnBillingNotSupportedEvent(string obj)
    {
        SetState(State.NOT_READY);
        EventManager.RaiseOnStoreRefreshComplete(false, obj);
        if (GameManager.DEBUG_ENABLED)
            Debug.Log("Billing not supported: " + obj);
    }

    /// <summary>
    /// Tries to fetch product information from the server
    /// </summary>
    /// <param name="completed">List of previous purchases on this app</param>
    /// <param name="products">List of available products</param>
    public void OnQueryInventorySucceededEvent(List<GooglePurchase> completed, List<GoogleSkuInfo> products)
    {
        if (GameManager.DEBUG_ENABLED)
            Debug.Log("Android store: Products info received - Number of available products" + products.Count.ToString());
        
        // Cleared first so a repeated refresh does not hit Add's duplicate-key exception, and
        // products the store no longer returns are dropped.
        m_productsInfoDictionary.Clear();

        foreach (GoogleSkuInfo product in products)
        {
            if (GameManager.DEBUG_ENABLED)
                Debug.Log("Google store product: " + product.productId + " Price = " + product.price);
            // The recharge item is built without armory properties and gets the LIVES reward type.
            // Every other id takes its reward type and amount from the armory.
            if (product.productId != GameSettings.m_rechargeItemIdAndroid)
                m_productsInfoDictionary.Add(product.productId, StoreProduct.CreateProduct(product, m_armory.GetRealMoneyItemProperties(product.productId)));
            else
                m_productsInfoDictionary.Add(product.productId, StoreProduct.CreateProduct(product, null, RealMoneyStoreRewardType.LIVES));
        }

        // Owned purchases returned by the query are granted and consumed through AddReward. This
        // must follow the dictionary rebuild because AddReward reads reward data from it.
        foreach(GooglePurchase purcase in completed)
        {
            if (GameManager.DEBUG_ENABLED)
                Debug.Log("Purchased product: " + purcase.productId);
            AddReward(purcase);
        }

        //Finish up by confirming the products are ready
        SetState(State.READY);
        // READY is set before the event is raised, so listeners see IsReady() as true.
        EventManager.RaiseOnStoreRefreshComplete(true, string.Empty);
        
    }

    /// <summary>
    /// Exception thrown if no info could be retrieved from Google server
    /// </summary>
    /// <param name="obj">Exception</param>
    public void OnQueryInventoryFailedEvent(string obj)
    {
        // The state drops to NOT_READY before listeners hear of the failure, so a purchase
        // attempted from a listener returns false.
        SetState(State.NOT_READY);
        EventManager.RaiseOnStoreRefreshComplete(false, obj);
        if (GameManager.DEBUG_ENABLED)
            Debug.Log("Could not retrieve Google store inventory: " + obj);

    }

    /// <summary>
    /// Directs the purchase event towards a successful purchase, product should be consumed afterwards
    /// </summary>
    /// <param name="obj">Google Product that was purchased</param>
    public void OnPurchaseSucceededEvent(GooglePurchase obj)
    {
        if (GameManager.DEBUG_ENABLED)
            Debug.Log("successfull purchase");

        #region Reward User 
        // AddReward also requests the consume; that consume callback is what returns the store to
        // READY.
        AddReward(obj);
        #endregion
        //Save the amount of realmoney spent in a purchase
        PlayerData.m_realMoneyPurchasesAmount += float.Parse(m_productsInfoDictionary[obj.productId].price, CultureInfo.InvariantCulture);
        // The spent total comes from the product's price string, parsed with the invariant
        // culture; for example "1.99" adds 1.99. The count rises by one for each purchase
        // callback.
        PlayerData.m_realMoneyPurchasesCount++;
    }


    /// <summary>
    /// Rewards a player after a successful purchase
    /// </summary>
    /// <param name="obj">Google purchased product</param>
    public void AddReward(GooglePurchase obj)
    {
        // An id missing from the dictionary grants nothing, but it is still saved and consumed
        // below.
        if (m_productsInfoDictionary.ContainsKey(obj.productId))
        {
            if (m_productsInfoDictionary[obj.productId].rewardType == RealMoneyStoreRewardType.GOLD)
            {
                PlayerData.m_currencyGold += m_productsInfoDictionary[obj.productId].rewardAmount;
            }
            else if (m_productsInfoDictionary[obj.productId].rewardType == RealMoneyStoreRewardType.CRYSTALS)
            {
                PlayerData.m_currencyCrystals += m_productsInfoDictionary[obj.productId].rewardAmount;
            }
            else if (m_productsInfoDictionary[obj.productId].rewardType == RealMoneyStoreRewardType.COIN_DOUBLER)
            {
                PlayerData.m_coinDoublerEnabled = true;
            }
            else if (m_productsInfoDictionary[obj.productId].rewardType == RealMoneyStoreRewardType.LIVES)
            {
                // LIVES refills to the maximum rather than adding, so buying it while already full
                // changes nothing.
                PlayerData.m_currentLives = GameSettings.m_maxLives;
                EventManager.RaiseOnLivesRecharge();
            }
        }

        // Saved before the consume request, so the reward is stored before the store is asked to
        // use up the purchase.
        PlayerData.Save();

        // This leads to OnConsumePurchaseSucceededEvent or OnConsumePurchaseFailedEvent, and both
        // set READY.
        GoogleIAB.consumeProduct(obj.productId);
    }

    /// <summary>
    /// Directs the purchase event towards a failed purchase, user will not be able to consume the product
    /// </summary>
    /// <param name="obj">Failed purchase message</param>
    public void OnPurchaseFailedEvent(string obj)
    {
        if (GameManager.DEBUG_ENABLED)
            Debug.Log("Google store purchase failed: " + obj);        

        // The failure message names no product, so the id recorded by Purchase supplies the
        // analytics data.
        string title = m_productsInfoDictionary[m_productBeingPurchased].title;
        string price = m_productsInfoDictionary[m_productBeingPurchased].price;
        string currencyCode = m_productsInfoDictionary[m_productBeingPurchased].currencyCode;

        // LIVES and NONE products raise no transaction event here, but every type still returns to
        // READY below.
        if (m_productsInfoDictionary[m_productBeingPurchased].rewardType == RealMoneyStoreRewardType.GOLD)
        {
            EventManager.RaiseOnStoreGoldTransactionComplete(m_productBeingPurchased, title, price, currencyCode, false, obj, m_source);
        }
        else if (m_productsInfoDictionary[m_productBeingPurchased].rewardType == RealMoneyStoreRewardType.CRYSTALS)
        {
            EventManager.RaiseOnStoreCrystalsTransactionComplete(m_productBeingPurchased, title, price, currencyCode, false, obj, m_source);
        }
        else if (m_productsInfoDictionary[m_productBeingPurchased].rewardType == RealMoneyStoreRewardType.COIN_DOUBLER)
        {
            EventManager.RaiseOnStoreCoinDoublerTransactionComplete(m_productBeingPurchased, title, price, currencyCode, false, obj, m_source);
        }

        SetState(State.READY);
    }

    /// <summary>
    /// Real money purchase has been consumed correctly, rewards can be given!
    /// </summary>
    /// <param name="obj">Consumed product</param>
    public void OnConsumePurchaseSucceededEvent(GooglePurchase obj)
    {
        if (GameManager.DEBUG_ENABLED)
            Debug.Log("successfull consume");        

        // READY is set before the events, so listeners may start another purchase straight away.
        SetState(State.READY);

        // Uses the id from the consume callback, so purchases consumed after an inventory query
        // also raise their transaction events.
        string price = m_productsInfoDictionary[obj.productId].price;
        string currencyCode = m_productsInfoDictionary[obj.productId].currencyCode;

       
        if (m_productsInfoDictionary[obj.productId].rewardType == RealMoneyStoreRewardType.GOLD)
        {
            EventManager.RaiseOnStoreGoldTransactionComplete(obj.productId,
                m_productsInfoDictionary[obj.productId].title, price, currencyCode, true, string.Empty, m_source);
        }
        else if (m_productsInfoDictionary[obj.productId].rewardType == RealMoneyStoreRewardType.CRYSTALS)
        {
            EventManager.RaiseOnStoreCrystalsTransactionComplete(obj.productId,
                m_productsInfoDictionary[obj.productId].title, price, currencyCode, true, string.Empty, m_source);
        }
        else if (m_productsInfoDictionary[obj.productId].rewardType == RealMoneyStoreRewardType.COIN_DOUBLER)
        {
            EventManager.RaiseOnStoreCoinDoublerTransactionComplete(obj.productId,
                m_productsInfoDictionary[obj.productId].title, price, currencyCode, true, string.Empty, m_source);
        }
    }

    /// <summary>
    /// Exception thrown in the case a real money purchase is not consumed
    /// </summary>
    /// <param name="obj">Exception thrown ( not sure if a message or object comes)</param>
    public void OnConsumePurchaseFailedEvent(string obj)
    {
        if (GameManager.DEBUG_ENABLED)
            Debug.Log("Consume failed:" + obj);

        // The failure reason is only logged; listeners get an empty message and the id stored by
        // Purchase.
        SetState(State.READY);

        if (m_productsInfoDictionary[m_productBeingPurchased].rewardType == RealMoneyStoreRewardType.GOLD)
        {
            EventManager.RaiseOnStoreGoldTransactionComplete(m_productBeingPurchased,
                m_productsInfoDictionary[m_productBeingPurchased].title, m_productsInfoDictionary[m_productBeingPurchased].price,
                m_productsInfoDictionary[m_productBeingPurchased].currencyCode,
                false, string.Empty, m_source);
        }
        else if (m_productsInfoDictionary[m_productBeingPurchased].rewardType == RealMoneyStoreRewardType.CRYSTALS)
        {
            EventManager.RaiseOnStoreCrystalsTransactionComplete(m_productBeingPurchased,
                m_productsInfoDictionary[m_productBeingPurchased].title, m_productsInfoDictionary[m_productBeingPurchased].price,
                m_productsInfoDictionary[m_productBeingPurchased].currencyCode,
                false, string.Empty, m_source);
        }
        else if (m_productsInfoDictionary[m_productBeingPurchased].rewardType == RealMoneyStoreRewardType.COIN_DOUBLER)
        {
            EventManager.RaiseOnStoreCoinDoublerTransactionComplete(m_productBeingPurchased,
                m_productsInfoDictionary[m_productBeingPurchased].title, m_productsInfoDictionary[m_productBeingPurchased].price,
                m_productsInfoDictionary[m_productBeingPurchased].currencyCode,
                false, string.Empty, m_source);
        }
    }
}
