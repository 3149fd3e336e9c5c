using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The player's elemental ground power (PlayerManager.m_weapon_ground): ice, fire or earth cast on
/// the battlefield for mana by a swipe. Ice slows (or freezes) the enemies along the swipe, fire
/// lays a trap along it that burns the enemies walking in, earth drops boulders on it that hurt the
/// enemies under them and block their cells for a while. Mana recharges over time and comes from
/// kills.
/// </summary>
public class WeaponGround : MonoBehaviour
{
	/// <summary>
	/// The mana capacity at each mana size level.
	/// </summary>
	public float[] m_baseAmmo;

	/// <summary>
	/// The mana one cast costs.
	/// </summary>
	public float m_cost;

	public GROUND_POWER_TYPE currentType { get; set; }

	/// <summary>
	/// The mana there is now.
	/// </summary>
	public float ammo { get; private set; }

	/// <summary>
	/// Mana per second at each mana recharge level.
	/// </summary>
	private PermanentUpgradesProperties.UpgradeProperty m_recharge;
	private bool m_unlimited;

	private float m_iceRadius;
	private float m_iceSlow;
	private PermanentUpgradesProperties.UpgradeProperty m_iceSlowDuration;
	private PermanentUpgradesProperties.UpgradeProperty m_iceFreezeChance;

	private float m_fireRadius;
	private float m_fireBurnDamage;
	private PermanentUpgradesProperties.UpgradeProperty m_fireTrapDuration;
	private PermanentUpgradesProperties.UpgradeProperty m_fireBurnDuration;
	private int m_fireUnlockLevel;

	private float m_earthRadius;
	private float m_earthDamage;
	private PermanentUpgradesProperties.UpgradeProperty m_earthBoulders;
	private PermanentUpgradesProperties.UpgradeProperty m_earthDuration;
	private int m_earthUnlockLevel;

	/// <summary>
	/// A fire trap or a boulder on the field until m_endTime.
	/// </summary>
	private class GroundEffect
	{
		public List<Vector3> points;
		public BaseBuff buff;
		public Grid2 cell;
		public float endTime;
	}

	private List<GroundEffect> m_traps = new List<GroundEffect>();
	private List<GroundEffect> m_boulders = new List<GroundEffect>();

	/// <summary>
	/// Reads &lt;elementals cost="100" mana="200,..." recharge="3,..."&gt; with &lt;ice radius slow
	/// slow_duration freeze_chance/&gt;, &lt;fire radius trap_duration burn_duration burn_damage
	/// unlock_level/&gt; and &lt;earth radius boulders duration damage unlock_level/&gt;; the lists hold
	/// one value per upgrade level.
	/// </summary>
	public void FromXML(XElement elementals)
	{
		m_cost = XMLHelper.GetAttributeFloat(elementals, "cost", 100f);
		m_baseAmmo = Array.ConvertAll(XMLHelper.GetAttributeString(elementals, "mana", "200").Split(','), value => float.Parse(value, CultureInfo.InvariantCulture));
		m_recharge = Level(elementals, "recharge");

		XElement ice = XMLHelper.GetElement("ice", elementals);
		m_iceRadius = XMLHelper.GetAttributeFloat(ice, "radius", 3f);
		m_iceSlow = XMLHelper.GetAttributeFloat(ice, "slow", 0.5f);
		m_iceSlowDuration = Level(ice, "slow_duration");
		m_iceFreezeChance = Level(ice, "freeze_chance");

		XElement fire = XMLHelper.GetElement("fire", elementals);
		m_fireRadius = XMLHelper.GetAttributeFloat(fire, "radius", 3f);
		m_fireBurnDamage = XMLHelper.GetAttributeFloat(fire, "burn_damage", 5f);
		m_fireTrapDuration = Level(fire, "trap_duration");
		m_fireBurnDuration = Level(fire, "burn_duration");
		m_fireUnlockLevel = XMLHelper.GetAttributeInt(fire, "unlock_level");

		XElement earth = XMLHelper.GetElement("earth", elementals);
		m_earthRadius = XMLHelper.GetAttributeFloat(earth, "radius", 3f);
		m_earthDamage = XMLHelper.GetAttributeFloat(earth, "damage", 15f);
		m_earthBoulders = Level(earth, "boulders");
		m_earthDuration = Level(earth, "duration");
		m_earthUnlockLevel = XMLHelper.GetAttributeInt(earth, "unlock_level");
	}

