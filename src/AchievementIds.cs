/*
 * Holds the achievement identifiers as public string constants, one per achievement, so callers
 * refer to a named constant instead of typing the key. Each value is its constant's name with the
 * prefix ACHIEVEMENT_ID_ in front.
 */
using UnityEngine;

/// <summary>
/// The class has only constants and no state; because they are const, their values are compiled
/// into calling code, so a changed value reaches callers only once they are rebuilt.
/// </summary>
public class AchievementIds {
	/// <summary>
	/// Battle-win milestones follow the counts in their names: 5, 15, 50 and 150.
	/// </summary>
	public const string WIN_BATTLE_5 = "ACHIEVEMENT_ID_WIN_BATTLE_5";
	public const string WIN_BATTLE_15 = "ACHIEVEMENT_ID_WIN_BATTLE_15";
	public const string WIN_BATTLE_50 = "ACHIEVEMENT_ID_WIN_BATTLE_50";
	public const string WIN_BATTLE_150 = "ACHIEVEMENT_ID_WIN_BATTLE_150";
	public const string BALLISTA_ARROW_SPEED_UPGRADE = "ACHIEVEMENT_ID_BALLISTA_ARROW_SPEED_UPGRADE";
	public const string BALLISTA_RATE_OF_FIRE = "ACHIEVEMENT_ID_BALLISTA_RATE_OF_FIRE";
	public const string BALLISTA_RADIUS_UPGRADE = "ACHIEVEMENT_ID_BALLISTA_RADIUS_UPGRADE";
	public const string BALLISTA_CRITICAL = "ACHIEVEMENT_ID_BALLISTA_CRITICAL";
	/// <summary>
	/// The full-tier ballista entries and the wall entries differ only by a trailing tier number
	/// from 1 to 3.
	/// </summary>
	public const string BALLISTA_FULL_TIER_UPGRADE_1 = "ACHIEVEMENT_ID_BALLISTA_FULL_TIER_UPGRADE_1";
	public const string BALLISTA_FULL_TIER_UPGRADE_2 = "ACHIEVEMENT_ID_BALLISTA_FULL_TIER_UPGRADE_2";
	public const string BALLISTA_FULL_TIER_UPGRADE_3 = "ACHIEVEMENT_ID_BALLISTA_FULL_TIER_UPGRADE_3";
	public const string WALL_UPGRADE_1 = "ACHIEVEMENT_ID_WALL_UPGRADE_1";
	public const string WALL_UPGRADE_2 = "ACHIEVEMENT_ID_WALL_UPGRADE_2";
	public const string WALL_UPGRADE_3 = "ACHIEVEMENT_ID_WALL_UPGRADE_3";
	public const string ELEMENTAL_UPGRADE = "ACHIEVEMENT_ID_ELEMENTAL_UPGRADE";
	public const string ELEMENTAL_FULL_UPGRADE = "ACHIEVEMENT_ID_ELEMENTAL_FULL_UPGRADE";
	/// <summary>
	/// One general elemental-use entry comes first, followed by one for each element: ice, fire and
	/// earth.
	/// </summary>
	public const string USE_ELEMENTAL = "ACHIEVEMENT_ID_USE_ELEMENTAL";
	public const string USE_ELEMENTAL_ICE = "ACHIEVEMENT_ID_USE_ELEMENTAL_ICE";
	public const string USE_ELEMENTAL_FIRE = "ACHIEVEMENT_ID_USE_ELEMENTAL_FIRE";
	public const string USE_ELEMENTAL_EARTH = "ACHIEVEMENT_ID_USE_ELEMENTAL_EARTH";
	/// <summary>
	/// Kill-streak thresholds double from 20 to 40 to 80, while total-kill thresholds grow tenfold
	/// from 1000 to 100000.
	/// </summary>
	public const string KILL_STREAK_20 = "ACHIEVEMENT_ID_KILL_STREAK_20";
	public const string KILL_STREAK_40 = "ACHIEVEMENT_ID_KILL_STREAK_40";
	public const string KILL_STREAK_80 = "ACHIEVEMENT_ID_KILL_STREAK_80";
	public const string LIGHTNING = "ACHIEVEMENT_ID_LIGHTNING";
	public const string ONE_SHOT = "ACHIEVEMENT_ID_ONE_SHOT";
	public const string KILLS_TOTAL_1000 = "ACHIEVEMENT_ID_KILLS_TOTAL_1000";
	public const string KILLS_TOTAL_10000 = "ACHIEVEMENT_ID_KILLS_TOTAL_10000";
	public const string KILLS_TOTAL_100000 = "ACHIEVEMENT_ID_KILLS_TOTAL_100000";
	public const string STATS_FULL_UPGRADE = "ACHIEVEMENT_ID_STATS_FULL_UPGRADE";
	public const string VISIT_CREDITS = "ACHIEVEMENT_ID_VISIT_CREDITS";
}
