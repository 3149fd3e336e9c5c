using System.Xml.Linq;

/// <summary>
/// The description of one kind of enemy, read from its file under "Enemies/".
/// </summary>
public class EnemyProperties
{
	/// <summary>
	/// The name enemies are counted under.
	/// </summary>
	public string m_enemy_name;

	/// <summary>
	/// Whether the enemy can drop a pickup when killed.
	/// </summary>
	public bool m_has_pickup;

	/// <summary>
	/// Reads the root &lt;enemy name="Legionary" has_pickup="true"/&gt;; has_pickup defaults to
	/// false. Returns false when the file has no &lt;enemy&gt; root.
	/// </summary>
	public bool FromXML(XDocument doc)
	{
		XElement node = XMLHelper.GetElement("enemy", doc);
		if (node == null)
		{
			return false;
		}
		m_enemy_name = XMLHelper.GetAttributeString(node, "name", null);
		m_has_pickup = XMLHelper.GetAttributeBool(node, "has_pickup", false);
		return true;
	}
}