	private static PermanentUpgradesProperties.UpgradeProperty Level(XElement node, string name)
	{
		return new PermanentUpgradesProperties.UpgradeProperty(XMLHelper.GetAttributeString(node, name, "0"));
	}

	private void OnEnable()
	{
		EventManager.OnEnemyDie += OnEnemyDie;
		EventManager.OnDebugRefillMana += Fill;
		EventManager.OnDebugUnlimitedMana += OnDebugUnlimitedMana;
		EventManager.OnDebugChangeGroundWeapon += OnDebugChangeGroundWeapon;
		EventManager.OnPlayerLevelUp += OnPlayerLevelUp;
	}

	private void OnDisable()
	{
		EventManager.OnEnemyDie -= OnEnemyDie;
		EventManager.OnDebugRefillMana -= Fill;
		EventManager.OnDebugUnlimitedMana -= OnDebugUnlimitedMana;
		EventManager.OnDebugChangeGroundWeapon -= OnDebugChangeGroundWeapon;
		EventManager.OnPlayerLevelUp -= OnPlayerLevelUp;
	}

	/// <summary>
	/// Fire and earth open for good once the player reaches their unlock_level.
	/// </summary>
	private void OnPlayerLevelUp()
	{
		PlayerData.m_fireUnlocked |= PlayerData.m_playerLevel >= m_fireUnlockLevel;
		PlayerData.m_earthUnlocked |= PlayerData.m_playerLevel >= m_earthUnlockLevel;
		PlayerData.Save();
	}

	/// <summary>
	/// Fills the mana up.
	/// </summary>
	public void Fill()
	{
		SetAmmo(m_baseAmmo[PlayerData.m_manaSizeLevel]);
	}

	public void AddMana(float mana)
	{
		SetAmmo(Mathf.Min(ammo + mana, m_baseAmmo[PlayerData.m_manaSizeLevel]));
	}

	/// <summary>
	/// Battle start: no mana, nothing on the field.
	/// </summary>
	public void ResetWeapon()
	{
		SetAmmo(0f);
		ClearField();
	}

	public void ClearField()
	{
		foreach (GroundEffect boulder in m_boulders)
		{
			NavigationGrid.FreeGrid(boulder.cell, new Grid2(1, 1));
		}
		m_boulders.Clear();
		m_traps.Clear();
	}

	/// <summary>
	/// Casts the selected power along the swipe from start to end when the mana covers its cost.
	/// </summary>
	public void Cast(Vector3 start, Vector3 end)
	{
		if (ammo < m_cost)
		{
			EventManager.RaiseOnNotEnoughMana(ammo);
			return;
		}
		if (!m_unlimited)
		{
			SetAmmo(ammo - m_cost);
		}

		switch (currentType)
		{
			case GROUND_POWER_TYPE.WATER:
				BuffIceEffect ice = new BuffIceEffect();
				ice.m_duration = m_iceSlowDuration.GetModifier(PlayerData.m_iceSlowDurationLevel);
				ice.m_slow = m_iceSlow;
				ice.m_freezeChance = m_iceFreezeChance.GetModifier(PlayerData.m_iceFreezeChanceLevel);
				foreach (Vector3 point in PointsAlong(start, end, m_iceRadius))
				{
					EventManager.RaiseOnEnemyBuff(point, m_iceRadius, ice);
				}
				break;

			case GROUND_POWER_TYPE.FIRE:
				BuffFireEffect burn = new BuffFireEffect();
				burn.m_duration = m_fireBurnDuration.GetModifier(PlayerData.m_fireBurnDurationLevel);
				burn.m_damagePerSecond = m_fireBurnDamage;
				GroundEffect trap = new GroundEffect();
				trap.points = PointsAlong(start, end, m_fireRadius);
				trap.buff = burn;
				trap.endTime = Time.time + m_fireTrapDuration.GetModifier(PlayerData.m_fireTrapDurationLevel);
				m_traps.Add(trap);
				break;

			case GROUND_POWER_TYPE.EARTH:
				int boulders = (int)m_earthBoulders.GetModifier(PlayerData.m_earthNumOfBouldersLevel);
				for (int i = 0; i < boulders; i++)
				{
					Vector3 point = Vector3.Lerp(start, end, (i + 0.5f) / boulders);
					EventManager.RaiseOnPlayerProjectileHit(point, m_earthRadius, m_earthDamage, DamageType.EARTH);
					GroundEffect boulder = new GroundEffect();
					boulder.cell = NearestCell(point);
					boulder.endTime = Time.time + m_earthDuration.GetModifier(PlayerData.m_earthDurationLevel);
					if (NavigationGrid.IsGridEmpty(boulder.cell, new Grid2(1, 1)))
					{
						NavigationGrid.OccupyGrid(boulder.cell, new Grid2(1, 1));
						m_boulders.Add(boulder);
					}
				}
				break;
		}

		EventManager.RaiseOnPlayerElementalFired(ammo, currentType);
	}

