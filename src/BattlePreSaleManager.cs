/*
 * Loads per-battle pre-sale display settings from the "Game/MapPreSale" file into a dictionary
 * keyed by battle index, and serves them by lookup. Awake must run before GetProperties, because
 * it builds both the dictionary and the fallback entry that is returned for any index without its
 * own battle element.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System;

public class BattlePreSaleManager : MonoBehaviour 
{
	private const string PATH = "Game/MapPreSale";
	
	Dictionary<int,BattlePreSaleProperties> m_properties;
	private BattlePreSaleProperties m_default = null;
	
	
	#region MonoBehaviour-functions
	public void Awake()
	{
		m_default = new BattlePreSaleProperties("PRE_SALE_BATTLE_1_TITLE", "upgrades_button_ballista", "upgrades_button_fire", "upgrades_button_pickup");
		FromXML();
	}
	#endregion
	
	#region XML-Functions
	public void FromXML() 
	{
		try 
		{
			// Created before the file is read, so a failed file lookup leaves it empty and
			// GetProperties gives the default.
			m_properties = new Dictionary<int,BattlePreSaleProperties>();
			XDocument doc = FileManager.m_instance.GetFile(PATH);
			XElement mapElement = XMLHelper.GetElement("map_presale/battles", doc);

			IEnumerable<XElement> batltesElements = XMLHelper.GetElements("battle", mapElement);
			
			foreach(XElement current in batltesElements)
			{
				int battleIndex = XMLHelper.GetAttributeInt(current, "index", 0);
				// Add throws on a repeated index; the catch then logs and stops parsing, and the
				// battles read before it are kept. A battle element with no index attribute is
				// stored under 0.
				m_properties.Add(battleIndex, new BattlePreSaleProperties(current));
			}
			
		}
		catch(Exception ex) 
		{
			Debug.Log( string.Format("Pre sale manager :: Error parsing XML :: Exception = {0}", ex));
		}
	}
	#endregion
	
	#region External-functions
	public BattlePreSaleProperties GetProperties(int battleIndex)
	{
		if(m_properties.ContainsKey(battleIndex))
		{
			return m_properties[battleIndex];
		}
		
		return m_default;
	}
	#endregion
}
