/*
 * Builds a wave definition from an XDocument, filling each WaveProperties field from its node or
 * falling back to a default when the node is missing or unparsable. Yes/no flags are true only for
 * the exact strings "y" or "yes", so any other text, including "Yes", reads as false. Parsing
 * fails, returning false, when the difficulty node is missing or the enemy element list is null.
 * Each enemy is parsed by EnemyInstanceProperties, its type properties are loaded through
 * PropertiesManager, and counts per enemy name are kept. An optional UFO section selects a model
 * and a list of timed behaviour steps. The enemy list is finally ordered by spawn delay, largest
 * first, and two small value structs for grid coordinates and integer ranges follow.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

/*
 * Wave Properties parsed from XML description.
 */
public class WaveProperties
{
	public List<RangeInt> m_difficulty;
	public float m_probability;
	public bool m_exclusive;
	public int m_enemy_cap;
    /// <summary>
    /// Stays -1 when the id node is absent or not an integer.
    /// </summary>
    public int m_waveId = -1;
	public ON_WAVE_ENEMY_CAP m_on_enemy_cap;
	public int m_required_clear_rows;
	public bool m_is_mandatory;
    public bool m_ignoreBattleCap;
	public bool m_is_persistent;
	public bool m_affectedByLuck;
	public bool m_isOnce;
    
    public List<EnemyInstanceProperties> m_enemies;
    
	public bool m_ufo_enabled;
	public string m_ufo_model;
	public List<UFOBehaviourNode> m_ufo_behaviour;
	
	//default XML values
	private float default_probability = 1f;
	private bool default_exclusive = false;
	/// <summary>
	/// int.MaxValue leaves the cap practically unreachable when no enemycap node is given.
	/// </summary>
	private int default_enemy_cap = int.MaxValue;
	private ON_WAVE_ENEMY_CAP default_on_enemy_cap = ON_WAVE_ENEMY_CAP.SKIP;
	private int default_required_clear_rows = 0;
	private bool default_is_mandatory = false;
	private bool default_is_persistent = false;
	private string default_ufo_model = "Props/UFO";

    /// <summary>
    /// Filled in FromXML with one entry per enemy name, counting how many instances of that type
    /// the wave holds.
    /// </summary>
    public Dictionary<string, int> m_enemies_count;  //enemy type -> count

