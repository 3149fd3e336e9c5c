using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The player's ballista: it shoots an arrow at the tapped point. The arrow lands after its flight
/// time and hurts every enemy within its radius; some arrows are critical and hurt more. Reload time,
/// arrow speed, radius and critical chance follow the ballista's upgrade levels.
/// </summary>
public class WeaponBallista : MonoBehaviour
{
	/// <summary>
	/// Where the ballista stands: the middle of the wall.
	/// </summary>
	private static readonly Vector3 POSITION = Vector3.zero;

	private float m_damage;
	private float m_criticalDamage;
	private PermanentUpgradesProperties.UpgradeProperty m_reload;
	private PermanentUpgradesProperties.UpgradeProperty m_arrowSpeed;
	private PermanentUpgradesProperties.UpgradeProperty m_radius;
	private PermanentUpgradesProperties.UpgradeProperty m_critical;

	private bool m_hooked;
	private float m_reloadEndTime;

	/// <summary>
	/// An arrow in flight: where it lands, when, and whether it is critical.
	/// </summary>
	private class Arrow
	{
		public Vector3 point;
		public float time;
		public bool critical;
	}

	private List<Arrow> m_arrows = new List<Arrow>();

	/// <summary>
	/// Whether an arrow is ready.
	/// </summary>
	public bool canShoot
	{
		get { return m_hooked && Time.time >= m_reloadEndTime; }
	}

	/// <summary>
	/// Reads &lt;ballista damage="10" critical_damage="2" reload="1,..." arrow_speed="30,..."
	/// radius="2.5,..." critical="0.05,..."/&gt;; the lists hold one value per upgrade level.
	/// </summary>
	public void FromXML(XElement ballista)
	{
		m_damage = XMLHelper.GetAttributeFloat(ballista, "damage", 10f);
		m_criticalDamage = XMLHelper.GetAttributeFloat(ballista, "critical_damage", 2f);
		m_reload = new PermanentUpgradesProperties.UpgradeProperty(XMLHelper.GetAttributeString(ballista, "reload", "1"));
		m_arrowSpeed = new PermanentUpgradesProperties.UpgradeProperty(XMLHelper.GetAttributeString(ballista, "arrow_speed", "30"));
		m_radius = new PermanentUpgradesProperties.UpgradeProperty(XMLHelper.GetAttributeString(ballista, "radius", "2.5"));
		m_critical = new PermanentUpgradesProperties.UpgradeProperty(XMLHelper.GetAttributeString(ballista, "critical", "0"));
	}

	public void HookProjectile(bool hook)
	{
		m_hooked = hook;
		m_arrows.Clear();
	}

	public void ImmidiateReload()
	{
		m_reloadEndTime = Time.time;
	}

	/// <summary>
	/// Shoots an arrow at the point on the field when the ballista can shoot.
	/// </summary>
	public void Fire(Vector3 point)
	{
		if (!canShoot)
		{
			return;
		}
		m_reloadEndTime = Time.time + m_reload.GetModifier(PlayerData.m_ballistaRateOfFireLevel);
		Arrow arrow = new Arrow();
		arrow.point = point;
		arrow.time = Time.time + (point - POSITION).magnitude / m_arrowSpeed.GetModifier(PlayerData.m_ballistaArrowSpeedLevel);
		arrow.critical = Random.value < m_critical.GetModifier(PlayerData.m_ballistaCriticalLevel);
		m_arrows.Add(arrow);
	}

	private void Update()
	{
		foreach (Arrow arrow in m_arrows.ToArray())
		{
			if (Time.time >= arrow.time)
			{
				m_arrows.Remove(arrow);
				EventManager.RaiseOnPlayerProjectileHit(arrow.point, m_radius.GetModifier(PlayerData.m_ballistaArrowRadiusLevel),
				                                        arrow.critical ? m_damage * m_criticalDamage : m_damage,
				                                        arrow.critical ? DamageType.ARROW_CRITICAL : DamageType.ARROW);
			}
		}
	}
}
