/*
 * Plays a timed pickup banner built from up to five named parts: Icon, Backdrop, Rays, Rays2 and
 * Vignette. Each part is optional and is skipped when absent from the inherited component
 * dictionary. Show stamps a start time and launches the enter animations. Update then steps
 * m_state from ENTER through ENTER_LATE and IDLE to EXIT, each step firing once Time.time passes a
 * fixed offset from that one stamp. ShowFinish then hides every part and resets both enums to
 * NONE, while battle start, battle end and the base class's main-menu event cut the banner short
 * through HideImmidiately.
 */
using UnityEngine;

public class BasePickupOSF : BaseOSF
{
	public enum PickupOSFSequence
	{
		NONE,
		SHOW,
		SIGNAL,
		HIDE
	}

	public enum PickupOSFState
	{
		NONE,
		ENTER,
		ENTER_LATE,
		IDLE,
		EXIT
	}

	/// <summary>
	/// These offsets are all measured from m_sequence_start_time, not from the previous step: ENTER
	/// ends after 0.23 s, ENTER_LATE after 0.33 s, IDLE after 1.5 s and EXIT after 2.5 s.
	/// </summary>
	private const float SHOW_ENTER_TIME = 0.23f;

	private const float SHOW_IDLE_TIME = 1.5f;

	private const float SHOW_EXIT_TIME = 2.5f;

	private const float ICON_SHOW_ALPHA_START = 0f;

	private const float ICON_SHOW_ALPHA_END = 1f;

	private const float ICON_SHOW_ALPHA_TIME = 0.2f;

	private const EasingType ICON_SHOW_ALPHA_EASING = EasingType.LINEAR;

	private const float ALL_SHOW_SCALE_TIME = 0.23f;

	private const EasingType ALL_SHOW_SCALE_EASING = EasingType.LINEAR;

	private const float RAYS_SHOW_ROTATE_START = 0f;

	private const float RAYS_SHOW_ROTATE_END = -90f;

	private const int RAYS_SHOW_ROTATE_LOOPS = 1;

	private const float RAYS_SHOW_ROTATE_TIME = 3.4f;

	private const EasingType RAYS_SHOW_ROTATE_EASING = EasingType.LINEAR;

	private const float VIGNETTE_SHOW_ALPHA_DELAY = 0.1f;

	private const float VIGNETTE_SHOW_ALPHA_START = 0f;

	private const float VIGNETTE_SHOW_ALPA_END = 0.5f;

	private const float VIGNETTE_SHOW_ALPHA_TIME = 0.2f;

	private const EasingType VIGNETTE_SHOW_ALPHA_EASING = EasingType.LINEAR;

	private const float VIGNETTE_IDLE_SCALE = 1.1f;

	private const float VIGNETTE_IDLE_SCALE_TIME = 0.25f;

	private const int VIGNETTE_IDLE_LOOPS = 1;

	private const EasingType VIGNETTE_IDLE_EASING = EasingType.LINEAR;

	private const float ICON_HIDE_ALPHA_DELAY = 0.1f;

	private const float ALL_HIDE_ALPHA_TIME = 0.25f;

	private const EasingType ALL_HIDE_ALPHA_EASING = EasingType.LINEAR;

	/// <summary>
	/// Written from Time.time by Show, Hide and Signal; every deadline in Update is this stamp plus
	/// an offset.
	/// </summary>
	protected float m_sequence_start_time;

	/// <summary>
	/// Update steps only SHOW; HIDE and SIGNAL are recorded here but never move m_state.
	/// </summary>
	public BasePickupOSF.PickupOSFSequence m_sequence;

	public BasePickupOSF.PickupOSFState m_state;

	public override void Show()
	{
		base.Show();
		// Calling Show again mid-sequence restarts from ENTER, because both the stamp and the
		// state are overwritten.
		this.m_sequence_start_time = Time.time;
		this.m_sequence = BasePickupOSF.PickupOSFSequence.SHOW;
		this.ShowEnter();
	}

	/// <summary>
	/// Battle events are attached in Awake and removed in OnDestroy, so unlike the base class's GUI
	/// events they still reach a disabled component.
	/// </summary>
	public void Awake()
	{
		EventManager.OnBattleStarted += new EventManager.BattleStartedEventHandler(this.OnBattleStarted);
		EventManager.OnBattleOver += new EventManager.BattleOverEventHandler(this.OnBattleOver);
		EventManager.OnGamePaused += new EventManager.GamePausedEventHandler(this.OnGamePaused);
	}

