/*
 * Base for offer-wall components; every hook is an empty virtual method, and the protected
 * campaign count stays zero unless something assigns it.
 */
using UnityEngine;

public class BaseOfferWall : MonoBehaviour
{
	protected int m_availableCampaigns;
		
	public int availableCampaigns
	{
		get
		{
			return m_availableCampaigns;
		}
	}
	
	public BaseOfferWall()
	{
		
	}
	
	public virtual void Awake()
	{
		
	}
	
	public virtual void Init()
	{
		
	}
	
	public virtual void Start()
	{
		
	}
	
	public virtual void ShowOfferWall()
	{
		
	}
	
	public virtual void ShowSingleOffer()
	{
		
	}
}