	public bool FromXML(XDocument xml) {
		var element = XMLHelper.GetElement("wave/probability", xml);
		if(element != null){
			// Invariant culture makes "0.5" parse the same on every machine locale.
			if(!float.TryParse(element.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out m_probability)){
                if(GameManager.DEBUG_ENABLED)
					EventManager.RaiseOnDebugLog("Could not parse wave probability, using default");
				m_probability = default_probability;
			}
		}
		else {
            if(GameManager.DEBUG_ENABLED)
				EventManager.RaiseOnDebugLog("Could not find wave probability node, using default");
			m_probability = default_probability;
		}
		
		element = XMLHelper.GetElement("wave/exclusive", xml);
		if(element != null){
			if(element.Value == "y" || element.Value == "yes")
				m_exclusive = true;
			else
				m_exclusive = false;
		}
		else
			m_exclusive = default_exclusive;
		
        element = XMLHelper.GetElement("wave/enemycap", xml);
        if (element != null)
        {
            // Parsed with the current culture; a failure puts back the default, since TryParse
            // leaves 0 in the out value.
            if (!int.TryParse(element.Value, out m_enemy_cap))
            {
                if(GameManager.DEBUG_ENABLED)
					EventManager.RaiseOnDebugLog("Could not parse enemy cap value for wave");
                m_enemy_cap = default_enemy_cap;
            }
        }
        else
            m_enemy_cap = default_enemy_cap;
		
		
		element = XMLHelper.GetElement("wave/onenemycap", xml);
		if(element != null){
			// Matching is case-sensitive; any unlisted string, such as "Spawn", falls back to
			// SKIP.
			switch(element.Value){
			case "spawn": m_on_enemy_cap = ON_WAVE_ENEMY_CAP.SPAWN; break;
			case "wait": m_on_enemy_cap = ON_WAVE_ENEMY_CAP.WAIT; break;
			case "partial": m_on_enemy_cap = ON_WAVE_ENEMY_CAP.PARTIAL; break;
			case "skip": m_on_enemy_cap = ON_WAVE_ENEMY_CAP.SKIP; break;
			default: 
                if(GameManager.DEBUG_ENABLED)
					EventManager.RaiseOnDebugLog(" Could not parse on enemy cap action, using default.");
				m_on_enemy_cap = default_on_enemy_cap; 
				break;
			}
		}
		else
			m_on_enemy_cap = default_on_enemy_cap;
		
		element = XMLHelper.GetElement("wave/rowsclear", xml);
		if(element != null){
			// A bad value silently becomes 0, with no debug log unlike the other numeric fields.
			if(!int.TryParse(element.Value, out m_required_clear_rows))
				m_required_clear_rows = default_required_clear_rows;
		}
		else
			m_required_clear_rows = default_required_clear_rows;

		element = XMLHelper.GetElement("wave/mandatory", xml);
		if(element != null) {
			if(element.Value == "yes" || element.Value == "y")
				m_is_mandatory = true;
			else
				m_is_mandatory = false;
		}
		else
			m_is_mandatory = default_is_mandatory;

        element = XMLHelper.GetElement("wave/ignore_battle_cap", xml);
        if (element != null)
        {
            if (element.Value == "yes" || element.Value == "y")
                m_ignoreBattleCap = true;
            else
                m_ignoreBattleCap = false;
        }
        else
            m_ignoreBattleCap = false;

		element = XMLHelper.GetElement("wave/once", xml);
		if(element != null) {
			if(element.Value == "yes" || element.Value == "y")
				m_isOnce = true;
			else 
				m_isOnce = false;
		}
		else
			m_isOnce = false;

        element = XMLHelper.GetElement("wave/id", xml);
        if (element != null)
        {
            if (!int.TryParse(element.Value, out m_waveId))
            {
                m_waveId = -1;
            }
        }
        else
            m_waveId = -1;
		
		element = XMLHelper.GetElement("wave/persistent", xml);
		if(element != null) {
			if(element.Value == "yes" || element.Value == "y")
				m_is_persistent = true;
			else
				m_is_persistent = false;
		}
		else
			m_is_persistent = default_is_persistent;
		
		
		
		//difficulty ranges
		m_difficulty = new List<RangeInt>();
		element = XMLHelper.GetElement("wave/difficulty", xml);
		if(element != null) {
			// "1:3,5" yields ranges 1..3 and 5..5; a part that fails to parse is dropped while the
			// others are kept, and anything after a second colon is ignored.
			string[] ranges = element.Value.Split(',');
			
			foreach(string range in ranges) {
				bool good = true;
				string[] range_vals = range.Split(':');
				int min, max;
				if(!int.TryParse(range_vals[0], out min)) {
                    if(GameManager.DEBUG_ENABLED)
						EventManager.RaiseOnDebugLog("Could not parse minimum value in difficulty range");

					good = false;
				}
				
				if(range_vals.Length > 1) {
					if(!int.TryParse(range_vals[1], out max)) {
                        if(GameManager.DEBUG_ENABLED)
							EventManager.RaiseOnDebugLog("Could not parse maximum value in difficulty range");
						good = false;
					}
				}
				else
					max = min;
				
				if(good) {
					RangeInt d = new RangeInt(min, max);
					m_difficulty.Add(d);
				}
			}
		}
		else{
            if(GameManager.DEBUG_ENABLED)
				EventManager.RaiseOnDebugLog("Could not find difficulty range definition for wave");
			return false;
		}

		IEnumerable<XElement> ens = XMLHelper.GetElements("wave/enemies/enemy", xml);
		if(ens != null) {
			m_enemies = new List<EnemyInstanceProperties>();
            m_enemies_count = new Dictionary<string, int>();

			foreach(XElement en in ens){
				EnemyInstanceProperties enprops = new EnemyInstanceProperties();
				// Entries whose own FromXML fails are logged and skipped, so the wave can end up
				// with fewer enemies than XML nodes.
				if(enprops.FromXML(en)) {
					m_enemies.Add(enprops);

                    // Loading must come before GetEnemyProperties, which is read twice below for
                    // the pickup flag and the name.
                    PropertiesManager.LoadEnemyProperties(enprops.m_enemyID);
                    // One enemy type with a pickup makes the whole wave luck-affected; this method
                    // only ever sets the flag to true.
                    if(PropertiesManager.GetEnemyProperties(enprops.m_enemyID).m_has_pickup)
                        m_affectedByLuck = true;

                    string enemyName = PropertiesManager.GetEnemyProperties(enprops.m_enemyID).m_enemy_name;

                    if(enemyName != null)
                    {
                        if(m_enemies_count.ContainsKey(enemyName))
                            m_enemies_count[enemyName]++;
                        else
                            m_enemies_count.Add(enemyName, 1);
                    }
                    else if(GameManager.DEBUG_ENABLED)
                    {
                        Debug.Log("Error in enemy name:" + enprops.m_enemyID);
                    }
                }
				else if(GameManager.DEBUG_ENABLED)
					EventManager.RaiseOnDebugLog("Could not load enemy instance properties for " + en.Name);
			}
		}
		else {
            if(GameManager.DEBUG_ENABLED)
				EventManager.RaiseOnDebugLog("Enemy list in wave is empty");
			return false;
		}
		
		element = XMLHelper.GetElement("wave/ufo", xml);
		if(element != null){
			//Has UFO
			m_ufo_enabled = true;
			
			//UFO Model
			if(element.Attribute("model") == null){
                if(GameManager.DEBUG_ENABLED)
					EventManager.RaiseOnDebugLog("UFO model not defined, using default");
				m_ufo_model = default_ufo_model;
			}
			else
				m_ufo_model = element.Attribute("model").Value;
			
			(ResourcePool.GetResource(m_ufo_model) as UFOEntity).SetInactive();
            
			//UFO Behaviour
			m_ufo_behaviour = new List<UFOBehaviourNode>();
			
			IEnumerable<XElement> behaviours = XMLHelper.GetElements("action", element);
			foreach(XElement behaviour in behaviours){
				bool good = true;
				
				UFOBehaviourNode node = new UFOBehaviourNode();
				
				if(behaviour.Attribute("type") != null){
					// An unrecognised type value leaves node.type at its default and does not mark
					// the node bad.
					switch(behaviour.Attribute("type").Value){
						case "move": node.type = UFOBehaviourType.MOVE; break;
						case "idle": node.type = UFOBehaviourType.IDLE; break;
						case "enter": node.type = UFOBehaviourType.ENTER; break;
						case "exit": node.type = UFOBehaviourType.EXIT; break;
						case "open": node.type = UFOBehaviourType.OPEN; break;
						case "close": node.type = UFOBehaviourType.CLOSE; break;
					}
				}else
					good = false;
						
				if(behaviour.Attribute("x") != null){
					if(!int.TryParse(behaviour.Attribute("x").Value, out node.position.x))
						good = false;
				}
				if(behaviour.Attribute("y") != null){
					if(!int.TryParse(behaviour.Attribute("y").Value, out node.position.y))
						good = false;
				}
				
				// The position is adjusted in place even for nodes that are later dropped for a
				// missing or bad time.
				NavigationGrid.RelativeToCenter(ref node.position.x, ref node.position.y, new Grid2(1, 1));
				
				if(behaviour.Attribute("time") != null){
                    // time is required for a node to be kept; x and y are optional.
                    if (!float.TryParse(behaviour.Attribute("time").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out node.time))
						good = false;
                }
                else
                    good = false;
				
				if(good)
					m_ufo_behaviour.Add(node);
			}
			
		}else{
			//Doesn't have UFO
			m_ufo_enabled = false;
		}

		// Runs only on a successful parse, after all enemies are collected.
		SortEnemyList();
		
		return true;
	}

