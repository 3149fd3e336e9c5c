/*
 * Holds one day's bonus reward: gold and crystal amounts plus an icon name, read from a reward
 * element's attributes. Missing amounts stay 0 and a missing icon becomes string.Empty. FromXML is
 * public, so calling it again overwrites all three values.
 */
using System.Xml.Linq;

public class MiniGameRewardProperties
{
	#region Variables
	private int m_goldBonus;
	private int m_crystalBonus;
	private string m_iconName;
	#endregion
	
	#region Constructors
	public MiniGameRewardProperties(XElement node) 
	{
		m_goldBonus = 0;
		m_crystalBonus = 0;
		
		FromXML(node);
	}
	#endregion
	
	#region XML-functions
	/// <summary>
	/// Parses an xml element into parameters.
	/// </summary>
	/// <param name="node">
	/// A <see cref="XElement"/>
	/// </param>
	public void FromXML(XElement node)
	{
		m_iconName = XMLHelper.GetAttributeString(node,"icon_name",string.Empty);
		
		m_goldBonus = XMLHelper.GetAttributeInt(node,"gold",0);
		m_crystalBonus = XMLHelper.GetAttributeInt(node,"crystal",0);
	}
	#endregion
	
	#region External-functions
	public int crystalBonus
	{
		get
		{ 
			return m_crystalBonus;
		}
	}

	public int goldBonus
	{
		get
		{ 
			return m_goldBonus;
		}
	}	
	
	public string iconName
	{
		get
		{ 
			return m_iconName;
		}
	}
	#endregion
}
