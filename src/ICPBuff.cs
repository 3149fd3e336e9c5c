/// <summary>
/// A buff active on an enemy, kept in EnemyEntity.m_active_buffs by its key.
/// </summary>
public interface ICPBuff
{
}
