// Stand-in for NGUI 2.x UICamera: the camera of a UI layer. Touches are not ray-cast here: the host
// clicks a button by name (Click), which sends the touched object the messages NGUI's camera sends
// (OnPress(true), OnPress(false), OnClick), and prints the visible UI as text (Describe), which is
// this project's screen.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>The active UICamera on that layer, or null.</summary>
    public static UICamera FindCameraForLayer(int layer)
    {
        foreach (UICamera cam in (UICamera[])FindObjectsOfType(typeof(UICamera)))
            if (cam.enabled && cam.gameObject.layer == layer)
                return cam;
        return null;
    }

    // ------------------------------------------------------------------ host hooks

    /// <summary>
    /// A touch on the active object of that name (a name with '/' matches the end of its hierarchy
    /// path): one whose collider is disabled cannot be touched; one with an enabled collider is
    /// preferred. False when nothing fits.
    /// </summary>
    public static bool Click(string name)
    {
        if (string.IsNullOrEmpty(name))
            return false;
        GameObject chosen = null;
        foreach (GameObject go in Engine.Objects().ToArray())
        {
            if (!go.activeInHierarchy || !NameMatches(go, name))
                continue;
            Collider col = go.GetComponent<Collider>();
            if (col != null && !col.enabled)
                continue;
            if (col != null)
            {
                chosen = go;
                break;
            }
            if (chosen == null)
                chosen = go;
        }
        if (chosen == null)
            return false;
        chosen.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        if (chosen != null)
            chosen.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        if (chosen != null)
            chosen.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    static bool NameMatches(GameObject go, string name)
    {
        if (name.IndexOf('/') < 0)
            return go.name == name;
        return Engine.PathOf(go.transform).EndsWith("/" + name.TrimStart('/'));
    }

    /// <summary>
    /// The visible UI: one line per screen (an active UIPanel with no active UIPanel above it), then,
    /// indented two spaces per level below it, each active object that shows something:
    ///   label Name: "text"
    ///   sprite Name: spriteName[ fill 0.50][ alpha 0.00]
    ///   texture Name
    ///   button Name
    /// An object that is several of these prints one line, e.g. `button+sprite Name: spriteName`.
    /// Disabled widgets are not drawn and print nothing; objects that print nothing still indent
    /// their children.
    /// </summary>
    public static string Describe()
    {
        StringBuilder text = new StringBuilder();
        foreach (GameObject go in Engine.Objects().ToArray())
            if (go.transform.parent == null && go.activeInHierarchy)
                FindScreens(go.transform, text);
        return text.ToString();
    }

    static bool IsScreen(GameObject go)
    {
        UIPanel panel = go.GetComponent<UIPanel>();
        return panel != null && panel.enabled;
    }

    static void FindScreens(Transform t, StringBuilder text)
    {
        if (!t.gameObject.activeInHierarchy)
            return;
        if (IsScreen(t.gameObject))
        {
            string own = Parts(t.gameObject);
            text.Append(t.name);
            if (own != null)
                text.Append(" (").Append(own).Append(')');
            text.Append('\n');
            for (int i = 0; i < t.childCount; i++)
                DescribeTree(t.GetChild(i), 1, text);
            return;
        }
        for (int i = 0; i < t.childCount; i++)
            FindScreens(t.GetChild(i), text);
    }

    static void DescribeTree(Transform t, int depth, StringBuilder text)
    {
        if (!t.gameObject.activeInHierarchy)
            return;
        string line = Parts(t.gameObject);
        if (line != null)
            text.Append(' ', depth * 2).Append(line).Append('\n');
        for (int i = 0; i < t.childCount; i++)
            DescribeTree(t.GetChild(i), depth + 1, text);
    }

    /// <summary>"kind[+kind] Name[: details]", or null when the object shows nothing.</summary>
    static string Parts(GameObject go)
    {
        List<string> kinds = new List<string>();
        List<string> details = new List<string>();
        if (IsButton(go))
            kinds.Add("button");
        foreach (UIWidget w in go.GetComponents<UIWidget>())
        {
            if (!w.enabled)
                continue;
            UILabel label = w as UILabel;
            UISprite sprite = w as UISprite;
            if (label != null)
            {
                kinds.Add("label");
                details.Add(Quote(label.text));
            }
            else if (sprite != null)
            {
                kinds.Add("sprite");
                string d = string.IsNullOrEmpty(sprite.spriteName) ? "(none)" : sprite.spriteName;
                if (sprite.fillAmount < 1f)
                    d += " fill " + sprite.fillAmount.ToString("0.00", CultureInfo.InvariantCulture);
                if (sprite.alpha < 1f)
                    d += " alpha " + sprite.alpha.ToString("0.00", CultureInfo.InvariantCulture);
                details.Add(d);
            }
            else if (w is UITexture)
            {
                kinds.Add("texture");
            }
        }
        if (kinds.Count == 0)
            return null;
        string line = string.Join("+", kinds.ToArray()) + " " + go.name;
        if (details.Count > 0)
            line += ": " + string.Join(", ", details.ToArray());
        return line;
    }

    /// <summary>Clickable as Click sees it: a button component or an enabled collider, and no disabled collider.</summary>
    static bool IsButton(GameObject go)
    {
        Collider col = go.GetComponent<Collider>();
        if (col != null)
            return col.enabled;
        return go.GetComponent<UIImageButton>() != null || go.GetComponent<UIButton>() != null || go.GetComponent<UIButtonMessage>() != null;
    }

    static string Quote(string s)
    {
        if (s == null)
            s = "";
        return "\"" + s.Replace("\r", "").Replace("\n", "\\n") + "\"";
    }
}
