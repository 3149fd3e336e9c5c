using System.IO;

/// <summary>
/// The player's achievement progress, saved inside the profile (PlayerData.m_achievements).
/// </summary>
public class AchievementTracker
{
	/// <summary>
	/// Reads the tracker's block of a profile written in the given format version.
	/// </summary>
	public void Load(BinaryReader reader, int formatVersion)
	{
	}

	/// <summary>
	/// Writes the tracker's block of the profile; Load reads back what this writes.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
	}

	public void Reset()
	{
	}
}
