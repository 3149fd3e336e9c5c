using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// Owns the battle map and its nodes; the map screen shows and hides it.
/// </summary>
public class MapManager : MonoBehaviour
{
	private const string PATH = "Map/Map";

	/// <summary>
	/// The node made for each battle of the map's data.
	/// </summary>
	public GameObject m_battlePrefab;

	/// <summary>
	/// Holds the nodes; shown and hidden with the map.
	/// </summary>
	public Transform m_battlesParent;

	private List<MapObjectBattle> m_battles = new List<MapObjectBattle>();

	/// <summary>
	/// Makes one node per &lt;battle&gt; of Map/Map and gives it its data.
	/// </summary>
	public void Awake()
	{
		XDocument doc = FileManager.m_instance.GetFile(PATH);
		foreach (XElement element in XMLHelper.GetElements("map/battle", doc))
		{
			MapBattleData data = new MapBattleData();
			data.FromXML(element);

			MapObjectBattle battle = NGUITools.AddChild(m_battlesParent.gameObject, m_battlePrefab).GetComponent<MapObjectBattle>();
			battle.Init(data);
			m_battles.Add(battle);
		}
	}

	/// <summary>
	/// Shows the map with every node brought up to date with the player's progress.
	/// </summary>
	public void Show()
	{
		m_battlesParent.gameObject.SetActive(true);
		foreach (MapObjectBattle battle in m_battles)
		{
			battle.RefreshData();
		}
	}

	public void Hide()
	{
		m_battlesParent.gameObject.SetActive(false);
	}
}
