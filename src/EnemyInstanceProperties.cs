using System.Xml.Linq;

/// <summary>
/// One enemy of a wave: which enemy and when it comes after the wave starts.
/// </summary>
public class EnemyInstanceProperties
{
	/// <summary>
	/// The enemy's file name under "Enemies/".
	/// </summary>
	public string m_enemyID;

	/// <summary>
	/// Seconds after the wave starts.
	/// </summary>
	public float m_spawn_delay;

	/// <summary>
	/// Reads &lt;enemy id="legionary" delay="0.5"/&gt;; id is required, delay defaults to 0.
	/// </summary>
	public bool FromXML(XElement node)
	{
		m_enemyID = XMLHelper.GetAttributeString(node, "id", null);
		if (m_enemyID == null)
		{
			return false;
		}
		m_spawn_delay = XMLHelper.GetAttributeFloat(node, "delay", 0f);
		return true;
	}
}
