/*
 * Drives an automated player run for economy testing: while active it aims and fires the ballista
 * itself and records per-battle statistics from game events. OnLevelDayStart finds the scene
 * managers, speeds up time, makes the player invincible and opens a DayStats entry for the current
 * battle. OnEnemySpawn and OnBattleWon then add enemy counts, gold groups, gold, score and kills
 * to that shared m_dayStats table. Update fires at the target FindTarget picks each frame, and
 * SaveStats rewrites the dictionary as a CSV of per-iteration averages after every won battle and
 * on quit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/*
 * Used for testing the economy.
 */
public class AISimulation : MonoBehaviour
{
	//Distance along the target's forward direction at which to aim
	private const float AIMING_LEAD_DISTANCE = -3f;

	public int m_duration = 3;						//number of run throughs
	/// <summary>
	/// Copied into Time.timeScale at each day start while active; SetState(DONE) puts it back to 1.
	/// </summary>
	public float m_timeScale = 20;					//timescale to use when simulating
	private State m_state = State.INITIAL;			//the current state that the AI is in

	public bool m_automaticUpgrades = false;		//automatically bought upgrades?
	private PlayerManager m_playerManager;
	private BattleManager m_levelManager;
	private WeaponBallista m_ballista;				//the player's weapon
	private SpawnManager m_spawnManager;
	private InputManager m_inputManager;			//the player's input used to fire the weapon
	
	/// <summary>
	/// Written by FindTarget right before Update hands it to HandlePrimary; only screen x and y are
	/// kept, so the depth from WorldToScreenPoint is dropped.
	/// </summary>
	private Vector2 m_targetScreenPosition;			//where on the screen to aim

	/// <summary>
	/// Entries are created when a day starts and then read by the spawn and victory handlers. The
	/// spawn handler assumes the key already exists.
	/// </summary>
	private Dictionary<int, DayStats> m_dayStats;				//day id (as it appears to our players) -> stats
	public class DayStats
	{
		/// <summary>
		/// Number of starts of this battle during the run; SaveStats divides every total by it to
		/// get per-run averages.
		/// </summary>
		public int iterations;
		public Dictionary<string, int> enemies;					//all enemies that occurred in the wave
		/// <summary>
		/// Keys are base score times the scavenge modifier, truncated to int; being sorted, they
		/// give the CSV gold columns in ascending order.
		/// </summary>
		public SortedDictionary<int, int> enemiesGroups;		//enemy gold -> number of group
		public int gold;										//total gold earned
		public int score;										//total score (for all battles)
		public int kills;
		/// <summary>
		/// Each won battle adds its own maximum, so the CSV shows the mean of per-battle maxima
		/// rather than one overall maximum.
		/// </summary>
		public int killstreakMax;								//max killstreak
	}

	private ScreenArmory m_armory;		//used for buying guns and crossbows
	
	enum State
	{
		INITIAL,
		ACTIVE,
		DONE
	};

	//---------------------------------------
	// Getter / Setter (State control)
	//---------------------------------------

	public bool simulating { get { return m_state == State.ACTIVE; } set { SetState(value ? State.ACTIVE : State.DONE); } }
	public int duration { get { return m_duration; } }
	
	//---------------------------------------
	// Unity Functions
	//---------------------------------------

	public void Awake()
	{
		// Unity runs Awake before OnEnable, so the dictionary exists before any event handler can
		// be subscribed and called.
		m_dayStats = new Dictionary<int, DayStats>();
		
		m_armory = FindObjectOfType(typeof(ScreenArmory)) as ScreenArmory;
		
		SetState(State.INITIAL);
	}
	
	public void Start()
	{
		
	}

	public void OnEnable()
	{
		EventManager.OnLevelDayStart += OnLevelDayStart;
		EventManager.OnEnemySpawn += OnEnemySpawn;
		EventManager.OnBattleWon += OnBattleWon;
	}

    public void OnDisable()
	{
		// Mirrors OnEnable so a disabled or destroyed component no longer receives the static
		// events.
		EventManager.OnLevelDayStart -= OnLevelDayStart;
		EventManager.OnEnemySpawn -= OnEnemySpawn;
		EventManager.OnBattleWon -= OnBattleWon;
	}
	
	public void Update()
	{
		switch(m_state)
		{
            case State.INITIAL:
                break;

            case State.ACTIVE:
                // Short-circuit order matters: FindTarget, which refreshes m_targetScreenPosition,
                // only runs when the ballista exists and can shoot, so the position is always
                // fresh when passed to HandlePrimary.
                if(m_ballista && m_ballista.canShoot && FindTarget() && m_inputManager)
                {
                    m_inputManager.HandlePrimary(0, m_targetScreenPosition);
                }
                break;

            case State.DONE:
                break;
		}
	}

