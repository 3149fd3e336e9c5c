/*
 * Map element with a settable depth, ZPos, defaulting to -0.1.
 */
using UnityEngine;

public class MapObjectSpline : MapObject
{
	private float m_zPos = -0.1f;
	
	public float ZPos
	{
		set
		{
			m_zPos = value;
		}
		
		get
		{
			return m_zPos;
		}
	}
}
