/// <summary>
/// Base of the buffs the elemental powers put on enemies.
/// </summary>
public abstract class BaseBuff : ICPBuff
{
}
