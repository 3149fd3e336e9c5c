/*
 * Fires when the tutorial OK event arrives while ACTIVE, at once or after m_delay, then refills a
 * weapon according to m_command.
 */
using UnityEngine;

public class TutorialTriggerFrameClosed : TutorialTriggerBase
{
	public enum TutorialCommand
	{
		FILL_MANA,
		FILL_LIGHTNING,
		NONE
	}

	public TutorialCommand m_command;

	public TutorialTriggerFrameClosed()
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
		EventManager.OnTutorialOkPressed += OnTutorialOkPressed;
	}

	public override void OnDisable()
	{
		base.OnDisable();
		EventManager.OnTutorialOkPressed -= OnTutorialOkPressed ;
	}

	private void OnTutorialOkPressed()
	{
		if (m_state == State.ACTIVE) {
			if (m_delay > 0) {
				m_timer = 0;
				m_state = State.DELAY;
			} else {
				RaiseEvent ();
				m_state = State.DONE;
			}
		}
	}

	protected override void RaiseEvent()
	{
		// Listeners run before the refill, so they see weapon levels from before the command.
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
