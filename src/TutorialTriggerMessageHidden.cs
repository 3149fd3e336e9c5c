/*
 * Fires when the tutorial message assigned in m_message is hidden while ACTIVE.
 */
using UnityEngine;

public class TutorialTriggerMessageHidden : TutorialTriggerBase
{
	public TutorialMessage m_message;

	public TutorialTriggerMessageHidden()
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
		EventManager.OnTutorialMessageHidden += OnMessageHidden;
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		EventManager.OnTutorialMessageHidden -= OnMessageHidden;
	}
	private void OnMessageHidden(TutorialMessage message)
	{
		// With m_message null nothing matches, so the trigger never fires.
		if (m_state == State.ACTIVE && m_message != null && m_message == message)
		{
			if (m_delay > 0)
			{
				m_timer = 0;
				m_state = State.DELAY;
			} else {
				// This path leaves the state ACTIVE, so another hide of the same message fires
				// again; only the delayed path ends in DONE through Update.
				RaiseEvent();
			}
		}
	}
}
