/*
 * Drives one battle node on the map. RefreshData maps player progress to one of four states, and
 * SetState redraws the labels, glow, button sprites and portrait for that state. Update keeps the
 * button and the loading spinner in step each frame, and a click starts the battle. The portrait
 * shows the player on the current battle or a friend elsewhere, taken from
 * GameManager.instance.m_facebook.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MapObjectBattle : MapObject
{
	private const float LOADING_ROTATION_SPEED = -100f;
	
	private enum State
	{
		LOCKED = 0,
		UNLOCKED = 1,
		CURRENT = 2,
		INVISIBLE = 3
	}
	
	/// <summary>
	/// Both sprite arrays are indexed by (int)State, so entry order must follow the enum. LOCKED
	/// (0) and INVISIBLE (3) share the locked sprite, and a new state needs an entry here and in
	/// PRESSED_SPRITES.
	/// </summary>
	private static readonly string[] NORMAL_SPRITES = new string[]
	{
		"battle_locked",
		"battle_won",
		"battle_current",
		"battle_locked"
	};
	
	private static readonly string[] PRESSED_SPRITES = new string[]
	{
		"battle_locked",
		"battle_won_active",
		"battle_current_active",
		"battle_locked"
	};
	
	private UILabel m_battleIndex = null;
	private UILabel m_bestScore = null;
	private UIImageButton m_button = null;
	private UISprite m_buttonImage = null;
	private UISprite m_glowImage = null;
	
	// Facebook images
	private UISprite m_fbImage = null;
	private UISprite m_fbLoadingImage = null;
	private UITexture m_fbTexture = null;
	
	private MapBattleData m_battleData;
	
	private State m_state = State.LOCKED;
	private float m_timer = 0f;
	
	private MapCameraController m_mapCamera = null;
	
	#region MonoBehaviour functions
	/// <summary>
	/// Must run before RefreshData or Update. It caches, by name, the child widgets that every
	/// other method uses. It appends the battle number to the button's name ("Button" becomes
	/// "Button7" for battle 7) and starts with the portrait widgets hidden.
	/// </summary>
	public void Init(MapBattleData battleData)
	{
		m_battleData = battleData;
		m_battleIndex = UnityEx.FindChild(this.transform, "BattleNumber", true).GetComponent<UILabel>();
		m_bestScore = UnityEx.FindChild(this.transform, "BestScore", true).GetComponent<UILabel>();
		m_battleIndex.text = battleData.m_battleIndex.ToString();

		m_button = UnityEx.FindChild(this.transform, "Button", true).GetComponent<UIImageButton>();
		m_button.name += battleData.m_battleIndex.ToString();
		m_buttonImage = UnityEx.FindChild(m_button.transform, "Sprite", true).GetComponent<UISprite>();
		m_glowImage = UnityEx.FindChild(this.transform, "Glow", true).GetComponent<UISprite>();
		
		m_mapCamera = GameObject.FindObjectOfType(typeof(MapCameraController)) as MapCameraController;
		
		
		m_fbTexture = UnityEx.FindChild(this.transform, "Friend", true).GetComponent<UITexture>();
		m_fbTexture.gameObject.SetActive(false);
		
		m_fbImage = UnityEx.FindChild(this.transform, "FBBackground", true).GetComponent<UISprite>();
		m_fbImage.gameObject.SetActive(false);
		
		m_fbLoadingImage = UnityEx.FindChild(this.transform, "Loading", true).GetComponent<UISprite>();
		m_fbLoadingImage.gameObject.SetActive(false);

		
	}
	
	private void Start()
	{
	}
	
	private void Update()
	{
		m_timer += Time.deltaTime;
		
		// A press that turns into a camera drag would otherwise leave the button drawn as pressed.
		// Switching back to the normal sprite cancels the visual press.
		if (m_button.target.spriteName == m_button.pressedSprite && m_mapCamera.IsDragging())
		{
			m_button.target.spriteName = m_button.normalSprite;
		}
		
		switch(m_state)
		{
		case State.LOCKED: break;
		case State.UNLOCKED: break;
		case State.CURRENT:
		{
			if(GameManager.instance.m_facebook.loggedIn && !GameManager.instance.m_facebook.doneLoadingTextures) {
				m_fbLoadingImage.transform.Rotate(0f,0f, LOADING_ROTATION_SPEED * Time.deltaTime);
			}
			
			break;
		}
		}
		
		// Together with the CURRENT case above, this spins the loading icon exactly once per frame
		// in every state while logged in with portraits still loading, at -100 degrees per second
		// around Z.
		if(GameManager.instance.m_facebook.loggedIn && m_state != State.CURRENT && !GameManager.instance.m_facebook.doneLoadingTextures) {
			m_fbLoadingImage.transform.Rotate(0f,0f, LOADING_ROTATION_SPEED * Time.deltaTime);
		}
	}
		#endregion

	private void SetState(State state)
	{
		m_state = state;
		
		switch(m_state)
		{
		case State.LOCKED:
		{
			m_bestScore.text = "0";
			m_bestScore.gameObject.SetActive(false);
			m_battleIndex.gameObject.SetActive(false);
			m_button.gameObject.SetActive(true);
			m_glowImage.gameObject.SetActive(false);
			
			m_fbImage.gameObject.SetActive(false);
			m_fbLoadingImage.gameObject.SetActive(false);
			m_fbTexture.gameObject.SetActive(false);
			break;
		}
		case State.UNLOCKED:
		{
			// n0 groups thousands without decimals, so 12345 shows as "12,345" under an English
			// culture. History is indexed by battle number minus one, so battle numbers start at
			// 1.
			m_bestScore.text = string.Format("{0:n0}", PlayerData.m_battlesHistory[m_battleData.m_battleIndex-1].bestScore);
			m_battleIndex.gameObject.SetActive(true);
			m_button.gameObject.SetActive(true);
			m_bestScore.gameObject.SetActive(true);
			m_glowImage.gameObject.SetActive(false);
			
			// A zero or negative best score shows "-", replacing the text set above.
			if(PlayerData.m_battlesHistory[m_battleData.m_battleIndex-1].bestScore <= 0)
				m_bestScore.text = "-";
			
			//fb
			m_fbImage.gameObject.SetActive(false);
			m_fbLoadingImage.gameObject.SetActive(false);
			m_fbTexture.gameObject.SetActive(false);
			
			break;
		}
		// CURRENT leaves the portrait widgets alone here. The social block below shows the
		// player's own picture or the loading icon in its place.
		case State.CURRENT:
		{
			m_bestScore.text = "0";
			m_battleIndex.gameObject.SetActive(false);
			m_button.gameObject.SetActive(true);
			m_bestScore.gameObject.SetActive(false);
			m_glowImage.gameObject.SetActive(true);
			
			break;
		}
		case State.INVISIBLE:
		{
			m_bestScore.text = "0";
			m_battleIndex.gameObject.SetActive(false);
			m_button.gameObject.SetActive(false);
			m_bestScore.gameObject.SetActive(false);
			m_glowImage.gameObject.SetActive(false);
			
			m_fbImage.gameObject.SetActive(false);
			m_fbLoadingImage.gameObject.SetActive(false);
			m_fbTexture.gameObject.SetActive(false);
			
			break;
		}
		}
		
		m_button.normalSprite = NORMAL_SPRITES[(int)m_state];
		m_button.hoverSprite = PRESSED_SPRITES[(int)m_state];
		m_button.disabledSprite = NORMAL_SPRITES[(int)m_state];
		m_button.pressedSprite = PRESSED_SPRITES[(int)m_state];
		m_buttonImage.spriteName = NORMAL_SPRITES[(int)m_state];
		m_buttonImage.MakePixelPerfect();
		
		// Logged in with portraits loaded, the current battle shows the player and other battles
		// show a friend. Logged in but still loading, the loading icon appears only on the current
		// battle or where friends have a score. Not logged in, all portraits are hidden.
		if(GameManager.instance.m_facebook.loggedIn && GameManager.instance.m_facebook.doneLoadingTextures) {
			if(m_state == State.CURRENT) {
				LoadUserImage();
			}
			else {
				LoadFriendImage();
			}
		}
		else if(GameManager.instance.m_facebook.loggedIn && !GameManager.instance.m_facebook.doneLoadingTextures) {
			
			List<FacebookFriendScore> friendsList = GameManager.instance.m_facebook.GetFriendsAtBattle(m_battleData.m_battleIndex);
			if(m_state == State.CURRENT || (friendsList != null && friendsList.Count > 0)) {
				m_fbImage.gameObject.SetActive(true);
				m_fbLoadingImage.gameObject.SetActive(true);
				m_fbTexture.gameObject.SetActive(false);
			}
		}
		else if (!GameManager.instance.m_facebook.loggedIn) {
			m_fbImage.gameObject.SetActive(false);
			m_fbLoadingImage.gameObject.SetActive(false);
			m_fbTexture.gameObject.SetActive(false);
		}
	}
	
	private void OnClick()
	{
		// Clicks are ignored on locked battles, at the end of a camera drag, and during a screen
		// transition.
		if (m_state != State.LOCKED && !m_mapCamera.IsDragging() && !m_screen.IsTransition())
		{ 
			m_screen.MoveToGame(m_battleData.m_battleIndex);
		} 
	}
	
	/// <summary>
	/// For battles before the last, this picks the first friend at this battle who is absent from
	/// the next battle's list. It picks the first friend when that list is null or this is the last
	/// battle. Example: friends at battle 4 are [A, B] and at battle 5 [A], so A is skipped and B
	/// is shown. If every friend also appears at the next battle, the widgets are left as they
	/// were.
	/// </summary>
	private void LoadFriendImage() {
		try {
			int friendCandidateIndex = -1;
	
			List<FacebookFriendScore> friendsList = GameManager.instance.m_facebook.GetFriendsAtBattle(m_battleData.m_battleIndex);
			
			if(friendsList != null && friendsList.Count > 0) {
				for(int i = 0; i < friendsList.Count; i++) {
					
					if(m_battleData.m_battleIndex < PlayerData.BATTLES_SIZE) {
						bool obstacle = false;

						List<FacebookFriendScore> nextList = GameManager.instance.m_facebook.GetFriendsAtBattle(m_battleData.m_battleIndex+1);	
						
						if(nextList != null) {
							if(GameManager.DEBUG_ENABLED) Debug.Log(string.Format("MapBattleObject :: Friend  count{0} :: at battle {1}",
									nextList.Count, m_battleData.m_battleIndex +1));
							
							foreach(FacebookFriendScore friendScore in nextList) {
								if(friendScore.id == friendsList[i].id) {
									if(GameManager.DEBUG_ENABLED) Debug.Log(string.Format("MapBattleObject :: Friend {0} :: has score for battle {1}",
										friendScore.name, m_battleData.m_battleIndex +1));
									
									obstacle = true;
									break;
								}
							}
							
							if(obstacle) {
								continue;
							}
							
							if(GameManager.DEBUG_ENABLED) Debug.Log(string.Format("MapBattleObject :: Friend {0} :: doesn't have score for battle {1}",
									friendsList[i].name, m_battleData.m_battleIndex +1));
							
							friendCandidateIndex = i;
							break;
						}
						else {
							friendCandidateIndex = i;
							break;
						}
					}
					else {
						friendCandidateIndex = i;
					}
					
					break;
				}
				
				if(friendCandidateIndex != -1) {
					if(GameManager.instance.m_facebook.doneLoadingTextures) {
						m_fbImage.gameObject.SetActive(true);
						m_fbTexture.material = GameManager.instance.m_facebook.friendsMaterial;		
						
			
						// All friends' pictures share one material, and each friend's uv rectangle
						// selects that friend's region of it.
						m_fbTexture.uvRect = friendsList[friendCandidateIndex].uv;
						
						m_fbTexture.gameObject.SetActive(true);
						m_fbLoadingImage.gameObject.SetActive(false);
					}
					else {
						m_fbImage.gameObject.SetActive(true);
						
						m_fbLoadingImage.gameObject.SetActive(true);
						m_fbTexture.gameObject.SetActive(false);
					}
				}
			}
			else {
				m_fbTexture.gameObject.SetActive(false);
				m_fbImage.gameObject.SetActive(false);
				
				m_fbLoadingImage.gameObject.SetActive(false);
			}
		}
		catch(Exception) {
			
		}
	}
	
	private void LoadUserImage() {
		try {
			if(GameManager.instance.m_facebook.doneLoadingTextures) {
				m_fbImage.gameObject.SetActive(true);
				
				m_fbTexture.mainTexture = GameManager.instance.m_facebook.userTexture;
				// The user texture is a single picture, so the full 0..1 rectangle is shown.
				m_fbTexture.uvRect = new Rect(0,0,1,1);
				
				m_fbTexture.gameObject.SetActive(true);
				m_fbLoadingImage.gameObject.SetActive(false);
			}
			else {
				m_fbImage.gameObject.SetActive(true);
				
				m_fbLoadingImage.gameObject.SetActive(true);
				m_fbTexture.gameObject.SetActive(false);
			}
		}
		catch(Exception) {
			
		}
	}
	
	/// <summary>
	/// The checks run in order against PlayerData.m_currentBattle. Below m_visibleIndex gives
	/// INVISIBLE. Equal to this battle gives CURRENT with no score yet, UNLOCKED with one. Above it
	/// gives UNLOCKED, and anything else LOCKED. Example with current battle 3: battle 3 with score
	/// 0 is CURRENT and battle 2 is UNLOCKED. Battle 4 is LOCKED if its visible index is at most 3,
	/// otherwise INVISIBLE. A negative score on the current battle falls through to LOCKED.
	/// </summary>
	public void RefreshData()
	{
		if(PlayerData.m_currentBattle < m_battleData.m_visibleIndex)
			SetState(State.INVISIBLE);
		else if(PlayerData.m_currentBattle == m_battleData.m_battleIndex && PlayerData.m_battlesHistory[m_battleData.m_battleIndex-1].bestScore == 0)
			SetState(State.CURRENT);
		else if(PlayerData.m_currentBattle == m_battleData.m_battleIndex && PlayerData.m_battlesHistory[m_battleData.m_battleIndex-1].bestScore > 0)
			SetState(State.UNLOCKED);
		else if(PlayerData.m_currentBattle > m_battleData.m_battleIndex)
			SetState(State.UNLOCKED);
		else
			SetState(State.LOCKED);
	}
}
