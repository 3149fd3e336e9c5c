/*
 * Listens for game-load and store-purchase events and sends each one to BIServer as a named
 * analytics event, with a string-keyed dictionary of player stats, device info and purchase
 * arguments. OnEnable subscribes the four handlers and OnDisable removes the same four, so events
 * are only recorded while the component is enabled. Every handler builds its own dictionary and
 * passes it to LogEventWithParameters. That method turns the Type value into its event name by
 * using it as an index into EVENT_NAMES. Crystal and gold purchases are sent as REAL_TRANSACTION
 * and item purchases as VIRTUAL_TRANSACTION.
 */
using System;
using System.Collections.Generic; 
using UnityEngine;

public class BIAnatylitcs : MonoBehaviour
{
	/// <summary>
	/// Each value's integer position is the index into EVENT_NAMES, so a new value needs a name at
	/// the same position in that array, or the lookup fails.
	/// </summary>
	public enum Type
	{
        OPENING,
        REAL_TRANSACTION,
        VIRTUAL_TRANSACTION
	}

    /// <summary>
    /// Must stay in the same order as Type, because LogEventWithParameters indexes it with
    /// (int)type.
    /// </summary>
    public static readonly string[] EVENT_NAMES = new string[] {
        "OPENING",
        "REAL_TRANSACTION",
        "VIRTUAL_TRANSACTION"
    };

    public void Awake()
    {
    
    }

    // Use this for initialization
    public void Start()
    {
    }

    /// <summary>
    /// Each enable adds one copy of each handler and each disable removes one, so the pair keeps
    /// handlers from stacking across toggles.
    /// </summary>
    public void OnEnable()
	{
		EventManager.OnGameLoaded += OnGameLoaded;
		EventManager.OnStoreCrystalsTransactionComplete += OnStoreCrystalsTransactionComplete;
		EventManager.OnStoreGoldTransactionComplete += OnStoreGoldTransactionComplete;
		EventManager.OnStoreItemTransactionComplete += OnStoreItemTransactionComplete;
	}
    public void OnDisable()
	{
		EventManager.OnGameLoaded -= OnGameLoaded;
		EventManager.OnStoreCrystalsTransactionComplete -= OnStoreCrystalsTransactionComplete;
		EventManager.OnStoreGoldTransactionComplete -= OnStoreGoldTransactionComplete;
		EventManager.OnStoreItemTransactionComplete -= OnStoreItemTransactionComplete;
    }

    // Update is called once per frame
    public void Update()
    {
    
    }

    public void OnGameLoaded()
	{
		// Dictionary.Add throws on a duplicate key, so every key string within one handler must be
		// unique.
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("UserID", PlayerData.m_userID);
		parameters.Add("Download Date", PlayerData.m_installDate);
		parameters.Add("Download Version", PlayerData.m_installVersion);
		parameters.Add("Current Version", Constants.VersionString());
		// DateTime.Now is local device time, and ToString formats it with the current culture, so
		// the text differs between locales.
		parameters.Add("Last Opening Date", System.DateTime.Now.ToString());
		parameters.Add("Total Sessions", PlayerData.m_currentSession.ToString());
		// This is "true" as soon as one real-money purchase is counted. Zero purchases gives
		// "false".
		parameters.Add("Paying Customer", PlayerData.m_realMoneyPurchasesCount > 0 ? "true" : "false");
		parameters.Add("Transactions Count", PlayerData.m_realMoneyPurchasesCount.ToString());
		parameters.Add("Operating System", SystemInfo.operatingSystem);
		parameters.Add("Device", SystemInfo.deviceName);
		parameters.Add("Crystals", PlayerData.m_currencyCrystals.ToString());
		parameters.Add("Gold", PlayerData.m_currencyGold.ToString());
		parameters.Add("Player Level", PlayerData.m_playerLevel.ToString());
        LogEventWithParameters(Type.OPENING, parameters);
	}

    /// <summary>
    /// Recorded only for a paid purchase (b true); a refused one is not a REAL_TRANSACTION.
    /// </summary>
    public void OnStoreCrystalsTransactionComplete( string id, 
													string title, 
													string price, 
													string currency, 
													bool b, 
													string message, 
													string source
												  )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Transaction Date", System.DateTime.Now.ToString());
		parameters.Add("UserID", PlayerData.m_userID);
		// Price and currency are joined with no separator. For example, "0.99" and "USD" give
		// "0.99USD".
		parameters.Add("Purchase Amount", price + currency);
		parameters.Add("Product ID", id);
		parameters.Add("Player Level", PlayerData.m_playerLevel.ToString());
		parameters.Add("Current Version", Constants.VersionString());
		parameters.Add("Gold", PlayerData.m_currencyGold.ToString());

        if (b)
            LogEventWithParameters(Type.REAL_TRANSACTION, parameters);
	}
	
	public void OnStoreGoldTransactionComplete( string id, 
												string title, 
												string price, 
												string currency, 
												bool b, 
												string message, 
												string source
											  )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Transaction Date", System.DateTime.Now.ToString());
		parameters.Add("UserID", PlayerData.m_userID);
		parameters.Add("Purchase Amount", price + currency);
		parameters.Add("Product ID", id);
		parameters.Add("Player Level", PlayerData.m_playerLevel.ToString());
		parameters.Add("Current Version", Constants.VersionString());
		parameters.Add("Gold", PlayerData.m_currencyGold.ToString());
        if (b)
            LogEventWithParameters(Type.REAL_TRANSACTION, parameters);
	}
	
	public void OnStoreItemTransactionComplete( string id, 
												string title, 
												string price, 
												string currency, 
												bool b, 
												string message
											  )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Transaction Date", System.DateTime.Now.ToString());
		parameters.Add("UserID", PlayerData.m_userID);
		// Item purchases put the title and price here, not the currency. For example, "Shield" and
		// "50" give "Shield50".
		parameters.Add("Purchase Amount", title + price);
		parameters.Add("Product ID", id);
		parameters.Add("Player Level", PlayerData.m_playerLevel.ToString());
		parameters.Add("Current Version", Constants.VersionString());
		parameters.Add("Gold", PlayerData.m_currencyGold.ToString());
        // Unlike the crystal and gold handlers, this one does not test b, so every item callback
        // is logged.
        LogEventWithParameters(Type.VIRTUAL_TRANSACTION, parameters);
	}
	
    /// <summary>
    /// Receives every analytics event and sends it to the BI collector under its EVENT_NAMES name.
    /// </summary>
    private void LogEventWithParameters(BIAnatylitcs.Type type, Dictionary<string,string> parameters)
	{
		// A Type value outside the array's range would throw IndexOutOfRangeException here.
		BIServer.Send(EVENT_NAMES[(int)type], parameters);
	}
}
