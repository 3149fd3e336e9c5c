using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The wall the player defends; the battle is lost when its health runs out. A shield pickup keeps
/// damage off it for a while.
/// </summary>
public class PlayerWall : MonoBehaviour
{
	public int m_currentHealth;

	/// <summary>
	/// Full health per wall upgrade level.
	/// </summary>
	private PermanentUpgradesProperties.UpgradeProperty m_health;

	private float m_shieldEndTime;
	private bool m_shielded;
	private bool m_godMode;

	/// <summary>
	/// Reads &lt;wall health="100,150,..."/&gt;, one full health per wall level.
	/// </summary>
	public void FromXML(XElement wall)
	{
		m_health = new PermanentUpgradesProperties.UpgradeProperty(XMLHelper.GetAttributeString(wall, "health", "100"));
		RestoreHealth();
	}

	private void OnEnable()
	{
		EventManager.OnPlayerTakeDamage += OnPlayerTakeDamage;
		EventManager.OnDebugGodMode += OnDebugGodMode;
	}

	private void OnDisable()
	{
		EventManager.OnPlayerTakeDamage -= OnPlayerTakeDamage;
		EventManager.OnDebugGodMode -= OnDebugGodMode;
	}

	private void Update()
	{
		if (m_shielded && Time.time >= m_shieldEndTime)
		{
			RemoveShield();
		}
	}

	/// <summary>
	/// Brings the wall back to full health (revive, battle start).
	/// </summary>
	public void RestoreHealth()
	{
		m_currentHealth = (int)m_health.GetModifier(PlayerData.m_wallHealthLevel);
	}

	public void Heal(int amount)
	{
		m_currentHealth = Mathf.Min(m_currentHealth + amount, (int)m_health.GetModifier(PlayerData.m_wallHealthLevel));
	}

	/// <summary>
	/// Keeps damage off the wall for this many seconds.
	/// </summary>
	public void Shield(float seconds)
	{
		m_shielded = true;
		m_shieldEndTime = Time.time + seconds;
	}

	public void RemoveShield()
	{
		if (m_shielded)
		{
			m_shielded = false;
			EventManager.RaiseOnGUIHideOSF("OSFPickupShield");
		}
	}

	private void OnPlayerTakeDamage(int damage)
	{
		// A wall already down takes no more damage until it is restored.
		if (m_currentHealth <= 0)
		{
			return;
		}
		if (m_shielded)
		{
			EventManager.RaiseOnGUISignalOSF("OSFPickupShield");
			return;
		}
		if (m_godMode || GetComponent<PlayerManager>().m_is_invincible)
		{
			return;
		}

		m_currentHealth -= damage;
		EventManager.RaiseOnPlayerTookDamage(this);
		if (m_currentHealth <= 0)
		{
			EventManager.RaiseOnPlayerDied();
		}
	}

	private void OnDebugGodMode()
	{
		m_godMode = !m_godMode;
	}
}
