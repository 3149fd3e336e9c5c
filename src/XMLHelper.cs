using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// Reads the game's XML files. Paths are element names separated by '/'; on an XDocument the first
/// name is the root element ("game/killstreak/time"), on an XElement the path starts below it
/// ("grid/sizex"). "*" stands for every child element. A null document, element or attribute gives
/// the default (null for elements, an empty list for GetElements), so callers may pass missing nodes
/// on. Numbers are read with the invariant culture.
/// </summary>
public static class XMLHelper
{
	public static XElement GetElement(string path, XDocument doc)
	{
		return GetElements(path, doc).FirstOrDefault();
	}

	public static XElement GetElement(string path, XElement node)
	{
		return GetElements(path, node).FirstOrDefault();
	}

	public static IEnumerable<XElement> GetElements(string path, XDocument doc)
	{
		if (doc == null || doc.Root == null)
		{
			return Enumerable.Empty<XElement>();
		}
		string[] names = path.Split('/');
		if (names[0] != doc.Root.Name.LocalName)
		{
			return Enumerable.Empty<XElement>();
		}
		return Walk(new XElement[] { doc.Root }, names, 1);
	}

	public static IEnumerable<XElement> GetElements(string path, XElement node)
	{
		if (node == null)
		{
			return Enumerable.Empty<XElement>();
		}
		return Walk(new XElement[] { node }, path.Split('/'), 0);
	}

	private static IEnumerable<XElement> Walk(IEnumerable<XElement> nodes, string[] names, int index)
	{
		for (int i = index; i < names.Length; i++)
		{
			string name = names[i];
			nodes = name == "*" ? nodes.Elements() : nodes.Elements(name);
		}
		return nodes.ToList();
	}

	/// <summary>
	/// Loads the XML resource with this id through the FileManager.
	/// </summary>
	public static XDocument LoadResource(string id)
	{
		return FileManager.m_instance.GetFile(id);
	}

	public static string GetAttributeString(this XElement node, string name, string defaultValue = "")
	{
		XAttribute attribute = node != null ? node.Attribute(name) : null;
		return attribute != null ? attribute.Value : defaultValue;
	}

	public static int GetAttributeInt(this XElement node, string name, int defaultValue = 0)
	{
		int value;
		XAttribute attribute = node != null ? node.Attribute(name) : null;
		if (attribute != null && int.TryParse(attribute.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return defaultValue;
	}

	public static float GetAttributeFloat(this XElement node, string name, float defaultValue = 0f)
	{
		float value;
		XAttribute attribute = node != null ? node.Attribute(name) : null;
		if (attribute != null && float.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return defaultValue;
	}

	/// <summary>
	/// "true" or "false" in any case; anything else gives the default.
	/// </summary>
	public static bool GetAttributeBool(this XElement node, string name, bool defaultValue = false)
	{
		bool value;
		XAttribute attribute = node != null ? node.Attribute(name) : null;
		if (attribute != null && bool.TryParse(attribute.Value, out value))
		{
			return value;
		}
		return defaultValue;
	}
}
