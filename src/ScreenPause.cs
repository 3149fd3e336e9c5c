/*
 * Freezes gameplay while the pause menu is up. Show sets Time.timeScale to 0, Update pauses any
 * playing music each frame, and ReturnToGame restores timeScale to 1 before going back. The paused
 * event is raised with true only when shown with Constants.gamePauseState, but with false on every
 * resume.
 */
using UnityEngine;

public class ScreenPause : MenuScreen
{
	//----------------------------------------------------------------------------------
	// Menu Methods
	//----------------------------------------------------------------------------------
	public override void Show(string param = null)
	{
		base.Show(param);
		
		Time.timeScale = 0.0f;
		
		if (param == Constants.gamePauseState)
		{
			EventManager.RaiseOnGamePaused(true);
		}
	}
	
	//----------------------------------------------------------------------------------
	// Update Methods
	//----------------------------------------------------------------------------------
	public void Update()
	{
		// Checked every frame, so any music that starts while this screen is shown is paused again
		// on the next frame.
		if (GameManager.instance.m_music.IsPlaying())
		{
			GameManager.instance.m_music.Pause();
		}
		
		base.Update();
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			m_menuManager.SetScreen("ScreenQuitGame", null, false);
		}
	}
	
	//----------------------------------------------------------------------------------
	// On Click Event
	//----------------------------------------------------------------------------------
	public override void OnClick(GameObject button)
	{
		base.OnClick(button);
		
		if (button.name == "ButtonResume")
		{
			ReturnToGame();
		}
		else if (button.name == "ButtonOptions")
		{
			m_menuManager.SetScreen("ScreenOptions", Constants.gamePauseState, false);
		}
		else if (button.name == "ButtonQuit")
		{
			m_menuManager.SetScreen("ScreenQuitGame", null, false);
		}
	}
	
	//----------------------------------------------------------------------------------
	// Return to Game Method
	//----------------------------------------------------------------------------------
	private void ReturnToGame()
	{
		// Time resumes before Back, which passes the pause parameter to the screen being returned
		// to.
		Time.timeScale = 1.0f;
		m_menuManager.Back(Constants.gamePauseState, false);
		
		EventManager.RaiseOnGamePaused(false);
	}
}
