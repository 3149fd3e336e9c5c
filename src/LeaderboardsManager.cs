/*
 * Submits scores to a Play Games leaderboard, but only after the sign-in event has set the
 * authenticated flag. Debug logs print only when both debug builds and m_printMessages are on.
 */
using UnityEngine;

public class LeaderboardsManager : MonoBehaviour {

	/// <summary>
	/// The leaderboard id passed to submitScore.
	/// </summary>
	private const string m_id = "RomansLeaderBoard";
	private bool m_authenticated = false;

	public bool m_printMessages = false;

	/// <summary>
	/// Subscribed while enabled; that event is the only route to setting m_authenticated.
	/// </summary>
	public void OnEnable() {
		EventManager.OnAchievementsAuthenticated += OnPlayerAuthenticated;
	}
	
	public void OnDisable() {
		EventManager.OnAchievementsAuthenticated -= OnPlayerAuthenticated;
	}
    
	private void Start() {
        Authenticate();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Authenticate()
	{
		if (GameManager.DEBUG_ENABLED && m_printMessages) Debug.Log("LeaderBoards: Authenticate");
	}

	public void ShowLeaderboards()
	{
		if (GameManager.DEBUG_ENABLED && m_printMessages) Debug.Log("LeaderBoards: Show LeaderBoards");
		if (m_authenticated)
		{
		}
	}

	public void SubmitScore(int score)
	{
		if (GameManager.DEBUG_ENABLED && m_printMessages) Debug.Log(string.Format("LeaderBoards: submit score: {0}", score.ToString()));
		// Before sign-in, scores are dropped rather than queued.
		if (m_authenticated)
		{
			PlayGameServices.submitScore(m_id, score);
		}
	}

	/// <summary>
	/// This is the only place that sets m_authenticated: the Play Games sign-in
	/// (OnAchievementsAuthenticated) calls it.
	/// </summary>
	public void OnPlayerAuthenticated()
	{
		m_authenticated = true;
	}

	public void OnPlayerFailedToAuthenticate(string obj)
	{
		Debug.Log("LeaderBoards: Auth failed" + obj);
	}

	public void OnReportScoreFailed(string obj)
	{
		Debug.Log("LeaderBoards: Report failed" + obj);
	}

	public void OnReportScoreFinished(string obj)
	{
		Debug.Log("LeaderBoards: Report success" + obj);
	}

}
