/// <summary>
/// Whether a sound definition follows the player's sound setting or the music setting.
/// </summary>
public enum SoundClipType
{
	SOUND,
	MUSIC
}
