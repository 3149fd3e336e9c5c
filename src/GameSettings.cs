/*
 * Loads game-wide tuning from the Game/Game file into public statics that other code reads
 * directly. Load needs FileManager to already hold the file and PlayerData.m_firstOpening to be
 * set, because it adds starting currency to PlayerData on a first opening. Most values fall back
 * to a built-in default when their node is missing or fails to parse. A few keep their field
 * initializer or previous value instead, and some defaults passed in Load differ from the
 * initializers.
 */
using System.Collections;
using System.Xml.Linq;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class GameSettings {
	/// <summary>
	/// Fallbacks used when a killstreak node is missing or its text does not parse.
	/// </summary>
	private const float DEFAULT_KILLSTREAK_GAIN = 0.1f;
	private const float DEFAULT_KILLSTREAK_DIMNISH = 0.01f;
	private const float DEFAULT_KILLSTREAK_TIME = 2f;
	private const int DEFAULT_KILLSTREAK_MIN = 5;
	/// <summary>
	/// Load also uses this value as the fallback lives recharge duration, not only for arena change
	/// days.
	/// </summary>
	public const int DEFAULT_CHANGING_DAYS = 20;
	
	public static int m_startBattle = 0;
	
	public static float m_killstreak_gain;
	public static float m_killstreak_diminish;
	public static float m_killstreak_time;
	public static int m_showKillStreakMin;
	
	public static float m_battleDuration;
	public static float m_finalWaveTime;
	
	//gold bonuses
	private static float[] default_gold_gain = new float[4]{0.1f,0.2f,0.3f,0.4f};
	public static float[] m_gold_gain;
	public static int m_facebookBonus;
	public static int m_twitterBonus;
	public static int m_googleBonus;
	
	//crystal bonuses
	private static float default_crystal_gain = 0.01f;
	public static float m_crystal_gain;
	public static int m_arenaChangingDays;

	public static bool m_playHavenEnabled = true;
	
	public static bool m_facebookBonusIsGold = true;

	//dictionary of all notifications
	public static Dictionary<string,LocalNotificationProperty> NOTIFICATIONS = new Dictionary<string, LocalNotificationProperty>();
	
	//age gating
	public static bool m_ageGatingEnabled = false;
	
	//story mode
	public static bool m_storyEnabled = true;
	
	//rateus settings
	public static int[] m_rateusBattles;
	public static bool m_rateusWinOnly;
	
	//starting gold
	public static int m_startingGold = 0;
	public static int m_startingCrystals = 0;
	
	//ad buddiz enable and disable
	public static bool m_adBuddizEnabled = false;
	
	/// <summary>
	/// Load falls back to 3 here as well, but for frequency below it falls back to 2, not this
	/// initializer's 3.
	/// </summary>
	public static int m_adBuddizSessions = 3;
	
	public static int m_adBuddizFrequency = 3;

	public static int m_facebookLoginPromotionMinSessions = 3;
	public static int m_facebookLoginPromotionFrequency = 2;
	/// <summary>
	/// Static initializers run in textual order, so this starts at 2 from the line above; Load
	/// later sets it to the configured frequency.
	/// </summary>
	public static int m_facebookLoginPromotionCurrentIteration = m_facebookLoginPromotionFrequency;

	//lives
	public static bool m_livesEnabled = true;
	public static bool m_rechargeInCrystals = true;
	public static bool m_reviveEnabled = false;
    public static void Load()
	{
		XDocument doc = FileManager.m_instance.GetFile("Game/Game");
		
		XElement node = XMLHelper.GetElement("game/killstreak/time",doc);
		if(node != null)
		{
			float val;
			// Each killstreak value follows this pattern. Parsing uses the invariant culture, so a
			// decimal point reads the same on every device locale.
			if(Single.TryParse(node.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out val))
				m_killstreak_time = val;
			else
				m_killstreak_time = DEFAULT_KILLSTREAK_TIME;
		}
		else
		{
			m_killstreak_time = DEFAULT_KILLSTREAK_TIME;
		}
		
		node = XMLHelper.GetElement("game/killstreak/gain",doc);
		if(node != null)
		{
			float val;
			if(Single.TryParse(node.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out val))
				m_killstreak_gain = val;
			else
				m_killstreak_gain = DEFAULT_KILLSTREAK_GAIN;
		}
		else
		{
			m_killstreak_gain = DEFAULT_KILLSTREAK_GAIN;
		}
		
		node = XMLHelper.GetElement("game/killstreak/diminish",doc);
		if(node != null)
		{
			float val;
			if(Single.TryParse(node.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out val))
				m_killstreak_diminish = val;
			else
				m_killstreak_diminish = DEFAULT_KILLSTREAK_DIMNISH;
		}
		else
		{
			m_killstreak_diminish = DEFAULT_KILLSTREAK_DIMNISH;
		}
		
		node = XMLHelper.GetElement("game/killstreak/min_display",doc);
		if(node != null)
		{
			int val;
			// This integer parse uses the current culture with default integer style, unlike the
			// float values above.
			if(int.TryParse(node.Value, out val))
				m_showKillStreakMin = val;
			else
				m_showKillStreakMin = DEFAULT_KILLSTREAK_MIN;
		}
		else
		{
			m_showKillStreakMin = DEFAULT_KILLSTREAK_MIN;
		}
		
		node = XMLHelper.GetElement("game/awards/crystals",doc);
		if(node != null)
		{
			// Parses straight into the field; TryParse sets it to 0 on failure, and the default
			// then overwrites that.
			if(!Single.TryParse(node.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out m_crystal_gain))
				m_crystal_gain = default_crystal_gain;
		}
		else
		{
			m_crystal_gain = default_crystal_gain;
		}
		
		//FACEBOOK BONUS
		node = XMLHelper.GetElement("game/awards/facebook_login",doc);
		if(node != null)
		{
			// The value has the form amount:currency. A suffix of c marks the bonus as crystals,
			// and any other suffix marks it as gold, so 50:c gives 50 crystals. Without a colon
			// neither field changes, and both keep their previous values.
			string[] splitted = node.Value.Split(':');
			if(splitted != null && splitted.Length > 1)
			{
				if(splitted[1] == "c")
				{
					m_facebookBonusIsGold = false;
				}
				else
				{
					m_facebookBonusIsGold = true;
				}
				
				// A non-numeric amount falls back to the default, as the other bonuses do.
				if(!int.TryParse(splitted[0], out m_facebookBonus))
					m_facebookBonus = 500;
			} 
		}
		else
		{
			m_facebookBonus = 500;
		}
		
		//TWITTER BONUS
		node = XMLHelper.GetElement("game/awards/twitter_login",doc);
		if(node != null)
		{
			// Twitter and Google bonuses are plain integers and default to 500 when missing or
			// unparsable.
			if(!int.TryParse(node.Value, out m_twitterBonus))
				m_twitterBonus = 500;
		}
		else
		{
			m_twitterBonus = 500;
		}
		
		//GOOGLE+ BONUS
		node = XMLHelper.GetElement("game/awards/google_login",doc);
		if(node != null)
		{
			if(!int.TryParse(node.Value, out m_googleBonus))
				m_googleBonus = 500;
		}
		else
		{
			m_googleBonus = 500;
		}
		
		node = XMLHelper.GetElement("game/awards/gold",doc);
		if(node != null)
		{
			// A comma-separated list whose length sets the array size. For example, 0.5,x gives
			// [0.5, 0.2], because the bad entry takes the default at its index.
			string[] values = node.Value.Split(',');
			m_gold_gain = new float[values.Length];
			for(int i = 0; i<values.Length;i++)
			{
				if(!Single.TryParse(values[i], NumberStyles.Any, CultureInfo.InvariantCulture, out m_gold_gain[i]))
					m_gold_gain[i] = default_gold_gain[i];
			}
		}
		else
		{
			// Assigns the default array itself, not a copy, so both fields then share one array.
			m_gold_gain = default_gold_gain;
		}
		
		//GRAVITY
		node = XMLHelper.GetElement("game/constants/gravity",doc);
		// Gravity changes only when it is configured and parses; otherwise MathEx.fGravity keeps
		// whatever value it held.
		if(node != null)
		{
			float val;
			if(float.TryParse(node.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out val))
				MathEx.fGravity = val;
		}

		//ARENA LOCK
		node = XMLHelper.GetElement("game/arenas/change_days",doc);
		if(node != null)
		{
			int val;
			if(int.TryParse(node.Value, out val))
				m_arenaChangingDays = val;
			else
				m_arenaChangingDays = DEFAULT_CHANGING_DAYS;
		}
		else
		{
			m_arenaChangingDays = DEFAULT_CHANGING_DAYS;
		}
		
		//BATTLE LENGTH
		node = XMLHelper.GetElement("game/battle_settings",doc);
		// Without this node, the duration, final-wave time and start battle keep their previous
		// values rather than the 90, 75 and 0 passed here.
		if(node != null)
		{
			m_battleDuration = XMLHelper.GetAttributeFloat(node, "duration", 90.0f);
			m_finalWaveTime = XMLHelper.GetAttributeFloat(node, "final_wave", 75.0f);
			m_startBattle = XMLHelper.GetAttributeInt(node, "start_battle", 0);
		}
		
		//NOTIFICATIONS
		IEnumerable<XElement> notif = XMLHelper.GetElements("game/notifications/notification", doc);
		foreach(XElement el in notif)
		{
			string notif_key = XMLHelper.GetAttributeString(el, "name", string.Empty);
			// Names are lowercased for both the key and the property. Dictionary.Add throws when a
			// name is already present, so two notifications differing only by case, or a second
			// Load, will fail here.
			NOTIFICATIONS.Add(notif_key.ToLower(), 
			                  new LocalNotificationProperty(notif_key.ToLower(),XMLHelper.GetAttributeBool(el,"repeat",false),
			                                                XMLHelper.GetAttributeInt(el, "delay", 0),
			                                                XMLHelper.GetAttributeString(el, "show_time", "8-10")));
		}
		
		node = XMLHelper.GetElement("game/age_gating" ,doc);
		// Age gating falls back to true here even though its field starts false.
		m_ageGatingEnabled = XMLHelper.GetAttributeBool(node, "enabled", true);

		node = XMLHelper.GetElement("game/story" ,doc);
		m_storyEnabled = XMLHelper.GetAttributeBool(node, "enabled", true);
		
		node = XMLHelper.GetElement("game/playhaven" ,doc);
		m_playHavenEnabled = XMLHelper.GetAttributeBool(node, "enabled", true);
		
		//ad buddiz
		node = XMLHelper.GetElement("game/ad_buddiz" ,doc);
		m_adBuddizEnabled = XMLHelper.GetAttributeBool(node, "enabled", false);
		m_adBuddizSessions = XMLHelper.GetAttributeInt(node, "sessions", 3);
		// The fallback here is 2, not the initializer's 3.
		m_adBuddizFrequency = XMLHelper.GetAttributeInt(node, "frequency", 2);
		
		//RATE US
		node = XMLHelper.GetElement("game/rateus", doc);
		if(node != null)
		{
			m_rateusWinOnly = XMLHelper.GetAttributeBool(node, "only_win", true);
			// Empty entries are dropped, so 3,,7 gives [3, 7], but int.Parse throws on any entry
			// that is not a whole number.
			string[] split = XMLHelper.GetAttributeString(node, "battles", string.Empty).Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
			m_rateusBattles = new int[split.Length];
			for(int i = 0; i<split.Length;i++)
			{
				m_rateusBattles[i] = int.Parse(split[i]);
			}
		}
		else
		{
			m_rateusWinOnly = true;
			m_rateusBattles = new int[0];
		}
		
		node = XMLHelper.GetElement("game/starting_gold", doc);
		m_startingGold = XMLHelper.GetAttributeInt(node, "value", 0);
		
		node = XMLHelper.GetElement("game/starting_crystals", doc);
		m_startingCrystals = XMLHelper.GetAttributeInt(node, "value", 0);
		// Starting currency is added to the balance rather than assigned, and only on the first
		// opening, so returning players keep their balances.
		if(PlayerData.m_firstOpening)
		{
			PlayerData.m_currencyGold += m_startingGold;
			PlayerData.m_currencyCrystals += m_startingCrystals;
		}
		
		node = XMLHelper.GetElement("game/facebook_promotion", doc);
		m_facebookLoginPromotionMinSessions = XMLHelper.GetAttributeInt(node, "min_sessions", 3);
		m_facebookLoginPromotionFrequency = XMLHelper.GetAttributeInt(node, "frequency", 3);
		// The promotion counter restarts at the configured frequency on each load.
		m_facebookLoginPromotionCurrentIteration = m_facebookLoginPromotionFrequency;

		//LIVES
		node = XMLHelper.GetElement("game/lives", doc);
		// Lives fall back to disabled here, although the field initializer is true.
		m_livesEnabled = XMLHelper.GetAttributeBool(node, "enabled", false);
		m_maxLives = XMLHelper.GetAttributeInt(node, "max", 3);
		// The recharge duration falls back to DEFAULT_CHANGING_DAYS, the same 20 used for arena
		// days.
		m_rechargeDuration = XMLHelper.GetAttributeInt(node, "recharge_duration", DEFAULT_CHANGING_DAYS);
		m_rechargeInCrystals = XMLHelper.GetAttributeBool(node, "is_crystals", true);
		m_rechargeItemIdAndroid = XMLHelper.GetAttributeString(node, "item_id_android", "com.elbeno.lives");
		m_rechargeItemIdIOS = XMLHelper.GetAttributeString(node, "item_id_ios", "com.elbeno.lives");
		m_rechargePrice = XMLHelper.GetAttributeInt(node, "price_crystals", 5);

		//REVIVE
		node = XMLHelper.GetElement("game/revive", doc);
		m_reviveEnabled = XMLHelper.GetAttributeBool(node, "enabled", false);
		m_reviveBasePrice = XMLHelper.GetAttributeInt(node, "base_price", 0);
		m_reviveIncremental = XMLHelper.GetAttributeInt(node, "incremental", 0);
    }

	/// <summary>
	/// These fields are declared after Load but are filled by it; until then they hold 0 or null.
	/// </summary>
	public static int m_maxLives;
	public static int m_rechargeDuration;
	public static int m_rechargePrice;
	public static string m_rechargeItemIdIOS;
	public static string m_rechargeItemIdAndroid;
	public static int m_reviveBasePrice;
	public static int m_reviveIncremental;
}
