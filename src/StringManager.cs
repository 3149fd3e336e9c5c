using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// The game's texts by id. Files are read through the FileManager in the form
/// &lt;strings&gt;&lt;string id="KEY"&gt;text&lt;/string&gt;...&lt;/strings&gt;. A file loaded as base goes
/// into the base table (English under another language); the others go into the main table, so a
/// text missing from the chosen language falls back to the base one.
/// </summary>
public class StringManager
{
	private static StringManager m_instance;

	private Dictionary<string, string> m_strings = new Dictionary<string, string>();
	private Dictionary<string, string> m_baseStrings = new Dictionary<string, string>();

	public static StringManager Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = new StringManager();
			}
			return m_instance;
		}
	}

	/// <summary>
	/// Adds the texts of the file to the base table when asBase, else to the main table; an id loaded
	/// again takes the newer text.
	/// </summary>
	public void LoadDynamic(string path, bool asBase)
	{
		Dictionary<string, string> table = asBase ? m_baseStrings : m_strings;
		XDocument doc = FileManager.m_instance.GetFile(path);
		foreach (XElement node in XMLHelper.GetElements("strings/string", doc))
		{
			table[XMLHelper.GetAttributeString(node, "id", string.Empty)] = node.Value;
		}
	}

	/// <summary>
	/// The text from the main table, else from the base table, else the id itself.
	/// </summary>
	public string GetString(string id)
	{
		string text;
		if (m_strings.TryGetValue(id, out text) || m_baseStrings.TryGetValue(id, out text))
		{
			return text;
		}
		return id;
	}
}
