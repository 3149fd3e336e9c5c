/*
 * Runs the confirm-quit menu screen for leaving the application. Show makes only the
 * m_playHavenButtons group visible and resets the state to IDLE. From there, the Escape key or a
 * click on ButtonQuit moves to QUITTING, which disables every button collider. Update then
 * advances to INACTIVE once QUIT_DURATION has passed, and SetState calls Application.Quit.
 * ButtonResume returns through m_menuManager.Back, and ButtonMoreGames only raises an event.
 */
using UnityEngine;

public class ScreenQuitApplication : MenuScreen
{
	//------------------------------------------------------------------------
	// CONSTANTS
	//------------------------------------------------------------------------

	private const float QUIT_DURATION		= 0.1f;

	//------------------------------------------------------------------------
	// VARIABLES
	//------------------------------------------------------------------------
	
	private Transform		m_playHavenButtons;
	private Transform		m_normalButtons;
	private UIImageButton	m_quitButtonNormal;
	private UIImageButton	m_resumeButtonNormal;
	private UIImageButton	m_quitButtonPH;
	private UIImageButton	m_resumeButtonPH;
	private UIImageButton	m_moreGamesButtonPH;

	/// <summary>
	/// Seconds since the last SetState call; Update adds Time.deltaTime every frame, whatever the
	/// state.
	/// </summary>
	private float			m_timer;
	private State			m_state;
	
	//------------------------------------------------------------------------
	// PUBLIC METHODS
	//------------------------------------------------------------------------
	
	public override void Show(string param = null)
	{
		base.Show(param);
		// Only this group is shown; the regular group's buttons are cached in Awake but stay
		// hidden.
		m_playHavenButtons.gameObject.SetActive(true);
		m_normalButtons.gameObject.SetActive(false);
		
		SetState(State.IDLE);
	}
	
	//------------------------------------------------------------------------
	// INTERNAL METHODS
	//------------------------------------------------------------------------

	public override void Awake()
	{
		base.Awake();
		m_playHavenButtons	= UnityEx.FindChild(transform, "PlayhavenButtons", true);
		m_normalButtons		= UnityEx.FindChild(transform, "RegularButtons", true);
		m_quitButtonNormal	= UnityEx.FindChild(m_normalButtons, "ButtonQuit", true).GetComponent<UIImageButton>();
		m_resumeButtonNormal= UnityEx.FindChild(m_normalButtons, "ButtonResume", true).GetComponent<UIImageButton>();
		// Both groups use the same child names, so OnClick matches a button by name no matter
		// which group it came from.
		m_quitButtonPH		= UnityEx.FindChild(m_playHavenButtons, "ButtonQuit", true).GetComponent<UIImageButton>();
		m_resumeButtonPH	= UnityEx.FindChild(m_playHavenButtons, "ButtonResume", true).GetComponent<UIImageButton>();
		m_moreGamesButtonPH	= UnityEx.FindChild(m_playHavenButtons, "ButtonMoreGames", true).GetComponent<UIImageButton>();
	}

	/// <summary>
	/// m_timer is reset on every transition, so the QUITTING delay counts from the moment quitting
	/// began. Disabling the colliders in QUITTING stops further clicks from entering QUITTING again
	/// and restarting the delay.
	/// </summary>
	private void SetState(State state)
	{
		m_state = state;
		m_timer = 0f;
		switch (m_state)
		{
		case State.IDLE:
			m_quitButtonNormal.collider.enabled	= true;
			m_resumeButtonNormal.collider.enabled	= true;
			m_quitButtonPH.collider.enabled	= true;
			m_resumeButtonPH.collider.enabled	= true;
			m_moreGamesButtonPH.collider.enabled= true;
			break;
		case State.QUITTING:
			m_quitButtonNormal.collider.enabled	= false;
			m_resumeButtonNormal.collider.enabled	= false;
			m_quitButtonPH.collider.enabled	= false;
			m_resumeButtonPH.collider.enabled	= false;
			m_moreGamesButtonPH.collider.enabled= false;
			break;
		case State.INACTIVE:
			// Update has no INACTIVE case; reaching this state is what ends the application.
			Application.Quit();
			break;
		}
	}
	
	public override void Update()
	{
		base.Update();

		m_timer += Time.deltaTime;
		switch (m_state)
		{
		case State.IDLE:
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				SetState(State.QUITTING);
			}
			break;
			
		case State.QUITTING:
			// With frames of about 0.033 s, m_timer crosses 0.1 after three or four frames,
			// depending on float rounding.
			if (m_timer >= QUIT_DURATION)
			{
				SetState(State.INACTIVE);
			}
			break;
		}
	}

	public override void OnClick(GameObject button)
	{
		base.OnClick(button);

		// Escape and ButtonQuit share the same path through QUITTING and its delay.
		if (button.name == "ButtonQuit")
		{
			SetState(State.QUITTING);
		}
		else if (button.name == "ButtonResume")
		{
			m_menuManager.Back();
		}
		else if (button.name == "ButtonMoreGames")
		{
			EventManager.RaiseOnUIMenuMainMenuButtonMoreGames();
		}
	}
	
	//------------------------------------------------------------------------
	// STATE
	//------------------------------------------------------------------------

	private enum State
	{
		IDLE,
		QUITTING,
		INACTIVE,
	}
}
