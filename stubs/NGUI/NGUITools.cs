// Stand-in for NGUI 2.x NGUITools: the helpers the game calls (SetActive, AddChild, PlaySound).
using UnityEngine;

public static class NGUITools
{
    static AudioSource s_audio;

    /// <summary>Unity 4's rule: the object's own flag; its children keep theirs.</summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
            go.SetActive(state);
    }

    /// <summary>A copy of the prefab under the parent, at its origin, unrotated, unscaled, on its layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        if (parent != null)
        {
            Transform t = go.transform;
            t.SetParent(parent.transform, false);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>Plays the clip on a shared "NGUITools" object and returns its source (null for no clip).</summary>
    public static AudioSource PlaySound(AudioClip clip)
    {
        if (clip == null)
            return null;
        if (s_audio == null)
            s_audio = new GameObject("NGUITools").AddComponent<AudioSource>();
        s_audio.clip = clip;
        s_audio.loop = false;
        s_audio.Play();
        return s_audio;
    }
}
