/*
 * Drives the mana HUD of up to five capsules, each showing one ground-weapon cost worth of ammo;
 * the base ammo for the player's mana size level sets how many are shown. Show must run first,
 * since it finds the BattleManager that Update and SetState read. Mana events only raise a flag
 * that the idle state uses to redraw. Gaining a full capsule runs a glow sequence of
 * START_ANIMATION, FULL_OPACITY, then DECREASING and INCREASING in turn, then END_ANIMATION; a
 * not-enough-mana event shows red overlays briefly.
 */
using UnityEngine;

public class ManaBar
{
	/// <summary>
	/// Hold time, in scaled seconds, for both the fully opaque glow and the red error flash.
	/// </summary>
	private const float			FULL_OPACITY_DURATION				= 0.2f;
	private const float			RED_GLOW_DURATION					= 0.2f;
	private		  float			m_overlayLowestAlpha;
	private       float			m_overlayHighestAlpha				= 0.8f;
	/// <summary>
	/// Length of each half of the overlay pulse; UpdateTimers flips direction once m_timer passes
	/// it.
	/// </summary>
	private       float			m_overlayPulseDuration				= 0.5f;
	private		  float			m_animationOveralTimer 				= 0;

	private const string		SOUND_ID_MANA_FULL					= "MANA_FULL";
	
	private ScreenGame			m_screenGame;
	private BattleManager		m_session;
	private State				m_state;
	private Transform			m_parent;
	private float				m_timer;
	/// <summary>
	/// Starts true so the first idle Update lays out the fills.
	/// </summary>
	private bool				m_manaChanged						= true;
	private ManaCapsule[]		m_manaCapsules;

	private UIGrid				m_manaGrid;
	private UIFilledSprite		m_manaCapsulesBackground;
	/// <summary>
	/// Ammo as of the last redraw; compared in whole capsules to spot a newly filled one.
	/// </summary>
	private float				m_previousUpdateManaFill			= 0f;

	private enum State
	{
		INACTIVE,
		IDLE,
		START_ANIMATION,
		FULL_OPACITY,
		INCREASING,
		DECREASING,
		ERROR,
		END_ANIMATION
	}

	
	public ManaBar(Transform overallParent)
	{
		m_parent = overallParent;

		m_manaGrid 					= UnityEx.FindChild(m_parent, "ManaCapsulesGrid", false).GetComponent<UIGrid>();
		m_manaCapsulesBackground	= UnityEx.FindChild(m_parent, "ManaBackground", false).GetComponent<UIFilledSprite>();

		// Capsules are found as the children ManaBar1 to ManaBar5.
		m_manaCapsules = new ManaCapsule[5];
		for(int i = 0; i < m_manaCapsules.Length; i++)
		{
			Transform parent 		= UnityEx.FindChild(m_parent, "ManaBar" + (i + 1).ToString(), false);
			UIFilledSprite fill 	= UnityEx.FindChild(parent, "ManaFill", false).GetComponent<UIFilledSprite>();
			UISprite background 	= UnityEx.FindChild(parent, "ManaForeground", false).GetComponent<UISprite>();
			UISprite overlay 		= UnityEx.FindChild(parent, "ManaBarOverlay", false).GetComponent<UISprite>();
			UISprite redOverlay 	= UnityEx.FindChild(parent, "ManaBarRedOverlay", false).GetComponent<UISprite>();
			
			m_manaCapsules[i] = new ManaCapsule(parent, fill, background, overlay, redOverlay);
		}
		
		m_screenGame = overallParent.GetComponent<ScreenGame>();
		EventManager.OnPlayerManaValue += OnPlayerManaValue;		
		EventManager.OnNotEnoughMana += OnNotEnoughMana;
	}
	
