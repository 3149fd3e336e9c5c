// Stand-in for UnityEngine's cameras, box-collider ray casts, renderers, materials, textures, meshes,
// animation clips and audio: they keep their state and do the geometry the game's input relies on;
// nothing is drawn and nothing is heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Plain camera mapping of the 1366x768 screen: orthographic (orthographicSize = half height) or perspective.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindAll(typeof(Camera), false))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.CompareTag("MainCamera"))
                        return c;
                }
                return null;
            }
        }

        float Aspect { get { return (float)Screen.width / Screen.height; } }
        float TanHalf { get { return Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        void Normalised(Vector3 p, out float nx, out float ny)
        {
            nx = p.x / Screen.width * 2f - 1f;
            ny = p.y / Screen.height * 2f - 1f;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float nx, ny;
            Normalised(position, out nx, out ny);
            Transform t = transform;
            if (orthographic)
            {
                Vector3 origin = t.position + t.right * (nx * orthographicSize * Aspect) + t.up * (ny * orthographicSize);
                return new Ray(origin, t.forward);
            }
            Vector3 dir = t.forward + t.right * (nx * TanHalf * Aspect) + t.up * (ny * TanHalf);
            return new Ray(t.position, dir);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Ray ray = ScreenPointToRay(position);
            if (orthographic)
                return ray.origin + transform.forward * position.z;
            float nx, ny;
            Normalised(position, out nx, out ny);
            Transform t = transform;
            return t.position + (t.forward + t.right * (nx * TanHalf * Aspect) + t.up * (ny * TanHalf)) * position.z;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float nx, ny;
            if (orthographic)
            {
                nx = local.x / (orthographicSize * Aspect);
                ny = local.y / orthographicSize;
            }
            else
            {
                float z = Math.Abs(local.z) < 1E-06f ? 1E-06f : local.z;
                nx = local.x / (z * TanHalf * Aspect);
                ny = local.y / (z * TanHalf);
            }
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, local.z);
        }
    }

    public struct Ray
    {
        Vector3 m_origin;
        Vector3 m_direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_origin = origin;
            m_direction = direction.normalized;
        }

        public Vector3 origin { get { return m_origin; } }
        public Vector3 direction { get { return m_direction; } }
        public Vector3 GetPoint(float distance) { return m_origin + m_direction * distance; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        internal virtual bool Intersect(Ray ray, out float distance)
        {
            distance = 0f;
            return false;
        }
    }

    /// <summary>An axis-aligned box: center and size in local units, scaled by the object's scale.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The box stays aligned to the world axes, so the object's rotation is ignored, unlike
        /// Unity, where a BoxCollider turns with its transform. Because tMin starts at 0, a ray
        /// that starts inside the box hits it at distance 0 here, whereas Unity's ray casts do not
        /// detect colliders that contain the ray's origin.
        /// </summary>
        internal override bool Intersect(Ray ray, out float distance)
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 s = transform.lossyScale;
            Vector3 half = new Vector3(Math.Abs(s.x * size.x), Math.Abs(s.y * size.y), Math.Abs(s.z * size.z)) * 0.5f;
            float tMin = 0f, tMax = float.PositiveInfinity;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { c.x - half.x, c.y - half.y, c.z - half.z };
            float[] hi = { c.x + half.x, c.y + half.y, c.z + half.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1E-09f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            distance = tMin;
            return tMin <= tMax;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// The overloads without a mask pass -1, so colliders on every layer are hit; Unity's
        /// defaults use Physics.DefaultRaycastLayers, which leaves out the Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, -1); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, -1); }

        /// <summary>The nearest enabled collider of an active object on a layer of the mask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
            hitInfo = default(RaycastHit);
            if (hits.Length == 0)
                return false;
            hitInfo = hits[0];
            foreach (RaycastHit h in hits)
                if (h.distance < hitInfo.distance)
                    hitInfo = h;
            return true;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Object o in Engine.FindAll(typeof(Collider), false))
            {
                Collider c = (Collider)o;
                float d;
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.Intersect(ray, out d) || d > distance)
                    continue;
                RaycastHit hit = new RaycastHit();
                hit.point = ray.GetPoint(d);
                hit.distance = d;
                hit.collider = c;
                hits.Add(hit);
            }
            return hits.ToArray();
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader carrying that name, never null, unlike Unity, which returns
        /// null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s = new Shader();
            s.name = name;
            return s;
        }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }
        public Color color { get; set; }
        public Texture mainTexture { get; set; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material m_material;

        public Material material
        {
            get
            {
                if (m_material == null)
                    m_material = new Material(Shader.Find("Diffuse"));
                return m_material;
            }
            set { m_material = value; }
        }

    }

    public class MeshRenderer : Renderer { }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { Alpha8, RGB24, RGBA32, ARGB32 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        /// <summary>Packs the textures in rows; returns each one's rectangle in UV units.</summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            Rect[] rects = new Rect[textures.Length];
            int x = 0, y = 0, row = 0;
            for (int i = 0; i < textures.Length; i++)
            {
                Texture2D t = textures[i];
                if (x + t.width > maximumAtlasSize)
                {
                    x = 0;
                    y += row + padding;
                    row = 0;
                }
                rects[i] = new Rect((float)x / maximumAtlasSize, (float)y / maximumAtlasSize, (float)t.width / maximumAtlasSize, (float)t.height / maximumAtlasSize);
                x += t.width + padding;
                row = Math.Max(row, t.height);
            }
            // The atlas always takes the full maximumAtlasSize and no pixels are copied. Unity
            // sizes the atlas to its contents and shrinks the textures when they do not fit, which
            // never happens here, so rectangles can run past 1 when the rows overflow.
            width = maximumAtlasSize;
            height = maximumAtlasSize;
            return rects;
        }

        /// <summary>The PNG signature and IHDR chunk with the size, all FromPng reads; no pixels are kept.</summary>
        public byte[] EncodeToPNG()
        {
            byte[] png = new byte[33];
            new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82 }.CopyTo(png, 0);
            for (int i = 0; i < 4; i++)
            {
                png[16 + i] = (byte)(width >> (24 - 8 * i));
                png[20 + i] = (byte)(height >> (24 - 8 * i));
            }
            png[24] = 8;
            png[25] = 6;
            return png;
        }

        /// <summary>Takes the size from the PNG header.</summary>
        public bool LoadImage(byte[] data)
        {
            // Any data is accepted and true is returned, and data shorter than 24 bytes gives a
            // 1x1 texture, whereas Unity returns false when it cannot decode the image.
            Texture2D read = FromPng(data);
            width = read.width;
            height = read.height;
            return true;
        }

        /// <summary>The size from the PNG header; the pixels are not needed.</summary>
        internal static Texture2D FromPng(byte[] png)
        {
            int w = png.Length >= 24 ? (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19] : 1;
            int h = png.Length >= 24 ? (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23] : 1;
            return new Texture2D(w, h);
        }
    }

    public class Mesh : Object
    {
        public int vertexCount { get; set; }
        public int[] triangles { get; set; }
    }

    public class MeshFilter : Component
    {
        public int vertexCount;
        Mesh m_mesh;

        public Mesh mesh
        {
            get
            {
                if (m_mesh == null)
                    m_mesh = new Mesh { vertexCount = vertexCount, triangles = new int[vertexCount] };
                return m_mesh;
            }
            set { m_mesh = value; }
        }
    }

    /// <summary>Named clips "name:seconds" or "name:loop"; a clip plays for its length.</summary>
    public class Animation : Behaviour
    {
        public string[] clips = new string[0];
        string m_playing;
        float m_until;

        float Length(string clip)
        {
            foreach (string entry in clips)
            {
                string[] parts = entry.Split(':');
                if (parts[0] == clip)
                    return parts.Length < 2 || parts[1] == "loop" ? float.PositiveInfinity : float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
            }
            return -1f;
        }

        public bool Play() { return clips.Length > 0 && Play(clips[0].Split(':')[0]); }

        public bool Play(string animation)
        {
            float length = Length(animation);
            if (length < 0f)
                return false;
            m_playing = animation;
            m_until = Time.time + length;
            return true;
        }

        /// <summary>
        /// Switches to the clip at once without blending, unlike Unity's CrossFade, which fades the
        /// new clip in over a period while the others fade out.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }

        public void Stop() { m_playing = null; }

        public bool isPlaying { get { return m_playing != null && Time.time < m_until; } }

        public bool IsPlaying(string name) { return isPlaying && m_playing == name; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }

        /// <summary>The length from the WAV header (byte rate at 28, data size at 40).</summary>
        internal static AudioClip FromWav(byte[] wav)
        {
            AudioClip clip = new AudioClip();
            int byteRate = wav.Length >= 44 ? BitConverter.ToInt32(wav, 28) : 0;
            int size = wav.Length >= 44 ? BitConverter.ToInt32(wav, 40) : 0;
            clip.length = byteRate > 0 ? (float)size / byteRate : 0f;
            return clip;
        }
    }

    /// <summary>Keeps the play state: a clip plays for its length (or forever when looping).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        float m_until;
        float m_pausedLeft = -1f;

        public bool isPlaying { get { return clip != null && Time.realtimeSinceStartup < m_until && m_pausedLeft < 0f; } }

        public void Play()
        {
            m_pausedLeft = -1f;
            m_until = clip == null ? 0f : (loop ? float.PositiveInfinity : Time.realtimeSinceStartup + clip.length);
        }

        public void PlayDelayed(float delay)
        {
            m_pausedLeft = -1f;
            m_until = clip == null ? 0f : (loop ? float.PositiveInfinity : Time.realtimeSinceStartup + delay + clip.length);
        }

        public void Stop()
        {
            m_until = 0f;
            m_pausedLeft = -1f;
        }

        public void Pause()
        {
            if (isPlaying)
                m_pausedLeft = m_until - Time.realtimeSinceStartup;
        }


        /// <summary>
        /// Does nothing in this stub; Unity creates a temporary object with an AudioSource at the
        /// position, plays the clip and then destroys that object.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }
}
