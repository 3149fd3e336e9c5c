/*
 * Shows a gold pickup amount for 1.7 seconds. Show activates the object, writes the amount into
 * the label and enters SHOWING. Update hides it once m_timer reaches 1.7 seconds, and Hide
 * deactivates it and sets DONE.
 */
using UnityEngine;

public class PickUpGoldTextOsf : Osf
{
	enum State
	{
		INITIAL = 0,
		SHOWING,
		DONE
	}

	private State m_state;
	private float m_timer;
	
	private static readonly float[] STATE_DURATION = new float[]
	{
		0.0f,
		1.7f,
		0.0f
	};
	
	// Labels
	private UILabel m_label;
	
	public void Awake()
	{
		m_label = UnityEx.FindChild( transform, "Label", false ).GetComponent< UILabel >();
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
		m_timer += Time.deltaTime;
		switch( m_state )
		{
		case State.INITIAL:
			{
				// Chillin
			}
			break;
			
		case State.SHOWING:
			{
				// INITIAL and DONE never exit, so only Show starts this countdown.
				if( m_timer >= STATE_DURATION[ (int)State.SHOWING ] )
				{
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
			}
			break;
			
		case State.SHOWING:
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
		
		// The int cast truncates the modifier for the player's pickup gold level, so 12.8 shows as
		// +12.
		m_label.text = "+" + (int)PropertiesManager.m_permanent.GetProperty("pickup_gold").GetModifier(PlayerData.m_pickupGoldLevel);
		SetState( State.SHOWING );
	}
	
	public override void Hide()
	{
		base.Hide();
		SetState( State.DONE );
	}
}