	public void OnApplicationQuit()
	{
        // Stats are written on quit only during an active run; OnBattleWon also saves after each
        // win.
        if(m_state == State.ACTIVE)
        {
		    SaveStats();
        }
	}
	
	//---------------------------------------
	// Internal
	//---------------------------------------

	private void OnLevelDayStart(BattleManager level)
	{
		if(m_state == State.ACTIVE)
		{
            // Scene references are looked up again at every day start and left untouched
            // otherwise; FindTarget and Update depend on m_spawnManager and m_inputManager set
            // here.
            m_playerManager = FindObjectOfType(typeof(PlayerManager)) as PlayerManager;
			m_levelManager = FindObjectOfType(typeof(BattleManager)) as BattleManager;
			m_ballista = FindObjectOfType(typeof(WeaponBallista)) as WeaponBallista;
			
			BattleManager manager = FindObjectOfType(typeof(BattleManager)) as BattleManager;
			m_spawnManager = manager.m_spawner;

			m_inputManager = FindObjectOfType(typeof(InputManager)) as InputManager;

			Time.timeScale = m_timeScale;
			Console.instance.m_god_state = true;
            m_playerManager.m_is_invincible = true;

			// OnEnemySpawn indexes the dictionary without a ContainsKey check, so this entry must
			// be created before any enemy of the day spawns.
			if(!m_dayStats.ContainsKey(PlayerData.m_currentBattle))
			{
				DayStats stats = new DayStats();
				stats.enemies = new Dictionary<string, int>();
				stats.enemiesGroups = new SortedDictionary<int, int>();
				m_dayStats.Add(PlayerData.m_currentBattle, stats);
			}

			// Incremented on every start, including repeats of the same battle, e.g. three replays
			// of battle 4 give iterations 3 and averages over three runs.
			++m_dayStats[PlayerData.m_currentBattle].iterations;

			EventManager.RaiseOnDisableTutorials();
		}
	}

	public void OnBattleWon(BattleManager level)
	{
		if(m_state == State.ACTIVE)
		{
            // Stats for a win go to the entry keyed one below PlayerData.m_currentBattle; a win
            // whose key has no entry records nothing and skips the save.
            if(m_dayStats.ContainsKey(PlayerData.m_currentBattle-1))
            {
			    m_dayStats[PlayerData.m_currentBattle-1].gold += level.m_dayGoldGain;
                m_dayStats[PlayerData.m_currentBattle-1].score += level.m_battleScore;
			    m_dayStats[PlayerData.m_currentBattle-1].kills += level.m_battleKillCount;
				m_dayStats[PlayerData.m_currentBattle-1].killstreakMax += level.m_battleKillStreakMax; 

                SaveStats();
            }

			if(m_automaticUpgrades == true)
			{
				// m_armory comes from Awake, not from the per-day lookups.
				m_armory.BuyRandomItem();
			}
		}
	}

	private void OnEnemySpawn(EnemyEntity enemy)
	{
		if(m_state == State.ACTIVE)
		{
			// Unity names instantiated objects with a "(Clone)" suffix; stripping it groups all
			// copies under their prefab name.
			string enemyName = enemy.name.Replace("(Clone)", string.Empty);
			// Keyed by the battle manager's m_currentBattle, unlike the PlayerData value used when
			// the entry was created.
			var stats = m_dayStats[m_levelManager.m_currentBattle];

			if(!stats.enemies.ContainsKey(enemyName))
			{
				stats.enemies.Add(enemyName, 0);
			}

			++stats.enemies[enemyName];

			// Base score 10 with a scavenge modifier of 1.5 gives group 15; the cast truncates, so
			// 10 × 1.55 also lands in 15.
			int enemyValueGroup = (int)(enemy.m_base_score * PropertiesManager.m_permanent.GetProperty("scavenge").GetModifier(PlayerData.m_scavengeLevel));
			if(!stats.enemiesGroups.ContainsKey((int)(enemy.m_base_score * PropertiesManager.m_permanent.GetProperty("scavenge").GetModifier(PlayerData.m_scavengeLevel))))
			{
				stats.enemiesGroups.Add(enemyValueGroup, 0);
			}

			++stats.enemiesGroups[enemyValueGroup];
		}
	}
	
