/*
 * Base for store items. Init, Buy and Refresh do nothing here, and Buy returns false, so
 * subclasses supply the behaviour and fill the per-level list returned by LevelProperties.
 */
using UnityEngine;
using System.Xml.Linq;
using System.Collections.Generic;

public class BaseStoreItem
{
	protected enum State 
	{
		UNAVAILABLE,
		AVAILABLE,
		MAXED_OUT
	}
	
	protected List<StoreItemProperties> m_levelProperties;
	
	protected virtual void Init(XElement node)
	{
		
	}
	
	public virtual bool Buy()
	{
		return false;
	}
	
	public virtual void Refresh()
	{
		
	}
	
	public List<StoreItemProperties> LevelProperties
	{
		get{return m_levelProperties;}
	}
}
