// Stand-in for Unity's immediate-mode GUI (OnGUI): each frame's boxes, labels, buttons, text fields and
// textures are recorded so the host can print them; the host presses a button by its caption and
// types into the text field.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        readonly GUIStyleState m_normal = new GUIStyleState();

        public TextAnchor alignment { get; set; }
        public GUIStyleState normal { get { return m_normal; } }
    }

    public static class GUI
    {
        static List<string> s_frame = new List<string>();
        static List<string> s_last = new List<string>();
        static List<string> s_pressNext = new List<string>();
        static List<string> s_pressNow = new List<string>();
        static string s_typeNext;
        static string s_typeNow;

        /// <summary>What OnGUI drew in the last frame, one line an element.</summary>
        public static IList<string> lastFrame { get { return s_last; } }

        /// <summary>The host presses the button with this caption in the next frame.</summary>
        public static void Press(string caption) { s_pressNext.Add(caption); }

        /// <summary>The host's typing: the next frame's text field holds this text.</summary>
        public static void Type(string text) { s_typeNext = text; }

        internal static void BeginFrame()
        {
            s_frame = new List<string>();
            s_pressNow.Clear();
            s_pressNow.AddRange(s_pressNext);
            s_pressNext.Clear();
            s_typeNow = s_typeNext;
            s_typeNext = null;
        }

        internal static void EndFrame() { s_last = s_frame; }

        public static bool Button(Rect position, string text)
        {
            s_frame.Add("[" + text + "]");
            return s_pressNow.Remove(text);
        }

        public static void Box(Rect position, string text) { s_frame.Add("box: " + text); }

        public static void Box(Rect position, string text, GUIStyle style) { Box(position, text); }

        public static void Label(Rect position, string text) { s_frame.Add("label: " + text); }

        public static void DrawTexture(Rect position, Texture image)
        {
            s_frame.Add(string.Format("texture: {0} {1:F0}x{2:F0}", image == null ? "null" : image.name, position.width, position.height));
        }

        public static string TextField(Rect position, string text)
        {
            if (s_typeNow != null)
            {
                text = s_typeNow;
                s_typeNow = null;
            }
            s_frame.Add("field: " + text);
            return text;
        }

        public static float VerticalScrollbar(Rect position, float value, float size, float topValue, float bottomValue)
        {
            return value;
        }
    }
}
