using UnityEngine;

/// <summary>
/// The player's elemental ground power (PlayerManager.m_weapon_ground): ice, fire or earth cast on
/// the battlefield for mana.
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
	/// Fills the mana up.
	/// </summary>
	public void Fill()
	{
	}
}
