/*
 * Fires when the wave whose id equals m_waveId starts while ACTIVE, at once or after m_delay, then
 * refills a weapon according to m_command.
 */
using UnityEngine;

public class TutorialTriggerWaveStart : TutorialTriggerBase
{
	public enum TutorialCommand
	{
		FILL_MANA,
		FILL_LIGHTNING,
		NONE
	}
	
	public int m_battleIndex;
	
	public string m_waveId;
	
	public TutorialCommand m_command;

	public TutorialTriggerWaveStart()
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
		EventManager.OnWaveStarted += OnWaveStarted;
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		EventManager.OnWaveStarted -= OnWaveStarted;
	}
	
	private void OnWaveStarted(string id)
	{
		// Plain string equality, so the id must match exactly, including case.
		if (m_state == State.ACTIVE && m_waveId == id)
		{
			if (m_delay > 0)
			{
				m_timer = 0;
				m_state = State.DELAY;
			} else {
				// State stays ACTIVE here, so the same wave id starting again fires again; only
				// the delayed path ends in DONE.
				RaiseEvent();
			}
		}
	}


	protected override void RaiseEvent()
	{
		base.RaiseEvent();

		PlayerManager pm = FindObjectOfType(typeof(PlayerManager)) as PlayerManager;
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
