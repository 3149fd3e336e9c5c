using System.Xml.Linq;

/// <summary>
/// The difficulty curve of one battle: during a battle difficulty, enemy speed, the enemy count
/// range and the time between waves move from their start values to their end values, and the final
/// wave comes at the end.
/// </summary>
public class BattleProperties
{
	public int MinDifficulty;
	public int MaxDifficulty;
	public float MinSpeed;
	public float MaxSpeed;
	public int StartMinCapacity;
	public int EndMinCapacity;
	public int StartMaxCapacity;
	public int EndMaxCapacity;
	public float StartSpawnRate;
	public float EndSpawnRate;

	/// <summary>
	/// Resource path of the final wave's file.
	/// </summary>
	public string FinalWave;

	/// <summary>
	/// Reads one &lt;battle&gt; of the battles file:
	/// &lt;battle min_difficulty="1" max_difficulty="10" min_speed="1" max_speed="2"
	/// start_min_capacity="2" end_min_capacity="6" start_max_capacity="4" end_max_capacity="10"
	/// start_spawn_rate="8" end_spawn_rate="4" final_wave="Waves/battle1/final"/&gt;.
	/// Missing attributes read as 0 (final_wave as empty).
	/// </summary>
	public BattleProperties(XElement node)
	{
		MinDifficulty = XMLHelper.GetAttributeInt(node, "min_difficulty", 0);
		MaxDifficulty = XMLHelper.GetAttributeInt(node, "max_difficulty", 0);
		MinSpeed = XMLHelper.GetAttributeFloat(node, "min_speed", 0f);
		MaxSpeed = XMLHelper.GetAttributeFloat(node, "max_speed", 0f);
		StartMinCapacity = XMLHelper.GetAttributeInt(node, "start_min_capacity", 0);
		EndMinCapacity = XMLHelper.GetAttributeInt(node, "end_min_capacity", 0);
		StartMaxCapacity = XMLHelper.GetAttributeInt(node, "start_max_capacity", 0);
		EndMaxCapacity = XMLHelper.GetAttributeInt(node, "end_max_capacity", 0);
		StartSpawnRate = XMLHelper.GetAttributeFloat(node, "start_spawn_rate", 0f);
		EndSpawnRate = XMLHelper.GetAttributeFloat(node, "end_spawn_rate", 0f);
		FinalWave = XMLHelper.GetAttributeString(node, "final_wave", string.Empty);
	}
}
