using UnityEngine;

/// <summary>
/// The player's ballista: it shoots an arrow at the tapped point.
/// </summary>
public class WeaponBallista : MonoBehaviour
{
	/// <summary>
	/// Whether an arrow is ready.
	/// </summary>
	public bool canShoot
	{
		get { return false; }
	}

	public void HookProjectile(bool hook)
	{
	}

	public void ImmidiateReload()
	{
	}
}
