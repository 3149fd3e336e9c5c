/*
 * Shows a final-wave banner drawn as front and back labels. Show activates it and enters FADE_IN,
 * which raises both alphas over 0.5 seconds. SHOWING holds for 1 second and FADE_OUT lowers the
 * alphas over 0.5 seconds, then Hide deactivates the object and sets DONE. Awake enters INITIAL
 * with both alphas at 0, and Update idles there and in DONE.
 */
using UnityEngine;

public class FinalWaveOsf : Osf
{
	enum State
	{
		INITIAL = 0,
		FADE_IN,
		SHOWING,
		FADE_OUT,
		DONE
	}

	private State m_state;
	private float m_timer;
	
	/// <summary>
	/// Indexed by (int)State, for the fades and the end of each state.
	/// </summary>
	private static readonly float[] STATE_DURATION = new float[]
	{
		0.0f,
		0.5f,
		1.0f,
		0.5f,
		0.0f
	};
	
	// Labels
	private UILabel m_labelFront;
	private UILabel m_labelBack;
	
	public void Awake()
	{
		m_labelFront = UnityEx.FindChild( transform, "FrontLabel", false ).GetComponent< UILabel >();
		m_labelBack = UnityEx.FindChild( transform, "BackLabel", false ).GetComponent< UILabel >();
		SetState( State.INITIAL );
	}
	
	public void Start()
	{
	}
	
	// Called when game object is activated
	public void OnEnable()
	{
	}
	
	// Called when game object is deactivated
	public void OnDisable()
	{
	}
	
	public void Update()
	{
		// Seconds since the last SetState, which zeroes it.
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
				m_labelFront.alpha = Easing.Apply( 0.0f, 1.0f, m_timer, STATE_DURATION[ (int)m_state ], EasingType.LINEAR );
				m_labelBack.alpha = Easing.Apply( 0.0f, 1.0f, m_timer, STATE_DURATION[ (int)m_state ], EasingType.LINEAR );
				if( m_timer >= STATE_DURATION[ (int)m_state ] )
				{
					// Entering SHOWING leaves the alphas at whatever the last FADE_IN frame wrote.
					SetState( State.SHOWING );
				}
			}
			break;
			
		case State.SHOWING:
			{
				// Holds for SHOWING's own 1 second, however far FADE_IN overran.
				if( m_timer >= STATE_DURATION[ (int)State.SHOWING ] )
				{
					SetState( State.FADE_OUT );
				}
			}
			break;
			
		case State.FADE_OUT:
			{
				m_labelFront.alpha = Easing.Apply( 1.0f, 0.0f, m_timer, STATE_DURATION[ (int)m_state ], EasingType.LINEAR );
				m_labelBack.alpha = Easing.Apply( 1.0f, 0.0f, m_timer, STATE_DURATION[ (int)m_state ], EasingType.LINEAR );
				if( m_timer >= STATE_DURATION[ (int)m_state ] )
				{
					// DONE does not zero the alphas, so the next FADE_IN rewrites them from its
					// first frame.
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
				m_labelBack.alpha = 0.0f;
				m_labelFront.alpha = 0.0f;
			}
			break;
			
		case State.FADE_IN:
			{
			}
			break;
			
		case State.SHOWING:
			{
			}
			break;
			
		case State.FADE_OUT:
			{
			}
			break;
			
		case State.DONE:
			{
			}
			break;
		}
	}
	
	public override void Show()
	{
		base.Show();
		// Starts at FADE_IN directly, since INITIAL has no exit.
		SetState( State.FADE_IN );
	}
	
	public override void Hide()
	{
		base.Hide();
		SetState( State.DONE );
	}
}