	private void Update()
	{
		if (ammo < m_baseAmmo[PlayerData.m_manaSizeLevel])
		{
			AddMana(m_recharge.GetModifier(PlayerData.m_manaRechargeLevel) * Time.deltaTime);
		}

		foreach (GroundEffect trap in m_traps.ToArray())
		{
			foreach (Vector3 point in trap.points)
			{
				EventManager.RaiseOnEnemyBuff(point, m_fireRadius, trap.buff);
			}
			if (Time.time >= trap.endTime)
			{
				m_traps.Remove(trap);
			}
		}

		foreach (GroundEffect boulder in m_boulders.ToArray())
		{
			if (Time.time >= boulder.endTime)
			{
				NavigationGrid.FreeGrid(boulder.cell, new Grid2(1, 1));
				m_boulders.Remove(boulder);
			}
		}
	}

	private void SetAmmo(float mana)
	{
		ammo = mana;
		EventManager.RaiseOnPlayerManaValue(ammo);
	}

	/// <summary>
	/// Points from start to end no further apart than step, both ends included.
	/// </summary>
	private static List<Vector3> PointsAlong(Vector3 start, Vector3 end, float step)
	{
		List<Vector3> points = new List<Vector3>();
		int count = Mathf.Max(1, Mathf.CeilToInt((end - start).magnitude / step));
		for (int i = 0; i <= count; i++)
		{
			points.Add(Vector3.Lerp(start, end, (float)i / count));
		}
		return points;
	}

	/// <summary>
	/// The grid cell whose locator is nearest the point.
	/// </summary>
	private static Grid2 NearestCell(Vector3 point)
	{
		Grid2 nearest = new Grid2(0, 0);
		for (int x = 0; x < NavigationGrid.m_grid_size.x; x++)
		{
			for (int y = 0; y < NavigationGrid.m_grid_size.y; y++)
			{
				if ((NavigationGrid.m_grid_locators[x, y] - point).sqrMagnitude < (NavigationGrid.m_grid_locators[nearest.x, nearest.y] - point).sqrMagnitude)
				{
					nearest = new Grid2(x, y);
				}
			}
		}
		return nearest;
	}

	private void OnEnemyDie(EnemyEntity enemy)
	{
		AddMana(enemy.m_mana);
	}

	private void OnDebugUnlimitedMana()
	{
		m_unlimited = !m_unlimited;
	}

	/// <summary>
	/// The console sends the power in use; the next of ice, fire and earth is taken.
	/// </summary>
	private void OnDebugChangeGroundWeapon(GROUND_POWER_TYPE current)
	{
		currentType = (GROUND_POWER_TYPE)(((int)current + 1) % (int)GROUND_POWER_TYPE.WIND);
		EventManager.RaiseOnDebugChangeGroundWeaponSuccess(currentType);
	}
}
