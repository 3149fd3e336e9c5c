using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The player's lightning: held or dragged on the field, it strikes under the finger while its ammo
/// lasts. The ammo is kept in PlayerData.m_lightningAmmo and recharges over real time.
/// </summary>
public class WeaponLightning : MonoBehaviour
{
	public float m_ammo;
	public float m_base_ammo;

	/// <summary>
	/// Minutes it takes to recharge 100 ammo.
	/// </summary>
	public float m_recharge_duration;

	/// <summary>
	/// Ammo spent per second of strike, damage per second and the radius struck.
	/// </summary>
	private float m_drain;
	private float m_damage;
	private float m_radius;

	private bool m_firing;
	private Vector3 m_point;
	private float m_fireStartTime;
	private float m_fireStartAmmo;
	private float m_lastRealTime;

	/// <summary>
	/// Reads &lt;lightning ammo="100" drain="25" damage="30" radius="3" recharge_duration="30"/&gt;.
	/// </summary>
	public void FromXML(XElement lightning)
	{
		m_base_ammo = XMLHelper.GetAttributeFloat(lightning, "ammo", 100f);
		m_drain = XMLHelper.GetAttributeFloat(lightning, "drain", 25f);
		m_damage = XMLHelper.GetAttributeFloat(lightning, "damage", 30f);
		m_radius = XMLHelper.GetAttributeFloat(lightning, "radius", 3f);
		m_recharge_duration = XMLHelper.GetAttributeFloat(lightning, "recharge_duration", 30f);
		m_ammo = Mathf.Min(PlayerData.m_lightningAmmo, m_base_ammo);
		m_lastRealTime = Time.realtimeSinceStartup;
	}

	public void Fill()
	{
		m_ammo = m_base_ammo;
	}

	public bool IsFull()
	{
		return m_ammo >= m_base_ammo;
	}

	/// <summary>
	/// Strikes at the point from now on (a later call moves the strike), while the ammo lasts.
	/// </summary>
	public void Fire(Vector3 point)
	{
		m_point = point;
		if (!m_firing && m_ammo > 0f)
		{
			m_firing = true;
			m_fireStartTime = Time.time;
			m_fireStartAmmo = m_ammo;
		}
	}

	public void StopFire()
	{
		if (m_firing)
		{
			m_firing = false;
			EventManager.RaiseOnLightningUsed(m_fireStartAmmo - m_ammo, Time.time - m_fireStartTime);
		}
	}

	private void Update()
	{
		// The recharge runs on real time, in battle or not.
		float realDelta = Time.realtimeSinceStartup - m_lastRealTime;
		m_lastRealTime = Time.realtimeSinceStartup;
		if (!m_firing && m_ammo < m_base_ammo && m_recharge_duration > 0f)
		{
			m_ammo = Mathf.Min(m_base_ammo, m_ammo + realDelta * 100f / (m_recharge_duration * 60f));
			if (IsFull())
			{
				EventManager.RaiseOnLightningBarFull(m_ammo);
			}
		}

		if (m_firing)
		{
			float ammo = Mathf.Min(m_ammo, m_drain * Time.deltaTime);
			m_ammo -= ammo;
			EventManager.RaiseOnPlayerProjectileHit(m_point, m_radius, m_damage * Time.deltaTime, DamageType.LIGHTNING);
			if (m_ammo <= 0f)
			{
				StopFire();
			}
		}

		// The profile keeps the ammo of every frame, whoever set it (triggers refill m_ammo directly).
		PlayerData.m_lightningAmmo = m_ammo;
	}
}