	public void OnDestroy()
	{
		EventManager.OnBattleStarted -= new EventManager.BattleStartedEventHandler(this.OnBattleStarted);
		EventManager.OnBattleOver -= new EventManager.BattleOverEventHandler(this.OnBattleOver);
		EventManager.OnGamePaused -= new EventManager.GamePausedEventHandler(this.OnGamePaused);
	}

	public override void OnDisable()
	{
		base.OnDisable();
	}

	public override void Hide()
	{
		base.Hide();
		this.m_sequence_start_time = Time.time;
		// Leaving SHOW stops Update from advancing m_state, so the parts stay at whatever step the
		// show had reached.
		this.m_sequence = BasePickupOSF.PickupOSFSequence.HIDE;
	}

	public override void Signal()
	{
		base.Signal();
		this.m_sequence_start_time = Time.time;
		this.m_sequence = BasePickupOSF.PickupOSFSequence.SIGNAL;
	}

	public override void Update()
	{
		// Each frame checks only the current state's deadline and moves at most one step, using a
		// strict greater-than against the shared start stamp.
		if (this.m_sequence == BasePickupOSF.PickupOSFSequence.SHOW)
		{
			BasePickupOSF.PickupOSFState state = this.m_state;
			if (state != BasePickupOSF.PickupOSFState.ENTER)
			{
				if (state != BasePickupOSF.PickupOSFState.ENTER_LATE)
				{
					if (state != BasePickupOSF.PickupOSFState.IDLE)
					{
						if (state == BasePickupOSF.PickupOSFState.EXIT)
						{
							// Example: Show at t = 10.0 enters EXIT on the first frame after 11.5
							// and finishes on the first frame after 12.5.
							if (Time.time > this.m_sequence_start_time + SHOW_EXIT_TIME)
							{
								this.ShowFinish();
							}
						}
					}
					else if (Time.time > this.m_sequence_start_time + SHOW_IDLE_TIME)
					{
						// IDLE ends 1.5 s after the stamp, which starts the fade-out.
						this.ShowExit();
					}
				}
				else if (Time.time > this.m_sequence_start_time + SHOW_ENTER_TIME + 0.1f)
				{
					// ENTER_LATE lasts until 0.33 s: the 0.23 s enter plus the 0.1 s icon settle
					// started at the ENTER deadline.
					this.ShowIdle();
				}
			}
			else if (Time.time > this.m_sequence_start_time + SHOW_ENTER_TIME)
			{
				// After the 0.23 s pop to 110 percent, the icon settles from 110 to 90 percent of
				// its start scale.
				if (this.m_osf_components.ContainsKey("Icon"))
				{
					this.m_osf_components["Icon"].Scale(this.m_osf_components["Icon"].m_start_scale * 1.1f, this.m_osf_components["Icon"].m_start_scale * 0.9f, 0.1f, 0f, EasingType.LINEAR, 1, false, false);
				}
				this.m_state = BasePickupOSF.PickupOSFState.ENTER_LATE;
			}
		}
	}

