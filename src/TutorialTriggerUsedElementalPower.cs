/*
 * Fires on the two-vector input event while ACTIVE, at once or after m_delay, then applies
 * m_command. Besides refilling the ground weapon or lightning ammo, the command here can spawn the
 * wave named in m_nextWaveId through the BattleManager's spawner.
 */
using UnityEngine;

public class TutorialTriggerUsedElementalPower : TutorialTriggerBase
{
	public enum TutorialCommand
	{
		FILL_MANA,
		FILL_LIGHTNING,
		NONE,
		SPAWN_WAVE
	}
	
	public int m_battleIndex;
	public string m_nextWaveId; /// only relevant when command is SPAWN_WAVE
	public TutorialCommand m_command;
		
	public TutorialTriggerUsedElementalPower()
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
		EventManager.OnInputTwoVector += OnInputTwoVector;
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		EventManager.OnInputTwoVector -= OnInputTwoVector;
	}

	private void OnInputTwoVector(Vector3 start, Vector3 end)
	{
		if (m_state == State.ACTIVE)
		{
			if (m_delay > 0)
			{
				m_timer = 0;
				m_state = State.DELAY;
			} 
			else 
			{
				// Immediate firing leaves the state ACTIVE, so each later two-vector input fires
				// and runs the command again; only the delayed path ends in DONE.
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

			case TutorialCommand.SPAWN_WAVE:
				// A null or empty id skips spawning, so SPAWN_WAVE with no id acts like NONE.
				if (m_nextWaveId != null  && m_nextWaveId != string.Empty)
				{
					// Found on each firing rather than cached.
					BattleManager mgr = (FindObjectOfType(typeof(BattleManager)) as BattleManager);
					mgr.m_spawner.SpawnWaveByID(m_nextWaveId);
				}
				break;

		}
	}
}
