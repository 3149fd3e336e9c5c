/*
 * Runs the options menu. It toggles sound, music and notification settings in PlayerData, relabels
 * their buttons, and shows logout buttons only for services signed in at show time. Show records
 * whether the screen was opened with Constants.gamePauseState. That flag is passed negated to the
 * music and sound calls and their events, and passed as the param when opening the credits and
 * about screens.
 */
using UnityEngine;

public class ScreenOptions : MenuScreen
{
	/// <summary>
	/// True only when Show received Constants.gamePauseState.
	/// </summary>
	private bool m_pauseState;
	
	private UILabel m_soundButtonLabel;
	private UILabel m_musicButtonLabel;
	private UILabel m_notificationsLabel;
	
	//----------------------------------------------------------------------------------
	// Private additional Menu
	//----------------------------------------------------------------------------------
	private UIImageButton m_facebookLogout;
	private UIImageButton m_twitterLogout;
	private UIImageButton m_googleLogout;
	private UIImageButton m_restoreButton;
	
	private UIImageButton m_notificationsButton;
	
	public override void Awake()
	{
		base.Awake();
		
		m_soundButtonLabel = UnityEx.FindChild(transform, "LabelSound", false).GetComponent<UILabel>();
		m_musicButtonLabel = UnityEx.FindChild(transform, "LabelMusic", false).GetComponent<UILabel>();
		m_notificationsLabel = UnityEx.FindChild(transform, "LabelNotifications", false).GetComponent<UILabel>();
		m_facebookLogout = UnityEx.FindChild(transform, "ButtonFacebookLogout").GetComponent<UIImageButton>();
		m_twitterLogout = UnityEx.FindChild(transform, "ButtonTwitterLogout").GetComponent<UIImageButton>();
		m_googleLogout = UnityEx.FindChild(transform, "ButtonGoogleLogout").GetComponent<UIImageButton>();
		m_restoreButton= UnityEx.FindChild(transform, "ButtonRestore").GetComponent<UIImageButton>();
	}
	
	/// <summary>
	/// Labels are set once at start and again on every Show, so they match settings changed
	/// elsewhere.
	/// </summary>
	public override void Start()
	{
		base.Start();
		SetDynamicLabels();
	}
	
	public override void Show(string param = null)
	{
		base.Show(param);
		
		m_pauseState = param == Constants.gamePauseState ? true : false;
		SetDynamicLabels();
		
		// m_facebook and m_twitter are tested with Unity's object truth check; when one is absent
		// its logout button keeps whatever active state it had, while the restore button is hidden
		// on every show.
		if (GameManager.instance.m_facebook)
		{
			NGUITools.SetActive(m_facebookLogout.gameObject, GameManager.instance.m_facebook.loggedIn);
		}
		if (GameManager.instance.m_twitter)
		{
			NGUITools.SetActive(m_twitterLogout.gameObject, GameManager.instance.m_twitter.IsLoggedIn());
		}
		NGUITools.SetActive(m_googleLogout.gameObject, PlayGameServices.isSignedIn());
		NGUITools.SetActive(m_restoreButton.gameObject, false);
	}
	
