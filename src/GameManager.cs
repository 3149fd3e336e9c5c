/*
 * Keeps a single game controller alive across scenes, and on first Awake loads properties,
 * language strings and the social, store and ad components before Load initialises settings and
 * the segment manager. Update adds frame time to a session clock. Pausing saves player data and
 * stamps the pause time. Resuming after at least SESSION_TIMEOUT minutes, or quitting, closes the
 * session and folds its length into a running average. The class also seeds the scratch-card date
 * when online time arrives, switches menu screens and saves screenshots.
 */
using UnityEngine;
using System;
using System.IO;

public class GameManager : MonoBehaviour {
    /// <summary>
    /// Minutes, not seconds: OnApplicationPause compares it against TotalMinutes of the pause.
    /// </summary>
    public const float SESSION_TIMEOUT = 5f;

    public const string BATTLE_PARAM = "Battle";
    public BaseAchievementsManager m_achievements;
    public FacebookWrapper m_facebook;
    public TwitterWrapper m_twitter;
    public SegmentsManager m_segmentManager;
    public PromotionsManager m_promotionsManager;
    public StoreManagerBase m_storeManager;
    public OfferWallsManager m_offerWallsManager;
    public AdBuddizController m_adBuddizController;
    public MenuManager m_menu;
    public MusicManager m_music;
    public AudioSource m_audio;
    public static bool DEBUG_ENABLED = Debug.isDebugBuild;
    /// <summary>
    /// Set on each pause and read on the next resume to measure how long the app was away.
    /// </summary>
    public DateTime m_pauseTime;
    /// <summary>
    /// Seconds of scaled frame time since the last EndSession.
    /// </summary>
    public float m_sessionTime = 0;

    private LogRouter m_logRouter;

    public static GameManager instance = null;

    #region Unity methods
    private void Awake() {
        try {
            // Singleton: a second GameManager arriving with a reloaded scene destroys itself and
            // loads nothing, so only the first survives across scenes via DontDestroyOnLoad.
            if (instance) {
                DestroyImmediate(gameObject);
                return;
            } else {
                DontDestroyOnLoad(gameObject);
                instance = this;
            }

            m_logRouter = new LogRouter ();

            // Properties load before the strings and components below, in this fixed order.
            PropertiesManager.LoadExperienceProperties("Player/Player");
            PropertiesManager.LoadScoresProperties("Game/Scores");
            PropertiesManager.LoadGoldMultiplierProperties("Player/Player");
            
            LoadLanguages();

            m_achievements = gameObject.AddComponent<AndroidAchievementsManager>();
            if(m_achievements != null)
                m_achievements.Init();

            // These two are searched for across the whole scene; the components after them come
            // only from this object's children.
            m_segmentManager = FindObjectOfType(typeof(SegmentsManager)) as SegmentsManager;
            m_promotionsManager = FindObjectOfType(typeof(PromotionsManager)) as PromotionsManager;
            m_facebook = GetComponentInChildren<FacebookWrapper>();
            m_twitter = GetComponentInChildren<TwitterWrapper>();
            m_offerWallsManager = GetComponentInChildren<OfferWallsManager>();
            m_adBuddizController = GetComponentInChildren<AdBuddizController>();
            m_storeManager = GetComponentInChildren<StoreManagerBase>();

            // Destroy is deferred to the end of the frame, so m_storeManager can still reach its
            // gameObject on the next line, where it is swapped for the component added by name.
            Destroy(m_storeManager);
            m_storeManager = m_storeManager.gameObject.AddComponent("StoreManagerAndroid") as StoreManagerBase;

            ReviewManager.Init();
            // Runs after m_segmentManager is looked up, because Load initialises it when present.
            Load();
		} catch (Exception ex) {
			Debug.Log("GameManager: Error loading components " + ex);
		}
    }

    private void Start() {
        // Start runs after Awake, so on a first opening the lives are filled to the maximum from
        // settings that are already loaded.
        if (PlayerData.m_firstOpening) {
            PlayerData.m_currentLives = GameSettings.m_maxLives;
        }
    }

    // Update is called once per frame
    private void Update() {
        // Time.deltaTime is scaled, so time spent with Time.timeScale at 0 adds nothing to the
        // session.
        m_sessionTime += Time.deltaTime;
    }

    private void OnApplicationPause(bool pause) {
        // Notifications are scheduled only when the player has them enabled.
        if (pause) {//En pausa
            if (PlayerData.m_notificationsEnabled)
                LocalNotificationsController.SetupNotifications();
            m_pauseTime = DateTime.Now;
            PlayerData.Save();
        } else {//Fuera de pausa - resumed
            // Example: paused for 6 minutes, so 6 >= 5 and the session ends. A 3-minute pause
            // resumes the same session.
            if (DateTime.Now.Subtract(m_pauseTime).TotalMinutes >= SESSION_TIMEOUT) {
                // Whether this counts as a second opening follows the first-opening flag at the
                // moment of resume.
                if (PlayerData.m_firstOpening) {
                    PlayerData.m_secondOpening = true;
                } else {
                    PlayerData.m_secondOpening = false;
                }

                EndSession();
                EventManager.RaiseOnSessionTimeout();
            }
        }
    }

