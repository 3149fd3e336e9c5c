using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Serves the game's data files. It lives in the first scene; GetFile works from Awake on, before
/// StartLoading, because the files come from Resources. StartLoading only tells the splash, on a
/// later frame, that the files are ready.
/// </summary>
public class FileManager : MonoBehaviour
{
	public static FileManager m_instance;

	/// <summary>
	/// The A/B test group of this player.
	/// </summary>
	public string userGroup = "A";

	/// <summary>
	/// Parsed files by id; a missing file is kept as null so it is not looked up again.
	/// </summary>
	private Dictionary<string, XDocument> m_files = new Dictionary<string, XDocument>();

	private bool m_loading;
	private int m_loadingStartFrame;
	private float m_loadingStartTime;

	private void Awake()
	{
		m_instance = this;
	}

	private void Update()
	{
		if (m_loading && Time.frameCount > m_loadingStartFrame)
		{
			m_loading = false;
			EventManager.RaiseOnFileManagerReady(false, 0f, Time.realtimeSinceStartup - m_loadingStartTime, string.Empty);
		}
	}

	public void StartLoading()
	{
		m_loading = true;
		m_loadingStartFrame = Time.frameCount;
		m_loadingStartTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// The XML text asset Resources/&lt;id&gt; as a document, or null when there is none.
	/// </summary>
	public XDocument GetFile(string id)
	{
		XDocument doc;
		if (!m_files.TryGetValue(id, out doc))
		{
			TextAsset asset = Resources.Load(id) as TextAsset;
			doc = asset != null ? XDocument.Parse(asset.text) : null;
			m_files[id] = doc;
		}
		return doc;
	}
}
