/*
 * An in-game debug overlay, active only when GameManager.DEBUG_ENABLED is set, that draws an IMGUI
 * console, a toolbox of cheat buttons, live spawner and difficulty readouts, and a stats bar. It
 * keeps one surviving instance across scene loads. It takes log lines through EventManager
 * subscriptions and runs typed commands from the console field or the Return key. It changes game
 * state by raising EventManager events or by writing directly to static fields on PlayerData, Time
 * and other managers. Layout rectangles are scaled from a 1024x768 reference by factors worked out
 * once in Start.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;

public class Console : MonoBehaviour 
{
	/// <summary>
	/// Set by the first Awake to run; any later copy destroys itself, so all event subscriptions
	/// end up on this one object.
	/// </summary>
	public static Console instance = null;
	
	/// <summary>
	/// Console and toolbox are drawn in different branches of OnGUI, so only one shows at a time.
	/// </summary>
	public bool m_display_console 	= false;
	public bool m_display_toolbox 	= false;
	public bool m_display_spawners 	= false;
	
	/// <summary>
	/// Holds this frame's Enter button result; EnterCommand runs only on the frame it is true.
	/// </summary>
	private bool m_button_enter 	= false;
	/// <summary>
	/// First log index shown by ToString; the console scrollbar drives it.
	/// </summary>
	private float m_scroll_value 	= 0;
	private List<string> m_log		= new List<string>();
	/// <summary>
	/// Log drops the oldest entry only once Count exceeds this, so the list can hold up to 201
	/// entries.
	/// </summary>
	private int m_log_size			= 200;
	/// <summary>
	/// Maximum number of log lines ToString returns for the console label.
	/// </summary>
	private int m_log_onscreen_limit = 16;
	
	private List<string> m_spawner_log		= new List<string>();
	private List<string> m_spawner_status	= new List<string>();
	
	/// <summary>
	/// LogSpawnerHistory uses the same "greater than" test, so up to five history lines are kept.
	/// </summary>
	private int m_spawner_log_history = 4;
	
	private string m_input_command 	= string.Empty;
	
	/// <summary>
	/// Mirrors the grid state last sent through the toolbox, so the button label can show the
	/// opposite action.
	/// </summary>
	private bool m_grid_state 		= false;
	/// <summary>
	/// When true, HandlePlayerProjectileHit places a marker for each projectile hit.
	/// </summary>
	private bool m_splash_state 	= false;
	public bool m_god_state 		= false;
	private bool m_unlimitedMana 	= false;
	
	private BattleManager m_level_manager;
	
	/// <summary>
	/// Created only in debug mode; Update reads it under the same flag.
	/// </summary>
	private Stopwatch m_timer;
	private long m_t_last_frame;
	/// <summary>
	/// Frame rate is sampled once every this many Update calls.
	/// </summary>
	private int m_t_frame_skip;
	private int m_t_frame_skip_current;
	private float m_t_frames_per_second;
	
	/// <summary>
	/// Screen size over the 1024x768 reference; a 2048x1536 screen gives 2.0 on both axes.
	/// </summary>
	private float m_guiXScale = 1.0f;
	private float m_guiYScale = 1.0f;
	
	private GUIStyle m_gui_align_left;
	
	/// <summary>
	/// Shown as the ground-weapon button label; it changes only when
	/// OnDebugChangeGroundWeaponSuccess reports a new value.
	/// </summary>
	private GROUND_POWER_TYPE m_groundWeapon = GROUND_POWER_TYPE.WATER;

	void Awake()
	{
		// A second copy, such as one in a scene loaded later, is removed at once, so only the
		// first copy's fields survive.
		if(instance) {
			DestroyImmediate(gameObject);
		} else {
			DontDestroyOnLoad(gameObject);
			instance = this;
		}
	}
	
	public void Start() 
	{
		// Timer, style and scale are set up only in debug mode; OnGUI and Update use them under
		// the same check.
		if(GameManager.DEBUG_ENABLED)
		{
			m_timer = new Stopwatch();
			m_timer.Start();
			
			m_t_last_frame = m_timer.ElapsedMilliseconds;
			m_t_frame_skip = 10;
			m_t_frame_skip_current = 0;
			
			m_gui_align_left = new GUIStyle();
			m_gui_align_left.alignment = TextAnchor.UpperLeft;
			m_gui_align_left.normal.textColor = Color.white;
			
			m_guiXScale = Screen.width / 1024.0f;
			m_guiYScale = Screen.height / 768.0f;
		}
    }
	
	void OnEnable() {
		
		// Every handler added here is removed in OnDisable, so a disabled or destroyed console
		// gets no events.
		EventManager.OnDebugLog						+= Log;
		
		EventManager.OnDebugSpawnerLog				+= LogSpawnerHistory;
		EventManager.OnDebugSpawnerStateLog			+= LogSpawnerState;
		EventManager.OnDebugSpawnerStateLogClear	+= ClearSpawnerState;
		
		EventManager.OnPlayerProjectileHit			+= HandlePlayerProjectileHit;
		EventManager.OnDebugChangeGroundWeaponSuccess += OnDebugChangeGroundWeaponSuccess;
	}
	
	void OnDisable() {
		
		EventManager.OnDebugLog						-= Log;
		
		EventManager.OnDebugSpawnerLog				-= LogSpawnerHistory;
		EventManager.OnDebugSpawnerStateLog			-= LogSpawnerState;
		EventManager.OnDebugSpawnerStateLogClear	-= ClearSpawnerState;
		
		EventManager.OnPlayerProjectileHit			-= HandlePlayerProjectileHit;
		EventManager.OnDebugChangeGroundWeaponSuccess-= OnDebugChangeGroundWeaponSuccess;
		
	}

	void OnGUI() {	
		
		if(GameManager.DEBUG_ENABLED)
		{
			// These left-column buttons use the same rectangles as the toolbox buttons (110, 140,
			// … 290), so they are hidden while the toolbox is open.
			if(!m_display_toolbox && GUI.Button(new Rect(0,110 * m_guiYScale,80 * m_guiXScale,30 * m_guiYScale),"Logs")) {
				m_display_console = !m_display_console;
			}
			
			// Labels show the current value; each click changes the static camera limit by 0.01,
			// or the speed by 1.
			if(!m_display_toolbox && GUI.Button(new Rect(0,140 * m_guiYScale,80 * m_guiXScale,30 * m_guiYScale),"+AccX" + MenuCameraController.MAX_X)) {
				MenuCameraController.MAX_X += 0.01f;
			}
			if(!m_display_toolbox && GUI.Button(new Rect(0,170 * m_guiYScale,80 * m_guiXScale,30 * m_guiYScale),"-AccX" + MenuCameraController.MAX_X)) {
				MenuCameraController.MAX_X -= 0.01f;
			}
			if(!m_display_toolbox && GUI.Button(new Rect(0,200 * m_guiYScale,80 * m_guiXScale,30 * m_guiYScale),"+AccY" + MenuCameraController.MAX_Y)) {
				MenuCameraController.MAX_Y += 0.01f;
			}
			if(!m_display_toolbox && GUI.Button(new Rect(0,230 * m_guiYScale,80 * m_guiXScale,30 * m_guiYScale),"-AccY" + MenuCameraController.MAX_Y)) {
				MenuCameraController.MAX_Y -= 0.01f;
			}
			if(!m_display_toolbox && GUI.Button(new Rect(0,260 * m_guiYScale,80 * m_guiXScale,30 * m_guiYScale),"+AccS" + MenuCameraController.ACCELEROMETER_SPEED)) {
				MenuCameraController.ACCELEROMETER_SPEED+=1;
			}
			if(!m_display_toolbox && GUI.Button(new Rect(0,290 * m_guiYScale,80 * m_guiXScale,30 * m_guiYScale),"-AccS" + MenuCameraController.ACCELEROMETER_SPEED)) {
				MenuCameraController.ACCELEROMETER_SPEED-=1;
			}
			
			if(m_display_console) {
				// The text field and Enter button below use unscaled coordinates, unlike the box
				// and label.
				GUI.Box(new Rect(0,100*m_guiYScale,Screen.width*m_guiXScale,300*m_guiYScale),"Romans " + Constants.VersionString());
				
				GUI.Label(new Rect(24*m_guiXScale,18*m_guiYScale,(Screen.width-12)*m_guiXScale,260*m_guiYScale),ToString());
				m_input_command = GUI.TextField(new Rect(24,270,Screen.width*0.8f-36,24),m_input_command);
				m_button_enter 	= GUI.Button(new Rect(Screen.width-6-Screen.width*0.2f,270,Screen.width*0.2f,24),"Enter");
				
				if(m_log.Count > m_log_onscreen_limit) {
					// While the mouse is held, the current value is kept. Otherwise it snaps to
					// the bottom when it is within 5 of it. For example, 30 lines with a limit of
					// 16 give a bottom of 15, so a value of 11 snaps to 15.
					m_scroll_value	= GUI.VerticalScrollbar(new Rect(6,6,6,288),
																(Input.GetMouseButton(0)) ? 																	
																m_scroll_value : (m_log.Count - m_log_onscreen_limit + 1) - m_scroll_value < 5 ? 
																m_log.Count - m_log_onscreen_limit + 1 : m_scroll_value,
															1,0,m_log.Count - m_log_onscreen_limit + 1);
					
				}
				
				// Clicking Enter and pressing Return in Update both lead to EnterCommand.
				if(m_button_enter) {
					EnterCommand();
				}
				
			} else {
				
				// Tool toggle
				if(GUI.Button(new Rect(0,80*m_guiYScale,80*m_guiXScale,30*m_guiYScale),"Tools")) {
					// The level object is searched for on every click. If it is missing, the last
					// BattleManager found is kept, and the toolbox opens only when one is known,
					// since the readouts below read it every frame.
					GameObject levelManager = GameObject.Find("Level");
					if(levelManager != null) {
						m_level_manager = levelManager.GetComponent<BattleManager>();
					}
					
					if(m_level_manager != null) {
						m_display_toolbox = !m_display_toolbox;
					}
				}
				
				// Toolbox is reachable only while the console is hidden.
				if(m_display_toolbox) {
					
					// Level Up
					if(GUI.Button(new Rect(0,380*m_guiYScale,80*m_guiXScale,30*m_guiYScale),"LVL UP")) {
						// level
						PlayerData.m_playerLevel = PlayerData.m_playerLevel+1;
						
						// xp
						PlayerData.m_playerTotalXp = ExperienceManager.GetXpForLevel(PlayerData.m_playerLevel + 1)-1;

						// notify
						EventManager.RaiseOnPlayerLevelUp();
					}
					
					// Full Mana
					if(GUI.Button(new Rect(0,410*m_guiYScale,80*m_guiXScale,30*m_guiYScale),"Full Mana")) { 
						// These buttons only raise events; what a refill, end of day or damage
						// does is left to the listeners.
						EventManager.RaiseOnDebugRefillMana();
					}
					
					// End Day
					if(GUI.Button(new Rect(0,440*m_guiYScale,80*m_guiXScale,30*m_guiYScale),"End B")) { 
						EventManager.RaiseOnDebugForceEndDay();
					}
					
					// Damage player
					if(GUI.Button(new Rect(0,470*m_guiYScale,80*m_guiXScale,30*m_guiYScale),"Damage player")) { 
						EventManager.RaiseOnPlayerTakeDamage(1);
					}
					
					// Pickup Health
					if(GUI.Button(new Rect(Screen.width-150*m_guiXScale,260*m_guiYScale,150*m_guiXScale,30*m_guiYScale),"PU Health")) { 
						// The pickup buttons and the Q/W/E/R keys in Update raise the same four
						// pickup names.
						EventManager.RaiseOnEnemyPickup("health");
					}
					
					// Pickup Mana
					if(GUI.Button(new Rect(Screen.width-150*m_guiXScale,290*m_guiYScale,150*m_guiXScale,30*m_guiYScale),"PU Mana")) { 
						EventManager.RaiseOnEnemyPickup("mana");
					}
					
					// Pickup Gold
					if(GUI.Button(new Rect(Screen.width-150*m_guiXScale,320*m_guiYScale,150*m_guiXScale,30*m_guiYScale),"PU Gold")) { 
						EventManager.RaiseOnEnemyPickup("gold");
					}
					
					// Pickup Shield
					if(GUI.Button(new Rect(Screen.width-150*m_guiXScale,350*m_guiYScale,150*m_guiXScale,30*m_guiYScale),"PU Shield")) { 
						EventManager.RaiseOnEnemyPickup("shield");
					}
					
					// Spawn Pickup
					if(GUI.Button(new Rect(Screen.width-150*m_guiXScale,380*m_guiYScale,150*m_guiXScale,30*m_guiYScale),"Spawn PU")) { 
						// Uses the same event as the console's "spawn <path>" command, with a
						// fixed wave path.
						EventManager.RaiseOnDebugSpawnWave("Waves/battle2/pickup_single_l_slow");
					}

					// Unlock Fire
					if(GUI.Button(new Rect(Screen.width-150*m_guiXScale,410*m_guiYScale,150*m_guiXScale,30*m_guiYScale),"UNLOCK FIRE")) { 
						// Sets the unlock flag, then asks the game screen to refresh its elemental
						// buttons so the change shows at once.
						PlayerData.m_fireUnlocked	= true;
						(MenuManager.instance.GetScreen("ScreenGame") as ScreenGame).UpdateElementalButtons(true,true);
					}
					
					// Unlock Earth
					if(GUI.Button(new Rect(Screen.width-150*m_guiXScale,440*m_guiYScale,150*m_guiXScale,30*m_guiYScale),"UNLOCK EARTH")) { 
						PlayerData.m_earthUnlocked	= true;			
						(MenuManager.instance.GetScreen("ScreenGame") as ScreenGame).UpdateElementalButtons(true,true);
					}
					
					if(GUI.Button(new Rect(Screen.width-150*m_guiXScale,470*m_guiYScale,150*m_guiXScale,30*m_guiYScale),"END SESSION")) {
						// Each of these buttons calls a manager directly instead of raising an
						// event.
						GameManager.instance.EndSession();
					}
					
					if(GUI.Button(new Rect(Screen.width-150*m_guiXScale,500*m_guiYScale,150*m_guiXScale,30*m_guiYScale),"SAVE")) {
						PlayerData.SaveToXML();
					}
					if(GUI.Button(new Rect(Screen.width-150*m_guiXScale,530*m_guiYScale,150*m_guiXScale,30*m_guiYScale),"LOAD")) {
						PlayerData.LoadFromXML();
					}
					
					if(GUI.Button(new Rect(Screen.width-150*m_guiXScale,560*m_guiYScale,150*m_guiXScale,30*m_guiYScale),"UNL 1B")) {
						// Moves the battle counter one step, or straight to BATTLES_SIZE for the
						// next button, then re-shows the map so it redraws with the new counter.
						PlayerData.m_currentBattle++;
						(FindObjectOfType(typeof(MapManager)) as MapManager).Show();
					}
					
					if(GUI.Button(new Rect(Screen.width-150*m_guiXScale,590*m_guiYScale,150*m_guiXScale,30*m_guiYScale),"UNL ALLB")) {
						PlayerData.m_currentBattle = PlayerData.BATTLES_SIZE;
						(FindObjectOfType(typeof(MapManager)) as MapManager).Show();
					}
					
					if(GUI.Button(new Rect(Screen.width-150*m_guiXScale,620*m_guiYScale,150*m_guiXScale,30*m_guiYScale),"DayBonus++")) {
						// Moves the last scratch-card time back 24 hours and clears the session
						// claim flag, so the day bonus check sees a full day as passed.
						PlayerData.m_lastScratchCardDate = System.DateTime.UtcNow.Subtract(new System.TimeSpan(24,0,0)).ToString("yyyy-MM-d HH:mm");
						MiniGameManager.m_rewardClaiemdThisSession = false;
					}
					
					if(GUI.Button(new Rect(Screen.width-150*m_guiXScale,650*m_guiYScale,150*m_guiXScale,30*m_guiYScale),"Reset bonus")) {
						// Sets the bonus days to 1 and the last scratch-card time to now, using
						// the same date format as the button above.
						PlayerData.m_bonusDays = 1;
						PlayerData.m_lastScratchCardDate = System.DateTime.UtcNow.ToString("yyyy-MM-d HH:mm");
						MiniGameManager.m_rewardClaiemdThisSession = false;
					}

					if(GUI.Button(new Rect(Screen.width-150*m_guiXScale,680*m_guiYScale,150*m_guiXScale,30*m_guiYScale),"Sim FB")) {

						GameManager.instance.m_facebook.SimulateLogin();
					}
					
					if(GUI.Button(new Rect(Screen.width-150*m_guiXScale,710*m_guiYScale,150*m_guiXScale,30*m_guiYScale),"Life--")) {
						// Lives are clamped to the range 0 to GameSettings.m_maxLives by these two
						// buttons.
						PlayerData.m_currentLives = Mathf.Max(PlayerData.m_currentLives-1, 0);
					}
					
					if(GUI.Button(new Rect(Screen.width-150*m_guiXScale,740*m_guiYScale,150*m_guiXScale,30*m_guiYScale),"Life++")) {
						PlayerData.m_currentLives = Mathf.Min(PlayerData.m_currentLives+1, GameSettings.m_maxLives);
					}
					
					// God mode
					if(GUI.Button(new Rect(0,110*m_guiYScale,80*m_guiXScale,30*m_guiYScale),(m_god_state) ? "** God ON **" : "God is OFF")) {
						// The local flag only picks the label; the event carries no value, so
						// listeners toggle their own state.
						m_god_state = !m_god_state;
						EventManager.RaiseOnDebugGodMode();
					}
					
					// Pause / Resume
					if(GUI.Button(new Rect(0,140*m_guiYScale,80*m_guiXScale,30*m_guiYScale),(Time.timeScale == 0) ? "|> Resume" : "|| Pause")) {
						// Any scale that is not 0 counts as running. For example, 1.75 pauses to
						// 0, and resuming always sets 1.
						if(Time.timeScale == 0) {
							Time.timeScale = 1;
						} else {
							Time.timeScale = 0;
						}
					}
					
					// Time.timeScale ++
					if(GUI.Button(new Rect(0,170*m_guiYScale,80*m_guiXScale,30*m_guiYScale),"tScale+")) {
						// Steps by 0.25 with no upper limit; the decrease below stops at 0, so
						// 0.25 drops to 0.
						Time.timeScale += 0.25f;
					}
					
					// Time.timeScale --
					if(GUI.Button(new Rect(0,200*m_guiYScale,80*m_guiXScale,30*m_guiYScale),"tScale-")) {
						Time.timeScale = Mathf.Max(Time.timeScale - 0.25f, 0);
					}
					
					// Grid
					if(GUI.Button(new Rect(0,230*m_guiYScale,80*m_guiXScale,30*m_guiYScale),(m_grid_state) ? "Grid OFF" : "Grid ON")) {
						m_grid_state = !m_grid_state;
						// Unlike the god and mana toggles, this event carries the new state.
						EventManager.RaiseOnDebugToggleGrid(m_grid_state);
					}
					
					// Display Splash
					if(GUI.Button(new Rect(0,260*m_guiYScale,80*m_guiXScale,30*m_guiYScale),(m_splash_state) ? "Splash OFF" : "Splash ON")) {
						// Read by HandlePlayerProjectileHit; no event is raised.
						m_splash_state = !m_splash_state;
					}
					
					// Unlimited mana
					if(GUI.Button(new Rect(0,290*m_guiYScale,80*m_guiXScale,30*m_guiYScale),(m_unlimitedMana) ? "Mana ON" : "Mana OFF")) {
						m_unlimitedMana = !m_unlimitedMana;
						EventManager.RaiseOnDebugUnlimitedMana();
					}
					
					// Spawners
					if(GUI.Button(new Rect(0,320*m_guiYScale,80*m_guiXScale,20*m_guiYScale),(m_display_spawners) ? "Spawners OFF" : "Spawners ON")) {
						m_display_spawners = !m_display_spawners;
					}
					
					// Change ground weapon
					if(GUI.Button(new Rect(0,350*m_guiYScale,80*m_guiXScale,20*m_guiYScale),m_groundWeapon.ToString())) {
						// Sends the value shown on the label; the label changes only after the
						// success event calls OnDebugChangeGroundWeaponSuccess.
						EventManager.RaiseOnDebugChangeGroundWeapon(m_groundWeapon);
					}
					
					// -- High values
					GUI.Box(new Rect(90*m_guiXScale,80*m_guiYScale,120*m_guiXScale,20*m_guiYScale),"Time:" + Time.time.ToString("0.000"));
					GUI.Box(new Rect(90*m_guiXScale,100*m_guiYScale,120*m_guiXScale,20*m_guiYScale),"TimeScale:" + Time.timeScale.ToString("0.000"));
					// These readouts read m_level_manager every frame; the Tools button opens the
					// toolbox only after it is set.
					GUI.Box(new Rect(90*m_guiXScale,120*m_guiYScale,120*m_guiXScale,20*m_guiYScale),"Enemies:" + m_level_manager.m_spawner.m_enemies.Count);
					
					GUI.Box(new Rect(90*m_guiXScale,140*m_guiYScale,120*m_guiXScale,20*m_guiYScale),"Speed factor:" + m_level_manager.m_enemiesCurrentSpeed);
					GUI.Box(new Rect(90*m_guiXScale,160*m_guiYScale,120*m_guiXScale,20*m_guiYScale),"Cap:" + m_level_manager.m_spawner.m_enemies_count_range.min + " -> " + m_level_manager.m_spawner.m_enemies_count_range.max);
					GUI.Box(new Rect(90*m_guiXScale,180*m_guiYScale,120*m_guiXScale,20*m_guiYScale),"Factor:" + m_level_manager.m_spawner.m_enemies_count_factor);
					
					GUI.Box(new Rect(90*m_guiXScale,200*m_guiYScale,120*m_guiXScale,20*m_guiYScale),"Difficulty:" + m_level_manager.m_difficulty);
					GUI.Box(new Rect(90*m_guiXScale,220*m_guiYScale,120*m_guiXScale,20*m_guiYScale),"RiseTime:" + m_level_manager.m_difficultyRiseTime);
					GUI.Box(new Rect(90*m_guiXScale,240*m_guiYScale,120*m_guiXScale,20*m_guiYScale),"SpawnRate:" + m_level_manager.m_spawner.m_wave_spawnrate);
					GUI.Box(new Rect(90*m_guiXScale,260*m_guiYScale,120*m_guiXScale,20*m_guiYScale),"Factor:" + m_level_manager.m_spawner.m_wave_spawnrate_factor);
					GUI.Box(new Rect(90*m_guiXScale,280*m_guiYScale,120*m_guiXScale,20*m_guiYScale),"Minimum:" + m_level_manager.m_spawner.m_wave_spawnrate_minimum);
					GUI.Box(new Rect(90*m_guiXScale,300*m_guiYScale,120*m_guiXScale,20*m_guiYScale),"Spawners:" + m_level_manager.m_spawner.m_enqueued_waves.Count);
					GUI.Box(new Rect(90*m_guiXScale,320*m_guiYScale,120*m_guiXScale,20*m_guiYScale),"Exclusive:" + m_level_manager.m_spawner.m_exclusive_lock);

					// Both texts are rebuilt every GUI pass from the lists that the spawner events
					// fill.
					if(m_display_spawners) {
						string content = string.Empty;
						foreach(string s in m_spawner_status) {
							content += s + "\n";
						}
						
						GUI.Box(new Rect(0,330 * m_guiYScale,350 * m_guiXScale,200 * m_guiYScale),content,m_gui_align_left);
						
						content = string.Empty;
						
						foreach(string s in m_spawner_log) {		
							content += s + "\n";
						}
						
						GUI.Box(new Rect(0,535 * m_guiYScale,350 * m_guiXScale,100 * m_guiYScale),content,m_gui_align_left);
					}
					
				} else {
					
					// Display FPS
					GUI.Box(new Rect(90 * m_guiXScale,0,120 * m_guiXScale,20 * m_guiYScale),"FPS: " + m_t_frames_per_second);
				}
			}
				
			// Level 
			
			GUI.Box(new Rect(210 * m_guiXScale,0,100 * m_guiXScale,20 * m_guiYScale),"Level: " + PlayerData.m_playerLevel);
			// The stats bar is drawn in debug mode whether or not the console or toolbox is open.
			GUI.Box(new Rect(310 * m_guiXScale,0,100 * m_guiXScale,20 * m_guiYScale),"TotalXP: " + PlayerData.m_playerTotalXp);
			// Shows the XP needed for the next level, the same value the LVL UP button uses.
			GUI.Box(new Rect(410 * m_guiXScale,0,100 * m_guiXScale,20 * m_guiYScale),"XP Req: " + ExperienceManager.GetXpForLevel(PlayerData.m_playerLevel+1)); 
			GUI.Box(new Rect(510 * m_guiXScale,0,100 * m_guiXScale,20 * m_guiYScale),"Battle: " + PlayerData.m_currentBattle.ToString()); 
			GUI.Box(new Rect(610 * m_guiXScale,0,100 * m_guiXScale,20 * m_guiYScale),"Data ver: " + PlayerData.m_dataVersion); 
			GUI.Box(new Rect(710 * m_guiXScale,0,100 * m_guiXScale,20 * m_guiYScale),"Group: " + FileManager.m_instance.userGroup); 
		}
	}

	void Update() {
		
		if(GameManager.DEBUG_ENABLED) {
			
			// Milliseconds since the previous Update, because m_t_last_frame is reset to the timer
			// on every call.
			long t_current_frame = m_timer.ElapsedMilliseconds - m_t_last_frame;
			
			// Every 10 frames the rate is taken from that one frame's time, not an average.
			// Integer division is used: a 16 ms frame reads 62.
			// A 0 ms frame would divide by zero; the rate then keeps its last value.
			if(m_t_frame_skip_current == m_t_frame_skip) {
				if(t_current_frame > 0)
					m_t_frames_per_second = (1000 / t_current_frame);
				m_t_frame_skip_current = 0;
			}
			
			m_t_last_frame = m_timer.ElapsedMilliseconds;
			m_t_frame_skip_current++;
	
			// Opening the console pauses the game and closing it sets the scale back to 1,
			// whatever it was before.
			if(Input.GetKeyDown(KeyCode.BackQuote)) {
				if(m_display_console) {
					Time.timeScale = 1;
				} else {
					Time.timeScale = 0;
				}
				m_display_console = !m_display_console;
			}
			
			// Return runs the command even while the console is hidden.
			if(Input.GetKeyDown(KeyCode.Return)) {
				EnterCommand();
			}
			
			// Q
			if(Input.GetKeyDown(KeyCode.Q)) {
				EventManager.RaiseOnEnemyPickup("health");
			}
			
			// W
			if(Input.GetKeyDown(KeyCode.W)) {
				EventManager.RaiseOnEnemyPickup("mana");
			}
			
			// E
			if(Input.GetKeyDown(KeyCode.E)) {
				EventManager.RaiseOnEnemyPickup("gold");
			}
			
			// R
			if(Input.GetKeyDown(KeyCode.R)) {
				EventManager.RaiseOnEnemyPickup("shield");
			}
		}
	}
	
	/// <summary>
	/// Splits the input on single spaces, matches the lowercased first word, and clears the input
	/// afterwards. Commands that read tokens[1] or tokens[2] expect those words to be present.
	/// Sub-words such as "on" and "off" are matched exactly as typed, without lowercasing.
	/// </summary>
	private void EnterCommand() {
		
		if(GameManager.DEBUG_ENABLED) {
			
			string[] tokens = m_input_command.Split(' ');
			
			switch(tokens[0].ToLower()) {
                case "difficulty":
                    EventManager.RaiseOnDebugDifficultyChange(int.Parse(tokens[1]));
                    break;
                case "spawn":
                    // Anything other than "on" or "off" is taken as a wave path to spawn, e.g.
                    // "spawn Waves/battle2/pickup_single_l_slow".
                    switch(tokens[1]) {
                        case "off":
                            EventManager.RaiseOnDebugToggleSpawn(false);
                            break;
                        case "on":
                            EventManager.RaiseOnDebugToggleSpawn(true);
                            break;
                        default: 
                            EventManager.RaiseOnDebugSpawnWave(tokens[1]);
                            break;
                    }
                    break;
                case "grid":
                    // Any word other than "on" or "off" does nothing.
                    switch(tokens[1]) {
                        case "on":
                            EventManager.RaiseOnDebugToggleGrid(true);
                            break;
                        case "off":
                            EventManager.RaiseOnDebugToggleGrid(false);
                            break;
                    }
                    break;
				// This token turns god mode on or off and writes a line to the log through the
				// debug log event.
				case "skdqd":
                    EventManager.RaiseOnDebugGodMode();
                    EventManager.RaiseOnDebugLog("Feel the power!");
                    break;
				case "clear":
					// Resetting the scroll value together with the log keeps ToString reading from
					// index 0.
					m_log.RemoveRange(0,m_log.Count);
					m_scroll_value = 0;
                    break;
				case "set":
					// The argument is "x,y"; for example "set 3,4" marks the 1x1 cell at (3,4) as
					// occupied, and "free 3,4" releases it.
					string[] s = tokens[1].Split(',');
					Grid2 g1 = new Grid2(int.Parse(s[0]),int.Parse(s[1]));
					NavigationGrid.OccupyGrid(g1,new Grid2(1,1));
					break;
				case "free":
					string[] u = tokens[1].Split(',');
					Grid2 g2 = new Grid2(int.Parse(u[0]),int.Parse(u[1]));
					NavigationGrid.FreeGrid(g2,new Grid2(1,1));
					break;
				case "is_empty":
					string[] t = tokens[1].Split(',');
					Grid2 g3 = new Grid2(int.Parse(t[0]),int.Parse(t[1]));
					// These two grid queries check a 2x2 area, while set and free use 1x1.
					Log(NavigationGrid.IsGridEmpty(g3,new Grid2(2,2)).ToString());
					break;
				case "nearest":
					string[] f = tokens[1].Split(',');
					Grid2 g4 = new Grid2(int.Parse(f[0]),int.Parse(f[1]));
					// g4 is passed by ref and overwritten with the nearest free cell, which is
					// then logged.
					NavigationGrid.GetNearestFree(ref g4,new Grid2(2,2));
					Log("Nearest: " + g4.x + "," + g4.y);
					break;
				case "timescale":
					// The invariant culture makes "0.5" parse the same way on any device locale.
					Time.timeScale = float.Parse(tokens[1],System.Globalization.CultureInfo.InvariantCulture);
					break;
				
				// Form is "add <amount> <unit>"; the unit is gold/g or crystal/c in any case, and
				// any other unit changes nothing.
				case "add": // Only gold or crystals
					int quantity = System.Convert.ToInt32(tokens[1]);
					if(tokens[2].ToLower() == "gold" || tokens[2].ToLower() == "g") {
						PlayerData.m_currencyGold += quantity;
					} else if(tokens[2].ToLower() == "crystal" || tokens[2].ToLower() == "c") {
						PlayerData.m_currencyCrystals += quantity;
					}
					break;
					
				case "remove": // Only gold or crystals
					quantity = System.Convert.ToInt32(tokens[1]);
					if(tokens[2].ToLower() == "gold" || tokens[2].ToLower() == "g") {
						PlayerData.m_currencyGold -= quantity;
					} else if(tokens[2].ToLower() == "crystal" || tokens[2].ToLower() == "c") {
						PlayerData.m_currencyCrystals -= quantity;
					}
					break;
				case "language":
					// Everything after the first space is kept, so a value with spaces stays
					// whole; it is then saved and the app quits.
					PlayerData.m_language = m_input_command.Substring(m_input_command.IndexOf(" ")+1);
					PlayerData.Save();
					Application.Quit();
					break;
				default:
                    Log("Unknown command - `" + tokens[0] + "`");
					break;
			}
			
			m_input_command = string.Empty;
		}
	}
	
	/// <summary>
	/// Builds the console label from up to m_log_onscreen_limit lines, starting at the scroll
	/// index.
	/// </summary>
	public override string ToString() {
		string log = string.Empty;
		
		int amt = (m_log.Count > m_log_onscreen_limit) ? m_log_onscreen_limit : m_log.Count;
		
		List<string> temp = m_log.GetRange((int)m_scroll_value,amt);
		
		foreach(string s in temp) {
			log += s + "\n";
		}
		
		return log;
	}
	
	public void Log(string s) {
		if(m_log.Count > m_log_size) {
			m_log.RemoveAt(0);
		}
		
		// The timestamp is zero-padded, e.g. Time.time 12.5 gives "[00012.50] msg".
		m_log.Add("[" + Time.time.ToString("00000.00") + "] " + s);
	}
	
	public void LogSpawnerHistory(string s) {
		
		// Caps the history in the same way as Log, keeping the newest lines.
		if(m_spawner_log.Count > m_spawner_log_history) {
			m_spawner_log.RemoveAt(0);
		}
		
		m_spawner_log.Add("[" + Time.time.ToString("00000.00") + "] " + s);
	}
	
	/// <summary>
	/// Spawner status is rebuilt by a clear event followed by one state event per line; there is no
	/// cap.
	/// </summary>
	public void ClearSpawnerState() {
		m_spawner_status.Clear();
	}
	
	public void LogSpawnerState(string s) {
		m_spawner_status.Add(s);
	}
	
	private void HandlePlayerProjectileHit(Vector3 point, float radius, float damage, DamageType type) {
		if(m_splash_state) {
			
			// Markers come from ResourcePool and appear only while the splash toggle is on.
			DebugSplashEntity e = ResourcePool.GetResource("Debug/SplashArea") as DebugSplashEntity;
			e.transform.position = point;
			// The x scale is the hit diameter, e.g. a radius of 1.5 gives 3. The y scale is kept
			// near zero, and z is also multiplied by Constants.zDepthCompensation.
			e.transform.localScale = new Vector3(radius*2f,0.001f,radius*Constants.zDepthCompensation*2f);
			
			e.Initialize();
		}
	}
	
	/// <summary>
	/// A plain get/set wrapper over m_zooLevel; this class reads it nowhere else.
	/// </summary>
	public bool ZooLevel
	{
		get { return m_zooLevel; }
		set { m_zooLevel = value; }
	}
	
	private bool m_zooLevel = false;
	
	/// <summary>
	/// Called back after a ground-weapon change, so the toolbox label shows the weapon now in use.
	/// </summary>
	private void OnDebugChangeGroundWeaponSuccess(GROUND_POWER_TYPE current) {
		m_groundWeapon = current;
	}
}
