/*
 * Plays one looping background track at a time through SoundManager on this object's required
 * AudioSource. The last requested track is kept in m_currentTrack. Play stores the track even when
 * the PlayerData.music setting is off, so a later TurnMusic or ActivateMusic with turnOn true
 * starts that last track.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicManager : MonoBehaviour
{
    public enum Track
    {
        NONE = -1,
        MENU,
        GAME,
        STORE
    }

    public const string SOUND_ID_MENU_MUSIC = "MENU_MUSIC";
    public const string SOUND_ID_GAME_MUSIC = "GAME_MUSIC";
    public const string SOUND_ID_STORE_MUSIC = "STORE_MUSIC";

    private Track m_currentTrack = Track.NONE;

    #region Top Level Methods

    // Use this for initialization
    public void Awake()
    {
    }
    // Use this for initialization
    public void Start()
    {

    }
    public void OnEnable()
    {
    }
    public void OnDisable()
    {
    }

    // Update is called once per frame
    public void Update()
    {
    }
    #endregion

    #region Primary Methods

    public void Play(Track track)
    {
        // Asking again for the track that is already playing does nothing. A different track, or
        // the same one after it stopped, falls through and restarts.
        if (m_currentTrack == track && SoundManager.IsPlaying(audio))
        {
            return;
        }

        m_currentTrack = track;

        if (!PlayerData.music)
        {
            return;
        }

        SoundManager.StopSound(audio);
        // Track.NONE matches no case, so playing NONE only stops the current music.
        switch (m_currentTrack)
        {
            case Track.MENU:
                SoundManager.PlaySound(audio, SOUND_ID_MENU_MUSIC, true, true, 0f);
                break;
            case Track.GAME:
                SoundManager.PlaySound(audio, SOUND_ID_GAME_MUSIC, true, true, 0f);
                break;
            case Track.STORE:
                SoundManager.PlaySound(audio, SOUND_ID_STORE_MUSIC, true, true, 0f);
                break;
        }
    }
    public void Stop()
    {
        SoundManager.StopSound(audio);
    }
    public void Pause()
    {
        SoundManager.PauseSound(audio);
    }

    /// <summary>
    /// Reports playing if either SoundManager or the AudioSource itself says so.
    /// </summary>
    public bool IsPlaying()
    {
        if (SoundManager.IsPlaying(audio))
        {
            return true;
        }

        if (audio.isPlaying)
        {
            return true;
        }

        return false;
    }

    public void TurnMusic(bool turnOn = true)
    {
        if (!PlayerData.music)
        {
            SoundManager.StopSound(audio);
            return;
        }

        if (turnOn)
        {
            Play(m_currentTrack);
        }

    }

    /// <summary>
    /// Does not check PlayerData.music itself. With music off, Play only records the track and
    /// returns without starting it.
    /// </summary>
    public void ActivateMusic(bool turnOn)
    {	
		if(turnOn)
		{
            Play(m_currentTrack);
		}
		else
		{
			SoundManager.StopSound(audio);	
		}		
	}	
    #endregion
}
