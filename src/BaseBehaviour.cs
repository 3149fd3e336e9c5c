using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// One state of an enemy's behaviour (idle, move, charge, die, ...). Each enemy kind holds the
/// behaviours read from its file and each spawned enemy gets its own clones. The enemy runs them in
/// order: a behaviour ends itself with OnStateExit, which hands the enemy on to the next one.
/// </summary>
public abstract class BaseBehaviour
{
	/// <summary>
	/// The enemy this behaviour drives.
	/// </summary>
	public EnemyEntity me;

	/// <summary>
	/// Time.time at which the state was entered.
	/// </summary>
	public float m_state_start_time;

	/// <summary>
	/// Names of the effects this behaviour switches on and off: children of the enemy's model with
	/// these names.
	/// </summary>
	protected List<string> m_vfxNames = new List<string>();

	public virtual void OnStateEnter()
	{
		m_state_start_time = Time.time;
	}

	public virtual void OnStateUpdate()
	{
	}

	public virtual void OnStateExit()
	{
		me.OnBehaviourExit(this);
	}

	/// <summary>
	/// Called instead of OnStateExit when the enemy goes away in the middle of this state.
	/// </summary>
	public virtual void OnStateDestroy()
	{
	}

	public abstract BaseBehaviour Clone(EnemyEntity instance);

	/// <summary>
	/// Reads the behaviour's XML node; subclasses read their own attributes after this.
	/// </summary>
	public virtual bool FromXML(XElement node)
	{
		return true;
	}

	public void CopyBaseMembers(BaseBehaviour source)
	{
		m_vfxNames = new List<string>(source.m_vfxNames);
	}

	public void ActivateEffects(string name)
	{
		SetEffect(name, true);
	}

	public void DeactivateEffects(string name)
	{
		SetEffect(name, false);
	}

	private void SetEffect(string name, bool active)
	{
		if (m_vfxNames.Contains(name))
		{
			UnityEx.FindChild(me.transform, name, true).gameObject.SetActive(active);
		}
	}
}
