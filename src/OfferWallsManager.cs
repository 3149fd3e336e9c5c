/*
 * Maps each offer-wall type to a scene component found in Start, which must run before Show or
 * GetNumberOfCampaigns because it creates the dictionary. FindObjectOfType gives null when no such
 * component exists, so both methods check the entry and then do nothing or return 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class OfferWallsManager : MonoBehaviour
{
	private Dictionary<OfferWallType, BaseOfferWall> m_offerWalls;
	
	public OfferWallsManager()
	{
		
	}
		
	public void Start()
	{	
        m_offerWalls = new Dictionary<OfferWallType, BaseOfferWall>();
		m_offerWalls.Add(OfferWallType.TRIALPAY, GameObject.FindObjectOfType(typeof(TrialpayOfferWall)) as BaseOfferWall);
		m_offerWalls.Add(OfferWallType.SUPERSONIC, GameObject.FindObjectOfType(typeof(SupersonicOfferWall)) as BaseOfferWall);
	}
	
	public void Show(OfferWallType type)
	{
		if(m_offerWalls.ContainsKey(type) && m_offerWalls[type] != null)
		{
			m_offerWalls[type].ShowOfferWall();
		}
	}
	
	public int GetNumberOfCampaigns(OfferWallType type)
	{
		if(m_offerWalls.ContainsKey(type) && m_offerWalls[type] != null)
		{	
			return m_offerWalls[type].availableCampaigns;
		}
		return 0;
	}
	
	public Dictionary<OfferWallType, BaseOfferWall> OfferWalls
	{
		get
		{
			return m_offerWalls;
		}
	}
}
