using UnityEngine;

/// <summary>
/// Fires on player death.
/// </summary>
public class TutorialTriggerLeftGame : TutorialTriggerBase
{
	public TutorialTriggerLeftGame()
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
		EventManager.OnPlayerDied += OnPlayerDied;
	}

	public override void OnDisable()
	{
		base.OnDisable();
		EventManager.OnPlayerDied -= OnPlayerDied;
	}

	public int m_battleIndex;
	/// <summary>
	/// With no delay this path fires at once and sets DONE, so it fires once until the next reset.
	/// </summary>
	private void OnPlayerDied()
	{
		if (m_state == State.ACTIVE) {
			if (m_delay > 0) {
				m_timer = 0;
				m_state = State.DELAY;
			} else {
				RaiseEvent();
				m_state = State.DONE;
			}
		}
	}
}
