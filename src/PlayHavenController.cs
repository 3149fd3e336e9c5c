/*
 * Turns game events into PlayHaven content requests for named placements and applies the rewards
 * PlayHaven sends back. Awake keeps one persistent instance. Start either deactivates the
 * PlayHavenManager object when GameSettings disables PlayHaven, or subscribes to EventManager and
 * PlayHavenManager events. OnDisable checks the same flag before unsubscribing. Each handler calls
 * ContentRequest with a PLACEMENT_TAGS value. ContentRequest looks up the placement string in TAGS
 * and overwrites the last-request fields, so only the most recent request is remembered.
 * OnRewardGiven turns reward names into currency gains or armory screen changes.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayHaven;

public class PlayHavenController : MonoBehaviour
{
    /// <summary>
    /// The integer value of each entry is a key in TAGS. An entry without a TAGS mapping makes
    /// ContentRequest throw KeyNotFoundException.
    /// </summary>
    private enum PLACEMENT_TAGS
    {
        MORE_GAMES, 
        APP_START, 
        WINDOW_SHOPPER,
        LEVEL_END_WIN_1,
        LEVEL_END_WIN_5,
        LEVEL_END_WIN_10,
        LEVEL_END_LOSE_1,
        LEVEL_END_LOSE_5,
        LEVEL_END_LOSE_10,
        LEVEL_END_NO_UPGRADE,
        USER_LEVEL_5,
        USER_LEVEL_10,
        USER_LEVEL_15,
        USER_LEVEL_20,
        USER_LEVEL_25,
        USER_LEVEL_UP,
        IAP_PURCHASED,
        SOFT_PURCHASED,
        STORE_FROM_MAIN,
        STORE_FROM_LEVEL_END,
        USER_FB_SHARE,
        USER_TW_SHARE,
        LIGHTNING_OUT,
        VIRTUAL_ITEM,
        CRYSTAL_REWARD,
        GOLD_REWARD,
        WIN_LAST_BATTLE,
        MENU,
        ARMORY,
        MAP
    };

    #region Constants
    /// <summary>
    /// These two constants are used crossed in TAGS. As a result, the CRYSTAL_REWARD placement
    /// sends "crystal_reward" and GOLD_REWARD sends "coin_reward".
    /// </summary>
    private const string CRYSTAL_REWARD_TAG	= "coin_reward";
    private const string GOLD_REWARD_TAG	= "crystal_reward";
    #endregion

    #region Class member section

    /// <summary>
    /// Set by the first Awake. Later copies destroy themselves instead of replacing it.
    /// </summary>
    public static PlayHavenController instance;
    static readonly Dictionary<int, string> TAGS = new Dictionary<int, string>() 
    {
        { (int)PLACEMENT_TAGS.MORE_GAMES, "more_games" }, 
        { (int)PLACEMENT_TAGS.APP_START, "app_start" }, 
        { (int)PLACEMENT_TAGS.WINDOW_SHOPPER, "window_shopper" }, 
        { (int)PLACEMENT_TAGS.LEVEL_END_WIN_1, "levelend_win1" }, 
        { (int)PLACEMENT_TAGS.LEVEL_END_WIN_5, "levelend_win5" }, 
        { (int)PLACEMENT_TAGS.LEVEL_END_WIN_10, "levelend_win10" }, 
        { (int)PLACEMENT_TAGS.LEVEL_END_LOSE_1, "levelend_lose1" },
        { (int)PLACEMENT_TAGS.LEVEL_END_LOSE_5, "levelend_lose5" },
        { (int)PLACEMENT_TAGS.LEVEL_END_LOSE_10, "levelend_lose10" },
        { (int)PLACEMENT_TAGS.LEVEL_END_NO_UPGRADE, "levelend_noupgrade" },
        { (int)PLACEMENT_TAGS.USER_LEVEL_5, "user_level5" },
        { (int)PLACEMENT_TAGS.USER_LEVEL_10, "user_level10" },
        { (int)PLACEMENT_TAGS.USER_LEVEL_15, "user_level15" },
        { (int)PLACEMENT_TAGS.USER_LEVEL_20, "user_level20" },
        { (int)PLACEMENT_TAGS.USER_LEVEL_25, "user_level25" },
        { (int)PLACEMENT_TAGS.USER_LEVEL_UP, "user_levelup" },
        { (int)PLACEMENT_TAGS.IAP_PURCHASED, "iap_purchased" },
        { (int)PLACEMENT_TAGS.SOFT_PURCHASED, "soft_purchase" },
        { (int)PLACEMENT_TAGS.STORE_FROM_MAIN, "store_frommain" },
        { (int)PLACEMENT_TAGS.STORE_FROM_LEVEL_END, "store_fromlevelend" },
        { (int)PLACEMENT_TAGS.USER_FB_SHARE, "user_fbshare" },
        { (int)PLACEMENT_TAGS.USER_TW_SHARE, "user_twshare" },
        { (int)PLACEMENT_TAGS.LIGHTNING_OUT, "lightning_out" },
        { (int)PLACEMENT_TAGS.VIRTUAL_ITEM, "virtual_item" },
        { (int)PLACEMENT_TAGS.CRYSTAL_REWARD, GOLD_REWARD_TAG },
        { (int)PLACEMENT_TAGS.GOLD_REWARD, CRYSTAL_REWARD_TAG },
        { (int)PLACEMENT_TAGS.WIN_LAST_BATTLE, "win_last_battle" },
        { (int)PLACEMENT_TAGS.MENU, "menu" },
        { (int)PLACEMENT_TAGS.ARMORY, "armory" },
        { (int)PLACEMENT_TAGS.MAP, "map" }
    };

    // This flag is used to show prmotions while not in the store
    public static bool m_buyingPromotionItem = false;
    public static PlayHaven.Purchase m_currentPromotion = null;

    private float m_battlesWonInSession;

    /// <summary>
    /// Both fields are overwritten on every request. When several requests go out in one handler,
    /// only the last one's tag and id remain.
    /// </summary>
    private int m_currentRequestId;
    private int m_currentRequestTag;

    /// <summary>
    /// Found once in Awake. It stays null when no TrialpayOfferWall exists in the scene, which
    /// OnRewardGiven checks.
    /// </summary>
    private TrialpayOfferWall m_trialPay;

    #endregion

    #region Lifecycle section

    public void Awake()
    {
        // A destroyed instance tests false through Unity's object comparison. This lets a new
        // controller take over if the first one was destroyed.
        if (instance)
            DestroyImmediate(this.gameObject);
        else
        {
            DontDestroyOnLoad(this.gameObject);
            instance = this;
        }

        m_trialPay = FindObjectOfType(typeof(TrialpayOfferWall)) as TrialpayOfferWall;
    }

    // Use this for initialization
    public void Start()
    {
        // When PlayHaven is disabled, Start returns before SubscribeToEvents, and OnDisable skips
        // RemoveEvents. The two stay paired as long as the flag does not change between them.
        if(!GameSettings.m_playHavenEnabled){
            PlayHavenManager.instance.gameObject.SetActive(false);
            return;
        }   

        SubscribeToEvents();
    }

    /// <summary>
    /// Public and unguarded. Each call adds another copy of every handler, so a second call would
    /// make each event send its request twice, until RemoveEvents is called the same number of
    /// times.
    /// </summary>
    public void SubscribeToEvents()
    {
        EventManager.OnGameLoaded += OnGameLoaded;
        EventManager.OnUIMenuMainMenuButtonMoreGames += OnMoreGames;
        EventManager.OnLeftStoreWithoutBuyingIAP += OnLeftStoreWithoutBuyingIAP;
        EventManager.OnLeftStoreWithoutBuyingVirtualItems += OnLeftStoreWithoutBuyingVirtualItems;
        EventManager.OnStoreCrystalsTransactionComplete += OnStoreCrystalsTransactionComplete;
        EventManager.OnStoreGoldTransactionComplete += OnStoreGoldTransactionComplete;
        EventManager.OnStoreItemTransactionComplete += OnStoreItemTransactionComplete;
        EventManager.OnFacebookShare += OnFacebookShare;
        EventManager.OnTwitterShare += OnTwitterShare;
        EventManager.OnOpenedStore += OnOpenedStore;
        EventManager.OnBattleOverStatsUpdated += OnBattleOverStatsUpdated;
        EventManager.OnUIMenuShown += OnUIMenuShown;
        PlayHavenManager.Instance.OnRewardGiven += OnRewardGiven;
        PlayHavenManager.Instance.OnRequestCompleted += OnRequestCompleted;
    }

    public void RemoveEvents()
    {
        EventManager.OnGameLoaded -= OnGameLoaded;
        EventManager.OnUIMenuMainMenuButtonMoreGames -= OnMoreGames;
        EventManager.OnLeftStoreWithoutBuyingIAP -= OnLeftStoreWithoutBuyingIAP;
        EventManager.OnLeftStoreWithoutBuyingVirtualItems -= OnLeftStoreWithoutBuyingVirtualItems;
        EventManager.OnStoreCrystalsTransactionComplete -= OnStoreCrystalsTransactionComplete;
        EventManager.OnStoreGoldTransactionComplete -= OnStoreGoldTransactionComplete;
        EventManager.OnStoreItemTransactionComplete -= OnStoreItemTransactionComplete;
        EventManager.OnFacebookShare -= OnFacebookShare;
        EventManager.OnTwitterShare -= OnTwitterShare;
        EventManager.OnOpenedStore -= OnOpenedStore;
        EventManager.OnBattleOverStatsUpdated -= OnBattleOverStatsUpdated;
        EventManager.OnUIMenuShown -= OnUIMenuShown;
        PlayHavenManager.Instance.OnRewardGiven -= OnRewardGiven;
        PlayHavenManager.Instance.OnRequestCompleted -= OnRequestCompleted;
    }

    public void OnDisable()
    {
        if (!GameSettings.m_playHavenEnabled) return;

        RemoveEvents();
    }

    private void ContentRequest(int tag)
    {
        m_currentRequestTag = tag;
        // The indexer throws if tag has no TAGS entry. The returned id is kept only for the latest
        // request.
        m_currentRequestId = PlayHavenManager.instance.ContentRequest(TAGS[tag]);
        
        if (GameManager.DEBUG_ENABLED)
            Debug.Log("PlayeHaven event: " + TAGS[tag]);
    }

    private void OnGameLoaded()
    {
        // A first opening requests both reward placements instead of APP_START. Every later
        // opening requests APP_START.
        if (!PlayerData.m_firstOpening)
        {
            ContentRequest((int)PLACEMENT_TAGS.APP_START);
        }
        else
        {
            ContentRequest((int)PLACEMENT_TAGS.CRYSTAL_REWARD);
            ContentRequest((int)PLACEMENT_TAGS.GOLD_REWARD);
        }
    }

    private void OnMoreGames()
    {
        ContentRequest((int)PLACEMENT_TAGS.MORE_GAMES);
    }

    private void OnLeftStoreWithoutBuyingVirtualItems()
    {
    }

    private void OnFacebookShare()
    {
        ContentRequest((int)PLACEMENT_TAGS.USER_FB_SHARE);
    }

    private void OnTwitterShare()
    {
        ContentRequest((int)PLACEMENT_TAGS.USER_TW_SHARE);
    }

    private void OnLeftStoreWithoutBuyingIAP()
    {
        ContentRequest((int)PLACEMENT_TAGS.WINDOW_SHOPPER);
    }

    /// <summary>
    /// Crystal and gold purchases share the IAP_PURCHASED placement. Failed purchases (b false)
    /// request nothing.
    /// </summary>
    private void OnStoreCrystalsTransactionComplete(string id, string title, string price, string currency, bool b, string message, string source)
    {
        if (b)
        {
            ContentRequest((int)PLACEMENT_TAGS.IAP_PURCHASED);
        }
    }

    private void OnStoreGoldTransactionComplete(string id, string title, string price, string currency, bool b, string message, string source)
    {
        if (b)
        {
            ContentRequest((int)PLACEMENT_TAGS.IAP_PURCHASED);
        }
    }

    private void OnStoreItemTransactionComplete(string id, string title, string price, string currency, bool b, string message)
    {
        if (b)
        {
            ContentRequest((int)PLACEMENT_TAGS.SOFT_PURCHASED);
        }
    }

    private void OnOpenedStore(string source)
    {
        // Source names must match exactly. Any other source opens the store without a request.
        if (source == "ScreenGameOver")
            ContentRequest((int)PLACEMENT_TAGS.STORE_FROM_LEVEL_END);
        else if (source == "ScreenMainMenu")
            ContentRequest((int)PLACEMENT_TAGS.STORE_FROM_MAIN);
    }

    private void OnBattleOverStatsUpdated(BattleManager battle, int number, bool isWon, bool isLeveledUp)
    {
        // A loss switches on 0 and hits the default case. A win uses the session win count, so the
        // 3rd, 5th, 7th, 9th and 11th wins request both reward placements, and the 4th or 13th
        // request nothing.
        switch (isWon ? AnalyticsData.m_battlesWonInSession : 0)
        {
            case 3:
            case 5:
            case 7:
            case 9:
            case 11:
                ContentRequest((int)PLACEMENT_TAGS.CRYSTAL_REWARD);
                ContentRequest((int)PLACEMENT_TAGS.GOLD_REWARD);
                break;
            default:
                // Do nothing
                break;
        }
        #region O Offers Completed - AppDisplayTag: win_last_battle
        if (isWon && PlayerData.m_currentBattle >= PlayerData.BATTLES_SIZE)
        {
            ContentRequest((int)PLACEMENT_TAGS.WIN_LAST_BATTLE);
        }
        #endregion

        #region O Offers Completed - AppDisplayTag: lightning_out
        // Running out of lightning ammo requests its placement and returns. This skips the
        // level-end and level-up requests for this battle, though the reward and last-battle
        // requests above have already gone out.
        if (battle.m_player.m_weapon_lightning.m_ammo <= 0)
        {
            ContentRequest((int)PLACEMENT_TAGS.LIGHTNING_OUT);
            return;
        }
        #endregion

        #region O Offers Completed - AppDisplayTag: level_end
        // Both streak switches always run. For example, a win streak of 5 requests
        // LEVEL_END_WIN_5, and a streak of 2 requests nothing from this switch.
        switch (AnalyticsData.m_battlesWonInRow)
        {
            case 1:
                ContentRequest((int)PLACEMENT_TAGS.LEVEL_END_WIN_1);
                break;
            case 5:
                ContentRequest((int)PLACEMENT_TAGS.LEVEL_END_WIN_5);
                break;
            case 10:
                ContentRequest((int)PLACEMENT_TAGS.LEVEL_END_WIN_10);
                break;                
            default:
                // Do nothing
                break;
        }

        switch (AnalyticsData.m_battlesLostInRow)
        {
            case 1:
                ContentRequest((int)PLACEMENT_TAGS.LEVEL_END_LOSE_1);
                break;
            case 5:
                ContentRequest((int)PLACEMENT_TAGS.LEVEL_END_LOSE_5);
                break;
            case 10:
                ContentRequest((int)PLACEMENT_TAGS.LEVEL_END_LOSE_10);
                break;                
            default:
                // Do nothing
                break;
        }
        #endregion

        if (isLeveledUp)
        {
            #region O Offers Completed - AppDisplayTag: level
            // A milestone level (5, 10, 15, 20, 25) requests only its own placement. Any other new
            // level requests USER_LEVEL_UP.
            switch (PlayerData.m_playerLevel)
            {
                case 5:
                    ContentRequest((int)PLACEMENT_TAGS.USER_LEVEL_5);
                    break;
                case 10:
                    ContentRequest((int)PLACEMENT_TAGS.USER_LEVEL_10);
                    break;
                case 15:
                    ContentRequest((int)PLACEMENT_TAGS.USER_LEVEL_15);
                    break;
                case 20:
                    ContentRequest((int)PLACEMENT_TAGS.USER_LEVEL_20);
                    break;
                case 25:
                    ContentRequest((int)PLACEMENT_TAGS.USER_LEVEL_25);
                    break;
                default:
                    ContentRequest((int)PLACEMENT_TAGS.USER_LEVEL_UP);
                    break;
            }
            #endregion
        }
    }

    private void OnUIMenuShown(MenuScreen screen)
    {
        // Compares the screen's GameObject name exactly. Screens with other names request nothing.
        if (screen.name == "ScreenMainMenu")
        {
            ContentRequest((int)PLACEMENT_TAGS.MENU);
        }
        else if (screen.name == "ScreenMap")
        {
            ContentRequest((int)PLACEMENT_TAGS.MAP);
        }
        else if (screen.name == "ScreenArmory")
        {
            ContentRequest((int)PLACEMENT_TAGS.ARMORY);
        }
    }
    #endregion

    #region Event handlers section

    private void OnRewardGiven(int requestId, PlayHaven.Reward reward)
    {
        if (GameManager.DEBUG_ENABLED)
            Debug.Log("PlayHavenController :: Reward = " + reward.name);

        // Matching is case-insensitive through ToLower and runs in this order. A name containing
        // both "crystal" and "gold" adds crystals, and an unrecognised name changes nothing.
        // Currency names use substring matches, while tab names must match exactly.
        if (reward.name.ToLower().Contains("crystal"))
            PlayerData.m_currencyCrystals += reward.quantity;
        else if (reward.name.ToLower().Contains("gold") || reward.name.ToLower().Contains("coin"))
            PlayerData.m_currencyGold += reward.quantity;
        else if (reward.name.ToLower() == "ballista_tab")
            MenuManager.instance.SetScreen("ScreenArmory", "Upgrades");
        else if (reward.name.ToLower() == "spellbook_tab")
            MenuManager.instance.SetScreen("ScreenArmory", "Spellbook");
        else if (reward.name.ToLower() == "pickups_tab")
            MenuManager.instance.SetScreen("ScreenArmory", "Pickups");
        else if (reward.name.ToLower() == "currency_tab")
            MenuManager.instance.SetScreen("ScreenArmory", "Crystals");
        else if (reward.name.ToLower() == "free_tab")
            MenuManager.instance.SetScreen("ScreenArmory", "Crystals");
        else if (reward.name.ToLower() == "trialpay_offerwall")
        {
            MenuManager.instance.SetScreen("ScreenArmory", "TrialpayOfferwall");
        }
        else if (reward.name.ToLower() == "trialpay_intersitial")
        {
            // Skipped when Awake found no TrialpayOfferWall.
            if (m_trialPay != null)
            {
                m_trialPay.ShowInterstitial();
            }
        }
        else if (reward.name.ToLower() == "supersonic_offerwall")
        {
            MenuManager.instance.SetScreen("ScreenArmory", "SupersonicOfferwall");
        }
    }

    private void OnRequestCompleted(int requestID)
    {
        // Logs the tag of the latest request. When several requests are pending, it may not be the
        // placement that requestID belongs to.
        if (GameManager.DEBUG_ENABLED)
            Debug.Log(string.Format("PlayHavenController :: Completed request :: Placement = {0} :: RequestID = {1}", TAGS[m_currentRequestTag], requestID));
    }
    #endregion
}
