/*
 * Runs the in-battle HUD as a state machine over State: Show picks TRANSITION_IN for a READY
 * battle or IDLE for a running one, and Update does each state's per-frame work. SetState does
 * each state's one-time entry work, so a new state needs handling in both places. Battle events
 * from EventManager feed the HUD: day progress speed, pickup flashes, damage flashes and battle
 * over. Battle over fades the overlay in real time, submits the score and enters the results menu.
 * Clicks and Escape route to pause, lightning purchase, elemental switching and a timed revive
 * offer, plus a crystal shop whose close returns to play or to the revive depending on m_isRevive.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ScreenGame : MenuScreen
{
	/// <summary>
	/// Each pair holds a HUD group's resting local position at index 0 and its starting pose at
	/// index 1; TRANSITION_IN snaps to index 1 and eases to index 0, and INITIAL snaps straight to
	/// index 0.
	/// </summary>
	private static readonly Vector3[] HEARTH_LOC = { new Vector3(142.2f, -23.3f, 0f), new Vector3(142.2f, -171.42f, 0f) }; 
	private static readonly Vector3[] TOP_LEFT_LOC = { new Vector3(0, 0, 0), new Vector3(-336.4f, 0f, 0f) }; 
	private static readonly Vector3[] TOP_RIGHT_LOC = { new Vector3(0, 0, 0), new Vector3(350.72f, 0f, 0f) };
	/// <summary>
	/// Same pairing for the three elemental button areas, applied to each ElementalButton's parent
	/// transform.
	/// </summary>
	private static readonly Vector3[] ICE_LOC = {new Vector3(-23f, -141f, 0f), new Vector3(50f, -141f, 0f)};
	private static readonly Vector3[] EARTH_LOC = { new Vector3(-23f, -211.8f, 0f), new Vector3(100f, -211.8f, 0f)};
	private static readonly Vector3[] FIRE_LOC = {new Vector3(-23f, -279f, 0f), new Vector3(200.27f, -279f, 0f)};
	
    public const float FLASH_TIME = 0.2f;
    public const int PICKUP_GOLD_VALUE = 500;
    /// <summary>
    /// Length in real seconds of the TRANSITION_OUT fade; the overlay alpha runs linearly from 0 to
    /// 1 over it, so at 0.25 s the alpha is 0.5.
    /// </summary>
    private const float TRANSITION_OVERLAY_TIME = 0.5f;
	
	/// <SOUNDS>
	private const string SOUND_ID_REVIVE = "REVIVE";
	/// <summary>
	/// Sound ids handed to SoundManager.PlaySound from the purchase and revive paths.
	/// </summary>
	private const string SOUND_ID_NO_MONEY = "NO_MONEY";
	private const string SOUND_ID_LIGHTNING_RECHARGE = "LIGHTNING_RECHARGE";
	private const string SOUND_ID_MANA_RECHARGE = "MANA_RECHARGE";
	/// </SOUNDS>

	private const float TRANSITION_IN_DURATION = 0.5f;
    /// <summary>
    /// Values double as indices into m_elementalButtons (ICE 0, FIRE 1, EARTH 2), so the array
    /// built in Awake needs exactly three slots in this order.
    /// </summary>
    private enum ElementalButtonName
    {
        ICE,
        FIRE,
        EARTH
    }
	
	/// <summary>
	/// Found with FindObjectOfType in Show when not assigned beforehand; nearly every method reads
	/// the player and battle state through it.
	/// </summary>
	public BattleManager m_session;
	
    
    /// <summary>
    /// States whose work waits on clicks or events (PAUSE, RESULT, PURCHASE_CRYSTALS and both
    /// IDLE_BEFORE_END states) do nothing in Update.
    /// </summary>
    public enum State
    {
        INITIAL,
        IDLE,
        PAUSE,
        TRANSITION_IN,
        TRANSITION_OUT,
        IDLE_BEFORE_END_WIN,
        IDLE_BEFORE_END_LOSE,
        RESULT,
        PURCHASE_CRYSTALS,
        REVIVE,
    };

    /// <summary>
    /// HIDDEN waits for the streak to reach the session's display minimum; SHOWN keeps the count
    /// labels current until the streak drops to zero.
    /// </summary>
    public enum KillstreakState
    {
        HIDDEN,
        SHOWN,
    };

    private State m_state = State.INITIAL;

    /// <summary>
    /// Scaled seconds since the last EnableOverlays call; once it passes FLASH_TIME, UpdateIdle
    /// clears every flash overlay.
    /// </summary>
    private float m_currentFlashTime = 0f;
    private bool m_overlayActive = false;
	
	// it makes the screen being fade
    private UISprite m_screenOverlay;
	
    /// <summary>
    /// Real-time baseline for TRANSITION_OUT, so the fade advances however Time.timeScale is set.
    /// </summary>
    private float m_lastUpdate = 0f;
    /// <summary>
    /// Shared clock: IDLE adds scaled time to it, and TRANSITION_IN and TRANSITION_OUT use it as
    /// their progress. SetState zeroes it on entering either transition but not on entering IDLE.
    /// </summary>
    private float m_timer = 0.0f;
    private UISprite m_manaIcons;
    public UnityEngine.Camera m_GUICamera;
    private UIFilledSprite m_lightningBar;
    public float m_barFillrate;
	
	/// <PROGRESS_BAR_VARS>
    private UISprite m_dayProgressFront;
    private Transform m_dayProgressStart;
    private Transform m_dayProgressEnd;
    private float m_dayProgressTarget;
    /// <summary>
    /// Units per second the day progress sprite moves along x; zero until OnLevelDayStart sets it.
    /// </summary>
    private float m_dayProgressDelta;
	/// </PROGRESS_BAR_VARS>
	
	/// <KILLSTREAK_VARS>
	private KillstreakState m_killstreakState = KillstreakState.HIDDEN;
    private GameObject m_killstreakLabels;
    private UILabel m_killstreakCountFront;
    private UILabel m_killstreakCountBack;
    private UILabel m_killstreakTitle;
    private UISprite m_killstreakImage;
	/// </KILLSTREAK_VARS>
	
	/// <OVERLAYS>
    private UISprite m_healthOverlay;
    private UISprite m_healthRedOverlay;
    private UISprite m_lightningOverlay;
    private UISprite m_manaOverlay;
    private UISprite m_manaRedOverlay;
    private UISprite m_lightningBarOverlay;
	/// </OVERLAYS>
    private UILabel m_fillLightningPriceLabel;
    private UILabel m_healthLabel;
    private UILabel m_totalGoldLabel;
    private UILabel m_totalCrystalsLabel;
    /// <summary>
    /// Indexed by ElementalButtonName; each entry keeps the area transform (parent), a locked image
    /// and the clickable button.
    /// </summary>
    private ElementalButton[] m_elementalButtons;
	private Transform m_elementalButtonsOffPos;
	private Transform m_elementalButtonsOnPos;

	private ManaBar m_mana;

	public UnityEngine.Object[] m_osfPrefabs;
    /// <summary>
    /// Instantiated effects keyed by their prefab's name. Each key this screen looks up must come
    /// from m_osfPrefabs, or the lookup throws KeyNotFoundException: BattleStartOsf,
    /// BattleEndVictoryOsf, BattleEndDefeatOsf, PickUpGoldTextOsf and CriticalHitOsf.
    /// </summary>
    private Dictionary<string, Osf> m_osfs;
    
    private AISimulation m_sim;
	
	
	private Transform m_hearthParent;
	private Transform m_topLeftParent;
	private Transform m_topRightParent;
	
	private GameInsufficientCrystalsMessage m_crystalsMessage;
	
	/// <summary>
	/// Arena index parsed from the Show parameter and passed to StartGame when TRANSITION_IN
	/// completes.
	/// </summary>
	private int m_nextBattleIndex;
	
	private ReviveView m_reviveView;
	/// <summary>
	/// True while a revive offer is pending, including while too few crystals have sent the player
	/// to the shop. Closing the shop then returns to REVIVE instead of IDLE, and a crystal purchase
	/// skips the automatic lightning refill.
	/// </summary>
	private bool m_isRevive;
	
    // Use this for initialization
    public override void Awake()
    {
        // Caches every HUD element once; each lookup expects the named child to exist under this
        // screen's hierarchy.
        base.Awake();

		// Get the elements and configure
		
        m_screenOverlay = UnityEx.FindChild(transform, "Overlay", false).GetComponent<UISprite>();
		m_lightningBar = UnityEx.FindChild(transform, "LightningFill", false).GetComponent<UIFilledSprite>();
		
		/// <PROGRESS_BAR_INIT>
        m_dayProgressFront = UnityEx.FindChild(transform, "DayProgressFront", false).GetComponent<UISprite>();
        m_dayProgressStart = UnityEx.FindChild(transform, "DayProgressStart", false);
        m_dayProgressEnd = UnityEx.FindChild(transform, "DayProgressEnd", false);
        m_dayProgressTarget = 0f;
        m_dayProgressDelta = 0f;
		/// </PROGRESS_BAR_INIT>
        
		/// <KILLSTREAK_INIT>
		m_killstreakImage = UnityEx.FindChild(transform, "BackdropStreak", false).GetComponent<UISprite>();	
        // The streak group that gets toggled is the parent of the KillStreakLabels node, not the
        // node itself.
        m_killstreakLabels = UnityEx.FindChild(transform, "KillStreakLabels", false).parent.gameObject; 
        m_killstreakCountFront = UnityEx.FindChild(transform, "LabelStreakCountFront", false).GetComponent<UILabel>();
        m_killstreakCountBack = UnityEx.FindChild(transform, "LabelStreakCountBack", false).GetComponent<UILabel>();
		/// </KILLSTREAK_INIT>

        m_manaIcons = UnityEx.FindChild(transform, "ManaIcons", false).GetComponent<UISprite>();
		
		/// <OVERLAYS_INIT>
        m_healthOverlay = UnityEx.FindChild(transform, "HealthOverlay", false).GetComponent<UISprite>();
        m_healthRedOverlay = UnityEx.FindChild(transform, "HealthRedOverlay", false).GetComponent<UISprite>();
        m_lightningOverlay = UnityEx.FindChild(transform, "LightningOverlay", false).GetComponent<UISprite>();
        m_manaOverlay = UnityEx.FindChild(transform, "ManaOverlay", false).GetComponent<UISprite>();
        m_manaRedOverlay = UnityEx.FindChild(transform, "ManaRedOverlay", false).GetComponent<UISprite>();
        m_lightningBarOverlay = UnityEx.FindChild(transform, "LightningBarOverlay", false).GetComponent<UISprite>();
		/// </OVERLAYS_INIT>
		
		m_fillLightningPriceLabel = UnityEx.FindChild(transform, "LabelBuyLightningPrice", false).GetComponent<UILabel>();
        m_healthLabel = UnityEx.FindChild(transform, "LabelHealth", false).GetComponent<UILabel>();
		m_totalGoldLabel = UnityEx.FindChild(transform, "LabelGold", false).GetComponent<UILabel>();
		m_totalCrystalsLabel = UnityEx.FindChild(transform, "LabelCrystals", false).GetComponent<UILabel>();
        
		// ELEMENTAL BUTTONS
        m_elementalButtons = new ElementalButton[3];
		
		/// Ice
		Transform child = UnityEx.FindChild(transform, "IceElementalArea", false);
		// Each area supplies its parent transform for sliding, a "Sprite" image shown while locked
		// and the clickable button; slot order follows ElementalButtonName.
		m_elementalButtons[(int)ElementalButtonName.ICE] = new ElementalButton(child, 
												   UnityEx.FindChild(child, "Sprite", false).GetComponent<UISprite>(),
												   UnityEx.FindChild(child, "IceElementalButton", false).GetComponent<UIImageButton>());
		
		/// Fire
		child = UnityEx.FindChild(transform, "FireElementalArea", false);
		m_elementalButtons[(int)ElementalButtonName.FIRE] = new ElementalButton(child, 
									                UnityEx.FindChild(child, "Sprite", false).GetComponent<UISprite>(),
									                UnityEx.FindChild(child, "FireElementalButton", false).GetComponent<UIImageButton>());
		/// Earth;
		child = UnityEx.FindChild(transform, "EarthElementalArea", false);
		m_elementalButtons[(int)ElementalButtonName.EARTH] = new ElementalButton(child, 
									                UnityEx.FindChild(child, "Sprite", false).GetComponent<UISprite>(),
									                UnityEx.FindChild(child, "EarthElementalButton", false).GetComponent<UIImageButton>());
		

		
		// Only the x of these locators is used: UpdateElementalButtons moves the selected area to
		// the on x and the others to the off x.
		m_elementalButtonsOnPos = UnityEx.FindChild(transform, "ElementalButtonOnLocator", false);
		m_elementalButtonsOffPos = UnityEx.FindChild(transform, "ElementalButtonOffLocator", false);
		
		m_mana = new ManaBar(transform);
		
        m_osfs = new Dictionary<string, Osf>();
		// The foreach casts each entry to GameObject; a duplicate prefab name makes Dictionary.Add
		// throw.
		foreach (GameObject osfPrefab in m_osfPrefabs)
		{			
			m_osfs.Add(osfPrefab.name, ((UnityEngine.GameObject)UnityEngine.Object.Instantiate(osfPrefab)).GetComponent<Osf>());
			m_osfs[osfPrefab.name].transform.parent = this.transform;
			m_osfs[osfPrefab.name].transform.localScale = Vector3.one;
			// After reparenting under this screen, scale and local position are taken from the
			// prefab so the effect sits where it was laid out; every effect starts hidden.
			m_osfs[osfPrefab.name].transform.localPosition = osfPrefab.transform.localPosition;
			
			m_osfs[osfPrefab.name].Hide();
		}

		
		m_hearthParent = UnityEx.FindChild(transform, "HealthArea", false);
		m_topLeftParent = UnityEx.FindChild(transform, "TopLeftArea", false);
		m_topRightParent = UnityEx.FindChild(transform, "TopRightArea", false);
		
		m_crystalsMessage = UnityEx.FindChild(transform, "CrystalsPurchaseMessage", true).GetComponent<GameInsufficientCrystalsMessage>();
		
		m_reviveView = new ReviveView(UnityEx.FindChild(transform, "ReviveArea", false));
		// The revive dialogue stays hidden until SetState(REVIVE).
		m_reviveView.m_parent.gameObject.SetActive(false);
    }
	
	/// <summary>
	/// Subscribes while the screen is enabled; OnDisable removes exactly the same handlers, so an
	/// enable and disable cycle never leaves a second subscription that would run a handler twice.
	/// </summary>
	public override void OnEnable()
    {
        base.OnEnable();
        EventManager.OnLevelDayStart += OnLevelDayStart;
        EventManager.OnBattleOver += OnBattleOver;
        EventManager.OnEnemyPickup += OnEnemyPickup;
        EventManager.OnGamePaused += OnGamePaused;
        EventManager.OnEnemyTookCriticalDamage += OnEnemyTookCriticalDamage;
		EventManager.OnPlayerTookDamage += OnPlayerTookDamage;
		EventManager.OnStoreCrystalsTransactionComplete += OnStoreCrystalsTransactionComplete;
    }
	
    public override void OnDisable()
    {
        base.OnDisable();
        EventManager.OnLevelDayStart -= OnLevelDayStart;
        EventManager.OnBattleOver -= OnBattleOver;
        EventManager.OnEnemyPickup -= OnEnemyPickup;
        EventManager.OnGamePaused -= OnGamePaused;
        EventManager.OnEnemyTookCriticalDamage -= OnEnemyTookCriticalDamage;
		EventManager.OnPlayerTookDamage -= OnPlayerTookDamage;
		EventManager.OnStoreCrystalsTransactionComplete -= OnStoreCrystalsTransactionComplete;
    }

    /// <summary>
    /// When the application is sent to the background the game pauses, except while the crystal
    /// shop or the revive offer is up, which are left as they are.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (m_state != State.PURCHASE_CRYSTALS && m_state != State.REVIVE)
            {
                PauseGame();
            }
        }
    }
    /// <summary>
    /// Every show clears the revive offer and resets the HUD before branching on the parameter:
    /// "pause" means a return from the pause screen, so player input and game music resume.
    /// </summary>
    public override void Show(string param = null)
    {
		m_reviveView.m_parent.gameObject.SetActive(false);
		m_isRevive = false;
		
	    if( m_session == null )
	    {
            m_session = (BattleManager)FindObjectOfType(typeof(BattleManager));
	    }
		
        base.Show(param);
        ResetScreen();
        if (param == "pause")
        {
			m_session.m_player.m_input_active = true;
			GameManager.instance.m_music.Play(MusicManager.Track.GAME);
        }
		else if (param != null && param.Contains("Battle"))
		{
			// The parameter is expected as name,index; "Battle,2" splits into two parts and
			// selects arena 2.
			m_nextBattleIndex = int.Parse(param.Split(new char[]{','})[1]);
			m_session.ChangeArena(m_nextBattleIndex);
		}
		
		// A READY battle has not started, so the progress sprite returns to its start locator and
		// the HUD plays its entry transition. Time scale is forced to 1 because TRANSITION_IN runs
		// on scaled time. A battle already under way goes straight to IDLE.
		if( m_session.State == BattleManager.BattleState.READY )
		{
			m_dayProgressFront.transform.position = m_dayProgressStart.transform.position;
		}
		
		
		
        if (m_session.State != BattleManager.BattleState.READY)
        {
            SetState(State.IDLE);
        }
        else
        {
            Time.timeScale = 1f;
            SetState( State.TRANSITION_IN );
        }
    }

    /// <summary>
    /// Ignored during the tutorial and when already paused, so the pause screen is never requested
    /// twice.
    /// </summary>
    private void PauseGame()
    {
		if( !m_session.m_tutorial && m_state != State.PAUSE )
		{
            SetState(State.PAUSE);
		}
    }
	
	
	/// <summary>
	/// Hides every effect too, so none stays visible once the screen goes away.
	/// </summary>
	public override void Hide()
	{
		base.Hide();
		
		foreach(KeyValuePair<string, Osf> kvp in m_osfs)
		{
			kvp.Value.Hide();
		}
	}
	
    /// <summary>
    /// Escape is handled in priority order: pause during normal play, the tutorial's OK in the
    /// tutorial, closing the crystal shop (back to REVIVE if a revive is pending, else IDLE), or
    /// declining the revive offer.
    /// </summary>
    public override void Update()
    {
        base.Update();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!m_session.m_tutorial && m_state != State.PURCHASE_CRYSTALS && m_state != State.REVIVE)
            {
                PauseGame();
            }
            else if (m_session.m_tutorial)
            {
                EventManager.RaiseOnTutorialOkPressed();
            }
            else if (m_state == State.PURCHASE_CRYSTALS)
            {
                m_crystalsMessage.Hide(m_isRevive);
                if (!m_isRevive)
                    SetState(State.IDLE);
                else
                    SetState(State.REVIVE);
            }
            else if (m_state == State.REVIVE)
            {
                m_reviveView.m_parent.gameObject.SetActive(false);
                m_session.AbortRevive();
            }
        }
		
        // Per-state frame work; states that wait on clicks or events do nothing here.
        switch (m_state)
        {
            case State.INITIAL:
                // INITIAL waits until the battle reports ACTIVE before handing over to IDLE.
                if (m_session.State == BattleManager.BattleState.ACTIVE)
                {
                    SetState(State.IDLE);
                }
                break;
            case State.IDLE:
                m_timer += Time.deltaTime;
                UpdateIdle();
                break;
            case State.PAUSE:
                break;
            case State.TRANSITION_OUT:
                // Real time drives this fade, so it and the GameOver call happen regardless of
                // Time.timeScale.
                float dt = Time.realtimeSinceStartup - m_lastUpdate;
                m_lastUpdate = Time.realtimeSinceStartup;

                m_timer += dt;
                m_screenOverlay.alpha = Easing.Apply(0f, 1f, m_timer, TRANSITION_OVERLAY_TIME, EasingType.LINEAR);
                // GameOver moves the state to INITIAL, so this completion runs only once.
                if (m_timer >= TRANSITION_OVERLAY_TIME)
                {
                    m_screenOverlay.gameObject.SetActive(false);
                    GameOver();
					
					m_mana.Hide();
                }
				break;
            case State.TRANSITION_IN:
				m_timer += Time.deltaTime;
	
				// Each HUD group eases from its start pose to its resting pose with a quadratic-in
				// curve over TRANSITION_IN_DURATION; at m_timer 0.25 half the time has passed.
				m_topLeftParent.localPosition = Easing.Apply(TOP_LEFT_LOC[1], TOP_LEFT_LOC[0], m_timer, TRANSITION_IN_DURATION, EasingType.IN_QUADRATIC);
			    m_topRightParent.localPosition = Easing.Apply(TOP_RIGHT_LOC[1], TOP_RIGHT_LOC[0], m_timer, TRANSITION_IN_DURATION, EasingType.IN_QUADRATIC);
			    m_hearthParent.localPosition = Easing.Apply(HEARTH_LOC[1], HEARTH_LOC[0], m_timer, TRANSITION_IN_DURATION, EasingType.IN_QUADRATIC);

				m_elementalButtons[(int)ElementalButtonName.ICE].parent.localPosition = Easing.Apply( ICE_LOC[1], ICE_LOC[0], m_timer, TRANSITION_IN_DURATION, EasingType.IN_QUADRATIC );
				m_elementalButtons[(int)ElementalButtonName.EARTH].parent.localPosition = Easing.Apply( EARTH_LOC[1], EARTH_LOC[0], m_timer, TRANSITION_IN_DURATION, EasingType.IN_QUADRATIC);
			    m_elementalButtons[(int)ElementalButtonName.FIRE].parent.localPosition = Easing.Apply( FIRE_LOC[1], FIRE_LOC[0], m_timer, TRANSITION_IN_DURATION, EasingType.IN_QUADRATIC);
				
				
				// When the entry animation ends the battle starts with the parsed arena index, and
				// the screen drops to INITIAL to wait for the battle to turn ACTIVE.
				if( m_timer >= TRANSITION_IN_DURATION )
				{
					m_session.StartGame(m_nextBattleIndex);
					SetState(State.INITIAL);
				}
			
                break;
            case State.RESULT:
                break;
			case State.PURCHASE_CRYSTALS:
				break;
            case State.IDLE_BEFORE_END_WIN:
                break;
            case State.IDLE_BEFORE_END_LOSE:
                break;
            case State.REVIVE:
                UpdateLabels();
                // The countdown also runs on real time. The label shows the remaining seconds
                // rounded up, so 2.3 shows "3". Once the counter reaches zero the offer closes and
                // the revive is aborted.
                m_reviveView.m_dt = Time.realtimeSinceStartup - m_reviveView.m_lastUpdate;
                m_reviveView.m_lastUpdate = Time.realtimeSinceStartup;

                m_reviveView.m_reviveCounter -= m_reviveView.m_dt;
                m_reviveView.m_counterLabel.text = Mathf.CeilToInt(m_reviveView.m_reviveCounter).ToString();
                if (m_reviveView.m_reviveCounter <= 0f)
                {
                    m_reviveView.m_parent.gameObject.SetActive(false);
                    m_session.AbortRevive();
                }
                    break;
        }
    }

    /// <summary>
    /// Records the state and runs its one-time entry work; calling it with the current state
    /// repeats that work.
    /// </summary>
    public void SetState(State state)
    {
        m_state = state;
        switch (m_state)
        {
            case State.INITIAL:
                // INITIAL shows the battle start effect, snaps every HUD group to its resting pose
                // and slides in the elemental button for the current ground power.
                ResetScreen();
                m_osfs["BattleStartOsf"].Show(m_session);
			
				m_topLeftParent.localPosition = TOP_LEFT_LOC[0];
				m_topRightParent.localPosition = TOP_RIGHT_LOC[0];
				m_hearthParent.localPosition = HEARTH_LOC[0];
				
				m_elementalButtons[(int)ElementalButtonName.ICE].parent.localPosition = ICE_LOC[0];
				m_elementalButtons[(int)ElementalButtonName.EARTH].parent.localPosition = EARTH_LOC[0];
				m_elementalButtons[(int)ElementalButtonName.FIRE].parent.localPosition = FIRE_LOC[0];
                UpdateElementalButtons();
                break;
            case State.IDLE:
                break;
            case State.PAUSE:
				// Input and music stop here; Show("pause") restarts them when the pause screen
				// hands back.
				m_session.m_player.m_input_active = false;
				GameManager.instance.m_music.Pause();
				m_menuManager.SetScreen("ScreenPause", "pause", false);
                break;
            case State.TRANSITION_OUT:
                // The overlay is activated and the timer and real-time baseline reset, so Update's
                // fade starts at alpha 0.
                m_screenOverlay.gameObject.SetActive(true);
                m_timer = 0f;
                m_lastUpdate = Time.realtimeSinceStartup;
                break;
            case State.TRANSITION_IN:
				// Groups snap to their start poses so the first eased frame does not jump. One
				// UpdateIdle pass fills the bars and labels before play. The elemental buttons are
				// refreshed for unlocks but not slid (resetPosition false).
				m_topLeftParent.localPosition = TOP_LEFT_LOC[1];
				m_topRightParent.localPosition = TOP_RIGHT_LOC[1];
				m_hearthParent.localPosition = HEARTH_LOC[1];
				
				m_elementalButtons[(int)ElementalButtonName.ICE].parent.localPosition = ICE_LOC[1];
				m_elementalButtons[(int)ElementalButtonName.EARTH].parent.localPosition = EARTH_LOC[1];
				m_elementalButtons[(int)ElementalButtonName.FIRE].parent.localPosition = FIRE_LOC[1];
                
                m_timer = 0f;
				
				m_mana.Show();
                UpdateLightningBar(true);
                UpdateIdle();
                UpdateElementalButtons(true, false);
                break;
			case State.PURCHASE_CRYSTALS:
				m_crystalsMessage.Show();
				break;
            case State.IDLE_BEFORE_END_WIN:
				// Flashes are cleared before the victory effect appears.
				DisableOverlays();
                m_osfs["BattleEndVictoryOsf"].Show();
                break;
            case State.IDLE_BEFORE_END_LOSE:
				// The health label is forced to 0 for the defeat effect, whatever the wall health
				// reads.
				m_healthLabel.text = "0";
				m_osfs["BattleEndDefeatOsf"].Show();
                break;
            case State.REVIVE:
                // The countdown restarts at full length on every entry, including the return from
                // the crystal shop.
                m_reviveView.m_lastUpdate = Time.realtimeSinceStartup;
                m_reviveView.m_reviveCounter = ReviveView.MAX_REVIVE_TIME;
                m_reviveView.m_counterLabel.text = Mathf.CeilToInt(m_reviveView.m_reviveCounter).ToString();
                m_reviveView.m_parent.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Hides the streak labels and every flash overlay and refreshes the currency, health and price
    /// labels.
    /// </summary>
    private void ResetScreen()
    {
        NGUITools.SetActive(m_killstreakLabels.gameObject, false);
        DisableOverlays();
        UpdateLabels();
    }

    /// <summary>
    /// Per-frame HUD refresh during play. Flash overlays stay on for FLASH_TIME (0.2 s) of scaled
    /// time after the last EnableOverlays call, then all are cleared together.
    /// </summary>
    private void UpdateIdle()
    {
		m_mana.Update();
		UpdateLightningBar();
        UpdateLevelProgress();
        UpdateLabels();
        UpdateKillStreaks();

		// Overlays
        if (m_overlayActive)
        {
			
			
            if (m_currentFlashTime < FLASH_TIME)
            {
                m_currentFlashTime += Time.deltaTime;
            }
            else
            {
                DisableOverlays();
            }
        }
    }

    private void UpdateLabels()
    {
        // "{0:n0}" prints the number with group separators and no decimals, so under an English
        // culture 12345 reads "12,345".
        m_totalCrystalsLabel.text = String.Format("{0:n0}", PlayerData.m_currencyCrystals);
        m_totalGoldLabel.text = String.Format("{0:n0}", PlayerData.m_currencyGold);
		
		// Negative wall health is shown as 0.
		m_healthLabel.text = string.Format("{0}", (m_session.m_player.m_player_wall.m_currentHealth >= 0? m_session.m_player.m_player_wall.m_currentHealth : 0));
		m_fillLightningPriceLabel.text = PriceData.GetPrice("fill_lightning",0).m_cost.ToString();
    }

    /// <summary>
    /// The bar's fill is ammo over base ammo; reset also hides both lightning flash overlays, as
    /// done on entering TRANSITION_IN.
    /// </summary>
    private void UpdateLightningBar(bool reset = false)
    {
		if (reset)
        {
			m_lightningOverlay.gameObject.SetActive(false);
			m_lightningBarOverlay.gameObject.SetActive(false);
        }
		
        m_lightningBar.fillAmount = m_session.m_player.m_weapon_lightning.m_ammo / m_session.m_player.m_weapon_lightning.m_base_ammo;
    }

    /// <summary>
    /// Moves the day progress sprite right by m_dayProgressDelta units per second of scaled time
    /// until its x reaches the end locator's x.
    /// </summary>
    public void UpdateLevelProgress()
    {
        if (m_dayProgressFront.transform.position.x < m_dayProgressEnd.transform.position.x)
        {
            m_dayProgressFront.transform.Translate(Time.deltaTime * m_dayProgressDelta, 0, 0);
        }
    }
        
    /// <summary>
    /// reset rebuilds the lock state: each area first shows its locked image, then each unlocked
    /// element swaps in its button. resetPosition slides all three areas to the off x and the area
    /// for the current ground power to the on x, keeping y and z, and sets the matching mana icon.
    /// WIND moves no area on and leaves the icon unchanged.
    /// </summary>
    public void UpdateElementalButtons(bool reset = false, bool resetPosition = true)
    {
        if (reset)
        {
            m_elementalButtons[(int)ElementalButtonName.ICE].button.gameObject.SetActive(false);
            m_elementalButtons[(int)ElementalButtonName.ICE].image.gameObject.SetActive(true);
            m_elementalButtons[(int)ElementalButtonName.FIRE].button.gameObject.SetActive(false);
            m_elementalButtons[(int)ElementalButtonName.FIRE].image.gameObject.SetActive(true);
            m_elementalButtons[(int)ElementalButtonName.EARTH].button.gameObject.SetActive(false);
            m_elementalButtons[(int)ElementalButtonName.EARTH].image.gameObject.SetActive(true);

            if (PlayerData.m_iceUnlocked)
            {
                m_elementalButtons[(int)ElementalButtonName.ICE].button.gameObject.SetActive(true);
                m_elementalButtons[(int)ElementalButtonName.ICE].image.gameObject.SetActive(false);
            }
            if (PlayerData.m_fireUnlocked)
            {
                m_elementalButtons[(int)ElementalButtonName.FIRE].button.gameObject.SetActive(true);
                m_elementalButtons[(int)ElementalButtonName.FIRE].image.gameObject.SetActive(false);
            }
            if (PlayerData.m_earthUnlocked)
            {
                m_elementalButtons[(int)ElementalButtonName.EARTH].button.gameObject.SetActive(true);
                m_elementalButtons[(int)ElementalButtonName.EARTH].image.gameObject.SetActive(false);
            }
        }
        
        
		if(resetPosition)
		{
			Vector3 pos = m_elementalButtons[(int)ElementalButtonName.ICE].parent.position;
			pos.x = m_elementalButtonsOffPos.position.x;
			m_elementalButtons[(int)ElementalButtonName.ICE].parent.position = pos;
			
			pos = m_elementalButtons[(int)ElementalButtonName.FIRE].parent.position;
			pos.x = m_elementalButtonsOffPos.position.x;
			m_elementalButtons[(int)ElementalButtonName.FIRE].parent.position = pos;
			
			pos = m_elementalButtons[(int)ElementalButtonName.EARTH].parent.position;
			pos.x = m_elementalButtonsOffPos.position.x;
			m_elementalButtons[(int)ElementalButtonName.EARTH].parent.position = pos;
	
	        switch (m_session.m_player.m_weapon_ground.currentType)
	        {
	            case GROUND_POWER_TYPE.WATER:
	                m_manaIcons.spriteName = "mana_ice_small";
					pos = m_elementalButtons[(int)ElementalButtonName.ICE].parent.position;
					pos.x = m_elementalButtonsOnPos.position.x;
					m_elementalButtons[(int)ElementalButtonName.ICE].parent.position = pos;
	                break;
	            case GROUND_POWER_TYPE.FIRE:
	                m_manaIcons.spriteName = "mana_fire_small";
					pos = m_elementalButtons[(int)ElementalButtonName.FIRE].parent.position;
					pos.x = m_elementalButtonsOnPos.position.x;
					m_elementalButtons[(int)ElementalButtonName.FIRE].parent.position = pos;
	                break;
	            case GROUND_POWER_TYPE.EARTH:
	                m_manaIcons.spriteName = "mana_earth_small";
	                pos = m_elementalButtons[(int)ElementalButtonName.EARTH].parent.position;
					pos.x = m_elementalButtonsOnPos.position.x;
					m_elementalButtons[(int)ElementalButtonName.EARTH].parent.position = pos;
	                break;
	            case GROUND_POWER_TYPE.WIND:
	                break;
	        }
		}
    }

    /// <summary>
    /// Shows a named effect where it was laid out; the name must be a key of m_osfs.
    /// </summary>
    public void ShowOsf(string osfName)
    {
        m_osfs[osfName].Show();
    }

    /// <summary>
    /// Converts a world position seen by the main camera into screen pixels, then into the GUI
    /// camera's world space. It then divides x and y by the scale of the GUI camera's parent to get
    /// local coordinates. With a parent scale of 0.0025, a GUI world x of 0.5 becomes local x 200.
    /// </summary>
    public void ShowOsfAtPosition(string osfName, Vector3 position)
    {
        Vector3 pos = UnityEngine.Camera.main.WorldToScreenPoint(position);
        pos = m_GUICamera.ScreenToWorldPoint(pos);
        pos.x /= m_GUICamera.transform.parent.localScale.x;
        pos.y /= m_GUICamera.transform.parent.localScale.y;
        m_osfs[osfName].transform.localPosition = pos;
        m_osfs[osfName].Show();
    }

    /// <summary>
    /// Killstreaks.
    /// </summary>
    public void UpdateKillStreaks()
    {
        // A session minimum of 0 or less keeps the display off. With a minimum of 3, the frame the
        // streak reaches 3 switches to SHOWN, and the labels show "3" from the next frame, since
        // each call handles only one state.
        switch (m_killstreakState)
        {
            case KillstreakState.HIDDEN:
                if (m_session.m_killstreak >= m_session.m_showKillStreakMin && m_session.m_showKillStreakMin > 0)
                {
                    m_killstreakState = KillstreakState.SHOWN;
                }
                else
                {
                    if (m_killstreakLabels.active)
                    {
                        NGUITools.SetActive(m_killstreakLabels.gameObject, false);
                    }
                }
                break;
            case KillstreakState.SHOWN:
                if (m_session.m_killstreak <= 0)
                {
                    m_killstreakState = KillstreakState.HIDDEN;
                }
                else
                {
                    // The label group is turned on when the backdrop image is inactive; both count
                    // labels get the same text.
                    if (!m_killstreakImage.active)
                    {
                        NGUITools.SetActive(m_killstreakLabels.gameObject, true);
                    }


                    m_killstreakCountBack.text = m_session.m_killstreak.ToString();
                    m_killstreakCountFront.text = m_session.m_killstreak.ToString();
                }
                break;
        }
    }

    /// <summary>
    /// Each flash overlay is deactivated only if its sprite is enabled; the full-screen overlay is
    /// always deactivated.
    /// </summary>
    private void DisableOverlays()
    {
        if (m_healthOverlay.enabled)
        {
            NGUITools.SetActive(m_healthOverlay.gameObject, false);
        }
        if (m_healthRedOverlay.enabled)
        {
            NGUITools.SetActive(m_healthRedOverlay.gameObject, false);
        }
        if (m_lightningOverlay.enabled)
        {
            NGUITools.SetActive(m_lightningOverlay.gameObject, false);
        }
        if (m_manaOverlay.enabled)
        {
            NGUITools.SetActive(m_manaOverlay.gameObject, false);
        }
        if (m_manaRedOverlay.enabled)
        {
            NGUITools.SetActive(m_manaRedOverlay.gameObject, false);
        }	
        NGUITools.SetActive(m_screenOverlay.gameObject, false);
    }

    /// <summary>
    /// Dispatches on the clicked object's name. Outside the tutorial an open crystal shop takes
    /// every click; otherwise buttons pause, end the battle via TRANSITION_OUT, buy a lightning
    /// refill, switch the ground power or answer the revive offer. In the tutorial only the
    /// tutorial button and the three elemental buttons respond.
    /// </summary>
    public override void OnClick(GameObject button)
    {
        base.OnClick(button);
		
 	    if( !m_session.m_tutorial )
	    {
            if (m_state != State.PURCHASE_CRYSTALS)
            {
                if (button.name == "PauseButton")
                {
                    PauseGame();
                }
                else if (button.name == "ButtonEndGame")
                {
                    SetState(State.TRANSITION_OUT);
                }
                // everything below is in-game only
                else if (button.name == "BuyLightningButton")
                {
                    // A full bar makes the click do nothing; a failed payment plays the no-money
                    // sound and opens the crystal shop.
                    if (!m_session.m_player.m_weapon_lightning.IsFull())
                    {
                        if (PlayerData.DoTransaction(PriceData.GetPrice("fill_lightning", 0)))
                        {
                            m_session.m_player.m_weapon_lightning.Fill();
                            SoundManager.PlaySound(GameManager.instance.audio, SOUND_ID_LIGHTNING_RECHARGE, false, false, 0f);

                            EventManager.RaiseOnLightningFilled();
                        }
                        else
                        {
                            SoundManager.PlaySound(GameManager.instance.audio, SOUND_ID_NO_MONEY, false, false, 0f);
                            SetState(State.PURCHASE_CRYSTALS);
                        }
                    }
                }
                else if (button.name == "IceElementalButton")
                {
                    // Each elemental button sets the ground power, announces the change and slides
                    // the matching area to its on position.
                    m_session.m_player.m_weapon_ground.currentType = GROUND_POWER_TYPE.WATER;
                    EventManager.RaiseOnElementalChanged();
                    UpdateElementalButtons(false, true);
                }
                else if (button.name == "FireElementalButton")
                {
                    m_session.m_player.m_weapon_ground.currentType = GROUND_POWER_TYPE.FIRE;
                    EventManager.RaiseOnElementalChanged();
                    UpdateElementalButtons(false, true);
                }
                else if (button.name == "EarthElementalButton")
                {
                    m_session.m_player.m_weapon_ground.currentType = GROUND_POWER_TYPE.EARTH;
                    EventManager.RaiseOnElementalChanged();
                    UpdateElementalButtons(false, true);
                }
                else if (button.name == "ReviveButtonCancel")
                {
                    m_reviveView.m_parent.gameObject.SetActive(false);
                    m_session.AbortRevive();
                }
                else if (button.name == "ReviveButton")
                {
                    // The price is read back from the label that ShowReviveDialogue filled.
                    int price = int.Parse(m_reviveView.m_price.text);
                    if (PlayerData.m_currencyCrystals >= price)
                    {
                        // With enough crystals the offer closes and the crystals are deducted
                        // before the session revives.
                        SetState(State.IDLE);
                        m_reviveView.m_parent.gameObject.SetActive(false);
                        // The revive is over, so a later shop is the lightning's and closes back to play.
                        m_isRevive = false;

                        PlayerData.m_currencyCrystals -= price;
                        m_session.Revive();
                    }
                    else
                    {
                        // With too few, the offer is hidden and the shop opens while m_isRevive
                        // stays true, so closing the shop reopens the offer with a fresh
                        // countdown.
                        m_reviveView.m_parent.gameObject.SetActive(false);
                        SoundManager.PlaySound(GameManager.instance.audio, SOUND_ID_NO_MONEY, false, false, 0f);
                        SetState(State.PURCHASE_CRYSTALS);
                    }
                }
            }
            else if (m_state == State.PURCHASE_CRYSTALS)
            {
                // Any other click while the shop is open goes to the shop message.
                if (button.name == "CrystalsPurchaseButtonClose")
                {
                    m_crystalsMessage.Hide(m_isRevive);
                    if (!m_isRevive)
                        SetState(State.IDLE);
                    else
                        SetState(State.REVIVE);
                }
                else
                {
                    m_crystalsMessage.OnClick(button);
                }
            }

			
		}
		else
		{
			if (button.name == "TutorialButton")
			{
				EventManager.RaiseOnTutorialOkPressed();
			}
            else if (button.name == "IceElementalButton")
            {
                m_session.m_player.m_weapon_ground.currentType = GROUND_POWER_TYPE.WATER;
                EventManager.RaiseOnElementalChanged();
                UpdateElementalButtons(false, true);
            }
            else if (button.name == "FireElementalButton")
            {
                m_session.m_player.m_weapon_ground.currentType = GROUND_POWER_TYPE.FIRE;
                EventManager.RaiseOnElementalChanged();
                UpdateElementalButtons(false, true);
            }
            else if (button.name == "EarthElementalButton")
            {
                m_session.m_player.m_weapon_ground.currentType = GROUND_POWER_TYPE.EARTH;
                EventManager.RaiseOnElementalChanged();
                UpdateElementalButtons(false, true);
            }
		}
    }
	
	#region EVENT_HANDLERS
	/// <summary>
	/// Sets the progress speed so the sprite crosses from start to end in one battle: a 300-unit
	/// gap and a 60 s battle give 5 units per second. The mana icon is also switched to match the
	/// current ground power.
	/// </summary>
	private void OnLevelDayStart(BattleManager level)
    {
        float distance = 0f;
        
		distance = m_dayProgressEnd.transform.position.x - m_dayProgressStart.transform.position.x;
        
        m_dayProgressTarget = m_dayProgressStart.transform.position.x;
        m_dayProgressDelta = distance / GameSettings.m_battleDuration;
        // try to switch icons
        switch (level.m_player.m_weapon_ground.currentType)
        {
            case GROUND_POWER_TYPE.WATER:
                m_manaIcons.spriteName = "mana_ice_small";
                break;
            case GROUND_POWER_TYPE.FIRE:
                m_manaIcons.spriteName = "mana_fire_small";
                break;
            case GROUND_POWER_TYPE.EARTH:
                m_manaIcons.spriteName = "mana_earth_small";
                break;
            case GROUND_POWER_TYPE.WIND:
                break;
        }
    }

    private void OnBattleOver(BattleManager level)
    {
		SetState(State.TRANSITION_OUT); // transition out -> game over
    }

    /// <summary>
    /// A gold pickup also shows its text effect; every pickup name is then passed on as an overlay
    /// name.
    /// </summary>
    private void OnEnemyPickup(string pickup)
    {
		if (pickup == "gold")
        {
            m_osfs["PickUpGoldTextOsf"].Show();
        }
        EnableOverlays(pickup);
    }

    /// <summary>
    /// Turns on the overlay matching the name. Any name, including one with no overlay, restarts
    /// the flash timer, so it lengthens flashes that are already on.
    /// </summary>
    public void EnableOverlays(string overlay)
    {
        if (overlay == "mana")
        {
            NGUITools.SetActive(m_manaOverlay.gameObject, true);
        }
        else if (overlay == "mana_red")
        {
            NGUITools.SetActive(m_manaRedOverlay.gameObject, true);
        }
        else if (overlay == "lightning")
        {
            NGUITools.SetActive(m_lightningOverlay.gameObject, true);
        }
        else if (overlay == "health")
        {
            NGUITools.SetActive(m_healthOverlay.gameObject, true);
        }
        else if (overlay == "health_red")
        {
            NGUITools.SetActive(m_healthRedOverlay.gameObject, true);
        }
        m_currentFlashTime = 0f;
        m_overlayActive = true;
    }

    private void OnGamePaused(bool pause)
    {
        if (!pause)
        {
        }
    }

    /// <summary>
    /// Executed when the battle session is over
    /// </summary>
    private void GameOver()
    {
        // Restores normal time, submits the session score through the leaderboard manager found in
        // the scene, returns to INITIAL and enters the results menu scene.
        Time.timeScale = 1f;
		LeaderboardsManager lbm = (LeaderboardsManager) FindObjectOfType(typeof(LeaderboardsManager));
		lbm.SubmitScore(m_session.m_score);
        // we are back to initial state
        SetState(State.INITIAL);
        // go to the results screen
        GameManager.instance.EnterMenuScene("ScreenGameOver");
    }

    /// <summary>
    /// Enters the end-of-battle state for a win or a loss; each only shows its effect on entry and
    /// does nothing per frame.
    /// </summary>
    public void ShowIdleBeforeEnd(bool won)
    {
        if (won)
        {
            SetState(State.IDLE_BEFORE_END_WIN);
        }
        else
        {
            SetState(State.IDLE_BEFORE_END_LOSE);
        }
    }
    #endregion

    /// <summary>
    /// The price grows linearly with count: a base of 10, an increment of 5 and count 2 give 20.
    /// The flag set here sends a later shop close back to the offer.
    /// </summary>
    public void ShowReviveDialogue(int count)
    {
		m_isRevive = true;
        m_reviveView.m_price.text = (GameSettings.m_reviveBasePrice + count * GameSettings.m_reviveIncremental).ToString();
        SetState(State.REVIVE);
    }
	
	#region EVENTHANDLERS_FOR_ANIMATIONS
	private void OnEnemyTookCriticalDamage(EnemyEntity entity)
	{
		// The effect is placed 2 units right and 1 unit up from the enemy in world space, before
		// conversion to HUD coordinates.
		ShowOsfAtPosition("CriticalHitOsf", entity.transform.position + new Vector3(2f, 1f, 0));
	}
	
	private void OnPlayerTookDamage(PlayerWall wall)
	{
		// Each hit on the wall flashes the red health overlay.
		EnableOverlays("health_red");
	}
	
	public void OnStoreCrystalsTransactionComplete(string id, string title, string price, string currency, bool result, string message, string source)
	{
		// After a successful crystal purchase from the lightning's shop, a lightning bar that is not
		// full is refilled at once if the new balance covers it, and the crystal label is updated
		// whatever the outcome. A purchase from the revive's shop keeps its crystals for the revive.
		if (result)
		{
			// Because && stops at the first false operand, payment is only attempted outside a
			// revive and when the bar is not full.
			if (!m_isRevive && !m_session.m_player.m_weapon_lightning.IsFull() && PlayerData.DoTransaction(PriceData.GetPrice("fill_lightning",0)))
			{
				m_session.m_player.m_weapon_lightning.Fill();
                SoundManager.PlaySound(GameManager.instance.audio, SOUND_ID_LIGHTNING_RECHARGE, false, false, 0f);
				EventManager.RaiseOnLightningFilled();
			}
			m_totalCrystalsLabel.text = String.Format("{0:n0}", PlayerData.m_currencyCrystals);
		}
	}
	#endregion
}
