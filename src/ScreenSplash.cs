/*
 * Times two full-screen images against a two-phase scene load. The logo shows for
 * DISPLAY_DURATIONS[0] seconds, then the story image stays up until both the Menu and Game scenes
 * report full progress and DISPLAY_DURATIONS[1] seconds have passed since the logo began. The file
 * manager's ready event starts the Menu load, and Update chains the Game load after it. OnGUI
 * draws a bar from m_loadingProgress, which Update rebuilds every frame. A failed profile load or
 * a mandatory-update event instead shows an Android alert handled by paired callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
/// <summary>
/// ScreenSplash is the very first class of the game (by the name it seems its still a splash screen, but it is not)
/// It loads the player profile and starts the file manager, then loads the menu and game scenes while showing a loading bar
/// After loading has finished the object destroys itself
/// </summary>
public class ScreenSplash : MonoBehaviour
{
	public Texture2D[] m_images;
	public Texture2D m_blankBackground;
	public Texture2D m_loadingText;
	public Texture2D m_loadingDot;
	public Texture2D m_frontLoadingBar;
	public Texture2D m_backLoadingBar;

	private State m_state = State.LOGO;

	/// <summary>
	/// Reset to zero only by SetState(LOGO), so both display thresholds are measured from the start
	/// of the logo, not from the start of the story.
	/// </summary>
	private float m_displayDuration;
	private DateTime m_startTime;

	private static readonly float[] DISPLAY_DURATIONS = {2f, 6f};

	private AsyncOperation m_asyncMenuState;
	private AsyncOperation m_asyncGameState;

	/// <summary>
	/// Number of dots drawn in a row, spaced LOADING_DOT_DELTA apart in background-image pixels.
	/// </summary>
	private static readonly int MAX_VISIBLE_DOTS = 3;
	/// <summary>
	/// These positions are in pixels of m_images[1]; OnGUI scales them to the screen.
	/// </summary>
	private static readonly Vector2 LOADING_TEXT_POS = new Vector2(930, 705);
	private static readonly Vector2 LOADING_DOT_POS = new Vector2(1068, 724);
	private static readonly Vector2 LOADING_BAR_FRONT_POS = new Vector2(933, 741);
	private static readonly Vector2 LOADING_BAR_BACK_POS = new Vector2(930, 738);
	private static readonly float LOADING_DOT_DELTA = 10;

	private LoadingState m_loadingState;
	private float m_loadingProgress;
	private float m_baseLoadingProgress;
	/// <summary>
	/// Share of the bar for each loading phase, indexed by (int)LoadingState, so the first three
	/// enum entries must keep this order; the three weights add up to 1.
	/// </summary>
	private static readonly float[] LOADING_PROGRESS_WEIGHT = {0.30f, 0.35f, 0.35f};

	/// <summary>
	/// Holds only an English entry, which is the key both alert methods read.
	/// </summary>
	private static readonly Dictionary<SystemLanguage, PopUpMessage> MANDATORY_UPDATE_MESSAGES = new Dictionary<SystemLanguage, PopUpMessage>()
	{
		{SystemLanguage.English, new PopUpMessage("Update Required", "Please update the application", "OK")},
	};

	private static readonly Dictionary<SystemLanguage, PopUpMessage> CORRUPTED_SAVE_MESSAGES = new Dictionary<SystemLanguage, PopUpMessage>()
	{
		{SystemLanguage.English, new PopUpMessage("Save Game Corrupted", "Unfortunately your save game is corrupted, reset is required to continue", "Reset")},
	};

	public Texture2D[] images
	{
		get { return m_images; }
	}

	public void Awake()
	{
	}

	public void OnEnable()
	{
		// These subscriptions last only while the component is enabled; destroying the object in
		// ENDED disables it and removes them.
		EventManager.OnFileManagerReady += OnFileManagerReady;
		EventManager.OnMandatoryUpdate += OnMandatoryUpdate;
	}

	public void OnDisable()
	{
		EventManager.OnFileManagerReady -= OnFileManagerReady;
		EventManager.OnMandatoryUpdate -= OnMandatoryUpdate;
	}

	public void Start()
	{
		Application.targetFrameRate = 30;
		m_startTime = DateTime.Now;

		// A failed load skips LOGO, so file manager loading does not start until the profile is
		// reset.
		if (!PlayerData.Load())
		{
			SetState(State.CORRUPTED_PROFILE);
		}
		else
		{
			m_loadingState = LoadingState.DATA_LOADING;
			SetState(State.LOGO);
		}
	}

	public void Update()
	{
		m_displayDuration += Time.deltaTime;
		switch (m_state)
		{
			case State.LOGO:
				if (m_displayDuration >= DISPLAY_DURATIONS[0])
				{
					SetState(State.STORY);
				}
				break;
			case State.STORY:
				// Progress is compared with exactly 1f; the Game scene load starts only after the
				// Menu load reports completion.
				if (m_asyncMenuState != null && m_loadingState == LoadingState.MENU_SCENE_LOADING && m_asyncMenuState.progress == 1f)
				{
					m_asyncGameState = Application.LoadLevelAdditiveAsync("Game");
					m_loadingState = LoadingState.GAME_SCENE_LOADING;
				}
				else if (m_asyncGameState != null && m_loadingState == LoadingState.GAME_SCENE_LOADING && m_asyncGameState.progress == 1f)
				{
					m_loadingState = LoadingState.WAITING_FINISH;
				}

				if (m_displayDuration >= DISPLAY_DURATIONS[1] && m_loadingState == LoadingState.WAITING_FINISH)
				{
					// Destroy takes effect after the current frame, so the event and ManualStart
					// below still run.
					SetState(State.ENDED);

					EventManager.RaiseOnGameLoaded();

					//Call manual start after OnGameLoaded Event, cause when LoadLevel, the script is not getting the ManualStart function
					GameManager.instance.m_menu.ManualStart();
				}
				break;
		}
		switch (m_loadingState)
		{
			case LoadingState.DATA_LOADING:
				// Before the file manager is ready, the bar advances on time alone; at 2 s this
				// gives 2 / 10 × 0.30 = 0.06.
				m_loadingProgress = m_displayDuration / 10f * LOADING_PROGRESS_WEIGHT[(int)m_loadingState];
				break;
			case LoadingState.MENU_SCENE_LOADING:
				// Example: a Menu progress of 0.5 gives 0.30 + 0.5 × 0.35 = 0.475.
				m_loadingProgress = LOADING_PROGRESS_WEIGHT[0] + (m_asyncMenuState.progress * LOADING_PROGRESS_WEIGHT[(int)m_loadingState]);
				break;
			case LoadingState.GAME_SCENE_LOADING:
				// This phase starts at 0.65, the sum of the first two weights.
				m_loadingProgress = LOADING_PROGRESS_WEIGHT[0] + LOADING_PROGRESS_WEIGHT[1] + (m_asyncGameState.progress * LOADING_PROGRESS_WEIGHT[(int)m_loadingState]);
				break;
			case LoadingState.WAITING_FINISH:
				m_loadingProgress = 1f;
				break;
		}

		// Scaling by elapsed time over six seconds keeps the bar from filling before STORY may
		// end; for example, 0.475 at 3 s becomes 0.2375. Values above 1 are clamped in OnGUI.
		m_loadingProgress *= m_displayDuration / DISPLAY_DURATIONS[1];
	}

	public void OnApplicationPause(bool pause)
	{
	}

	public void OnGUI()
	{
		// Fits m_images[1] to the screen height, keeping its aspect ratio, and centres it
		// horizontally. The product and division run in int arithmetic, so the width is truncated.
		// Example: a 1024×768 image on a 1920×1080 screen gives width 1440, shift 240 and both
		// ratios 1.40625.
		float temp_width = m_images[1].width * Screen.height / m_images[1].height;
		float temp_xShift = (Screen.width - temp_width) / 2;
		float temp_widthRatio = temp_width / m_images[1].width;
		float temp_heightRatio = (float)Screen.height / (float)m_images[1].height;

		// Blank background
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_blankBackground);

		switch (m_state)
		{
			case State.LOGO:
				GUI.DrawTexture(new Rect(temp_xShift, 0, temp_width, Screen.height), m_images[0]);
				break;
			case State.STORY:
				GUI.DrawTexture(new Rect(temp_xShift, 0, temp_width, Screen.height), m_images[1]);

				//loading bar
				//back
				GUI.DrawTexture(new Rect(temp_xShift + (LOADING_BAR_BACK_POS.x * temp_widthRatio), LOADING_BAR_BACK_POS.y * temp_heightRatio, m_backLoadingBar.width * temp_heightRatio, m_backLoadingBar.height * temp_heightRatio), m_backLoadingBar);

				//front
				m_loadingProgress = Mathf.Min(m_loadingProgress, 1f);
				// Only the front bar's width is multiplied by progress, so it grows rightward from
				// a fixed left edge. Both axes use the height ratio, which keeps each texture's
				// proportions.
				GUI.DrawTexture(new Rect(temp_xShift + (LOADING_BAR_FRONT_POS.x * temp_widthRatio), LOADING_BAR_FRONT_POS.y * temp_heightRatio, m_frontLoadingBar.width * temp_heightRatio * m_loadingProgress, m_frontLoadingBar.height * temp_heightRatio), m_frontLoadingBar);

				//Loading text
				GUI.DrawTexture(new Rect(temp_xShift + (LOADING_TEXT_POS.x * temp_widthRatio), LOADING_TEXT_POS.y * temp_heightRatio, m_loadingText.width * temp_heightRatio, m_loadingText.height * temp_heightRatio), m_loadingText);

				// Every dot is drawn on every frame.
				for (int i = 0; i < MAX_VISIBLE_DOTS; i++)
				{
					GUI.DrawTexture(new Rect(temp_xShift + ((LOADING_DOT_POS.x + (i * LOADING_DOT_DELTA)) * temp_widthRatio), LOADING_DOT_POS.y * temp_heightRatio, m_loadingDot.width * temp_heightRatio, m_loadingDot.height * temp_heightRatio), m_loadingDot);
				}
				break;
			case State.REQUIRE_UPDATE:
				//Display blank screen with appropriate error message
				GUI.DrawTexture(new Rect(temp_xShift, 0, temp_width, Screen.height), m_images[1]);
				break;
		}
	}

	/// <summary>
	/// Entering LOGO is what starts FileManager loading and resets the display timer, so both the
	/// normal start and ResetProfile go through it.
	/// </summary>
	private void SetState(State state)
	{
		m_state = state;

		switch (state)
		{
			case State.CORRUPTED_PROFILE:
				EventManager.RaiseOnProfileCorrupted();
				ShowCorruptedMessage();
				break;
			case State.LOGO:
				FileManager.m_instance.StartLoading();
				m_displayDuration = 0f;
				break;
			case State.STORY:
				break;
			case State.ENDED: //loading has finished, destroy screen itself
				Destroy(gameObject);
				break;
			case State.REQUIRE_UPDATE:
				ShowUpdateRequired();
				break;
		}
	}

	private void ShowUpdateRequired()
	{
		// PopUpMessage is a class, so temp_message refers to the shared dictionary entry; the
		// Russian case keeps that English entry.
		PopUpMessage temp_message = MANDATORY_UPDATE_MESSAGES[SystemLanguage.English];
		SystemLanguage temp_language = Application.systemLanguage;
		switch (temp_language)
		{
			case SystemLanguage.Russian:
				break;
			default:
				temp_message = MANDATORY_UPDATE_MESSAGES[SystemLanguage.English];
				break;
		}

		EtceteraAndroid.showAlert(temp_message.title, temp_message.message, temp_message.buttonText);
		// The handlers are added after the alert is shown. Each handler removes both, so only one
		// of the pair runs per alert.
		EtceteraAndroidManager.alertButtonClickedEvent += OnAndroidUpdateMessageButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent += OnAndroidUpdateMessageAlertCancelled;
	}

	private void ShowCorruptedMessage()
	{
		PopUpMessage temp_message = CORRUPTED_SAVE_MESSAGES[SystemLanguage.English];
		SystemLanguage temp_language = Application.systemLanguage;
		switch (temp_language)
		{
			case SystemLanguage.Russian:
				break;
			default:
				temp_message = CORRUPTED_SAVE_MESSAGES[SystemLanguage.English];
				break;
		}

		if (GameManager.DEBUG_ENABLED)
		{
			// Because the entry is shared, this replaces the stored message text itself, not a
			// copy.
			temp_message.message = PlayerData.m_exception;
		}

		EtceteraAndroid.showAlert(temp_message.title, temp_message.message, temp_message.buttonText);
		EtceteraAndroidManager.alertButtonClickedEvent += OnAndroidCorruptedSaveMessageButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent += OnAndroidCorruptedSaveMessageAlertCancelled;
	}

	/// <summary>
	/// Replaces the profile with defaults and enters LOGO. m_loadingState is not set on this path,
	/// but its default value is DATA_LOADING, the first enum entry.
	/// </summary>
	private void ResetProfile()
	{
		if (GameManager.DEBUG_ENABLED)
		{
			Debug.Log("Corrupted save game - Performing save game reset");
		}
		PlayerData.CreateDefault();
		SetState(State.LOGO);
	}

	private void OnAndroidUpdateMessageButtonClicked(string obj)
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= OnAndroidUpdateMessageButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent -= OnAndroidUpdateMessageAlertCancelled;
		string temp_url = string.Format("market://details?id={0}", "com.example.game");
		if (GameManager.DEBUG_ENABLED)
		{
			Debug.Log("SplashScreen :: opening android market for update :: URL = " + temp_url);
		}
		Application.OpenURL(temp_url);

		// Showing the alert again after opening the store keeps the screen in REQUIRE_UPDATE, so
		// loading never proceeds.
		ShowUpdateRequired();
	}

	private void OnAndroidUpdateMessageAlertCancelled()
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= OnAndroidUpdateMessageButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent -= OnAndroidUpdateMessageAlertCancelled;
		ShowUpdateRequired();
	}

	private void OnAndroidCorruptedSaveMessageButtonClicked(string obj)
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= OnAndroidCorruptedSaveMessageButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent -= OnAndroidCorruptedSaveMessageAlertCancelled;

		ResetProfile();
	}

	private void OnAndroidCorruptedSaveMessageAlertCancelled()
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= OnAndroidCorruptedSaveMessageButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent -= OnAndroidCorruptedSaveMessageAlertCancelled;
		// Cancelling resets the profile just as the button does.
		ResetProfile();
	}

	private void OnFileManagerReady(bool online, float transferTime, float filesLoadingTime, string transferError)
	{
		// The Menu scene starts loading only after the file manager signals ready. The arguments
		// are kept for the analytics of the end of loading.
		AnalyticsData.SetLoadingData(online, transferTime, filesLoadingTime, transferError);
		m_asyncMenuState = Application.LoadLevelAdditiveAsync("Menu");
		// Switching to MENU_SCENE_LOADING lets Update chain the Game scene once this load reaches
		// 1.
		m_loadingState = LoadingState.MENU_SCENE_LOADING;
	}

	private void OnMandatoryUpdate()
	{
		// Update has no REQUIRE_UPDATE case, so from here no timed transition happens, and OnGUI
		// shows m_images[1] behind the alert.
		SetState(State.REQUIRE_UPDATE);
	}

	private enum State
	{
		CORRUPTED_PROFILE,
		LOGO,
		STORY,
		ENDED,
		REQUIRE_UPDATE,
	}

	private enum LoadingState
	{
		DATA_LOADING,
		MENU_SCENE_LOADING,
		GAME_SCENE_LOADING,
		WAITING_FINISH,
	}
}

/// <summary>
/// Carries the three strings passed to EtceteraAndroid.showAlert: title, body and button label.
/// </summary>
public class PopUpMessage
{
	public string title;
	public string message;
	public string buttonText;

	public PopUpMessage(string title, string message, string buttonText)
	{
		this.title = title;
		this.message = message;
		this.buttonText = buttonText;
	}
}
