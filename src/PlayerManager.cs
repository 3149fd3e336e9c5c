using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The player's side of a battle: the wall, the three weapons and whether input reaches them.
/// </summary>
public class PlayerManager : MonoBehaviour
{
	public bool m_input_active;
	public bool m_is_invincible;

	public PlayerWall m_player_wall;
	public WeaponBallista m_weapon_ballista;
	public WeaponLightning m_weapon_lightning;
	public WeaponGround m_weapon_ground;

	/// <summary>
	/// Reads the player's wall and weapons from the &lt;player&gt; element of Player/Player.
	/// </summary>
	public void FromXML(XElement player)
	{
	}

	/// <summary>
	/// Applies the current upgrade levels to the wall and weapons (battle start).
	/// </summary>
	public void UpdatePlayer()
	{
	}

	/// <summary>
	/// Returns the player to its state before a battle (battle end).
	/// </summary>
	public void ResetPlayer()
	{
	}
}
