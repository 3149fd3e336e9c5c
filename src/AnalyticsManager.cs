/*
 * Turns game events into named analytics events with string parameters and sends each one to both
 * the Flurry and Apsalar libraries. The component lives across scene loads. It subscribes its
 * handlers to the static EventManager and LogRouter events in OnEnable and removes them in
 * OnDisable. Each handler builds a parameter dictionary from its arguments and from shared static
 * state in PlayerData and AnalyticsData, then passes it to LogEvent or LogEventWithParameters.
 * Currency amounts and store time are reported as coarse buckets through the step helpers instead
 * of exact values. Some first-session events are guarded by AnalyticsData flags so they are sent
 * only while those flags stay set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// Has no public API beyond the Unity callbacks; all work happens in handlers bound to static
/// events, so it must be enabled for anything to be logged.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{

	// Item Ids
	private const string WALL_ITEM_ID  = "WALL";

	private const int FIRST_BATTLES_TO_LOG = 10;
    /// <summary>
    /// Store entries are passed to LogArmoryEnterWithBattleNumber only while
    /// PlayerData.m_currentBattle is at or below this number.
    /// </summary>
    private const int ARMORY_FIRST_BATTLES_TO_LOG = 5;

	/// <summary>
	/// Seconds since the final wave started after which a lost battle also sends the extra
	/// "FinalWave(Lose) + 10s" event.
	/// </summary>
	private const int FINAL_WAVE_REPORT_DURATION = 10;

    /// <summary>
    /// Maps a store item id to the event-name prefix sent for that item; ballista events get a
    /// "Tier" suffix appended in OnStoreItemTransactionComplete, so keys must match the ids the
    /// store raises exactly.
    /// </summary>
    private static readonly Dictionary<string, string> BALLISTA_ITEM_MAP = new Dictionary<string, string>()
        {
            {"BALLISTA_RATE_OF_FIRE", "ItemBallisteRateOfFire"},
            {"BALLISTA_CRITICAL", "ItemBallisteCritical"},
            {"BALLISTA_ARROW_SPEED", "ItemBallisteArrowSpeed"},
            {"BALLISTA_ARROW_RADIUS", "ItemBallisteArrowRadius"}
        };
    /// <summary>
    /// Spellbook item ids mapped to the event name sent unchanged on each purchase; checked only
    /// after the ballista, wall and pickup branches fail.
    /// </summary>
    private static readonly Dictionary<string, string> SPELLBOOK_ITEM_MAP = new Dictionary<string, string>() {
                {"MANA_SIZE", "ItemManaMax"},
                {"MANA_RECHARGE", "ItemManaRecharge"},
                {"ELEMENTAL_ICE_FREEZE", "ItemElementalIceFreeze"},
                {"ELEMENTAL_ICE_SLOW", "ItemElementalIceSlow"},
                {"ELEMENTAL_EARTH_NUM_OF_BOULDERS", "ItemElementalEarthBouldersAmount"},
                {"ELEMENTAL_EARTH_BOULDER_STAY", "ItemElementalEarthStay"},
                {"ELEMENTAL_FIRE_BURN_TIME", "ItemElementalFireBurnTime"},
                {"ELEMENTAL_FIRE_TRAP_TIME", "ItemElementalFireTrapTime"}
            };

	/// <summary>
	/// Pickup item ids mapped to the event name sent on every purchase, with no tier filtering.
	/// </summary>
	private static readonly Dictionary<string, string> PICKUP_ITEM_MAP = new Dictionary<string, string>() {
                {"LUCK", "ItemLuck"},
                {"PICKUP_HEALTH", "ItemPickupHealth"},
                {"PICKUP_SHIELD", "ItemPickupShield"},
                {"PICKUP_GOLD","ItemPickupGold"},
                {"PICKUP_MANA","ItemPickupMana"}
            };

    /// <summary>
    /// Backing field for Armory; filled in Awake when an active ScreenArmory exists, otherwise
    /// filled lazily by the property.
    /// </summary>
    ScreenArmory m_armory = null;
	/// <summary>
	/// The menu is asked again whenever the cached reference is null, so the ScreenArmory, shown or
	/// hidden, is found after Awake. Store handlers read durationInStore through this property.
	/// </summary>
	ScreenArmory Armory {
		get {
			if (m_armory == null) {
				m_armory = MenuManager.instance.GetScreen("ScreenArmory") as ScreenArmory;
			}
			return m_armory;
		}
	}


	/// <summary>
	/// Bucket thresholds used by GetGoldStep; the step helpers scan from the last element down, so
	/// each array must stay in ascending order or a lower bucket would win.
	/// </summary>
	int[] m_goldSteps = new int[]{4000, 15000, 40000, 100000};
	/// <summary>
	/// Crystal thresholds for GetCrystalsStep, ascending for the same reason.
	/// </summary>
	int[] m_crystalSteps = new int[]{20, 50, 100,250};
	/// <summary>
	/// Seconds-in-store thresholds for GetTimeStep, ascending.
	/// </summary>
	int[] m_timeSteps = new int[]{10, 20,30, 40,50,60};


    /// <summary>
    /// Runs before OnEnable on the same object, so the session is started before any handler can
    /// send an event.
    /// </summary>
    public void Awake (){
		// Keeps this object across scene loads, so its subscriptions persist for the whole run
		// instead of being rebuilt per scene.
		DontDestroyOnLoad(gameObject);
        // FindObjectOfType returns only active objects, so this can be null when the armory screen
        // is inactive; Armory covers that case later.
        m_armory = FindObjectOfType(typeof(ScreenArmory)) as ScreenArmory;
        FlurryAndroid.onStartSession("YOUR_FLURRY_API_KEY", false, false, false);
		Apsalar.SetAllowAutoIAPComplete(true);
    }

    /// <summary>
    /// Every subscription here has a matching removal in OnDisable; adding a handler to one list
    /// without the other leaves a static event holding a reference to this component.
    /// </summary>
    public void OnEnable()
    {

        // Add listeners
		EventManager.OnGameLoaded +=  OnGameLoaded;
        EventManager.OnBattleOverStatsUpdated += OnBattleOverStatsUpdated;
        EventManager.OnStoreItemTransactionComplete += OnStoreItemTransactionComplete;
        EventManager.OnPlayerLevelUp += OnPlayerLevelUp;

        EventManager.OnStoreCrystalsTransactionComplete += OnStoreCrystalsTransactionComplete;
        EventManager.OnStoreCrystalsTransactionCancelled += OnStoreCrystalsTransactionCancelled;

        EventManager.OnStoreGoldTransactionComplete += OnStoreGoldTransactionComplete;
        EventManager.OnStoreGoldTransactionCancelled += OnStoreGoldTransactionCancelled;

        EventManager.OnStoreCoinDoublerTransactionComplete += OnStoreCoinDoublerTransactionComplete;
        EventManager.OnStoreCoinDoublerTransactionCancelled += OnStoreCoinDoublerTransactionCancelled;

		EventManager.OnStoreTabOpened += OnStoreTabOpened;
        EventManager.OnOpenedStore += OnOpenedStore;
        EventManager.OnStoreRealMoneyTabOpened += OnStoreRealMoneyTabOpened;
        EventManager.OnAgeGatingDateDisplayed += OnAgeGatingDateDisplayed;
        EventManager.OnAgeGatingInformationDisplayed += OnAgeGatingInformationDisplayed;
        EventManager.OnStoryScreenDisplayed += OnStoryScreenDisplayed;
        EventManager.OnFreeItemReceived += OnFreeItemReceived;
        EventManager.OnUIMenuShown += OnUIMenuShown;
		EventManager.OnUIMenuButton += OnUIMenuButton;
        EventManager.OnFacebookAuth += OnFacebookAuth;
        EventManager.OnTwitterAuth += OnTwitterAuth;
        EventManager.OnGooglePlusAuth += OnGooglePlusAuth;
        EventManager.OnFacebookInvite += OnFacebookInvite;
        EventManager.OnFacebookBrag += OnFacebookBrag;
        EventManager.OnDailyBonusClaimed += OnDailyBonusClaimed;
        EventManager.OnBattleUnlocked += OnBattleUnlocked;
        EventManager.OnFacebookTrophyLost += OnFacebookTrophyLost;
        // Both store-exit events bind to OnLeftStoreFirstBattles; C# picks whichever overload
        // matches each delegate's signature, which is why the parameterless overload exists.
        EventManager.OnLeftStoreAndBoughtItems += OnLeftStoreFirstBattles;
        EventManager.OnLeftStoreWithoutBuyingVirtualItems += OnLeftStoreFirstBattles;
        EventManager.OnTutorialMessageHidden += OnTutorialMessageHidden;
        EventManager.OnReviewUs += OnReviewUs;
        
       	// Error and exception log callbacks are routed into analytics, so any error raised while
       	// an event is being built is reported through these same handlers.
       	LogRouter.OnErrorLogEvent += HandleOnErrorLogEvent;
        LogRouter.OnExceptionLogEvent += HandleOnExceptionLogEvent;
        EventManager.OnProfileCorrupted += HandleOnProfileCorrupted;
	}

    /// <summary>
    /// Unsubscribes in the same order as OnEnable so a disabled or destroyed instance receives no
    /// further calls from the static events.
    /// </summary>
    public void OnDisable()
    {
        // Remove listeners
		EventManager.OnGameLoaded -=  OnGameLoaded;
        EventManager.OnBattleOverStatsUpdated -= OnBattleOverStatsUpdated;
        EventManager.OnStoreItemTransactionComplete -= OnStoreItemTransactionComplete;
        EventManager.OnPlayerLevelUp -= OnPlayerLevelUp;

        EventManager.OnStoreCrystalsTransactionComplete -= OnStoreCrystalsTransactionComplete;
        EventManager.OnStoreCrystalsTransactionCancelled -= OnStoreCrystalsTransactionCancelled;

        EventManager.OnStoreGoldTransactionComplete -= OnStoreGoldTransactionComplete;
        EventManager.OnStoreGoldTransactionCancelled -= OnStoreGoldTransactionCancelled;

        EventManager.OnStoreCoinDoublerTransactionComplete -= OnStoreCoinDoublerTransactionComplete;
        EventManager.OnStoreCoinDoublerTransactionCancelled -= OnStoreCoinDoublerTransactionCancelled;

		EventManager.OnStoreTabOpened -= OnStoreTabOpened;
        EventManager.OnOpenedStore -= OnOpenedStore;
        EventManager.OnStoreRealMoneyTabOpened -= OnStoreRealMoneyTabOpened;
        EventManager.OnAgeGatingDateDisplayed -= OnAgeGatingDateDisplayed;
        EventManager.OnAgeGatingInformationDisplayed -= OnAgeGatingInformationDisplayed;
        EventManager.OnStoryScreenDisplayed -= OnStoryScreenDisplayed;
        EventManager.OnFreeItemReceived -= OnFreeItemReceived;
        EventManager.OnUIMenuShown -= OnUIMenuShown;
		EventManager.OnUIMenuButton -= OnUIMenuButton;
        EventManager.OnFacebookAuth -= OnFacebookAuth;
        EventManager.OnTwitterAuth -= OnTwitterAuth;
        EventManager.OnGooglePlusAuth -= OnGooglePlusAuth;
        EventManager.OnFacebookInvite -= OnFacebookInvite;
        EventManager.OnFacebookBrag -= OnFacebookBrag;
        EventManager.OnDailyBonusClaimed -= OnDailyBonusClaimed;
        EventManager.OnBattleUnlocked -= OnBattleUnlocked;
        EventManager.OnFacebookTrophyLost -= OnFacebookTrophyLost;
        EventManager.OnLeftStoreAndBoughtItems -= OnLeftStoreFirstBattles;
        EventManager.OnLeftStoreWithoutBuyingVirtualItems -= OnLeftStoreFirstBattles;
        EventManager.OnTutorialMessageHidden -= OnTutorialMessageHidden;
        EventManager.OnReviewUs -= OnReviewUs;

        LogRouter.OnErrorLogEvent -= HandleOnErrorLogEvent;
        LogRouter.OnExceptionLogEvent -= HandleOnExceptionLogEvent;
        EventManager.OnProfileCorrupted -= HandleOnProfileCorrupted;
	}
	// ---------------------- CORRUPTED PROFILE -----------------------------

	void HandleOnProfileCorrupted ()
	{
		string eventName = "CorruptProfile";
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		
		// Only the saved data version is reported, so corrupt profiles can be grouped by the
		// format they were written in.
		parameters.Add("DataVersion",PlayerData.m_dataVersion);
		
		LogEventWithParameters(eventName, parameters, false);
	}

	// -----------------------REPORT EXCEPTION LOG-----------------------------
	void HandleOnExceptionLogEvent(string type, string condition, string stack){
		// Flattens everything into one "Message" parameter, for example
		// "Exception,NullReference..., Data Ver.X, Stack:..." with the data version inserted
		// between condition and stack.
		string message = string.Format("{0},{1}, Data Ver.{2}, Stack:{3}", type, condition, PlayerData.m_dataVersion, stack);
		
		string eventName = "ExceptionLog";
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		
		parameters.Add("Message", message);
		
		LogEventWithParameters(eventName, parameters, false);
	}

	// -----------------------REPORT ERROR LOG-----------------------------
	
	void HandleOnErrorLogEvent(string type, string condition, string stack)
	{
		// Same message layout as the exception handler; only the event name distinguishes the two.
		string message = string.Format("{0},{1}, Data Ver.{2}, Stack:{3}", type, condition, PlayerData.m_dataVersion, stack);
		
		string eventName = "ErrorLog";
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		
		parameters.Add("Message", message);
		
		LogEventWithParameters(eventName, parameters, false);
	}

	// ------------------------ LOADING -------------------------------------
    
	void OnGameLoaded()
	{
		// log time
		string eventName = "EndLoading";
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		
		// realtimeSinceStartup counts seconds since the application started, so this measures
		// total time until loading finished, not the time of the last step alone.
		parameters.Add("TotalLoadingTime", Time.realtimeSinceStartup.ToString());
		parameters.Add("TotalFilesLoadingTime",AnalyticsData.m_totalFilesLoadingTime.ToString());
		parameters.Add("FilesTransferTime",AnalyticsData.m_transferTime.ToString());
		// Sent as given; Dictionary.Add accepts a null value here, and LogApsalarEvent turns null
		// values into empty strings.
		parameters.Add("FilesTransferError",AnalyticsData.m_transferError);

		LogEventWithParameters(eventName, parameters, false);
        // log device params
        eventName = "DeviceParams";
        
        // A fresh dictionary is needed because the first one has already been handed to the
        // loggers and holds different keys.
        parameters = new Dictionary<string, string>();
        parameters.Add("DeviceName", UnityEngine.SystemInfo.deviceName);
        parameters.Add("DeviceScreenResolution", string.Format("{0}x{1}", Screen.width, Screen.height));
        LogEventWithParameters(eventName, parameters, false);

		// The first-session marker is only sent when PlayerData reports this is the first opening.
		if (PlayerData.m_firstOpening)
			LogFirstSessionEndLoading();
		
		// Sent on every load, so each session records which test group the user is in.
		LogABTestingGroup();
	}

    // ------------------------- BATTLE STARTED / ENDED ---------------------

    void OnBattleOverStatsUpdated(BattleManager battleManager, int battleNumber, bool isWon, bool isLeveledUp)
    {
		// Each usage logger checks its own counter and sends nothing when it is zero, so all of
		// them can be called unconditionally after every battle.
		LogElementalUsage(GROUND_POWER_TYPE.WATER,  battleNumber);
		LogElementalUsage(GROUND_POWER_TYPE.EARTH, battleNumber);
		LogElementalUsage(GROUND_POWER_TYPE.FIRE,  battleNumber);
		LogLightningUsage(battleNumber);
		LogBattleResult(battleNumber, isWon);
		LogBattleNumVsResult(battleNumber, isWon);
		LogBattleNumVsLevel(battleNumber);

        // Per-battle end events are limited to battles up to 100, and only when the battle counter
        // actually advanced, so replays of an earlier battle are not sent again under a number.
        if (battleNumber <= 100 && battleManager.m_battleIncremented)
            LogFirstBattlesEnd(battleNumber, isWon, battleManager.m_player.m_player_wall.m_currentHealth);
        
        // Runs last; it sends only when the battle was lost after the final wave began.
        LogFinalWave(isWon, battleNumber);
    }


    // When a battle was won or lost
    void LogBattleResult(int battleNumber, bool isWon)
    {
        // The two names differ in spacing ("Battle Won" vs "BattleLost"), so dashboards must query
        // them exactly as written.
        string message = (isWon) ? "Battle Won" : "BattleLost";
        // Log battle number
		LogEventWithParameters(message, new Dictionary<string, string> () {
				{ "Battle number", battleNumber.ToString () }
			}, false);
    }

    void LogBattleNumVsResult(int battleNumber, bool isWon) {
    }

    void LogBattleNumVsLevel(int battleNumber) {

    }

	void LogFinalWave(bool isWon, int battleNumber)
	{
		// Both conditions are required: a win, or a loss before the final wave began, sends
		// nothing.
		if (!isWon && AnalyticsData.m_finalWaveStarted)
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();

			parameters.Add("Battle", battleNumber.ToString());

			LogEventWithParameters("FinalWave(Lose)", parameters, false);

			// Uses local DateTime.Now, so m_finalWaveStartTime must be recorded with the same
			// clock for the difference to hold.
			TimeSpan ts = DateTime.Now.Subtract(AnalyticsData.m_finalWaveStartTime);
			// Example: a loss 12 s after the final wave started sends both events; a loss at 8 s
			// sends only "FinalWave(Lose)".
			if (ts.TotalSeconds >= FINAL_WAVE_REPORT_DURATION)
			{
				LogEventWithParameters(string.Format("FinalWave(Lose) + {0}s", FINAL_WAVE_REPORT_DURATION), parameters, false);
			}
		}
	}

    // ----------------------- ITEM BOUGHT ----------------------------------
    void OnStoreItemTransactionComplete(string id, string title, string price, string currency, bool b, string message)
    {

        string eventName = "Item Bought";


        Dictionary<string, string> parameters = new Dictionary<string, string>();

        // The id and the message are joined with a comma into one field, e.g. "WALL,8", so the
        // tier or detail travels with the purchase record.
        parameters.Add("Item Type", id + ","+message);
        parameters.Add("Item Price", title);
        parameters.Add("Item Currency", price);
		// Balances are reported as step buckets from the helpers below, not as exact amounts.
		parameters.Add("Crystals",GetCrystalsStep(PlayerData.m_currencyCrystals).ToString());
		parameters.Add("Gold",GetGoldStep(PlayerData.m_currencyGold).ToString());
		
		// Reading Armory may query the menu manager if the cached screen is still null; the float
		// duration is truncated to whole seconds before bucketing.
		parameters.Add("Duration in store" ,GetTimeStep((int)Armory.durationInStore).ToString());

        LogEventWithParameters(eventName, parameters, false);


        // A second dictionary is built because the item-specific event carries only progress data,
        // not the purchase fields above.
        parameters = new Dictionary<string, string>();
        parameters.Add("Session", PlayerData.m_currentSession.ToString());
        parameters.Add("Top Battle", PlayerData.m_currentBattle.ToString());
        parameters.Add("Player Level", PlayerData.m_playerLevel.ToString());


        // The branches are checked in order: ballista map, wall id, pickup map, spellbook map. An
        // id in none of them sends only "Item Bought".
        if (BALLISTA_ITEM_MAP.ContainsKey(id))
        {
            int tier;
            // The message is expected to carry the upgrade level as an integer; a non-numeric
            // message sends no tier event.
            bool success = int.TryParse(message, out tier);
            // Only every fourth level sends a tier event: a level of 8 gives "Tier2", 4 gives
            // "Tier1" and 6 sends nothing; 0 also passes and gives "Tier0".
            if (success && tier % 4 == 0)
            {
                eventName = BALLISTA_ITEM_MAP[id] + "Tier" + tier / 4;
                LogEventWithParameters(eventName, parameters, false);
            }

        } else if (WALL_ITEM_ID == id){
	        int tier;
	        bool success = int.TryParse(message, out tier);
	        // Wall purchases use the same every-fourth-level rule, producing names such as
	        // "ItemWallTier3" for level 12.
	        if(success && tier % 4 == 0)
			{
				eventName = "ItemWallTier"+(tier/4);
				LogEventWithParameters(eventName, parameters, false);
			}
        } else if (PICKUP_ITEM_MAP.ContainsKey(id))
        {
            // Pickup items send their mapped name with no tier check, so every purchase of them is
            // counted.
            eventName = PICKUP_ITEM_MAP[id];
            LogEventWithParameters(eventName, parameters, false);
        }
        else if (SPELLBOOK_ITEM_MAP.ContainsKey(id))
        {
            // Spellbook items, like pickups, send the mapped name on every purchase.
            eventName = SPELLBOOK_ITEM_MAP[id];
            LogEventWithParameters(eventName, parameters, false);
        }

    }

    // ------------------- PLAYER LEVEL UP ----------------------------------

    void OnPlayerLevelUp()
    {
        string eventName = "Level up";


        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Player level", PlayerData.m_playerLevel.ToString());
        // Reports one less than the current battle; e.g. PlayerData.m_currentBattle of 6 is
        // reported as battle 5.
        parameters.Add("Battle number", (PlayerData.m_currentBattle - 1).ToString());
		parameters.Add("Crystals",GetCrystalsStep(PlayerData.m_currencyCrystals).ToString());
		parameters.Add("Gold",GetGoldStep(PlayerData.m_currencyGold).ToString());

        LogEventWithParameters(eventName, parameters, false);

    }

    // --------------------- CRYSTALS PURCHASED ----------------------------

    void OnStoreCrystalsTransactionComplete(string id, string title, string price, string currency, bool b, string message, string source = "")
    {
        string eventName = "Purchase crystals";

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // The pack id, not its title, identifies the pack; price is passed through as the store
        // supplied it.
        parameters.Add("Crystals pack", id);
        parameters.Add("Item Price", price);
		parameters.Add("Crystals",GetCrystalsStep(PlayerData.m_currencyCrystals).ToString());
		parameters.Add("Gold",GetGoldStep(PlayerData.m_currencyGold).ToString());
		parameters.Add("Duration in store" ,GetTimeStep((int)Armory.durationInStore).ToString());
		parameters.Add("PlayerLevel", PlayerData.m_playerLevel.ToString());
		parameters.Add("BattleNumber",PlayerData.m_currentBattle.ToString());
		// Logged under the "complete" event even when b is false, so the "Succeeded" field is what
		// separates successful purchases from failed ones.
		parameters.Add("Succeeded", b.ToString());
        // Defaults to an empty string when the caller gives no source.
        parameters.Add("Source", source);

        LogEventWithParameters(eventName, parameters, false);

    }

    void OnStoreCrystalsTransactionCancelled(string id, string title, string price, string currency)
    {

    }
    // --------------------- GOLD PURCHASED ----------------------------
    void OnStoreGoldTransactionComplete(string id, string title, string price, string currency, bool b, string message, string source = "")
    {
        string eventName = "Purchase gold";

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // Mirrors the crystal purchase layout so both packs can be compared on the same fields.
        parameters.Add("Gold pack", id);
        parameters.Add("Item Price", price);
		parameters.Add("Crystals",GetCrystalsStep(PlayerData.m_currencyCrystals).ToString());
		parameters.Add("Gold",GetGoldStep(PlayerData.m_currencyGold).ToString());
		parameters.Add("Duration in store" ,GetTimeStep((int)Armory.durationInStore).ToString());
		parameters.Add("PlayerLevel", PlayerData.m_playerLevel.ToString());
		parameters.Add("BattleNumber",PlayerData.m_currentBattle.ToString());
		parameters.Add("Succeeded", b.ToString());
        parameters.Add("Source", source);

        LogEventWithParameters(eventName, parameters, false);

    }

    void OnStoreGoldTransactionCancelled(string id, string title, string price, string currency)
    {

    }
    // --------------------- GOLD COIN DOUBLER PURCHASED ---------------------
    void OnStoreCoinDoublerTransactionComplete(string id, string title, string price, string currency, bool b, string message, string source = "")
    {
        string eventName = "Purchase gold coin doubler";

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // Same layout as the gold and crystal purchases, but keyed as "Item ID".
        parameters.Add("Item ID", id);
        parameters.Add("Item Price", price);
		parameters.Add("Crystals",GetCrystalsStep(PlayerData.m_currencyCrystals).ToString());
		parameters.Add("Gold",GetGoldStep(PlayerData.m_currencyGold).ToString());
		parameters.Add("Duration in store" ,GetTimeStep((int)Armory.durationInStore).ToString());
		parameters.Add("PlayerLevel", PlayerData.m_playerLevel.ToString());
		parameters.Add("BattleNumber",PlayerData.m_currentBattle.ToString());
		parameters.Add("Succeeded", b.ToString());
        parameters.Add("Source", source);

        LogEventWithParameters(eventName, parameters, false);

    }

    void OnStoreCoinDoublerTransactionCancelled(string id, string title, string price, string currency)
    {

    }

    // ------------------ ELEMENTAL USED ------------------------
    void LogElementalUsage( GROUND_POWER_TYPE gpt, int battleNum)
    {
        // The count comes from AnalyticsData for this element; zero means it was not used and
        // nothing is sent.
        int times = AnalyticsData.GetElementalUsage(gpt);
        if (times > 0)
        {
            // The enum member name forms the event name, e.g. WATER gives "WATER elemental used",
            // so renaming an enum member changes the logged event.
            string eventName = gpt.ToString()+" elemental used";
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("BattleNumber", battleNum.ToString());
            parameters.Add("TimesUsed",times.ToString());            
            LogEventWithParameters(eventName, parameters, false);
        }
    }
    void LogLightningUsage( int battleNum)
    {
		// The duration is truncated to whole units, so any use shorter than 1 rounds to 0 and
		// sends nothing.
		int usageDuration = (int)AnalyticsData.m_lightningDuration;
		if(usageDuration > 0)
		{
	        string eventName = "Lightning used";
	        Dictionary<string, string> parameters = new Dictionary<string, string>();
	        parameters.Add("BattleNumber", battleNum.ToString());
	        parameters.Add("UsageDuration", usageDuration.ToString());            
	        LogEventWithParameters(eventName, parameters, false);
		}
		
    }


	// ------------------------ STORE TAB ---------------------------------

	void OnStoreTabOpened(string tab, int availableItems, string previousTab, float durationInPreviousTab)
	{
		string eventName = "Store tab clicked";


        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Tab", tab);
        parameters.Add("AvailableItems", availableItems.ToString());
        // The tab event reports the player's current level and battle rather than currency
        // buckets.
        parameters.Add("PlayerLevel", PlayerData.m_playerLevel.ToString());
        parameters.Add("BattleNumber", PlayerData.m_currentBattle.ToString());


        LogEventWithParameters(eventName, parameters, false);
	}

    /// <summary>
    /// Callers that omit the argument are reported as "unknown".
    /// </summary>
    void OnOpenedStore(string source = "unknown")
    {
        string eventName = "Store entered";

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Source", source);
		parameters.Add("Crystals",GetCrystalsStep(PlayerData.m_currencyCrystals).ToString());
		parameters.Add("Gold",GetGoldStep(PlayerData.m_currencyGold).ToString());
		
        LogEventWithParameters(eventName, parameters, false);

        // Only the first few battles, up to ARMORY_FIRST_BATTLES_TO_LOG, pass the store entry on
        // with its battle number.
        if (PlayerData.m_currentBattle <= ARMORY_FIRST_BATTLES_TO_LOG)
            LogArmoryEnterWithBattleNumber(PlayerData.m_currentBattle, source);
    }

    void OnStoreRealMoneyTabOpened(string source = "")
    {
        string eventName = "Real money tab opened";

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // A null source is reported as "ScreenBattleOver"; an omitted argument stays an empty
        // string.
        parameters.Add("Source", (source == null)?"ScreenBattleOver":source);
		parameters.Add("Crystals",GetCrystalsStep(PlayerData.m_currencyCrystals).ToString());
		parameters.Add("Gold",GetGoldStep(PlayerData.m_currencyGold).ToString());

        LogEventWithParameters(eventName, parameters, false);

    }

    void OnFreeItemReceived(string source, int gold, int crystals)
    {
        // The name is chosen only by whether gold was granted: gold 100 picks the first name,
        // while gold 0 with crystals 5 picks the second.
        string eventName = String.Format("Free item {0}", (gold > 0)?"Supersonic":"Trialpay");

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("BonusGold", gold.ToString());
        parameters.Add("BonusCrystals", crystals.ToString());
		parameters.Add("Crystals",GetCrystalsStep(PlayerData.m_currencyCrystals).ToString());
		parameters.Add("Gold",GetGoldStep(PlayerData.m_currencyGold).ToString());
		
        LogEventWithParameters(eventName, parameters, false);

    }

    void LogFirstSessionEndLoading()
    {
        LogEvent("1st Session - EndLoading", false);
    }
	
	void LogABTestingGroup()
	{
		// The group name is upper-cased, e.g. "b" becomes "Group B", so case differences in the
		// stored group do not split the event.
		LogEvent("Group " + FileManager.m_instance.userGroup.ToUpper(), false);
	}

    void OnAgeGatingDateDisplayed()
    {
        LogEvent("1st Session - Age gating - date", false);
    }

    void OnAgeGatingInformationDisplayed()
    {
        LogEvent("1st Session - Age gating - information", false);
    }

    void OnStoryScreenDisplayed()
    {
        LogEvent("1st Session - Story", false);
    }

    void OnUIMenuShown(MenuScreen screen)
    {
        // Both checks must pass: other screens are ignored, and once the flag is cleared later
        // main-menu displays send nothing.
        if (screen.name == "ScreenMainMenu" && AnalyticsData.m_firstTimeMenuShown)
        {
            LogEvent("1st Session - MainMenu", false);
            // Cleared right after sending so this marker is sent at most once while the flag stays
            // false.
            AnalyticsData.m_firstTimeMenuShown = false;
        }
    }

	void OnUIMenuButton(MenuScreen screen, string buttonName)
	{
		// Only clicks on the main menu count, and only until the first Play click has been
		// recorded.
		if(screen.name == "ScreenMainMenu" && AnalyticsData.m_firstTimePlayClicked)
		{
			// Other buttons on the main menu leave the flag set, so a later Play click can still
			// be recorded.
			if(buttonName == "ButtonPlay")
			{
				LogEvent("1st Session - ButtonPlay", false);
				AnalyticsData.m_firstTimePlayClicked = false;
			}
		}
	}

    void LogFirstBattlesEnd(int battle, bool isWon, int health)
    {
        // The battle number is part of the event name, e.g. battle 3 gives "Battle 3 end",
        // creating one event per battle.
        string eventName = String.Format("Battle {0} end", battle);

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Result", isWon ? "WON" : "LOST");
        // Wall health at the end of the battle, as passed by OnBattleOverStatsUpdated.
        parameters.Add("Health", health.ToString());
        parameters.Add("Sessions", PlayerData.m_currentSession.ToString());

        LogEventWithParameters(eventName, parameters, false);
    }



    void OnLeftStoreFirstBattles(int goldSpent = 0, int crystalsSpent = 0)
    {
    }
    void OnLeftStoreFirstBattles() { OnLeftStoreFirstBattles(0, 0); }


    void LogArmoryEnterWithBattleNumber(int battle, string source = "")
    {
    }

    void OnTutorialMessageHidden(TutorialMessage t)
    {
        string eventName = "Tut";

        // The GameObject name selects the suffix, e.g. "TutorialMessage_Mana" gives "Tut Elemental
        // #2"; a name matched by no case falls through and sends plain "Tut".
        switch (t.transform.name)
        {
            case "TutorialMessage_Tap":
                eventName += " Tap";
                return;
            case "TutorialMessage_GatherMana":
                eventName += " Elemental #1";
                break;
            case "TutorialMessage_Mana":
                eventName += " Elemental #2";
                break;
            case "TutorialMessage_PrepareLightning":
                eventName += " Lightning #1";
                break;
            case "TutorialMessage_Lightning":
                eventName += " Lightning #2";
                break;
            case "TutorialMessage_AfterLightning":
                eventName += " Lightning #3";
                break;
            case "TutorialMessage_BuyLightning1":
                eventName += " Buy lightning #1";
                break;
            case "TutorialMessage_BuyLightning2":
                eventName += " Buy lightning #2";
                break;
            case "TutorialMessage_SwitchElementalEarth":
                eventName += " Switch elemental one";
                break;
            case "TutorialMessage_SwitchElementalFire":
                eventName += " Switch elemental two";
                break;
        }
        LogEvent(eventName, false);
    }

    void OnReviewUs(bool agree)
    {
        // Produces "RateusOkClicked" or "RateusCancelClicked" depending on the choice.
        string eventName = String.Format("Rateus{0}Clicked", agree ? "Ok" : "Cancel");

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("PlayerLevel", PlayerData.m_playerLevel.ToString());
        parameters.Add("BattleNumber", PlayerData.m_currentBattle.ToString());

        LogEventWithParameters(eventName, parameters, false);
    }

    void OnFacebookAuth(bool login, string source)
    {
        // Sends only while the Facebook component reports its first load; the login flag and later
        // calls send nothing.
        if (GameManager.instance.m_facebook.firstTimeLoading)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("Source", source);
            LogEventWithParameters("FacebookUniqueLogin", parameters, false);
        }
        
    }

    void OnTwitterAuth(bool login)
    {
        LogEvent((login) ? "TwitterLogin" : "TwitterLogout", false);
    }

    void OnFacebookBrag(string trophy, int battle)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Trophy", trophy);
        parameters.Add("Battle", battle.ToString());

        LogEventWithParameters("FacebookBrag", parameters, false);
    }

    void OnFacebookTrophyLost(int trophyIndex, int battleIndex)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Place", trophyIndex.ToString());
        parameters.Add("Battle", battleIndex.ToString());

        LogEventWithParameters("FacebookTrophyLost", parameters, false);
    }

    void OnDailyBonusClaimed(int day)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Day", day.ToString());

        LogEventWithParameters("DailyBonusClaimed", parameters, false);
    }

    void OnBattleUnlocked(int sessions)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Sessions", sessions.ToString());

        // The name uses PlayerData.m_currentBattle, not the sessions argument; e.g. battle 7 gives
        // "Battle7Unlocked", with sessions as the only parameter.
        LogEventWithParameters(String.Format("Battle{0}Unlocked", PlayerData.m_currentBattle), parameters, false);
    }

    void OnGooglePlusAuth(bool login)
    {
        LogEvent((login) ? "GooglePlusLogin" : "GooglePlusLogout", false);
    }

    void OnFacebookInvite()
    {
        LogEvent("FacebookInviteFriends", false);
    }
	
    #region API
    /// <summary>
    /// Every plain event goes to both services; Apsalar receives it with no data.
    /// </summary>
    void LogEvent(string eventName, bool isTimed){
		FlurryAndroid.logEvent(eventName, isTimed);
        LogApsalarEvent(eventName, null);
    }
    /// <summary>
    /// The same dictionary instance is passed to Flurry and then read again for Apsalar.
    /// </summary>
    void LogEventWithParameters(string eventName, Dictionary<string,string> parameters, bool isTimed){
		FlurryAndroid.logEvent(eventName, parameters, isTimed);
        LogApsalarEvent(eventName, parameters);
    }
    /// <summary>
    /// Ends a timed event with Flurry only; Apsalar has no matching call here.
    /// </summary>
    void EndTimedEvent(string eventName){
		FlurryAndroid.endTimedEvent(eventName);
    }
    void EndTimedEvent(string eventName, Dictionary<string,string> parameters){
		FlurryAndroid.endTimedEvent(eventName);
    }

	

    /// <summary>
    /// Apsalar takes an object-valued dictionary, so the string pairs are copied into a new one;
    /// keys come from a dictionary and are therefore unique, so Add cannot fail on duplicates.
    /// </summary>
    void LogApsalarEvent(string name, Dictionary<string,string> data)
    {
        if (data != null)
        {
            Dictionary<string, object> aData = new Dictionary<string, object>();
            foreach (KeyValuePair<string, string> e in data)
            {
                // Null values are replaced with an empty string before being sent.
                aData.Add(e.Key, ((e.Value == null)?string.Empty:e.Value));
            }
            Apsalar.SendEvent(aData, name);
        }
        else
        {
            Apsalar.SendEvent(name);
        }
        // Echoes each sent event name to the Unity console only when the game's debug flag is on.
        if (GameManager.DEBUG_ENABLED) Debug.Log("Apsalar :: Logging Event :: " + name);
    }
    #endregion API

	/// <summary>
	/// Returns the largest threshold not above the amount. Example: 75 crystals skips 250 and 100
	/// and returns 50; anything below 20, including negative values, returns 0.
	/// </summary>
	private int GetCrystalsStep(int crystals)
	{
		for(int i= (m_crystalSteps.Length-1); i >= 0; i--)
		{
			if(crystals >= m_crystalSteps[i])
				return m_crystalSteps[i];
		}
		
		return 0;
	}
	
	/// <summary>
	/// Same bucketing for gold: 39999 returns 15000 and 100000 or more returns 100000.
	/// </summary>
	private int GetGoldStep(int gold)
	{
		for(int i = (m_goldSteps.Length -1); i >= 0; i--)
		{
			if(gold >= m_goldSteps[i])
				return m_goldSteps[i];
		}
		
		return 0;
	}
	
	/// <summary>
	/// Buckets seconds in the store: 35 returns 30, 61 or more returns 60 and under 10 returns 0.
	/// </summary>
	private int GetTimeStep(int time)
	{
		for(int i = (m_timeSteps.Length -1); i >= 0; i--)
		{
			if(time >= m_timeSteps[i])
				return m_timeSteps[i];
		}
		
		
		return 0;
	}
}
