/*
 * Runs the main menu screen: it looks up its widgets once, refreshes the social login, bonus and
 * debug widgets each time the screen is shown, and then reacts to clicks and the Escape key. A
 * two-value state field drives both Update and OnClick. In NORMAL the menu takes input. In
 * TRANSITION_TO_GAME it ignores button handling and, over one second, fades in an overlay and
 * slides the buttons, logo and social areas toward their end positions before opening ScreenMap.
 * SetState is the only place that changes the state. Entering NORMAL also puts every animated
 * widget back at its start position.
 */
using System.Text;
using UnityEngine;

public class ScreenMainMenu : MenuScreen 
{
	/// <summary>
	/// NORMAL accepts clicks and Escape. TRANSITION_TO_GAME only animates, because OnClick has no
	/// case for it.
	/// </summary>
	private enum State
	{
		NORMAL,
		TRANSITION_TO_GAME
	}
	
	private State m_state;
	
	/// <summary>
	/// Seconds elapsed in the current transition. SetState sets it to zero and Update adds each
	/// frame's delta time.
	/// </summary>
	private float m_timer;
	
	private MusicManager m_musicManager;
	
	private ScreenArmory m_armory;
	
    private MiniGameManager m_minigameManager;

    private Transform m_facebookParent;
	private UIImageButton m_facebookLoginButton;
    private Transform m_facebookBonusArea;
    private UILabel m_facebookBonusLabel;
    private Transform m_facebookMessageParent;
    private UILabel m_facebookMessageLabel;
    private UISprite m_facebookMessageCurrency;

    private Transform m_googleParent;
	private UIImageButton m_googleLoginButton;
    private Transform m_googleBonusArea;
    private UILabel m_googleBonusLabel;

	private UIImageButton m_twitterLoginButton;

	private UIImageButton m_achievementsButton;
	private UIImageButton m_moreGamesButton;

	// interface references
	private UITexture m_logoImage;
	
	private UIImageButton m_playButton;
	private UIImageButton m_optionsButton;
	private UIImageButton m_armoryButton;
	
	private UISprite m_overlay;
	
	/// <summary>
	/// The easing calls and the final switch to ScreenMap both use this length, so changing it
	/// stretches the animation and delays the switch by the same amount.
	/// </summary>
	private float TRANSITION_TO_GAME_DURATION = 1.0f;
	
	/// <summary>
	/// Each position array has two entries. Index 0 is where SetState(NORMAL) places the widget,
	/// and index 1 is where the transition moves it by the end.
	/// </summary>
	private static readonly Vector3[] PLAY_BUTTON_LOC = {new Vector3(8.5f, -247.2f, 0.0f), new Vector3(8.5f, -462.0f, 0.0f) };
	private static readonly Vector3[] OPTIONS_BUTTON_LOC = { new Vector3(321.0f, -253.0f, 0.0f), new Vector3(321.0f, -800.8f, 0.0f) };
	private static readonly Vector3[] ARMORY_BUTTON_LOC = { new Vector3(-290.4f, -241.2f, 0.0f), new Vector3(-290.4f, -1000.0f, 0.0f) };
	private static readonly Vector3[] LOGO_LOC = { new Vector3(0.0f, 30.71f, 0.0f), new Vector3(0.0f, 593.69f, 0.0f)};
	/// <summary>
	/// The Facebook and Google arrays move the parent areas, so the login buttons and bonus labels
	/// inside them slide along with the areas.
	/// </summary>
	private static readonly Vector3[] FACEBOOK_LOC = { new Vector3(0.0f, 0.0f, 0.0f), new Vector3(-400.27f, 0.0f, 0.0f) };
	private static readonly Vector3[] GOOGLE_LOC = { new Vector3(0.0f, 0.0f, 0.0f), new Vector3(-237.27f, 0.0f, 0.0f) };
	private static readonly Vector3[] ACHIEVEMENTS_LOC = { new Vector3(-80.1f, -177.7f, 0.0f), new Vector3(66.75f, -177.7f, 0.0f) };
	private static readonly Vector3[] MORE_GAMES_LOC = { new Vector3(-80.1f, -65.6f, 0.0f), new Vector3(200.0f, -65.6f, 0.0f) };

