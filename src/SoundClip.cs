/*
 * Holds one named sound read from XML: a list of candidate AudioClips, its tags, a music or sound
 * type, and a flag for ignoring a global limit. FromXML fills the fields. It returns false when
 * id, wavs or tags is missing, keeping whatever was set before that point. Missing type or nolimit
 * elements get defaults. GetAudioAsset picks one of the candidates at random on each call.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public class SoundClip {

    public string m_clip_id;
    public System.Collections.Generic.List<AudioClip> m_tracks;
    public string[] m_tags;
    public SoundClipType m_type;
    public bool m_ignore_global_limit;

    public SoundClip()
    {
        
    }

    /// <summary>
    /// Needs m_tracks filled by a successful FromXML. The Count check is outside the try block.
    /// </summary>
    public AudioClip GetAudioAsset()
    {
        if (m_tracks.Count > 0)
        {
            try
            {
                // The integer Range excludes its upper bound. With 3 tracks the index is 0, 1 or
                // 2. A null entry in the list is returned as null.
                int index = UnityEngine.Random.Range(0, m_tracks.Count);
                return m_tracks[index];
            }
            catch (Exception e)
            {
                Debug.Log(string.Format("SoundClip Exception = {0}", e));
                return null;
            }
        }
        return null;
    }

    public bool FromXML(XElement xml)
    {
        if (xml.Attribute("id") != null)
        {
            m_clip_id = xml.Attribute("id").Value;

        }
        else
        {
            return false;
        }

        var elem = XMLHelper.GetElement("wavs", xml);
        if (elem != null)
        {
            // Names are split on commas without trimming. "a, b" looks up "a" and " b" with a
            // leading space.
            string[] parse = elem.Value.Split(',');
            m_tracks = new System.Collections.Generic.List<AudioClip>();
            foreach (string p in parse)
            {
                // Empty or single-space names add a null placeholder, keeping positions. "a,,b"
                // gives [a, null, b].
                if (p != string.Empty && p != " ")
                {
                    m_tracks.Add(ResourceManager.GetResource(p) as AudioClip);
                }
                else
                {
                    m_tracks.Add(null);
                }
            }
        }
        else
        {
            return false;
        }

        elem = XMLHelper.GetElement("tags", xml);
        if (elem != null)
        {
            m_tags = elem.Value.Split(',');
        }
        else
        {
            return false;
        }

        elem = XMLHelper.GetElement("type", xml);
        if (elem != null)
        {
            // The comparison is exact and case-sensitive. "Music" or any unknown value becomes
            // SOUND.
            if (elem.Value == "music" || elem.Value == "bgm")
            {
                m_type = SoundClipType.MUSIC;
            }
            else
            {
                m_type = SoundClipType.SOUND;
            }
        }
        else
        {
            m_type = SoundClipType.SOUND;
        }

        elem = XMLHelper.GetElement("nolimit", xml);
        if (elem != null)
        {
            // Only the exact values "y", "yes" and "true" turn the flag on.
            if (elem.Value == "y" || elem.Value == "yes" || elem.Value == "true")
            {
                m_ignore_global_limit = true;
            }
            else
            {
                m_ignore_global_limit = false;
            }
        }
        else
        {
            m_ignore_global_limit = false;
        }

        return true;
    }

}
