using UnityEngine;

public class ScreenCredits : MenuScreen
{
	private string m_param;

	public override void Show(string param = null)
	{
		base.Show(param);
		m_param = param;
	}

	void Update()
	{
		base.Update();

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape and ButtonBack both return with the state Options passed in (the pause state
			// when opened from pause), so the device back key matches the on-screen button.
			m_menuManager.Back(m_param, false);
		}
	}

	public override void OnClick( GameObject button )
	{
		base.OnClick(button);
		
		if (button.name == "ButtonBack")
		{
			m_menuManager.Back(m_param, false);
		}
	}
}
