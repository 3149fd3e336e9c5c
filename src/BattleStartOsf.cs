/*
 * Plays the battle intro, using a front and back copy of a battle-number label and of a start
 * label. Show(BattleManager) stores the manager, activates the object and enters FADE_IN, which
 * fills the four texts from StringManager and the current battle number. Update then fades all
 * four in over 1 second, holds for 1 second and fades them out over 0.5 seconds. It then calls
 * Hide, which deactivates the object and enters DONE with all alphas at 0. Awake enters INITIAL,
 * where Update does nothing.
 */
using UnityEngine;

public class BattleStartOsf : Osf
{
	enum State
	{
		INITIAL = 0,
		FADE_IN,
		SHOWING,
		FADE_OUT,
		DONE
	}
	
	/// <summary>
	/// Indexed by (int)State, for the fades and the end of each state.
	/// </summary>
	private static readonly float[] STATE_DURATION = new float[]
	{
		0.0f,
		1.0f,
		1.0f,
		0.5f,
		0.0f
	};

	private State m_state;
	private float m_timer;
	
	// UILabels
	private UILabel m_battleIndexFront;
	private UILabel m_battleIndexBack;
	private UILabel m_battleStartFront;
	private UILabel m_battleStartBack;
	
	/// <summary>
	/// Set only by Show(BattleManager) and read when FADE_IN is entered. The parameterless Show
	/// only activates the object, so it leaves this overlay idle in its current state.
	/// </summary>
	private BattleManager m_battleManager;
	
	public void Awake()
	{
		m_battleIndexFront = UnityEx.FindChild( transform, "BattleIndexFrontLabel", false ).GetComponent< UILabel >();
		m_battleIndexBack = UnityEx.FindChild( transform, "BattleIndexBackLabel", false ).GetComponent< UILabel >();
		m_battleStartFront = UnityEx.FindChild( transform, "BattleStartFrontLabel", false ).GetComponent< UILabel >();
		m_battleStartBack = UnityEx.FindChild( transform, "BattleStartBackLabel", false ).GetComponent< UILabel >();
		
		// Labels start invisible. INITIAL has no timeout, so nothing plays until Show.
		SetState( State.INITIAL );
	}
	
	public void Start()
	{
	}
	
	public void OnEnable()
	{
	}
	
	public void OnDisable()
	{
	}
	
	public void Update()
	{
		m_timer += Time.deltaTime;
		switch( m_state )
		{
		case State.INITIAL:
			{
				// Chillin
			}
			break;
			
		case State.FADE_IN:
			{
				m_battleIndexFront.alpha = Easing.Apply( 0.0f, 1.0f, m_timer, STATE_DURATION[ (int)m_state ], EasingType.LINEAR );
				m_battleIndexBack.alpha = Easing.Apply( 0.0f, 1.0f, m_timer, STATE_DURATION[ (int)m_state ], EasingType.LINEAR );
				m_battleStartFront.alpha = Easing.Apply( 0.0f, 1.0f, m_timer, STATE_DURATION[ (int)m_state ], EasingType.LINEAR );
				m_battleStartBack.alpha = Easing.Apply( 0.0f, 1.0f, m_timer, STATE_DURATION[ (int)m_state ], EasingType.LINEAR );
											
				// FADE_IN and SHOWING each last 1.0s, and FADE_OUT 0.5s.
				if( m_timer >= STATE_DURATION[ (int)m_state ] )
				{
					SetState( State.SHOWING );
				}
			}
			break;
			
		case State.SHOWING:
			{
				if( m_timer >= STATE_DURATION[ (int)State.SHOWING ] )
				{
					SetState( State.FADE_OUT );
				}
			}
			break;
			
		case State.FADE_OUT:
			{
				m_battleIndexFront.alpha = Easing.Apply( 1.0f, 0.0f, m_timer, STATE_DURATION[ (int)m_state ], EasingType.LINEAR );
				m_battleIndexBack.alpha = Easing.Apply( 1.0f, 0.0f, m_timer, STATE_DURATION[ (int)m_state ], EasingType.LINEAR );
				m_battleStartFront.alpha = Easing.Apply( 1.0f, 0.0f, m_timer, STATE_DURATION[ (int)m_state ], EasingType.LINEAR );
				m_battleStartBack.alpha = Easing.Apply( 1.0f, 0.0f, m_timer, STATE_DURATION[ (int)m_state ], EasingType.LINEAR );

				if( m_timer >= STATE_DURATION[ (int)m_state ] )
				{  
					// Hide deactivates the object and sets DONE, so Update stops being called
					// until the next Show.
					Hide();
				}
			}
			break;
			
		case State.DONE:
			{
				// Noop
			}
			break;
		}
	}
	
	private void SetState( State state )
	{
		m_timer = 0.0f;
		m_state = state;
		switch( m_state )
		{
		case State.INITIAL:
			{
				m_battleIndexBack.alpha = 0.0f;
				m_battleIndexFront.alpha = 0.0f;
				m_battleStartFront.alpha = 0.0f;
				m_battleStartBack.alpha = 0.0f;
			}
			break;
			
		case State.FADE_IN:
			{
				// Texts are rebuilt on every entry, so a reused overlay shows the battle number
				// current at Show time.
				m_battleStartBack.text = StringManager.Instance.GetString("START");
				m_battleStartFront.text = StringManager.Instance.GetString("START");
				
				// For example, with m_currentBattle 3 this is the BATTLE string, a space, then 3.
				m_battleIndexFront.text = string.Format("{0} {1}", StringManager.Instance.GetString("BATTLE"), m_battleManager.m_currentBattle.ToString());
				m_battleIndexBack.text = string.Format("{0} {1}", StringManager.Instance.GetString("BATTLE"), m_battleManager.m_currentBattle.ToString());
				
				I18NManager.instance.LocalizeLabel(m_battleStartBack);
				I18NManager.instance.LocalizeLabel(m_battleStartFront);
				
				I18NManager.instance.LocalizeLabel(m_battleIndexFront);
				I18NManager.instance.LocalizeLabel(m_battleIndexBack);				
			}
			break;
			
		case State.SHOWING:
			{
				// Noop
			}
			break;
			
		case State.FADE_OUT:
			{
				// Noop
			}
			break;
			
		case State.DONE:
			{
				// Labels are left invisible between showings.
				m_battleIndexBack.alpha = 0.0f;
				m_battleIndexFront.alpha = 0.0f;
				m_battleStartFront.alpha = 0.0f;
				m_battleStartBack.alpha = 0.0f;
			}
			break;
		}
	}

	/// <summary>
	/// The manager must be stored before SetState(FADE_IN) reads its battle number.
	/// </summary>
	public override void Show(BattleManager battle)
	{
		m_battleManager = battle;
		
		base.Show();
		// Skips INITIAL, whose Update case would never move on.
		SetState( State.FADE_IN );
	}
	
	public override void Hide()
	{
		base.Hide();
		SetState( State.DONE );
	}
}
