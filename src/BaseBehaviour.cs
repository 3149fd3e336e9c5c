using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// One state of an enemy's behaviour (idle, move, charge, die, ...). Each enemy kind holds the
/// behaviours read from its file and each spawned enemy gets its own clones.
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
	/// Names of the effects this behaviour switches on and off.
	/// </summary>
	protected List<string> m_vfxNames = new List<string>();

	public virtual void OnStateEnter()
	{
	}

	public virtual void OnStateUpdate()
	{
	}

	public virtual void OnStateExit()
	{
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
	}

	public void ActivateEffects(string name)
	{
	}

	public void DeactivateEffects(string name)
	{
	}
}
