/*
 * Fires when the tutorial-message-shown event arrives while ACTIVE, either at once or after
 * m_delay.
 */
using UnityEngine;

public class TutorialTriggerMessageShown : TutorialTriggerBase
{
	public TutorialMessage m_message;
	
	public TutorialTriggerMessageShown()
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
		EventManager.OnTutorialMessageShown += OnMessageShown;
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		EventManager.OnTutorialMessageShown -= OnMessageShown;
	}
	private void OnMessageShown(TutorialMessage message)
	{
		if (m_state == State.ACTIVE)
		{
			if (m_delay > 0)
			{
				m_timer = 0;
				m_state = State.DELAY;
			} else {
				// State stays ACTIVE here, so each further shown message fires again until a
				// delayed firing or Deactivate sets DONE.
				RaiseEvent();
			}
		}
	}
}
