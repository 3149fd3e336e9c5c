using UnityEngine;

/// <summary>
/// Has only empty callbacks.
/// </summary>
public class MapObjectScale : MonoBehaviour
{
	
	public void Awake()
	{
	}
	
	// Use this for initialization
	public void Start() 
	{
	}
	
	public void OnEnable()
	{
	}
	
	public void OnDisable()
	{
	}
	
	#region Updates
	// Update is called once per frame
	public void Update()
	{
	
	}
	#endregion
}
