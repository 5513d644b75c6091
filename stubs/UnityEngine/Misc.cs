// Stand-in for Unity's UnityEngine.Random/PlayerPrefs and the Android bridge (the engine is not available here):
// a seedable System.Random; PlayerPrefs kept as JSON in <persistent>/PlayerPrefs.json (re-read when that folder
// changes); AndroidJavaObject/Class log their calls and answer defaults.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_rng = new System.Random(0); static int s_seed;
        public static void InitState(int seed) { s_seed = seed; s_rng = new System.Random(seed); }
        public static float value => (float)s_rng.NextDouble();
        public static float Range(float min, float max) => min + (float)s_rng.NextDouble() * (max - min);
        public static int Range(int min, int max) => max <= min ? min : s_rng.Next(min, max);
        public static Vector3 insideUnitSphere { get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; } }
        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_data; static string s_file;
        static readonly object s_lock = new object();
        internal static void ResetAll() { lock (s_lock) { s_data = null; s_file = null; } }
        static Dictionary<string, string> Data
        {
            get
            {
                var f = Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.json");
                if (s_data == null || f != s_file)
                {
                    s_file = f; s_data = new Dictionary<string, string>();
                    try { if (File.Exists(f)) s_data = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(f)) ?? s_data; }
                    catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + f + ": " + e.Message); }
                }
                return s_data;
            }
        }
        static void Set(string key, string v) { lock (s_lock) { Data[key] = v; Save(); } }
        static string Get(string key, char kind) { lock (s_lock) return Data.TryGetValue(key, out var v) && v.Length > 1 && v[0] == kind ? v.Substring(2) : null; }
        public static void SetInt(string key, int value) => Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "s:" + (value ?? ""));
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) { var v = Get(key, 'i'); return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) { var v = Get(key, 'f'); return v != null ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, 's') ?? defaultValue;
        public static bool HasKey(string key) { lock (s_lock) return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_lock) { if (Data.Remove(key)) Save(); } }
        public static void DeleteAll() { lock (s_lock) { Data.Clear(); Save(); } }
        public static void Save()
        {
            lock (s_lock)
            {
                var d = Data;
                File.WriteAllText(s_file, JsonSerializer.Serialize(d, new JsonSerializerOptions { WriteIndented = true }));
            }
        }
    }

    public class AndroidJavaRunnable
    {
        readonly Action m_run;
        public AndroidJavaRunnable(Action run) { m_run = run; }
        public void Run() => m_run?.Invoke();
    }

    public class AndroidJavaObject : IDisposable
    {
        internal readonly string m_class;
        public AndroidJavaObject(string className, params object[] args) { m_class = className; Debug.Log("AndroidJavaObject new " + className); }
        static T Default<T>(string what)
        {
            if (typeof(T) == typeof(string)) return (T)(object)"";
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(what);
            return default;
        }
        static void RunRunnables(object[] args) { if (args != null) foreach (var a in args) (a as AndroidJavaRunnable)?.Run(); }
        public void Call(string methodName, params object[] args) { Debug.Log("AndroidJava " + m_class + "." + methodName); RunRunnables(args); }
        public T Call<T>(string methodName, params object[] args) { Debug.Log("AndroidJava " + m_class + "." + methodName); return Default<T>(m_class + "." + methodName + "()"); }
        public void CallStatic(string methodName, params object[] args) { Debug.Log("AndroidJava static " + m_class + "." + methodName); RunRunnables(args); }
        public T CallStatic<T>(string methodName, params object[] args) { Debug.Log("AndroidJava static " + m_class + "." + methodName); return Default<T>(m_class + "." + methodName + "()"); }
        public T Get<T>(string fieldName) => Default<T>(m_class + "." + fieldName);
        public T GetStatic<T>(string fieldName) => Default<T>(m_class + "." + fieldName);
        public void Set<T>(string fieldName, T val) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
