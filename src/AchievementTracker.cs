using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's achievement progress, saved inside the profile (PlayerData.m_achievements). It
/// follows the game's events and raises OnAchievementUpdate each time an achievement moves on by a
/// whole percent of its target, then OnAchievementComplete once when the target is reached.
/// </summary>
public class AchievementTracker
{
	/// <summary>
	/// Store levels in one tier of an upgrade (the four level pips of the armory).
	/// </summary>
	private const int TIER_LEVELS = 4;

	private Dictionary<string, AchievementItem> m_items = new Dictionary<string, AchievementItem>();

	/// <summary>
	/// Built in PlayerData's static initializer, so it only subscribes to events here.
	/// </summary>
	public AchievementTracker()
	{
		AddItem(AchievementIds.WIN_BATTLE_5, 5);
		AddItem(AchievementIds.WIN_BATTLE_15, 15);
		AddItem(AchievementIds.WIN_BATTLE_50, 50);
		AddItem(AchievementIds.WIN_BATTLE_150, 150);
		AddItem(AchievementIds.BALLISTA_ARROW_SPEED_UPGRADE, 1);
		AddItem(AchievementIds.BALLISTA_RATE_OF_FIRE, 1);
		AddItem(AchievementIds.BALLISTA_RADIUS_UPGRADE, 1);
		AddItem(AchievementIds.BALLISTA_CRITICAL, 1);
		AddItem(AchievementIds.BALLISTA_FULL_TIER_UPGRADE_1, TIER_LEVELS);
		AddItem(AchievementIds.BALLISTA_FULL_TIER_UPGRADE_2, 2 * TIER_LEVELS);
		AddItem(AchievementIds.BALLISTA_FULL_TIER_UPGRADE_3, 3 * TIER_LEVELS);
		AddItem(AchievementIds.WALL_UPGRADE_1, TIER_LEVELS);
		AddItem(AchievementIds.WALL_UPGRADE_2, 2 * TIER_LEVELS);
		AddItem(AchievementIds.WALL_UPGRADE_3, 3 * TIER_LEVELS);
		AddItem(AchievementIds.ELEMENTAL_UPGRADE, 1);
		AddItem(AchievementIds.ELEMENTAL_FULL_UPGRADE, TIER_LEVELS);
		AddItem(AchievementIds.USE_ELEMENTAL, 1);
		AddItem(AchievementIds.USE_ELEMENTAL_ICE, 1);
		AddItem(AchievementIds.USE_ELEMENTAL_FIRE, 1);
		AddItem(AchievementIds.USE_ELEMENTAL_EARTH, 1);
		AddItem(AchievementIds.KILL_STREAK_20, 20);
		AddItem(AchievementIds.KILL_STREAK_40, 40);
		AddItem(AchievementIds.KILL_STREAK_80, 80);
		AddItem(AchievementIds.LIGHTNING, 1);
		AddItem(AchievementIds.ONE_SHOT, 1);
		AddItem(AchievementIds.KILLS_TOTAL_1000, 1000);
		AddItem(AchievementIds.KILLS_TOTAL_10000, 10000);
		AddItem(AchievementIds.KILLS_TOTAL_100000, 100000);
		AddItem(AchievementIds.STATS_FULL_UPGRADE, TIER_LEVELS);
		AddItem(AchievementIds.VISIT_CREDITS, 1);

		EventManager.OnBattleOverStatsUpdated += OnBattleOverStatsUpdated;
		EventManager.OnLevelManagerKillstreak += OnLevelManagerKillstreak;
		EventManager.OnEnemyDie += OnEnemyDie;
		EventManager.OnStoreItemTransactionComplete += OnStoreItemTransactionComplete;
		EventManager.OnPlayerElementalFired += OnPlayerElementalFired;
		EventManager.OnLightningUsed += OnLightningUsed;
		EventManager.OnUIMenuShown += OnUIMenuShown;
		EventManager.OnAchievementsAuthenticated += OnAchievementsAuthenticated;
	}

