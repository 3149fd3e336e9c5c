/*
 * Drives the battle map screen through a small state machine. Show fades the overlay in, Update
 * advances the active state each frame, and SetState resets the timer and sets up each state's
 * visuals. Picking a battle goes through MoveToGame. That either opens the no-lives panel, or
 * opens a presale popup, or fades out straight into the game, keeping the chosen battle in
 * m_battleToStart until the fade-out ends. After the fade-in, CheckTrophyConditions may switch to
 * the trophy-lost popup. OnClick routes buttons by name, split on whether a popup state is active,
 * and handlers subscribed in OnEnable react to login, friends data and life recharges.
 */
using UnityEngine;
using System;

public class ScreenMap : MenuScreen
{
	/// <summary>
	/// In OnClick, IDLE and TRANSITION_IN take the map buttons, the three view states send clicks
	/// to the battle start view, and TRANSITION_OUT ignores clicks; the two transition states
	/// animate the overlay alpha over m_timer.
	/// </summary>
	private enum State
	{
		TRANSITION_IN,
		IDLE,
		TRANSITION_OUT,
		PRESALE_VIEW,
		TROPHY_WON_VIEW,
		TROPHY_LOST_VIEW,
	}
	
	private const float TRANSITION_IN_DURATION = 0.5f;
	private const float TRANSITION_OUT_DURATION = 0.5f;
	
	/// <summary>
	/// In CheckTrophyConditions a stored rank no greater than this, and not -1, counts as a held
	/// trophy that can be lost.
	/// </summary>
	public const int TROPHIES_SIZE = 3;
	
	private State m_state;
	/// <summary>
	/// Seconds spent in the current state: SetState resets it to zero and Update adds
	/// Time.deltaTime, so each fade runs from 0 up to its duration.
	/// </summary>
	private float m_timer = 0.0f;
	
	public Transform m_battlesParent; 		// Parent for all the battles
	
	private MapManager m_mapManager;
	private BattleManager m_battleManager;
	private UISprite m_overlay;				// Used for fadein/fadeouts
	
	private TopBar m_topBar;

	private bool m_buttonTouched;

	private BattleStartView m_battleStart;
	public GameObject m_facebookFriendPrefab;

	/// <summary>
	/// Set only when the login button in a popup is pressed, so auth and friends events started
	/// elsewhere don't touch the popup views; Show clears it.
	/// </summary>
	private bool m_loginIntent;
	
	/// <summary>
	/// -1 means no battle chosen yet, which makes CheckTrophyConditions skip its first rank lookup;
	/// MoveToGame or the trophy check sets it, and EnterGameScene receives it when the fade-out
	/// ends.
	/// </summary>
	private int m_battleToStart = -1;
	/// <summary>
	/// Rank held before the trophy was lost, passed to the trophy-lost popup.
	/// </summary>
	private int m_trophyIndex;
	/// <summary>
	/// Each trophy-lost popup shown decrements this and nothing here raises it again, so after one
	/// popup the history loop in CheckTrophyConditions is skipped.
	/// </summary>
	private int m_trophyTakenDisplayCount = 1;
	
	private UIImageButton m_moreGamesButton;
	
	private NoLivesView m_noLivesView;
	
	private StoreManagerBase m_storeManager;
	
	/// <summary>
	/// Every handler added here is removed in OnDisable, so the static EventManager doesn't call
	/// into a disabled screen.
	/// </summary>
	void OnEnable()
	{
		EventManager.OnFacebookAuth += OnFacebookAuth;
		EventManager.OnSimpleDBGotFriends += OnSimpleDBGotFriends;
		EventManager.OnLivesRecharge += OnLivesRecharge;
	}
	
	void OnDisable()
	{
		EventManager.OnFacebookAuth -= OnFacebookAuth;
		EventManager.OnSimpleDBGotFriends -= OnSimpleDBGotFriends;
		EventManager.OnLivesRecharge -= OnLivesRecharge;
	}
	
	/// <summary>
	/// Child views are found by name and used later without null checks, so these named children
	/// must exist under this screen.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		
		m_topBar = new TopBar(UnityEx.FindGameObject(transform, "TopBar", false).transform);

		m_mapManager = FindObjectOfType(typeof(MapManager)) as MapManager;
		m_overlay = UnityEx.FindChild(transform, "Overlay").GetComponent<UISprite>();
		m_battleStart = new BattleStartView(UnityEx.FindTransform(transform, "BattleStartArea", false), m_facebookFriendPrefab);
		m_moreGamesButton = UnityEx.FindChild(transform, "ButtonMoreGames").GetComponent<UIImageButton>();
		
