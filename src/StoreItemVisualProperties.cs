/// <summary>
/// What a store row shows for an item: whether it can be bought, whether it is maxed, the level
/// shown and the name of its buy button.
/// </summary>
public class StoreItemVisualProperties
{
	public bool m_enabled;
	public StoreItemProperties m_properties;
	public StoreItemType m_type;
	public bool m_maxed;
	public string m_buttonName;

	public StoreItemVisualProperties(bool enabled, StoreItemProperties properties, StoreItemType type, bool maxed, string buttonName)
	{
		m_enabled = enabled;
		m_properties = properties;
		m_type = type;
		m_maxed = maxed;
		m_buttonName = buttonName;
	}
}
