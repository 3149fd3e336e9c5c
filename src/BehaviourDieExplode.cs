/*
 * A death behaviour whose exit phase also raises a bomb-explosion hit, with the configured damage
 * and radius, at the enemy's position. It writes its own damage delay onto the entity; the base
 * EXIT phase reads that value when timing player damage for wall deaths.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;
public class BehaviourDieExplode : BehaviourDie
{
	public float m_damage;
	public float m_radius;
	private float m_damage_time;
	public BehaviourDieExplode()
	{
	}
	protected override void DoExit()
	{
		base.DoExit();
		EventManager.RaiseOnPlayerProjectileHit(this.me.transform.position, this.m_radius, this.m_damage, DamageType.BOMB_EXPLOSION);
		// The base EXIT check measures this delay from behaviour entry, so the wait and enter
		// phases count toward it.
		this.me.m_damage_time = this.m_damage_time;
	}
	public override BaseBehaviour Clone(EnemyEntity instance)
	{
		BehaviourDieExplode clone = new BehaviourDieExplode();
		clone.CopyBaseMembers(this);
		clone.m_damage = this.m_damage;
		clone.m_radius = this.m_radius;
		clone.m_damage_time = this.m_damage_time;
		clone.me = instance;
		return clone;
	}
	/// <summary>
	/// damage and radius are required and parsed with the invariant culture; a missing or
	/// unparsable value fails the load. damage_wait_time is optional and defaults to 0.
	/// </summary>
	public override bool FromXML(XElement node)
	{
		if (!base.FromXML(node))
		{
			return false;
		}
		if (node.Attribute("damage") == null)
		{
			return false;
		}
		if (!float.TryParse(node.Attribute("damage").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out this.m_damage))
		{
			return false;
		}
		if (node.Attribute("radius") == null)
		{
			return false;
		}
		if (!float.TryParse(node.Attribute("radius").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out this.m_radius))
		{
			return false;
		}
		this.m_damage_time = XMLHelper.GetAttributeFloat(node, "damage_wait_time", 0f);
		return true;
	}
}
