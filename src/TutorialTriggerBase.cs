/*
 * Provides the shared state machine for tutorial triggers. Activate moves INITIAL to ACTIVE, and a
 * subclass handler then either fires at once or enters DELAY, where Update counts real time until
 * m_delay has passed, raises OnTriggerFired and sets DONE. A global reset event runs Reset then
 * Activate to re-arm the trigger. A game-pause event parks the state in PAUSED and restores it
 * afterwards. Subclasses call the base OnEnable and OnDisable to keep these subscriptions.
 */
using UnityEngine;

public class TutorialTriggerBase : MonoBehaviour
{
	public delegate void TriggerFiredEventHandler(TutorialTriggerBase trigger);
	
	protected enum State
	{
		INITIAL,
		ACTIVE,
		DELAY,
		PAUSED,
		DONE
	}

	protected State m_state; // current active state
	
	/// <summary>
	/// Seconds of real time between the condition being met and firing; subclass handlers fire
	/// immediately when this is zero or less.
	/// </summary>
	public float m_delay;
	
	private float m_lastUpdate;
	private float m_dt;
	
	protected float m_timer;
	
	private State m_prePauseState;
	
	public virtual void Awake() {}
		
	public virtual void Start() {}
	
	public virtual void OnApplicationPause(bool pause)
	{
		if (!pause) {
			// Restarting the clock on resume keeps time spent in the background out of the next
			// frame's delta, so a pending DELAY is not completed in one jump.
			m_lastUpdate = Time.realtimeSinceStartup;
		}
	}

	public virtual void Reset()
	{
		m_state = State.INITIAL;
		m_timer = 0;
	}
	
	public event TutorialTriggerBase.TriggerFiredEventHandler OnTriggerFired;
	
	public virtual void OnEnable()
	{
		EventManager.OnResetTutorialTriggers += OnResetTutorialTriggers;
		EventManager.OnGamePaused += OnGamePaused;
	}
	
	public virtual void OnDisable()
	{
		EventManager.OnResetTutorialTriggers -= OnResetTutorialTriggers;
		EventManager.OnGamePaused -= OnGamePaused;
	}

	public virtual void Update()
	{
		// Uses unscaled real time, so the delay runs even when Time.timeScale is zero. Example:
		// with m_delay 2 and 0.5 s frames, m_timer reads 0.5, 1.0, 1.5, 2.0 and fires on the
		// fourth update.
		m_dt = Time.realtimeSinceStartup - m_lastUpdate;
		m_lastUpdate = Time.realtimeSinceStartup;
		
		if (m_state == State.DELAY)
		{
			m_timer += m_dt;
			if (m_timer >= m_delay) {
				RaiseEvent();
				m_state = State.DONE;
			}
		}

	}
	
	public virtual void Activate()
	{
		// Only an INITIAL trigger can activate, so a DONE trigger needs Reset first.
		if (m_state == State.INITIAL)
		{
			m_state = State.ACTIVE;
			m_timer = 0;
			m_dt = 0;
			m_lastUpdate = Time.realtimeSinceStartup;
		}
	}

	public virtual void Deactivate()
	{
		m_state = State.DONE;
	}
	
	protected virtual void RaiseEvent()
	{
		if (OnTriggerFired != null)
			OnTriggerFired(this);		
	}
	
	private void OnResetTutorialTriggers()
	{
		// Reset must come before Activate, because Activate does nothing unless the state is
		// INITIAL.
		Reset();
		Activate();
	}

	private void OnGamePaused(bool pause)
	{
		if (pause) {
			m_prePauseState = m_state;
			m_state = State.PAUSED;
		} else {
			// Restarting the clock drops the paused interval from the next delta, so a delay
			// resumes where it stopped.
			m_lastUpdate = Time.realtimeSinceStartup;
			m_state = m_prePauseState;
		}
	}
}
