/*
 * Fires at battle start when PlayerData.m_playerLevel equals m_requiredLevel, at once or after
 * m_delay, and on firing refills the ground weapon or lightning ammo per m_command.
 */
using UnityEngine;

public class TutorialTriggerReachedLevel : TutorialTriggerBase
{
	public enum TutorialCommand
	{
		FILL_MANA,
		FILL_LIGHTNING,
		NONE
	}
	
	public TutorialCommand m_command;
	
	public int m_requiredLevel;
	
	public TutorialTriggerReachedLevel()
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
		EventManager.OnBattleStarted += OnBattleStarted;
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		EventManager.OnBattleStarted -= OnBattleStarted;
	}
	
	private void OnBattleStarted(BattleManager battle)
	{
		// Equality, not at-least: with m_requiredLevel 3, a battle started at level 4 does not
		// fire, so a battle must begin while the level is exactly the required one.
		if (m_state == State.ACTIVE && PlayerData.m_playerLevel == m_requiredLevel)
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
		
		// Looked up on each firing; the command then acts on this manager's weapons.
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
