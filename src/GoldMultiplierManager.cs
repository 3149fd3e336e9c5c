/*
 * Maps a player level to a gold multiplier read from the player/gold_multiplier node. Listed
 * levels use their own value, and later levels add endless_delta for each level past the last one.
 */
using System.Collections.Generic;
using System.Xml.Linq;

public class GoldMultiplierManager
{
	private static List<float> m_multipliers;
	private static float m_endlessFactor;
	
	public static void Init (XDocument doc)
	{
		XElement node = XMLHelper.GetElement("player/gold_multiplier", doc);
		FromXML(node);
	}
		
	public static void FromXML(XElement node)
	{
		m_multipliers = new List<float>();
		if(node != null)
		{
			m_endlessFactor = XMLHelper.GetAttributeFloat(node, "endless_delta", 0f);
			node = XMLHelper.GetElement("levels",node);
			IEnumerable<XElement> nodes = XMLHelper.GetElements("level",node);
			foreach(XElement el in nodes)
			{
				m_multipliers.Add(XMLHelper.GetAttributeFloat(el, "multiplier", 1f));
			}
		}
	}
	
	public static float GetMultiplierForLevel(int level)
	{
		return SumMultiplierForLevel(level);
	}
	
	private static float SumMultiplierForLevel(int level)
	{
		if(m_multipliers.Count > 0)
		{
			if(level > m_multipliers.Count - 1)
			{
				// Example: multipliers [1, 1.5] with delta 0.25 give level 4 a value of 0.25 × 3 +
				// 1.5 = 2.25.
				return (m_endlessFactor * (level - (m_multipliers.Count-1))) + m_multipliers[m_multipliers.Count-1];
			}
			else
			{
				return m_multipliers[level];
			}
		}
		// With no levels loaded, every level gets a multiplier of 1.
		return 1f;
	}
}
