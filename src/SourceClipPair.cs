/*
 * Holds an AudioSource together with a clip string passed to the constructor.
 */
using UnityEngine;

public class SourceClipPair {
    public AudioSource m_source;
    public string m_clip;

    public SourceClipPair (AudioSource source, string clip)
    {
        m_source = source;
        m_clip = clip;
    }
}
