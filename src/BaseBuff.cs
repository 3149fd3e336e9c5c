using UnityEngine;

/// <summary>
/// Base of the buffs the elemental powers put on enemies. The power raises OnEnemyBuff with one
/// buff; every enemy in reach applies a clone of it to itself for m_duration seconds.
/// </summary>
public abstract class BaseBuff : ICPBuff
{
	public float m_duration;

	/// <summary>
	/// The buff this one was cloned from; an enemy does not take a second clone of the same buff
	/// while the first lasts.
	/// </summary>
	public BaseBuff m_source;

	protected EnemyEntity me;
	protected float m_startTime;

	/// <summary>
	/// The key the buff is kept under in EnemyEntity.m_active_buffs.
	/// </summary>
	public abstract string key { get; }

	public BaseBuff Clone()
	{
		BaseBuff clone = (BaseBuff)MemberwiseClone();
		clone.m_source = this;
		return clone;
	}

	public virtual void Apply(EnemyEntity enemy)
	{
		me = enemy;
		m_startTime = Time.time;
	}

	public virtual void Update()
	{
	}

	public bool IsOver()
	{
		return Time.time >= m_startTime + m_duration;
	}

	public virtual void Remove()
	{
	}
}
