/// <summary>
/// A buff active on an enemy, kept in EnemyEntity.m_active_buffs by its key.
/// </summary>
public interface ICPBuff
{
	/// <summary>
	/// Called by the enemy every frame while the buff lasts.
	/// </summary>
	void Update();

	bool IsOver();

	/// <summary>
	/// Takes the buff's effect off the enemy.
	/// </summary>
	void Remove();
}
