/*
 * Runs the daily bonus. It loads the delay, an enabled flag and per-day rewards from
 * "Game/Scores", then uses the stored last claim time to decide whether a claim is allowed and
 * whether the streak continues. A claim pays that day's reward and then advances or resets the
 * streak. The static flag blocks a second claim in one session. Every check compares online time
 * plus seconds since startup with PlayerData.m_lastScratchCardDate.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Linq;
using System;

public class MiniGameManager : MonoBehaviour 
{
	public static bool m_rewardClaiemdThisSession = false;
	
	#region Constants
	private const int TOP_DAY = 5;
	private const string PROPERTIES_PATH = "Game/Scores";
	#endregion
	
	#region Variables
	Dictionary<int, MiniGameRewardProperties> m_rewards = null;
	Dictionary<int, string> m_unlockItems = null;
	
	int m_deltaBetweenGames;
	bool m_enabled = false;
	#endregion
	
	#region MonoBehaviour-functions
	public void Awake()
	{
		FromXML();
	}
	
	public void OnEnable()
	{
	}
	
	public void OnDisable()
	{
	}
	#endregion
	
	#region XML-Functions
	private void FromXML() 
	{
		try 
		{
			// path: scores/scratch_game/day 
			XDocument doc = FileManager.m_instance.GetFile(PROPERTIES_PATH);
			XElement scratchGameElement = XMLHelper.GetElement("scores/scratch_game", doc);
			
			// The delay is in hours and is compared with TotalHours below; it is 24 when the
			// attribute is absent.
			m_deltaBetweenGames = XMLHelper.GetAttributeInt(scratchGameElement, "delay", 24);
			m_enabled = XMLHelper.GetAttributeBool(scratchGameElement, "enabled", false);
			
			m_rewards = new Dictionary<int, MiniGameRewardProperties>();
			IEnumerable<XElement> dayElements =  XMLHelper.GetElements("day", scratchGameElement);
			
			foreach(XElement current in dayElements) 
			{
				int scratchGameDay = XMLHelper.GetAttributeInt(current, "index", 0);
				
				// Each day index maps to its reward child. A repeated index makes Add throw, and
				// the catch keeps the days read so far.
				m_rewards.Add(scratchGameDay, new MiniGameRewardProperties(XMLHelper.GetElement("reward", current)));
			}
			
		}
		catch(Exception ex) 
		{
			Debug.Log( string.Format("Scratch card manager :: Error parsing XML :: Exception = {0}", ex));
		}
	}
	#endregion
	
	#region External-functions
	/// <summary>
	/// Determines whether instance is enough time passed
	/// </summary>
	/// <returns>
	/// 	<c>true</c> if instance is enough time passed; otherwise, <c>false</c>.
	/// </returns>
	public bool CheckGameConditions()
	{
		// Get Current time from timer service
		DateTime nowDate = OnlineTimeManager.Instance.GetTime();
		DateTime lastDate; 
		
		// Parse it
		try
		{ 
			lastDate = DateTime.Parse(PlayerData.m_lastScratchCardDate);
		}
		catch
		{
			// An unreadable stored date is replaced by the current UTC time and saved, so this
			// check and later ones count from now.
			lastDate = DateTime.UtcNow;
			PlayerData.m_lastScratchCardDate = lastDate.ToString("yyyy-MM-d HH:mm");
		}
		
		nowDate = nowDate.AddSeconds(Time.realtimeSinceStartup);
		
		if((PlayerData.m_secondOpening || (nowDate.Subtract(lastDate).TotalHours >= m_deltaBetweenGames) ) && !m_rewardClaiemdThisSession)
		{	
			return true;
		}
		
		return false;
	}
	
	public bool CheckDailyBonusConditions()
	{
		// Get Current time from timer service
		DateTime nowDate = OnlineTimeManager.Instance.GetTime();
		
		// Illegal time(no internet connection)
		if(nowDate == DateTime.MinValue )
		{
			return false;
		}
		
		DateTime lastDate; 

		// Parse it
		try
		{ 
			lastDate = DateTime.Parse(PlayerData.m_lastScratchCardDate);
		}
		catch
		{
			lastDate = DateTime.UtcNow;
			PlayerData.m_lastScratchCardDate = lastDate.ToString("yyyy-MM-d HH:mm");
		}
		
		nowDate = nowDate.AddSeconds(Time.realtimeSinceStartup);
		
		// The streak continues only strictly between one and two delays. With a delay of 24, a
		// claim 30 hours later continues the streak and one 50 hours later does not.
		// PlayerData.m_secondOpening passes either way.
		if( (lastDate != DateTime.MinValue && (nowDate.Subtract(lastDate).TotalHours > m_deltaBetweenGames && 
				nowDate.Subtract(lastDate).TotalHours < m_deltaBetweenGames*2)) || PlayerData.m_secondOpening)
		{	
			return true;
		}
		
		return false;
	}
	
	public bool PlayMiniGame()
	{
		EventManager.RaiseOnDailyBonusClaimed(PlayerData.m_bonusDays);
		m_rewardClaiemdThisSession = true;

		// The day shown is paid once, when it is claimed.
		MiniGameRewardProperties reward = GetBonusForDay(PlayerData.m_bonusDays);
		if (reward != null)
		{
			PlayerData.m_currencyGold += reward.goldBonus;
			PlayerData.m_currencyCrystals += reward.crystalBonus;
		}
		
		// Player has played yesterday
		if(CheckDailyBonusConditions() )
		{
			PlayerData.m_bonusDays++;
			
			// The streak caps at TOP_DAY, so a claim on day 5 pays day 5 and stays on 5.
			PlayerData.m_bonusDays = Mathf.Min(PlayerData.m_bonusDays, TOP_DAY);
		}
		// Reset bonus
		else
		{
			PlayerData.m_bonusDays = 1;
		}
		
		// This is overwritten only after CheckDailyBonusConditions above, because that check needs
		// the previous claim time.
		PlayerData.m_lastScratchCardDate = OnlineTimeManager.Instance.GetTime().ToString("yyyy-MM-d HH:mm");
		
		return true;
	}
	
	public MiniGameRewardProperties GetBonusForDay(int index)
	{
		if(m_rewards.ContainsKey(index)) 
		{
			return m_rewards[index];
		}
		
		return null;
	}
	#endregion
}
