/*
 * Base overlay: both Show overloads only activate the GameObject and Hide only deactivates it, and
 * subclasses add their animation on top.
 */
using UnityEngine;

public class Osf : MonoBehaviour 
{
	public virtual void Show()
	{
		gameObject.SetActive( true );
	}
	
	public virtual void Show( BattleManager battle )
	{
		gameObject.SetActive( true );
	}
	
	public virtual void Hide()
	{
		gameObject.SetActive( false );
	}
	
	//+++ GENERIC BEHAVIORS
	
	private void OnEnable()
	{		
	}
	
	private void OnDisable()
	{		
	}
}