    //Sort enemies by spawn time, so that they are spawned in time
    private void SortEnemyList()
    {
        // Ascending sort by spawn delay, then reversed, so the largest delay comes first and the
        // smallest last; List.Sort is not stable, so equal delays may come out in any order.
        m_enemies.Sort((EnemyInstanceProperties e1,EnemyInstanceProperties e2) =>
        {return e1.m_spawn_delay.CompareTo(e2.m_spawn_delay);  });
        m_enemies.Reverse();
    }
}

public struct Grid2
{
    public int x;
    public int y;
    public Grid2(int x, int y) {this.x = x; this.y = y; }
}

public struct RangeInt
{
    public int min;
    public int max;

    public RangeInt(int min, int max) { this.min = min; this.max = max;} 
    /// <summary>
    /// "4" sets 4..4 and "2:7" sets 2..7; on a failed parse it returns false with min or max
    /// already overwritten by TryParse.
    /// </summary>
    public bool FromString(string src)
    {
        string[] range_vals = src.Split(':');
        if (!int.TryParse(range_vals[0], out min))
        {
            return false;
        }

        if (range_vals.Length > 1)
        {
            if (!int.TryParse(range_vals[1], out max))
            {
                return false;
            }
        }
        else
        {
            max = min;
        }
        return true;
    }
}
