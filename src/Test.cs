/*
 * Loads the SoundManager once at start; the other methods do nothing.
 */
using UnityEngine;

public class Test : MonoBehaviour 
{
	AudioClip clip;
	SoundClip sc;

	void Start () 
	{
		SoundManager.Load();
	}
	
	void Update () 
	{
		
	}
	
	void OnGUI () 
	{
		
	}
}
