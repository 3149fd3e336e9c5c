using UnityEngine;

/// <summary>
/// The wall the player defends; the battle is lost when its health runs out.
/// </summary>
public class PlayerWall : MonoBehaviour
{
	public int m_currentHealth;

	/// <summary>
	/// Brings the wall back to full health (revive).
	/// </summary>
	public void RestoreHealth()
	{
	}
}