    private UIImageButton m_zooLevelButton;
    private UIImageButton m_resetProfileLevelButton;
    private UIImageButton m_simulationButton;
    private UIImageButton m_debugButton;

	private ScreenMap m_screenMap;

	/// <summary>
	/// Caches every widget and manager this screen uses, so that Show, Update and OnClick can work
	/// on the fields without searching again.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		
		m_armory = FindObjectOfType(typeof(ScreenArmory)) as ScreenArmory;
		
		m_playButton = transform.FindChild("ButtonPlay",true).GetComponent<UIImageButton>();
		m_optionsButton = transform.FindChild("ButtonOptions",true).GetComponent<UIImageButton>();
		m_armoryButton = transform.FindChild("ButtonArmory",true).GetComponent<UIImageButton>();
		
		m_logoImage = transform.FindChild("Logo",true).GetComponent<UITexture>();
		
		m_achievementsButton = transform.FindChild("ButtonAchievements",true).GetComponent<UIImageButton>();
        m_moreGamesButton = transform.FindChild("ButtonMoreGames", true).GetComponent<UIImageButton>();

		m_facebookParent = transform.FindChild("FacebookArea",true);
		m_facebookLoginButton = transform.FindChild("ButtonFacebookLogin",true).GetComponent<UIImageButton>();
        m_facebookBonusArea = transform.FindChild("FacebookBonusArea", true);
		// The bonus label is whichever UILabel GetComponentInChildren returns first under the
		// bonus area.
		m_facebookBonusLabel = m_facebookBonusArea.GetComponentInChildren<UILabel>();

		m_googleParent = transform.FindChild("GoogleArea", true);
		m_googleLoginButton = transform.FindChild("ButtonGoogleLogin",true).GetComponent<UIImageButton>();
        m_googleBonusArea = transform.FindChild("GoogleBonusArea", true);
        m_googleBonusLabel = m_googleBonusArea.GetComponentInChildren<UILabel>();

		m_twitterLoginButton = transform.FindChild("ButtonTwitterLogin",true).GetComponent<UIImageButton>();
		
        m_overlay = transform.FindChild("Overlay", true).GetComponent<UISprite>();
		
        m_screenMap = FindObjectOfType(typeof(ScreenMap)) as ScreenMap;

        // These lines give the achievements button its sprite names for the normal, hover and
        // pressed states.
        m_achievementsButton.normalSprite = "achievments_google_small";
        m_achievementsButton.hoverSprite = "achievments_google_small";
        m_achievementsButton.pressedSprite = "achievments_google_active_small";
		
		m_debugButton = transform.FindChild("ButtonDebug", true).GetComponent<UIImageButton>();
		
		m_resetProfileLevelButton = transform.FindChild("ButtonResetProfile", true).GetComponent<UIImageButton>();
        m_simulationButton = transform.FindChild("ButtonSimulation", true).GetComponent<UIImageButton>();
		
		m_zooLevelButton = transform.FindChild("ButtonZooLevel", true).GetComponent<UIImageButton>();

        m_minigameManager = FindObjectOfType(typeof(MiniGameManager)) as MiniGameManager;

