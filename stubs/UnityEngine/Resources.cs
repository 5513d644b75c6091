// Stand-in for Unity's UnityEngine.Resources/TextAsset (the engine is not available here): Load reads
// <EngineHost.ResourcesRoot>/<path> (any case) plus an extension: .prefab (plain prefab text, see PrefabReader) -> GameObject
// template, text files -> TextAsset, images/.wav -> decoded, .mat (a line `shader <name>`) -> Material, .anim ->
// AnimationClip, .controller -> RuntimeAnimatorController (plain text, see Animation.cs); art no file holds comes back
// as a named blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { m_bytes = bytes; this.name = name; }
        public string text => Resources.DecodeText(m_bytes);
        public byte[] bytes => m_bytes;
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly string[] s_textExt = { ".txt", ".bytes", ".xml", ".json", ".csv", ".html", ".htm", ".yaml" };
        static readonly string[] s_imageExt = { ".png", ".jpg", ".jpeg", ".tga", ".bmp" };
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static void ResetAll() { lock (s_cache) s_cache.Clear(); }

        internal static string DecodeText(byte[] b)
        {
            if (b == null) return "";
            int off = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, off, b.Length - off);
        }
        static string Find(string path, string[] exts)
        {
            var rel = path.Replace('\\', '/').TrimStart('/'); var baseP = Path.Combine(EngineHost.ResourcesRoot, rel);
            foreach (var e in exts) if (File.Exists(baseP + e)) return baseP + e;
            var ext = Path.GetExtension(baseP);
            if (ext.Length > 0 && Array.IndexOf(exts, ext.ToLowerInvariant()) >= 0 && File.Exists(baseP)) return baseP;
            // as in Unity, the path's case does not matter
            var parts = rel.Split('/'); string dir = Directory.Exists(EngineHost.ResourcesRoot) ? EngineHost.ResourcesRoot : null;
            for (int i = 0; i < parts.Length - 1 && dir != null; i++) dir = Array.Find(Directory.GetDirectories(dir), d => Same(Path.GetFileName(d), parts[i]));
            if (dir == null) return null;
            foreach (var e in exts) { var f = Array.Find(Directory.GetFiles(dir), x => Same(Path.GetFileName(x), parts[parts.Length - 1] + e)); if (f != null) return f; }
            return null;
        }
        static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        static bool Wants(Type t, Type kind) => t == null || t == typeof(Object) || t.IsAssignableFrom(kind) || kind.IsAssignableFrom(t);
        static Object Cached(string key, Func<Object> make)
        {
            lock (s_cache)
            {
                if (s_cache.TryGetValue(key, out var o) && o) return o;
                o = make(); if (o != null) s_cache[key] = o; return o;
            }
        }
        static string LastName(string path) => Path.GetFileNameWithoutExtension(path.Replace('\\', '/').TrimEnd('/'));

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            var t = systemTypeInstance ?? typeof(Object);
            string f;
            if ((Wants(t, typeof(GameObject)) || typeof(Component).IsAssignableFrom(t)) && (f = Find(path, new[] { ".prefab" })) != null)
            {
                var go = (GameObject)Cached("prefab:" + f, () => PrefabReader.Load(f));
                if (go == null) return null;
                if (typeof(Component).IsAssignableFrom(t)) return go.GetComponent(t);
                return go;
            }
            if (Wants(t, typeof(TextAsset)) && (f = Find(path, s_textExt)) != null)
                return Cached("text:" + f, () => new TextAsset(File.ReadAllBytes(f), LastName(path)));
            if ((Wants(t, typeof(Texture2D)) || t == typeof(Sprite)) && (f = Find(path, s_imageExt)) != null)
            {
                var tex = (Texture2D)Cached("tex:" + f, () => { var x = new Texture2D(2, 2) { name = LastName(path) }; x.LoadImage(File.ReadAllBytes(f)); return x; });
                return t == typeof(Sprite) ? Cached("sprite:" + f, () => Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f))) : tex;
            }
            if (Wants(t, typeof(AudioClip)) && (f = Find(path, new[] { ".wav" })) != null)
                return Cached("wav:" + f, () => AudioClip.FromWav(File.ReadAllBytes(f), LastName(path)));
            if (Wants(t, typeof(Material)) && (f = Find(path, new[] { ".mat" })) != null)
                return Cached("mat:" + f, () => Material.FromText(File.ReadAllText(f), LastName(path)));
            if (Wants(t, typeof(AnimationClip)) && (f = Find(path, new[] { ".anim" })) != null)
                return Cached("anim:" + f, () => AnimationClip.FromText(File.ReadAllText(f), LastName(path), f));
            if (Wants(t, typeof(RuntimeAnimatorController)) && (f = Find(path, new[] { ".controller" })) != null)
                return Cached("controller:" + f, () => RuntimeAnimatorController.FromText(File.ReadAllText(f), LastName(path), f));
            if (IsArt(t)) return Cached("art:" + t.FullName + ":" + path, () => Placeholder(t, LastName(path)));
            return null;
        }
        /// <summary>Types of art the stand-in cannot hold files for: they are answered with blank placeholders.</summary>
        internal static bool IsArt(Type t) => typeof(Object).IsAssignableFrom(t) && t != typeof(Object) && t != typeof(GameObject)
            && !typeof(Component).IsAssignableFrom(t) && t != typeof(TextAsset) && t != typeof(AssetBundle) && t != typeof(AssetBundleManifest);
        internal static Object Placeholder(Type t, string name)
        {
            Object o;
            if (t == typeof(Texture) || t == typeof(Texture2D)) o = Texture2D.Blank();
            else if (t == typeof(Sprite)) o = Sprite.Create(Texture2D.Blank(), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            else if (t == typeof(AudioClip)) o = AudioClip.Create(name, 44100, 1, 44100, false);
            else if (t == typeof(Shader)) o = Shader.Find(name);
            else if (t == typeof(Material)) o = new Material(Shader.Find("Standard"));
            else o = (Object)Engine.NewInstance(t);
            o.name = name;
            return o;
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { m_asset = Load(path, type) }; r.Complete(); return r;
        }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }
}
