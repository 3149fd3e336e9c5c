using UnityEngine;

public class TutorialAnimationBuyLightningArrow : TutorialAnimationBase
{
    private enum State
    {
        INACTIVE,           // Status before the Awake call (shouldn't occur)
        INITIAL,            // Transforms into HIDDEN
        HIDDEN,             // Remains hidden until its enabled

        MOVING,             // Moving from the left to the right, until reaches the buy button
        WAIT,                // Waits a given time after the box is displayed on the button
        DONE,
    };

    /// <summary>
    /// Example: one MOVING plus WAIT loop takes 0.5 + 0.5 = 1 second, so this value spans about 100
    /// loops.
    /// </summary>
    private const float ANIMATION_DURATION = 100.0f;           // Time that the overall animation lasts before its stopped
    private const float MOVING_DURATION = 0.5f;                // Movement duration time
    private const float WAIT_DURATION = 0.5f;                    // Wait time duration on position before fading

    /// <summary>
    /// Starts as INACTIVE, the enum default. Update does nothing until Show sets MOVING.
    /// </summary>
    private State m_state;                                  // Current state

    private UISprite m_arrow;
    private Vector3 m_arrowInitialPos;
    private Vector3 m_arrowDestinationPos;


    private float m_animationOverallTimer;                   // Timer for the overall animation ( when it reaches x seconds, all animation is disabled )
    private float m_timer;                                  // General purpose timer
    private float m_lastUpdate;                                 // Last update time
    private float m_dt;                                         // Difference of time between last call

    // Use this for initialization
    public override void Awake()
    {
        base.Awake();

        LoadComponents();
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();

        // Uses real time, so the arrow keeps moving when Time.timeScale is 0. The value is
        // measured every frame in every state, so only the time since the previous Update counts.
        m_dt = Time.realtimeSinceStartup - m_lastUpdate;
        m_lastUpdate = Time.realtimeSinceStartup;

        switch (m_state)
        {
            case State.INACTIVE:
                break;

            case State.INITIAL:
                SetState(State.HIDDEN);
                break;

            case State.HIDDEN:
                break;

            case State.MOVING:
                if (m_animationOverallTimer >= ANIMATION_DURATION)
                {
                    SetState(State.DONE);
                }
                m_animationOverallTimer += m_dt;

                m_timer += m_dt;
                // Eases from the position recorded at load toward the destination over
                // MOVING_DURATION. Because m_timer restarts at 0, each MOVING pass starts again
                // from the initial position.
                m_arrow.transform.localPosition = Easing.Apply(m_arrowInitialPos, m_arrowDestinationPos, m_timer, MOVING_DURATION, EasingType.LINEAR);

                if (m_timer >= MOVING_DURATION)
                {
                    SetState(State.WAIT);
                }
                break;

            case State.WAIT:
                if (m_animationOverallTimer >= ANIMATION_DURATION)
                {
                    SetState(State.DONE);
                }
                m_animationOverallTimer += m_dt;

                m_timer += m_dt;
                if (m_timer >= WAIT_DURATION)
                {
                    // Returns to MOVING, so the arrow keeps repeating its slide toward the button.
                    SetState(State.MOVING);
                }
                break;
        }
    }

    /// <summary>
    /// Shows the animation
    /// </summary>
    public override void Show()
    {
        base.Show();

        m_animationOverallTimer = 0.0f;
        // SetState resets m_timer anyway. The overall timer is only reset here, so each Show
        // restarts the overall limit.
        m_timer = 0.0f;

        SetState(State.MOVING);
    }

    /// <summary>
    /// Hides the animation
    /// </summary>
    public override void Hide()
    {
        base.Hide();

        SetState(State.DONE);
    }

    /// <summary>
    /// Sets the current animation state
    /// </summary>
    /// <param name="state">State to set</param>
    private void SetState(State state)
    {
        m_state = state;
        // Every state change restarts m_timer, which both MOVING and WAIT measure against their
        // durations.
        m_timer = 0.0f;

        switch (m_state)
        {
            case State.INACTIVE:
                break;

            case State.INITIAL:
                // INITIAL never remains the current state; it moves on to HIDDEN at once.
                SetState(State.HIDDEN);
                break;

            case State.HIDDEN:
                break;

            case State.MOVING:
                // Runs on every entry into MOVING, including each return from WAIT.
                EnableVisuals(true);
                break;

            case State.WAIT:
                break;

            case State.DONE:
                // Update has no DONE case, so the arrow stays hidden and still until Show is
                // called again.
                EnableVisuals(false);
                break;

        }
    }

    public override void LoadComponents()
    {
        base.LoadComponents();

        m_arrow = UnityEx.FindChild(m_screen, "LightningTutorialBuyButtonArrow", true).GetComponent<UISprite>();
        // Captured once, when Awake calls LoadComponents, before any animation has moved the
        // arrow.
        m_arrowInitialPos = m_arrow.transform.localPosition;
        m_arrowDestinationPos = UnityEx.FindChild(m_screen, "LightningTutorialBuyButtonDest", true).transform.localPosition;

    }

    public override void EnableVisuals(bool state)
    {
        base.EnableVisuals(state);

        // Toggles only the sprite component; the arrow's GameObject stays active.
        m_arrow.enabled = state;
    }

}
