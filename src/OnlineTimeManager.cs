using System;
using UnityEngine;

/// <summary>
/// Asks the time server for the time once, when the game starts (it lives in the first scene), and
/// raises OnOnlineTimeReceived when the answer comes. GetTime gives the server time at the start of
/// the session (callers add Time.realtimeSinceStartup), or DateTime.MinValue until the answer is in.
/// </summary>
public class OnlineTimeManager : MonoBehaviour
{
	private static OnlineTimeManager m_instance;

	private DateTime m_sessionStartTime = DateTime.MinValue;

	public static OnlineTimeManager Instance
	{
		get { return m_instance; }
	}

	private void Awake()
	{
		m_instance = this;
		TimeServer.RequestTime(OnTimeReceived);
	}

	private void OnTimeReceived(DateTime now)
	{
		m_sessionStartTime = now.AddSeconds(-Time.realtimeSinceStartup);
		EventManager.RaiseOnOnlineTimeReceived();
	}

	public DateTime GetTime()
	{
		return m_sessionStartTime;
	}
}
