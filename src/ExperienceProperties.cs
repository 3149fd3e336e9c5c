using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// The experience each player level costs.
/// </summary>
public class ExperienceProperties
{
	/// <summary>
	/// XP needed for each level in turn; the first entry (level 1) must be 0.
	/// </summary>
	public List<int> levels = new List<int>();

	/// <summary>
	/// Percent by which each level past the list costs more than the one before.
	/// </summary>
	public float endlessFactor;

	/// <summary>
	/// Reads &lt;experience endless_factor="10"&gt;&lt;level xp="0"/&gt;&lt;level xp="100"/&gt;...
	/// &lt;/experience&gt;; a missing node leaves the list empty and the factor 0.
	/// </summary>
	public ExperienceProperties(XElement node)
	{
		endlessFactor = XMLHelper.GetAttributeFloat(node, "endless_factor", 0f);
		foreach (XElement el in XMLHelper.GetElements("level", node))
		{
			levels.Add(XMLHelper.GetAttributeInt(el, "xp", 0));
		}
	}
}
