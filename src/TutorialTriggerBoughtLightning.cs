/*
 * Reacts to the menu button named BuyLightningButton while ACTIVE: it plays the recharge sound,
 * fills the scene's lightning weapon, broadcasts that lightning was filled, and then fires at once
 * or after m_delay.
 */
using UnityEngine;

public class TutorialTriggerBoughtLightning : TutorialTriggerBase
{
	private const string SOUND_ID_LIGHTNING_RECHARGE = "LIGHTNING_RECHARGE";

	private WeaponLightning m_lightning;

	public TutorialTriggerBoughtLightning()
	{
	}

	public override void Awake() 
	{
		base.Awake();
	}
	
	public override void Start() 
	{
		base.Start();
	}

	//====================== Custom =================================

	public override void OnEnable()
	{
		base.OnEnable();
		EventManager.OnUIMenuButton += OnUIMenuButton;
	}
	
	public override void OnDisable()
	{
		base.OnDisable();	
		EventManager.OnUIMenuButton -= OnUIMenuButton;
	}
	private void OnUIMenuButton(MenuScreen screen, string buttonName)
	{
		// The sound, refill and broadcast happen at the click even when firing itself is delayed.
		if (buttonName == "BuyLightningButton" && m_state == State.ACTIVE)
		{
			SoundManager.PlaySound(GameManager.instance.audio, SOUND_ID_LIGHTNING_RECHARGE, false, false);

			WeaponLightning lightning = FindObjectOfType(typeof(WeaponLightning)) as WeaponLightning;
			lightning.Fill();
			EventManager.RaiseOnLightningFilled();
			
			if (m_delay > 0)
			{
				m_timer = 0;
				m_state = State.DELAY;
			} 
			else 
			{
				RaiseEvent();
				m_state = State.DONE;
			}
		}
	}
}
