/*
 * Fires on the three-vector input event while ACTIVE, at once or after m_delay, and then stays
 * DONE until reset; it runs no extra command.
 */
using UnityEngine;

public class TutorialTriggerUsedLightning : TutorialTriggerBase
{
	public TutorialTriggerUsedLightning()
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
		EventManager.OnInputThreeVector += OnInputThreeVector;
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		EventManager.OnInputThreeVector -= OnInputThreeVector;
	}
	
	/// <summary>
	/// The point is not used; only the state is checked.
	/// </summary>
	private void OnInputThreeVector(Vector3 point)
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