	/// <summary>
	/// Icon and backdrop grow from zero scale. The rays grow from 60 to 120 percent of their start
	/// scale over 2 s, fade to half alpha and turn from 0 to -90 degrees, Rays over 3.4 s and Rays2
	/// over 6 s. The vignette fades to 0.5 alpha after a 0.1 s delay.
	/// </summary>
	protected virtual void ShowEnter()
	{
		if (this.m_osf_components.ContainsKey("Icon"))
		{
			this.m_osf_components["Icon"].Scale(Vector3.zero, this.m_osf_components["Icon"].m_start_scale * 1.1f, ALL_SHOW_SCALE_TIME, 0f, ALL_SHOW_SCALE_EASING, 1, false, false);
			this.m_osf_components["Icon"].Fade(ICON_SHOW_ALPHA_START, ICON_SHOW_ALPHA_END, ICON_SHOW_ALPHA_TIME, 0f, ICON_SHOW_ALPHA_EASING, 1, false, false);
		}
		if (this.m_osf_components.ContainsKey("Backdrop"))
		{
			// The backdrop ends at 80 percent of its start scale rather than the icon's 110
			// percent overshoot.
			this.m_osf_components["Backdrop"].Scale(Vector3.zero, this.m_osf_components["Backdrop"].m_start_scale * 0.8f, ALL_SHOW_SCALE_TIME, 0f, ALL_SHOW_SCALE_EASING, 1, false, false);
			this.m_osf_components["Backdrop"].Fade(0f, 1f, 0.2f, 0f, EasingType.LINEAR, 1, false, false);
		}
		if (this.m_osf_components.ContainsKey("Rays"))
		{
			this.m_osf_components["Rays"].Scale(this.m_osf_components["Rays"].m_start_scale * 0.6f, this.m_osf_components["Rays"].m_start_scale * 1.2f, 2f, 0f, EasingType.LINEAR, 1, false, false);
			this.m_osf_components["Rays"].Fade(0f, 0.5f, 0.2f, 0f, EasingType.LINEAR, 1, false, false);
			this.m_osf_components["Rays"].Rotate(RAYS_SHOW_ROTATE_START, RAYS_SHOW_ROTATE_END, RAYS_SHOW_ROTATE_TIME, 0f, RAYS_SHOW_ROTATE_EASING, RAYS_SHOW_ROTATE_LOOPS, false, false);
		}
		if (this.m_osf_components.ContainsKey("Rays2"))
		{
			this.m_osf_components["Rays2"].Scale(this.m_osf_components["Rays2"].m_start_scale * 0.6f, this.m_osf_components["Rays2"].m_start_scale * 1.2f, 2f, 0f, EasingType.LINEAR, 1, false, false);
			this.m_osf_components["Rays2"].Fade(0f, 0.5f, 0.2f, 0f, EasingType.LINEAR, 1, false, false);
			this.m_osf_components["Rays2"].Rotate(0f, -90f, 6f, 0f, EasingType.LINEAR, 1, false, false);
		}
		if (this.m_osf_components.ContainsKey("Vignette"))
		{
			this.m_osf_components["Vignette"].Fade(VIGNETTE_SHOW_ALPHA_START, VIGNETTE_SHOW_ALPA_END, VIGNETTE_SHOW_ALPHA_TIME, VIGNETTE_SHOW_ALPHA_DELAY, VIGNETTE_SHOW_ALPHA_EASING, 1, false, false);
		}
		this.m_state = BasePickupOSF.PickupOSFState.ENTER;
	}

	/// <summary>
	/// Fades the vignette from 0.5 back to 0 over 0.4 s; the other parts keep their entered pose
	/// until ShowExit.
	/// </summary>
	protected virtual void ShowIdle()
	{
		if (this.m_osf_components.ContainsKey("Vignette"))
		{
			this.m_osf_components["Vignette"].Fade(0.5f, 0f, 0.4f, 0f, EasingType.LINEAR, 1, false, false);
		}
		this.m_state = BasePickupOSF.PickupOSFState.IDLE;
	}

	/// <summary>
	/// The icon shrinks from the 90 percent left by the settle step to 50 percent and fades after a
	/// 0.1 s delay. The backdrop shrinks from its live localScale rather than m_start_scale, so it
	/// halves whatever size it has reached.
	/// </summary>
	protected virtual void ShowExit()
	{
		if (this.m_osf_components.ContainsKey("Icon"))
		{
			this.m_osf_components["Icon"].Fade(1f, 0f, ALL_HIDE_ALPHA_TIME, ICON_HIDE_ALPHA_DELAY, ALL_HIDE_ALPHA_EASING, 1, false, false);
			this.m_osf_components["Icon"].Scale(this.m_osf_components["Icon"].m_start_scale * 0.9f, this.m_osf_components["Icon"].m_start_scale * 0.5f, 0.5f, 0f, EasingType.LINEAR, 1, false, false);
		}
		if (this.m_osf_components.ContainsKey("Backdrop"))
		{
			this.m_osf_components["Backdrop"].Fade(1f, 0f, ALL_HIDE_ALPHA_TIME, 0f, ALL_HIDE_ALPHA_EASING, 1, false, false);
			this.m_osf_components["Backdrop"].Scale(this.m_osf_components["Backdrop"].transform.localScale, this.m_osf_components["Backdrop"].transform.localScale * 0.5f, 0.5f, 0f, EasingType.LINEAR, 1, false, false);
		}
		if (this.m_osf_components.ContainsKey("Rays"))
		{
			this.m_osf_components["Rays"].Fade(0.5f, 0f, ALL_HIDE_ALPHA_TIME, 0f, ALL_HIDE_ALPHA_EASING, 1, false, false);
		}
		if (this.m_osf_components.ContainsKey("Rays2"))
		{
			this.m_osf_components["Rays2"].Fade(0.5f, 0f, ALL_HIDE_ALPHA_TIME, 0f, ALL_HIDE_ALPHA_EASING, 1, false, false);
		}
		this.m_state = BasePickupOSF.PickupOSFState.EXIT;
	}

