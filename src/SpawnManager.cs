using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Spawns the waves of a battle. BattleManager builds it from the battles file, sets its difficulty,
/// enemy count range, wave rate and enemy speed as the battle goes on, and calls Update every frame.
/// Every 1 / rate of a wave (m_wave_spawnrate_factor / m_wave_spawnrate seconds, at least
/// m_wave_spawnrate_minimum), or at once while the field holds fewer than the range's minimum, it
/// picks a wave whose difficulty ranges hold the current difficulty: a mandatory one first, else one
/// at random weighted by probability. A wave marked once comes once per player, one not persistent
/// once per battle; an exclusive wave holds back every other until its enemies are gone. A wave too
/// big for the room left under its enemy cap and the range's maximum (unless it ignores the battle
/// cap) spawns anyway, waits for room (holding back the others), spawns in part or is skipped, as
/// its onenemycap says; one needing clear rows waits for them. Enemies come on free cells of the
/// back row (or under the wave's UFO once it opens), each after its delay.
/// </summary>
public class SpawnManager
{
	/// <summary>
	/// A wave on its way: the enemies still to come (latest first), those out and alive, its UFO.
	/// </summary>
	public class SpawningWave
	{
		public string m_path;
		public WaveProperties m_wave;
		public List<EnemyInstanceProperties> m_pending;
		public List<EnemyEntity> m_enemies = new List<EnemyEntity>();
		public float m_startTime;
		public bool m_waiting;
		public UFOEntity m_ufo;
	}

	/// <summary>
	/// The enemies alive on the field.
	/// </summary>
	public List<EnemyEntity> m_enemies = new List<EnemyEntity>();

	/// <summary>
	/// Waves queued or still spawning, or whose enemies are still on the field.
	/// </summary>
	public List<SpawningWave> m_enqueued_waves = new List<SpawningWave>();

	/// <summary>
	/// How many enemies the field should hold.
	/// </summary>
	public RangeInt m_enemies_count_range;
	public float m_enemies_count_factor;

	/// <summary>
	/// Waves per m_wave_spawnrate_factor seconds.
	/// </summary>
	public float m_wave_spawnrate;
	public float m_wave_spawnrate_factor;
	public float m_wave_spawnrate_minimum;

	/// <summary>
	/// Speed factor of the enemies spawned.
	/// </summary>
	public float m_enemiesSpeed;

	/// <summary>
	/// True while an exclusive wave runs.
	/// </summary>
	public bool m_exclusive_lock;

	private List<string> m_wavePaths = new List<string>();
	private List<string> m_battleWaves = new List<string>();
	private int m_difficulty;
	private bool m_spawning;
	private float m_nextWaveTime;

	public SpawnManager()
	{
		EventManager.OnKillAllEnemies += OnKillAllEnemies;
		EventManager.OnDebugToggleSpawn += OnDebugToggleSpawn;
		EventManager.OnDebugSpawnWave += OnDebugSpawnWave;
		EventManager.OnDebugDifficultyChange += RaiseDifficulty;
	}

	/// <summary>
	/// Reads the waves and spawn settings from the &lt;battles&gt; element of the battles file:
	/// &lt;spawner spawnrate_factor="60" spawnrate_minimum="3" count_factor="1"/&gt; and
	/// &lt;waves&gt;&lt;wave&gt;Waves/battle1/legionaries&lt;/wave&gt;...&lt;/waves&gt;, each wave the
	/// resource path of its file. The waves, their enemies and models are loaded here.
	/// </summary>
	public void FromXML(XElement battles)
	{
		XElement spawner = XMLHelper.GetElement("spawner", battles);
		m_wave_spawnrate_factor = XMLHelper.GetAttributeFloat(spawner, "spawnrate_factor", 60f);
		m_wave_spawnrate_minimum = XMLHelper.GetAttributeFloat(spawner, "spawnrate_minimum", 1f);
		m_enemies_count_factor = XMLHelper.GetAttributeFloat(spawner, "count_factor", 1f);

		foreach (XElement wave in XMLHelper.GetElements("waves/wave", battles))
		{
			PropertiesManager.LoadWaveProperties(wave.Value);
			m_wavePaths.Add(wave.Value);
			foreach (EnemyInstanceProperties enemy in PropertiesManager.GetWaveProperties(wave.Value).m_enemies)
			{
				ResourcePool.AddToPool(PropertiesManager.GetEnemyProperties(enemy.m_enemyID).m_prefab);
			}
		}
		PropertiesManager.ApplyLuckToWaves();
	}

	public void SetDifficulty(int difficulty, float spawnRate, int minCapacity, int maxCapacity, float speed)
	{
		m_difficulty = difficulty;
		m_wave_spawnrate = spawnRate;
		m_enemies_count_range = new RangeInt(minCapacity, maxCapacity);
		m_enemiesSpeed = speed;
	}

