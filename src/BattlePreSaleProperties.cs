/*
 * Holds the title text id and three icon names for one battle's pre-sale offer. They are set
 * either from literal values or from a battle XML element, and are exposed through read-only
 * properties.
 */
using System.Xml.Linq;

public class BattlePreSaleProperties
{
	#region Variables
	private string m_titleId;
	private string m_castleIcon;
	private string m_elementalIcon;
	private string m_pickupIcon;
	#endregion
	
	#region Constructors
	public BattlePreSaleProperties(string titleId, string castleIcon, string elementalIcon, string pickupIcon)
	{
		m_titleId = titleId;
		m_castleIcon = castleIcon;
		m_elementalIcon = elementalIcon;
		m_pickupIcon = pickupIcon;
	}
	
	public BattlePreSaleProperties(XElement node)
	{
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
	private void FromXML(XElement node)
	{
		// string.Empty is passed as the fallback for each attribute. A partial element therefore
		// still yields an object, with blank entries for whatever is missing.
		m_titleId = XMLHelper.GetAttributeString(node,"title",string.Empty);
		
		m_castleIcon = XMLHelper.GetAttributeString(node,"castle_icon",string.Empty);
		m_elementalIcon = XMLHelper.GetAttributeString(node,"elemental_icon",string.Empty);
		m_pickupIcon = XMLHelper.GetAttributeString(node,"pickup_icon",string.Empty);
	}
	#endregion
	
	#region External-functions
	public string castleIcon
	{
		get
		{ 
			return m_castleIcon;
		}
	}	

	public string elementalIcon
	{
		get
		{ 
			return m_elementalIcon;
		}
	}	

	
	public string pickupIcon
	{
		get
		{ 
			return m_pickupIcon;
		}
	}
	public string titleId
	{
		get
		{ 
			return m_titleId;
		}
	}
	#endregion
}
