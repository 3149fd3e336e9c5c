/// <summary>
/// The fire power's burn on an enemy, kept under the key "BUFF_FIRE_EFFECT": it loses
/// m_damagePerSecond hitpoints a second while the burn lasts.
/// </summary>
public class BuffFireEffect : BaseBuff
{
	public const string KEY = "BUFF_FIRE_EFFECT";

	public float m_damagePerSecond;

	public override string key
	{
		get { return KEY; }
	}

	public override void Update()
	{
		me.TakeDamage(m_damagePerSecond * UnityEngine.Time.deltaTime, DamageType.FIRE);
	}
}
