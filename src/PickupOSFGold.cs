/*
 * Sets the gold pickup id only after the base Start has run.
 */
using UnityEngine;

public class PickupOSFGold : BasePickupOSF 
{
	public override void Start ()
	{
		base.Start ();
		
		m_osf_id = "OSFPickupGold";
	}
}
