/*
 * Wraps the Android Twitter plugin for login, logout and text posts. Start initializes the plugin
 * with the consumer credentials and listens for tweet completion. Login shows the plugin dialog
 * and attaches handlers that either outcome detaches. Success stores the username, pays a one-time
 * gold bonus, swaps the menu buttons and raises the auth event, and Logout reverses the buttons,
 * flag and event. The login state is kept only in this object.
 */
using UnityEngine;
using Prime31;

/// <summary>
/// Groups a pending tweet's text and image URL with a flag that says it is waiting to be posted.
/// </summary>
public class TwitterPostIntent
{
	public bool waitingToPost = false;
	public string message = string.Empty;
	public string imageUrl = string.Empty;
}	

public class TwitterWrapper : MonoBehaviour 
{
	private bool m_isLoggedIn = false;
	
    private const string CONSUMER_KEY = "YOUR_TWITTER_CONSUMER_KEY";
    private const string CONSUMER_SECRET = "YOUR_TWITTER_CONSUMER_SECRET";
    
	public void Start()
	{
		Init();
	}
	
	public void Init()
	{
 		if(GameManager.DEBUG_ENABLED)
			Debug.Log("TwitterWrapper: Initializing");
		
		TwitterAndroid.init(CONSUMER_KEY, CONSUMER_SECRET);
		// listen for events
		TwitterManager.tweetSheetCompletedEvent += OnTwitterShared;
	}
	
	public void Login()
	{
 		if(GameManager.DEBUG_ENABLED)
			Debug.Log("TwitterWrapper: showing login window");

		// The handlers are attached after the dialog is shown, and OnLoginSuccededEvent or
		// OnLoginFailed detaches both.
		TwitterAndroid.showLoginDialog();
		
		TwitterManager.loginSucceededEvent += OnLoginSuccededEvent;
		TwitterManager.loginFailedEvent += OnLoginFailed;
	}
	
	public void PostMessage(string text, string imageUrl)
	{
 		if(GameManager.DEBUG_ENABLED)
			Debug.Log("TwitterWrapper: posts a tweet");

		// Sends only the text as a status update through the plugin.
		TwitterAndroid.postStatusUpdate(text);
	}
	
	public void Logout()
	{
		Debug.Log("TwitterWrapper: logout");
		
		TwitterAndroid.logout();

		((ScreenMainMenu)MenuManager.instance.GetScreen("ScreenMainMenu")).ShowTwitterButton(true);
		((ScreenOptions)MenuManager.instance.GetScreen("ScreenOptions")).ShowTwitterButton(false);
		
		m_isLoggedIn = false;
		EventManager.RaiseOnTwitterAuth(false);
	}
	
    /// <summary>
    /// Returns the local flag rather than asking the plugin, so it reads false in a new instance
    /// until a login succeeds.
    /// </summary>
    public bool IsLoggedIn ()
    {
		return m_isLoggedIn;
	}

	private void OnLoginSuccededEvent(string userName)
	{
		Debug.Log("TwitterWrapper: Login succeeded, displayName = " + userName);
		
		PlayerData.m_twitterUsername = userName;
		
		TwitterManager.loginSucceededEvent -= OnLoginSuccededEvent;
		TwitterManager.loginFailedEvent -= OnLoginFailed;
		
		
		// PlayerData records the bonus, so it is paid only once per player.
		if (!PlayerData.m_receivedTwitterBonus)
		{
			//give bonus to player
			
			PlayerData.m_currencyGold += GameSettings.m_twitterBonus;
			PlayerData.m_receivedTwitterBonus = true;
		}
		
		
		((ScreenMainMenu)MenuManager.instance.GetScreen("ScreenMainMenu")).ShowTwitterButton(false);
		((ScreenOptions)MenuManager.instance.GetScreen("ScreenOptions")).ShowTwitterButton(true);
		
		m_isLoggedIn = true;
		EventManager.RaiseOnTwitterAuth(true);
	}
	
	
	private void OnLoginFailed(string msg)
	{
		Debug.Log("TwitterWrapper: Problem login " + msg);
		
		TwitterManager.loginSucceededEvent -= OnLoginSuccededEvent;
		TwitterManager.loginFailedEvent -= OnLoginFailed;
	}

    void OnTwitterShared( bool success )
    {
		// The share event is raised only for a successful tweet.
		if (success)
		{
			EventManager.RaiseOnTwitterShare();
		}
    }
}
