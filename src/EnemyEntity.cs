using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A spawned enemy: its stats, its place on the navigation grid and the behaviours that drive it.
/// It runs its behaviours in order; hitpoints at zero switch it to its death behaviour, and running
/// out of behaviours means it reached the wall. Ballista arrows, lightning, boulders and explosions
/// (OnPlayerProjectileHit) hurt it within their radius, the elemental powers buff it (OnEnemyBuff).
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
	/// Mana the ground weapon gains when the enemy dies.
	/// </summary>
	public int m_mana;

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

	public Dictionary<string, ICPBuff> m_active_buffs = new Dictionary<string, ICPBuff>();

	private List<BaseBehaviour> m_behaviours = new List<BaseBehaviour>();
	private int m_behaviourIndex;
	private BehaviourDie m_death;
	private BaseBehaviour m_state;

	public override void ResolveReferences()
	{
		m_animation = GetComponent<Animation>();
	}

	/// <summary>
	/// Makes the enemy one of this kind, standing on the cell at position, its speed times
	/// speedFactor, and starts its first behaviour.
	/// </summary>
	public void Initialize(EnemyProperties properties, Grid2 position, float speedFactor)
	{
		m_hitpoints = m_base_hitpoints = properties.m_hitpoints;
		m_damage = properties.m_damage;
		m_damage_time = properties.m_damage_time;
		m_score = m_base_score = ScoreManager.GetScoreForEnemyTier(properties.m_tier);
		m_xp = ScoreManager.GetXpForEnemyTier(properties.m_tier);
		m_gold = ScoreManager.GetGoldForEnemyTier(properties.m_tier);
		m_mana = ScoreManager.GetManaForEnemyTier(properties.m_tier);
		m_size = properties.m_size;
		m_position = position;
		m_speed = m_base_speed = properties.m_speed * speedFactor;
		m_rotate_speed = properties.m_rotate_speed;
		m_move_interrupted = false;
		m_animation_die = properties.m_animation_die;
		m_sound_die = properties.m_sound_die;
		m_sound_death_chatter = properties.m_sound_death_chatter;
		m_soundEnrage = properties.m_sound_enrage;
		m_soundRun = properties.m_sound_run;
		m_die_on_wall = properties.m_die_on_wall;
		m_recieve_buff = true;
		m_is_invincible = false;
		m_has_pickup = properties.m_has_pickup;
		m_is_airborne = properties.m_is_airborne;
		m_pickup_probability = properties.m_pickup_probability;
		m_active_buffs.Clear();

		transform.position = NavigationGrid.GetLocator(m_position, m_size);
		transform.rotation = Quaternion.identity;

		m_behaviours.Clear();
		foreach (BaseBehaviour behaviour in properties.m_behaviours)
		{
			m_behaviours.Add(behaviour.Clone(this));
		}
		m_death = (BehaviourDie)properties.m_death.Clone(this);
		m_behaviourIndex = -1;
		m_state = null;
		OnBehaviourExit(null);
	}

	private void OnEnable()
	{
		EventManager.OnPlayerProjectileHit += OnPlayerProjectileHit;
		EventManager.OnEnemyBuff += OnEnemyBuff;
	}

	private void OnDisable()
	{
		EventManager.OnPlayerProjectileHit -= OnPlayerProjectileHit;
		EventManager.OnEnemyBuff -= OnEnemyBuff;
	}

	private void Update()
	{
		foreach (KeyValuePair<string, ICPBuff> buff in new List<KeyValuePair<string, ICPBuff>>(m_active_buffs))
		{
			buff.Value.Update();
			if (buff.Value.IsOver() && m_active_buffs.ContainsKey(buff.Key))
			{
				buff.Value.Remove();
				m_active_buffs.Remove(buff.Key);
			}
		}
		if (m_state != null)
		{
			m_state.OnStateUpdate();
		}
	}

	/// <summary>
	/// Moves on to the behaviour after the one that ended; past the last one the enemy has reached
	/// the wall.
	/// </summary>
	public void OnBehaviourExit(BaseBehaviour behaviour)
	{
		if (behaviour != m_state || behaviour == m_death)
		{
			return;
		}
		m_behaviourIndex++;
		if (m_behaviourIndex < m_behaviours.Count)
		{
			m_state = m_behaviours[m_behaviourIndex];
			m_state.OnStateEnter();
		}
		else
		{
			TakeDamage(m_hitpoints, DamageType.REACH_WALL);
		}
	}

	/// <summary>
	/// Takes hitpoints off the enemy (nothing while it is invincible or dying) and tells the battle;
	/// at zero it dies.
	/// </summary>
	public void TakeDamage(float damage, DamageType type)
	{
		if (!m_is_alive || m_is_invincible || m_state == m_death)
		{
			return;
		}
		m_hitpoints -= damage;
		m_last_damage_type = type;
		if (type == DamageType.ARROW_CRITICAL)
		{
			EventManager.RaiseOnEnemyTookCriticalDamage(this);
		}
		EventManager.RaiseOnEnemyTookDamage(this);
		if (m_hitpoints <= 0f)
		{
			Die();
		}
	}

	/// <summary>
	/// Switches to the death behaviour, with the death effect of what killed the enemy.
	/// </summary>
	private void Die()
	{
		BehaviourDie.DeathType deathType = BehaviourDie.DeathType.REGULAR;
		if (m_last_damage_type == DamageType.FIRE)
		{
			deathType = BehaviourDie.DeathType.FIRE;
		}
		else if (m_last_damage_type == DamageType.EARTH)
		{
			deathType = BehaviourDie.DeathType.EARTH;
		}
		else if (m_active_buffs.ContainsKey(BuffIceEffect.KEY))
		{
			deathType = BehaviourDie.DeathType.ICE;
		}
		RemoveBuffs();

		if (m_state != null)
		{
			m_state.OnStateDestroy();
		}
		m_state = m_death;
		m_death.m_deathType = deathType;
		m_death.OnStateEnter();
	}

	public override void SetInactive()
	{
		BaseBehaviour state = m_state;
		m_state = null;
		if (state != null)
		{
			state.OnStateDestroy();
		}
		RemoveBuffs();
		base.SetInactive();
	}

	private void RemoveBuffs()
	{
		foreach (ICPBuff buff in m_active_buffs.Values)
		{
			buff.Remove();
		}
		m_active_buffs.Clear();
	}

	/// <summary>
	/// Whether the enemy stands within radius of the point; depth (z) distances count
	/// Constants.zDepthCompensation times less.
	/// </summary>
	private bool InReach(Vector3 point, float radius)
	{
		float dx = transform.position.x - point.x;
		float dz = (transform.position.z - point.z) / Constants.zDepthCompensation;
		return dx * dx + dz * dz <= radius * radius;
	}

	private void OnPlayerProjectileHit(Vector3 point, float radius, float damage, DamageType type)
	{
		if (InReach(point, radius))
		{
			TakeDamage(damage, type);
		}
	}

	private void OnEnemyBuff(Vector3 point, float radius, BaseBuff buff)
	{
		if (!m_recieve_buff || !InReach(point, radius))
		{
			return;
		}
		ICPBuff active;
		if (m_active_buffs.TryGetValue(buff.key, out active))
		{
			if (((BaseBuff)active).m_source == buff)
			{
				return;
			}
			active.Remove();
		}
		BaseBuff clone = buff.Clone();
		clone.Apply(this);
		m_active_buffs[buff.key] = clone;
	}
}
