using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// The description of one kind of enemy, read from its file under "Enemies/": its model, stats,
/// reward tier, pickups, and the behaviours it runs in order, then its death.
/// </summary>
public class EnemyProperties
{
	/// <summary>
	/// The name enemies are counted under.
	/// </summary>
	public string m_enemy_name;

	/// <summary>
	/// Whether the enemy can drop a pickup when killed.
	/// </summary>
	public bool m_has_pickup;

	/// <summary>
	/// The model's resource id (a prefab with an EnemyEntity).
	/// </summary>
	public string m_prefab;

	/// <summary>
	/// The Game/Scores tier that gives the enemy's score, gold, XP and mana.
	/// </summary>
	public string m_tier;

	public float m_hitpoints;
	public float m_speed;
	public float m_rotate_speed;
	public int m_damage;
	public float m_damage_time;
	public Grid2 m_size;
	public bool m_die_on_wall;
	public bool m_is_airborne;
	public string[] m_animation_die;
	public string m_sound_die;
	public string m_sound_death_chatter;
	public string m_sound_enrage;
	public string m_sound_run;

	/// <summary>
	/// Pickup key to the percent chance of dropping it.
	/// </summary>
	public Dictionary<string, float> m_pickup_probability = new Dictionary<string, float>();

	public List<BaseBehaviour> m_behaviours = new List<BaseBehaviour>();
	public BehaviourDie m_death;

	/// <summary>
	/// Reads the root &lt;enemy name="Legionary" has_pickup="true" prefab="Enemies/Models/Legionary"
	/// tier="small" hitpoints="10" speed="2" rotate_speed="7.5" damage="10" damage_time="0.3"
	/// size_x="1" size_y="1" die_on_wall="true" airborne="false" die="die1,die2" sound_die=".."
	/// sound_death_chatter=".." sound_enrage=".." sound_run=".."&gt; with &lt;pickup id="gold"
	/// probability="20"/&gt; entries, &lt;behaviours&gt; holding idle, idle_rampage, move and charge
	/// elements in order, and the death, die or die_explode (die when missing). has_pickup defaults
	/// to false. Returns false when the file has no &lt;enemy&gt; root or a behaviour does not read.
	/// </summary>
	public bool FromXML(XDocument doc)
	{
		XElement node = XMLHelper.GetElement("enemy", doc);
		if (node == null)
		{
			return false;
		}
		m_enemy_name = XMLHelper.GetAttributeString(node, "name", null);
		m_has_pickup = XMLHelper.GetAttributeBool(node, "has_pickup", false);
		m_prefab = XMLHelper.GetAttributeString(node, "prefab", null);
		m_tier = XMLHelper.GetAttributeString(node, "tier", string.Empty);
		m_hitpoints = XMLHelper.GetAttributeFloat(node, "hitpoints", 10f);
		m_speed = XMLHelper.GetAttributeFloat(node, "speed", 2f);
		m_rotate_speed = XMLHelper.GetAttributeFloat(node, "rotate_speed", 7.5f);
		m_damage = XMLHelper.GetAttributeInt(node, "damage", 10);
		m_damage_time = XMLHelper.GetAttributeFloat(node, "damage_time", 0f);
		m_size = new Grid2(XMLHelper.GetAttributeInt(node, "size_x", 1), XMLHelper.GetAttributeInt(node, "size_y", 1));
		m_die_on_wall = XMLHelper.GetAttributeBool(node, "die_on_wall", true);
		m_is_airborne = XMLHelper.GetAttributeBool(node, "airborne", false);
		m_animation_die = XMLHelper.GetAttributeString(node, "die", "die").Split(',');
		m_sound_die = XMLHelper.GetAttributeString(node, "sound_die", null);
		m_sound_death_chatter = XMLHelper.GetAttributeString(node, "sound_death_chatter", null);
		m_sound_enrage = XMLHelper.GetAttributeString(node, "sound_enrage", null);
		m_sound_run = XMLHelper.GetAttributeString(node, "sound_run", null);

		foreach (XElement pickup in XMLHelper.GetElements("pickup", node))
		{
			m_pickup_probability[XMLHelper.GetAttributeString(pickup, "id", string.Empty)] = XMLHelper.GetAttributeFloat(pickup, "probability", 0f);
		}

		foreach (XElement element in XMLHelper.GetElements("behaviours/*", node))
		{
			BaseBehaviour behaviour = NewBehaviour(element.Name.LocalName);
			if (behaviour == null || !behaviour.FromXML(element))
			{
				return false;
			}
			m_behaviours.Add(behaviour);
		}

		XElement explode = XMLHelper.GetElement("die_explode", node);
		m_death = explode != null ? new BehaviourDieExplode() : new BehaviourDie();
		return m_death.FromXML(explode ?? XMLHelper.GetElement("die", node));
	}

	private static BaseBehaviour NewBehaviour(string name)
	{
		switch (name)
		{
			case "idle": return new BehaviourIdle();
			case "idle_rampage": return new BehaviourIdleRampage();
			case "move": return new BehaviourMoveRampage();
			case "charge": return new BehaviourChargeRampage();
		}
		return null;
	}
}
