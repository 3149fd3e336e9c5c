/*
 * Wraps the Android Facebook plugin to log the player in, show share and invite dialogs, fetch
 * friends' scores and avatars, and rank the player against friends per battle. Login opens a read
 * session. OnLoginSuccess saves the player's details, pays a one-time bonus and asks for publish
 * rights, and a successful reauthorization calls GetFriends. OnGetFriends fills m_friends and
 * requests each avatar through GetTexture. Update then calls FinishFriendsLoading once every
 * avatar has arrived, which packs the avatars into an atlas and asks SimpleDBManager for friends'
 * scores. GetFriendsAtBattle and GetPlayerRank build m_friendsMap from those scores when first
 * needed, and Logout tears all of this state down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

public class FacebookWrapper : MonoBehaviour
{
	/// <summary>
	/// Cached login flag. IsLoggedIn refreshes it, the login and reauthorization callbacks and
	/// SimulateLogin set it, and Logout clears it.
	/// </summary>
	private bool m_loggedIn = false;

	//set by SimulateLogin, which opens no plugin session, and cleared by Logout
	private bool m_simulatedLogin = false;
	
	//facebook app and the main url that it will use if it needs to pop up your browser to show a web dialog
	private const string APPLICATION_ID = "YOUR_FACEBOOK_APP_ID";
	private const string APPLICATION_SECRET = "YOUR_FACEBOOK_APP_SECRET";
	private const string FACEBOOK_URL = "http://prime31.com/facebook";

	/// <summary>
	/// Written by IsLoggedIn and OnLoginSuccess from the plugin's current access token.
	/// </summary>
	private string m_token = string.Empty;
	
	//source of event of login by user
	private string m_source = string.Empty;
	
	//permissions to request from the user when first logging in
	private static readonly string[] LOGIN_PERMISSIONS = new string[]
	{
		"email",
		"user_games_activity",
		"friends_games_activity"
	};

	private static readonly string[] PUBLISH_PERMISSIONS = new string[]
	{
		"publish_actions"
	};
	
	/// <summary>
	/// Maps a battle number to the friends with a positive score there, ordered best score first.
	/// CreateFriendsMap builds it when first needed, and Logout sets it back to null.
	/// </summary>
	private static System.Collections.Generic.Dictionary<int, List<FacebookFriendScore>> m_friendsMap;
	
	//max number of friends fetched from Facebook
	private const int MAX_FRIENDS = 100;

	//size of the friends textures fetched from Facebook
	private const int FRIEND_TEXTURE_SIZE = 45;

	//general info
	private static List<FacebookFriendScore> m_friends = new List<FacebookFriendScore>();
	private static Dictionary<string, Texture2D> m_friendsImages = new Dictionary<string, Texture2D>();

	//texture of the current user fetched from Facebook
	private Texture2D m_userTexture;
	public Texture2D userTexture
	{
		get
		{
			return m_userTexture;
		}
	}

	//atlas texture that contains all the friends textures fetched from Facebook
	private Texture2D m_atlas;
	private Material m_friendsMaterial;
	public Material friendsMaterial
	{
		get
		{
			return m_friendsMaterial;
		}
	}

	//fetch textures
	private int m_loadedTextures = 0;

	private bool m_doneLoadingTextures = false;
	public bool doneLoadingTextures
	{
		get
		{
			return m_doneLoadingTextures;
		}
	}

	//the list of friend IDs
	private List<string> m_friendsIds;

	//size of the friends list (we are using this instead of List.Count because of a bug on Android)
	private int m_friendsDataSize;

	//flag used for the initial reward given to the user
	private bool m_firstTimeLoading;
	public bool firstTimeLoading
	{
		get
		{
			return m_firstTimeLoading;
		}
	}
	
	public void Awake()
	{
		 // Both handlers stay attached for the object's lifetime, unlike the login handlers that
		 // LoginWithReadPermissions attaches per attempt.
		 FacebookManager.sessionOpenedEvent += OnSessionOpened;
		 FacebookManager.dialogCompletedWithUrlEvent += OnPostMessageDone;
	}
	
	
	public void Start()
	{
		// If a session from an earlier run is still valid, friends are fetched straight away
		// without a new login.
		FacebookAndroid.init(true);
		
		if (IsLoggedIn ())
		{
			if(GameManager.DEBUG_ENABLED)
				Debug.Log ("FacebookWrapper: Already logged in");
			
			GetFriends();
		}
	}
	
	public bool loggedIn
	{
		get
		{
			return m_loggedIn;
		}
	}
	
	public void Login(string source = "")
	{
		// Offline calls do nothing. The source is stored so that OnReauthorizeSucceeded can report
		// where the login came from.
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			m_source = source;
			
			LoginWithReadPermissions(LOGIN_PERMISSIONS);
		}
	}
	
	
	void Update()
	{
		// Polls once per frame. Setting m_doneLoadingTextures inside FinishFriendsLoading stops
		// repeat calls. With an empty friend list, 0 >= 0 already holds, so this also fires before
		// any friends are fetched.
		if(m_friends != null && m_loadedTextures >= m_friends.Count && !m_doneLoadingTextures)
			FinishFriendsLoading();
	}
	
	
	/// <summary>
	/// Fills three fixed friends, their ids and the player's own id, then runs the database
	/// simulation instead of a graph request. No avatars are fetched, so friends have no textures.
	/// </summary>
	public void SimulateLogin()
	{
		m_loggedIn = true;
		m_simulatedLogin = true;
		
		FacebookFriendScore friend = new FacebookFriendScore();
		friend.id = "1000000001";
		friend.name = "Test Friend";
		m_friends.Add(friend);
		
		friend = new FacebookFriendScore();
		friend.id = "1000000002";
		friend.name = "Friend2";
		m_friends.Add(friend);
		
		friend = new FacebookFriendScore();
		friend.id = "1000000003";
		friend.name = "Friend3";
		m_friends.Add(friend);
		
		m_friendsIds = new List<string>();
		m_friendsIds.Add("1000000001");
		m_friendsIds.Add("1000000002");
		m_friendsIds.Add("1000000003");
		
		PlayerData.m_facebookID = "1000000004";
		
		SimpleDBManager.instance.ConnectSimulation(SimpleDBManager.Intent.GET_FRIENDS);
	}
	
	private void OnApplicationPause( bool pause )
	{
	}
	
	
	public void Logout()
	{
		if(GameManager.DEBUG_ENABLED)
			Debug.Log("FacebookWrapper: logout");

		// The order matters: buttons are swapped back, then cached map, database friends, avatars,
		// user texture and atlas are released, and finally the logged-out event is raised with the
		// source "options".
		FacebookAndroid.logout();
		
		m_loggedIn = false;
		m_simulatedLogin = false;
		((ScreenMainMenu)MenuManager.instance.GetScreen("ScreenMainMenu")).ShowFacebookButton(true);
		((ScreenOptions)MenuManager.instance.GetScreen("ScreenOptions")).ShowFacebookButton(false);
		
		if(m_friendsMap != null)
			m_friendsMap.Clear();
		m_friendsMap = null;
		
		SimpleDBManager.instance.ClearFriends();
		
		m_friends.Clear();
		// The textures are destroyed before the dictionary is cleared so that the Unity objects
		// are freed and not just dropped from the dictionary.
		foreach (Texture2D avatar in m_friendsImages.Values)
			Destroy(avatar);
		m_friendsImages.Clear();
		
		Destroy(m_userTexture);
		m_userTexture = null;
		
		m_doneLoadingTextures = false;
		Destroy(m_atlas);
		m_atlas = null;

		EventManager.RaiseOnFacebookAuth(false, "options");
	}
	
	
	public void LoginWithReadPermissions(string[] permissions)
	{
		// The handlers are attached on each call, and OnLoginSuccess or OnLoginFailed detaches
		// both.
		FacebookAndroid.loginWithReadPermissions( permissions );

		FacebookManager.sessionOpenedEvent += OnLoginSuccess;
		FacebookManager.loginFailedEvent += OnLoginFailed;
	}

	public void PostMessage(string link, string name, string picture, string caption)
	{
		// Login only starts an asynchronous login, so the dialog below is still shown at once.
		if(!m_loggedIn)
			Login();
		
		Dictionary<string,string> parameters = new Dictionary<string,string>
		{
			{ "link", link },
			{ "name", name },
			{ "picture", picture },
			{ "caption", caption },
		};

		// Completion arrives through dialogCompletedWithUrlEvent, which is handled by
		// OnPostMessageDone.
		FacebookAndroid.showDialog ("stream.publish", parameters);
	}

	public void PostFeedToFriend(string friendID, string link, string name, string picture, string caption)
	{
		if(!m_loggedIn)
			Login();
		
		Dictionary<string,string> parameters = new Dictionary<string,string>
		{
			{ "link", link },
			{ "name", name },
			{ "picture", picture },
			{ "caption", caption },
			{ "to", friendID }
		};

		FacebookAndroid.showDialog ("feed", parameters);
	}

	public void InviteFriends(string message)
	{
		Dictionary<string,string> parameters = new Dictionary<string,string>
		{
			{ "message", message },
			{ "title", StringManager.Instance.GetString("FACEBOOK_INVITE_TITLE") }
		};

		FacebookAndroid.showDialog ("apprequests", parameters);

		// Raised as soon as the dialog is shown, whether or not the player sends any request.
		EventManager.RaiseOnFacebookInvite();
	}

	void OnDialoguePublished(string result)
	{
		EventManager.RaiseOnFacebookShare();
		
		if(GameManager.DEBUG_ENABLED)
			Debug.Log("Facebook publish result URL :: " + result);
	}
	
	
	public bool IsLoggedIn ()
	{
		// Refreshes the cached flag and token from the plugin on each call; a simulated login has no
		// plugin session and stays logged in until Logout.
		m_loggedIn = m_simulatedLogin || FacebookAndroid.isSessionValid();

		if(m_loggedIn)
			m_token = FacebookAndroid.getAccessToken();

		return m_loggedIn;
	}

	
	
	/// <summary>
	/// The debug block only logs the session state and the granted permissions. The request then
	/// asks for the app's scores endpoint with the current token, and OnGetFriends handles the
	/// reply.
	/// </summary>
	public void GetFriends()
	{
		if(GameManager.DEBUG_ENABLED)
		{
			if(!FacebookAndroid.isSessionValid())
				Debug.Log ("FacebookWrapper: Get friends :: Session is invalid");

			List<object> permissions = FacebookAndroid.getSessionPermissions();
			foreach (string permission in permissions)
			{
				Debug.Log("FacebookWrapper: Get friends :: permission =" + permission);
			}
		}

		Dictionary<string,object> parameters = new Dictionary<string,object>();
		parameters.Add("access_token", FacebookAndroid.getAccessToken());

		Facebook.instance.graphRequest(string.Format("/{0}/scores", APPLICATION_ID), HTTPVerb.GET, parameters, OnGetFriends);

		if(GameManager.DEBUG_ENABLED)
		{
			Debug.Log("FacebookWrapper: Sending get friends request :: url = " + string.Format("/{0}/scores", APPLICATION_ID));
			Debug.Log("FacebookWrapper: Sending get friends request :: access token set = " + !string.IsNullOrEmpty(FacebookAndroid.getAccessToken ()));
		}
	}
	
	
	/// <summary>
	/// Fetches a profile picture asynchronously and scales it in place to 45x45. A friend's picture
	/// is stored once per id and counted. The player's own picture goes to m_userTexture instead
	/// and, when the friend data size is zero or less, finishes loading directly. For example, a
	/// reply with one entry gives a size of 1 - 1 = 0.
	/// </summary>
	private void GetTexture(string id, bool currentUser = false)
	{
		Facebook.instance.fetchProfileImageForUserId(id, (tex) => {

			//Here we scale the facebook avatar texture to take less space
			TextureScale.Point(tex, FRIEND_TEXTURE_SIZE, FRIEND_TEXTURE_SIZE);	//scale texture
			if (!currentUser)
			{
				//Add texture for the friend in the dictionary
				if(m_friendsImages != null && !m_friendsImages.ContainsKey(id))
					m_friendsImages.Add(id, tex);
				
				// The count rises even for an id already in the dictionary, so every callback is
				// counted toward the Update check.
				m_loadedTextures++;
			}

			//it is the user id
			else
			{
				m_userTexture = tex;
				
				//we don't have any friends fetched from facebook so we must finish here
				if(m_friendsDataSize <= 0)
				{
					if(GameManager.DEBUG_ENABLED)
						Debug.Log ("FacebookWrapper :: Finished loading textures - Friends count is 0");
	        		FinishFriendsLoading();
				}
			}
    	});
	}
	
	
	/// <summary>
	/// The done flag is set first so that Update cannot start a second load. The ids are rebuilt
	/// from m_friends before the score query, because the database request uses them.
	/// </summary>
	private void FinishFriendsLoading()
	{
		m_doneLoadingTextures = true;
		
		AttachTexturesToFriends();
		m_friendsIds = new List<string>();
		foreach (FacebookFriendScore friend in m_friends)
		{
			m_friendsIds.Add(friend.id);
		}

		SimpleDBManager.instance.Connect(SimpleDBManager.Intent.GET_FRIENDS);
	}

	public string GetAccessToken()
	{
		if(GameManager.DEBUG_ENABLED)
			Debug.Log ("FacebookWrapper :: Getting access token");
		
		return FacebookAndroid.getAccessToken ();
	}

	/// <summary>
	/// m_friendsIds is null until FinishFriendsLoading or SimulateLogin has run, so call this only
	/// after one of them.
	/// </summary>
	public string[] GetFriendsIds()
	{
		return m_friendsIds.ToArray();
	}

	private void AttachTexturesToFriends()
	{
		try 
		{
			// PackTextures can grow the atlas up to the 512 maximum and shrinks images that do not
			// fit. At 45x45 each, roughly 11 per row fit, so about 121 avatars fit at full size.
			// The atlas and material of an earlier load are released first.
			Destroy(m_atlas);
			m_atlas = new Texture2D (512, 512, TextureFormat.RGB24, false);
		    // Only a placeholder, since PackTextures below returns the real array.
		    Rect[] uvs = new Rect[m_friendsImages.Count]; // Holds the uv values of the friend's packed images

			List<Texture2D> texturesPacked = new List<Texture2D>();

			// Avatars are collected in m_friends order, and friends whose picture has not arrived
			// are skipped.
			for(int i = 0; i < m_friends.Count; ++i)
				if(m_friendsImages.ContainsKey(m_friends[i].id))
					texturesPacked.Add(m_friendsImages[m_friends[i].id]);
			
			uvs = m_atlas.PackTextures (texturesPacked.ToArray(), 0, 512);
		    Destroy(m_friendsMaterial);
		    // The previous material is destroyed before a new unlit transparent material is built
		    // around the new atlas.
		    m_friendsMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
		    m_friendsMaterial.mainTexture = m_atlas;
		    
		    // Each friend gets the atlas and the rect at its own list index. Any exception here is
		    // swallowed and is logged only in debug builds.
		    for(int i = 0; i < m_friends.Count; ++i)
		    {
		    	m_friends[i].uv = uvs[i];
		    	m_friends[i].texture = m_atlas;
		    	if(GameManager.DEBUG_ENABLED)
					Debug.Log ("FacebookWrapper :: Attaching textures to friends :: Friend name = " + m_friends[i].name);
		    }
		}
		catch (System.Exception e) 
		{
			if(GameManager.DEBUG_ENABLED)
				Debug.Log ("FacebookWrapper :: Attaching textures to friends :: Exception = {0}"+e);
		}
	}
	
	
	/// <summary>
	/// Builds the map on first use. Returns null when the database has no friends data or when no
	/// friend has a positive score in this battle.
	/// </summary>
	public List<FacebookFriendScore> GetFriendsAtBattle (int battle)
	{
		if (m_friendsMap == null)
		{
			if (CreateFriendsMap () == false)
				return null;
			
			if (m_friendsMap != null && m_friendsMap.ContainsKey (battle))
				return m_friendsMap[battle];
			
			return null;
		}
		else if (m_friendsMap.ContainsKey (battle))
		{
			return m_friendsMap[battle];
		}
		return null;
	}

	/// <summary>
	/// SimpleDBManager returns friend id -&gt; (battle -&gt; score). Only friends fetched from
	/// Facebook that also appear there get their scores attached and are listed under each battle
	/// where they scored above 0. Returns false and leaves the map untouched when the database has
	/// no data.
	/// </summary>
	private bool CreateFriendsMap()
	{
		Dictionary<string, Dictionary<int, int>> playerFriends = SimpleDBManager.instance.GetFriends();

		if(GameManager.DEBUG_ENABLED)
			Debug.Log (string.Format("FacebookWrapper :: Creating Friends Map :: FB friends = {0} :: Simple DB friends = {1}", m_friends.Count, playerFriends != null ? playerFriends.Count : -1));

		if(playerFriends != null)
		{
			m_friendsMap = new Dictionary<int, List<FacebookFriendScore>>();
			foreach(FacebookFriendScore friend in m_friends)
			{
				if(playerFriends.ContainsKey(friend.id))
				{
					friend.scores = playerFriends[friend.id];
					
					foreach(KeyValuePair<int, int> pair in friend.scores)
					{
						if(pair.Value > 0)
						{
							if(!m_friendsMap.ContainsKey(pair.Key))
								m_friendsMap.Add(pair.Key, new List<FacebookFriendScore>());
	
							m_friendsMap[pair.Key].Add(friend);
						}
					}
				}
			}
			
			foreach(KeyValuePair<int, List<FacebookFriendScore>> kvp in m_friendsMap)
			{
				// The list is sorted ascending, then reversed to give best first. For example,
				// scores 300, 500 and 100 sort to 100, 300, 500 and reverse to 500, 300, 100.
				kvp.Value.Sort (delegate(FacebookFriendScore ffs1, FacebookFriendScore ffs2) {
					return ffs1.scores[kvp.Key].CompareTo(ffs2.scores[kvp.Key]);
				});
				
				kvp.Value.Reverse ();
			}
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns a 1-based rank of the player among friends for a battle, or -1 when the player has
	/// no score there or an exception occurs. Battle numbers start at 1, because the history is
	/// indexed at battle - 1.
	/// </summary>
	public int GetPlayerRank (int battle)
	{
		try
		{
			if(m_friendsMap == null)
				CreateFriendsMap(); //just in case :)
			
			if(GameManager.DEBUG_ENABLED && m_friendsMap != null)
				Debug.Log (string.Format("FacebookWrapper :: Getting player rank :: FriendsMap exists = {0} :: Friends at battle = {1}", 
				                         m_friendsMap.ContainsKey(battle), m_friendsMap.ContainsKey(battle) ? m_friendsMap[battle].Count : 0));
			
			if(m_friendsMap != null && m_friendsMap.ContainsKey (battle))
			{
				// With friends at 500, 300 and 100 and a best score of 400, the first lower score
				// is at i = 1, so the rank is 2. A tie does not count as lower: a best of 300
				// gives rank 3.
				for (int i = 0; i < m_friendsMap[battle].Count; ++i)
				{
					// the current score is better than the players best score
					if ( m_friendsMap[battle][i].scores[battle] < PlayerData.m_battlesHistory[battle - 1].bestScore )
					{
						if (GameManager.DEBUG_ENABLED)
							Debug.Log (string.Format("FacebookWrapper :: Player rank = {0}", i + 1));

						return i + 1;
					}
				}
				
				// If no friend scored below the player, the player ranks last, at count + 1.
				if(PlayerData.m_battlesHistory[battle - 1].bestScore > 0)
					return m_friendsMap[battle].Count + 1;
				
				else
					return -1;
			}
			else
			{
				// No friend has a score here, so any positive best score is rank 1.
				if(PlayerData.m_battlesHistory[battle - 1].bestScore > 0)
					return 1;
				
				else
					return -1;
			}
		}
		catch (System.Exception e)
		{
			if(GameManager.DEBUG_ENABLED)
				Debug.Log ("FacebookWrapper :: Error retrieving player rank :: Exception" + e);

			return -1;
		}
	}

	/// <summary>
	/// Resets the loading state, then reads the reply as a dictionary whose "data" list holds
	/// entries with a "user" that has a "name" and an "id". The received event is raised even when
	/// the reply could not be read.
	/// </summary>
	private void OnGetFriends (string msg, object friends) 
	{
		m_doneLoadingTextures = false;
		m_loadedTextures = 0;

		if (friends != null)
		{
			if(friends is System.Collections.IDictionary)
			{
		    	var dict = friends as System.Collections.IDictionary;
		    	if(dict.Contains("data"))
		    	{
		    		//Array of friends returned by facebook
					var data = dict["data"] as System.Collections.IList;
					m_friendsDataSize = data.Count - 1;	//-1 because of the way we are parsing the list with breaks when reaching max value

					//Going through all friends 
					for (int i = 0; i < data.Count; i++)
					{
						var entry = data[i] as System.Collections.IDictionary;
						var user = entry["user"] as System.Collections.IDictionary;

						var name = user["name"].ToString();
						
						// Only the first word of the name is kept, so "Ann Lee" becomes "Ann".
						string[] splitName = name.Split(' ');
						if(splitName != null && splitName.Length > 1)
							name = splitName[0];
						
						var id = user["id"].ToString();

						//Set friend object
						FacebookFriendScore mFriend = new FacebookFriendScore();
						mFriend.id = id;
						mFriend.name = name;
						
						// An entry with the player's own id, or any entry beyond 100 friends,
						// requests the player's own picture instead of adding a friend.
						if(m_friends.Count < MAX_FRIENDS && mFriend.id != PlayerData.m_facebookID)
						{
							m_friends.Add(mFriend);
							GetTexture(mFriend.id);		//get texture for this friend
						}
						else
							GetTexture(PlayerData.m_facebookID, true);
						
						if(GameManager.DEBUG_ENABLED)
							Debug.Log("FacebookWrapper :: Friend obj :: Name = " + mFriend.name + " :: ID = " + mFriend.id);
					}
				}
			}
		}

		EventManager.RaiseOnFacebookReceivedFriendsData();
	}

	// Login Facebook

	private void OnLoginSuccess()
	{
		if(GameManager.DEBUG_ENABLED)
			Debug.Log("FacebookWrapper: Login sucessfully");

		m_loggedIn = true;
		
		List<object> permissions = FacebookCombo.getSessionPermissions();
		foreach (object permission in permissions)
		{
			if(GameManager.DEBUG_ENABLED)
				Debug.Log("FacebookWrapper: Permission granted = " + permission);
		}
		
		FacebookManager.sessionOpenedEvent -= OnLoginSuccess;
		FacebookManager.loginFailedEvent -= OnLoginFailed;
		
		((ScreenMainMenu)MenuManager.instance.GetScreen("ScreenMainMenu")).ShowFacebookButton(false);
		((ScreenOptions)MenuManager.instance.GetScreen("ScreenOptions")).ShowFacebookButton(true);
		
		SaveUserDetails();
		
		if (!PlayerData.m_receivedFacebookBonus)
		{
			// give bonus to player
			
			if (GameSettings.m_facebookBonusIsGold)
				PlayerData.m_currencyGold += GameSettings.m_facebookBonus;
			else
				PlayerData.m_currencyCrystals += GameSettings.m_facebookBonus;
			
			PlayerData.m_receivedFacebookBonus = true;
			m_firstTimeLoading = true;
		}

		m_token = FacebookAndroid.getAccessToken();

		// re-authorize with publish permissions

		FacebookManager.reauthorizationSucceededEvent += OnReauthorizeSucceeded;
		FacebookManager.reauthorizationFailedEvent += OnReauthorizeFailed;
		FacebookAndroid.reauthorizeWithPublishPermissions( PUBLISH_PERMISSIONS, FacebookSessionDefaultAudience.FacebookSessionDefaultAudienceFriends );
	}
	
	/// <summary>
	/// Only this path fetches friends and raises the logged-in event with the stored source. A
	/// failed reauthorization only detaches and logs.
	/// </summary>
	private void OnReauthorizeSucceeded()
	{
		FacebookManager.reauthorizationSucceededEvent -= OnReauthorizeSucceeded;
		FacebookManager.reauthorizationFailedEvent -= OnReauthorizeFailed;

		//When we have success we retrieve the new friends list and send the event to the game
		GetFriends();

		m_loggedIn = true;
		EventManager.RaiseOnFacebookAuth(true, m_source);
	}
	
	private void OnReauthorizeFailed(Prime31.P31Error error)
	{
		FacebookManager.reauthorizationSucceededEvent -= OnReauthorizeSucceeded;
		FacebookManager.reauthorizationFailedEvent -= OnReauthorizeFailed;

		if(GameManager.DEBUG_ENABLED)
			Debug.Log("FacebookWrapper: reauthorization failed" + error.ToString());
	}
	
	private void OnSessionOpened()
	{
		// IsLoggedIn is evaluated only when debugging is on, so only then does this handler
		// refresh the cached flag and token.
		if(GameManager.DEBUG_ENABLED)
			Debug.Log("FacebookWrapper: Opened session logged in = " + IsLoggedIn().ToString());
	}
	
	/// <summary>
	/// Requests the "me" object and copies email, names and id into PlayerData. That id is what
	/// OnGetFriends compares to tell the player apart from friends. Errors and a null reply are
	/// logged and ignored.
	/// </summary>
	private void SaveUserDetails()
	{
		Facebook.instance.graphRequest("me", HTTPVerb.GET, (string error, object obj) => 
             {
				if (error != null)
				{
					if(GameManager.DEBUG_ENABLED)
						Debug.Log("FacebookWrapper: cannot get user details: " + error);
					return;
				}
				else if (obj == null)
				{
					if(GameManager.DEBUG_ENABLED)
						Debug.Log("FacebookWrapper: cannot get user details, return object is null");
					return;
				}
				else
				{
                 	var data = obj as Dictionary<string, object>;
                 	
                	PlayerData.m_facebookEmail = data["email"].ToString();
				    PlayerData.m_facebookFirstName = data["first_name"].ToString();
				    PlayerData.m_facebookLastName = data["last_name"].ToString();
				    PlayerData.m_facebookID = data["id"].ToString();
				    
				    if(GameManager.DEBUG_ENABLED)
					    Debug.Log(PlayerData.m_facebookEmail);
					    
				    if(GameManager.DEBUG_ENABLED)
					    Debug.Log ("FacebookWrapper: me Graph Request finished");
				    
				    Utils.logObject( obj );
                }
             });
	}

	private void OnLoginFailed(P31Error msg)
	{
		// A failed login only detaches the handlers, so a later Login call starts clean.
		Debug.Log("FacebookWrapper: Problem login " + msg.message);
		
		FacebookManager.sessionOpenedEvent -= OnLoginSuccess;
		FacebookManager.loginFailedEvent -= OnLoginFailed;
	}
	
	/// <summary>
	/// Raises the share event for every dialog that completes with a URL, whichever of the methods
	/// above opened it.
	/// </summary>
	void OnPostMessageDone(string message)
	{
		EventManager.RaiseOnFacebookShare();
	}
}
