using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Plays the sound definitions of the sound list "Game/Sounds" by id, each through SoundClip.FromXML:
/// &lt;sounds&gt;&lt;sound id="ID"&gt;&lt;wavs&gt;Sounds/a,Sounds/b&lt;/wavs&gt;&lt;tags&gt;ui&lt;/tags&gt;
/// &lt;type&gt;music&lt;/type&gt;&lt;nolimit&gt;yes&lt;/nolimit&gt;&lt;/sound&gt;...&lt;/sounds&gt;
/// (type and nolimit optional). Sounds play only while PlayerData.sound is on, music only while
/// PlayerData.music is on. An empty or unknown id does nothing.
/// </summary>
public static class SoundManager
{
	private const string SOUNDS_FILE = "Game/Sounds";

	private static Dictionary<string, SoundClip> m_clips = new Dictionary<string, SoundClip>();

	/// <summary>
	/// Each source with the id of the clip it was last given.
	/// </summary>
	private static List<SourceClipPair> m_playing = new List<SourceClipPair>();

	public static void Load()
	{
		m_clips.Clear();
		XDocument doc = FileManager.m_instance.GetFile(SOUNDS_FILE);
		foreach (XElement node in XMLHelper.GetElements("sounds/sound", doc))
		{
			SoundClip clip = new SoundClip();
			if (clip.FromXML(node))
			{
				m_clips[clip.m_clip_id] = clip;
			}
		}
	}

	/// <summary>
	/// Plays one of the clip's tracks on source after delay seconds. music marks the call as music,
	/// like a clip of type MUSIC, so it follows the music setting.
	/// </summary>
	public static void PlaySound(AudioSource source, string id, bool loop, bool music = false, float delay = 0f)
	{
		SoundClip clip;
		if (string.IsNullOrEmpty(id) || !m_clips.TryGetValue(id, out clip))
		{
			return;
		}
		if (!IsAllowed(clip, music))
		{
			return;
		}

		source.clip = clip.GetAudioAsset();
		source.loop = loop;
		source.PlayDelayed(delay);

		SourceClipPair pair = GetPair(source);
		if (pair == null)
		{
			m_playing.Add(new SourceClipPair(source, id));
		}
		else
		{
			pair.m_clip = id;
		}
	}

	/// <summary>
	/// Plays one of the clip's tracks once at a world position, on no particular source.
	/// </summary>
	public static void PlayStatic(string id, Vector3 position)
	{
		SoundClip clip;
		if (string.IsNullOrEmpty(id) || !m_clips.TryGetValue(id, out clip))
		{
			return;
		}
		if (IsAllowed(clip, false))
		{
			AudioSource.PlayClipAtPoint(clip.GetAudioAsset(), position);
		}
	}

	public static void StopSound(AudioSource source)
	{
		source.Stop();
		SourceClipPair pair = GetPair(source);
		if (pair != null)
		{
			m_playing.Remove(pair);
		}
	}

	public static void PauseSound(AudioSource source)
	{
		source.Pause();
	}

	/// <summary>
	/// True while source plays a clip that PlaySound gave it.
	/// </summary>
	public static bool IsPlaying(AudioSource source)
	{
		return GetPair(source) != null && source.isPlaying;
	}

	/// <summary>
	/// Follows a change of the sound setting: turning it off stops every source that plays a sound
	/// (music goes on). Nothing restarts when it is turned on again, paused or not.
	/// </summary>
	public static void TurnSound(bool turnOn, bool notPaused)
	{
		if (turnOn)
		{
			return;
		}
		foreach (SourceClipPair pair in m_playing.ToArray())
		{
			SoundClip clip;
			if (pair.m_source != null && m_clips.TryGetValue(pair.m_clip, out clip) && clip.m_type == SoundClipType.SOUND)
			{
				StopSound(pair.m_source);
			}
		}
	}

	private static bool IsAllowed(SoundClip clip, bool music)
	{
		if (music || clip.m_type == SoundClipType.MUSIC)
		{
			return PlayerData.music;
		}
		return PlayerData.sound;
	}

	private static SourceClipPair GetPair(AudioSource source)
	{
		foreach (SourceClipPair pair in m_playing)
		{
			if (pair.m_source == source)
			{
				return pair;
			}
		}
		return null;
	}
}
