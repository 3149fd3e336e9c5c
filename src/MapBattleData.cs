using System.Xml.Linq;

/// <summary>
/// One battle node of the map: the battle it starts and from which battle on it is shown.
/// </summary>
public class MapBattleData
{
	/// <summary>
	/// The battle number, from 1.
	/// </summary>
	public int m_battleIndex;

	/// <summary>
	/// The node is hidden while the player's current battle is below this.
	/// </summary>
	public int m_visibleIndex;

	/// <summary>
	/// Reads &lt;battle index="1" visible_index="1"/&gt;; both default to 0.
	/// </summary>
	public bool FromXML(XElement node)
	{
		m_battleIndex = XMLHelper.GetAttributeInt(node, "index", 0);
		m_visibleIndex = XMLHelper.GetAttributeInt(node, "visible_index", 0);
		return true;
	}
}
