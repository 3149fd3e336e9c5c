/*
 * Keeps static counters about play, filled by handlers that the static constructor subscribes to
 * EventManager events. Per-battle values (lightning time, elemental uses by type, the final-wave
 * flag) are cleared when a battle starts and then added to as events arrive. Win and loss streaks
 * carry across battles, and the session win count is cleared only on session timeout. Other code
 * reads the public statics or GetElementalUsage directly, and SetLoadingData stores loading
 * figures only when debug is enabled.
 */
using UnityEngine;
using System;

public class AnalyticsData
{
	private static AnalyticsData m_instance;
	
	public static float m_lightningDuration;
	public static int m_elementalIceUsed;
	public static int m_elementalEarthUsed;
	public static int m_elementalFireUsed;

	//loading data
	public static float m_totalLoadingTime;
	public static float m_totalFilesLoadingTime;
	public static float m_transferTime;
	public static string m_transferError;
	
	public static bool m_firstTimeMenuShown = true;
	public static bool m_firstTimePlayClicked = true;
	
	public static int m_battlesWonInRow;
	public static int m_battlesLostInRow;
	public static int m_battlesWonInSession;	
	
	public static DateTime m_finalWaveStartTime;
	public static bool m_finalWaveStarted;
	
	
	/// <summary>
	/// Field initializers run before this body, so both first-time flags start true. Because
	/// subscription happens here, no event reaches the handlers until some code first touches the
	/// class.
	/// </summary>
	static AnalyticsData()
	{
		m_totalLoadingTime = 0;
		m_transferTime = 0;
		m_transferError = "none";
		
		m_battlesWonInRow = 0;
		m_battlesLostInRow = 0;
		m_battlesWonInSession = 0;
		
		EventManager.OnGameLoaded += new EventManager.GameLoadedEventHandler(OnGameLoaded);
		EventManager.OnBattleStarted += new EventManager.BattleStartedEventHandler(OnBattleStarted);
		EventManager.OnPlayerElementalFired += new EventManager.PlayerElementalFiredEventHandler(OnPlayerElementalFired);
		EventManager.OnLightningUsed += new EventManager.LightningUsedEventHandler(OnLightningUsed);
		EventManager.OnBattleOver += new EventManager.BattleOverEventHandler(OnBattleOver);
		EventManager.OnSessionTimeout += new EventManager.SessionTimeoutEventHandler(OnSessionTimeout);
		EventManager.OnFinalWave += new EventManager.FinalWaveEventHandler(OnFinalWave);
	}
	
	~AnalyticsData()
	{
		EventManager.OnGameLoaded -= new EventManager.GameLoadedEventHandler(OnGameLoaded);
		EventManager.OnBattleStarted -= new EventManager.BattleStartedEventHandler(OnBattleStarted);
		EventManager.OnPlayerElementalFired -= new EventManager.PlayerElementalFiredEventHandler(OnPlayerElementalFired);
		EventManager.OnLightningUsed -= new EventManager.LightningUsedEventHandler(OnLightningUsed);
		EventManager.OnBattleOver -= new EventManager.BattleOverEventHandler(OnBattleOver);
		EventManager.OnSessionTimeout -= new EventManager.SessionTimeoutEventHandler(OnSessionTimeout);
	}
	
	static void OnFinalWave(int battle)
	{
		// Records the local time at which the final wave began; OnBattleStarted clears the flag
		// but leaves the stored time unchanged.
		m_finalWaveStartTime = DateTime.Now;
		m_finalWaveStarted = true;
	}
	
	static void OnGameLoaded()
	{
		// For a returning player both first-time flags are switched off, so they stay true only on
		// the very first opening.
		if(!PlayerData.m_firstOpening)
		{
			m_firstTimeMenuShown = false;
			m_firstTimePlayClicked = false;
		}
	}
	
	static void OnLightningUsed(float ammo, float time)
	{
		// Adds up lightning time within the current battle; the ammo argument is ignored.
		m_lightningDuration += time;
	}
	
	static void OnPlayerElementalFired(float ammo, GROUND_POWER_TYPE gpt)
	{
		// WATER is counted as ice, and any power type not listed here is not counted at all.
		switch(gpt)
		{
		case GROUND_POWER_TYPE.WATER:
			m_elementalIceUsed++;
			break;
		case GROUND_POWER_TYPE.FIRE:
			m_elementalFireUsed++;
			break;
		case GROUND_POWER_TYPE.EARTH:
			m_elementalEarthUsed++;
			break;	
		}
	}
	
	static void OnBattleStarted(BattleManager battle)
	{
		m_finalWaveStarted = false;
		m_lightningDuration = 0;
		m_elementalIceUsed = 0;
		m_elementalFireUsed = 0;
		m_elementalEarthUsed = 0;
	}
	
	static void OnBattleOver(BattleManager battle)
	{
		// A loss resets the win streak and a win resets the loss streak, so at most one streak is
		// above zero. For example, win, win, loss leaves won 0, lost 1 and session wins 2.
		if(battle.m_isLost)
		{
			m_battlesLostInRow++;
			m_battlesWonInRow = 0;
		}
		else
		{
			m_battlesWonInRow++;
			m_battlesWonInSession++;
			m_battlesLostInRow = 0;
		}
	}
	
	static void OnSessionTimeout()
	{
		// Only the session count is cleared; both streaks survive a timeout.
		m_battlesWonInSession = 0;
	}
	
	public static int GetElementalUsage(GROUND_POWER_TYPE gpt)
	{
		switch(gpt)
		{
		case GROUND_POWER_TYPE.WATER:
			return m_elementalIceUsed;
		case GROUND_POWER_TYPE.FIRE:
			return m_elementalFireUsed;
		case GROUND_POWER_TYPE.EARTH:
			return m_elementalEarthUsed;
		}
		
		// Power types not listed above report zero.
		return 0;
	}
	
	public static void SetLoadingData(bool online, float transferTime, float filesLoadingTime, string transferError)
	{
		// When GameManager.DEBUG_ENABLED is false nothing is stored, and the fields keep their
		// earlier values; the online argument is not used either way.
		if(GameManager.DEBUG_ENABLED)
		{
			Debug.LogWarning("AnalyticsData: transferTime = "+transferTime);
			m_transferTime = transferTime;
			m_totalFilesLoadingTime = filesLoadingTime;
			m_transferError = transferError;
		}
	}
}
