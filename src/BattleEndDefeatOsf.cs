/*
 * Fades a defeat screen in and holds it. Show sets INITIAL, which zeroes the overlay and label
 * alpha. The next Update moves to FADE_IN, which raises both alphas over 0.5 seconds of
 * accumulated frame time. SHOWING then sets them to 1 and waits for Hide, which sets DONE.
 */
using UnityEngine;

public class BattleEndDefeatOsf : Osf
{
	enum State
	{
		INITIAL = 0,
		FADE_IN,
		SHOWING,
		DONE
	}
	private State m_state;
	private float m_timer;
	
	/// <summary>
	/// Indexed by (int)State. Only FADE_IN has a nonzero time, so SHOWING never ends by itself.
	/// </summary>
	private static readonly float[] STATE_DURATION = new float[]
	{
		0.0f,
		0.5f,
		0.0f,
		0.0f
	};
	
	UILabel m_textLabel;
	UISprite m_overlay;
	
	public void Awake()
	{
		m_textLabel = UnityEx.FindChild( transform, "ResultLabel", false ).GetComponent< UILabel >();
		m_overlay = UnityEx.FindChild( transform, "Vignette", false ).GetComponent< UISprite >();
	}
	
	public void Update()
	{
		m_timer += Time.deltaTime;
		switch( m_state )
		{
		case State.INITIAL:
			{
				SetState( State.FADE_IN );
			}
			break;
		case State.FADE_IN:
			{
				m_overlay.alpha = Easing.Apply( 0.0f, 1.0f, m_timer, STATE_DURATION[ (int)m_state ], EasingType.LINEAR );
				m_textLabel.alpha = Easing.Apply( 0.0f, 1.0f, m_timer, STATE_DURATION[ (int)m_state ], EasingType.LINEAR );
				
				// SetState(SHOWING) then sets both alphas to exactly 1, whatever this frame's
				// eased value was.
				if( m_timer >= STATE_DURATION[ (int)m_state ] )
				{
					SetState( State.SHOWING );
				}
			}
			break;
		case State.SHOWING:
			{
				// Chillin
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
		m_state = state;
		m_timer = 0.0f;
		switch( m_state )
		{
		case State.INITIAL:
			{
				m_overlay.alpha = 0.0f;
				m_textLabel.alpha = 0.0f;
			}
			break;
		case State.FADE_IN:
			{
				// Noop
			}
			break;
		case State.SHOWING:
			{
				m_overlay.alpha = 1.0f;
				m_textLabel.alpha = 1.0f;
			}
			break;
		case State.DONE:
			{
				// Noop
			}
			break;
		}
	}
	
	public override void Show()
	{
		base.Show();
		SetState( State.INITIAL );
	}
	
	public override void Hide()
	{
		base.Hide();
		SetState( State.DONE );
	}
}
