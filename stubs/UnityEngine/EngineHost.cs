// Stand-in for the Unity player's native side (the engine is not available here): the only non-Unity API of the
// engine stand-in. The host program (and tests, other stand-ins) configure folders, run frames and feed input here.
//
// Frames:  FrameTime (game seconds a frame, default 1/30), Step() = one frame, Run(n) = n frames, Reset() = destroy
//          everything, clear engine statics, time back to 0 (raises OnReset so other stand-ins clear theirs).
// Scenes:  SceneLoader(name) creates a scene's root objects (Application.LoadLevel/LoadLevelAsync call it, at the end of
//          the frame when called inside one, after destroying the old non-DontDestroyOnLoad roots); SceneNames: index -> name.
// Input (each call queues what the NEXT Step() sees):
//   PressKey(KeyCode k)                      GetKeyDown/GetKey true in the next frame, GetKeyUp in the frame after.
//   SetTouches(params Touch[] touches)       one frame of raw touches (call again to queue further frames; each Touch
//                                            carries fingerId, position, deltaPosition, phase, tapCount).
//   Tap(Vector2 p) / DoubleTap(Vector2 p)    Began then Ended at p (tapCount 1; for the double tap a second Began/Ended with tapCount 2).
//   Drag(Vector2 from, Vector2 to, int frames)  Began at from, `frames` Moved frames along the line, Ended at to.
//   Pinch(Vector2 center, float fromDistance, float toDistance, int frames)  two fingers (0,1) on a horizontal line.
//   SetMouse(Vector2 position, bool leftButton)   raw mouse (kept until changed); touches also drive the mouse
//                                            (finger 0 = left button), as Unity simulates the mouse from touches.
//   ScrollMouse(float delta)                 Input.GetAxis("Mouse ScrollWheel") in the next frame.
//   TapGuiCaption(string caption)            an IMGUI Button/Toggle with that caption reacts in the next OnGUI pass.
//   TypeGuiField(int n, string text)         the n-th IMGUI TextField drawn (from 1) returns that text in the next pass.
//   GuiCaptions / GuiTexts                   tappable captions / other texts drawn in the last OnGUI pass.
//   CameraImagePath, MicrophoneWavPath       image the camera sees (null = blank), WAV the microphone records (null = silence).
//   HasCamera                                false: the device has no camera (or its access is refused; default true).
// App:     QuitRequested (set by Application.Quit), Quit()/Pause(bool)/Focus(bool) deliver OnApplicationQuit/Pause/Focus.
// Misc:    EchoLog (Debug.Log* to stdout, default true), ThrowOnException (rethrow game exceptions from the life cycle and
//          coroutines instead of only logging them), AppVersion (Application.version), ProjectRoot and folder paths.
// Layers:  LayerNames[32] (built-ins preset) answer LayerMask.NameToLayer/GetMask.
// Scene:   FindByPath("Root/Child/Leaf") finds an active object; PathOf(go); GetRootObjects().
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        static string s_root, s_res, s_streaming, s_persistent, s_temp;
        public static string ProjectRoot
        {
            get
            {
                if (s_root != null) return s_root;
                for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "001_Assets"))) return s_root = d.FullName;
                return s_root = Directory.GetCurrentDirectory();
            }
            set => s_root = value;
        }
        public static string ResourcesRoot { get => s_res ?? Path.Combine(ProjectRoot, "001_Assets", "Resources"); set => s_res = value; }
        public static string StreamingAssetsPath { get => s_streaming ?? Path.Combine(ProjectRoot, "001_Assets", "StreamingAssets"); set => s_streaming = value; }
        public static string PersistentDataPath
        {
            get => Dir(s_persistent ?? Environment.GetEnvironmentVariable("APP_PERSISTENT_DIR") ?? Path.Combine(Path.GetTempPath(), "unity-standin", "persistent"));
            set => s_persistent = value;
        }
        public static string TemporaryCachePath
        {
            get => Dir(s_temp ?? Environment.GetEnvironmentVariable("APP_TEMP_DIR") ?? Path.Combine(Path.GetTempPath(), "unity-standin", "cache"));
            set => s_temp = value;
        }
        static string Dir(string p) { p = Path.GetFullPath(p); Directory.CreateDirectory(p); return p; }
        /// <summary>Application.version.</summary>
        public static string AppVersion = "1.0.0";
        /// <summary>Echo Debug.Log* to stdout (Application.logMessageReceived is raised either way).</summary>
        public static bool EchoLog = true;
        /// <summary>Rethrow exceptions of game code run by the engine (life cycle, coroutines) instead of only logging them.</summary>
        public static bool ThrowOnException;

        /// <summary>The project's layer names (index = layer); Unity's built-ins are preset, the host may add the project's.</summary>
        public static readonly string[] LayerNames = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };

        public static float FrameTime = 1f / 30;
        public static void Step() => Engine.Step();
        public static void Run(int frames) { for (int i = 0; i < frames; i++) Engine.Step(); }
        /// <summary>Raised by Reset() after the engine state is cleared, so other stand-ins can clear their statics.</summary>
        public static event Action OnReset;
        public static void Reset()
        {
            Engine.Reset(); Time.ResetAll(); Input.ResetAll(); GUI.ResetAll(); Resources.ResetAll(); AssetBundle.ResetAll(); PlayerPrefs.ResetAll(); Microphone.ResetAll();
            AudioListener.volume = 1f; AudioListener.pause = false; Random.InitState(0);
            QuitRequested = false; CameraImagePath = null; HasCamera = true; MicrophoneWavPath = null; Application.s_loadedLevelName = "";
            OnReset?.Invoke();
        }

        public static Func<string, bool> SceneLoader;
        public static string[] SceneNames = new string[0];
        internal static string SceneName(int index) => index >= 0 && index < SceneNames.Length ? SceneNames[index] : index.ToString();

        public static void PressKey(KeyCode key) => Input.QueueKey(key);
        public static void SetTouches(params Touch[] touches) => Input.QueueTouches(touches);
        public static void Tap(Vector2 position) => Input.QueueTap(position, 1);
        public static void DoubleTap(Vector2 position) { Input.QueueTap(position, 1); Input.QueueTap(position, 2); }
        public static void Drag(Vector2 from, Vector2 to, int frames) => Input.QueueDrag(from, to, frames);
        public static void Pinch(Vector2 center, float fromDistance, float toDistance, int frames) => Input.QueuePinch(center, fromDistance, toDistance, frames);
        public static void SetMouse(Vector2 position, bool leftButton) => Input.SetMouse(position, leftButton);
        public static void ScrollMouse(float delta) => Input.s_queuedScroll += delta;
        public static void TapGuiCaption(string caption) => GUI.QueueTap(caption);
        public static void TypeGuiField(int n, string text) => GUI.QueueType(n, text);
        public static IReadOnlyList<string> GuiCaptions => GUI.s_lastCaptions;
        public static IReadOnlyList<string> GuiTexts => GUI.s_lastTexts;
        public static string CameraImagePath;
        public static bool HasCamera = true;
        public static string MicrophoneWavPath;

        public static bool QuitRequested;
        public static void Quit() => Engine.Broadcast(l => l.OnApplicationQuit, null, false);
        public static void Pause(bool paused) => Engine.Broadcast(l => l.OnApplicationPause, paused, true);
        public static void Focus(bool focused) => Engine.Broadcast(l => l.OnApplicationFocus, focused, true);

        /// <summary>Reads plain prefab text (see PrefabReader) into a template; Object.Instantiate makes it live.</summary>
        public static GameObject ReadPrefab(string text, string source) => PrefabReader.Read(text, source, 1);

        public static GameObject[] GetRootObjects() => new List<GameObject>(Engine.Roots()).ToArray();
        /// <summary>Finds an active object by "/"-separated path from a scene root (first match among same-named roots).</summary>
        public static GameObject FindByPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var parts = path.Trim('/').Split('/');
            foreach (var r in Engine.Roots())
            {
                if (r.name != parts[0] || !r.activeInHierarchy) continue;
                var found = Descend(r.transform, parts, 1); if (found != null) return found.gameObject;
            }
            return null;
        }
        static Transform Descend(Transform t, string[] parts, int i)
        {
            if (i == parts.Length) return t;
            foreach (var c in t.m_children)
                if (c.m_go.name == parts[i] && c.m_go.activeInHierarchy) { var r = Descend(c, parts, i + 1); if (r != null) return r; }
            return null;
        }
        public static string PathOf(GameObject go)
        {
            if (go == null) return null;
            var s = go.name; for (var t = go.transform.m_parent; t != null; t = t.m_parent) s = t.m_go.name + "/" + s;
            return s;
        }
    }
}