	/// <summary>
	/// Runs at the EXIT deadline: it hides every part outright, then clears both enums so Update
	/// stays idle until the next Show.
	/// </summary>
	protected virtual void ShowFinish()
	{
		if (this.m_osf_components.ContainsKey("Icon"))
		{
			this.m_osf_components["Icon"].Hide();
		}
		if (this.m_osf_components.ContainsKey("Backdrop"))
		{
			this.m_osf_components["Backdrop"].Hide();
		}
		if (this.m_osf_components.ContainsKey("Rays"))
		{
			this.m_osf_components["Rays"].Hide();
		}
		if (this.m_osf_components.ContainsKey("Rays2"))
		{
			this.m_osf_components["Rays2"].Hide();
		}
		if (this.m_osf_components.ContainsKey("Vignette"))
		{
			this.m_osf_components["Vignette"].Hide();
		}
		this.m_state = BasePickupOSF.PickupOSFState.NONE;
		this.m_sequence = BasePickupOSF.PickupOSFSequence.NONE;
	}

	/// <summary>
	/// Performs the same teardown as ShowFinish but at any point in the timeline, so an interrupted
	/// show leaves no part visible.
	/// </summary>
	public override void HideImmidiately()
	{
		base.HideImmidiately();
		if (this.m_osf_components.ContainsKey("Icon"))
		{
			this.m_osf_components["Icon"].Hide();
		}
		if (this.m_osf_components.ContainsKey("Backdrop"))
		{
			this.m_osf_components["Backdrop"].Hide();
		}
		if (this.m_osf_components.ContainsKey("Rays"))
		{
			this.m_osf_components["Rays"].Hide();
		}
		if (this.m_osf_components.ContainsKey("Rays2"))
		{
			this.m_osf_components["Rays2"].Hide();
		}
		if (this.m_osf_components.ContainsKey("Vignette"))
		{
			this.m_osf_components["Vignette"].Hide();
		}
		this.m_state = BasePickupOSF.PickupOSFState.NONE;
		this.m_sequence = BasePickupOSF.PickupOSFSequence.NONE;
	}

	/// <summary>
	/// Toggles the active flag on each present part's GameObject rather than going through
	/// UIAnimator.Hide.
	/// </summary>
	private void EnableVisuals(bool enable)
	{
		if (this.m_osf_components.ContainsKey("Icon"))
		{
			this.m_osf_components["Icon"].gameObject.SetActive(enable);
		}
		if (this.m_osf_components.ContainsKey("Backdrop"))
		{
			this.m_osf_components["Backdrop"].gameObject.SetActive(enable);
		}
		if (this.m_osf_components.ContainsKey("Rays"))
		{
			this.m_osf_components["Rays"].gameObject.SetActive(enable);
		}
		if (this.m_osf_components.ContainsKey("Rays2"))
		{
			this.m_osf_components["Rays2"].gameObject.SetActive(enable);
		}
		if (this.m_osf_components.ContainsKey("Vignette"))
		{
			this.m_osf_components["Vignette"].gameObject.SetActive(enable);
		}
	}

	/// <summary>
	/// Any banner still playing is cut off when a battle begins or ends.
	/// </summary>
	private void OnBattleStarted(BattleManager b)
	{
		this.HideImmidiately();
	}

	private void OnBattleOver(BattleManager b)
	{
		this.HideImmidiately();
	}

	private void OnGamePaused(bool pause)
	{
	}
}
