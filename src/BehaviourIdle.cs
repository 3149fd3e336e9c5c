/*
 * Holds an enemy in the idle animation for m_idle_time seconds, counted from the inherited
 * m_state_start_time, and then exits the state.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;
public class BehaviourIdle : BaseBehaviour
{
	public float m_idle_time;
	public BehaviourIdle()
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
		BehaviourIdle clone = new BehaviourIdle();
		clone.CopyBaseMembers(this);
		clone.m_idle_time = this.m_idle_time;
		clone.me = instance;
		return clone;
	}
	/// <summary>
	/// The required "time" attribute is parsed into a local first. A failed parse therefore returns
	/// false and leaves m_idle_time unchanged.
	/// </summary>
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
		float idle_time;
		if (!float.TryParse(node.Attribute("time").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out idle_time))
		{
			return false;
		}
		this.m_idle_time = idle_time;
		return true;
	}
}
