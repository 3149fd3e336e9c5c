/*
 * A timed idle that also ends as soon as the enemy's hitpoints are below base hitpoints, so any
 * damage cuts the wait short.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;
public class BehaviourIdleRampage : BaseBehaviour
{
	public float m_idle_time;
	public BehaviourIdleRampage()
	{
	}
	public override void OnStateEnter()
	{
		base.OnStateEnter();
		this.me.m_animation.CrossFade("idle");
	}
	public override void OnStateUpdate()
	{
		base.OnStateUpdate();
		if (this.me.m_hitpoints < this.me.m_base_hitpoints)
		{
			// Returning here stops OnStateExit from being called a second time when both
			// conditions hold in the same frame.
			this.OnStateExit();
			return;
		}
		if (Time.time > this.m_state_start_time + this.m_idle_time)
		{
			this.OnStateExit();
		}
	}
	public override void OnStateExit()
	{
		base.OnStateExit();
	}
	public override BaseBehaviour Clone(EnemyEntity instance)
	{
		BehaviourIdleRampage clone = new BehaviourIdleRampage();
		clone.CopyBaseMembers(this);
		clone.m_idle_time = this.m_idle_time;
		clone.me = instance;
		return clone;
	}
	public override bool FromXML(XElement node)
	{
		if (!base.FromXML(node))
		{
			return false;
		}
		if (node.Attribute("time") == null)
		{
			return false;
		}
		// Parsed into a local first, so a failed parse returns false and leaves m_idle_time
		// unchanged.
		float idle_time;
		if (!float.TryParse(node.Attribute("time").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out idle_time))
		{
			return false;
		}
		this.m_idle_time = idle_time;
		return true;
	}
}