	private bool FindTarget()
	{
		// A missing spawner or an empty enemy list means no shot this frame.
		if(m_spawnManager == null || m_spawnManager.m_enemies.Count <= 0)
			return false;
	
		//Find closest enemy
		float closest = float.PositiveInfinity;
		EnemyEntity target = null;

		foreach(EnemyEntity enemy in m_spawnManager.m_enemies)
		{
			// Picks the live, hittable, grounded enemy with the lowest z; with <= a later enemy at
			// an equal z replaces the earlier one.
			if(enemy.transform.position.z <= closest && enemy.m_hitpoints > 0f && !enemy.m_is_invincible && !enemy.m_is_airborne)
			{
				closest = enemy.transform.position.z;
				target = enemy;
			}
		}
		
		if(target == null)
			return false;
		
		//Aim at target		
		Vector3 target_position = target.transform.position + target.transform.forward * AIMING_LEAD_DISTANCE;
		Vector3 screen_position = Camera.main.WorldToScreenPoint(target_position);
		
		m_targetScreenPosition.x = screen_position.x; 
		m_targetScreenPosition.y = screen_position.y;
		
		return true;
	}

	/*
	 * Save the data to a CSV file.
	 */
	private void SaveStats()
	{
		using StreamWriter fileWriter = new StreamWriter(Application.persistentDataPath + "/Simulation.csv", false);
		// The file is opened with append false, so each save replaces the whole CSV with the
		// current totals.
		int maxBattle = 0;
		int maxColumns = 0;

		// Find row with the most columns
		foreach(int i in m_dayStats.Keys)
		{
			var stats = m_dayStats[i];
			// The strict comparison keeps the first day found with the most groups; its sorted
			// gold keys become the header columns.
			if(maxColumns < stats.enemiesGroups.Count)
			{
				maxBattle = i;
				maxColumns = stats.enemiesGroups.Count;
			}
		}
		
		string groupsHeader = "Gold:";
		int[] groupsCol = new int[maxColumns];
		if(maxColumns > 0)
			m_dayStats[maxBattle].enemiesGroups.Keys.CopyTo(groupsCol, 0);
		for(int i = 0; i < maxColumns; ++i)
		{
			// Keys 10 and 20 give "Gold:10,Gold: 20"; with no groups at all the header stays
			// "Gold:".
			groupsHeader += groupsHeader != "Gold:" ? ",Gold: " : string.Empty;
			groupsHeader += groupsCol[i];
		}
		
		fileWriter.WriteLine("Day #,Iterations,Gold (avg),Score (avg),Kills (avg),Max. Killstreak (avg),Enemies," + groupsHeader);
		foreach(int day in m_dayStats.Keys)
		{
			var stats = m_dayStats[day];
			
			if(stats.iterations > 0)
			{
				string enemies = string.Empty;
				foreach(string enemy in stats.enemies.Keys)
				{
					// Each enemy becomes "name (average per run) | ", e.g. 7 spawns over 2
					// iterations gives "(3.5)".
					enemies += string.Format("{0} ({1:0.0}) | ", enemy, (float)stats.enemies[enemy] / (float)stats.iterations); 
				}
				
				string[] groups = new string[stats.enemiesGroups.Count];
				string format = "{0},{1},{2},{3},{4},{5},{6}";
				int index = 0;
				foreach(var pair in stats.enemiesGroups)
				{
					groups[index] = Mathf.RoundToInt((float)pair.Value / (float)stats.iterations).ToString();
					// Group values fill placeholders from {7} up, in this day's own ascending key
					// order.
					format += ",{" + (index + 7) + "}";
					++index;
				}
				
				string[] inputs = new string[7 + groups.Length];
				inputs[0] = day.ToString();
				inputs[1] = stats.iterations.ToString();
				// Integer division happens before rounding, e.g. gold 250 over 3 iterations gives
				// 83.
				inputs[2] = Mathf.RoundToInt(stats.gold / stats.iterations).ToString();
				inputs[3] = Mathf.RoundToInt(stats.score / stats.iterations).ToString();
				inputs[4] = Mathf.RoundToInt(stats.kills / stats.iterations).ToString();
				inputs[5] = Mathf.RoundToInt(stats.killstreakMax / stats.iterations).ToString();
				inputs[6] = enemies;
				
				for(int i = 7; i < inputs.Length; ++i)
				{
					inputs[i] = groups[i - 7];
				}
				
				fileWriter.WriteLine(format, inputs);
			}
			else
			{
				// Guards the averages against division by zero by writing zeros and empty enemy
				// and group fields.
				fileWriter.WriteLine("{0},{1},{2},{3},{4},{5},{6},{7}", day, stats.iterations, 0, 0, 0, 0, string.Empty, string.Empty);
			}
		}
		
		fileWriter.Close(); 
	}

	private void SetState(State state)
	{
		m_state = state;
		
		switch(m_state)
		{
            case State.INITIAL:
                break;
				
            case State.ACTIVE:
                break;

            case State.DONE:
                // DONE restores normal time, removes invincibility and sets the wall's health to
                // 0; it reads m_playerManager, which is only assigned in OnLevelDayStart.
                Time.timeScale = 1;
                m_playerManager.m_is_invincible = false;
                m_playerManager.m_player_wall.m_currentHealth = 0;

			break;
		}
	}
}
