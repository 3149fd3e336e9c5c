/*
 * Fills the lives section of a top-bar UI from player and game settings, using widgets found once
 * by name in the constructor. When lives are enabled, UpdateLives always shows the lives count and
 * area and formats a recharge countdown as minutes and seconds. It shows the countdown only while
 * the player is below the maximum lives; with lives disabled it hides the whole area.
 */
using UnityEngine;

public class TopBar
{
	public Transform m_parent;

	public Transform m_levelParent;

	public UILabel m_levelLabel;

	public UILabel m_levelProgressLabel;

	public UISprite m_levelProgressSprite;

	public UILabel m_totalGoldLabel;

	public UILabel m_totalCrystalLabel;

	private Transform m_livesArea;

	private UILabel m_livesTimer;

	public UILabel m_livesCount;

	private UISprite m_livesTimerBackground;

	public TopBar(Transform transform)
	{
		m_parent = transform;
		m_levelLabel = UnityEx.FindGameObject(transform, "TopBarLevelLabel", false).GetComponent<UILabel>();
		m_levelProgressLabel = UnityEx.FindGameObject(transform, "TopBarXPLabel", false).GetComponent<UILabel>();
		m_totalGoldLabel = UnityEx.FindGameObject(transform, "TopBarGoldLabel", false).GetComponent<UILabel>();
		m_totalCrystalLabel = UnityEx.FindGameObject(transform, "TopBarCrystalsLabel", false).GetComponent<UILabel>();
		m_levelProgressSprite = UnityEx.FindGameObject(transform, "TopBarLevelBar", false).GetComponent<UISprite>();
		m_levelParent = UnityEx.FindGameObject(transform, "TopBarLevelArea", false).transform;
		// The lives widgets below are searched under m_livesArea, not the root, so they must be
		// children of TopBarLivesArea.
		m_livesArea = UnityEx.FindChild(transform, "TopBarLivesArea", true);
		m_livesTimer = UnityEx.FindChild(m_livesArea, "TopBarLivesTimerLabel", true).GetComponent<UILabel>();
		m_livesCount = UnityEx.FindChild(m_livesArea, "TopBarLivesLabel", true).GetComponent<UILabel>();
		m_livesTimerBackground = UnityEx.FindChild(m_livesArea, "TopBarLivesTextBackground", true).GetComponent<UISprite>();
	}

	public void UpdateLives()
	{
		m_livesCount.text = PlayerData.m_currentLives.ToString();
		if (GameSettings.m_livesEnabled)
		{
			if (!m_livesArea.gameObject.activeSelf)
			{
				m_livesArea.gameObject.SetActive(true);
			}
			// The recharge duration is in minutes and the timer in elapsed seconds; for example, a
			// duration of 5 with a timer of 125.4 gives 300 - 125 = 175 seconds.
			int secondsLeft = GameSettings.m_rechargeDuration * 60 - Mathf.RoundToInt(LivesManager.m_timer);
			int minutes = secondsLeft / 60;
			int seconds = secondsLeft - minutes * 60;
			// Padding to two digits turns 2 minutes and 55 seconds into "02:55".
			m_livesTimer.text = string.Format("{0}:{1}", minutes.ToString().PadLeft(2, '0'), seconds.ToString().PadLeft(2, '0'));
			// The activeSelf checks mean SetActive runs only when the visibility actually needs to
			// change.
			if (PlayerData.m_currentLives < GameSettings.m_maxLives && !m_livesTimer.gameObject.activeSelf)
			{
				m_livesTimer.gameObject.SetActive(true);
				m_livesTimerBackground.gameObject.SetActive(true);
			}
			else if (PlayerData.m_currentLives >= GameSettings.m_maxLives && m_livesTimer.gameObject.activeSelf)
			{
				m_livesTimer.gameObject.SetActive(false);
				m_livesTimerBackground.gameObject.SetActive(false);
			}
		}
		else if (m_livesArea.gameObject.activeSelf)
		{
			m_livesArea.gameObject.SetActive(false);
		}
	}
}