        m_facebookMessageParent = transform.FindChild("FacebookLoginMessage", true);
        m_facebookMessageLabel = m_facebookMessageParent.FindChild("FacebookLoginTitleAmount", true).GetComponent<UILabel>();
        m_facebookMessageCurrency = m_facebookMessageParent.FindChild("FacebookLoginCurrency", true).GetComponent<UISprite>();
	}

	/// <summary>
	/// Runs on every visit to the menu. It refreshes which widgets are visible, updates the bonus
	/// texts, advances the login-promotion counter and resets the screen to NORMAL.
	/// </summary>
	public override void Show(string param = null)
	{
		base.Show(param);

        // When the minigame conditions hold, the screen hands over and returns at once. None of
        // the visibility, time-scale or state resets below run in that case.
        if ( m_minigameManager.CheckGameConditions() )
        {
            m_menuManager.SetScreen("ScreenMiniGame");
            return;
        }

		// This stays false when social networks are disabled, and that also hides the achievements
		// button further down.
		bool googleSignedIn = false;
		
        if (!PlayerData.m_socialNetworksEnabled)
        {
            // Hiding the area parents removes each login button and bonus label in them at once.
            NGUITools.SetActive(m_facebookParent.gameObject, false);
            NGUITools.SetActive(m_googleParent.gameObject, false);
            NGUITools.SetActive(m_twitterLoginButton.gameObject, false);
        }
        else
        {
            if (GameManager.instance.m_facebook != null && PlayerData.m_socialNetworksEnabled)
            {
                // The login button is shown only while logged out. The bonus area and label also
                // need the bonus to be unclaimed. For example, if the player is logged out and has
                // already received the bonus, the button shows and the bonus stays hidden.
                NGUITools.SetActive(m_facebookLoginButton.gameObject, !GameManager.instance.m_facebook.loggedIn );
                NGUITools.SetActive(m_facebookBonusArea.gameObject, !GameManager.instance.m_facebook.loggedIn && !PlayerData.m_receivedFacebookBonus);
                NGUITools.SetActive(m_facebookBonusLabel.gameObject, !GameManager.instance.m_facebook.loggedIn && !PlayerData.m_receivedFacebookBonus);
            }

            if (GameManager.instance.m_twitter != null)
            {
                NGUITools.SetActive(m_twitterLoginButton.gameObject, !GameManager.instance.m_twitter.IsLoggedIn());
            }

            if (PlayerData.m_socialNetworksEnabled)
            {
                googleSignedIn = PlayGameServices.isSignedIn();

                NGUITools.SetActive(m_googleLoginButton.gameObject, !googleSignedIn);
                NGUITools.SetActive(m_googleBonusArea.gameObject, !googleSignedIn && !PlayerData.m_receivedGoogleBonus );
                NGUITools.SetActive(m_googleBonusLabel.gameObject, !googleSignedIn && !PlayerData.m_receivedGoogleBonus );
            }
                                
            // UPDATE TEXT
            m_facebookBonusLabel.text = string.Format("{0} {1} {2}",
                                                    StringManager.Instance.GetString("FACEBOOK_BONUS_FIRST"),
                                                    (string.Format("{0:n0}", GameSettings.m_facebookBonus)),
                                                    (GameSettings.m_facebookBonusIsGold) ? StringManager.Instance.GetString("FACEBOOK_BONUS_GOLD") : StringManager.Instance.GetString("FACEBOOK_BONUS_CRYSTALS"));
            // The bonus text is built from a prefix, the bonus amount with group separators
            // ("{0:n0}", so 2500 becomes "2,500" under an English culture) and a gold or crystals
            // word. The label is localized after the text is set.
            I18NManager.instance.LocalizeLabel(m_facebookBonusLabel);

            // The Google text reuses the Facebook prefix and adds the SECOND string in place of a
            // currency word.
            m_googleBonusLabel.text = string.Format("{0} {1} {2}",
                                                    StringManager.Instance.GetString("FACEBOOK_BONUS_FIRST"),
                                                    (string.Format("{0:n0}", GameSettings.m_googleBonus)),
                                                    StringManager.Instance.GetString("FACEBOOK_BONUS_SECOND"));
            I18NManager.instance.LocalizeLabel(m_googleBonusLabel);

            // This label uses plain ToString without group separators, so 2500 shows as "2500".
            m_facebookMessageLabel.text = GameSettings.m_facebookBonus.ToString();
            if (GameSettings.m_facebookBonusIsGold)
            {
                m_facebookMessageCurrency.spriteName = "Gold_coin";
            }
            else
            {
                m_facebookMessageCurrency.spriteName = "crystals_1";
            }
            // The currency sprite may have just changed, so the widget is resized to the new
            // sprite's size.
            m_facebookMessageCurrency.MakePixelPerfect();

            I18NManager.instance.LocalizeLabel(m_facebookMessageLabel);
        }
		
        // The login message starts hidden on every Show. The check below may turn it back on.
        m_facebookMessageParent.gameObject.SetActive(false);

        // The counter grows by one on each Show that does not meet all the conditions. Once it
        // reaches the frequency, the message shows and the counter returns to zero. With a
        // frequency of 3, three Shows that meet the other conditions step the counter 0, 1, 2, and
        // the fourth one shows the message.
        if (PlayerData.m_socialNetworksEnabled && GameManager.instance.m_facebook != null
            && PlayerData.m_currentSession >= GameSettings.m_facebookLoginPromotionMinSessions && !GameManager.instance.m_facebook.loggedIn
            && GameSettings.m_facebookLoginPromotionCurrentIteration >= GameSettings.m_facebookLoginPromotionFrequency)
        {
            m_facebookMessageParent.gameObject.SetActive(true); 
            GameSettings.m_facebookLoginPromotionCurrentIteration = 0;
        }
        else
        {
            GameSettings.m_facebookLoginPromotionCurrentIteration++;
        }

        // The four debug buttons follow the debug flag. The debug button itself is hidden whenever
        // the flag is off.
        NGUITools.SetActive(m_debugButton.gameObject, GameManager.DEBUG_ENABLED);
        NGUITools.SetActive(m_zooLevelButton.gameObject, GameManager.DEBUG_ENABLED);
        NGUITools.SetActive(m_resetProfileLevelButton.gameObject, GameManager.DEBUG_ENABLED);
        NGUITools.SetActive(m_simulationButton.gameObject, GameManager.DEBUG_ENABLED);
		
		// The time scale is set back to normal speed for the menu.
		Time.timeScale = 1.0f;

        // The achievements button needs a Google sign-in that was detected above. The more-games
        // button follows its settings flag.
        NGUITools.SetActive(m_achievementsButton.gameObject, googleSignedIn);
        NGUITools.SetActive(m_moreGamesButton.gameObject, GameSettings.m_playHavenEnabled);
		
		// Puts the widgets back at their start positions, in case an earlier transition left them
		// moved.
		SetState(State.NORMAL);
	}

    /// <summary>
    /// Handles Escape in NORMAL and moves the transition forward in TRANSITION_TO_GAME.
    /// </summary>
    public override void Update()
    {
        base.Update();

		switch(m_state)
		{
            case State.NORMAL:
                if (Input.GetKeyDown(KeyCode.Escape))
				{
                    // Escape closes an open login message first, and only opens the quit screen
                    // when no message is showing.
                    if (m_facebookMessageParent.gameObject.activeSelf)
                    {
                        m_facebookMessageParent.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_menuManager.SetScreen("ScreenQuitApplication");
                    }
				}
                break;
            case State.TRANSITION_TO_GAME:
                m_timer += Time.deltaTime;
                // The overlay fades linearly from transparent to opaque over the duration. The
                // widgets below move from index 0 toward index 1 with quadratic easing, except the
                // logo, which uses IN_BACK_SMALL.
                m_overlay.alpha = Easing.Apply(0.0f, 1.0f, m_timer, TRANSITION_TO_GAME_DURATION, EasingType.LINEAR);
                m_playButton.transform.localPosition = Easing.Apply(PLAY_BUTTON_LOC[0], PLAY_BUTTON_LOC[1], m_timer, TRANSITION_TO_GAME_DURATION, EasingType.IN_QUADRATIC);
                m_optionsButton.transform.localPosition = Easing.Apply(OPTIONS_BUTTON_LOC[0], OPTIONS_BUTTON_LOC[1], m_timer, TRANSITION_TO_GAME_DURATION, EasingType.IN_QUADRATIC);
                m_armoryButton.transform.localPosition = Easing.Apply(ARMORY_BUTTON_LOC[0], ARMORY_BUTTON_LOC[1], m_timer, TRANSITION_TO_GAME_DURATION, EasingType.IN_QUADRATIC);
                m_logoImage.transform.localPosition = Easing.Apply(LOGO_LOC[0], LOGO_LOC[1], m_timer, TRANSITION_TO_GAME_DURATION, EasingType.IN_BACK_SMALL);
                m_facebookParent.localPosition = Easing.Apply(FACEBOOK_LOC[0], FACEBOOK_LOC[1], m_timer, TRANSITION_TO_GAME_DURATION, EasingType.IN_QUADRATIC);
                m_googleParent.localPosition = Easing.Apply(GOOGLE_LOC[0], GOOGLE_LOC[1], m_timer, TRANSITION_TO_GAME_DURATION, EasingType.IN_QUADRATIC);
                m_achievementsButton.transform.localPosition = Easing.Apply(ACHIEVEMENTS_LOC[0], ACHIEVEMENTS_LOC[1], m_timer, TRANSITION_TO_GAME_DURATION, EasingType.IN_QUADRATIC);
                m_moreGamesButton.transform.localPosition = Easing.Apply(MORE_GAMES_LOC[0], MORE_GAMES_LOC[1], m_timer, TRANSITION_TO_GAME_DURATION, EasingType.IN_QUADRATIC);
                // This check comes after the easing, so the frame that reaches the duration still
                // updates the positions before ScreenMap is set. At 60 frames per second this
                // takes about 60 frames.
                if (m_timer >= TRANSITION_TO_GAME_DURATION)
                {
                    m_menuManager.SetScreen("ScreenMap");
                }
                break;
		}	
    }

	/// <summary>
	/// Stores the new state and does the one-time setup for it. Update then relies on this setup
	/// each frame.
	/// </summary>
	private void SetState(State state)
	{
		m_state = state;
		switch(m_state)
		{
		case State.NORMAL:
			// Entering NORMAL hides the overlay, moves every animated widget to index 0, refreshes
			// the armory's item check across all tabs and starts the menu music.
			m_overlay.gameObject.SetActive(false);
			m_playButton.transform.localPosition = PLAY_BUTTON_LOC[0];
			m_optionsButton.transform.localPosition = OPTIONS_BUTTON_LOC[0];
			m_armoryButton.transform.localPosition = ARMORY_BUTTON_LOC[0];
			m_logoImage.transform.localPosition = LOGO_LOC[0];
            m_facebookParent.localPosition = FACEBOOK_LOC[0];
            m_googleParent.localPosition = GOOGLE_LOC[0];
            m_achievementsButton.transform.localPosition = ACHIEVEMENTS_LOC[0];
            m_moreGamesButton.transform.localPosition = MORE_GAMES_LOC[0];
			m_armory.CheckAvailableItems(ScreenArmory.Tabs.ALL);
			GameManager.instance.m_music.Play(MusicManager.Track.MENU);
			break;
		case State.TRANSITION_TO_GAME:
			// The overlay is turned on at zero alpha and the timer is reset, so the fade and slide
			// start from the beginning.
			m_overlay.gameObject.SetActive(true);
			m_overlay.alpha = 0.0f;
			m_timer = 0.0f;
			break;
		}
	}

    /// <summary>
    /// Picks the action by the clicked object's name, and only in NORMAL. base.OnClick runs
    /// afterwards for every click, in either state.
    /// </summary>
    public override void OnClick(GameObject button)
    {
        switch (m_state)
        {
            case State.NORMAL:
                if (button.name == "ButtonPlay")
                {
                    // The Play and ZooLevel buttons start the same transition. They differ only in
                    // the ZooLevel flag they set on the console.
                    Console.instance.ZooLevel = false;
                    SetState(State.TRANSITION_TO_GAME);
                }
                else if (button.name == "ButtonArmory")
                {
                    m_menuManager.SetScreen("ScreenArmory", "Upgrades");

                    // The store-opened event carries this screen's type name as a string.
                    EventManager.RaiseOnOpenedStore(GetType().ToString());
                }
                else if (button.name == "ButtonOptions")
                {
                    m_menuManager.SetScreen("ScreenOptions");
                }
                else if (button.name == "ButtonMoreGames")
                {
                    EventManager.RaiseOnUIMenuMainMenuButtonMoreGames();
                }
                else if (button.name == "ButtonAchievements")
                {
                    if (GameManager.instance.m_achievements != null)
                    {
                        GameManager.instance.m_achievements.Show();
                    }
                }
                else if (button.name == "ButtonFacebookLogin")
                {
                    if (GameManager.instance.m_facebook != null)
                    {
                        GameManager.instance.m_facebook.Login("MainMenu");
                    }
                }
                else if (button.name == "ButtonTwitterLogin")
                {
                    if (GameManager.instance.m_twitter != null)
                    {
                        GameManager.instance.m_twitter.Login();
                    }
                }
                else if (button.name == "FacebookLoginMessageButton")
                {
                    // The login message is closed before the login call starts.
                    m_facebookMessageParent.gameObject.SetActive(false);
                    if (GameManager.instance.m_facebook != null)
                    {
                        GameManager.instance.m_facebook.Login("MainMenu");
                    }
                }
                else if (button.name == "FacebookLoginButtonClose")
                {
                    m_facebookMessageParent.gameObject.SetActive(false);
                }
                else if (button.name == "ButtonGoogleLogin")
                {
                    // Google login is started through the achievements Show call.
                    if (GameManager.instance.m_achievements != null)
                    {
                        GameManager.instance.m_achievements.Show();
                    }
                }
                else if (button.name == "ButtonDebug")
                {
                    // Flips the debug flag, starts the console when the flag turns on, and shows
                    // or hides the other three debug buttons to match.
                    GameManager.DEBUG_ENABLED = !GameManager.DEBUG_ENABLED;

                    if (GameManager.DEBUG_ENABLED)
                        Console.instance.Start();
						
					NGUITools.SetActive(m_zooLevelButton.gameObject, GameManager.DEBUG_ENABLED);
					NGUITools.SetActive(m_resetProfileLevelButton.gameObject, GameManager.DEBUG_ENABLED);
					NGUITools.SetActive(m_simulationButton.gameObject, GameManager.DEBUG_ENABLED);
                }

                // These checks stand apart from the else-if chain above. Each one compares against
                // a different name, so at most one of them matches a given click.
                if (button.name == "ButtonResetProfile")
                {
                    PlayerData.CreateDefault();
                }
				
				if (button.name == "ButtonZooLevel")
				{
					Console.instance.ZooLevel = true;
					SetState(State.TRANSITION_TO_GAME);
				}

                if (button.name == "ButtonSimulation")
                {
					AISimulation aiSim = FindObjectOfType(typeof(AISimulation)) as AISimulation;
                    // The battle is set to 1 and the profile is recreated before simulation and
                    // god mode are turned on. Then game scene 1 is entered.
                    PlayerData.m_currentBattle = 1;
					PlayerData.CreateDefault();
					aiSim.simulating = true;
					EventManager.RaiseOnDebugGodMode();
                    GameManager.instance.EnterGameScene(1);
                }

                if (button.name == "ButtonCrystals")
                {
                    // Each click adds 500 crystals with no upper limit.
                    PlayerData.m_currencyCrystals += 500;
                }

                break;
        }

        base.OnClick(button);
    }

    /// <summary>
    /// The bonus area shows only when the button shows and the Facebook bonus has not been
    /// received. The bonus label is not changed here.
    /// </summary>
    public void ShowFacebookButton(bool show)
    {
        NGUITools.SetActive(m_facebookLoginButton.gameObject, show);
        NGUITools.SetActive(m_facebookBonusArea.gameObject, show && !PlayerData.m_receivedFacebookBonus);
    }

    public void ShowTwitterButton(bool show)
    {
        NGUITools.SetActive(m_twitterLoginButton.gameObject, show);
    }

    /// <summary>
    /// The achievements button is always the opposite of the Google login button. It is visible
    /// when the login button is hidden, and hidden when the login button is shown.
    /// </summary>
    public void ShowGoogleButton(bool show)
    {
        if (GameManager.DEBUG_ENABLED)
            Debug.Log("MainMenuScreen :: Show google button = " + show);
        NGUITools.SetActive(m_googleLoginButton.gameObject, show);
        NGUITools.SetActive(m_googleBonusArea.gameObject, show && !PlayerData.m_receivedGoogleBonus);
        NGUITools.SetActive(m_achievementsButton.gameObject, !show);
    }
}
