using UnityEngine;
using System;

public class LivesManager: MonoBehaviour {

	private float m_lastUpdate;
	private float m_dt;
    public static float m_timer;
	
	public LivesManager() {
	}

	public void Awake(){
        SetTime();
		m_lastUpdate = Time.realtimeSinceStartup;
	}

    private void SetTime() {
        try {
            // Seconds elapsed since the last recharge. If the date is missing or unparsable, the
            // timer starts full, so the next Update grants a life.
            m_timer = (float) DateTime.UtcNow.Subtract(DateTime.Parse(PlayerData.m_lastRechargeDate)).TotalSeconds;
        } catch {
            m_timer = GameSettings.m_rechargeDuration * 60;
        }
    }
	
	public void Start() {
	}

	public void OnEnable() {
	}
	
	public void OnDisable() {
	}

	public void Update () {
		// Real time is used so refill continues while Time.timeScale is 0. The first frame's delta
		// counts from Awake.
		m_dt = Time.realtimeSinceStartup - m_lastUpdate;
		m_lastUpdate = Time.realtimeSinceStartup;

		if (PlayerData.m_currentLives < GameSettings.m_maxLives){
			m_timer += m_dt;
			if (m_timer >= GameSettings.m_rechargeDuration * 60) {
				EventManager.RaiseOnLivesRecharge();
				PlayerData.m_currentLives ++;
				// Below the maximum, the new recharge date keeps the time elapsed past this life, so
				// a long absence grants a life per recharge duration on the next frames. The timer
				// restarts from that date, which has minute precision.
				PlayerData.m_lastRechargeDate = DateTime.UtcNow.AddSeconds(PlayerData.m_currentLives < GameSettings.m_maxLives ? GameSettings.m_rechargeDuration * 60 - m_timer : 0).ToString("yyyy-MM-d HH:mm");
				SetTime();
			}
		}
	}
}
