/*
 * Base class for ad providers. ShowAd returns false unless a subclass overrides it, and
 * probability exposes a weight that defaults to 50.
 */
using P31RestKit.TinyJSON;
using UnityEngine;

public class BaseAdProvider : MonoBehaviour
{
	public int probability => m_probability;

	public virtual bool ShowAd()
	{
		return false;
	}

	protected virtual void FromXML()
	{
	}

	protected bool m_enabled;

	public string m_id;

	protected int m_probability = 50;

	protected string PATH = "Game/Ads";
}
