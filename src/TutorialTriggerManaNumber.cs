/*
 * Fires once the reported player mana reaches m_manaValue during the battle at m_battleIndex,
 * either at once or after m_delay.
 */
using UnityEngine;

public class TutorialTriggerManaNumber : TutorialTriggerBase
{
	public int m_battleIndex;
	private BattleManager m_battle;
	
	public float m_manaValue = 1;

	public TutorialTriggerManaNumber()
	{
	}

	public override void Awake() 
	{
		base.Awake();

		// Cached once here; the battle-index check in the mana handler reads this instance.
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
		EventManager.OnPlayerManaValue += HandlePlayerMana;
	}

	public override void OnDisable()
	{
		base.OnDisable();
		EventManager.OnPlayerManaValue -= HandlePlayerMana;
	}

	private void HandlePlayerMana(float mana)
	{
		// Uses >=, so with the default m_manaValue of 1 a report of 1.0 qualifies and 0.9 does
		// not.
		if (m_state == State.ACTIVE && mana >= m_manaValue && m_battleIndex == m_battle.m_currentBattle) {
			if (m_delay > 0) {
				m_timer = 0;
				m_state = State.DELAY;
			} else {
				RaiseEvent ();
				m_state = State.DONE;
			}
		}
	}
}