	public void RaiseDifficulty(int difficulty)
	{
		m_difficulty = difficulty;
	}

	/// <summary>
	/// Starts the waves of a new battle.
	/// </summary>
	public void EnableSpawning()
	{
		m_spawning = true;
		m_exclusive_lock = false;
		m_battleWaves.Clear();
		m_nextWaveTime = Time.time;
	}

	/// <summary>
	/// Stops the waves and drops those on their way.
	/// </summary>
	public void DisableSpawning()
	{
		m_spawning = false;
		foreach (SpawningWave wave in m_enqueued_waves)
		{
			if (wave.m_ufo != null && wave.m_ufo.m_is_alive)
			{
				wave.m_ufo.SetInactive();
			}
		}
		m_enqueued_waves.Clear();
		m_exclusive_lock = false;
	}

	/// <summary>
	/// Stops spawning ahead of the final wave: no more waves, no more enemies from those on their
	/// way.
	/// </summary>
	public void DelayBeforeFinalWave()
	{
		m_spawning = false;
		foreach (SpawningWave wave in m_enqueued_waves)
		{
			wave.m_pending.Clear();
			wave.m_waiting = false;
		}
	}

	/// <summary>
	/// Spawns the wave with this resource path.
	/// </summary>
	public void SpawnFinalWave(string wave)
	{
		OnDebugSpawnWave(wave);
	}

	/// <summary>
	/// Spawns the battle's wave whose &lt;id&gt; is id (the id OnWaveStarted and OnWaveEnded carry).
	/// </summary>
	public void SpawnWaveByID(string id)
	{
		foreach (string path in m_wavePaths)
		{
			if (PropertiesManager.GetWaveProperties(path).m_waveId.ToString() == id)
			{
				StartWave(path, false);
			}
		}
	}

	public void Update()
	{
		m_enemies.RemoveAll(enemy => !enemy.m_is_alive);

		if (GameManager.DEBUG_ENABLED)
		{
			EventManager.RaiseOnDebugSpawnerStateLogClear();
		}
		foreach (SpawningWave wave in m_enqueued_waves.ToArray())
		{
			UpdateWave(wave);
		}

		if (m_spawning && !m_exclusive_lock && !m_enqueued_waves.Exists(wave => wave.m_waiting) && (Time.time >= m_nextWaveTime || m_enemies.Count < m_enemies_count_range.min * m_enemies_count_factor))
		{
			string path = ChooseWave();
			if (path != null && StartWave(path, true))
			{
				m_nextWaveTime = Time.time + Mathf.Max(m_wave_spawnrate_minimum, m_wave_spawnrate_factor / m_wave_spawnrate);
			}
		}
	}

	/// <summary>
	/// A mandatory wave for the current difficulty first, else one at random weighted by
	/// probability; null when none may come.
	/// </summary>
	private string ChooseWave()
	{
		List<string> candidates = new List<string>();
		float total = 0f;
		foreach (string path in m_wavePaths)
		{
			WaveProperties wave = PropertiesManager.GetWaveProperties(path);
			if (!IsForDifficulty(wave) || (wave.m_isOnce && PlayerData.AlreadySpawned(wave.m_waveId)) || (!wave.m_is_persistent && m_battleWaves.Contains(path)))
			{
				continue;
			}
			if (wave.m_is_mandatory)
			{
				return path;
			}
			candidates.Add(path);
			total += wave.m_probability;
		}

		float pick = Random.value * total;
		foreach (string path in candidates)
		{
			pick -= PropertiesManager.GetWaveProperties(path).m_probability;
			if (pick <= 0f)
			{
				return path;
			}
		}
		return null;
	}