	/// <summary>
	/// Reads the tracker's block of a profile written in the given format version: a count, then
	/// (id, progress) pairs. Ids this tracker does not know are skipped.
	/// </summary>
	public void Load(BinaryReader reader, int formatVersion)
	{
		Reset();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; ++i)
		{
			string id = reader.ReadString();
			int progress = reader.ReadInt32();
			if (m_items.ContainsKey(id))
			{
				m_items[id].m_progress = progress;
			}
		}
	}

	/// <summary>
	/// Writes the tracker's block of the profile; Load reads back what this writes.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write(m_items.Count);
		foreach (AchievementItem item in m_items.Values)
		{
			writer.Write(item.m_id);
			writer.Write(item.m_progress);
		}
	}

	public void Reset()
	{
		foreach (AchievementItem item in m_items.Values)
		{
			item.m_progress = 0;
		}
	}

	private void AddItem(string id, int target)
	{
		AchievementItem item = new AchievementItem();
		item.m_id = id;
		item.m_target = target;
		m_items.Add(id, item);
	}

	/// <summary>
	/// Progress only grows, and stops at the target.
	/// </summary>
	private void SetProgress(string id, int progress)
	{
		AchievementItem item = m_items[id];
		progress = Mathf.Min(progress, item.m_target);
		if (progress <= item.m_progress)
		{
			return;
		}

		int previousPercent = item.m_progress * 100 / item.m_target;
		item.m_progress = progress;

		if (progress * 100 / item.m_target > previousPercent)
		{
			EventManager.RaiseOnAchievementUpdate(item);
		}
		if (progress == item.m_target)
		{
			EventManager.RaiseOnAchievementComplete(item);
		}
	}

	private void AddProgress(string id, int amount)
	{
		SetProgress(id, m_items[id].m_progress + amount);
	}

	private void OnBattleOverStatsUpdated(BattleManager battle, int number, bool isWon, bool isLeveledUp)
	{
		if (isWon)
		{
			AddProgress(AchievementIds.WIN_BATTLE_5, 1);
			AddProgress(AchievementIds.WIN_BATTLE_15, 1);
			AddProgress(AchievementIds.WIN_BATTLE_50, 1);
			AddProgress(AchievementIds.WIN_BATTLE_150, 1);
		}
	}

	/// <summary>
	/// Streaks count within one battle: the best streak is kept.
	/// </summary>
	private void OnLevelManagerKillstreak(int count, int gold)
	{
		SetProgress(AchievementIds.KILL_STREAK_20, count);
		SetProgress(AchievementIds.KILL_STREAK_40, count);
		SetProgress(AchievementIds.KILL_STREAK_80, count);
	}

	private void OnEnemyDie(EnemyEntity enemy)
	{
		AddProgress(AchievementIds.KILLS_TOTAL_1000, 1);
		AddProgress(AchievementIds.KILLS_TOTAL_10000, 1);
		AddProgress(AchievementIds.KILLS_TOTAL_100000, 1);
	}

	/// <summary>
	/// Raised after every upgrade bought; the upgrade achievements follow the levels in PlayerData.
	/// </summary>
	private void OnStoreItemTransactionComplete(string id, string title, string price, string currency, bool success, string message)
	{
		SetProgress(AchievementIds.BALLISTA_ARROW_SPEED_UPGRADE, PlayerData.m_ballistaArrowSpeedLevel);
		SetProgress(AchievementIds.BALLISTA_RATE_OF_FIRE, PlayerData.m_ballistaRateOfFireLevel);
		SetProgress(AchievementIds.BALLISTA_RADIUS_UPGRADE, PlayerData.m_ballistaArrowRadiusLevel);
		SetProgress(AchievementIds.BALLISTA_CRITICAL, PlayerData.m_ballistaCriticalLevel);

		int ballista = new int[] { PlayerData.m_ballistaArrowSpeedLevel, PlayerData.m_ballistaRateOfFireLevel,
		                           PlayerData.m_ballistaArrowRadiusLevel, PlayerData.m_ballistaCriticalLevel }.Min();
		SetProgress(AchievementIds.BALLISTA_FULL_TIER_UPGRADE_1, ballista);
		SetProgress(AchievementIds.BALLISTA_FULL_TIER_UPGRADE_2, ballista);
		SetProgress(AchievementIds.BALLISTA_FULL_TIER_UPGRADE_3, ballista);

		SetProgress(AchievementIds.WALL_UPGRADE_1, PlayerData.m_wallHealthLevel);
		SetProgress(AchievementIds.WALL_UPGRADE_2, PlayerData.m_wallHealthLevel);
		SetProgress(AchievementIds.WALL_UPGRADE_3, PlayerData.m_wallHealthLevel);

		int[] elementals = { PlayerData.m_iceSlowDurationLevel, PlayerData.m_iceFreezeChanceLevel, PlayerData.m_fireTrapDurationLevel,
		                     PlayerData.m_fireBurnDurationLevel, PlayerData.m_earthNumOfBouldersLevel, PlayerData.m_earthDurationLevel };
		SetProgress(AchievementIds.ELEMENTAL_UPGRADE, elementals.Max());
		SetProgress(AchievementIds.ELEMENTAL_FULL_UPGRADE, elementals.Min());

		int[] stats = { PlayerData.m_pickupHealthLevel, PlayerData.m_pickupShieldLevel, PlayerData.m_pickupGoldLevel,
		                PlayerData.m_pickupManaLevel, PlayerData.m_luckLevel, PlayerData.m_scavengeLevel };
		SetProgress(AchievementIds.STATS_FULL_UPGRADE, stats.Min());
	}

	/// <summary>
	/// WATER is the ice power, as in AnalyticsData.
	/// </summary>
	private void OnPlayerElementalFired(float ammo, GROUND_POWER_TYPE gpt)
	{
		SetProgress(AchievementIds.USE_ELEMENTAL, 1);
		switch (gpt)
		{
			case GROUND_POWER_TYPE.WATER:
				SetProgress(AchievementIds.USE_ELEMENTAL_ICE, 1);
				break;
			case GROUND_POWER_TYPE.FIRE:
				SetProgress(AchievementIds.USE_ELEMENTAL_FIRE, 1);
				break;
			case GROUND_POWER_TYPE.EARTH:
				SetProgress(AchievementIds.USE_ELEMENTAL_EARTH, 1);
				break;
		}
	}

	private void OnLightningUsed(float ammo, float time)
	{
		SetProgress(AchievementIds.LIGHTNING, 1);
	}

	private void OnUIMenuShown(MenuScreen screen)
	{
		if (screen.name == "ScreenCredits")
		{
			SetProgress(AchievementIds.VISIT_CREDITS, 1);
		}
	}

	/// <summary>
	/// Achievements completed while signed out are unlocked at the next sign-in.
	/// </summary>
	private void OnAchievementsAuthenticated()
	{
		foreach (AchievementItem item in m_items.Values)
		{
			if (item.m_progress >= item.m_target)
			{
				EventManager.RaiseOnAchievementUpdate(item);
			}
		}
	}
}
