// Stand-in for Unity's UnityEngine.Application/SystemInfo/Handheld/Screen (the engine is not available here): an
// Android device whose folders come from EngineHost; Quit/OpenURL/movies are reported, LoadLevel goes to EngineHost.SceneLoader.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7,
        IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
    }
    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        [ThreadStatic] static bool s_inLog;
        internal static int s_mainThread;
        static readonly System.Collections.Concurrent.ConcurrentQueue<(string, string, LogType)> s_offThread = new System.Collections.Concurrent.ConcurrentQueue<(string, string, LogType)>();
        /// <summary>Like Unity: logMessageReceived runs on the main thread (messages from other threads wait for the next
        /// frame), a handler's own logging is not fed back to it.</summary>
        internal static void RaiseLog(string msg, string stack, LogType type)
        {
            if (s_inLog) return;
            s_inLog = true;
            try
            {
                logMessageReceivedThreaded?.Invoke(msg, stack, type);
                if (s_mainThread != 0 && Environment.CurrentManagedThreadId != s_mainThread) s_offThread.Enqueue((msg, stack, type));
                else logMessageReceived?.Invoke(msg, stack, type);
            }
            catch (Exception e) { Console.Out.WriteLine("[Exception] in a log handler: " + e.Message); }
            finally { s_inLog = false; }
        }
        internal static void DeliverOffThreadLogs()
        {
            s_mainThread = Environment.CurrentManagedThreadId;
            while (s_offThread.TryDequeue(out var m)) { s_inLog = true; try { logMessageReceived?.Invoke(m.Item1, m.Item2, m.Item3); } finally { s_inLog = false; } }
        }
        internal static string s_loadedLevelName = "";

        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isMobilePlatform => true;
        public static bool isEditor => false;
        public static string dataPath => Path.Combine(EngineHost.ProjectRoot, "001_Assets");
        public static string streamingAssetsPath => EngineHost.StreamingAssetsPath;
        public static string persistentDataPath => EngineHost.PersistentDataPath;
        public static string temporaryCachePath => EngineHost.TemporaryCachePath;
        public static string version => EngineHost.AppVersion;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName => s_loadedLevelName;
        public static void Quit() { Debug.Log("Application.Quit"); EngineHost.QuitRequested = true; }
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        [Obsolete] public static void LoadLevel(string name) => Engine.LoadScene(name);
        [Obsolete] public static void LoadLevel(int index) => Engine.LoadScene(EngineHost.SceneName(index));
        [Obsolete] public static AsyncOperation LoadLevelAsync(string name) { var op = new AsyncOperation(); Engine.s_pendingSceneOps.Add(op); Engine.LoadScene(name); return op; }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                var f = Path.Combine(EngineHost.PersistentDataPath, ".device_id");
                if (File.Exists(f)) { var s = File.ReadAllText(f).Trim(); if (s.Length > 0) return s; }
                var id = Guid.NewGuid().ToString("N"); File.WriteAllText(f, id); return id;
            }
        }
        public static string deviceName => "StandInPhone";
        public static string deviceModel => "StandIn Android Phone";
    }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        { Debug.Log("PlayFullScreenMovie " + path + " (" + controlMode + ")"); return true; }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }
}
