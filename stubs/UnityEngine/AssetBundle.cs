// Stand-in for Unity's UnityEngine.AssetBundle/AssetBundleManifest (the engine is not available here): a bundle file is
// plain text whose first line is `asset <name> <kind>` (kind: prefab, text, manifest, material (a line `shader <name>`),
// animation (.anim text), controller (.controller text), or an art kind such as texture, audio, shader, sprite -> blank
// placeholder) and whose remaining lines are the asset (prefab text / text /
// manifest lines `bundle: dep dep`).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> s_loaded = new Dictionary<string, AssetBundle>(StringComparer.OrdinalIgnoreCase);
        internal static void ResetAll() { lock (s_loaded) s_loaded.Clear(); }
        string m_key, m_assetName, m_kind, m_body, m_source; Object m_asset;
        AssetBundle() { }

        public static AssetBundle CreateFromFile(string path) => LoadFromFile(path);
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return FromBytes(File.ReadAllBytes(path), Path.GetFullPath(path));
        }

        internal static AssetBundle FromBytes(byte[] data, string source)
        {
            var text = Resources.DecodeText(data).Replace("\r\n", "\n");
            int nl = text.IndexOf('\n'); var head = (nl < 0 ? text : text.Substring(0, nl)).Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (head.Length != 3 || head[0] != "asset") { Debug.LogError("AssetBundle " + (source ?? "(memory)") + ": first line must be 'asset <name> <kind>'"); return null; }
            var key = source ?? "mem:" + head[1];
            lock (s_loaded)
            {
                if (s_loaded.TryGetValue(key, out var old) && old)
                { Debug.LogError("The AssetBundle '" + key + "' can't be loaded because another AssetBundle with the same files is already loaded."); return null; }
                var b = new AssetBundle { m_key = key, m_assetName = head[1], m_kind = head[2].ToLowerInvariant(), m_body = nl < 0 ? "" : text.Substring(nl + 1), m_source = source ?? "(memory)" };
                b.name = source != null ? Path.GetFileName(source) : head[1];
                s_loaded[key] = b;
                return b;
            }
        }
        Object Asset
        {
            get
            {
                if (m_asset) return m_asset;
                switch (m_kind)
                {
                    case "prefab": m_asset = PrefabReader.Read(m_body, m_source, 2); if (m_asset) m_asset.name = m_assetName; break;
                    case "text": case "bytes": m_asset = new TextAsset(Encoding.UTF8.GetBytes(m_body), m_assetName); break;
                    case "manifest": m_asset = new AssetBundleManifest(m_body) { name = "AssetBundleManifest" }; break;
                    case "material": m_asset = Material.FromText(m_body, m_assetName); break;
                    case "animation": case "animationclip": m_asset = AnimationClip.FromText(m_body, m_assetName, m_source); break;
                    case "controller": case "animatorcontroller": m_asset = RuntimeAnimatorController.FromText(m_body, m_assetName, m_source); break;
                    default:
                        var t = m_kind switch
                        {
                            "texture" or "texture2d" or "image" => typeof(Texture2D), "audio" or "audioclip" => typeof(AudioClip),
                            "shader" => typeof(Shader), "sprite" => typeof(Sprite), "font" => typeof(Font), _ => null
                        };
                        if (t == null) { Debug.LogError("AssetBundle " + m_source + ": unknown asset kind '" + m_kind + "'"); return null; }
                        m_asset = Resources.Placeholder(t, m_assetName); break;
                }
                return m_asset;
            }
        }
        bool Matches(string n)
        {
            if (n == null) return false;
            n = n.Replace('\\', '/');
            return string.Equals(n, m_assetName, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileNameWithoutExtension(n), Path.GetFileNameWithoutExtension(m_assetName), StringComparison.OrdinalIgnoreCase);
        }
        public Object mainAsset => Asset;
        public bool Contains(string name) => Matches(name);
        public string[] GetAllAssetNames() => new[] { m_assetName };
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            if (!Matches(name)) return null;
            var a = Asset; if (a == null) return null;
            if (type == null || type.IsInstanceOfType(a)) return a;
            if (a is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
            return null;
        }
        public void Unload(bool unloadAllLoadedObjects)
        {
            lock (s_loaded) if (m_key != null && s_loaded.TryGetValue(m_key, out var b) && ReferenceEquals(b, this)) s_loaded.Remove(m_key);
            if (unloadAllLoadedObjects && m_asset) DestroyImmediate(m_asset);
            m_asset = null; m_destroyed = true;
        }
    }

    public class AssetBundleManifest : Object
    {
        readonly Dictionary<string, string[]> m_deps = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        internal AssetBundleManifest(string body)
        {
            foreach (var line in body.Split('\n'))
            {
                var l = line.Trim(); if (l.Length == 0 || l.StartsWith("#")) continue;
                int c = l.IndexOf(':'); var key = (c < 0 ? l : l.Substring(0, c)).Trim();
                m_deps[key] = c < 0 ? new string[0] : l.Substring(c + 1).Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }
        public string[] GetDirectDependencies(string assetBundleName) => m_deps.TryGetValue(assetBundleName, out var d) ? (string[])d.Clone() : new string[0];
        public string[] GetAllDependencies(string assetBundleName)
        {
            var seen = new List<string>(); var stack = new Stack<string>(GetDirectDependencies(assetBundleName));
            while (stack.Count > 0) { var d = stack.Pop(); if (seen.Contains(d) || d == assetBundleName) continue; seen.Add(d); foreach (var x in GetDirectDependencies(d)) stack.Push(x); }
            return seen.ToArray();
        }
    }
}
