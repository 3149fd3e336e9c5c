using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A spawned enemy: its stats, its place on the navigation grid and the behaviours that drive it.
/// </summary>
public class EnemyEntity : GameEntity
{
	public float m_hitpoints;
	public float m_base_hitpoints;
	public DamageType m_last_damage_type;

	/// <summary>
	/// Damage dealt to the wall, and the time into the death at which it is dealt.
	/// </summary>
	public int m_damage;
	public float m_damage_time;

	public int m_score;
	public int m_base_score;
	public int m_xp;
	public int m_gold;

	/// <summary>
	/// The grid cell the enemy stands on and how many cells it covers.
	/// </summary>
	public Grid2 m_position;
	public Grid2 m_size;

	public float m_speed;
	public float m_base_speed;
	public float m_rotate_speed;
	public bool m_move_interrupted;

	public Animation m_animation;
	public string[] m_animation_die;

	public string m_sound_die;
	public string m_sound_death_chatter;
	public string m_soundEnrage;
	public string m_soundRun;

	public bool m_die_on_wall;
	public bool m_recieve_buff;
	public bool m_is_invincible;
	public bool m_has_pickup;
	public bool m_is_airborne;

	public BaseBuff m_buff_emitter;

	/// <summary>
	/// Pickup key ("gold", "health", "mana", "shield") to the percent chance of dropping it.
	/// </summary>
	public Dictionary<string, float> m_pickup_probability;

	public Dictionary<string, ICPBuff> m_active_buffs;
}
