// Stand-in for Unity's scene and prefab files: reads the plain text format of Scenes/<name>.scene and
// Resources/<id>.prefab. One object a line, children indented by two spaces:
//   Name [active=false] [tag=T] [layer=N] | Component field=value ... | Component ...
// A value is converted to the field's type; "@Name" (or "@A/B") names an object of the same file,
// any other value for an Object field names a Resources asset; lists are comma-separated; quotes
// keep spaces.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class SceneLoader
    {
        sealed class Pending
        {
            public Component component;
            public string field;
            public string value;
        }

        internal static void LoadScene(string name)
        {
            string path = Path.Combine(Engine.rootPath, "Scenes", name + ".scene");
            if (!File.Exists(path))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: no " + path);
                return;
            }
            List<GameObject> roots = Build(path);
            foreach (GameObject root in roots)
                if (root.activeInHierarchy)
                    Engine.ActivateTree(root);
        }

        /// <summary>The prefab asset: a dormant object tree that only Instantiate brings to life.</summary>
        internal static GameObject LoadPrefab(string path)
        {
            List<GameObject> roots = Build(path);
            if (roots.Count == 0)
                return null;
            foreach (GameObject root in roots)
            {
                Engine.MakeAsset(root);
                root.m_dormant = true;
            }
            return roots[0];
        }

        static List<GameObject> Build(string path)
        {
            List<GameObject> roots = new List<GameObject>();
            List<GameObject> all = new List<GameObject>();
            List<Pending> pending = new List<Pending>();
            List<Transform> stack = new List<Transform>();
            int lineNumber = 0;
            foreach (string raw in File.ReadAllLines(path))
            {
                lineNumber++;
                string trimmed = raw.Trim();
                if (trimmed.Length == 0 || trimmed.StartsWith("#"))
                    continue;
                int depth = (raw.Length - raw.TrimStart(' ').Length) / 2;
                List<string> segments = SplitOutsideQuotes(trimmed, '|');
                List<string> head = Tokens(segments[0]);
                GameObject go = new GameObject(head[0], true);
                all.Add(go);
                for (int i = 1; i < head.Count; i++)
                {
                    string key, value;
                    Split(head[i], out key, out value);
                    if (key == "active")
                        go.m_activeSelf = bool.Parse(value);
                    else if (key == "tag")
                        go.tag = value;
                    else if (key == "layer")
                        go.layer = int.Parse(value, CultureInfo.InvariantCulture);
                    else if (key == "position")
                        go.transform.localPosition = (Vector3)Serialization.ParseValue(typeof(Vector3), value);
                    else if (key == "rotation")
                        go.transform.localRotation = Quaternion.Euler((Vector3)Serialization.ParseValue(typeof(Vector3), value));
                    else if (key == "scale")
                        go.transform.localScale = (Vector3)Serialization.ParseValue(typeof(Vector3), value);
                    else
                        throw new FormatException(path + ":" + lineNumber + ": unknown object property " + key);
                }
                if (depth > stack.Count)
                    throw new FormatException(path + ":" + lineNumber + ": indented too deep");
                stack.RemoveRange(depth, stack.Count - depth);
                if (depth > 0)
                {
                    go.transform.m_parent = stack[depth - 1];
                    stack[depth - 1].m_children.Add(go.transform);
                }
                else
                {
                    roots.Add(go);
                }
                stack.Add(go.transform);

                for (int s = 1; s < segments.Count; s++)
                {
                    List<string> tokens = Tokens(segments[s]);
                    Type type = Engine.FindComponentType(tokens[0]);
                    if (type == null)
                        throw new FormatException(path + ":" + lineNumber + ": no component class " + tokens[0]);
                    Component c = type == typeof(Transform) ? go.transform : go.GetComponent(type) ?? Engine.CreateComponent(type, go);
                    for (int i = 1; i < tokens.Count; i++)
                    {
                        Pending p = new Pending();
                        p.component = c;
                        Split(tokens[i], out p.field, out p.value);
                        if (p.field == "enabled" && c is Behaviour)
                            ((Behaviour)c).m_enabled = bool.Parse(p.value);
                        else
                            pending.Add(p);
                    }
                }
            }
            foreach (Pending p in pending)
            {
                try
                {
                    Serialization.SetMember(p.component, p.field, p.value, all);
                }
                catch (Exception e)
                {
                    throw new FormatException(path + ": " + p.component.name + "." + p.component.GetType().Name + "." + p.field + "=" + p.value + ": " + e.Message, e);
                }
            }
            foreach (GameObject go in all)
                go.m_dormant = false;
            return roots;
        }

        static void Split(string token, out string key, out string value)
        {
            int eq = token.IndexOf('=');
            if (eq < 0)
                throw new FormatException("expected name=value, got " + token);
            key = token.Substring(0, eq);
            value = token.Substring(eq + 1);
        }

        static List<string> SplitOutsideQuotes(string line, char separator)
        {
            List<string> parts = new List<string>();
            StringBuilder current = new StringBuilder();
            bool quoted = false;
            foreach (char ch in line)
            {
                if (ch == '"')
                    quoted = !quoted;
                if (ch == separator && !quoted)
                {
                    parts.Add(current.ToString().Trim());
                    current.Length = 0;
                }
                else
                {
                    current.Append(ch);
                }
            }
            parts.Add(current.ToString().Trim());
            return parts;
        }

        /// <summary>Whitespace-separated tokens; "quoted text" keeps its spaces and loses its quotes.</summary>
        static List<string> Tokens(string segment)
        {
            List<string> tokens = new List<string>();
            StringBuilder current = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in segment)
            {
                if (ch == '"')
                {
                    quoted = !quoted;
                    any = true;
                    continue;
                }
                if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (any)
                        tokens.Add(current.ToString());
                    current.Length = 0;
                    any = false;
                    continue;
                }
                current.Append(ch);
                any = true;
            }
            if (any)
                tokens.Add(current.ToString());
            return tokens;
        }
    }

    /// <summary>Inspector values: set from the scene text, copied by Instantiate as Unity serializes them.</summary>
    internal static class Serialization
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static void SetMember(Component c, string name, string text, List<GameObject> scope)
        {
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Members);
                if (f != null)
                {
                    f.SetValue(c, Convert(f.FieldType, text, scope));
                    return;
                }
                PropertyInfo p = t.GetProperty(name, Members);
                // Unity fills a component only through its serialized fields, but here a writable
                // property of the same name is set when no field matches, so its setter code runs
                // during loading.
                if (p != null && p.CanWrite)
                {
                    p.SetValue(c, Convert(p.PropertyType, text, scope));
                    return;
                }
            }
            throw new MissingFieldException(c.GetType().Name, name);
        }

        static object Convert(Type type, string text, List<GameObject> scope)
        {
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                string[] parts = text.Length == 0 ? new string[0] : text.Split(',');
                Array array = Array.CreateInstance(element, parts.Length);
                for (int i = 0; i < parts.Length; i++)
                    array.SetValue(Convert(element, parts[i].Trim(), scope), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                if (text.Length > 0)
                    foreach (string part in text.Split(','))
                        list.Add(Convert(element, part.Trim(), scope));
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
                return Reference(type, text, scope);
            return ParseValue(type, text);
        }

        static Object Reference(Type type, string text, List<GameObject> scope)
        {
            if (text.Length == 0 || text == "null")
                return null;
            Object found;
            if (text.StartsWith("@"))
            {
                string wanted = text.Substring(1);
                found = null;
                foreach (GameObject go in scope)
                {
                    if (wanted.IndexOf('/') < 0 ? go.name == wanted : Engine.PathOf(go.transform).EndsWith("/" + wanted))
                    {
                        found = go;
                        break;
                    }
                }
                if (found == null)
                    throw new ArgumentException("no object " + text + " in this file");
            }
            else
            {
                found = Resources.Load(text);
                if (found == null)
                    throw new ArgumentException("no resource " + text);
            }
            GameObject asObject = found as GameObject;
            if (asObject != null && type != typeof(GameObject) && type != typeof(Object))
            {
                found = asObject.GetComponent(type);
                if (found == null)
                    throw new ArgumentException(text + " has no " + type.Name);
            }
            if (!type.IsInstanceOfType(found))
                throw new ArgumentException(text + " is a " + found.GetType().Name + ", not a " + type.Name);
            return found;
        }

        internal static object ParseValue(Type type, string text)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (type == typeof(string))
                return text;
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            if (type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Color) || type == typeof(Rect) || type == typeof(Quaternion))
            {
                string[] p = text.Split(',');
                float[] f = new float[p.Length];
                for (int i = 0; i < p.Length; i++)
                    f[i] = float.Parse(p[i], inv);
                if (type == typeof(Vector3))
                    return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0f);
                if (type == typeof(Vector2))
                    return new Vector2(f[0], f[1]);
                if (type == typeof(Color))
                    return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f);
                if (type == typeof(Quaternion))
                    return Quaternion.Euler(f[0], f[1], f[2]);
                return new Rect(f[0], f[1], f[2], f[3]);
            }
            return System.Convert.ChangeType(text, type, inv);
        }

        /// <summary>What Unity serializes: public or [SerializeField] fields of serializable types.</summary>
        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            Behaviour b = from as Behaviour;
            if (b != null)
                ((Behaviour)to).m_enabled = b.m_enabled;
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Members))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
                        continue;
                    if (!f.IsPublic && f.GetCustomAttribute(typeof(SerializeField)) == null)
                        continue;
                    if (!Serializable(f.FieldType))
                        continue;
                    f.SetValue(to, Copy(f.GetValue(from), map));
                }
            }
        }

        static bool Serializable(Type type)
        {
            // Unity doesn't serialize multidimensional arrays, or a list or array whose elements
            // are again lists or arrays; this check recurses into the element type and accepts
            // them, so CopyFields copies such fields where Unity's Instantiate would not.
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                return true;
            if (type.IsValueType)
                return type.Namespace == "UnityEngine" || type.IsSerializable;
            if (type.IsArray)
                return Serializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Serializable(type.GetGenericArguments()[0]);
            return type.IsSerializable && !type.IsAbstract && !type.IsGenericType && type.GetConstructor(Type.EmptyTypes) != null;
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
                return null;
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type type = value.GetType();
            if (type.IsValueType || value is string)
                return value;
            if (type.IsArray)
            {
                Array from = (Array)value;
                Array to = Array.CreateInstance(type.GetElementType(), from.Length);
                for (int i = 0; i < from.Length; i++)
                    to.SetValue(Copy(from.GetValue(i), map), i);
                return to;
            }
            if (value is IList)
            {
                IList to = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    to.Add(Copy(item, map));
                return to;
            }
            // A nested serializable class gets all its instance fields copied here, private and
            // [NonSerialized] ones included, whereas Unity copies only its public and
            // [SerializeField] fields.
            object copy = Activator.CreateInstance(type, true);
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsInitOnly)
                    f.SetValue(copy, Copy(f.GetValue(value), map));
            return copy;
        }
    }
}
