/*
 * Pops a label on a critical hit. Show activates it and enters SCALING, where its scale eases from
 * 35 to 70 over 0.4 seconds. FADE_OUT then lowers alpha from 1 to 0 over 0.2 seconds and calls
 * Hide. Hide enters DONE first, which restores scale 35 and alpha 1 for the next showing, and then
 * deactivates the object. While active, the label hides early when the battle ends.
 */
using UnityEngine;

public class CriticalHitOsf : Osf
{
	enum State
	{
		INITIAL = 0,
		SCALING,
		FADE_OUT,
		DONE
	}

	private State m_state;
	private float m_timer;
	
	private static readonly float[] STATE_DURATION = new float[]
	{
		0.0f,
		0.4f,
		0.2f,
		0.0f
	};
	
	private const float LABEL_MIN_SIZE = 35f;
	private const float LABEL_MAX_SIZE = 70f;
	
	// Labels
	private UILabel m_labelFront;
	
	public void Awake()
	{
		m_labelFront = UnityEx.FindChild( transform, "Label", false ).GetComponent< UILabel >();
		SetState( State.INITIAL );
	}
	
	public void Start()
	{
	}
	
	// Called when game object is activated
	public void OnEnable()
	{
		// Subscribed only while active. Hide's deactivation triggers OnDisable, which removes the
		// handler.
		EventManager.OnBattleOver += OnBattleOver;
	}
	
	// Called when game object is deactivated
	public void OnDisable()
	{
		EventManager.OnBattleOver -= OnBattleOver;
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
			
		case State.SCALING:
			{
				// On the frame that reaches the duration no scale is written, so the label keeps
				// the previous frame's value.
				if( m_timer >= STATE_DURATION[ (int)m_state ] )
				{
					SetState( State.FADE_OUT );
				}
				else
				{
					m_labelFront.transform.localScale = Vector3.one * Easing.Apply(LABEL_MIN_SIZE, LABEL_MAX_SIZE, m_timer, STATE_DURATION[ (int)m_state ], EasingType.OUT_CUBIC );
				}
			}
			break;
			
		case State.FADE_OUT:
			{
				if( m_timer >= STATE_DURATION[ (int)m_state ] )
				{
					Hide();
				}
				else
				{
					m_labelFront.alpha = Easing.Apply(1f, 0f, m_timer, STATE_DURATION[ (int)m_state ], EasingType.LINEAR);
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
			}
			break;
			
		case State.SCALING:
			{
			}
			break;
			
		case State.FADE_OUT:
			{
			}
			break;
			
		case State.DONE:
			{
				m_labelFront.transform.localScale = Vector3.one * LABEL_MIN_SIZE;
				m_labelFront.alpha = 1;
			}
			break;
		}
	}
	
	public override void Show()
	{
		base.Show();
		SetState( State.SCALING );
	}
	
	public override void Hide()
	{
		// State is reset before the object is deactivated.
		SetState( State.DONE );
		base.Hide();
	}
	
	// HANDLERS
	
	public void OnBattleOver( BattleManager battle )
	{
		Hide();	
	}
}
