using UnityEngine;

/// <summary>
/// The player's lightning: it strikes under the finger while its ammo lasts.
/// </summary>
public class WeaponLightning : MonoBehaviour
{
	public float m_ammo;
	public float m_base_ammo;

	/// <summary>
	/// Minutes it takes to recharge 100 ammo.
	/// </summary>
	public float m_recharge_duration;

	public void Fill()
	{
	}

	public bool IsFull()
	{
		return false;
	}

	public void StopFire()
	{
	}
}