	private bool IsForDifficulty(WaveProperties wave)
	{
		foreach (RangeInt range in wave.m_difficulty)
		{
			if (m_difficulty >= range.min && m_difficulty <= range.max)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// How many more enemies the wave may bring onto the field now, besides those on it and those
	/// still to come from the waves on their way.
	/// </summary>
	private int Room(WaveProperties wave)
	{
		int count = m_enemies.Count;
		foreach (SpawningWave spawning in m_enqueued_waves)
		{
			count += spawning.m_waiting ? 0 : spawning.m_pending.Count;
		}
		int room = wave.m_enemy_cap - count;
		if (!wave.m_ignoreBattleCap)
		{
			room = Mathf.Min(room, (int)(m_enemies_count_range.max * m_enemies_count_factor) - count);
		}
		return room;
	}

	/// <summary>
	/// Puts the wave on its way; with the caps checked, it may wait, come in part or not at all.
	/// Returns whether it is on its way.
	/// </summary>
	private bool StartWave(string path, bool checkCaps)
	{
		WaveProperties wave = PropertiesManager.GetWaveProperties(path);
		SpawningWave spawning = new SpawningWave();
		spawning.m_path = path;
		spawning.m_wave = wave;
		spawning.m_pending = new List<EnemyInstanceProperties>(wave.m_enemies);

		if (checkCaps)
		{
			if (!NavigationGrid.AreRowsClear(wave.m_required_clear_rows))
			{
				return false;
			}
			int room = Room(wave);
			if (spawning.m_pending.Count > room)
			{
				switch (wave.m_on_enemy_cap)
				{
					case ON_WAVE_ENEMY_CAP.WAIT:
						spawning.m_waiting = true;
						break;
					case ON_WAVE_ENEMY_CAP.PARTIAL:
						if (room <= 0)
						{
							return false;
						}
						spawning.m_pending.RemoveRange(0, spawning.m_pending.Count - room);
						break;
					case ON_WAVE_ENEMY_CAP.SKIP:
						return false;
				}
			}
			m_battleWaves.Add(path);
			if (wave.m_isOnce)
			{
				PlayerData.AddOnceShownWave(wave.m_waveId);
			}
			if (wave.m_exclusive)
			{
				m_exclusive_lock = true;
			}
		}

		m_enqueued_waves.Add(spawning);
		if (!spawning.m_waiting)
		{
			Begin(spawning);
		}
		return true;
	}

	private void Begin(SpawningWave spawning)
	{
		spawning.m_waiting = false;
		spawning.m_startTime = Time.time;
		if (spawning.m_wave.m_ufo_enabled)
		{
			spawning.m_ufo = ResourcePool.GetResource(spawning.m_wave.m_ufo_model) as UFOEntity;
			spawning.m_ufo.Fly(spawning.m_wave.m_ufo_behaviour);
		}
		EventManager.RaiseOnWaveStarted(spawning.m_wave.m_waveId.ToString());
		EventManager.RaiseOnDebugSpawnerLog("Wave " + spawning.m_path);
	}

	/// <summary>
	/// Spawns the wave's enemies that are due and ends the wave once they are all gone.
	/// </summary>
	private void UpdateWave(SpawningWave spawning)
	{
		spawning.m_enemies.RemoveAll(enemy => !enemy.m_is_alive);
		if (GameManager.DEBUG_ENABLED)
		{
			EventManager.RaiseOnDebugSpawnerStateLog(spawning.m_path + " " + spawning.m_pending.Count + " to come, " + spawning.m_enemies.Count + " alive");
		}

		if (spawning.m_waiting)
		{
			if (spawning.m_pending.Count > Room(spawning.m_wave))
			{
				return;
			}
			Begin(spawning);
		}

		while (spawning.m_pending.Count > 0)
		{
			EnemyInstanceProperties instance = spawning.m_pending[spawning.m_pending.Count - 1];
			if (spawning.m_ufo != null ? !spawning.m_ufo.Drops(instance.m_spawn_delay) : Time.time < spawning.m_startTime + instance.m_spawn_delay)
			{
				break;
			}
			EnemyProperties properties = PropertiesManager.GetEnemyProperties(instance.m_enemyID);
			Grid2 position = spawning.m_ufo != null ? spawning.m_ufo.m_position : new Grid2(Random.Range(0, NavigationGrid.m_grid_size.x - properties.m_size.x + 1), 0);
			if (!NavigationGrid.GetNearestFree(ref position, properties.m_size))
			{
				break;
			}
			NavigationGrid.OccupyGrid(position, properties.m_size);
			EnemyEntity enemy = ResourcePool.GetResource(properties.m_prefab) as EnemyEntity;
			enemy.Initialize(properties, position, m_enemiesSpeed);
			spawning.m_pending.RemoveAt(spawning.m_pending.Count - 1);
			spawning.m_enemies.Add(enemy);
			m_enemies.Add(enemy);
			EventManager.RaiseOnEnemySpawn(enemy);
		}

		if (spawning.m_pending.Count == 0 && spawning.m_enemies.Count == 0 && (spawning.m_ufo == null || !spawning.m_ufo.m_is_alive))
		{
			m_enqueued_waves.Remove(spawning);
			if (spawning.m_wave.m_exclusive)
			{
				m_exclusive_lock = false;
			}
			EventManager.RaiseOnWaveEnded(spawning.m_wave.m_waveId.ToString());
		}
	}

	/// <summary>
	/// Revive: every enemy on the field goes.
	/// </summary>
	private void OnKillAllEnemies()
	{
		foreach (EnemyEntity enemy in m_enemies)
		{
			if (enemy.m_is_alive)
			{
				NavigationGrid.FreeGrid(enemy.m_position, enemy.m_size);
				enemy.SetInactive();
			}
		}
		m_enemies.Clear();
	}

	private void OnDebugToggleSpawn(bool spawn)
	{
		m_spawning = spawn;
	}

	private void OnDebugSpawnWave(string path)
	{
		PropertiesManager.LoadWaveProperties(path);
		StartWave(path, false);
	}
}
