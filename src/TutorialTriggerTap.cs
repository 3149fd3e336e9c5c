/*
 * Fires on the one-vector input event while ACTIVE, at once or after m_delay, and then stays DONE
 * until reset.
 */
using UnityEngine;

public class TutorialTriggerTap : TutorialTriggerBase
{
	public TutorialTriggerTap()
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
		EventManager.OnInputOneVector += OnInputOneVector;
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		EventManager.OnInputOneVector -= OnInputOneVector;
	}
	
	/// <summary>
	/// The position is not used; any such input qualifies.
	/// </summary>
	private void OnInputOneVector(Vector3 pos)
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