		m_noLivesView = new NoLivesView(UnityEx.FindChild(transform, "NoLivesArea"));
		
		m_storeManager = GameManager.instance.m_storeManager;
	}
	
	public override void Show(string param = null)
	{
		base.Show(param);
		
		m_mapManager.Show();
		
		m_topBar.m_levelLabel.text = string.Format("{0} {1}", StringManager.Instance.GetString("LEVEL_SHORT"), PlayerData.m_playerLevel.ToString());
		
		// Fill is the share of the current level completed: XP earned past this level's threshold
		// over the span to the next; thresholds 100 and 300 with 250 total XP give 150 / 200 =
		// 0.75.
		m_topBar.m_levelProgressSprite.fillAmount = (float)(PlayerData.m_playerTotalXp - ExperienceManager.GetXpForLevel(PlayerData.m_playerLevel)) / (float)(ExperienceManager.GetXpForLevel(PlayerData.m_playerLevel + 1) - ExperienceManager.GetXpForLevel(PlayerData.m_playerLevel));
		// Unlike the fill, the label shows total XP against the next level's total threshold, e.g.
		// 250/300.
		m_topBar.m_levelProgressLabel.text = string.Format("{0}/{1}", PlayerData.m_playerTotalXp.ToString("n0"), ExperienceManager.GetXpForLevel(PlayerData.m_playerLevel + 1).ToString("n0"));
		m_topBar.m_totalGoldLabel.text = string.Format("{0:n0}", PlayerData.m_currencyGold);
		m_topBar.m_totalCrystalLabel.text = string.Format("{0:n0}", PlayerData.m_currencyCrystals);
		
		SetState(State.TRANSITION_IN);
		
		// The no-lives panel starts hidden on every show; only MoveToGame opens it.
		m_noLivesView.m_parent.gameObject.SetActive(false);
		
		m_topBar.UpdateLives();
		UpdateLivesArea();
		
		m_panel.Refresh();

		m_loginIntent = false;
		
		m_moreGamesButton.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Does nothing unless logged in to m_facebook. It walks battles from
	/// PlayerData.m_currentBattle down to 1 and stops at the first one whose stored rank was a
	/// trophy rank with a positive best score and whose current rank is now a larger number. It
	/// writes the new rank into the history, so the same loss isn't reported twice, and opens the
	/// trophy-lost popup for that battle. Exceptions are only logged and leave the state as it was.
	/// </summary>
	private void CheckTrophyConditions()
	{
		try
		{
			if (GameManager.instance.m_facebook.IsLoggedIn())
			{
				if (m_battleManager == null)
				{
					m_battleManager = FindObjectOfType(typeof(BattleManager)) as BattleManager;
				}
				
				if (GameManager.DEBUG_ENABLED) Debug.Log(string.Format("ScreenMap :: Checking trophy conditions :: last battle = {0} :: previous rank = {1} :: current rank = {2}", m_battleToStart, m_battleManager.m_previousRank, m_battleToStart != -1 ? GameManager.instance.m_facebook.GetPlayerRank(m_battleToStart) : -1));
				
				int currentRank = -1;
				if (m_battleToStart != -1)
				{
					currentRank = GameManager.instance.m_facebook.GetPlayerRank(m_battleToStart);
				}
				
				if (m_trophyTakenDisplayCount > 0)
				{
					// Battles count from 1 while the history list counts from 0, so battle i reads
					// entry i - 1; with current battle 3, entries 2, 1 and 0 are checked.
					for (int i = PlayerData.m_currentBattle; i > 0; i--)
					{
						currentRank = GameManager.instance.m_facebook.GetPlayerRank(i);
						if (GameManager.DEBUG_ENABLED) Debug.Log(string.Format("MapScreen :: Player new rank = {0} :: Player old rank = {1} :: Battle = {2}", currentRank, PlayerData.m_battlesHistory[i - 1].facebookRank, i));
						// Example: stored rank 2, current rank 4 and best score 500 qualify; a
						// stored rank of 4 or -1, or a best score of 0, does not.
						if (currentRank > PlayerData.m_battlesHistory[i - 1].facebookRank && PlayerData.m_battlesHistory[i - 1].facebookRank <= TROPHIES_SIZE && PlayerData.m_battlesHistory[i - 1].facebookRank != -1 && PlayerData.m_battlesHistory[i - 1].bestScore > 0)
						{
							m_trophyTakenDisplayCount--;
							
							// The old rank must be saved for the popup before the history entry is
							// overwritten with the new one.
							m_trophyIndex = PlayerData.m_battlesHistory[i - 1].facebookRank;
							PlayerData.m_battlesHistory[i - 1].facebookRank = currentRank;
							m_battleToStart = i;
							
							SetState(State.TROPHY_LOST_VIEW);
							return;
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			if (GameManager.DEBUG_ENABLED) Debug.Log("ScreenMap :: exception getting trophy data = " + ex);
		}
	}
	
	public override void Hide()
	{
		base.Hide();
		m_mapManager.Hide();
	}
	
	/// <summary>
	/// Lives are refreshed after the state switch in every state, so the recharge countdown keeps
	/// ticking during popups and fades.
	/// </summary>
	public void Update()
	{
		base.Update();
		
		m_timer += Time.deltaTime;
		switch (m_state)
		{
			case State.IDLE:
				// Escape first closes the no-lives panel if it is open; only a press with the
				// panel closed leaves for the main menu.
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					if (m_noLivesView.m_parent.gameObject.activeSelf)
					{
						m_noLivesView.m_parent.gameObject.SetActive(false);
					}
					else
					{
						m_menuManager.SetScreen("ScreenMainMenu", string.Empty, true);
					}
				}
				break;
					
			case State.TRANSITION_IN:
				{
					// Linear fade from opaque to clear over 0.5 seconds.
					m_overlay.alpha = Easing.Apply(1.0f, 0.0f, m_timer, TRANSITION_IN_DURATION, EasingType.LINEAR);
					
					if (m_timer >= TRANSITION_IN_DURATION)
					{
						// IDLE is set before the trophy check, so a trophy popup opened by the
						// check isn't overwritten by IDLE.
						SetState(State.IDLE);
						CheckTrophyConditions();
					}
				}
				break;
					
			case State.TRANSITION_OUT:
				{
					m_overlay.alpha = Easing.Apply(0.0f, 1.0f, m_timer, TRANSITION_OUT_DURATION, EasingType.LINEAR);
					
					if (m_timer >= TRANSITION_IN_DURATION)
					{
						SetState(State.IDLE);
						
						// SetState(IDLE) first hides the overlay and resets the timer, then the
						// game scene is entered with the battle chosen earlier.
						GameManager.instance.EnterGameScene(m_battleToStart);
					}
				}
				break;

			case State.PRESALE_VIEW:
			case State.TROPHY_WON_VIEW:
			case State.TROPHY_LOST_VIEW:
				// In any view state Escape acts like the Close button.
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					m_battleStart.Hide();
					SetState(State.IDLE);
				}
				break;

		}
		
		m_topBar.UpdateLives();
		UpdateLivesArea();
	}
	
	/*
	 * Update the timer of the NO LIVES area if needed
	 */
	private void UpdateLivesArea()
	{
		// Remaining recharge time is the full duration in seconds minus the elapsed lives timer,
		// rounded; 30 minutes with 1000.4 s elapsed gives 1800 - 1000 = 800 s, which splits into
		// 13 minutes and 20 seconds and is shown as 13:20.
		int seconds = GameSettings.m_rechargeDuration * 60 - Mathf.RoundToInt(LivesManager.m_timer);
		int minutes = seconds / 60;
		seconds = seconds - minutes * 60;
		
		// The time is computed every frame, but the label is written only while the panel is
		// visible.
		if (m_noLivesView.m_parent.gameObject.activeSelf)
		{
			m_noLivesView.m_clock.text = string.Format("{0}:{1}", minutes.ToString().PadLeft(2, '0'), seconds.ToString().PadLeft(2, '0'));
		}
	}
	
	/// <summary>
	/// Each change resets m_timer, so a fade always starts at its first frame. IDLE turns the
	/// overlay off so it stops covering the map, and each view state opens its view in
	/// m_battleStart and then calls AttachButtons.
	/// </summary>
	private void SetState(State state)
	{
		m_state = state;
		m_timer = 0.0f;
		
		switch (m_state)
		{
			case State.IDLE:
				m_overlay.gameObject.SetActive(false);
				m_overlay.alpha = 0.0f;
				break;
				
			case State.TRANSITION_IN:
				m_battleStart.Hide();
				m_overlay.gameObject.SetActive(true);
				m_overlay.alpha = 1.0f;
				break;
				
			case State.TRANSITION_OUT:
				// The fade-out overlay starts fully clear and Update raises it to opaque.
				m_overlay.alpha = 0.0f;
				m_overlay.gameObject.SetActive(true);
				break;
			
			case State.PRESALE_VIEW:
				m_battleStart.ShowPresale(m_battleToStart);
				AttachButtons();
				break;
			
			case State.TROPHY_LOST_VIEW:
				if (GameManager.DEBUG_ENABLED) Debug.Log(string.Format("ScreenMap :: Showing trophy lost view :: battle = {0} :: trophy index = {1}", m_battleToStart, m_trophyIndex));
			
				m_battleStart.ShowTrophyLost(m_battleToStart, m_trophyIndex);
				AttachButtons();
				break;
			
			case State.TROPHY_WON_VIEW:
				if (GameManager.DEBUG_ENABLED) Debug.Log(string.Format("ScreenMap :: Showing trophy won view :: battle = {0} :: trophy index = {1}", m_battleToStart, m_trophyIndex));
			
				m_battleStart.ShowTrophyWon(m_battleToStart, m_trophyIndex);
				AttachButtons();
				break;
		}
	}
	
	/// <summary>
	/// Buttons are matched by GameObject name. The first branch serves IDLE and TRANSITION_IN and
	/// the second the three view states; during TRANSITION_OUT every click is dropped, so nothing
	/// interrupts the fade into the game.
	/// </summary>
	public override void OnClick(GameObject button)
	{
		if (m_state != State.TRANSITION_OUT && m_state != State.PRESALE_VIEW && m_state != State.TROPHY_LOST_VIEW && m_state != State.TROPHY_WON_VIEW)
		{
			base.OnClick(button);
			
			if (button.name == "ButtonBack")
			{
				m_menuManager.SetScreen("ScreenMainMenu", string.Empty, true);
			}
			else if (button.name == "TopBarCrystalsButton" || button.name == "TopBarGoldButton")
			{
				MenuManager.instance.SetScreen("ScreenArmory", "Crystals", true);
			}
			else if (button.name == "ButtonHome")
			{
				MenuManager.instance.SetScreen("ScreenMainMenu", string.Empty, true);
			}
			else if (button.name == "ButtonArmory")
			{
				MenuManager.instance.SetScreen("ScreenArmory", string.Empty, false);
			}
			else if (button.name == "ButtonMoreGames")
			{
				EventManager.RaiseOnUIMenuMainMenuButtonMoreGames();
			}
			else if (button.name == "ButtonNoLivesClose")
			{
				m_noLivesView.m_parent.gameObject.SetActive(false);
			}
			else if (button.name == "RechargeButton")
			{
				// With crystal pricing, enough crystals refill lives to m_maxLives at once, and
				// too few opens the crystals shop. Otherwise the recharge goes through the store
				// purchase and the panel stays open until OnLivesRecharge hides it.
				if (GameSettings.m_rechargeInCrystals)
				{
					if (PlayerData.m_currencyCrystals >= GameSettings.m_rechargePrice)
					{
						PlayerData.m_currencyCrystals -= GameSettings.m_rechargePrice;
						// The crystal label is redrawn here because Update refreshes only the
						// lives displays.
						m_topBar.m_totalCrystalLabel.text = string.Format("{0:n0}", PlayerData.m_currencyCrystals);
						PlayerData.m_currentLives = GameSettings.m_maxLives;
						
						m_noLivesView.m_parent.gameObject.SetActive(false);
					}
					else
					{
						MenuManager.instance.SetScreen("ScreenArmory", "Crystals", false);
					}
				}
				else
				{
					m_storeManager.Purchase(GameSettings.m_rechargeItemIdAndroid);
				}
			}
		}
		else if (m_state == State.PRESALE_VIEW || m_state == State.TROPHY_LOST_VIEW || m_state == State.TROPHY_WON_VIEW)
		{
			if (GameManager.DEBUG_ENABLED) Debug.Log(string.Format("ScreenMap :: Button pressed = {0}", button.name));
			
			// The battle was fixed when the popup opened, so Fight only needs to start the
			// fade-out that ends in EnterGameScene.
			if (button.name == "ButtonFight" || button.name == "LostViewButtonFight")
			{
				m_battleStart.Hide();
				SetState(State.TRANSITION_OUT);
			}
			else if (button.name == "ButtonClose")
			{
				m_battleStart.Hide();
				SetState(State.IDLE);
			}
			else if (button.name == "ButtonPreSaleCastle")
			{
				MenuManager.instance.SetScreen("ScreenArmory", string.Empty, false);
			}
			else if (button.name == "ButtonPreSaleElemental")
			{
				MenuManager.instance.SetScreen("ScreenArmory", "Spellbook", false);
			}
			else if (button.name == "ButtonPreSalePickup")
			{
				MenuManager.instance.SetScreen("ScreenArmory", "Pickups", false);
			}
			else if (button.name == "ButtonFacebookLogin")
			{
				// Marks this login as started from the map, so OnFacebookAuth and
				// OnSimpleDBGotFriends act on it.
				m_loginIntent = true;
				GameManager.instance.m_facebook.Login("Map");
			}
			else
			{
				// Any other button name is passed to the battle start view.
				m_battleStart.OnClick(button.name);
			}
		}
	}
	
	private void OnPress(GameObject button)
	{
		// m_buttonTouched stays true between press and release and is read through
		// IsButtonPressed.
		m_buttonTouched = true;
	}
	
	private void OnRelease(GameObject button)
	{
		m_buttonTouched = false;
	}
	
	public bool IsButtonPressed()
	{
		return m_buttonTouched;
	}
	
	/// <summary>
	/// With lives enabled and none left, only the no-lives panel opens and the battle is not
	/// recorded. The store price is shown when the store is ready and crystal pricing is off.
	/// Otherwise m_rechargeInCrystals is set to true, so the crystal price shows and later
	/// RechargeButton clicks spend crystals.
	/// </summary>
	public void MoveToGame(int battleIndex)
	{
		if (GameSettings.m_livesEnabled && PlayerData.m_currentLives <= 0)
		{
			m_noLivesView.m_parent.gameObject.SetActive(true);
			if (m_storeManager.IsReady() && !GameSettings.m_rechargeInCrystals)
			{
				m_noLivesView.m_crystal.gameObject.SetActive(false);
				m_noLivesView.m_currency.gameObject.SetActive(true);
				m_noLivesView.m_price.text = m_storeManager.GetProduct(GameSettings.m_rechargeItemIdAndroid).formattedPrice;
			}
			else
			{
				GameSettings.m_rechargeInCrystals = true;
				m_noLivesView.m_price.text = GameSettings.m_rechargePrice.ToString();
				m_noLivesView.m_crystal.gameObject.SetActive(true);
				m_noLivesView.m_currency.gameObject.SetActive(false);
			}
		}
		else
		{
			// A pending console ZooLevel request replaces the tapped battle with battle 0 and is
			// cleared, so it applies once.
			if (!Console.instance.ZooLevel)
			{
				m_battleToStart = battleIndex;
			}
			else
			{
				m_battleToStart = 0; // Battle start console shortcut
				Console.instance.ZooLevel = false;
			}
			
			// With social networks enabled the presale popup comes first; otherwise the screen
			// fades straight into the game.
			if (PlayerData.m_socialNetworksEnabled)
			{
				SetState(State.PRESALE_VIEW);
			}
			else
			{
				SetState(State.TRANSITION_OUT);
			}
		}
	}
	
	public bool IsTransition()
	{
		// Popup states count as transitions too; only IDLE returns false.
		if (m_state == State.IDLE)
		{
			return false;
		}
		return true;
	}

	public bool IsPopupActive()
	{
		// The no-lives panel counts as a popup even while the state is IDLE.
		if (m_state == State.PRESALE_VIEW || m_state == State.TROPHY_LOST_VIEW || m_state == State.TROPHY_WON_VIEW || m_noLivesView.m_parent.gameObject.activeSelf)
		{
			return true;
		}
		return false;
	}
	
	private void OnFacebookAuth(bool login, string source)
	{
		// Only a successful login started from a map popup refreshes that popup's social buttons
		// for the pending battle; m_loginIntent stays set until friends data arrives.
		if (login && m_loginIntent)
		{
			m_battleStart.ShowFacebookButtons(m_battleToStart, true);
		}
	}
	
	private void OnSimpleDBGotFriends()
	{
		// Only a popup still open is reopened: after Fight or Close the map goes on as it was.
		if (m_loginIntent && (m_state == State.PRESALE_VIEW || m_state == State.TROPHY_LOST_VIEW || m_state == State.TROPHY_WON_VIEW))
		{
			if (GameManager.DEBUG_ENABLED) Debug.Log("ScreenMap :: Received friends data");
			m_loginIntent = false;
			// Whichever popup was open, a trophy view included, is replaced by the presale view
			// for the same m_battleToStart.
			SetState(State.PRESALE_VIEW);
		}
	}
	
	private void OnLivesRecharge()
	{
		// Hides the no-lives panel whatever the current state.
		m_noLivesView.m_parent.gameObject.SetActive(false);
	}
}
