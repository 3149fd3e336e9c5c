using UnityEngine;

public class ScreenCredits : MenuScreen
{
	public override void Show(string param = null)
	{
		base.Show(param);
	}

	void Update()
	{
		base.Update();

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape and ButtonBack both return to the pause state, so the device back key matches
			// the on-screen button.
			m_menuManager.Back(Constants.gamePauseState, false);
		}
	}

	public override void OnClick( GameObject button )
	{
		base.OnClick(button);
		
		if (button.name == "ButtonBack")
		{
			m_menuManager.Back(Constants.gamePauseState, false);
		}
	}
}