	void Update()
	{
		base.Update();
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			m_menuManager.Back(null, false);
		}
	}
	
	private void SetDynamicLabels()
	{
		// Each label names the action its button will take: with sound on, the sound button reads
		// the OFF string, and vice versa.
		m_soundButtonLabel.text = !PlayerData.sound ? StringManager.Instance.GetString("MENU_OPTIONS_BUTTON_SOUND_ON") : StringManager.Instance.GetString("MENU_OPTIONS_BUTTON_SOUND_OFF");
		m_musicButtonLabel.text = !PlayerData.music ? StringManager.Instance.GetString("MENU_OPTIONS_BUTTON_MUSIC_ON") : StringManager.Instance.GetString("MENU_OPTIONS_BUTTON_MUSIC_OFF");
		m_notificationsLabel.text = !PlayerData.m_notificationsEnabled ? StringManager.Instance.GetString("MENU_OPTIONS_BUTTON_NOTIFICATIONS_ON") : StringManager.Instance.GetString("MENU_OPTIONS_BUTTON_NOTIFICATIONS_OFF");
	}
	
	public override void OnClick(GameObject button)
	{
		base.OnClick(button);
		
		if (button.name == "ButtonMusic")
		{
			// The setting flips before TurnMusic and the relabel, so both see the new value.
			PlayerData.music = !PlayerData.music;
			GameManager.instance.m_music.TurnMusic(!m_pauseState);
			SetDynamicLabels();
			
			EventManager.RaiseOnUIMenuScreenOptionsButtonMusic(!m_pauseState);
		}
		else if (button.name == "ButtonSound")
		{
			PlayerData.sound = !PlayerData.sound;
			SoundManager.TurnSound(PlayerData.sound, !m_pauseState);
			SetDynamicLabels();
			
			// The click sound plays only when sound has just been turned on, as audible feedback.
			if (PlayerData.sound)
			{
				NGUITools.PlaySound(button.GetComponent<UIButtonSound>().audioClip);
			}
			
			EventManager.RaiseOnUIMenuScreenOptionsButtonSound(!m_pauseState);
		}
		else if (button.name == "ButtonCredits")
		{
			if (!m_pauseState)
			{
				m_menuManager.SetScreen("ScreenCredits", null, false);
			}
			else
			{
				m_menuManager.SetScreen("ScreenCredits", Constants.gamePauseState, false);
			}
		}
		else if (button.name == "ButtonAbout")
		{
			if (!m_pauseState)
			{
				m_menuManager.SetScreen("ScreenAbout", null, false);
			}
			else
			{
				m_menuManager.SetScreen("ScreenAbout", Constants.gamePauseState, false);
			}
		}
		else if (button.name == "ButtonShop")
		{
			m_menuManager.SetScreen("ScreenArmory", "Crystals", false);
			EventManager.RaiseOnOpenedStore(GetType().ToString());
		}
		else if (button.name == "ButtonBack")
		{
			m_menuManager.Back(null, false);
		}
		else if (button.name == "ButtonFacebookLogout")
		{
			if (GameManager.instance.m_facebook != null)
			{
				GameManager.instance.m_facebook.Logout();
			}
		}
		else if (button.name == "ButtonTwitterLogout")
		{
			if (GameManager.instance.m_twitter != null)
			{
				GameManager.instance.m_twitter.Logout();
			}
		}
		else if (button.name == "ButtonGoogleLogout")
		{
			PlayGameServices.signOut();
		}
		else if (button.name == "ButtonRestore")
		{
			GameManager.instance.m_storeManager.Restore();
		}
		else if (button.name == "ButtonNotifications")
		{
			// The flag and the notification schedule change together: turning off unsubscribes,
			// turning on sets notifications up again.
			if (PlayerData.m_notificationsEnabled)
			{
				PlayerData.m_notificationsEnabled = false;
				LocalNotificationsController.UnsubcribeFromNotifications();
			}
			else
			{
				PlayerData.m_notificationsEnabled = true;
				LocalNotificationsController.SetupNotifications();
			}
			
			SetDynamicLabels();
		}
	}
	
	public void ShowFacebookButton(bool show)
	{
		// The m_facebook and m_twitter logout buttons also need social networks enabled in
		// PlayerData; the Google button depends only on show.
		NGUITools.SetActive(m_facebookLogout.gameObject, show && PlayerData.m_socialNetworksEnabled);
	}
	
	public void ShowTwitterButton(bool show)
	{
		NGUITools.SetActive(m_twitterLogout.gameObject, show && PlayerData.m_socialNetworksEnabled);
	}
	
	public void ShowGoogleButton(bool show)
	{
		NGUITools.SetActive(m_googleLogout.gameObject, show);
	}
}
