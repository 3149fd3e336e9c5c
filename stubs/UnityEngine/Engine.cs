// Stand-in for Unity's player loop: it keeps the live objects, calls the lifecycle messages by name on
// the most-derived declaration (private ones too), runs coroutines, defers Destroy to the end of the
// frame, builds scenes over frames and steps time. The host (host/) and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>One frame of the host: 1/30 s.</summary>
        public const float FrameTime = 1f / 30f;

        static List<GameObject> s_objects = new List<GameObject>();
        static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
        static List<Object> s_destroyQueue = new List<Object>();
        static List<Coroutine> s_coroutines = new List<Coroutine>();
        static List<Action> s_posted = new List<Action>();
        static List<KeyValuePair<string, AsyncOperation>> s_loads = new List<KeyValuePair<string, AsyncOperation>>();
        static Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        static Dictionary<string, Type> s_componentTypes = new Dictionary<string, Type>();
        static string s_root;

        public static int frameCount { get; private set; }
        public static bool quitRequested { get; private set; }
        public static bool paused { get; private set; }

        /// <summary>The project folder that holds Scenes/ and Resources/ (GAME_ROOT, else searched upwards).</summary>
        public static string rootPath
        {
            get
            {
                if (s_root == null)
                    s_root = FindRoot();
                return s_root;
            }
        }

        static string FindRoot()
        {
            string env = Environment.GetEnvironmentVariable("GAME_ROOT");
            if (!string.IsNullOrEmpty(env))
                return Path.GetFullPath(env);
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Scenes")) && Directory.Exists(Path.Combine(d.FullName, "Resources")))
                        return d.FullName;
            }
            return Directory.GetCurrentDirectory();
        }

        /// <summary>Runs the action at the start of the next frame (how plugins call back into the game).</summary>
        public static void Post(Action action) { s_posted.Add(action); }

        // ------------------------------------------------------------------ frame loop

        /// <summary>Builds the scene at once, as Unity does with the first scene.</summary>
        public static void LoadScene(string name) { SceneLoader.LoadScene(name); }

        public static void Step()
        {
            if (quitRequested)
                return;
            frameCount++;
            // Time moves by the fixed FrameTime on every step, while Unity's frame time follows
            // the real clock.
            Time.Advance(FrameTime);

            List<Action> posted = s_posted;
            s_posted = new List<Action>();
            foreach (Action action in posted)
                Guard(action);

            AdvanceLoads();
            RunStarts();
            // what was running when the frame began: an object shown during this frame updates from the next
            foreach (MonoBehaviour mb in s_behaviours.FindAll(b => b.m_started && Runs(b)))
                if (Runs(mb))
                    Invoke(mb, "Update");
            RunStarts();
            // Neither FixedUpdate nor LateUpdate is ever sent in this stub, unlike Unity, which
            // calls FixedUpdate on its physics steps and LateUpdate after all Updates of the
            // frame.
            AdvanceCoroutines();
            GUI.BeginFrame();
            // OnGUI runs only once per frame here, unlike Unity, which calls it several times a
            // frame, once for each GUI event such as layout, repaint and input.
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (mb.m_started && Runs(mb))
                    Invoke(mb, "OnGUI");
            GUI.EndFrame();
            FlushDestroyed();
            Input.EndFrame();
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.m_destroyed && mb.m_enabled && mb.m_gameObject.activeInHierarchy;
        }

        static void RunStarts()
        {
            for (int guard = 0; guard < 10 && s_pendingStart.Count > 0; guard++)
            {
                List<MonoBehaviour> pending = new List<MonoBehaviour>(s_pendingStart);
                bool any = false;
                foreach (MonoBehaviour mb in pending)
                {
                    if (mb.m_destroyed)
                    {
                        s_pendingStart.Remove(mb);
                        continue;
                    }
                    if (!Runs(mb))
                        continue;
                    s_pendingStart.Remove(mb);
                    mb.m_started = true;
                    any = true;
                    Invoke(mb, "Start");
                }
                if (!any)
                    break;
            }
        }

        /// <summary>Application.Quit: OnApplicationQuit to every active behaviour, then the scene goes.</summary>
        public static void Quit()
        {
            if (quitRequested)
                return;
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (Runs(mb))
                    Invoke(mb, "OnApplicationQuit");
            quitRequested = true;
            foreach (GameObject go in s_objects.ToArray())
                if (go.transform.m_parent == null && !go.m_destroyed)
                    DestroyNow(go);
        }

        /// <summary>The device sends the application to the background (true) or back (false).</summary>
        public static void Pause(bool pause)
        {
            if (paused == pause)
                return;
            paused = pause;
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (Runs(mb))
                    Invoke(mb, "OnApplicationPause", pause);
        }

        // ------------------------------------------------------------------ messages

        static MethodInfo Lookup(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found))
                return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount)
                    {
                        found = m;
                        break;
                    }
                }
            }
            s_methods[key] = found;
            return found;
        }

        internal static bool Invoke(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = Lookup(mb.GetType(), name, args.Length);
            if (m == null)
                return false;
            try
            {
                IEnumerator routine = m.Invoke(mb, args) as IEnumerator;
                if (routine != null)
                    StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        /// <summary>SendMessage: a method taking the value, else one taking nothing.</summary>
        internal static bool SendMessage(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = Lookup(mb.GetType(), name, 1);
            if (m != null && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                return Invoke(mb, name, value);
            return Invoke(mb, name);
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ------------------------------------------------------------------ objects and lifecycle

        internal static void Register(GameObject go) { s_objects.Add(go); }

        internal static List<GameObject> Objects() { return s_objects; }

        internal static string PathOf(Transform t)
        {
            string path = "";
            for (; t != null; t = t.m_parent)
                path = "/" + t.name + path;
            return path;
        }

        internal static List<Object> FindAll(Type type, bool firstOnly)
        {
            List<Object> found = new List<Object>();
            bool wantsObject = type.IsAssignableFrom(typeof(GameObject));
            foreach (GameObject go in s_objects)
            {
                if (!go.activeInHierarchy)
                    continue;
                if (wantsObject)
                    found.Add(go);
                foreach (Component c in go.m_components)
                    if (!c.m_destroyed && type.IsInstanceOfType(c))
                        found.Add(c);
                if (firstOnly && found.Count > 0)
                    break;
            }
            return found;
        }

        internal static Type FindComponentType(string name)
        {
            Type found;
            if (s_componentTypes.TryGetValue(name, out found))
                return found;
            foreach (Assembly assembly in System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Engine).Assembly).Assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                    {
                        found = t;
                        break;
                    }
                }
                if (found != null)
                    break;
            }
            s_componentTypes[name] = found;
            return found;
        }

        /// <summary>Makes the component without any message; the caller wakes it.</summary>
        internal static Component CreateComponent(Type type, GameObject go)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = go;
            go.m_components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
                s_behaviours.Add(mb);
            return c;
        }

        /// <summary>AddComponent on an active object runs Awake and OnEnable before it returns.</summary>
        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && c.m_gameObject.activeInHierarchy)
                Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                Invoke(mb, "Awake");
            }
            if (mb.m_enabled && !mb.m_onEnableSent && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
            {
                mb.m_onEnableSent = true;
                Invoke(mb, "OnEnable");
                if (!mb.m_started && !s_pendingStart.Contains(mb))
                    s_pendingStart.Add(mb);
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (mb.m_onEnableSent)
            {
                mb.m_onEnableSent = false;
                Invoke(mb, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool before)
        {
            bool after = go.activeInHierarchy;
            if (before == after)
                return;
            if (after)
                ActivateTree(go);
            else
                DeactivateTree(go);
        }

        internal static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_destroyed && go.activeInHierarchy)
                    Wake(mb);
            }
            foreach (Transform child in go.transform.m_children.ToArray())
                if (child.m_gameObject.activeInHierarchy)
                    ActivateTree(child.m_gameObject);
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                    Sleep(mb);
            }
            foreach (Transform child in go.transform.m_children.ToArray())
                DeactivateTree(child.m_gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb.m_destroyed || !mb.m_awoken || !mb.m_gameObject.activeInHierarchy)
                return;
            if (mb.m_enabled)
                Wake(mb);
            else
                Sleep(mb);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !obj.m_destroyed && !s_destroyQueue.Contains(obj))
                s_destroyQueue.Add(obj);
        }

        static void FlushDestroyed()
        {
            while (s_destroyQueue.Count > 0)
            {
                Object obj = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_destroyed)
                return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DeactivateTree(go);
                DestroyTree(go);
                if (go.transform.m_parent != null)
                    go.transform.m_parent.m_children.Remove(go.transform);
                return;
            }
            Component c = obj as Component;
            if (c is Transform)
            {
                DestroyNow(c.m_gameObject);
                return;
            }
            if (c != null)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    Sleep(mb);
                    if (mb.m_awoken)
                        Invoke(mb, "OnDestroy");
                    s_behaviours.Remove(mb);
                }
                c.m_destroyed = true;
                c.m_gameObject.m_components.Remove(c);
                return;
            }
            obj.m_destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.m_children.ToArray())
                DestroyTree(child.m_gameObject);
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    if (mb.m_awoken)
                        Invoke(mb, "OnDestroy");
                    s_behaviours.Remove(mb);
                }
                c.m_destroyed = true;
            }
            go.m_destroyed = true;
            s_objects.Remove(go);
        }

        // ------------------------------------------------------------------ Instantiate

        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).m_gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<GameObject> made = new List<GameObject>();
            GameObject copy = CloneTree(source, null, map, made);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                Component from = pair.Key as Component;
                if (from != null && !(from is Transform))
                    Serialization.CopyFields(from, (Component)pair.Value, map);
            }
            foreach (GameObject go in made)
                go.m_dormant = false;
            if (parent != null)
                copy.transform.SetParent(parent, false);
            if (copy.activeInHierarchy)
                ActivateTree(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
        {
            GameObject go = new GameObject(source.name, true);
            made.Add(go);
            go.tag = source.tag;
            go.layer = source.layer;
            go.m_activeSelf = source.m_activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.m_components)
                if (!(c is Transform) && !c.m_destroyed)
                    map[c] = CreateComponent(c.GetType(), go);
            if (parent != null)
            {
                go.transform.m_parent = parent;
                parent.m_children.Add(go.transform);
            }
            foreach (Transform child in source.transform.m_children)
                CloneTree(child.m_gameObject, go.transform, map, made);
            return go;
        }

        /// <summary>Prefab assets stay out of the scene: no messages, no lookups.</summary>
        internal static void MakeAsset(GameObject go)
        {
            s_objects.Remove(go);
            foreach (Component c in go.m_components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                    s_behaviours.Remove(mb);
            }
            foreach (Transform child in go.transform.m_children)
                MakeAsset(child.m_gameObject);
        }

        // ------------------------------------------------------------------ coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // The coroutine starts even when the owner's object is inactive, and its first step
            // runs at once, unlike Unity, which refuses with an error in that case. Such a
            // coroutine is dropped at the next AdvanceCoroutines, because its owner is not active
            // in the hierarchy.
            Coroutine co = new Coroutine();
            co.m_owner = owner;
            co.m_stack.Push(routine);
            Advance(co);
            if (!co.m_done)
                s_coroutines.Add(co);
            return co;
        }

        static void Stop(Coroutine co)
        {
            co.m_done = true;
            s_coroutines.Remove(co);
        }

        static void Advance(Coroutine co)
        {
            while (co.m_stack.Count > 0)
            {
                IEnumerator top = co.m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_done = true;
                    return;
                }
                if (!moved)
                {
                    co.m_stack.Pop();
                    continue;
                }
                object wait = top.Current;
                if (wait is IEnumerator)
                {
                    co.m_stack.Push((IEnumerator)wait);
                    continue;
                }
                co.m_wait = wait;
                if (wait is WaitForSeconds)
                    co.m_resumeAt = Time.time + ((WaitForSeconds)wait).m_seconds;
                return;
            }
            co.m_done = true;
        }

        static bool Ready(Coroutine co)
        {
            object wait = co.m_wait;
            if (wait is WaitForSeconds)
                return Time.time >= co.m_resumeAt;
            if (wait is AsyncOperation)
                return ((AsyncOperation)wait).isDone;
            if (wait is WWW)
                return ((WWW)wait).isDone;
            if (wait is Coroutine)
                return ((Coroutine)wait).m_done;
            return true;
        }

        static void AdvanceCoroutines()
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_done)
                    continue;
                if (co.m_owner.m_destroyed || !co.m_owner.m_gameObject.activeInHierarchy)
                {
                    Stop(co);
                    continue;
                }
                if (!Ready(co))
                    continue;
                Advance(co);
                if (co.m_done)
                    s_coroutines.Remove(co);
            }
        }

        // ------------------------------------------------------------------ scenes

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            s_loads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
            return op;
        }

        /// <summary>First frame: the file is read (progress 0.5); next frame: built and woken (exactly 1).</summary>
        static void AdvanceLoads()
        {
            foreach (KeyValuePair<string, AsyncOperation> load in s_loads.ToArray())
            {
                if (load.Value.progress < 0.5f)
                {
                    load.Value.progress = 0.5f;
                    continue;
                }
                s_loads.Remove(load);
                SceneLoader.LoadScene(load.Key);
                load.Value.progress = 1f;
                load.Value.isDone = true;
            }
        }
    }
}
