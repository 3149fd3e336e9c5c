/*
 * Fires when a wave ends in the battle at m_battleIndex, or in any battle when m_battleIndex is 0,
 * at once or after m_delay. On firing it applies m_command and then spawns m_nextWaveId if set.
 */
using UnityEngine;

public class TutorialTriggerWaveOver : TutorialTriggerBase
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

	public string m_nextWaveId;

	private BattleManager m_battle;

	public TutorialTriggerWaveOver()
	{
	}

	public override void Awake() 
	{
		base.Awake();

		// Cached once here; the wave-end handler compares this instance's current battle.
		m_battle = FindObjectOfType(typeof(BattleManager)) as BattleManager;

	}
	
	public override void Start() 
	{
		base.Start();
	}

	// ====================== Custom ========================

	public override void OnEnable()
	{
		base.OnEnable();
		EventManager.OnWaveEnded += OnWaveEnded;
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		EventManager.OnWaveEnded -= OnWaveEnded;
	}

	private void OnWaveEnded(string id)
	{
		// Index 0 acts as a wildcard: with 0 every battle qualifies, with 2 only battle 2 does.
		if (m_state == State.ACTIVE && (m_battle.m_currentBattle == m_battleIndex || m_battleIndex == 0))
		{
			if (m_delay > 0)
			{
				m_timer = 0;
				m_state = State.DELAY;
			} 
			else 
			{
				// This path leaves the state ACTIVE, so the next qualifying wave end fires again.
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
		// The spawn runs for every command, including NONE, and only after listeners and the
		// refill have run.
		if (m_nextWaveId != null && m_nextWaveId != string.Empty)
		{
			BattleManager mgr = (FindObjectOfType(typeof(BattleManager)) as BattleManager);
			mgr.m_spawner.SpawnWaveByID(m_nextWaveId);
		}
	}
}
