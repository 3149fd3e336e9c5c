/*
 * Flashes a vignette when the player takes damage. The event handler calls Show, which activates
 * the object through the base class and fades the Vignette component from 1 to 0 over 0.3 seconds.
 */
using UnityEngine;

public class DamageOSF: BaseOSF 
{
	//Fade to start
	public const float ALPHA_START = 1f;
	public const float ALPHA_END = 0f;
	public const float ALPHA_TIME = 0.3f;
	public const EasingType ALPHA_EASING = EasingType.LINEAR;
	
	public DamageOSF()
	{
		m_osf_id = "damage_osf";	
	}
	
	public override void OnEnable ()
	{
		base.OnEnable ();
		// Removed again in OnDisable, so only an enabled overlay reacts.
		EventManager.OnPlayerTookDamage += HandlePlayerTookDamage;
	}
	
	public override void OnDisable ()
	{
		base.OnDisable ();
		EventManager.OnPlayerTookDamage -= HandlePlayerTookDamage;
	}
	
	public void HandlePlayerTookDamage (PlayerWall wall)
	{
		Show();
	}
	
	public override void Show ()
	{
		base.Show ();
		
		//Begin the effect to fade out
		if (m_osf_components != null && m_osf_components.ContainsKey("Vignette"))
		{
			m_osf_components["Vignette"].Fade(ALPHA_START, ALPHA_END, ALPHA_TIME, 0, ALPHA_EASING, 1, false, false);
		}
	}
}
