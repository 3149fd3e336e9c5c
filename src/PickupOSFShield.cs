/*
 * Adds a Shield component's animation to the base pickup sequence. On enter, the Shield fades in
 * over 0.5 seconds after a 0.15 second delay and pulses its scale. Signal dims it from 1 to 0.5,
 * and Hide fades it out from its current alpha over 0.25 seconds. Once the sequence has been HIDE
 * for longer than that, Update hides the Shield and sets the sequence to NONE. Each step leaves
 * the Shield alone if the component map lacks it.
 */
using UnityEngine;

public class PickupOSFShield: BasePickupOSF
{
    //Enter stuff
    private const float SHIELD_ENTER_ALPHA_START = 0f;
    private const float SHIELD_ENTER_ALPHA_END = 1f;
    private const float SHIELD_ENTER_ALPHA_TIME = 0.5f;
    private const float SHIELD_ENTER_ALPHA_DELAY = 0.15f;
    private const EasingType SHIELD_ENTER_EASING = EasingType.LINEAR;
    
    //Pulse Stuff
    private const float SHIELD_PULSE_SCALE = 1.1f;
    private const float SHIELD_PULSE_TIME = 0.75f;
    private const float SHIELD_PULSE_DELAY = 0.15f;
    private const EasingType SHIELD_PULSE_EASING = EasingType.IN_OUT_SINE;
    
    //Signal stuff
    private const float SHIELD_SIGNAL_TIME = 0.167f;
    private const EasingType SHIELD_SIGNAL_EASING = EasingType.LINEAR;
    
    //Exit stuff
    private const float SHIELD_EXIT_TIME = 0.25f;
    private const EasingType SHIELD_EXIT_EASING = EasingType.LINEAR;
    
    public override void Start ()
    {
        base.Start ();
        
        m_osf_id = "OSFPickupShield";
    }
    
    protected override void ShowEnter ()
    {
        base.ShowEnter ();

         //Fade up Shield
         if(m_osf_components.ContainsKey("Shield"))
         {
            m_osf_components["Shield"].Fade(SHIELD_ENTER_ALPHA_START, SHIELD_ENTER_ALPHA_END, SHIELD_ENTER_ALPHA_TIME, SHIELD_ENTER_ALPHA_DELAY, SHIELD_ENTER_EASING, 1, false, false);
            // The pulse target is relative to the start scale, so a start scale of 2 pulses toward
            // 2.2.
            m_osf_components["Shield"].Scale(m_osf_components["Shield"].m_start_scale, m_osf_components["Shield"].m_start_scale * SHIELD_PULSE_SCALE, SHIELD_PULSE_TIME, 0f, SHIELD_PULSE_EASING, 0, true, false);
         }
    }
    
    public override void Signal ()
    {
        base.Signal ();
            
        if(m_osf_components.ContainsKey("Shield"))
        {
            m_osf_components["Shield"].Fade(1f, 0.5f, SHIELD_SIGNAL_TIME, 0f, SHIELD_SIGNAL_EASING, 0, true, false);
        }
    }
    
    public override void Hide ()
    {
        base.Hide ();
        
        if(m_osf_components.ContainsKey("Shield"))
        {
            // Starting from the current alpha means a Hide during the enter fade or the signal dim
            // begins where the alpha is, with no jump.
            m_osf_components["Shield"].Fade(m_osf_components["Shield"].m_widget.alpha, 0f, SHIELD_EXIT_TIME, 0f, SHIELD_EXIT_EASING, 1, false, false);
        }
    }
    
    public override void OnEnable ()
    {
        base.OnEnable ();
    }
    
    public override void OnDisable ()
    {
        base.OnDisable ();
    }
    
    public override void HideImmidiately ()
    {
        base.HideImmidiately ();
        if(m_osf_components.ContainsKey("Shield"))
        {
            // No fade here: the Shield is hidden at once.
            m_osf_components["Shield"].Hide();
        }
    }
    
    //Update to look for last animations to trigger
    public void Update()
    {
        base.Update ();

        //If we've been hiding for awhile, trigger hiding aminations
        if (m_sequence == PickupOSFSequence.HIDE && Time.time > (m_sequence_start_time + SHIELD_EXIT_TIME) )
        {
            
            // For example, with m_sequence_start_time at 10 seconds, the Shield is hidden on the
            // first frame after 10.25. Setting NONE stops this from running again.
            if (m_osf_components.ContainsKey("Shield"))
            {
                m_osf_components["Shield"].Hide();
            }
            m_sequence = PickupOSFSequence.NONE;
        }    
    }
}
