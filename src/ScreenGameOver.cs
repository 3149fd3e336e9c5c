/*
 * Runs the post-battle results screen as a timed state machine. Show finds the BattleManager and
 * enters INITIAL, whose setup in SetState applies the battle's experience, gold and crystal
 * rewards to PlayerData and saves them. Each Update then advances m_timer and moves to the next
 * State once that state's STATE_DURATION entry, or a computed duration, has elapsed. SetState does
 * the one-time setup for a state and Update's switch drives the per-frame easing; the two share
 * fields such as m_currentLevel, m_oldXp, m_goldBonus and the coin list. The sequence plays a
 * title stamp, an optional lost-life heart animation, the experience bar with one ray-and-glow
 * pass per level gained, counting bonus labels, coins and crystals flying to the top bar, and an
 * unlocked-items check mark. A Facebook trophy view can come before the title, friend lists fill
 * in as Facebook events arrive, and clicks are routed to the store, promotions, sharing and
 * invites.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Relies on MenuScreen for the screen lifecycle and for m_menuManager; Awake, Show, Update and
/// OnClick each call the base version before doing their own work.
/// </summary>
public class ScreenGameOver : MenuScreen
{
    #region Constants

    // Global
    private static readonly float[] STATE_DURATION = new float[]
    {
        0.0f,   // INITIAL
        0.5f,   // TRANSITION_IN
        0.0f,   // TRANSITION_IN_DELAY
        0.5f,   // TITLE_APPEARS
        0.4f,   // TITLE_APPEARS_DELAY
        1.2f,   // RED_HEARTH_GLOW
        0.7f,  // RED_HEART_ANIMATE
        1.0f,   // BAR_FILLING
        0.0f,   // BAR_FILLING_DELAY
        0.3f,   // LEVEL_UP_RAYS_APPEAR
        0.0f,   // LEVEL_UP_RAYS_APPEAR_DELAY
        0.4f,   // LEVEL_UP_RAYS_SHOWING
        0.0f,  // LEVEL_UP_RAYS_SHOWING_DELAY
        0.4f,  // LEVEL_UP_RAYS_DISAPPEAR
        0.1f,   // LEVEL_UP_RAYS_DISAPPEAR_DELAY
        0.1f,   // LEVEL_UP_GLOW_APPEAR
        0.0f,   // LEVEL_UP_GLOW_APPEAR_DELAY
        0.1f,   // LEVEL_UP_TEXT_GLOW_DISAPPEAR
        0.2f,   // LEVEL_UP_TEXT_GLOW_DISAPPEAR_DELAY
        0.5f,   // LEVEL_DELAY_BEFORE_BONUSES
        0.4f,   // LEVEL_UP_UPDATE_BONUSES
        0.2f,   // LEVEL_UP_UPDATE_BONUSES_DELAY
        0.0f,    // LEVEL_UP_BAR_GLOW_DISAPPEAR
        0.0f,   // LEVEL_UP_BAR_GLOW_DISAPPEAR_DELAY
        1.0f,   // COINS_MOVE
        0.1f,   // COINS_MOVE_DELAY
        1.0f,   // CRYSTALS_MOVE
        0.0f,   // CRYSTALS_MOVE_DELAY
        0.5f,   // ITEMS_UNLOCKED
        0.0f,   // ITEMS_UNLOCKED_DELAY
        0.0f,   // TROPHY_WON_VIEW
        0.0f,   // DONE
    };

    // Avatar
    private static readonly Vector3 RED_HEARTH_ANIM_START = new Vector3(-570.4043f, 360.5617f, -087.0f);
    /// <summary>
    /// With the start vector above, the two animated hearts slide 193 units down in local y, from
    /// 360.5617 to 167.5617, while x and z stay fixed; RED_HEART_ANIMATE eases between the two.
    /// </summary>
    private static readonly Vector3 RED_HEARTH_ANIM_END = new Vector3(-570.4043f, 167.5617f, -087.0f);

    // Score Text
    private const int BATTLE_1_MIN_GOLD = 500;
    /// <summary>
    /// Bounds for the random top-up in INITIAL when battle 1 is won with too little gold.
    /// UnityEngine.Random.Range with int arguments excludes the maximum, so the random part is 1 to
    /// 32 on top of reaching BATTLE_1_MIN_GOLD.
    /// </summary>
    private const int BATTLE_EXPLICIT_GOLD_MIN = 1;
    private const int BATTLE_EXPLICIT_GOLD_MAX = 33;

    // Title Text
    private const int TITLE_MIN_SCALE = 120;
    /// <summary>
    /// TITLE_APPEARS shrinks the title's uniform scale from this value down to m_titleMinScale, the
    /// scale the label has in the scene.
    /// </summary>
    private const int TITLE_MAX_SCALE = 1000;

    // Level Text
    private const int CURRENT_LEVEL_MIN_SCALE = 52;
    /// <summary>
    /// The current-level label swells from 52 to 78 in LEVEL_UP_GLOW_APPEAR and shrinks back in
    /// LEVEL_UP_TEXT_GLOW_DISAPPEAR.
    /// </summary>
    private const int CURRENT_LEVEL_MAX_SCALE = 78;
    /// <summary>
    /// The level-up label starts at 103 and eases down to 69 in LEVEL_UP_RAYS_APPEAR.
    /// </summary>
    private const int LEVEL_UP_MIN_SCALE = 69;
    private const int LEVEL_UP_MAX_SCALE = 103;

    // Level-Up Rays
    private const int RAY_MAX_SCALE = 600;
    /// <summary>
    /// Rays grow from 20 to 600 while appearing and shrink back from 600 to 20 while disappearing.
    /// </summary>
    private const int RAY_MIN_SCALE = 20;

    /// <summary>
    /// These amounts are degrees that Transform.Rotate adds on every frame, not per second, so the
    /// ray spin rate follows the frame rate. Ray one turns in the positive direction at up to 0.5
    /// per frame, and ray two turns the other way at the slower values.
    /// </summary>
    private const float RAY_MAX_ROTATION_FAST = 0.5f;
    private const float RAY_MIN_ROTATION_FAST = 0.125f;
    private const float RAY_MAX_ROTATION_SLOW = 0.125f;
    private const float RAY_MIN_ROTATION_SLOW = 0.04f;


    // Coins
    private const int GOLD_COINS_COUNT = 10;
    /// <summary>
    /// Number of sprite clones made in Awake for the flying gold and crystal animations. COINS_MOVE
    /// and CRYSTALS_MOVE launch one clone per COIN_SPAWN_TIME until each array is used up.
    /// </summary>
    private const int CRYSTALS_COUNT = 1;

    // Items Unlocked
    private const int ITEMS_UNLOCKED_MAX_SCALE = 2;
    private const float ITEMS_UNLOCKED_DURATION = 0.5f;

    // Facebook
    private const int MAX_FRIENDS_INVITE = 3;
    public const int TROPHIES_SIZE = 3;

    // Lives
    private const float RED_HEARTH_PULSE_DURATION = 0.2f;

    #endregion

    #region Overridden from MenuScreen

    /// <summary>
    /// Subscribes to the Facebook login and friend-data events only while this component is
    /// enabled; OnDisable removes the same handlers, so each enable is matched by a removal and
    /// handlers do not pile up.
    /// </summary>
    private void OnEnable()
    {
        EventManager.OnFacebookAuth += OnFacebookAuth;
        EventManager.OnSimpleDBGotFriends += OnSimpleDBGotFriends;
    }

    private void OnDisable()
    {
        EventManager.OnFacebookAuth -= OnFacebookAuth;
        EventManager.OnSimpleDBGotFriends -= OnSimpleDBGotFriends;
    }

    /// <summary>
    /// Caches every child widget by name once; all later states only use these cached references.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        // The friends view and the trophy view below are both built with m_facebookFriendPrefab,
        // the one public instance field.
        this.m_facebookFriendsView = new FacebookFriendsView(
            UnityEx.FindTransform(this.gameObject.transform, "GameOverFacebookFriendsArea"), 
            m_facebookFriendPrefab);
        
        // Shadow overlay
        m_overlay = UnityEx.FindGameObject(gameObject.transform, "Overlay").GetComponent<UISprite>();

        // Title
        m_titleLabel = UnityEx.FindGameObject(gameObject.transform, "BattleWonLabel").GetComponent<UILabel>();

        // Bar text
        m_levelBar = UnityEx.FindGameObject(gameObject.transform, "LevelBar").GetComponent<UISprite>();
        m_levelBarOverlay = UnityEx.FindGameObject(gameObject.transform, "LevelBarOverlay").GetComponent<UISprite>();
        m_levelLabel = UnityEx.FindGameObject(gameObject.transform, "CurrentLevelLabel").GetComponent<UILabel>();
        m_levelUpLabel = UnityEx.FindGameObject(gameObject.transform, "LevelUpLabel").GetComponent<UILabel>();
        m_levelXpLabel = UnityEx.FindGameObject(gameObject.transform, "LevelXPLabel").GetComponent<UILabel>();
        m_goldBonusLabel = UnityEx.FindGameObject(gameObject.transform, "GoldBonusLabel").GetComponent<UILabel>();
        m_crystalBonusLabel = UnityEx.FindGameObject(gameObject.transform, "CrystalBonusLabel").GetComponent<UILabel>();

        // Rays
        m_rayOne = UnityEx.FindGameObject(gameObject.transform, "RayOne").GetComponent<UISprite>();
        m_rayTwo = UnityEx.FindGameObject(gameObject.transform, "RayTwo").GetComponent<UISprite>();

        // Coins
        m_goldCoin = UnityEx.FindGameObject(gameObject.transform, "GoldCoin").GetComponent<UISprite>();
        m_crystal = UnityEx.FindGameObject(gameObject.transform, "Crystal").GetComponent<UISprite>();

        // Hidden store updates
        m_storeUpdates = UnityEx.FindGameObject(gameObject.transform, "StoreUpdatesImage").GetComponent<UISprite>();
        m_storeUpdatesLabel = UnityEx.FindGameObject(gameObject.transform, "StoreUpdatesLabel").GetComponent<UILabel>();

        // Unlocked check marks
        m_itemsUnlocked = UnityEx.FindGameObject(gameObject.transform, "ItemsUnlocked").transform;

        // Buttons
        m_facebookShare = UnityEx.FindGameObject(gameObject.transform, "ButtonFacebookShare").GetComponent<UIImageButton>();
        m_everyplayShare = UnityEx.FindGameObject(gameObject.transform, "ButtonEveryplay").GetComponent<UIImageButton>();

        // Mascots
        m_jup = UnityEx.FindGameObject(gameObject.transform, "Jup").GetComponent<UITexture>();
        m_mars = UnityEx.FindGameObject(gameObject.transform, "Mars").GetComponent<UITexture>();

        // FB
        this.m_facebookConnectLabel = UnityEx.FindTransform(gameObject.transform, "GameOverConnectToFBLabel").GetComponent<UILabel>();
        this.m_facebookLoadingLabel = UnityEx.FindTransform(gameObject.transform, "GameOverFBLoadingLabel").GetComponent<UILabel>();
        this.m_facebookConnectButton = UnityEx.FindTransform(gameObject.transform, "ButtonFacebookLoginGameOver").GetComponent<UIImageButton>();
        this.m_inviteButton = UnityEx.FindTransform(gameObject.transform, "GameOverInviteButton").GetComponent<UIImageButton>();

        // Reporting bug
        m_reportButton = UnityEx.FindGameObject(gameObject.transform, "ButtonReport").GetComponent<UIImageButton>();

        // TopBar wraps the top bar's widgets; this screen writes its gold, crystal and lives
        // labels directly during the coin and heart animations.
        m_topBar = new TopBar(UnityEx.FindGameObject(gameObject.transform, "TopBar").transform);
        // The armory screen is found once by type. INITIAL and ITEMS_UNLOCKED ask it to count
        // unlocked items before and after the rewards, and the check mark appears only when the
        // count grows.
        m_armory = FindObjectOfType(typeof(ScreenArmory)) as ScreenArmory;
        // The trophy view is a BattleStartView built on the TrophyWonArea child; TROPHY_WON_VIEW
        // shows it, and Escape or ButtonClose hides it.
        m_trophyWonView = new BattleStartView(UnityEx.FindTransform(this.gameObject.transform, "TrophyWonArea"), this.m_facebookFriendPrefab);

        // Three top-bar hearts for the lost-life sequence: a red heart that pulses in
        // RED_HEARTH_GLOW, and two hearts that slide and fade in RED_HEART_ANIMATE.
        this.m_livesHearthRed = UnityEx.FindTransform(gameObject.transform, "TopBarLivesHearthRed").GetComponent<UISprite>();
        this.m_livesHearthRedAnim = UnityEx.FindTransform(gameObject.transform, "TopBarLivesHearthAnimRed").GetComponent<UISprite>();
        this.m_livesHearthAnim = UnityEx.FindTransform(gameObject.transform, "TopBarLivesHearthAnim").GetComponent<UISprite>();

        // Create coins for the "rising" coins animation. Made here rather than in Start: the menu
        // hides this screen before its Start, and Show already needs them.
        m_coins = new UISprite[GOLD_COINS_COUNT];
        m_crystals = new UISprite[CRYSTALS_COUNT];
        for (int i = 0; i < m_coins.Length; i++)
        {
            // Each clone is parented to this screen first, then given the template's world
            // position and local scale, so it starts exactly where the coin flight begins.
            m_coins[i] = Instantiate(m_goldCoin) as UISprite;
            m_coins[i].transform.parent = transform;
            m_coins[i].transform.position = m_goldCoin.transform.position;
            m_coins[i].transform.localScale = m_goldCoin.transform.localScale;
            // Clones stay hidden until COINS_MOVE or CRYSTALS_MOVE activates them one at a time.
            NGUITools.SetActive(m_coins[i].gameObject, false);
        }
        for (int i = 0; i < m_crystals.Length; i++)
        {
            m_crystals[i] = Instantiate(m_crystal) as UISprite;
            m_crystals[i].transform.parent = transform;
            m_crystals[i].transform.position = m_crystal.transform.position;
            m_crystals[i].transform.localScale = m_crystal.transform.localScale;
            NGUITools.SetActive(m_crystals[i].gameObject, false);
        }
    }

    /// <summary>
    /// Each Show restarts the whole sequence: the BattleManager is fetched fresh, and
    /// SetState(INITIAL) applies that battle's rewards to PlayerData.
    /// </summary>
    public override void Show(string param = null)
    {
        base.Show(param);

        // m_battle is read throughout SetState and Update, so a BattleManager must exist in the
        // scene whenever this screen is shown.
        m_battle = FindObjectOfType(typeof(BattleManager)) as BattleManager;

        // After a loss the lives label shows one more than PlayerData.m_currentLives.
        // RED_HEARTH_GLOW keeps writing that same value, and Update only refreshes the lives from
        // the top bar once that state is over.
        if (m_battle.m_isLost)
        {
            m_topBar.UpdateLives();
            m_topBar.m_livesCount.text = (PlayerData.m_currentLives + 1).ToString();
        }

        // SetState resets m_timer and runs INITIAL's setup; Update then advances from there.
        SetState(State.INITIAL);
    }

    /// <summary>
    /// Advances the sequence by one frame: the case for the current state applies its easing for
    /// m_timer and calls SetState once the state's time has run out, which resets m_timer for the
    /// next state.
    /// </summary>
    public override void Update()
    {
        base.Update();

        // States are compared by enum order, so every state after RED_HEARTH_GLOW, including
        // TROPHY_WON_VIEW and DONE, refreshes the lives display each frame; earlier states leave
        // the top bar lives untouched here.
        if (m_state > State.RED_HEARTH_GLOW)
        {
            m_topBar.UpdateLives();
        }

        if (Input.GetKeyDown(KeyCode.Escape) && m_state != State.TROPHY_WON_VIEW)
        {
            // Escape goes to the current promotion if there is one, otherwise to the store's
            // Crystals tab. The overlay is shown fully opaque to cover the switch. In the trophy
            // view Escape only closes the trophy, below.
            if (GameManager.instance.m_promotionsManager != null && GameManager.instance.m_promotionsManager.GetPromotion() != null)
            {
                NGUITools.SetActive(m_overlay.gameObject, true);
                m_overlay.alpha = 1.0f;
                m_menuManager.SetScreen("ScreenPromotion", string.Empty, true);
            }
            else
            {
                NGUITools.SetActive(m_overlay.gameObject, true);
                m_overlay.alpha = 1.0f;
                m_menuManager.SetScreen("ScreenArmory", "Crystals", true);
                // GetType().ToString() passes this screen's class name as the source of the store
                // opening.
                EventManager.RaiseOnOpenedStore(GetType().ToString());
            }
        }

        // m_timer grows before the switch, so the very first Update in a state already sees one
        // frame's deltaTime.
        m_timer += Time.deltaTime;
        switch (m_state)
        {
            case State.INITIAL:
                {
                    // INITIAL's duration is 0, so the first Update moves on to TRANSITION_IN.
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.TRANSITION_IN);
                    }
                    break;
                }
            case State.TRANSITION_IN:
                {
                    // The black overlay, left opaque by INITIAL, fades linearly from 1 to 0 over
                    // 0.5 seconds; TRANSITION_IN_DELAY then deactivates it.
                    m_overlay.alpha = Easing.Apply(1.0f, 0.0f, m_timer, STATE_DURATION[((int)m_state)], EasingType.LINEAR);
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.TRANSITION_IN_DELAY);
                    }
                    break;
                }
            case State.TRANSITION_IN_DELAY:
                {
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        // The trophy check runs once, after the fade. If it passes, the title
                        // waits until the trophy view is dismissed, which leads back into
                        // TITLE_APPEARS.
                        if (CheckTrophyConditions())
                        {
                            SetState(State.TROPHY_WON_VIEW);
                        }
                        else
                        {
                            SetState(State.TITLE_APPEARS);
                        }
                    }
                    break;
                }
            case State.TITLE_APPEARS:
                {
                    // The title stamps in by easing its uniform scale from 1000 down to the scale
                    // captured in SetState, fast at first because of OUT_CUBIC.
                    m_titleLabel.transform.localScale = Vector3.one * Easing.Apply(TITLE_MAX_SCALE, m_titleMinScale, m_timer, STATE_DURATION[((int)m_state)], EasingType.OUT_CUBIC);
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.TITLE_APPEARS_DELAY);
                    }
                    break;
                }
            case State.TITLE_APPEARS_DELAY:
                {
                    // A lost battle with lives enabled switches to the heart glow on the first
                    // frame of this delay. SetState has reset m_timer to 0, so the check below
                    // compares 0 with the glow's 1.2 seconds and does not skip it. Otherwise the
                    // delay runs its 0.4 seconds and goes straight to BAR_FILLING.
                    if (GameSettings.m_livesEnabled && m_battle.m_isLost)
                    {
                        SetState(State.RED_HEARTH_GLOW);
                    }
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.BAR_FILLING);
                    }
                    break;
                }
            case State.RED_HEARTH_GLOW:
                {
                    // m_fadingIn swaps the endpoints. Fading in moves the lives text from white to
                    // red and the red heart's alpha from 0 to 1, and fading out reverses both.
                    m_topBar.m_livesCount.color = Easing.Apply(m_fadingIn ? Color.white : Color.red, m_fadingIn ? Color.red : Color.white, m_hearthGlowTimer, RED_HEARTH_PULSE_DURATION, m_fadingIn ? EasingType.IN_OUT_CUBIC : EasingType.IN_OUT_CUBIC);
                    m_livesHearthRed.alpha = Easing.Apply(m_fadingIn ? 0 : 1, m_fadingIn ? 1 : 0, m_hearthGlowTimer, RED_HEARTH_PULSE_DURATION, m_fadingIn ? EasingType.IN_OUT_CUBIC : EasingType.IN_OUT_CUBIC);
                    m_topBar.m_livesCount.text = (PlayerData.m_currentLives + 1).ToString();
                    m_hearthGlowTimer += Time.deltaTime;

                    // Each pulse half lasts RED_HEARTH_PULSE_DURATION, 0.2 seconds, so the
                    // 1.2-second state plays six halves, or three full red flashes, before it
                    // moves on.
                    if (m_hearthGlowTimer >= RED_HEARTH_PULSE_DURATION)
                    {
                        m_hearthGlowTimer = 0.0f;
                        m_fadingIn = !m_fadingIn;
                    }

                    // The red heart is hidden here and again on entering RED_HEART_ANIMATE, whose
                    // setup also resets the lives text colour to white.
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        m_livesHearthRed.gameObject.SetActive(false);
                        SetState(State.RED_HEART_ANIMATE);
                    }
                    break;
                }
            case State.RED_HEART_ANIMATE:
                {
                    // Both slide-in hearts move together along the same path and fade from 1 to 0
                    // over 0.7 seconds, then are hidden before the bar starts.
                    m_livesHearthAnim.transform.localPosition = Easing.Apply(RED_HEARTH_ANIM_START, RED_HEARTH_ANIM_END, m_timer, STATE_DURATION[((int)m_state)], EasingType.LINEAR);
                    m_livesHearthRedAnim.transform.localPosition = Easing.Apply(RED_HEARTH_ANIM_START, RED_HEARTH_ANIM_END, m_timer, STATE_DURATION[((int)m_state)], EasingType.LINEAR);
                    m_livesHearthAnim.alpha = Easing.Apply(1, 0, m_timer, STATE_DURATION[((int)m_state)], EasingType.LINEAR);
                    m_livesHearthRedAnim.alpha = Easing.Apply(1, 0, m_timer, STATE_DURATION[((int)m_state)], EasingType.LINEAR);
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        m_livesHearthAnim.gameObject.SetActive(false);
                        m_livesHearthRedAnim.gameObject.SetActive(false);
                        SetState(State.BAR_FILLING);
                    }
                    break;
                }
            case State.BAR_FILLING:// Experience bar filling
                {
                    // Unlike the fixed-length states, the fill uses m_barFillDuration from
                    // SetState, which is proportional to how much of the bar must fill.
                    m_levelBar.fillAmount = Easing.Apply(m_startFill, m_endFill, m_timer, m_barFillDuration, EasingType.LINEAR);
                    // fillAmount is the share of the span within this level, so the XP shown is the
                    // level's base plus that share of the span, out of the next level's total.
                    int differenceBetweenLevel = ExperienceManager.GetXpForLevel(m_currentLevel + 1) - ExperienceManager.GetXpForLevel(m_currentLevel);
                    // Example: a level base of 1,000 XP and a next level at 2,000 give a span of
                    // 1,000, so at fillAmount 0.5 the label reads 1,500/2,000. Mathf.Floor drops
                    // the fraction before the n0 formatting.
                    m_levelXpLabel.text = string.Format("{0}/{1}", (string.Format("{0:n0}", Mathf.Floor(ExperienceManager.GetXpForLevel(m_currentLevel) + m_levelBar.fillAmount * differenceBetweenLevel))), (string.Format("{0:n0}", (differenceBetweenLevel + ExperienceManager.GetXpForLevel(m_currentLevel)))));
                    
                    if (m_timer >= m_barFillDuration)
                    {
                        // Without a level-up, the final label shows the exact total XP instead of
                        // the eased value, so rounding in the bar does not leave it short.
                        if (!m_leveledUp)
                        {
                            m_levelXpLabel.text = string.Format("{0}/{1}", (string.Format("{0:n0}", PlayerData.m_playerTotalXp)), (string.Format("{0:n0}", (differenceBetweenLevel + ExperienceManager.GetXpForLevel(m_currentLevel)))));
                        }
                        else
                        {
                            // After a level-up, the label ends at the next level's threshold over
                            // itself, for example 2,000/2,000, before the level-up sequence resets
                            // the bar.
                            m_levelXpLabel.text = string.Format("{0}/{1}", (string.Format("{0:n0}", string.Format("{0:n0}", (differenceBetweenLevel + ExperienceManager.GetXpForLevel(m_currentLevel))))), (string.Format("{0:n0}", (differenceBetweenLevel + ExperienceManager.GetXpForLevel(m_currentLevel)))));
                        }
                        SetState(State.BAR_FILLING_DELAY);
                    }
                    break;
                }
            case State.BAR_FILLING_DELAY:
                {
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        // The level-up branch runs one full ray and glow sequence and then returns
                        // to BAR_FILLING for the next level; once no level remains, the bonuses
                        // start.
                        if (m_leveledUp)
                        {
                            SetState(State.LEVEL_UP_RAYS_APPEAR);
                        }
                        else
                        {
                            SetState(State.LEVEL_DELAY_BEFORE_BONUSES);
                        }
                    }
                    break;
                }
            case State.LEVEL_UP_RAYS_APPEAR:
                {
                    // The LEVEL UP label stamps down from scale 103 to 69 with OUT_EXPONENTIAL,
                    // while both rays fade in from alpha 0 to 0.5 and grow from 20 to 600.
                    m_levelUpLabel.transform.localScale = Vector3.one * Easing.Apply(LEVEL_UP_MAX_SCALE, LEVEL_UP_MIN_SCALE, m_timer, STATE_DURATION[((int)m_state)], EasingType.OUT_EXPONENTIAL);
                   
                    m_rayOne.alpha = Easing.Apply(0.0f, RAY_MAX_ROTATION_FAST, m_timer, STATE_DURATION[((int)m_state)], EasingType.LINEAR);
                    m_rayTwo.alpha = Easing.Apply(0.0f, RAY_MAX_ROTATION_FAST, m_timer, STATE_DURATION[((int)m_state)], EasingType.LINEAR);
                    
                    m_rayOne.transform.localScale = Vector3.one * Easing.Apply(RAY_MIN_SCALE, RAY_MAX_SCALE, m_timer, STATE_DURATION[((int)m_state)], EasingType.OUT_QUADRATIC);
                    m_rayTwo.transform.localScale = Vector3.one * Easing.Apply(RAY_MIN_SCALE, RAY_MAX_SCALE, m_timer, STATE_DURATION[((int)m_state)], EasingType.OUT_QUADRATIC);
                    
                    // rotation ramps ray one from 0.125 to 0.5 degrees per frame, and rotationSlow
                    // ramps ray two from 0.04 to 0.125 in the opposite direction, so the two rays
                    // spin up against each other.
                    float rotation = Easing.Apply(RAY_MIN_ROTATION_FAST, RAY_MAX_ROTATION_FAST, m_timer, STATE_DURATION[((int)m_state)], EasingType.LINEAR);
                    float rotationSlow = Easing.Apply(RAY_MIN_ROTATION_SLOW, RAY_MIN_ROTATION_FAST, m_timer, STATE_DURATION[((int)m_state)], EasingType.LINEAR);
                    m_rayOne.transform.Rotate(new Vector3(0, 0, rotation));
                    m_rayTwo.transform.Rotate(new Vector3(0, 0, -rotationSlow));
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.LEVEL_UP_RAYS_APPEAR_DELAY);
                    }
                    break;
                }
            case State.LEVEL_UP_RAYS_APPEAR_DELAY:
                {
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.LEVEL_UP_RAYS_SHOWING);
                    }
                    break;
                }
            case State.LEVEL_UP_RAYS_SHOWING:
                {
                    // While fully shown, the rays turn at constant rates: 0.5 degrees per frame
                    // forward for ray one and 0.125 backward for ray two.
                    m_rayOne.transform.Rotate(new Vector3(0, 0, RAY_MAX_ROTATION_FAST));
                    m_rayTwo.transform.Rotate(new Vector3(0, 0, -RAY_MIN_ROTATION_FAST));

                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.LEVEL_UP_RAYS_SHOWING_DELAY);
                    }
                    break;
                }
            case State.LEVEL_UP_RAYS_SHOWING_DELAY:
                {
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.LEVEL_UP_RAYS_DISAPPEAR);
                    }
                    break;
                }
            case State.LEVEL_UP_RAYS_DISAPPEAR:
                {
                    // Everything reverses: label alpha goes from 1 to 0, ray alpha from 0.5 to 0,
                    // and ray scale from 600 to 20. Both spins slow down, from 0.5 to 0.125 and
                    // from 0.125 to 0.04 degrees per frame.
                    m_levelUpLabel.alpha = Easing.Apply(1.0f, 0.0f, m_timer, STATE_DURATION[((int)m_state)], EasingType.LINEAR);
                    m_rayOne.alpha = Easing.Apply(RAY_MAX_ROTATION_FAST, 0.0f, m_timer, STATE_DURATION[((int)m_state)], EasingType.OUT_QUADRATIC);
                    m_rayTwo.alpha = Easing.Apply(RAY_MAX_ROTATION_FAST, 0.0f, m_timer, STATE_DURATION[((int)m_state)], EasingType.OUT_QUADRATIC);
                    m_rayOne.transform.localScale = Vector3.one * Easing.Apply(RAY_MAX_SCALE, RAY_MIN_SCALE, m_timer, STATE_DURATION[((int)m_state)], EasingType.OUT_QUADRATIC);
                    m_rayTwo.transform.localScale = Vector3.one * Easing.Apply(RAY_MAX_SCALE, RAY_MIN_SCALE, m_timer, STATE_DURATION[((int)m_state)], EasingType.OUT_QUADRATIC);
                    float rotation = Easing.Apply(RAY_MAX_ROTATION_FAST, RAY_MAX_ROTATION_SLOW, m_timer, STATE_DURATION[((int)m_state)], EasingType.LINEAR);
                    float rotationSlow = Easing.Apply(RAY_MAX_ROTATION_SLOW, RAY_MIN_ROTATION_SLOW, m_timer, STATE_DURATION[((int)m_state)], EasingType.LINEAR);
                    m_rayOne.transform.Rotate(new Vector3(0, 0, rotation));
                    m_rayTwo.transform.Rotate(new Vector3(0, 0, -rotationSlow));
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        // The label is deactivated at once, but the rays stay active through the
                        // 0.1-second delay before they are hidden too.
                        NGUITools.SetActive(m_levelUpLabel.gameObject, false);
                        SetState(State.LEVEL_UP_RAYS_DISAPPEAR_DELAY);
                    }
                    break;
                }
            case State.LEVEL_UP_RAYS_DISAPPEAR_DELAY:
                {
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        NGUITools.SetActive(m_rayOne.gameObject, false);
                        NGUITools.SetActive(m_rayTwo.gameObject, false);
                        SetState(State.LEVEL_UP_GLOW_APPEAR);
                    }
                    break;
                }
            case State.LEVEL_UP_GLOW_APPEAR:
                {
                    // The current-level label swells from 52 to 78 and shifts from its original
                    // colour to white in 0.1 seconds. TEXT_GLOW_DISAPPEAR then reverses both after
                    // the label text has switched to the next level.
                    m_levelLabel.transform.localScale = Vector3.one * Easing.Apply(CURRENT_LEVEL_MIN_SCALE, CURRENT_LEVEL_MAX_SCALE, m_timer, STATE_DURATION[((int)m_state)], EasingType.LINEAR);

                    m_levelLabel.color = Easing.Apply(m_levelLabelOrigColor, Color.white, m_timer, STATE_DURATION[((int)m_state)], EasingType.LINEAR);
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.LEVEL_UP_GLOW_APPEAR_DELAY);
                    }
                    break;
                }
            case State.LEVEL_UP_GLOW_APPEAR_DELAY:
                {
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.LEVEL_UP_TEXT_GLOW_DISAPPEAR);
                    }
                    break;
                }
            case State.LEVEL_UP_TEXT_GLOW_DISAPPEAR:
                {
                    m_levelLabel.transform.localScale = Vector3.one * Easing.Apply(CURRENT_LEVEL_MAX_SCALE, CURRENT_LEVEL_MIN_SCALE, m_timer, STATE_DURATION[((int)m_state)], EasingType.LINEAR);
                    m_levelLabel.color = Easing.Apply(Color.white, m_levelLabelOrigColor, m_timer, STATE_DURATION[((int)m_state)], EasingType.LINEAR);
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.LEVEL_UP_TEXT_GLOW_DISAPPEAR_DELAY);
                    }
                    break;
                }
            case State.LEVEL_UP_TEXT_GLOW_DISAPPEAR_DELAY:
                {
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.LEVEL_UP_BAR_GLOW_DISAPPEAR);
                    }
                    break;
                }
            case State.LEVEL_UP_BAR_GLOW_DISAPPEAR:// Level-Up text event
                {
                    // This state has duration 0, so it lasts a single frame. The next BAR_FILLING
                    // then starts from the new level's base, which SetState put in m_oldXp.
                    m_levelBar.fillAmount = Easing.Apply(1.0f, 0.0f, m_timer, STATE_DURATION[((int)m_state)], EasingType.IN_OUT_QUADRATIC);
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.LEVEL_UP_BAR_GLOW_DISAPPEAR_DELAY);
                    }
                    break;
                }
            case State.LEVEL_UP_BAR_GLOW_DISAPPEAR_DELAY:
                {
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.BAR_FILLING);
                    }
                    break;
                }
            case State.LEVEL_DELAY_BEFORE_BONUSES:
                {
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.LEVEL_UP_UPDATE_BONUSES);
                    }
                    break;
                }
            case State.LEVEL_UP_UPDATE_BONUSES:// Update gold & crystal labels.
                {
                    // Both labels count linearly from their shown values to the totals, which
                    // SetState has just raised by the level-up bonuses. At the end the shown
                    // values are stored, so the labels stay at the totals.
                    m_crystalBonusLabel.text = string.Format("{0:n0}", Easing.Apply(m_currentCrystalBonus, m_crystalBonus, m_timer, STATE_DURATION[((int)m_state)], EasingType.LINEAR));
                    m_goldBonusLabel.text = string.Format("{0:n0}", Easing.Apply(m_currentGoldBonus, m_goldBonus, m_timer, STATE_DURATION[((int)m_state)], EasingType.LINEAR));
                    
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        m_currentGoldBonus = m_goldBonus;
                        m_currentCrystalBonus = m_crystalBonus;
                        SetState(State.LEVEL_UP_UPDATE_BONUSES_DELAY);
                    }
                    break;
                }
            case State.LEVEL_UP_UPDATE_BONUSES_DELAY:
                {
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.COINS_MOVE);
                    }
                    break;
                }
            case State.COINS_MOVE:// Gold coin animation
                {
                    // With no gold bonus, the coin flight is skipped entirely and the gold label
                    // keeps the value written in INITIAL.
                    if (m_goldBonus > 0)
                    {
                        m_coinsTimer += Time.deltaTime;
                        
                        // The top-bar total counts up from the gold held before the collected gold
                        // was paid, adding every bonus, over 0.5 + 10 × 0.125 = 1.75 seconds of
                        // m_timer. It ends at the same figure that INITIAL saved to PlayerData.
                        m_topBar.m_totalGoldLabel.text = string.Format("{0:n0}", Easing.Apply(m_currentGold, m_currentGold + m_goldBonus, m_timer, COIN_FLIGHT_DURATION + (m_coins.Length * COIN_SPAWN_TIME), EasingType.LINEAR));

                        // Spawn coins
                        if (m_currentCoin >= m_coins.Length && m_activeCoins.Count <= 0)
                        {
                            // The state ends only once all ten coins have been launched and the
                            // last one has landed and been removed from m_activeCoins.
                            SetState(State.COINS_MOVE_DELAY);
                        }
                        else if (m_coinsTimer >= COIN_SPAWN_TIME && m_currentCoin < m_coins.Length)
                        {
                            // A coin launches every COIN_SPAWN_TIME: the first after 0.125 seconds
                            // and the tenth after about 1.25, because m_coinsTimer restarts after
                            // each launch.
                            NGUITools.SetActive(m_coins[m_currentCoin].gameObject, true);
                            m_coins[m_currentCoin].alpha = 1.0f;// After Fading is Done
                            m_activeCoins.Add(new AnimatingCoin(m_coins[m_currentCoin], 0.0f));
                            m_currentCoin++;
                            m_coinsTimer = 0.0f;
                        }

                        // This is a special list used exclusively for removing items while iterating over the list.
                        List<AnimatingCoin> coinsToRemove = new List<AnimatingCoin>();

                        // Update the positions of the coins.
                        foreach (AnimatingCoin animatingCoin in m_activeCoins)
                        {
                            // A coin that has reached COIN_FLIGHT_DURATION is put back on the
                            // template's position, hidden and queued for removal, so it leaves the
                            // list on the frame after it lands.
                            if (animatingCoin.time >= COIN_FLIGHT_DURATION)
                            {
                                animatingCoin.coin.transform.localPosition = m_goldCoin.transform.localPosition;
                                NGUITools.SetActive(animatingCoin.coin.gameObject, false);

                                coinsToRemove.Add(animatingCoin);
                            }
                            else
                            {
                                // Each coin eases from the gold coin icon to the top-bar gold
                                // label over 0.5 seconds. It fades from 1 to 0 during its last
                                // 0.25 seconds, between COIN_FADE_START_TIME and
                                // COIN_FLIGHT_DURATION.
                                animatingCoin.time += Time.deltaTime;
                                animatingCoin.coin.transform.position = Easing.Apply(m_goldCoin.transform.position, m_topBar.m_totalGoldLabel.transform.position, animatingCoin.time, COIN_FLIGHT_DURATION, EasingType.IN_OUT_QUADRATIC);
                                if (animatingCoin.time >= COIN_FADE_START_TIME)
                                {
                                    animatingCoin.coin.alpha = Easing.Apply(1.0f, 0.0f, animatingCoin.time - COIN_FADE_START_TIME, COIN_FLIGHT_DURATION - COIN_FADE_START_TIME, EasingType.LINEAR);
                                }
                            }
                        }

                        // Removal happens after the foreach because changing a List during
                        // enumeration throws InvalidOperationException.
                        foreach (AnimatingCoin anim_coin in coinsToRemove)
                        {
                            m_activeCoins.Remove(anim_coin);
                        }
                    }
                    else
                    {
                        SetState(State.COINS_MOVE_DELAY);
                    }
                    break;
                }
            case State.COINS_MOVE_DELAY:
                {
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.CRYSTALS_MOVE);
                    }
                    break;
                }
            case State.CRYSTALS_MOVE:
                {
                    // Same flow as COINS_MOVE, but with the single crystal sprite flying to the
                    // crystal label; SetState has reset m_currentCoin and m_activeCoins for it.
                    if (m_crystalBonus > 0)
                    {
                        m_coinsTimer += Time.deltaTime;

                        // With one crystal, the label count takes 0.5 + 1 × 0.125 = 0.625 seconds.
                        m_topBar.m_totalCrystalLabel.text = string.Format("{0:n0}", Easing.Apply(m_currentCrystals, m_currentCrystals + m_crystalBonus, m_timer, COIN_FLIGHT_DURATION + (m_crystals.Length * COIN_SPAWN_TIME), EasingType.LINEAR));
                        if (m_currentCoin >= m_crystals.Length && m_activeCoins.Count <= 0)
                        {
                            SetState(State.CRYSTALS_MOVE_DELAY);
                        }
                        else if (m_coinsTimer >= COIN_SPAWN_TIME && m_currentCoin < m_crystals.Length)
                        {
                            NGUITools.SetActive(m_crystals[m_currentCoin].gameObject, true);
                            m_crystals[m_currentCoin].alpha = 1.0f;// After Fading is Done
                            m_activeCoins.Add(new AnimatingCoin(m_crystals[m_currentCoin], 0.0f));
                            m_currentCoin++;
                            m_coinsTimer = 0.0f;
                        }

                        List<AnimatingCoin> coinsToRemove = new List<AnimatingCoin>();

                        // Update the positions of the coins.
                        foreach (AnimatingCoin animatingCoin in m_activeCoins)
                        {
                            if (animatingCoin.time >= COIN_FLIGHT_DURATION)
                            {
                                animatingCoin.coin.transform.localPosition = m_crystal.transform.localPosition;
                                NGUITools.SetActive(animatingCoin.coin.gameObject, false);
                                
                                coinsToRemove.Add(animatingCoin);
                            }
                            else
                            {
                                animatingCoin.time += Time.deltaTime;
                                animatingCoin.coin.transform.position = Easing.Apply(m_crystal.transform.position, m_topBar.m_totalCrystalLabel.transform.position, animatingCoin.time, COIN_FLIGHT_DURATION, EasingType.IN_OUT_QUADRATIC);

                                if (animatingCoin.time >= COIN_FADE_START_TIME)
                                {
                                    animatingCoin.coin.alpha = Easing.Apply(1.0f, 0.0f, animatingCoin.time - COIN_FADE_START_TIME, COIN_FLIGHT_DURATION - COIN_FADE_START_TIME, EasingType.LINEAR);
                                }
                            }
                        }

                        foreach (AnimatingCoin anim_coin in coinsToRemove)
                        {
                            m_activeCoins.Remove(anim_coin);
                        }
                    }
                    else
                    {
                        SetState(State.CRYSTALS_MOVE_DELAY);
                    }
                    break;
                }
            case State.CRYSTALS_MOVE_DELAY:
                {
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.ITEMS_UNLOCKED);
                    }
                    break;
                }
            case State.ITEMS_UNLOCKED:// Checkmark in armory animation
                {
                    // The check mark only animates when ITEMS_UNLOCKED's setup activated it; it
                    // shrinks from twice its size to normal scale over 0.5 seconds.
                    if (m_itemsUnlocked.gameObject.activeSelf)
                    {
                        m_itemsUnlocked.localScale = Easing.Apply(2.0f * Vector3.one, Vector3.one, m_timer, STATE_DURATION[((int)m_state)], EasingType.OUT_CUBIC);
                    }
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.ITEMS_UNLOCKED_DELAY);
                    }
                    break;
                }
            case State.ITEMS_UNLOCKED_DELAY:
                {
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.DONE);
                    }
                    break;
                }
            case State.TROPHY_WON_VIEW:
                {
                    // In the trophy view, Escape closes the trophy; the shared Escape handling
                    // above leaves this state alone.
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        // Dismissing the trophy resumes the normal flow at the title stamp, which
                        // SetState(TITLE_APPEARS) prepares as usual.
                        m_trophyWonView.Hide();
                        SetState(State.TITLE_APPEARS);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Enters a state: it sets m_state, zeroes m_timer and runs that state's one-time setup.
    /// INITIAL holds all the reward bookkeeping, while many other cases only start or stop a sound,
    /// capture a value or do nothing. SetState may call itself, as ITEMS_UNLOCKED and
    /// ITEMS_UNLOCKED_DELAY do to jump to DONE.
    /// </summary>
    private void SetState(State state)
    {
        m_state = state;
        // Update compares m_timer with the new state's duration, so the timer must restart here on
        // every transition, including the recursive ones.
        m_timer = 0;
        switch (m_state)
        {
            case State.INITIAL:
                {
                    // INITIAL resets every widget the animation touches, since Show re-enters this
                    // state each time the screen appears.
                    m_trophyWonView.Hide();
                    
                    // Stop sound since there could be one still playing from before.
                    SoundManager.StopSound(audio);

                    // Title
                    NGUITools.SetActive(m_titleLabel.gameObject, false);

                    // Level-up text
                    NGUITools.SetActive(m_levelUpLabel.gameObject, false);

                    // Overlay
                    NGUITools.SetActive(m_overlay.gameObject, true);
                    m_overlay.alpha = 1.0f;

                    // Bar text off
                    NGUITools.SetActive(m_levelBarOverlay.gameObject, false);

                    // Rays
                    NGUITools.SetActive(m_rayOne.gameObject, false);
                    NGUITools.SetActive(m_rayTwo.gameObject, false);

                    // Check marks
                    NGUITools.SetActive(m_itemsUnlocked.gameObject, false);

                    //Buttons
                    NGUITools.SetActive(m_facebookShare.gameObject, false);
                    NGUITools.SetActive(m_everyplayShare.gameObject, false);
                    // The report button is only visible when GameManager.DEBUG_ENABLED is set.
                    NGUITools.SetActive(m_reportButton.gameObject, GameManager.DEBUG_ENABLED);

                    // Top bar
                    NGUITools.SetActive(m_topBar.m_levelParent.gameObject, false);
                    // The top bar starts at PlayerData's balances before this battle's bonuses are
                    // added below; COINS_MOVE and CRYSTALS_MOVE later count them up.
                    m_topBar.m_totalGoldLabel.text = string.Format("{0:n0}", PlayerData.m_currencyGold);
                    m_topBar.m_totalCrystalLabel.text = string.Format("{0:n0}", PlayerData.m_currencyCrystals);

                    // Item checks
                    m_itemsBefore = m_armory.CheckUnlockedItems(ScreenArmory.Tabs.ALL);
                    m_availableItems = m_armory.CheckAvailableItems(ScreenArmory.Tabs.ALL);

                    // Store update
                    NGUITools.SetActive(m_storeUpdates.gameObject, false);
                    NGUITools.SetActive(m_storeUpdatesLabel.gameObject, false);

                    // Bar text
                    m_oldXp = PlayerData.m_playerTotalXp;
                    m_currentLevel = PlayerData.m_playerLevel;
                    m_firstLevel = PlayerData.m_playerLevel;
                    m_earnedXp = m_battle.m_battleXp;
                    // The level is raised to what the new total XP earns, but Mathf.Max never lets
                    // it drop. m_currentLevel keeps the old level, so the bar animation can step
                    // from it to the new one.
                    PlayerData.m_playerLevel = Mathf.Max(ExperienceManager.GetLevelForXp(PlayerData.m_playerTotalXp + m_earnedXp), PlayerData.m_playerLevel);
                    // The XP is added after the level is computed from the same sum, while m_oldXp
                    // still holds the earlier total for the bar's starting fill.
                    PlayerData.m_playerTotalXp += m_earnedXp;

                    m_levelLabel.text = string.Format("{0} {1}", StringManager.Instance.GetString("LEVEL"), m_currentLevel.ToString());
                    I18NManager.instance.LocalizeLabel(m_levelLabel);

                    // The bar starts at the old XP's share of the current level's span. Example:
                    // thresholds of 1,000 and 2,000 with 1,250 XP give fillAmount 0.25, and the
                    // label shows 1,250/2,000.
                    m_levelBar.fillAmount = ((float)(m_oldXp - ExperienceManager.GetXpForLevel(m_currentLevel)) / (float)(ExperienceManager.GetXpForLevel(m_currentLevel + 1) - ExperienceManager.GetXpForLevel(m_currentLevel)));
                    m_levelXpLabel.text = string.Format("{0}/{1}", ( string.Format("{0:n0}", m_oldXp)), ( string.Format("{0:n0}", (ExperienceManager.GetXpForLevel(m_currentLevel + 1)))));

                    // Coin bonuses. BattleManager has already paid the gold collected in the battle,
                    // so the count starts that much lower.
                    m_currentGold = PlayerData.m_currencyGold - m_battle.m_dayGoldGain;
                    m_currentCrystals = PlayerData.m_currencyCrystals;
                    // Operator precedence reads this as (lost || (!incremented && battle − 1 !=
                    // 100)) ? 0 : bonus. A win therefore pays the battle bonus when the battle
                    // counter was incremented, or when the finished battle is number 100. The
                    // bonus is looked up at index m_currentBattle − 2, one below the finished
                    // battle's number.
                    m_goldBonus = m_battle.m_isLost || !m_battle.m_battleIncremented && m_battle.m_currentBattle - 1 != 100 ? 0 : ScoreManager.GetGoldBonusForBattle(m_battle.m_currentBattle - 2);
                    m_crystalBonus = m_battle.m_isLost || !m_battle.m_battleIncremented && m_battle.m_currentBattle - 1 != 100 ? 0 : ScoreManager.GetCrystalsBonusForBattle(m_battle.m_currentBattle - 2);

                    m_collectedGold = m_battle.m_dayGoldGain;
                    // m_goldBonus now includes the gold collected in battle for display, but only
                    // the part beyond it is added to PlayerData, since the collected gold was
                    // already paid. Example: 120 collected and a 300 battle bonus give m_goldBonus
                    // 420 and add 300 to the balance.
                    m_goldBonus += m_collectedGold;
 
                    PlayerData.m_currencyGold += m_goldBonus - m_collectedGold;
                    PlayerData.m_currencyCrystals += m_crystalBonus;

                    // Level-up bonuses
                    for (int i = m_currentLevel; i < PlayerData.m_playerLevel; i++)
                    {
                        // Level-up rewards for every level from the old one up to, but not
                        // including, the new one go into PlayerData now. The displayed bonuses
                        // only receive them later in LEVEL_UP_UPDATE_BONUSES, which sums the same
                        // range.
                        PlayerData.m_currencyGold += ScoreManager.GetGoldBonusForLevel(i);
                        PlayerData.m_currencyCrystals += ScoreManager.GetCrystalsBonusForLevel(i);
                    }
                    
                    // Make gold the minimum for battle 1
                    if (!m_battle.m_isLost && m_battle.m_currentBattle == 2 && PlayerData.m_currencyGold < BATTLE_1_MIN_GOLD)
                    {
                        // After battle 1 is won, this tops the balance up to 500 plus a random 1
                        // to 32. Example: 420 gold gives extra = 80 + r, ending between 501 and
                        // 532. The extra also joins m_goldBonus, so the coin count ends at the
                        // saved balance.
                        int extra = (BATTLE_1_MIN_GOLD - PlayerData.m_currencyGold) + UnityEngine.Random.Range(BATTLE_EXPLICIT_GOLD_MIN, BATTLE_EXPLICIT_GOLD_MAX);
                        PlayerData.m_currencyGold += extra;
                        m_goldBonus += extra;
                    }

                    // All XP, level and currency changes are saved here, before any animation
                    // plays; the later states only animate values that are already stored.
                    PlayerData.Save();
                    if (m_firstLevel != PlayerData.m_playerLevel)
                    {
                        EventManager.RaiseOnPlayerLevelUp();
                    }
                    // Stats are reported with the finished battle's number (the current battle
                    // after a loss, the current battle minus one after a win), the win flag, and
                    // whether the level changed.
                    EventManager.RaiseOnBattleOverStatsUpdated(m_battle, m_battle.m_isLost ? m_battle.m_currentBattle : m_battle.m_currentBattle - 1, !m_battle.m_isLost, m_firstLevel != PlayerData.m_playerLevel);
                    
                    // Initial value's
                    m_currentGoldBonus = m_collectedGold;
                    m_currentCrystalBonus = 0;
                    // The bonus labels start at the collected gold and zero crystals;
                    // LEVEL_UP_UPDATE_BONUSES counts them up from m_currentGoldBonus and
                    // m_currentCrystalBonus.
                    m_goldBonusLabel.text = string.Format("{0:n0}", m_currentGoldBonus);
                    m_crystalBonusLabel.text = string.Format("{0:n0}", m_currentCrystalBonus);

                    // Coins
                    foreach (UISprite coin in m_coins)
                    {
                        NGUITools.SetActive(coin.gameObject, false);
                    }
                    foreach (UISprite coin in m_crystals)
                    {
                        NGUITools.SetActive(coin.gameObject, false);
                    }

                    // Mascots
                    m_jup.gameObject.SetActive(false);
                    m_mars.gameObject.SetActive(false);

                    // fb 
                    if (GameManager.instance.m_facebook.IsLoggedIn())
                    {
                        // fb
                        this.m_facebookFriendsView.parent.gameObject.SetActive(true);
                        this.m_facebookConnectButton.gameObject.SetActive(false);
                        this.m_facebookConnectLabel.gameObject.SetActive(false);
                        this.m_facebookLoadingLabel.gameObject.SetActive(false);
                        int lastBattle = m_battle.m_isLost ? m_battle.m_currentBattle : m_battle.m_currentBattle - 1;
                        this.m_inviteButton.gameObject.SetActive(false);

                        // With a Facebook session, the friend list for the finished battle is
                        // built now and then hidden without cleaning, so TITLE_APPEARS can reveal
                        // it with ShowPreviousData instead of rebuilding it. AttachButtons runs
                        // after Show has filled the view.
                        SimpleDBManager.instance.Save();
                        this.m_facebookFriendsView.Clean();
                        this.m_facebookFriendsView.Show(lastBattle, m_battle.m_highScore);
                        this.AttachButtons();

                        this.m_facebookFriendsView.HideWithoutCleaning();
                    }
                    else
                    {
                        this.m_facebookFriendsView.parent.gameObject.SetActive(false);
                        // Without a session, the connect button and label follow
                        // PlayerData.m_socialNetworksEnabled, and OnFacebookAuth and
                        // OnSimpleDBGotFriends update them later.
                        this.m_facebookConnectButton.gameObject.SetActive(PlayerData.m_socialNetworksEnabled);
                        this.m_facebookConnectLabel.gameObject.SetActive(PlayerData.m_socialNetworksEnabled);
                        this.m_facebookLoadingLabel.gameObject.SetActive(false);
                        this.m_inviteButton.gameObject.SetActive(false);
                    }
                    this.m_livesHearthRed.gameObject.SetActive(false);
                    this.m_livesHearthAnim.gameObject.SetActive(false);
                    this.m_livesHearthRedAnim.gameObject.SetActive(false);
                    break;
                }
            case State.TRANSITION_IN:
                {
                    break;
                }
            case State.TRANSITION_IN_DELAY:
                {
                    // The overlay is switched off here, after TRANSITION_IN has faded its alpha to
                    // 0.
                    NGUITools.SetActive(m_overlay.gameObject, false);
                    break;
                }
            case State.TITLE_APPEARS:// Title stamp animation
                {
                    // battle is the finished battle's number: m_currentBattle after a loss and
                    // m_currentBattle − 1 after a win. The title, stats, review prompt and sharing
                    // use the same rule.
                    int battle = m_battle.m_isLost ? m_battle.m_currentBattle : m_battle.m_currentBattle - 1;
                    if (GameManager.instance.m_facebook.IsLoggedIn())
                    {
                        if (GameManager.DEBUG_ENABLED)
                        {
                            Debug.Log("ScreenGameOver :: Showing facebook friends");
                        }
                        this.m_facebookFriendsView.ShowPreviousData();
                        // The invite button appears when no friends list exists for that battle,
                        // or when the list has fewer than MAX_FRIENDS_INVITE (3) entries.
                        this.m_inviteButton.gameObject.SetActive((GameManager.instance.m_facebook.GetFriendsAtBattle(battle) == null || GameManager.instance.m_facebook.GetFriendsAtBattle(battle).Count < MAX_FRIENDS_INVITE));
                    }

                    // m_jup shows after a win and m_mars after a loss; INITIAL and the trophy view
                    // hide both.
                    m_jup.gameObject.SetActive(!m_battle.m_isLost);
                    m_mars.gameObject.SetActive(m_battle.m_isLost);
                    // Title
                    m_titleLabel.text = string.Format("{0} {1} {2}", StringManager.Instance.GetString("GAME_OVER_TITLE"), m_battle.m_isLost ? m_battle.m_currentBattle.ToString() : (m_battle.m_currentBattle - 1).ToString(), m_battle.m_isLost ? StringManager.Instance.GetString("GAME_OVER_TITLE_LOST") : StringManager.Instance.GetString("GAME_OVER_TITLE_WON"));
                    m_titleLabel.color = m_battle.m_isLost ? Color.red : Color.white;
                    I18NManager.instance.LocalizeLabel(m_titleLabel);

                    // The label's scene scale is read once and truncated to int, with -1 meaning
                    // it has not been read yet. Later shows reuse the value, and by then the
                    // previous stamp has left the label at that same scale.
                    if (m_titleMinScale == -1)
                    {
                        m_titleMinScale = (int)m_titleLabel.transform.localScale.y;
                    }
                    NGUITools.SetActive(m_titleLabel.gameObject, true);
                    SoundManager.PlaySound(audio, TITLE_STAMP_SOUND_ID, false, false, 0.0f);
                    break;
                }
            case State.TITLE_APPEARS_DELAY:
                {
                    // Once the title has stamped in, the review prompt receives the finished
                    // battle's number and whether it was won.
                    ReviewManager.ShowReviewPrompt(m_battle.m_isLost ? m_battle.m_currentBattle : m_battle.m_currentBattle - 1, !m_battle.m_isLost);
                    break;
                }
            case State.RED_HEARTH_GLOW:
                {
                    // The red heart starts invisible, and the moving hearts are hidden at their
                    // start position. The glow therefore begins from white text and alpha 0, and
                    // the slide starts from RED_HEARTH_ANIM_START.
                    this.m_livesHearthRed.gameObject.SetActive(true);
                    this.m_livesHearthRed.alpha = 0;
                    this.m_topBar.m_livesCount.color = Color.white; 
                    this.m_livesHearthRedAnim.gameObject.SetActive(false);
                    this.m_livesHearthAnim.gameObject.SetActive(false);
                    this.m_livesHearthAnim.transform.localPosition = RED_HEARTH_ANIM_START;
                    this.m_livesHearthRedAnim.transform.localPosition = RED_HEARTH_ANIM_START;
                    m_hearthGlowTimer = 0.0f;
                    break;
                }
            case State.RED_HEART_ANIMATE:
                {
                    this.m_livesHearthRed.gameObject.SetActive(false);
                    this.m_topBar.m_livesCount.color = Color.white; 
                    this.m_livesHearthRedAnim.gameObject.SetActive(true);
                    this.m_livesHearthAnim.gameObject.SetActive(true);
                    this.m_livesHearthAnim.alpha = 1;
                    this.m_livesHearthRedAnim.alpha = 1;
                    break;
                }
            case State.BAR_FILLING:// Initialize experience bar filling
                {
                    if (PlayerData.m_playerLevel > m_currentLevel)
                    {
                        // When the final level is above the one being shown, the bar fills to the
                        // top and the level-up sequence follows; otherwise it stops at the new
                        // XP's share of the span.
                        m_leveledUp = true;
                        m_endFill = 1.0f;// Fill to top
                    }
                    else
                    {
                        m_leveledUp = false;
                        m_endFill = ((float)(PlayerData.m_playerTotalXp - ExperienceManager.GetXpForLevel(m_currentLevel)) / (float)(ExperienceManager.GetXpForLevel(m_currentLevel + 1) - ExperienceManager.GetXpForLevel(m_currentLevel)));
                    }
                    // m_startFill comes from m_oldXp. That is the old total on the first pass and
                    // the new level's base after each level-up, so later passes start from 0.
                    m_startFill = ((float)(m_oldXp - ExperienceManager.GetXpForLevel(m_currentLevel)) / (float)(ExperienceManager.GetXpForLevel(m_currentLevel + 1) - ExperienceManager.GetXpForLevel(m_currentLevel)));
                    
                    // The fill time scales with the distance, using BAR_FILLING's 1 second for a
                    // full bar. Example: a start of 0.25 and an end of 0.75 take 0.5 seconds,
                    // while equal start and end give 0, so the fill ends on the next Update.
                    m_barFillDuration = STATE_DURATION[((int)m_state)] * (m_endFill - m_startFill);
                    SoundManager.PlaySound(audio, XP_RAISING_SOUND_ID, true, false, 0.0f);
                    break;
                }
            case State.BAR_FILLING_DELAY:
                {
                    SoundManager.StopSound(audio);
                    break;
                }
            case State.LEVEL_UP_RAYS_APPEAR:
                {
                    // Rays only appear after a win, but the LEVEL UP label and its sound play
                    // either way.
                    NGUITools.SetActive(m_rayOne.gameObject, !m_battle.m_isLost);
                    NGUITools.SetActive(m_rayTwo.gameObject, !m_battle.m_isLost);
                    
                    m_rayOne.alpha = 0.0f;
                    m_rayTwo.alpha = 0.0f;

                    NGUITools.SetActive(m_levelUpLabel.gameObject, true);

                    m_levelUpLabel.alpha = 1.0f;
                    
                    SoundManager.PlaySound(audio, LEVELUP_STAMP_SOUND_ID, false, false, 0.0f);
                    break;
                }
            case State.LEVEL_UP_RAYS_APPEAR_DELAY:
                {
                    break;
                }
            case State.LEVEL_UP_RAYS_SHOWING:
                {
                    // Ray alpha is held at 0.5, the value the appear state ended on.
                    m_rayOne.alpha = RAY_MAX_ROTATION_FAST;
                    m_rayTwo.alpha = RAY_MAX_ROTATION_FAST;
                    break;
                }
            case State.LEVEL_UP_RAYS_SHOWING_DELAY:
                {
                    break;
                }
            case State.LEVEL_UP_RAYS_DISAPPEAR:
                {
                    break;
                }
            case State.LEVEL_UP_RAYS_DISAPPEAR_DELAY:
                {
                    break;
                }
            case State.LEVEL_UP_GLOW_APPEAR:// Level-up text event
                {
                    // The label's current colour is copied before it glows, so TEXT_GLOW_DISAPPEAR
                    // can return to it.
                    m_levelLabelOrigColor = new Color(m_levelLabel.color.r, m_levelLabel.color.g, m_levelLabel.color.b, m_levelLabel.color.a);
                    break;
                }
            case State.LEVEL_UP_GLOW_APPEAR_DELAY:
                {
                    break;
                }
            case State.LEVEL_UP_TEXT_GLOW_DISAPPEAR:
                {
                    // The text switches to the next level here, while the label is white and
                    // large; m_currentLevel itself only increments in LEVEL_UP_BAR_GLOW_DISAPPEAR.
                    m_levelLabel.text = string.Format("{0} {1}", StringManager.Instance.GetString("LEVEL"), (m_currentLevel + 1).ToString());
                    I18NManager.instance.LocalizeLabel(m_levelLabel);
                    break;
                }
            case State.LEVEL_UP_TEXT_GLOW_DISAPPEAR_DELAY:
                {
                    break;
                }
            case State.LEVEL_UP_UPDATE_BONUSES:
                {
                    for (int i = m_firstLevel; i < PlayerData.m_playerLevel; i++)
                    {
                        // Adds the level-up rewards to the display totals, summing the same levels
                        // that INITIAL already added to PlayerData.
                        m_goldBonus += ScoreManager.GetGoldBonusForLevel(i);
                        m_crystalBonus += ScoreManager.GetCrystalsBonusForLevel(i);
                    }
                    if (PlayerData.m_playerLevel > m_firstLevel)
                    {
                        // The pulse sound plays only when at least one level was gained.
                        SoundManager.PlaySound(audio, GOLD_PULSE_EFFECT_SOUND_ID, false, false, 0.0f);
                    }
                    break;
                }
            case State.LEVEL_UP_UPDATE_BONUSES_DELAY:
                {
                    break;
                }
            case State.LEVEL_UP_BAR_GLOW_DISAPPEAR:
                {
                    // The level the bar represents advances by one, and its base XP becomes the
                    // next pass's starting point. The label resets to base over the following
                    // threshold, for example 2,000/3,000.
                    m_currentLevel++;
                    m_oldXp = ExperienceManager.GetXpForLevel(m_currentLevel);
                    m_levelXpLabel.text = string.Format("{0}/{1}", ( string.Format("{0:n0}", m_oldXp)), ( string.Format("{0:n0}", (ExperienceManager.GetXpForLevel(m_currentLevel + 1)))));
                    break;
                }
            case State.LEVEL_UP_BAR_GLOW_DISAPPEAR_DELAY:
                {
                    break;
                }
            case State.COINS_MOVE:
                {
                    // Each flight starts with a fresh list and counter. CRYSTALS_MOVE resets the
                    // same shared fields, so the two flights never mix coins.
                    m_coinsTimer = 0.0f;
                    m_currentCoin = 0;
                    m_activeCoins = new List<AnimatingCoin>();
                    if (m_goldBonus > 0)
                    {
                        SoundManager.PlaySound(audio, GOLD_RISING_EFFECT_SOUND_ID, true, false, 0.0f);
                    }
                    break;
                }
            case State.COINS_MOVE_DELAY:
                {
                    SoundManager.StopSound(audio);
                    break;
                }
            case State.CRYSTALS_MOVE:
                {
                    m_coinsTimer = 0.0f;
                    m_currentCoin = 0;
                    m_activeCoins = new List<AnimatingCoin>();
                    if (m_crystalBonus > 0)
                    {
                        SoundManager.PlaySound(audio, CRYSTAL_RISING_EFFECT_SOUND_ID, true, false, 0.0f);
                    }
                    break;
                }
            case State.CRYSTALS_MOVE_DELAY:
                {
                    SoundManager.StopSound(audio);
                    break;
                }
            case State.ITEMS_UNLOCKED:
                {
                    // Unlocked items are counted again now that PlayerData holds the new level and
                    // currency. If the count has not grown, the check mark is skipped by jumping
                    // straight to DONE from inside SetState.
                    m_itemsAfter = m_armory.CheckUnlockedItems(ScreenArmory.Tabs.ALL);
                    m_availableItems = m_armory.CheckAvailableItems(ScreenArmory.Tabs.ALL);

                    NGUITools.SetActive(m_storeUpdates.gameObject, false);
                    NGUITools.SetActive(m_storeUpdatesLabel.gameObject, false);

                    if (m_itemsAfter > m_itemsBefore)
                    {
                        NGUITools.SetActive(m_itemsUnlocked.gameObject, true);
                    }
                    else
                    {
                        SetState(State.DONE);
                    }
                    break;
                }
            case State.ITEMS_UNLOCKED_DELAY:
                {
                    // ITEMS_UNLOCKED_DELAY has duration 0 and m_timer was just reset to 0, so this
                    // check passes at once and DONE follows on entry.
                    if (m_timer >= STATE_DURATION[((int)m_state)])
                    {
                        SetState(State.DONE);
                    }
                    break;
                }
            case State.TROPHY_WON_VIEW:
                {
                    if (GameManager.DEBUG_ENABLED) { Debug.Log(string.Format("Game over Screen :: Showing trophy won view :: battle = {0} :: trophy index = {1}",
                            m_battle.m_currentBattle, m_trophyIndex)); }

                    this.m_jup.gameObject.SetActive(false);
                    this.m_mars.gameObject.SetActive(false);
                    // The trophy view gets the finished battle's number and the rank that
                    // CheckTrophyConditions stored in m_trophyIndex; the mascots stay hidden while
                    // it shows.
                    this.m_trophyWonView.ShowTrophyWon(m_battle.m_isLost ? m_battle.m_currentBattle : m_battle.m_currentBattle - 1, this.m_trophyIndex);
                    this.AttachButtons();
                    break;
                }
            case State.DONE:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Routes clicks by the GameObject's name; any name not matched by an earlier branch falls
    /// through to the trophy view's own handler.
    /// </summary>
    public override void OnClick(GameObject button)
    {
        base.OnClick(button);

        // Continue leads to the current promotion if there is one, and otherwise to the store's
        // Upgrades tab, with the overlay shown opaque to cover the switch.
        if (button.name == "ButtonContinue")// Store transition
        {
            if (GameManager.instance.m_promotionsManager != null && GameManager.instance.m_promotionsManager.GetPromotion() != null)
            {
                NGUITools.SetActive(m_overlay.gameObject, true);
                m_overlay.alpha = 1.0f;
                m_menuManager.SetScreen("ScreenPromotion", string.Empty, true);
            }
            else
            {
                NGUITools.SetActive(m_overlay.gameObject, true);
                m_overlay.alpha = 1.0f;
                m_menuManager.SetScreen("ScreenArmory", "Upgrades", true);
                EventManager.RaiseOnOpenedStore(GetType().ToString());
            }
        }
        else if (button.name == "TopBarCrystalsButton" || button.name == "TopBarGoldButton")
        {
            // The top-bar currency buttons follow the same rule but open the store's Crystals tab.
            if (GameManager.instance.m_promotionsManager != null && GameManager.instance.m_promotionsManager.GetPromotion() != null)
            {
                NGUITools.SetActive(m_overlay.gameObject, true);
                m_overlay.alpha = 1.0f;
                m_menuManager.SetScreen("ScreenPromotion", string.Empty, true);
            }
            else
            {
                NGUITools.SetActive(m_overlay.gameObject, true);
                m_overlay.alpha = 1.0f;
                m_menuManager.SetScreen("ScreenArmory", "Crystals", true);
                EventManager.RaiseOnOpenedStore(GetType().ToString());
            }
        }
        else if (button.name == "ButtonReport")
        {
            // UserReport is found by type at the time of the click.
            UserReport report = FindObjectOfType(typeof(UserReport)) as UserReport;
            report.SendEmail();
        }
        else if (button.name == "ButtonFacebookShare")// FB Share
        {
            string title = StringManager.Instance.GetString("FACEBOOK_MESSAGE_TITLE");
            string body = StringManager.Instance.GetString("FACEBOOK_MESSAGE_BODY");
            // The message body's {battle_num} and {score} placeholders are replaced with the
            // finished battle's number and with the battle score formatted with group separators.
            body = body.Replace("{battle_num}", m_battle.m_isLost ? m_battle.m_currentBattle.ToString() : (m_battle.m_currentBattle - 1).ToString());
            body = body.Replace("{score}", string.Format("{0:n0}", m_battle.m_battleScore));
            
            string link = StringManager.Instance.GetString("FACEBOOK_MESSAGE_LINK");
            string imageUrl = StringManager.Instance.GetString("FACEBOOK_MESSAGE_IMAGE");
            if (GameManager.instance.m_facebook != null)
            {
                GameManager.instance.m_facebook.PostMessage(link, title, imageUrl, body);
            }
        }
        else if (button.name == "ButtonEveryplay")// Everyplay Share
        {
        }
        else if (button.name == "ButtonFacebookLoginGameOver")
        {
            // The login is tagged with the source "GameOver"; OnFacebookAuth handles a successful
            // result.
            GameManager.instance.m_facebook.Login("GameOver");
        }
        else if (button.name.Contains("BragButton"))
        {
            // Any button whose name contains BragButton belongs to the friends view, which handles
            // it by name.
            this.m_facebookFriendsView.OnClick(button.name);
        }
        else if (button.name == this.m_inviteButton.name)
        {
            // The invite button is matched against its own object's name rather than a fixed
            // string.
            GameManager.instance.m_facebook.InviteFriends(StringManager.Instance.GetString("FACEBOOK_INVITE"));
        }
        else if (button.name == "ButtonClose")
        {
            // Closing the trophy hides the view and re-enters TITLE_APPEARS from whatever state is
            // current.
            this.m_trophyWonView.Hide();
            SetState(State.TITLE_APPEARS);
        }
        else
        {
            this.m_trophyWonView.OnClick(button.name);
        }
    }

    /// <summary>
    /// Reacts to a Facebook login result. On success, the connect controls give way to the loading
    /// label until OnSimpleDBGotFriends fills in the friends; a failed login changes nothing here.
    /// </summary>
    private void OnFacebookAuth(bool login, string source)
    {
        if (login)
        {
            this.m_facebookConnectButton.gameObject.SetActive(false);
            this.m_facebookConnectLabel.gameObject.SetActive(false);
            this.m_facebookLoadingLabel.gameObject.SetActive(true);
        }
    }

    #endregion

    #region Trophy Won

    /// <summary>
    /// Decides whether to show the trophy view before the title. The player must be logged in to
    /// Facebook and have won, and the finished battle must have a rank of 0 to 3 that beats the
    /// stored previous rank or has no previous rank (-1). The friends list must also be non-empty.
    /// On success the rank is recorded in m_trophyIndex, the battle history and
    /// m_battle.m_previousRank, so an equal rank cannot win again. Any exception returns false.
    /// </summary>
    private bool CheckTrophyConditions()
    {
        try
        {
            if (GameManager.instance.m_facebook.IsLoggedIn() && !m_battle.m_isLost)
            {
                if (m_battle == null)
                {
                    m_battle = FindObjectOfType(typeof(BattleManager)) as BattleManager;
                }
                // The outer test requires a won battle, so this is m_currentBattle − 1.
                int lastBattle = m_battle.m_isLost ? m_battle.m_currentBattle : m_battle.m_currentBattle - 1;
                if (GameManager.DEBUG_ENABLED) { Debug.Log(string.Format("ScreenGameOver :: Checking trophy conditions :: last battle = {0} :: previous rank = {1} :: current rank = {2}",
                    lastBattle, m_battle.m_previousRank, lastBattle != -1 ? GameManager.instance.m_facebook.GetPlayerRank(lastBattle) : -1));}
                int rank = -1;
                if (lastBattle != -1)
                {
                    rank = GameManager.instance.m_facebook.GetPlayerRank(lastBattle);
                }
                if (lastBattle != -1)
                {
                    // Example: a previous rank of 5 and a current rank of 2 passes; a previous
                    // rank of 2 and a current rank of 2 does not, since the rank must strictly
                    // improve.
                    if (rank > -1 && ((m_battle.m_previousRank > rank) ||
                        (m_battle.m_previousRank == -1)))
                    {
                        if (rank <= 3)
                        {
                            List<FacebookFriendScore> friends = GameManager.instance.m_facebook.GetFriendsAtBattle(lastBattle);
                            if (GameManager.DEBUG_ENABLED) { Debug.Log(string.Format("ScreenGameOver :: Trophy won conditions are mat :: friends count = {0}", friends != null ? friends.Count : 0)); }
                            if (friends != null && friends.Count > 0)
                            {
                                this.m_trophyIndex = rank;
                                // The rank is stored in the history entry at index lastBattle − 1.
                                PlayerData.m_battlesHistory[lastBattle - 1].facebookRank = rank;
                                m_battle.m_previousRank = rank;
                                return true;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Errors while reading Facebook data are logged only when debugging is enabled, and
            // they count as no trophy.
            if (GameManager.DEBUG_ENABLED) { Debug.Log("ScreenMap :: exception getting trophy data = " + e); }
        }

        return false;
    }

    /// <summary>
    /// Runs when the friends data arrives. With a session, it rebuilds the friends view for the
    /// finished battle and sets the invite button; without one, it restores the connect controls
    /// and hides the view. Exceptions are logged and ignored.
    /// </summary>
    private void OnSimpleDBGotFriends()
    {
        try
        {
            if (GameManager.instance.m_facebook.IsLoggedIn())
            {
                this.m_facebookFriendsView.parent.gameObject.SetActive(true);
                this.m_facebookConnectButton.gameObject.SetActive(false);
                this.m_facebookConnectLabel.gameObject.SetActive(false);
                this.m_facebookLoadingLabel.gameObject.SetActive(false);
                int lastBattle = m_battle.m_isLost ? m_battle.m_currentBattle : m_battle.m_currentBattle - 1;
                // The invite button shows while fewer than three friends have played this battle;
                // none at all gives null.
                this.m_inviteButton.gameObject.SetActive(GameManager.instance.m_facebook.GetFriendsAtBattle(lastBattle) == null || GameManager.instance.m_facebook.GetFriendsAtBattle(lastBattle).Count < MAX_FRIENDS_INVITE);
                // Unlike INITIAL, this path does not call HideWithoutCleaning, so the rebuilt view
                // stays visible at once, whatever state the animation is in.
                this.m_facebookFriendsView.Clean();
                this.m_facebookFriendsView.Show(lastBattle, m_battle.m_highScore);
                this.AttachButtons();
            }
            else
            {
                this.m_facebookConnectButton.gameObject.SetActive(PlayerData.m_socialNetworksEnabled);
                this.m_facebookConnectLabel.gameObject.SetActive(PlayerData.m_socialNetworksEnabled);
                this.m_facebookLoadingLabel.gameObject.SetActive(false);
                this.m_inviteButton.gameObject.SetActive(false);
                this.m_facebookFriendsView.Hide();
            }
        }
        catch (Exception e)
        {
            Debug.Log("ScreenGameOver :: Exception setting FB friends = " + e);
        }
    }

    #endregion

    #region Nested Types

    /// <summary>
    /// One flying sprite and its elapsed flight time. Because it is a class, advancing time through
    /// the foreach variable in Update changes the stored object; a struct's foreach variable could
    /// not be assigned that way.
    /// </summary>
    public class AnimatingCoin
    {
        public UISprite coin;
        public float time;

        public AnimatingCoin(UISprite coin, float time)
        {
            this.coin = coin;
            this.time = time;
        }
    }

    /// <summary>
    /// The order of these members must match STATE_DURATION, which is indexed by (int)m_state, and
    /// Update's comparison with RED_HEARTH_GLOW also depends on it. Most states follow the listed
    /// order, but TITLE_APPEARS_DELAY can skip the heart states, and BAR_FILLING_DELAY chooses
    /// between the level-up loop and LEVEL_DELAY_BEFORE_BONUSES. LEVEL_UP_BAR_GLOW_DISAPPEAR_DELAY
    /// loops back to BAR_FILLING, and TROPHY_WON_VIEW is entered after the fade and left for
    /// TITLE_APPEARS.
    /// </summary>
    private enum State
    {
        INITIAL,
        TRANSITION_IN,
        TRANSITION_IN_DELAY,
        TITLE_APPEARS,
        TITLE_APPEARS_DELAY,
        RED_HEARTH_GLOW,
        RED_HEART_ANIMATE,
        BAR_FILLING,
        BAR_FILLING_DELAY,
        LEVEL_UP_RAYS_APPEAR,
        LEVEL_UP_RAYS_APPEAR_DELAY,
        LEVEL_UP_RAYS_SHOWING,
        LEVEL_UP_RAYS_SHOWING_DELAY,
        LEVEL_UP_RAYS_DISAPPEAR,
        LEVEL_UP_RAYS_DISAPPEAR_DELAY,
        LEVEL_UP_GLOW_APPEAR,
        LEVEL_UP_GLOW_APPEAR_DELAY,
        LEVEL_UP_TEXT_GLOW_DISAPPEAR,
        LEVEL_UP_TEXT_GLOW_DISAPPEAR_DELAY,
        LEVEL_DELAY_BEFORE_BONUSES,
        LEVEL_UP_UPDATE_BONUSES,
        LEVEL_UP_UPDATE_BONUSES_DELAY,
        LEVEL_UP_BAR_GLOW_DISAPPEAR,
        LEVEL_UP_BAR_GLOW_DISAPPEAR_DELAY,
        COINS_MOVE,
        COINS_MOVE_DELAY,
        CRYSTALS_MOVE,
        CRYSTALS_MOVE_DELAY,
        ITEMS_UNLOCKED,
        ITEMS_UNLOCKED_DELAY,
        TROPHY_WON_VIEW,
        DONE
    }

    #endregion

    #region Public Instance Fields

    /// <summary>
    /// Prefab for friend entries, passed to both the friends view and the trophy view in Awake.
    /// </summary>
    public GameObject m_facebookFriendPrefab;

    #endregion

    // Sound ID's
    private string TITLE_STAMP_SOUND_ID = "GAME_OVER_TITLE_STAMP";
    /// <summary>
    /// Sound identifiers passed to SoundManager.PlaySound with this component's audio.
    /// </summary>
    private string LEVELUP_STAMP_SOUND_ID = "GAME_OVER_LEVELUP_STAMP";
    private string XP_RAISING_SOUND_ID = "GAME_OVER_XP_RAISING_SOUND";
    private string GOLD_RISING_EFFECT_SOUND_ID = "GAME_OVER_GOLD_RISING";
    private string CRYSTAL_RISING_EFFECT_SOUND_ID = "GAME_OVER_GOLD_RISING";
    private string GOLD_PULSE_EFFECT_SOUND_ID = "GAME_OVER_GOLD_PULSE";
    private string CRYSTAL_PULSE_EFFECT_SOUND_ID = "GAME_OVER_GOLD_PULSE";

    //Coins
    private float COIN_FLIGHT_DURATION = 0.5f;
    /// <summary>
    /// With ten coins and a new one every 0.125 seconds, the tenth leaves about 1.25 seconds in and
    /// lands around 1.75.
    /// </summary>
    private float COIN_SPAWN_TIME = 0.125f;
    /// <summary>
    /// Coins fade out over the last 0.25 seconds of their 0.5-second flight.
    /// </summary>
    private float COIN_FADE_START_TIME = 0.25f;

    /// <summary>
    /// Direction of the current heart pulse half: true moves toward red, and the value flips every
    /// RED_HEARTH_PULSE_DURATION.
    /// </summary>
    private bool m_fadingIn = true;

    #region Private Instance Fields
    // Generic
    private State m_state;
    /// <summary>
    /// Seconds since the last SetState; Update adds deltaTime to it each frame.
    /// </summary>
    private float m_timer;

    // Level Managers
    private BattleManager m_battle;
    private ScreenArmory m_armory;
    private EveryPlayManager m_everyplay;

    // Item checks
    private int m_itemsBefore;
    /// <summary>
    /// m_itemsBefore and m_itemsAfter are the armory's unlocked-item counts before and after the
    /// rewards; only a higher count afterwards shows the check mark.
    /// </summary>
    private int m_itemsAfter;
    private int m_availableItems;

    // Top Bar
    private TopBar m_topBar;

    // Shadow overlay
    private UISprite m_overlay;

    // Title
    private UILabel m_titleLabel;
    /// <summary>
    /// -1 until TITLE_APPEARS reads the title's scene scale.
    /// </summary>
    private int m_titleMinScale = -1;
    /// <summary>
    /// INITIAL overwrites these starting values before any state reads them. After INITIAL,
    /// m_goldBonus holds the battle bonus plus the collected gold, and LEVEL_UP_UPDATE_BONUSES adds
    /// the level rewards to both fields.
    /// </summary>
    private int m_goldBonus = 1000;
    private int m_crystalBonus = 10;

    // Bar text
    private UISprite m_levelBar;
    private UISprite m_levelBarOverlay;
    private UILabel m_levelLabel;
    private UILabel m_levelUpLabel;
    private UILabel m_levelXpLabel;
    /// <summary>
    /// True while the current bar pass fills to the top because more levels remain; BAR_FILLING's
    /// setup decides it.
    /// </summary>
    private bool m_leveledUp;
    /// <summary>
    /// Fill fractions of the current level's span at the start and end of the current bar pass.
    /// </summary>
    private float m_startFill;
    private float m_endFill;
    /// <summary>
    /// XP where the current bar pass starts: the pre-battle total at first, then each new level's
    /// base.
    /// </summary>
    private int m_oldXp;
    private int m_earnedXp;
    /// <summary>
    /// m_currentLevel is the level the bar is showing and grows by one per level-up pass.
    /// m_firstLevel stays at the level held before the battle and is used for the bonus sums and
    /// the level-up check.
    /// </summary>
    private int m_currentLevel;
    private int m_firstLevel;
    /// <summary>
    /// Seconds for the current bar pass: BAR_FILLING's duration times the fill distance.
    /// </summary>
    private float m_barFillDuration;
    private Color m_levelLabelOrigColor;
    private UILabel m_goldBonusLabel;
    private UILabel m_crystalBonusLabel;
    /// <summary>
    /// Values the bonus labels currently show; LEVEL_UP_UPDATE_BONUSES counts from these up to
    /// m_goldBonus and m_crystalBonus.
    /// </summary>
    private int m_currentGoldBonus = 1000;
    private int m_currentCrystalBonus = 10;

    /// <summary>
    /// Reference to the red heart in the top bar.
    /// </summary>
    private UISprite m_livesHearthRed;

    /// <summary>
    /// The heart with the gold border and white background that is animated in when you use a life and get red lives in the top bar.
    /// </summary>
    private UISprite m_livesHearthAnim;

    /// <summary>
    /// The heart with the gold border and red background that is animated in when you use a life and get red lives in the top bar.
    /// </summary>
    private UISprite m_livesHearthRedAnim;

    /// <summary>
    /// Used by the red heart glow state.
    /// </summary>
    private float m_hearthGlowTimer;

    // Rays
    private UISprite m_rayOne;
    private UISprite m_rayTwo;

    // Coins
    private UISprite m_goldCoin;
    private UISprite m_crystal;
    private UISprite[] m_coins;
    private UISprite[] m_crystals;
    /// <summary>
    /// Index of the next clone to launch in the active flight. Gold and crystals share it, and it
    /// is reset whenever a flight starts.
    /// </summary>
    private int m_currentCoin;
    /// <summary>
    /// Time since the last coin launched.
    /// </summary>
    private float m_coinsTimer;
    /// <summary>
    /// Balances the top-bar counts start from: gold before the collected gold was paid, and
    /// crystals before the battle's rewards.
    /// </summary>
    private int m_currentGold;
    private int m_currentCrystals;
    /// <summary>
    /// Gold picked up during the battle, which PlayerData already holds before this screen runs.
    /// </summary>
    private int m_collectedGold;
    /// <summary>
    /// Coins in flight. Entries are removed after landing, and the list is recreated at the start
    /// of each flight.
    /// </summary>
    private List<AnimatingCoin> m_activeCoins;

    // Store Updates
    private UISprite m_storeUpdates;
    private UILabel m_storeUpdatesLabel;

    // Unlocked Items
    private Transform m_itemsUnlocked;

    // Buttons
    private UIImageButton m_facebookShare;
    private UIImageButton m_everyplayShare;
    private UIImageButton m_reportButton;

    /// <summary>
    /// The Jup mascot.
    /// </summary>
    private UITexture m_jup;

    /// <summary>
    /// The Mars mascot.
    /// </summary>
    private UITexture m_mars; 

    /// <summary>
    /// The view that displays the friends you can brag to.
    /// </summary>
    private FacebookFriendsView m_facebookFriendsView;
    private UIImageButton m_facebookConnectButton;
    private UILabel m_facebookConnectLabel;
    private UILabel m_facebookLoadingLabel;
    private UIImageButton m_inviteButton;

    /// <summary>
    /// Trophy won view.
    /// </summary>
    private BattleStartView m_trophyWonView;

    /// <summary>
    /// The index of the trophy won.
    /// </summary>
    private int m_trophyIndex;
    #endregion
}
