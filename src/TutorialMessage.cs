using UnityEngine;

/// <summary>
/// A tutorial message of the battle screen, shown and hidden by tutorial triggers. Its show trigger
/// (child "ShowTrigger") is armed with every active trigger at battle start; when it fires, the
/// message shows its text in the battle screen's TutorialFrame and arms its hide trigger (child
/// "HideTrigger", an object active only while the message is shown). Messages show one at a time.
/// A stop trigger, or the end of the battle, ends the message for the rest of the battle.
/// </summary>
public class TutorialMessage : MonoBehaviour
{
	/// <summary>
	/// Whether the game slows down to m_pauseTimeScale while the message is shown.
	/// </summary>
	public bool m_pauseGame;
	public float m_pauseTimeScale;

	/// <summary>
	/// Id of the message text in the Tutorial strings.
	/// </summary>
	public string m_textId;

	public TutorialTriggerBase[] m_stopTriggers;

	private TutorialTriggerBase m_showTrigger;
	private TutorialTriggerBase m_hideTrigger;
	private TutorialAnimationBase m_animation;
	private BattleManager m_battle;

	private GameObject m_frame;
	private UILabel m_label;
	private GameObject m_button;

	private bool m_shown;
	private bool m_waiting;

	private void Awake()
	{
		m_showTrigger = UnityEx.FindChild(transform, "ShowTrigger", true).GetComponent<TutorialTriggerBase>();
		m_hideTrigger = UnityEx.FindChild(transform, "HideTrigger", true).GetComponent<TutorialTriggerBase>();
		m_animation = GetComponent<TutorialAnimationBase>();
		m_battle = FindObjectOfType(typeof(BattleManager)) as BattleManager;

		Transform screen = GameManager.instance.m_menu.GetScreen("ScreenGame").transform;
		m_frame = UnityEx.FindChild(screen, "TutorialFrame", true).gameObject;
		m_label = UnityEx.FindChild(m_frame.transform, "TutorialMessageLabel", true).GetComponent<UILabel>();
		m_button = UnityEx.FindChild(m_frame.transform, "TutorialButton", true).gameObject;

		m_showTrigger.OnTriggerFired += OnShowTriggerFired;
		m_hideTrigger.OnTriggerFired += OnHideTriggerFired;
		foreach (TutorialTriggerBase trigger in m_stopTriggers)
		{
			trigger.OnTriggerFired += OnStopTriggerFired;
		}
	}

	private void OnEnable()
	{
		EventManager.OnBattleOver += OnBattleOver;
		EventManager.OnTutorialMessageHidden += OnTutorialMessageHidden;
	}

	private void OnDisable()
	{
		EventManager.OnBattleOver -= OnBattleOver;
		EventManager.OnTutorialMessageHidden -= OnTutorialMessageHidden;
	}

	/// <summary>
	/// Whether the message has an OK button (battle input is blocked until it is pressed). The
	/// button only closes the frame, so the messages that have it are those a closed frame hides.
	/// </summary>
	public bool HasButton()
	{
		return m_hideTrigger is TutorialTriggerFrameClosed;
	}

	private void Show()
	{
		// The hide trigger is armed afresh each time.
		m_shown = true;

		m_hideTrigger.gameObject.SetActive(true);
		m_hideTrigger.Reset();
		m_hideTrigger.Activate();

		m_label.text = StringManager.Instance.GetString(m_textId);
		m_button.SetActive(HasButton());
		m_frame.SetActive(true);
		if (m_animation != null)
		{
			m_animation.Show();
		}

		EventManager.RaiseOnTutorialMessageShown(this);
	}

	private void Hide()
	{
		m_shown = false;

		m_hideTrigger.Deactivate();
		m_hideTrigger.gameObject.SetActive(false);

		m_frame.SetActive(false);
		if (m_animation != null)
		{
			m_animation.Hide();
		}

		EventManager.RaiseOnTutorialMessageHidden(this);
	}

	/// <summary>
	/// Nothing more of this message in this battle; a shown message is hidden.
	/// </summary>
	private void Stop()
	{
		m_showTrigger.Deactivate();
		m_waiting = false;
		if (m_shown)
		{
			Hide();
		}
	}

	/// <summary>
	/// One message at a time: a message whose moment comes while another is shown waits until that
	/// one is hidden.
	/// </summary>
	private void OnShowTriggerFired(TutorialTriggerBase trigger)
	{
		m_showTrigger.Deactivate();
		if (m_battle.m_tutorial)
		{
			m_waiting = true;
		}
		else
		{
			Show();
		}
	}

	private void OnTutorialMessageHidden(TutorialMessage message)
	{
		if (m_waiting && !m_battle.m_tutorial)
		{
			m_waiting = false;
			Show();
		}
	}

	private void OnHideTriggerFired(TutorialTriggerBase trigger)
	{
		Hide();
	}

	private void OnStopTriggerFired(TutorialTriggerBase trigger)
	{
		Stop();
	}

	private void OnBattleOver(BattleManager battle)
	{
		Stop();
	}
}
