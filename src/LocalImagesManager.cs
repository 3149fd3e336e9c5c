using System.IO;
using UnityEngine;

/// <summary>
/// Keeps downloaded images on the device, one folder per data version, so an image is downloaded
/// again only when the data version changes.
/// </summary>
public class LocalImagesManager
{
	public static LocalImagesManager m_instance = new LocalImagesManager();

	/// <summary>
	/// The image saved under this name for this data version, or null when there is none.
	/// </summary>
	public Texture2D GetImage(string file, string dataVersion)
	{
		string path = GetPath(file, dataVersion);
		if (!File.Exists(path))
		{
			return null;
		}
		Texture2D texture = new Texture2D(1, 1);
		texture.LoadImage(File.ReadAllBytes(path));
		return texture;
	}

	public void SaveImage(Texture2D texture, string file, string dataVersion)
	{
		string path = GetPath(file, dataVersion);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, texture.EncodeToPNG());
	}

	private string GetPath(string file, string dataVersion)
	{
		return Path.Combine(Application.persistentDataPath, "Images", dataVersion, file);
	}
}
