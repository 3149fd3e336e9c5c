/*
 * Fires when the elemental-changed event arrives while ACTIVE, immediately or after m_delay, and
 * on firing applies m_command to refill the ground weapon or the lightning ammo.
 */
using UnityEngine;

public class TutorialTriggerChangedElemental : TutorialTriggerBase
{
	public enum TutorialCommand
	{
		FILL_MANA,
		FILL_LIGHTNING,
		NONE
	}
			
	public TutorialCommand m_command;
	
	public TutorialTriggerChangedElemental()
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
		EventManager.OnElementalChanged += OnElementalChanged;
	}
	
	public override void OnDisable()
	{
		base.OnDisable();	
		EventManager.OnElementalChanged -= OnElementalChanged;
	}
	
	private void OnElementalChanged()
	{
		// Any elemental change qualifies; there is no filter on which elemental was chosen.
		if (m_state == State.ACTIVE)
		{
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


	protected override void RaiseEvent()
	{
		base.RaiseEvent();
		
		PlayerManager pm = FindObjectOfType(typeof(PlayerManager)) as PlayerManager;
		// NONE matches no case, so only the event is raised.
		switch (m_command)
		{
			case TutorialCommand.FILL_MANA:
				pm.m_weapon_ground.Fill();
				break;
				
			case TutorialCommand.FILL_LIGHTNING:
				pm.m_weapon_lightning.m_ammo = pm.m_weapon_lightning.m_base_ammo;
				break;
		}
		
	}

}
