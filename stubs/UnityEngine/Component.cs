// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour. The lifecycle messages (Awake,
// OnEnable, Start, Update, OnGUI, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit) are
// called by name by the engine loop (Engine.cs), as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        [Obsolete("use gameObject.activeInHierarchy")]
        public bool active
        {
            get { return m_gameObject.activeInHierarchy; }
            set { m_gameObject.SetActive(value); }
        }

        public bool CompareTag(string t) { return m_gameObject.tag == t; }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return transform.FirstInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return transform.AllInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return transform.AllInChildren<T>(includeInactive); }

        public Animation animation { get { return m_gameObject.animation; } }
        public Renderer renderer { get { return m_gameObject.renderer; } }
        public Collider collider { get { return m_gameObject.collider; } }
        public Camera camera { get { return m_gameObject.camera; } }
        public AudioSource audio { get { return m_gameObject.audio; } }

        public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                    return;
                m_enabled = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_onEnableSent;
        internal bool m_started;

        /// <summary>
        /// Only StartCoroutine is offered here. Unity's MonoBehaviour also has StopCoroutine,
        /// StopAllCoroutines and the Invoke family.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

    }

    public sealed class Coroutine
    {
        internal MonoBehaviour m_owner;
        internal bool m_done;
        internal object m_wait;
        internal float m_resumeAt;
        internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
