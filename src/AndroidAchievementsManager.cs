using System.Collections.Generic;
using UnityEngine;
 
/// <summary>
/// Android achievements manager, inherits basic functionallity from main achievement manager
/// </summary>
public class AndroidAchievementsManager : BaseAchievementsManager
{
    private const string ANDROID_CLIENT_ID = "YOUR_ANDROID_CLIENT_ID";

    private List<GPGAchievementMetadata> m_androidAchievementsMetaData;

    // Achievement id to the rounded percentage already sent to the service in this launch.
    private Dictionary<string, int> m_sentPercents = new Dictionary<string, int>();
        
    private ScreenMainMenu m_mainMenu;
    private ScreenOptions m_options;
	
    /// <summary>
    /// Component initialization
    /// </summary>
    public override void Awake()
    {
        base.Awake();
    }
		
    public override void Start()
    {
        base.Start();
    }
		
    /// <summary>
    /// Subscribe on delegates when is component enabled
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        //handlers
        GPGManager.authenticationSucceededEvent += OnPlayerAuthenticated;
        GPGManager.authenticationFailedEvent += OnPlayerFailedToAuthenticate;
        GPGManager.incrementAchievementFailedEvent += OnIncrementAchievementFailed;
        GPGManager.incrementAchievementSucceededEvent += OnIncrementAchievementSucceeded;
        GPGManager.unlockAchievementFailedEvent += OnUnlockAchievementFailed;
        GPGManager.unlockAchievementSucceededEvent += OnUnlockAchievementSucceeded;
        GPGManager.userSignedOutEvent += OnSignedOut;
    }
		
    /// <summary>
    /// Unsubscribe from delegates when is component disabled
    /// </summary>
    public override void OnDisable()
    {
        base.OnDisable();

        GPGManager.authenticationSucceededEvent -= OnPlayerAuthenticated;
        GPGManager.authenticationFailedEvent -= OnPlayerFailedToAuthenticate;
        GPGManager.incrementAchievementFailedEvent -= OnIncrementAchievementFailed;
        GPGManager.incrementAchievementSucceededEvent -= OnIncrementAchievementSucceeded;
        GPGManager.unlockAchievementFailedEvent -= OnUnlockAchievementFailed;
        GPGManager.unlockAchievementSucceededEvent -= OnUnlockAchievementSucceeded;
        GPGManager.userSignedOutEvent -= OnSignedOut;
    }
		
    /// <summary>
    /// Update components
    /// </summary>
    public override void Update()
    {
        base.Update(); 
    }

    /// <summary>
    /// Init
    /// </summary>
    public override void Init()
    {
        base.Init();

        if (GameManager.DEBUG_ENABLED)
        {
            PlayGameServices.enableDebugLog(true);
        }

        // When the player is already signed in, no authentication event is needed to mark this
        // manager as authenticated.
        PlayGameServices.init(ANDROID_CLIENT_ID, true, true, true);

        if (PlayGameServices.isSignedIn())
        {
            m_authenticated = true;
        }
    }

    /// <summary>
    /// Update Achievement item
    /// </summary>
    public override void UpdateAchievement(AchievementItem item)
    {
        base.UpdateAchievement(item);

        // Without sign-in, progress is not sent to the service.
        if (m_authenticated == true)
        {
            // Progress as a percentage of target, e.g. 3 of 4 gives 75.
            float progressInPercents = (float)item.m_progress / (float)item.m_target * 100.0f;

            // Reaching the target unlocks; below it, the rounded percentage gained since the last
            // update is sent as the increment amount, so the service's total follows the progress.
            if (item.m_progress >= item.m_target)
            {
                PlayGameServices.unlockAchievement(item.m_id, true);
            }
            else
            {
                int sentPercent;
                m_sentPercents.TryGetValue(item.m_id, out sentPercent);
                PlayGameServices.incrementAchievement(item.m_id, Mathf.RoundToInt(progressInPercents) - sentPercent);
                m_sentPercents[item.m_id] = Mathf.RoundToInt(progressInPercents);
            }

            if (GameManager.DEBUG_ENABLED)
            {
                Debug.Log(string.Format("Updating achievement: {0}, new value: {1}", item.m_id, Mathf.RoundToInt(progressInPercents)));
            }
        }
    }

    /// <summary>
    /// A reset profile's progress starts again from zero, and so do the increments sent for it.
    /// </summary>
    public override void Reset()
    {
        m_sentPercents.Clear();
    }

    /// <summary>
    /// Show UI
    /// </summary>
    public override void Show()
    {
        if (m_authenticated == true)
        {
            PlayGameServices.showAchievements();
        }
        else
        {
            // Not signed in: start sign-in, whose result arrives in OnPlayerAuthenticated or
            // OnPlayerFailedToAuthenticate.
            PlayGameServices.authenticate();
        }
    }

    /// <summary>
    /// For Test only
    /// </summary>
    public override void GetAchievements()
    {
        base.GetAchievements();

        // Test only.
        m_androidAchievementsMetaData = PlayGameServices.getAllAchievementMetadata();

    }

    public void OnPlayerAuthenticated(string msg)
    {
        m_authenticated = true;
        EventManager.RaiseOnAchievementsAuthenticated();

		// The flag is set together with the gold, so the bonus is granted once, however often
		// sign-in succeeds.
		if (!PlayerData.m_receivedGoogleBonus)
		{
			PlayerData.m_receivedGoogleBonus = true;
			PlayerData.m_currencyGold += GameSettings.m_googleBonus;
		}
        
        ShowGoogleButtons(true);

        if (GameManager.DEBUG_ENABLED)
        {
            UnityEngine.Debug.Log("Achievements: Authsuccess: " + msg);
        }

		// Raised last, after the bonus and button changes.
		EventManager.RaiseOnGooglePlusAuth(true);
    }

    public void OnPlayerFailedToAuthenticate(string msg)
    {
        if (GameManager.DEBUG_ENABLED)
        {
            UnityEngine.Debug.Log("Achievements: Auth failed: " + msg);
        }
        m_authenticated = false;
        
        ShowGoogleButtons(false);
    }

    public void OnIncrementAchievementFailed(string id, string msg)
    {
        if (GameManager.DEBUG_ENABLED)
        {
            UnityEngine.Debug.Log("Achievements: Increment failed: " + id);
        }
    }

    public void OnIncrementAchievementSucceeded(string id, bool newUnlock)
    {
        if (GameManager.DEBUG_ENABLED)
        {
            UnityEngine.Debug.Log("Achievements: Increment succeeded:" + id + " First time unlocked: " + newUnlock.ToString());
        }
    }

    public void OnUnlockAchievementFailed(string id, string msg)
    {
        if (GameManager.DEBUG_ENABLED)
        {
            UnityEngine.Debug.Log("Achievements: unlock failed: " + id);
        }
    }

    public void OnUnlockAchievementSucceeded(string id, bool newUnlock)
    {
        if (GameManager.DEBUG_ENABLED)
        {
            UnityEngine.Debug.Log("Achievements: Increment succeeded:" + id + " First time unlocked: " + newUnlock.ToString());
        }
    }

    /// <summary>
    /// Signed in: the options screen shows the button and the main menu hides it; failure and
    /// sign-out reverse both. The screens are known once the menu is loaded. An automatic sign-in
    /// from Init comes before that, and the main menu then reads the sign-in state when shown.
    /// </summary>
    private void ShowGoogleButtons(bool signedIn)
    {
        if (m_mainMenu == null && MenuManager.instance != null)
        {
            m_mainMenu = MenuManager.instance.GetScreen("ScreenMainMenu") as ScreenMainMenu;
            m_options = MenuManager.instance.GetScreen("ScreenOptions") as ScreenOptions;
        }

        if (m_mainMenu != null)
        {
            m_options.ShowGoogleButton(signedIn);
            m_mainMenu.ShowGoogleButton(!signedIn);
        }
    }

    /// <summary>
    /// Remove UI and false value
    /// </summary>
    public void OnSignedOut()
    {
        if (GameManager.DEBUG_ENABLED)
        {
            UnityEngine.Debug.Log("Achievements: signed out");
        }

        m_authenticated = false;
        
        ShowGoogleButtons(false);

		EventManager.RaiseOnGooglePlusAuth(false);
    }
}
