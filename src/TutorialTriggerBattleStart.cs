/*
 * Fires a tutorial step when a battle starts whose index matches m_battleIndex, immediately or
 * after m_delay, and on firing can refill the ground weapon or the lightning ammo according to
 * m_command.
 */
using UnityEngine;

public class TutorialTriggerBattleStart : TutorialTriggerBase
{
	public enum TutorialCommand
	{
		FILL_MANA,
		FILL_LIGHTNING,
		NONE
	}
	
	public int m_battleIndex;

	public TutorialCommand m_command;

	
	public TutorialTriggerBattleStart()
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

	public override void OnEnable()
	{
		base.OnEnable();
		EventManager.OnBattleStarted += OnBattleStarted;
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		EventManager.OnBattleStarted -= OnBattleStarted;
	}
	
	private void OnBattleStarted(BattleManager battle)
	{
		// Only reacts while ACTIVE, so the same battle starting again after DONE is ignored until
		// a reset.
		if (m_state == State.ACTIVE && battle.m_currentBattle == m_battleIndex)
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
		
		// The PlayerManager is looked up on each firing rather than cached.
		PlayerManager pm = FindObjectOfType(typeof(PlayerManager)) as PlayerManager;
		switch (m_command)
		{
			case TutorialCommand.FILL_MANA:
				pm.m_weapon_ground.Fill();
				break;
				
			case TutorialCommand.FILL_LIGHTNING:
				// Lightning is refilled by copying its base ammo into its current ammo.
				pm.m_weapon_lightning.m_ammo = pm.m_weapon_lightning.m_base_ammo;
				break;
		}
	}
}
