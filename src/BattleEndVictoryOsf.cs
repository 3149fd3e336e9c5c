/*
 * Plays a victory intro in steps. Show sets INITIAL, which hides the text and beam and shrinks the
 * text to 0.001 scale. The next Update starts TEXT_SCALE_UP, which grows the text from 0 to 350
 * over 0.5 seconds and then shrinks it to 145 over 0.25 seconds. The beam then fades in over 0.25
 * seconds while turning, and keeps turning in RAYS_SPIN until Hide sets DONE. Every SetState
 * resets m_timer, the elapsed time each step eases against.
 */
using UnityEngine;

public class BattleEndVictoryOsf : Osf
{
	enum State
	{
		INITIAL = 0,
		TEXT_SCALE_UP,
		TEXT_SCALE_DOWN,
		RAYS_FADE_IN,
		RAYS_SPIN,
		DONE
	}
	private State m_state;
	private float m_timer;
	
	private static readonly float[] STATE_DURATION = new float[]
	{
		0.0f,
		0.5f,
		0.25f,
		0.25f,
		1.5f,
		0.0f
	};
	
	UILabel m_textLabel;
	UISprite m_beamOne;
	
	/// <summary>
	/// These are multiplied by Vector3.one, so they are absolute localScale values, not factors.
	/// </summary>
	private const int TEXT_MAX_SCALE = 350;
	private const int TEXT_MIN_SCALE = 145;
	/// <summary>
	/// Degrees about z per Update call, not per second.
	/// </summary>
	private const float ROTATION_SPEED = 1f;
	
	public void Awake()
	{
		m_textLabel = UnityEx.FindChild( transform, "ResultLabel", false ).GetComponent< UILabel >();
		m_beamOne = UnityEx.FindChild( transform, "BeamOne", false ).GetComponent< UISprite >();
	}
	
	public void Update()
	{
		m_timer += Time.deltaTime;
		switch( m_state )
		{
		case State.INITIAL:
			{
				SetState( State.TEXT_SCALE_UP );
			}
			break;
			
		case State.TEXT_SCALE_UP:
			{
				m_textLabel.transform.localScale = Vector3.one * Easing.Apply( 0, TEXT_MAX_SCALE, m_timer, STATE_DURATION[ (int)m_state ], EasingType.IN_OUT_CUBIC );
				
				if( m_timer >= STATE_DURATION[ (int)m_state ] )
				{
					SetState( State.TEXT_SCALE_DOWN );
				}
			}
			break;
					
		case State.TEXT_SCALE_DOWN:
			{
				m_textLabel.transform.localScale = Vector3.one * Easing.Apply( TEXT_MAX_SCALE, TEXT_MIN_SCALE, m_timer, STATE_DURATION[ (int)m_state ], EasingType.IN_OUT_CUBIC );

				if( m_timer >= STATE_DURATION[ (int)m_state ] )
				{
					SetState( State.RAYS_FADE_IN );
				}
			}
			break;
			
		case State.RAYS_FADE_IN:
			{
				m_beamOne.alpha = Easing.Apply( 0.0f, 1.0f, m_timer, STATE_DURATION[ (int)m_state ], EasingType.LINEAR );
				// The beam starts turning during its fade, not only in RAYS_SPIN.
				m_beamOne.transform.Rotate( new Vector3( 0, 0, ROTATION_SPEED ) );
			
				if( m_timer >= STATE_DURATION[ (int)m_state ] )
				{
					SetState( State.RAYS_SPIN );
				}
			}
			break;
					
		// No exit check here, so this state lasts until Hide.
		case State.RAYS_SPIN:
			{
				m_beamOne.transform.Rotate( new Vector3( 0, 0, ROTATION_SPEED ));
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
				m_beamOne.alpha = 0.0f;
				m_textLabel.alpha = 0.0f;
				m_textLabel.transform.localScale = new Vector3( 0.001f, 0.001f, 0.001f );
			}
			break;
			
		case State.TEXT_SCALE_UP:
			{
				// The label becomes visible only as its scale-up starts.
				m_textLabel.alpha = 1.0f;
			}
			break;
				
		case State.TEXT_SCALE_DOWN:
			{
				m_textLabel.alpha = 1.0f;
			}
			break;
			
		case State.RAYS_FADE_IN:
			{
				// Noop
			}
			break;
				
		case State.RAYS_SPIN:
			{
				// Sets full alpha after the fade, whatever its last frame wrote.
				m_beamOne.alpha = 1.0f;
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
