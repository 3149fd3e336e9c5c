/// <summary>
/// The ice power's slow on an enemy, kept under the key "BUFF_ICE_EFFECT".
/// </summary>
public class BuffIceEffect : BaseBuff
{
	/// <summary>
	/// Applies the slow again to the enemy's base speed, after the base speed changed.
	/// </summary>
	public void RecalculateSpeed()
	{
	}
}
