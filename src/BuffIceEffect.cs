using UnityEngine;

/// <summary>
/// The ice power's slow on an enemy, kept under the key "BUFF_ICE_EFFECT": the enemy moves at m_slow
/// times its speed, or is frozen still when the freeze chance comes up.
/// </summary>
public class BuffIceEffect : BaseBuff
{
	public const string KEY = "BUFF_ICE_EFFECT";

	public float m_slow;
	public float m_freezeChance;

	private float m_factor;
	private float m_originalSpeed;
	private float m_speedRatio;

	public override string key
	{
		get { return KEY; }
	}

	public override void Apply(EnemyEntity enemy)
	{
		base.Apply(enemy);
		m_factor = Random.value < m_freezeChance ? 0f : m_slow;
		m_originalSpeed = me.m_base_speed;
		m_speedRatio = me.m_base_speed > 0f ? me.m_speed / me.m_base_speed : 1f;
		me.m_base_speed = m_originalSpeed * m_factor;
		me.m_speed = me.m_base_speed * m_speedRatio;
		me.m_move_interrupted = true;
	}

	/// <summary>
	/// Applies the slow again to the enemy's base speed, after the base speed changed.
	/// </summary>
	public void RecalculateSpeed()
	{
		m_originalSpeed += me.m_base_speed - m_originalSpeed * m_factor;
		me.m_base_speed = m_originalSpeed * m_factor;
		me.m_speed = me.m_base_speed * Constants.zMoveCompensation;
	}

	public override void Remove()
	{
		me.m_base_speed = m_originalSpeed;
		me.m_speed = me.m_base_speed * m_speedRatio;
		me.m_move_interrupted = true;
	}
}