	public void Update()
	{
		// Capsules for the current size: base ammo 60 and cost 20 give 3.
		int numberOfManaCapsulesForCurrentSize = (int)(m_session.m_player.m_weapon_ground.m_baseAmmo[PlayerData.m_manaSizeLevel] / m_session.m_player.m_weapon_ground.m_cost);
		float currentMana = m_session.m_player.m_weapon_ground.ammo;

		switch(m_state)
		{
			case State.INACTIVE:
			{
				break;
			}
			
			case State.INCREASING:
			{
				m_previousUpdateManaFill = currentMana;
				for(int i = 0; i < m_manaCapsules.Length; i++)
				{
					// Only capsules that are completely full pulse; 45 ammo at cost 20 pulses the
					// first two.
					if(i < (int)(m_previousUpdateManaFill / m_session.m_player.m_weapon_ground.m_cost))
					{
						m_manaCapsules[i].overlay.alpha = Easing.Apply(m_overlayLowestAlpha, m_overlayHighestAlpha, 
						                                               m_timer, m_overlayPulseDuration, EasingType.OUT_QUADRATIC);
					}
					else
					{
						m_manaCapsules[i].overlay.alpha = 0f;
					}
					// Each capsule takes what remains divided by cost, and the value read back is
					// subtracted. If the sprite keeps fillAmount within 0 to 1, 50 ammo at cost 20
					// gives fills of 1, 1, 0.5, 0, 0.
					m_manaCapsules[i].fill.fillAmount = currentMana / m_session.m_player.m_weapon_ground.m_cost;
					currentMana -= m_manaCapsules[i].fill.fillAmount * m_session.m_player.m_weapon_ground.m_cost;
				}

				UpdateTimers();
				// The pulse stops once no capsule is full, for example after spending below one
				// cost.
				if((int)(m_previousUpdateManaFill / m_session.m_player.m_weapon_ground.m_cost) <= 0)
				{
					SetState(State.END_ANIMATION);
				}
				break;
			}
			case State.DECREASING:
			{
				m_previousUpdateManaFill = currentMana;
				for(int i = 0; i < m_manaCapsules.Length; i++)
				{
					if(i < (int)(m_previousUpdateManaFill / m_session.m_player.m_weapon_ground.m_cost))
					{
						m_manaCapsules[i].overlay.alpha = Easing.Apply(m_overlayHighestAlpha, m_overlayLowestAlpha, 
						                                               m_timer, m_overlayPulseDuration, EasingType.IN_QUADRATIC);
					}
					else
					{
						m_manaCapsules[i].overlay.alpha = 0f;
					}
					m_manaCapsules[i].fill.fillAmount = currentMana / m_session.m_player.m_weapon_ground.m_cost;
					currentMana -= m_manaCapsules[i].fill.fillAmount * m_session.m_player.m_weapon_ground.m_cost;
				}

				UpdateTimers();

				if((int)(m_previousUpdateManaFill / m_session.m_player.m_weapon_ground.m_cost) <= 0)
				{
					SetState(State.END_ANIMATION);
				}
				break;
			}

			case State.IDLE:
			{
				if(m_manaChanged)
				{
					// A rise in full capsules starts the glow: going from 35 to 40 ammo at cost 20
					// moves from 1 to 2 full.
					if((int)(currentMana / m_session.m_player.m_weapon_ground.m_cost) > (int)(m_previousUpdateManaFill / m_session.m_player.m_weapon_ground.m_cost))
					{
						SetState(State.START_ANIMATION);
					}
					// The fills are still redrawn this frame even when the state has just changed.
					m_previousUpdateManaFill = currentMana;
					for(int i = 0; i < m_manaCapsules.Length; i++)
					{
						if(i < numberOfManaCapsulesForCurrentSize)
						{
							m_manaCapsules[i].fill.fillAmount = currentMana / m_session.m_player.m_weapon_ground.m_cost;
							currentMana -= m_manaCapsules[i].fill.fillAmount * m_session.m_player.m_weapon_ground.m_cost;
						}
					
					}
				}
				break;
			}
			
			case State.FULL_OPACITY:
			{
				// This is scaled deltaTime, so these timers stop while Time.timeScale is 0.
				m_timer += Time.deltaTime;
				if(m_timer >= FULL_OPACITY_DURATION)
				{
					// After the opaque hold, the pulse begins by fading from the highest alpha
					// toward the lowest.
					SetState(State.DECREASING);
				}
				break;
			}
			case State.ERROR:
			{
				m_timer += Time.deltaTime;
				if(m_timer >= FULL_OPACITY_DURATION)
				{
					SetState(State.IDLE);
				}
				break;
			}

			case State.START_ANIMATION:
			{
				SetState(State.FULL_OPACITY);
				break;
			}

			case State.END_ANIMATION:
			{
				SetState(State.IDLE);
				break;
			}
		}		
		
		// Cleared every frame, so a flag set during an animation state is dropped; those states
		// redraw each frame anyway.
		m_manaChanged = false;
	}
	
	public void Show()
	{
		m_session 	= (BattleManager)GameObject.FindObjectOfType(typeof(BattleManager));		
		SetState(State.IDLE);
	}

	public void Hide()
	{
		SetState(State.INACTIVE);
	}

