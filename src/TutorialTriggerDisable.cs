using UnityEngine;

/// <summary>
/// Fires when tutorials are disabled.
/// </summary>
public class TutorialTriggerDisable : TutorialTriggerBase
{
	public TutorialTriggerDisable()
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
		EventManager.OnDisableTutorials += OnDisableTutorials;
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		EventManager.OnDisableTutorials -= OnDisableTutorials;
	}
	
	/// <summary>
	/// With no delay this path fires at once and sets DONE, so it fires once until the next reset.
	/// </summary>
	private void OnDisableTutorials()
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
				RaiseEvent();
				m_state = State.DONE;
			}
		}
	}
}
