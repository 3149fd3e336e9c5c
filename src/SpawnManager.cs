using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// Spawns the waves of a battle. BattleManager builds it from the battles file, sets its difficulty,
/// enemy count range, wave rate and enemy speed as the battle goes on, and calls Update every frame.
/// </summary>
public class SpawnManager
{
	/// <summary>
	/// The enemies alive on the field.
	/// </summary>
	public List<EnemyEntity> m_enemies = new List<EnemyEntity>();

	/// <summary>
	/// Waves queued or still spawning.
	/// </summary>
	public List<WaveProperties> m_enqueued_waves = new List<WaveProperties>();

	/// <summary>
	/// How many enemies the field should hold.
	/// </summary>
	public RangeInt m_enemies_count_range;
	public float m_enemies_count_factor;

	/// <summary>
	/// Seconds between waves.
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

	/// <summary>
	/// Reads the waves and spawn settings from the &lt;battles&gt; element of the battles file.
	/// </summary>
	public void FromXML(XElement battles)
	{
	}

	public void Update()
	{
	}

	public void SetDifficulty(int difficulty, float spawnRate, int minCapacity, int maxCapacity, float speed)
	{
	}

	public void RaiseDifficulty(int difficulty)
	{
	}

	public void EnableSpawning()
	{
	}

	public void DisableSpawning()
	{
	}

	/// <summary>
	/// Stops the normal waves ahead of the final wave.
	/// </summary>
	public void DelayBeforeFinalWave()
	{
	}

	/// <summary>
	/// Spawns the wave with this resource path.
	/// </summary>
	public void SpawnFinalWave(string wave)
	{
	}

	public void SpawnWaveByID(string id)
	{
	}
}
