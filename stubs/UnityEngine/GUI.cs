// Stand-in for Unity's immediate-mode GUI (GUI/GUILayout/GUIStyle/GUISkin/GUIText; the engine is not available here): OnGUI
// runs once a frame; the captions drawn are recorded for EngineHost.GuiCaptions/GuiTexts, and a Button returns true
// in the pass after EngineHost.TapGuiCaption(caption) (the tap is consumed); a TextField (numbered 1, 2… in the order
// drawn, recorded as `field #n "text"`) returns the text EngineHost.TypeGuiField(n, text) gave it, in the next pass.
// Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

    public class Font : Object { public int fontSize; }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap; }
    }

    public class GUISkin
    {
        public GUIStyle button = new GUIStyle();
    }

    public sealed class GUILayoutOption { internal readonly string m_kind; internal readonly float m_value; internal GUILayoutOption(string kind, float value) { m_kind = kind; m_value = value; } }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
        internal static List<string> s_lastCaptions = new List<string>(), s_lastTexts = new List<string>();
        static List<string> s_captions = new List<string>(), s_texts = new List<string>();
        static readonly List<string> s_taps = new List<string>(); static List<string> s_activeTaps = new List<string>();
        static readonly Dictionary<int, string> s_typed = new Dictionary<int, string>(); static Dictionary<int, string> s_activeTyped = new Dictionary<int, string>();
        static int s_fields;
        internal static void QueueTap(string caption) { lock (s_taps) s_taps.Add(caption); }
        internal static void QueueType(int field, string text) { lock (s_taps) s_typed[field] = text; }
        internal static void BeginPass()
        {
            s_captions = new List<string>(); s_texts = new List<string>(); s_fields = 0;
            lock (s_taps) { s_activeTaps = new List<string>(s_taps); s_taps.Clear(); s_activeTyped = new Dictionary<int, string>(s_typed); s_typed.Clear(); }
        }
        internal static void EndPass()
        {
            s_lastCaptions = s_captions; s_lastTexts = s_texts;
            foreach (var t in s_activeTaps) Debug.LogWarning("GUI tap '" + t + "' matched no button drawn this frame");
            foreach (var t in s_activeTyped.Keys) Debug.LogWarning("GUI type: no text field #" + t + " drawn this frame");
            s_activeTaps.Clear(); s_activeTyped.Clear();
        }
        internal static void ResetAll() { lock (s_taps) { s_taps.Clear(); s_typed.Clear(); } s_activeTaps.Clear(); s_captions.Clear(); s_texts.Clear(); s_lastCaptions = new List<string>(); s_lastTexts = new List<string>(); }
        internal static bool Tappable(string caption)
        {
            caption ??= ""; s_captions.Add(caption);
            return s_activeTaps.Remove(caption);
        }
        internal static void Text(string text) => s_texts.Add(text ?? "");
        internal static string Field(string text)
        {
            int n = ++s_fields;
            if (s_activeTyped.TryGetValue(n, out var typed)) { s_activeTyped.Remove(n); text = typed; }
            Text("field #" + n + " \"" + text + "\"");
            return text;
        }

        public static bool Button(Rect position, string text) => Tappable(text);
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float w) => new GUILayoutOption("width", w);
        public static GUILayoutOption Height(float h) => new GUILayoutOption("height", h);
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Tappable(text);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Tappable(text);
        public static void Label(string text, params GUILayoutOption[] options) => GUI.Text(text);
        public static string TextField(string text, params GUILayoutOption[] options) => GUI.Field(text);
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
    }

    /// <summary>Unity's legacy on-screen text component: keeps its text and style.</summary>
    public sealed class GUIText : Behaviour
    {
        public string text = "";
        public TextAlignment alignment;
        public TextAnchor anchor;
        public int fontSize;
        public FontStyle fontStyle;
        public Color color = Color.white;
    }
}
