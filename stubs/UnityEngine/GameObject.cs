// Stand-in for UnityEngine.GameObject: components, the active flags with Unity's lifecycle messages,
// and the lookups by name and type.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        /// <summary>Set while a scene or clone is being built, and for prefab assets: never active.</summary>
        internal bool m_dormant;
        Transform m_transform;

        /// <summary>
        /// Any text can be assigned to this field, unlike Unity, whose tag setter rejects a tag
        /// that is not defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool dormant)
        {
            m_name = name;
            m_dormant = dormant;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            Engine.Register(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                {
                    GameObject g = t.m_gameObject;
                    if (!g.m_activeSelf || g.m_dormant || g.m_destroyed)
                        return false;
                }
                return true;
            }
        }

        [Obsolete("use activeSelf/activeInHierarchy")]
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed)
                return;
            bool before = activeInHierarchy;
            m_activeSelf = value;
            Engine.ActiveChanged(this, before);
        }

        /// <summary>Sets the flag of this object and of every descendant.</summary>
        public void SetActiveRecursively(bool state)
        {
            bool before = activeInHierarchy;
            SetSelfRecursively(this, state);
            Engine.ActiveChanged(this, before);
        }

        static void SetSelfRecursively(GameObject go, bool state)
        {
            go.m_activeSelf = state;
            foreach (Transform child in go.m_transform.m_children)
                SetSelfRecursively(child.m_gameObject, state);
        }

        /// <summary>
        /// Any string is simply compared here, unlike Unity, which logs an error when the tag is
        /// not defined.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Finds the class by name, as Unity's string form does.</summary>
        public Component AddComponent(string className)
        {
            Type type = Engine.FindComponentType(className);
            if (type == null)
            {
                Debug.LogError("AddComponent: no class named " + className);
                return null;
            }
            return AddComponent(type);
        }

        public Component AddComponent(Type type)
        {
            // Only the first type that each RequireComponent names is added, unlike Unity's
            // attribute, which can name up to three types and adds each one that is missing.
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                    AddComponent(require.m_Type0);
            }
            Component c = Engine.CreateComponent(type, this);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_components)
                if (!c.m_destroyed && c is T)
                    list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return m_transform.FirstInChildren<T>(); }

        public T[] GetComponentsInChildren<T>() { return m_transform.AllInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_transform.AllInChildren<T>(includeInactive); }

        public Animation animation { get { return GetComponent<Animation>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        /// <summary>Calls the method on every behaviour of this object that has it.</summary>
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_destroyed)
                    received |= Engine.SendMessage(mb, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }

        /// <summary>Active objects only; a name with '/' is matched as the end of a hierarchy path.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.Objects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (name.IndexOf('/') < 0 ? go.name == name : Engine.PathOf(go.transform).EndsWith("/" + name.TrimStart('/')))
                    return go;
            }
            return null;
        }
    }
}
