using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The player's side of a battle: the wall, the three weapons and whether input reaches them. A tap
/// on the field shoots the ballista, a swipe casts the elemental power, a long press or drag strikes
/// lightning until the finger lifts. It also takes the health, mana and shield pickups.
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
	/// Reads the player's wall and weapons from the &lt;player&gt; element of Player/Player:
	/// &lt;wall/&gt;, &lt;ballista/&gt;, &lt;lightning/&gt; and &lt;elementals/&gt;.
	/// </summary>
	public void FromXML(XElement player)
	{
		m_player_wall = gameObject.AddComponent<PlayerWall>();
		m_player_wall.FromXML(XMLHelper.GetElement("wall", player));
		m_weapon_ballista = gameObject.AddComponent<WeaponBallista>();
		m_weapon_ballista.FromXML(XMLHelper.GetElement("ballista", player));
		m_weapon_lightning = gameObject.AddComponent<WeaponLightning>();
		m_weapon_lightning.FromXML(XMLHelper.GetElement("lightning", player));
		m_weapon_ground = gameObject.AddComponent<WeaponGround>();
		m_weapon_ground.FromXML(XMLHelper.GetElement("elementals", player));
	}

	private void OnEnable()
	{
		EventManager.OnInputOneVector += OnInputOneVector;
		EventManager.OnInputTwoVector += OnInputTwoVector;
		EventManager.OnInputThreeVector += OnInputThreeVector;
		EventManager.OnInputVoid += OnInputVoid;
		EventManager.OnEnemyPickup += OnEnemyPickup;
	}

	private void OnDisable()
	{
		EventManager.OnInputOneVector -= OnInputOneVector;
		EventManager.OnInputTwoVector -= OnInputTwoVector;
		EventManager.OnInputThreeVector -= OnInputThreeVector;
		EventManager.OnInputVoid -= OnInputVoid;
		EventManager.OnEnemyPickup -= OnEnemyPickup;
	}

	/// <summary>
	/// Applies the current upgrade levels to the wall and weapons (battle start).
	/// </summary>
	public void UpdatePlayer()
	{
		m_player_wall.RestoreHealth();
		m_weapon_ground.ResetWeapon();
	}

	/// <summary>
	/// Returns the player to its state before a battle (battle end).
	/// </summary>
	public void ResetPlayer()
	{
		m_weapon_lightning.StopFire();
		m_weapon_ground.ClearField();
		m_player_wall.RemoveShield();
	}

	private void OnInputOneVector(Vector3 point)
	{
		if (m_input_active)
		{
			m_weapon_ballista.Fire(point);
		}
	}

	private void OnInputTwoVector(Vector3 start, Vector3 end)
	{
		if (m_input_active)
		{
			m_weapon_ground.Cast(start, end);
		}
	}

	private void OnInputThreeVector(Vector3 point)
	{
		if (m_input_active)
		{
			m_weapon_lightning.Fire(point);
		}
	}

	private void OnInputVoid()
	{
		m_weapon_lightning.StopFire();
	}

	/// <summary>
	/// Gold is paid by BattleManager; every pickup shows its effect.
	/// </summary>
	private void OnEnemyPickup(string pickup)
	{
		switch (pickup)
		{
			case "gold":
				EventManager.RaiseOnGUIShowOSF("OSFPickupGold");
				break;
			case "health":
				m_player_wall.Heal((int)PropertiesManager.m_permanent.GetProperty("pickup_health").GetModifier(PlayerData.m_pickupHealthLevel));
				EventManager.RaiseOnGUIShowOSF("OSFPickupHealth");
				break;
			case "mana":
				m_weapon_ground.AddMana(PropertiesManager.m_permanent.GetProperty("pickup_mana").GetModifier(PlayerData.m_pickupManaLevel));
				EventManager.RaiseOnGUIShowOSF("OSFPickupMana");
				break;
			case "shield":
				m_player_wall.Shield(PropertiesManager.m_permanent.GetProperty("pickup_shield").GetModifier(PlayerData.m_pickupShieldLevel));
				EventManager.RaiseOnGUIShowOSF("OSFPickupShield");
				break;
		}
	}
}