    private void OnApplicationQuit() {
        EndSession();
    }

    public void EndSession() {
        PlayerData.m_currentSession++;
        // Running mean of session length in minutes: old mean times previous count, plus this
        // session (m_sessionTime is in seconds), divided by the new count. Example: mean 2, count
        // becoming 3, session 120 s gives (2*2+2)/3 = 2.
        PlayerData.m_averageSessionDuration = (PlayerData.m_averageSessionDuration
                                               * (PlayerData.m_currentSession - 1) + m_sessionTime / 60f) / PlayerData.m_currentSession;
        // Reset so the next session starts counting from zero.
        m_sessionTime = 0;
        PlayerData.Save();
    }

    public void Load() {
        GameSettings.Load();
        PriceData.Load();
        SoundManager.Load();
        // Looked up again on every Load call rather than cached from Awake.
        m_music = FindObjectOfType(typeof(MusicManager)) as MusicManager;

        // The segment manager is optional; without it, settings still load.
        if (m_segmentManager != null) {
            m_segmentManager.Init();
            m_segmentManager.CheckPlayerSegment();
        }
    }

    /// <summary>
    /// Subscribed while enabled and removed in OnDisable, so a disabled manager gets no callbacks.
    /// </summary>
    private void OnEnable() {
        EventManager.OnOnlineTimeReceived += OnOnlineTimeReceived;
    }

    private void OnDisable() {
        EventManager.OnOnlineTimeReceived -= OnOnlineTimeReceived;
    }

    private void OnOnlineTimeReceived() {
        try {
            // Re-seeds from online time both when the stored date parses to DateTime.MinValue and
            // when it fails to parse. The catch path writes the same minute-precision stamp.
            if (DateTime.Parse(PlayerData.m_lastScratchCardDate) == DateTime.MinValue) {
                PlayerData.m_lastScratchCardDate = OnlineTimeManager.Instance.GetTime().ToString("yyyy-MM-d HH:mm");
            }
        } catch {
            PlayerData.m_lastScratchCardDate = OnlineTimeManager.Instance.GetTime().ToString("yyyy-MM-d HH:mm");
        }
    }
    #endregion

    #region Methods
    public void EnterMenuScene(string screen = "ScreenMainMenu", string param = "") {
        m_menu.SetScreen(screen, param, true);
    }

    public void EnterGameScene(int battle) {
        // Goes through the static instance. Example: battle 3 sends the param "Battle,3".
        // timeScale is reset to 1 so play runs at normal speed.
        instance.m_menu.SetScreen("ScreenGame", string.Format("{0},{1}", BATTLE_PARAM, battle),true);
        Time.timeScale = 1;
    }

    public void LoadLanguages() {
        if (GameManager.DEBUG_ENABLED) {
            Debug.Log("Selected language: " + PlayerData.m_language);
        }

        // For any language but "English", the English files load with the flag set, and then the
        // language's own files load with it cleared.
        bool lang_as_base = (PlayerData.m_language != "English") ? true : false;
        StringManager.Instance.LoadDynamic("Strings/English/StoreText", lang_as_base);
        StringManager.Instance.LoadDynamic("Strings/English/GeneralText", lang_as_base);
        StringManager.Instance.LoadDynamic("Strings/English/Tutorial", lang_as_base);
        StringManager.Instance.LoadDynamic("Strings/English/Menu", lang_as_base);
        StringManager.Instance.LoadDynamic("Strings/English/Game", lang_as_base);

        if (lang_as_base) {
            StringManager.Instance.LoadDynamic(string.Format("Strings/{0}/StoreText", PlayerData.m_language), false);
            StringManager.Instance.LoadDynamic(string.Format("Strings/{0}/GeneralText", PlayerData.m_language), false);
            StringManager.Instance.LoadDynamic(string.Format("Strings/{0}/Tutorial", PlayerData.m_language), false);
            StringManager.Instance.LoadDynamic(string.Format("Strings/{0}/Menu", PlayerData.m_language), false);
            StringManager.Instance.LoadDynamic(string.Format("Strings/{0}/Game", PlayerData.m_language), false);
        }
    }

    private void SaveScreenshot() {
        // Writes under Application.dataPath and creates the folder on first use.
        string directory = Application.dataPath + "/Screenshots";
        if (!Directory.Exists(directory))
            Directory.CreateDirectory(directory);
        // The timestamp uses the 24-hour "HH", so morning and afternoon captures get their own names.
        string filename = string.Format("{0}/Romans_{1}_{2}.png", directory, Constants.VersionString(), DateTime.Now.ToString("yyyyMMddHHmmss"));
        Application.CaptureScreenshot(filename);

        Debug.Log(string.Format("Saved screenshot to '{0}'...", filename));
    }
    #endregion
}
