using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

/// <summary>
/// The effect of each permanent upgrade per level ("luck", "scavenge", "pickup_gold", ...).
/// </summary>
public class PermanentUpgradesProperties
{
	/// <summary>
	/// The modifiers of one upgrade, one per level from level 0.
	/// </summary>
	public class UpgradeProperty
	{
		private List<float> m_modifiers = new List<float>();

		public UpgradeProperty(string modifiers)
		{
			foreach (string value in modifiers.Split(','))
			{
				m_modifiers.Add(float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// The modifier at this level; 0 for a level outside the list (callers pass level - 1 at
		/// level 0).
		/// </summary>
		public float GetModifier(int level)
		{
			if (level < 0 || level >= m_modifiers.Count)
			{
				return 0f;
			}
			return m_modifiers[level];
		}
	}

	private Dictionary<string, UpgradeProperty> m_properties = new Dictionary<string, UpgradeProperty>();

	/// <summary>
	/// Reads, under the &lt;player&gt; root of Player/Player,
	/// &lt;permanent_upgrades&gt;&lt;upgrade name="luck" modifiers="0,0.05,0.1"/&gt;...
	/// &lt;/permanent_upgrades&gt;, replacing what an earlier call read.
	/// </summary>
	public void FromXml(XElement playerRoot)
	{
		m_properties.Clear();
		foreach (XElement el in XMLHelper.GetElements("permanent_upgrades/upgrade", playerRoot))
		{
			m_properties[XMLHelper.GetAttributeString(el, "name", string.Empty)] = new UpgradeProperty(XMLHelper.GetAttributeString(el, "modifiers", "0"));
		}
	}

	public UpgradeProperty GetProperty(string name)
	{
		return m_properties[name];
	}
}
