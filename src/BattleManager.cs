/*
 * Runs one battle as a state machine driven by Update. StartGame enters IDLE_BEFORE_START, which
 * resets the per-battle counters; after a short idle, ACTIVE ramps difficulty, enemy capacity,
 * spawn rate and speed toward the current BattleProperties until GameSettings.m_finalWaveTime
 * passes. The battle then waits for the field to clear, spawns the final wave, and wins when every
 * enemy is gone; player death opens the revive dialogue or loses. Handlers subscribed in OnEnable
 * turn kills, damage and gold into score, killstreaks and PlayerData totals. Start must run first,
 * because LoadBattles builds the battle list, spawner, grid, player and input that all later code
 * reads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

public class BattleManager : MonoBehaviour
{
    // Constants
    public const int        GOLD_KILLSTREAK         = 5;
    /// <summary>
    /// Also reused as the idle time before the battle starts and before it ends.
    /// </summary>
    private const float     FINAL_WAVE_DELAY_DURATION = 2.0f; // how much time between the last enemy is killed and the final wave is spawned in seconds

    // Screens
    public ScreenGame       m_screen;
    /// <summary>
    /// LoadBattles replaces whatever is assigned here with a new SpawnManager built from the battle
    /// XML. This class calls its Update by hand each frame.
    /// </summary>
    public SpawnManager     m_spawner;
    /// <summary>
    /// Only created and loaded from XML in LoadBattles when nothing is assigned here.
    /// </summary>
    public PlayerManager    m_player;

    // Battle state vars
    private BattleState     m_state;
    /// <summary>
    /// Used directly as the index into m_battles, but as m_currentBattle - 1 into
    /// PlayerData.m_battlesHistory and the gold multiplier.
    /// </summary>
    public int              m_currentBattle             = 1;

    public bool             m_tutorial;

    /// <summary>
    /// ChangeArena picks the last index whose value is at most m_currentBattle - 1. For example,
    /// battle 20 gives 19, which passes 0 and 15, so arena 1 is shown.
    /// </summary>
    private static List<int> ARENA_DURATIONS            = new List<int>() { 0, 15, 30, 45, 60, 75 };       // for each arena array element, represents the battle from which the arena gets active

    public int              m_difficulty;               // this represent the min_difficulty and the max_difficulty of the enemies we spawn
    public float            m_difficultyRiseTime;       // how long must we wait before we increment the difficulty
    /// <summary>
    /// Compared with Time.time, which stops advancing while Time.timeScale is zero, so pauses do
    /// not count toward the rise.
    /// </summary>
    public float            m_difficultyLastRiseTimeStamp;                // the last timestamp in wich we incremented the difficulty
    /// <summary>
    /// Raised in steps of 0.1, so its rise time is the ramp time divided by ten steps per unit of
    /// speed.
    /// </summary>
    public float            m_enemiesCurrentSpeed;
    public float            m_enemiesCurrentSpeedRiseTime;
    public float            m_enemiesCurrentSpeedLastRiseTimeStamp;

    /// <summary>
    /// Overwritten from GameSettings in ApplyGameSettings during Start. Streaks shorter than this
    /// pay no gold.
    /// </summary>
    public int              m_showKillStreakMin         = GOLD_KILLSTREAK;

    public float            m_killstreakBaseTime;       // number of seconds we wait to reset the killstreak variables
    public float            m_killstreakBaseGain;       // gold gain multiplied by the killstreak to add a bonus
    public float            m_killstreakDimnish;        // applied to killstreak base time for each killstreak
    public int              m_killstreakMax;            // the maximum killstreak achieved
    public int              m_killstreak;               // the current killstreak
    public int              m_killstreakValue;          // the score value of the current killstreak
    public float            m_killstreakGain;           // the gold gain bonus for the current killstreak

    /// <summary>
    /// Reset to m_killstreakBaseTime by ResetKillStreak. Each kill after the first shortens it, so
    /// later kills must come faster to keep the streak alive.
    /// </summary>
    public float            m_killstreakTime;           // will be decremented by the killstreak dimnish value for each killstreak
    /// <summary>
    /// Update closes the streak once Time.time passes this plus m_killstreakTime. Both kills and
    /// non-lethal hits refresh it.
    /// </summary>
    public float            m_killstreakTimeStamp;      // the last timestamp in wich we accumulated a killstreak
    public int              m_battleKillStreakMax;

    public int              m_score;                    // current score (total score for the current battle)
    public int              m_killCount;

    public int              m_battleScore;              // score gained in the current battle
    public int              m_battleKillCount;         // kills in the current battle

    public int              m_dayGoldGain;              // gold gained in the current battle (used in the game end screen)
    public int              m_totalGoldGain;            // total gold gained during the current battle (used for killstreaks)
    public int              m_dayDamageTaken;           // damage taken in the current battle (used in the game end screen)
    /// <summary>
    /// Time.time when SetState last ran; the idle and delay states measure their wait from it.
    /// </summary>
    private float           m_stateTimer;
    public float            m_totalBattleTimer;
    public GameObject[]     m_arenaModels;
    private int             m_currentArena;
    private bool            m_draw_grid;
    private InputManager    m_input;

    // Battle values
    private List<BattleProperties> m_battles;

    /// <summary>
    /// Raised one at a time toward the battle's EndMinCapacity and pushed into the spawner's count
    /// range.
    /// </summary>
    private int             m_minCapacity;             // spawnManager.enemies_count_range.min = minCapacity
    public float            m_minCapacityRiseTime;
    public float            m_minCapacityLastRiseTimeStamp;
    private int             m_maxCapacity;
    public float            m_maxCapacityRiseTime;
    public float            m_maxCapacityLastRiseTimeStamp;

    private float           m_spawnRate;
    public float            m_spawnRateRiseTime;
    public float            m_spawnRateLastRiseTimeStamp;

    public bool             m_isLost;
    public int              m_battleXp;                 // xp gained during the current battle (used in the game end screen)
    public bool             m_battleIncremented;
    public bool             m_highScore;

    private AISimulation    m_sim;

    /// <summary>
    /// Counts revives in the current battle; StartGame and Start reset it, and it is passed to the
    /// revive dialogue.
    /// </summary>
    private int             m_reviveCounter;
    private readonly float  m_endIdleTime               = FINAL_WAVE_DELAY_DURATION;
    private readonly float  m_startIdleTime             = FINAL_WAVE_DELAY_DURATION;
    /// <summary>
    /// Saved by OnPlayerDied so Revive can resume the state that was interrupted.
    /// </summary>
    private BattleState     m_stateBeforeRevive;

    /// <summary>
    /// Holds the leaderboard rank read in StartGame, before IncrementBattles can overwrite the
    /// history entry.
    /// </summary>
    public int              m_previousRank = -1;

    #region Sounds
    public const string SOUND_ID_DAY_START     = "DAY_START";
    public const string SOUND_ID_DAY_END       = "DAY_END";
    public const string SOUND_ID_GAME_OVER     = "GAME_OVER";
    public const string SOUND_ID_FINAL_WAVE    = "FINAL_WAVE";
    #endregion

    public enum BattleState
    {
        IDLE,
        /// <summary>
        /// READY shares IDLE's value, so a case for IDLE also matches READY, and the following
        /// members number on from it.
        /// </summary>
        READY = IDLE,
        IDLE_BEFORE_START,
        IDLE_BEFORE_END_WIN,
        IDLE_BEFORE_END_LOSE,
        ACTIVE,
        WAITING_FINAL_WAVE,
        FINAL_WAVE_DELAY,
        FINAL_WAVE,
        REVIVE
    }

    /// <summary>
    /// Order matters: settings are copied before LoadBattles, and LoadBattles may change
    /// m_currentBattle before ChangeArena chooses the arena for it. Player input stays off until a
    /// battle starts.
    /// </summary>
    private void Start ()
    {
        if ( m_screen == null )
            m_screen = (ScreenGame) MenuManager.instance.GetScreen( "ScreenGame" );

        ApplyGameSettings();
        LoadBattles( "Battles1" );

        m_player.m_input_active = false;
        ChangeArena();
        m_reviveCounter = 0;
    }

    /// <summary>
    /// battle is 1-based here: history entry battle - 1 is read, and any value above zero reads a
    /// slot. IDLE_BEFORE_START then clamps it to the last index of m_battles.
    /// </summary>
    public void StartGame( int battle )
    {
        m_currentBattle = battle;
        m_battleIncremented = false;
        m_highScore = false;

        if ( battle > 0 )
        {
            m_previousRank = PlayerData.m_battlesHistory[ m_currentBattle - 1 ].facebookRank;
        }

        SetState( BattleState.IDLE_BEFORE_START );

        EventManager.RaiseOnResetTutorialTriggers();
        EventManager.RaiseOnBattleStarted( this );

        m_reviveCounter = 0;
    }

    /// <summary>
    /// IDLE and the still-waiting branch of the lose idle return early, which skips the killstreak
    /// check and the spawner update. Every other state falls through to them.
    /// </summary>
    private void Update ()
    {
        switch ( m_state )
        {
            // nothing was done, just of game at the moment
            case BattleState.IDLE:
                // Nothing runs, the spawner included, until StartGame changes the state.
                return;

            case BattleState.ACTIVE:
                m_totalBattleTimer += Time.deltaTime;
                UpdateStateDay();
                break;

            case BattleState.WAITING_FINAL_WAVE:
                m_totalBattleTimer += Time.deltaTime;
                UpdateStateWaitingFinalWave();
                break;

            case BattleState.FINAL_WAVE_DELAY:
                m_totalBattleTimer += Time.deltaTime;

                // Example: entering the delay at Time.time 100 moves to FINAL_WAVE at 102 or
                // later.
                if ( Time.time >= m_stateTimer + FINAL_WAVE_DELAY_DURATION )
                    SetState( BattleState.FINAL_WAVE );

                break;

            case BattleState.FINAL_WAVE:
                m_totalBattleTimer += Time.deltaTime;
                UpdateStateFinalWave();
                break;

            case BattleState.IDLE_BEFORE_START:
                if ( Time.time >= m_stateTimer + m_startIdleTime )
                    SetState( BattleState.ACTIVE );
                break;

            case BattleState.IDLE_BEFORE_END_WIN:
                // Uses a strict comparison, where the start idle uses >=. WonBattle ends in
                // CleanUp, which sets IDLE, so this block runs once per win.
                if ( Time.time - m_stateTimer > m_endIdleTime )
                {
                    m_isLost = false;

                    // Must run before m_currentBattle++, because it writes the history entry and
                    // rank of the battle just won.
                    IncrementBattles();
                    WonBattle();

                    EventManager.RaiseOnBattleWon( this );

                    if ( GameManager.DEBUG_ENABLED && m_sim == null )
                        m_sim = FindObjectOfType( typeof( AISimulation ) ) as AISimulation;

                    // Incremented after the win events fire, so handlers of those events still see
                    // the finished battle's number.
                    m_currentBattle++;
                }

                break;

            case BattleState.IDLE_BEFORE_END_LOSE:
                // Until the end idle passes, the early return skips the killstreak and spawner
                // updates. LostBattle then ends the battle and sets IDLE.
                if ( Time.time - m_stateTimer > m_endIdleTime )
                {
                    LostBattle();
                }
                else
                {
                    return;
                }
                break;

            case BattleState.REVIVE:
                // Time.timeScale is zero here, so Time.time stands still and no timed streak or
                // state check can fire until the dialogue resolves.
                break;
        }

        // After a streak is reset the timestamp stays put, so while no hit happens this stays true
        // and the check runs each frame with a zero streak.
        if ( Time.time > m_killstreakTimeStamp + m_killstreakTime )
            AccumulateKillStreak();

        m_spawner.Update();

        if ( m_draw_grid && GameManager.DEBUG_ENABLED )
            NavigationGrid.DebugDrawGridState();
    }

    /// <summary>
    /// EventManager's events are static, so each handler is removed again in OnDisable to stop
    /// callbacks into a disabled component.
    /// </summary>
    private void OnEnable()
    {
        EventManager.OnPlayerDied              += OnPlayerDied;
        EventManager.OnEnemyDie                += OnEnemyDie;
        EventManager.OnPlayerTakeDamage        += OnPlayerTakeDamage;
        EventManager.OnEnemyTookDamage         += OnEnemyTookDamage;
        EventManager.OnAddGold                 += OnAddGold;
        EventManager.OnDebugToggleGrid         += HandleDebugToggleGrid; 
        EventManager.OnDebugForceEndDay        += OnDebugForceEndDay;
        EventManager.OnTutorialMessageShown    += OnTutorialMessageShown;
        EventManager.OnTutorialMessageHidden   += OnTutorialMessageHidden;
        EventManager.OnUIMenuShown             += OnUIMenuShown;
        EventManager.OnEnemyPickup             += OnEnemyPickup;
    }

    private void OnDisable()
    {
        EventManager.OnPlayerDied               -= OnPlayerDied;
        EventManager.OnEnemyDie                 -= OnEnemyDie;
        EventManager.OnPlayerTakeDamage         -= OnPlayerTakeDamage;
        EventManager.OnEnemyTookDamage          -= OnEnemyTookDamage;
        EventManager.OnAddGold                  -= OnAddGold;
        EventManager.OnDebugToggleGrid          -= HandleDebugToggleGrid;
        EventManager.OnDebugForceEndDay         -= OnDebugForceEndDay;
        EventManager.OnTutorialMessageShown     -= OnTutorialMessageShown;
        EventManager.OnTutorialMessageHidden    -= OnTutorialMessageHidden;
        EventManager.OnUIMenuShown              -= OnUIMenuShown;
        EventManager.OnEnemyPickup              -= OnEnemyPickup;
    }

    /// <summary>
    /// Records the entry time in m_stateTimer, then runs the one-time entry actions of the new
    /// state. Assigning m_state directly, as Revive and the State property do, skips both.
    /// </summary>
    private void SetState( BattleState state )
    {
        m_state = state;
        m_stateTimer = Time.time;

        switch (m_state)
        {
            case BattleState.IDLE:
                break;
            
            case BattleState.ACTIVE:

                // set the values for the current battle (difficulty, enemies min capcity etc...)
                m_difficultyRiseTime                = GameSettings.m_finalWaveTime / ( m_battles[ m_currentBattle ].MaxDifficulty - m_battles[ m_currentBattle ].MinDifficulty );
                m_difficulty                        = m_battles[ m_currentBattle ].MinDifficulty;
                m_enemiesCurrentSpeed               = m_battles[ m_currentBattle ].MinSpeed;
                // Dividing by ten matches the 0.1 speed steps in UpdateSpeed. Example: 60 seconds
                // from speed 1 to 2 gives one step every 6 seconds, ten steps in all.
                m_enemiesCurrentSpeedRiseTime       = GameSettings.m_finalWaveTime / ( m_battles[ m_currentBattle ].MaxSpeed - m_battles[ m_currentBattle ].MinSpeed ) / 10;

                m_minCapacity                       = m_battles[ m_currentBattle ].StartMinCapacity;
                // Example: 60 seconds to grow min capacity from 2 to 5 gives one increment every
                // 20 seconds. The max capacity and spawn rate use the same pattern.
                m_minCapacityRiseTime               = GameSettings.m_finalWaveTime / ( m_battles[ m_currentBattle ].EndMinCapacity - m_battles[ m_currentBattle ].StartMinCapacity );
                m_maxCapacity                       = m_battles[ m_currentBattle ].StartMaxCapacity;
                m_maxCapacityRiseTime               = GameSettings.m_finalWaveTime / ( m_battles[ m_currentBattle ].EndMaxCapacity - m_battles[ m_currentBattle ].StartMaxCapacity );
                m_spawnRate                         = m_battles[ m_currentBattle ].StartSpawnRate;
                m_spawnRateRiseTime                 = GameSettings.m_finalWaveTime / ( m_battles[ m_currentBattle ].EndSpawnRate - m_battles[ m_currentBattle ].StartSpawnRate );

                // Restarts the clock that UpdateStateDay compares against
                // GameSettings.m_finalWaveTime.
                m_totalBattleTimer          = 0.0f;

                // configure the spawinig manager for the current battle

                m_spawner.SetDifficulty     ( m_difficulty, m_spawnRate, m_battles[ m_currentBattle ].StartMinCapacity, m_battles[ m_currentBattle ].StartMaxCapacity, m_enemiesCurrentSpeed );
                m_spawner.EnableSpawning    ();

                // music
                GameManager.instance.m_music.Play(MusicManager.Track.GAME);
                
                EventManager.RaiseOnLevelDayStart( this );

                break;
            
            case BattleState.IDLE_BEFORE_START:

                SetStateIdleBeforeStart();
                break;

            case BattleState.IDLE_BEFORE_END_WIN:
                m_player.m_input_active = false;
                GameManager.instance.m_music.Stop();
                SoundManager.PlaySound( audio, SOUND_ID_DAY_END, false, false, 0.0f );
                m_screen.ShowIdleBeforeEnd ( true );
                break;

            case BattleState.WAITING_FINAL_WAVE:
                // The spawner is told to hold off the final wave. UpdateStateWaitingFinalWave
                // waits until no enemies or queued waves remain.
                m_spawner.DelayBeforeFinalWave();
                break;

            case BattleState.FINAL_WAVE_DELAY:
                // Shows the final wave notice and plays its sound; Update moves on to FINAL_WAVE
                // after FINAL_WAVE_DELAY_DURATION.
                m_screen.ShowOsf( "FinalWaveOsf" );

                SoundManager.StopSound( audio );
                SoundManager.PlaySound( audio, SOUND_ID_FINAL_WAVE, false, false, 0.0f );
                break;
            
            case BattleState.FINAL_WAVE:
                // Only entering this state spawns the wave, so reentering it would spawn another.
                m_spawner.SpawnFinalWave( m_battles[ m_currentBattle ].FinalWave );
                EventManager.RaiseOnFinalWave( m_currentBattle );
                break;

            case BattleState.IDLE_BEFORE_END_LOSE:
                m_player.m_input_active = false;
                GameManager.instance.m_music.Stop();
                SoundManager.StopSound( audio );
                SoundManager.PlaySound( audio, SOUND_ID_GAME_OVER, false, false, 0.0f );
                m_screen.ShowIdleBeforeEnd ( false );
                break;

            case BattleState.REVIVE:
                m_screen.ShowReviveDialogue( m_reviveCounter );
                // Freezes the game until Revive or AbortRevive sets the time scale back to 1.
                Time.timeScale = 0.0f;

                break;
        }
    }

    private void SetStateIdleBeforeStart()
    {
        // Timer set again here; SetState has already set it to the same Time.time.
        m_stateTimer = Time.time;

        // Clamps the battle to the last loaded entry so indexing m_battles[m_currentBattle] stays
        // in range.
        if ( m_currentBattle >= m_battles.Count )
            m_currentBattle = m_battles.Count - 1;

        m_tutorial                  = false;
        m_totalGoldGain             = 0;             
        m_score                     = 0;
        m_isLost                    = false;  
        m_battleXp                  = 0;
        m_killCount                 = 0;
        m_killstreakMax             = 0;
        m_battleScore               = 0;
        m_battleKillStreakMax       = 0;
        m_battleKillCount           = 0;
        m_dayGoldGain               = 0;

        m_player.UpdatePlayer();
        
        m_dayDamageTaken            = 0;
        
        // Clears any streak left from an earlier battle so it cannot pay out in this one.
        ResetKillStreak();

        m_player.m_input_active = true;

        // play the intro music
        GameManager.instance.m_music.Stop();
        SoundManager.PlaySound( audio, SOUND_ID_DAY_START, false, false, 0.0f );
        
        m_player.m_weapon_ballista.HookProjectile( true );

        // reset the touch handlers
        m_input.Reset();

        m_player.m_weapon_lightning.StopFire();
    }

    /// <summary>
    /// Runs once per ACTIVE frame. The five ramps work on their own timers, and the state changes
    /// only after the full ramp time has passed on m_totalBattleTimer.
    /// </summary>
    private void UpdateStateDay()
    {
        UpdateDifficulty        ();
        UpdateMinCapacity       ();
        UpdateMaxCapacity       ();
        UpdateSpawnRate         ();
        UpdateSpeed             ();

        if ( m_totalBattleTimer >= GameSettings.m_finalWaveTime )
            SetState( BattleState.WAITING_FINAL_WAVE );
    }

    private void UpdateDifficulty()
    {
        // RaiseOnDifficultyChange fires whenever the timer has expired, even when the difficulty
        // is already at MaxDifficulty. Because the timestamp then stays old, it fires every frame
        // from then on.
        if ( Time.time > m_difficultyLastRiseTimeStamp + m_difficultyRiseTime )
        {
            if ( m_difficulty + 1 <= m_battles[ m_currentBattle ].MaxDifficulty )
            {
                m_difficulty ++;
                m_spawner.RaiseDifficulty( m_difficulty );
                m_difficultyLastRiseTimeStamp = Time.time;
            }


            EventManager.RaiseOnDifficultyChange();
        }
    }

    private void UpdateMinCapacity()
    {
        // The + 1 <= End check stops increments exactly at EndMinCapacity. When End is not above
        // the start value, no increment ever happens.
        if ( Time.time > m_minCapacityLastRiseTimeStamp + m_minCapacityRiseTime && m_minCapacity + 1 <= m_battles[ m_currentBattle ].EndMinCapacity )
        {
            m_minCapacity ++;
            m_spawner.m_enemies_count_range.min = m_minCapacity;

            m_minCapacityLastRiseTimeStamp = Time.time;
        }
    }

    private void UpdateMaxCapacity()
    {
        if ( Time.time > m_maxCapacityLastRiseTimeStamp + m_maxCapacityRiseTime && m_maxCapacity + 1 <= m_battles[ m_currentBattle ].EndMaxCapacity )
        {
            m_maxCapacity ++;
            m_spawner.m_enemies_count_range.max = m_maxCapacity;

            m_maxCapacityLastRiseTimeStamp = Time.time;
        }
    }

    private void UpdateSpeed()
    {
        // The check allows one more step at MaxSpeed; the clamp keeps the value at MaxSpeed.
        // Example: with a max of 2.0, speed 1.95 becomes 2.05 and is clamped to 2.0.
        if ( Time.time > m_enemiesCurrentSpeedLastRiseTimeStamp + m_enemiesCurrentSpeedRiseTime && m_enemiesCurrentSpeed <= m_battles[ m_currentBattle ].MaxSpeed )
        {
            m_enemiesCurrentSpeed += 0.1f;
            m_enemiesCurrentSpeed = Mathf.Clamp( m_enemiesCurrentSpeed, 0.0f, m_battles[ m_currentBattle ].MaxSpeed );
            m_spawner.m_enemiesSpeed = m_enemiesCurrentSpeed;

            m_enemiesCurrentSpeedLastRiseTimeStamp = Time.time;
        }
    }

    private void UpdateSpawnRate()
    {
        if ( Time.time > m_spawnRateLastRiseTimeStamp + m_spawnRateRiseTime && m_spawnRate + 1 <= m_battles[ m_currentBattle ].EndSpawnRate )
        {
            // Rises by whole units, so a fractional gap below EndSpawnRate is never closed.
            m_spawnRate ++;
            m_spawner.m_wave_spawnrate = m_spawnRate;

            m_spawnRateLastRiseTimeStamp = Time.time;
        }
    }

    private void UpdateStateWaitingFinalWave()
    {
        // Adds a second deltaTime to the one Update already adds for this state.
        m_totalBattleTimer += Time.deltaTime;

        // we wait for the final wave to be spawned
        if ( m_spawner.m_enemies.Count == 0 && m_spawner.m_enqueued_waves.Count == 0 )
            SetState( BattleState.FINAL_WAVE_DELAY );
    }

    private void UpdateStateFinalWave()
    {
        // Both the live enemy list and the queued waves must be empty, so enemies still waiting to
        // spawn hold back the win.
        if ( m_spawner.m_enemies.Count == 0 && m_spawner.m_enqueued_waves.Count == 0 )
        {
            SetState( BattleState.IDLE_BEFORE_END_WIN );
        }
    }

    /// <summary>
    /// Advances the unlocked battle only when the battle just won is the furthest reached and below
    /// BATTLES_SIZE. Replaying an earlier battle only updates its history entry.
    /// </summary>
    private void IncrementBattles()
    {
        if ( m_currentBattle < PlayerData.BATTLES_SIZE && m_currentBattle >= PlayerData.m_currentBattle )
        {
            PlayerData.m_currentBattle ++;
            m_battleIncremented = true;
            EventManager.RaiseOnBattleUnlocked( PlayerData.m_currentSession );
        }

        PlayerData.m_battlesHistory[ m_currentBattle - 1 ].unlocked = true;

        // m_highScore is set only on a strict improvement; a tie keeps the old best and no flag.
        if ( m_battleScore > PlayerData.m_battlesHistory[ m_currentBattle - 1 ].bestScore )
        {
            PlayerData.m_battlesHistory[ m_currentBattle - 1 ].bestScore = m_battleScore;
            m_highScore = true;
        }
        
        // Any exception from the leaderboard calls stores -1 as the rank instead of failing the
        // win.
        try
        {
            if ( GameManager.instance.m_facebook.IsLoggedIn () )
            {
                if ( GameManager.DEBUG_ENABLED )
                    Debug.Log( String.Format( "BattleManager :: Saving player rank :: Battle = {0} :: Rank = {1}", m_currentBattle, GameManager.instance.m_facebook.GetPlayerRank( m_currentBattle ) ) );

                PlayerData.m_battlesHistory[ m_currentBattle - 1 ].facebookRank = GameManager.instance.m_facebook.GetPlayerRank( m_currentBattle );
            }
        }
        catch ( Exception )
        {
            PlayerData.m_battlesHistory[ m_currentBattle - 1 ].facebookRank = -1;
        }
    }

    // score data and experience has to be set after this call
    private void EndBattle()
    {
        // The state becomes IDLE first, so Update does nothing more for this battle.
        SetState( BattleState.IDLE );

        // stats
        PlayerData.m_totalBattles ++;

        // Pays out a streak still open at the end, which the timed check in Update would otherwise
        // never close.
        AccumulateKillStreak();

        // reload the ballista
        m_player.m_weapon_ballista.ImmidiateReload();

        EventManager.RaiseOnBattleOver( this );
    }

    /// <summary>
    /// Each kill adds to the streak. From the second kill on, the gain grows by
    /// m_killstreakBaseGain and the window shrinks by m_killstreakDimnish. Example: base time 2 and
    /// diminish 0.1 give a 1.7 second window after four kills.
    /// </summary>
    private void AddKillStreak( int score_value)
    {
        m_killstreak ++;
        m_killstreakValue += score_value;

        // the first kill of the streak doesn't appear
        if ( m_killstreak > 1 )
        {
            m_killstreakGain += m_killstreakBaseGain;
            m_killstreakTime -= m_killstreakDimnish;
        }

        m_killstreakTimeStamp = Time.time;
    }

    private void AccumulateKillStreak()
    {
        int gold = 0;

        // increment total gold
        if ( m_killstreak >= m_showKillStreakMin )
        {
            // Example: a streak of 6 with a scavenge modifier of 0.2 gives (0.2 + 1) * 5 * 6 = 36
            // gold.
            gold = (int)( ( PropertiesManager.m_permanent.GetProperty( "scavenge" ).GetModifier( PlayerData.m_scavengeLevel ) + 1.0f ) * GOLD_KILLSTREAK * m_killstreak );
            // The coin doubler doubles only the currency added; the day and total gains record the
            // undoubled amount.
            PlayerData.m_currencyGold += PlayerData.m_coinDoublerEnabled ? gold * 2 : gold;
            m_dayGoldGain += gold;
            m_totalGoldGain += gold;
        }

        // check for max killstreak
        if ( m_killstreak > m_battleKillStreakMax )
            m_battleKillStreakMax = m_killstreak;

        if ( m_killstreak > m_killstreakMax )
            m_killstreakMax = m_killstreak;

        // Raised even for streaks below the minimum, with gold 0.
        EventManager.RaiseOnLevelManagerKillstreak( m_killstreak, gold );

        ResetKillStreak();
    }

    private void ResetKillStreak()
    {
        m_killstreak        = 0;
        m_killstreakValue   = 0;
        m_killstreakGain    = 1;
        m_killstreakTime    = m_killstreakBaseTime;
    }

    /// <summary>
    /// Same selection as ChangeArena(int), using m_currentBattle; only the chosen arena model is
    /// left active.
    /// </summary>
    private void ChangeArena()
    {
        m_currentArena = 0;
        for ( int i = 0; i < ARENA_DURATIONS.Count; ++i )
        {
            if ( m_currentBattle - 1 >= ARENA_DURATIONS[ i ] )
                m_currentArena = i;

            // Repeats the last-element test of the condition above, so it selects the same arena.
            if ( i == ARENA_DURATIONS.Count - 1 && m_currentBattle - 1 >= ARENA_DURATIONS[ ARENA_DURATIONS.Count - 1 ] )
                m_currentArena = i;
        }

        for ( int i = 0; i < m_arenaModels.Length; ++i )
            m_arenaModels[ i ].SetActiveRecursively( i == m_currentArena );
    }

    /// <summary>
    /// Lets callers preview the arena of any battle without changing m_currentBattle.
    /// </summary>
    public void ChangeArena( int battle )
    {
        m_currentArena = 0;
        for ( int i = 0; i < ARENA_DURATIONS.Count; ++i )
        {
            if ( battle - 1 >= ARENA_DURATIONS[ i ] )
                m_currentArena = i;

            if ( i == ARENA_DURATIONS.Count - 1 && battle - 1 >= ARENA_DURATIONS[ ARENA_DURATIONS.Count - 1 ] )
                m_currentArena = i;
        }

        for ( int i = 0; i < m_arenaModels.Length; ++i )
            m_arenaModels[ i ].SetActiveRecursively( i == m_currentArena );
    }

    /// <summary>
    /// Each enemy's grid cells are freed before the list is cleared, so the navigation grid holds
    /// no cells for removed enemies.
    /// </summary>
    private void CleanUp()
    {
        SetState( BattleState.IDLE );

        // return to the initial state
        m_player.m_input_active = false;
        m_player.ResetPlayer();

        // clean up enemies
        foreach ( EnemyEntity e in m_spawner.m_enemies )
        {
            NavigationGrid.FreeGrid( e.m_position, e.m_size );
            e.SetInactive();
        }

        NavigationGrid.RemoveLocators();

        m_spawner.m_enemies.Clear();
        m_spawner.DisableSpawning();
        ResourcePool.ClearInactive();
    }

    /// <summary>
    /// Loads permanent upgrades before any gold is computed, because kill and pickup rewards read
    /// their modifiers.
    /// </summary>
    private void LoadBattles( string battleId )
    {
        PlayerData.ResetTemporary();

        m_battles = new List<BattleProperties>();

        // The configured start battle applies only while the player is still at battle 1, so saved
        // progress is not reset.
        if ( GameSettings.m_startBattle != 1 && PlayerData.m_currentBattle == 1 )
        {
            PlayerData.m_currentBattle = GameSettings.m_startBattle;
            m_currentBattle = PlayerData.m_currentBattle;
        }

        XDocument doc = new XDocument();

        PropertiesManager.LoadPermanentUpgradesProperties( "Player/Player" );

        // load da battles!
        doc = FileManager.m_instance.GetFile( "Battles/" + battleId );
        XElement element;
        IEnumerable<XElement> elements = XMLHelper.GetElements( "battles/battle", doc );
        foreach ( XElement item in elements )
        {
            BattleProperties b = new BattleProperties( item );
            m_battles.Add( b );
        }

        // load the arena configuration data
        element = XMLHelper.GetElement( "battles/arena", doc );
        NavigationGrid.FromXML( element );

        // load the spawn information
        element = XMLHelper.GetElement( "battles", doc );

        m_spawner = new SpawnManager();
        m_spawner.FromXML( element );

        // load the player status
        doc = FileManager.m_instance.GetFile( "Player/Player" );
        element = XMLHelper.GetElement( "player", doc );
        
        if ( m_player == null )
        {
            // Player and input components are added only once, so calling this again keeps the
            // existing ones.
            m_player = gameObject.AddComponent< PlayerManager >();
            m_player.FromXML( element );
        }

        if ( m_input == null )
        {
            m_input = gameObject.AddComponent< InputManager >();
            Instantiate( ResourceManager.GetResource( "Gestures/GestureInitializer" ) );
        }

        EventManager.RaiseOnLevelLoaded( this );
    }

    private void ApplyGameSettings()
    {
        m_killstreakBaseTime        = GameSettings.m_killstreak_time;
        m_killstreakBaseGain        = GameSettings.m_killstreak_gain;
        m_killstreakDimnish         = GameSettings.m_killstreak_diminish;
        m_showKillStreakMin         = GameSettings.m_showKillStreakMin;
    }

    public void OnUIMenuShown( MenuScreen screen )
    {
        // Reselects the arena using m_currentBattle, which a win has already advanced, then
        // restarts that model's animation. Any exception is swallowed and logged only in debug
        // builds.
        if ( screen.name == "ScreenGameOver" )
        {
            ChangeArena();
            try
            {
                m_arenaModels[ m_currentArena ].animation.Stop();
                m_arenaModels[ m_currentArena ].animation.Play();
            }
            // When is the end day screen show there is no arena modules active, catch this exception for when this functionality is needed.
            catch ( Exception e ) 
            {
                if ( GameManager.DEBUG_ENABLED )
                    Debug.Log( e );
            }
        }
    }

    /// <summary>
    /// Ends a tutorial battle through the normal win path, after the end idle.
    /// </summary>
    public void OnTutorialDayEnd()
    {
        SetState( BattleState.IDLE_BEFORE_END_WIN );
    }

    /// <summary>
    /// Costs a life like a loss, but adds nothing to the total score.
    /// </summary>
    public void AbortBattle()
    {
        PlayerData.m_currentLives --;
        m_isLost = true;
        EndBattle();
        CleanUp();
    }

    /// <summary>
    /// Restores normal time before the lose idle; otherwise its timer could never run out.
    /// </summary>
    public void AbortRevive()
    {
        Time.timeScale = 1.0f;
        SetState( BattleState.IDLE_BEFORE_END_LOSE );
    }

    /// <summary>
    /// Assigns the saved state directly, so the state timer and entry actions are not repeated and
    /// the interrupted phase resumes where it was. Raising OnKillAllEnemies then clears the field.
    /// </summary>
    public void Revive()
    {
        m_reviveCounter ++;
        m_player.m_player_wall.RestoreHealth();
        m_isLost = false;
        Time.timeScale = 1.0f;
        m_player.m_input_active = true;
        m_state = m_stateBeforeRevive;

        EventManager.RaiseOnKillAllEnemies();
    }

    /// <summary>
    /// Score still counts toward the lifetime total on a loss.
    /// </summary>
    public void LostBattle()
    {
        PlayerData.m_currentLives --;

        PlayerData.m_totalScore += m_score;

        EndBattle();
        CleanUp();
    }

    public void WonBattle()
    {
        PlayerData.m_totalScore += m_score;
        EndBattle();
        CleanUp();
    }

    private void OnPlayerTakeDamage( int damage )
    {
        m_dayDamageTaken += damage;
    }

    /// <summary>
    /// Every hit refreshes the streak timer. A hit counts as a kill only when hit points reach zero
    /// from any damage type but REACH_WALL, so enemies that reach the wall give no reward.
    /// </summary>
    private void OnEnemyTookDamage ( EnemyEntity e )
    {
        // when an enemy takes damage but doesn't die, the battle manager must wait the killstreak time before starting accumulating it's value
        m_killstreakTimeStamp = Time.time;

        if ( e.m_hitpoints <= 0 && e.m_last_damage_type != DamageType.REACH_WALL )
        {
            AddKillStreak( e.m_score );

            // xp
            m_battleXp += e.m_xp;

            // gold
            int gold = (int)( ( PropertiesManager.m_permanent.GetProperty( "scavenge" ).GetModifier( PlayerData.m_scavengeLevel ) + 1.0f ) * e.m_gold );
            gold = Mathf.FloorToInt( gold * ScoreManager.GetGoldMultiplierForBattle( m_currentBattle - 1 ) );
            PlayerData.m_currencyGold += PlayerData.m_coinDoublerEnabled ? gold * 2 : gold;
            m_dayGoldGain += gold;
            m_totalGoldGain += gold;

            // increment score
            m_score += e.m_score;

            m_battleScore += e.m_score;

            // increment kill count
            m_killCount ++;
            m_battleKillCount ++;
        }
    }

    private void OnEnemyDie( EnemyEntity e )
    {

    }

    private void OnPlayerDied()
    {
        m_player.m_input_active = false;
        m_isLost = true;

        // With revive enabled the current state is saved so Revive can resume it; otherwise the
        // lose idle starts at once.
        if ( GameSettings.m_reviveEnabled )
        {
            m_stateBeforeRevive = m_state;
            SetState( BattleState.REVIVE );
        }
        else
        {
            SetState( BattleState.IDLE_BEFORE_END_LOSE );
        }
    }

    private void OnAddGold( int gold )
    {
        // Only the end-screen tally grows here; currency is not changed.
        m_dayGoldGain += gold;
    }

    private void OnTutorialMessageShown( TutorialMessage t )
    {
        // Only pausing messages change the time scale, which may be any value they carry, not just
        // zero.
        if ( t.m_pauseGame )
            Time.timeScale = t.m_pauseTimeScale;

        m_tutorial = true;

        if ( t.HasButton() )
            m_player.m_input_active = false;
    }

    private void OnTutorialMessageHidden( TutorialMessage t )
    {
        // Any slowed or paused time is restored to 1, and input is re-enabled whether or not the
        // message disabled it.
        if ( Time.timeScale < 1.0f )
            Time.timeScale = 1.0f;

        m_tutorial = false;

        m_player.m_input_active = true;
    }

    private void OnEnemyPickup( string pickup )
    {
        // Only the "gold" pickup is handled; its amount comes from the pickup_gold upgrade level
        // and is not added to the day's gold tally.
        if ( pickup == "gold" )
        {
            int gold = (int)PropertiesManager.m_permanent.GetProperty( "pickup_gold" ).GetModifier( PlayerData.m_pickupGoldLevel );
            PlayerData.m_currencyGold += PlayerData.m_coinDoublerEnabled ? gold * 2 : gold;
        }
    }

    public BattleState State
    {
        get { return m_state; }
        // The setter assigns the state without SetState, so no entry actions run and m_stateTimer
        // keeps its old value.
        set { m_state = value; }
    }

    private void HandleDebugToggleGrid( bool state )
    {
        // Makes every debug locator renderer in the grid visible or hidden to match the flag;
        // Update draws the grid only when debug is also enabled.
        m_draw_grid = state;

        if ( state == true )
        {
            for ( int x = 0; x < NavigationGrid.m_grid_size.x; ++x )
            {
                for ( int y = 0; y < NavigationGrid.m_grid_size.y; ++y )
                {
                    NavigationGrid.m_debug_locator_renderers[ x, y ].enabled = true;
                }
            }
        }
        else
        {
            for ( int x = 0; x < NavigationGrid.m_grid_size.x; ++x )
            {
                for ( int y = 0; y < NavigationGrid.m_grid_size.y; ++y )
                {
                    NavigationGrid.m_debug_locator_renderers[ x, y ].enabled = false;
                }
            }
        }
    }

    private void OnDebugForceEndDay()
    {
        // Spawning stops, then the normal win idle and reward path follows as if the final wave
        // were cleared.
        m_spawner.DisableSpawning();
        SetState( BattleState.IDLE_BEFORE_END_WIN );
    }
}
