/*
 * Converts between player level and total experience using per-level costs from the
 * player/experience node, so Init must run before any lookup. Beyond the listed levels, each cost
 * grows by endlessFactor percent of the previous cost.
 */
using UnityEngine;
using System.Xml.Linq;

public class ExperienceManager {
	private static ExperienceProperties m_properties;

	public static void Init (XDocument doc)
	{
		XElement node = XMLHelper.GetElement("player/experience", doc);
		m_properties = new ExperienceProperties(node);
	}
	
	public static int GetXpForLevel(int level)
	{
		return (level == 0)?0:SumXpForLevel(level);
	}
	
	public static int GetLevelForXp(int xp)
	{
		bool test = false;
		int i = 0;
		int count = 0;
		int prev = 0;
		// Example: with costs [100, 200] and a factor of 10, the cumulative totals are 100, 300
		// and 520, so 350 xp passes the first two totals and returns level 2.
		while(!test)
		{
			if(i < m_properties.levels.Count)
			{
				count += m_properties.levels[i];
				prev = m_properties.levels[i];
			}
			else
			{
				// The cast truncates the result, so small growth is lost: with prev 5 and factor
				// 10 the next cost stays 5.
				prev = (int)(prev + ((float)prev * m_properties.endlessFactor) / 100.0f);
				count += prev;
			}
			
			if(xp >= count)
			{
				test = false;
				i++;
			}
			else
			{
				test = true;
			}	
		}
        return i;
	}
	
	private static int SumXpForLevel(int level)
	{
		int count = 0;
		int prev = 0;
		for(int i = 0; i < level; i++)
		{
			if(i < m_properties.levels.Count)
			{
				count += m_properties.levels[i];
				prev = m_properties.levels[i];
			}
			else
			{
				prev = (int)(prev + ((float)prev * m_properties.endlessFactor) / 100.0f);
				count += prev;
			}
		}
		return count;
	}
}
