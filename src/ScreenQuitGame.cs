/*
 * Handles the in-battle quit screen. Show looks up the current BattleManager and shows the
 * m_playHavenButtons group. Escape or ButtonQuit aborts that battle and enters the main menu
 * scene, while ButtonResume goes back one menu.
 */
using UnityEngine;

public class ScreenQuitGame : MenuScreen
{
	private BattleManager	m_session;

	private Transform		m_playHavenButtons;
	private Transform		m_normalButtons;

	public override void Awake()
	{
		base.Awake();
		m_playHavenButtons	= UnityEx.FindChild(transform, "PlayhavenButtons", true);
		m_normalButtons		= UnityEx.FindChild(transform, "RegularButtons", true);
	}

	public override void Show(string param = null)
	{
		base.Show(param);

		// m_session is assigned only here, so Update and OnClick depend on Show having found a
		// BattleManager; FindObjectOfType returns null when none exists.
		m_session = FindObjectOfType (typeof(BattleManager)) as BattleManager;
		m_playHavenButtons.gameObject.SetActive(true);
		m_normalButtons.gameObject.SetActive(false);
	}

	private void Update()
	{
		base.Update();
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			m_session.AbortBattle();
			GameManager.instance.EnterMenuScene("ScreenMainMenu");
		}
	}
	
	public override void OnClick(GameObject button)
	{
		base.OnClick(button);

		if (button.name == "ButtonQuit")
		{
			m_session.AbortBattle();
			GameManager.instance.EnterMenuScene("ScreenMainMenu");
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

}
