using UnityEngine;

/// <summary>
/// Debug marker showing the splash area of a hit (Console "Splash"); it shows for a moment, then
/// goes back to the pool.
/// </summary>
public class DebugSplashEntity : GameEntity
{
	private const float SHOW_TIME = 0.5f;

	private float m_hideTime;

	public void Initialize()
	{
		m_hideTime = Time.time + SHOW_TIME;
	}

	private void Update()
	{
		if (Time.time >= m_hideTime)
		{
			SetInactive();
		}
	}
}