	private void SetState(State state)
	{
		m_state = state;
		m_timer = 0;
		int numberOfManaCapsulesForCurrentSize = (int)(m_session.m_player.m_weapon_ground.m_baseAmmo[PlayerData.m_manaSizeLevel] / m_session.m_player.m_weapon_ground.m_cost);
		float currentMana = m_session.m_player.m_weapon_ground.ammo;
		
		switch(m_state)
		{
			case State.IDLE:
			{
				// Capsules past the current size are hidden, and the overlays of shown ones are
				// turned off, which also clears a red error flash.
				m_parent.gameObject.SetActive(true);
				for(int i = 0; i < m_manaCapsules.Length; i++)
				{
					if(i < numberOfManaCapsulesForCurrentSize)
					{
						m_manaCapsules[i].parent.gameObject.SetActive(true);
						m_manaCapsules[i].overlay.gameObject.SetActive(false);
						m_manaCapsules[i].redOverlay.gameObject.SetActive(false);
						m_manaCapsules[i].fill.fillAmount = currentMana / m_session.m_player.m_weapon_ground.m_cost;
						currentMana -= m_manaCapsules[i].fill.fillAmount * m_session.m_player.m_weapon_ground.m_cost;
					}
					else
					{
						m_manaCapsules[i].parent.gameObject.SetActive(false);
					}
				}
				// The background covers the shown capsules plus a margin: 3 of 5 gives (3 + 0.2) /
				// 5 = 0.64.
				m_manaCapsulesBackground.fillAmount = ((numberOfManaCapsulesForCurrentSize * 1f) + 0.2f) / m_manaCapsules.Length;
				break;
			}
			case State.INACTIVE:
			{
				m_parent.gameObject.SetActive(false);
				break;
			}
			
			case State.INCREASING:
			{
				break;
			}
			
			case State.DECREASING:
			{
				break;
			}

			case State.START_ANIMATION:
			{
				m_animationOveralTimer = 0f;
				
				for(int i = 0; i < m_manaCapsules.Length; i++)
				{
					if(i < numberOfManaCapsulesForCurrentSize)
					{
						// Overlays start invisible at alpha 0 so the FULL_OPACITY step jumps them
						// to 1.
						m_manaCapsules[i].overlay.alpha = 0f;
						NGUITools.SetActive(m_manaCapsules[i].overlay.gameObject, true);
						NGUITools.SetActive(m_manaCapsules[i].redOverlay.gameObject, false);
					}
				}

				SoundManager.PlayStatic(SOUND_ID_MANA_FULL, Vector3.zero);
				break;
			}

			case State.FULL_OPACITY:
			{
				m_screenGame.EnableOverlays("mana");
				for(int i = 0; i < m_manaCapsules.Length; i++)
				{
					// Only full capsules light up, judged from the ammo recorded at the last idle
					// redraw.
					if(i < (int)(m_previousUpdateManaFill / m_session.m_player.m_weapon_ground.m_cost)) 
						m_manaCapsules[i].overlay.alpha = 1f;
				}
				break;
			}

			case State.ERROR:
			{
				for(int i = 0; i < m_manaCapsules.Length; i++)
				{
					// Red overlays go on for all five capsules, including those whose capsule is
					// hidden; IDLE turns them off after the hold.
					m_manaCapsules[i].redOverlay.gameObject.SetActive(true);
				}
				break;
			}

			case State.END_ANIMATION:
			{
				for(int i = 0; i < m_manaCapsules.Length; i++)
				{
					if(i < numberOfManaCapsulesForCurrentSize)
					{
						m_manaCapsules[i].overlay.alpha = 0f;
						NGUITools.SetActive(m_manaCapsules[i].overlay.gameObject, false);
					}
				}
				break;
			}
		}
	}

	public void UpdateTimers()
	{
		m_timer += Time.deltaTime;
		m_animationOveralTimer += Time.deltaTime;
		// SetState zeroes m_timer on each flip, so the alpha swings between the two limits every
		// 0.5 s.
		if(m_timer > m_overlayPulseDuration)
		{
			switch(m_state)
			{
				case State.INCREASING:
					SetState(State.DECREASING);
					break;
				case State.DECREASING:
					SetState(State.INCREASING);
					break;
			}
		}
	}

	public void OnPlayerManaValue(float mana)
	{
		// The value is ignored; Update reads ammo from the weapon itself.
		m_manaChanged = true;
	}
	
	public void OnNotEnoughMana(float mana)
	{
		// Interrupts any state, including a running glow.
		SetState(State.ERROR);
	}
}
