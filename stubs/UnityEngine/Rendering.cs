// Stand-in for Unity's UnityEngine.Renderer/Material/Shader/Light/RenderSettings (the engine is not available here):
// data holders keeping what callers set (shader, textures, colours, floats, matrices, render queue); nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        Shader() { }
        /// <summary>A named placeholder shader (the same object for the same name).</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (s_shaders) { if (!s_shaders.TryGetValue(name, out var s) || !s) s_shaders[name] = s = new Shader { name = name }; return s; }
        }
    }

    public class Material : Object
    {
        [NonSerialized] Dictionary<string, object> m_props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        /// <summary>A material asset in plain text: a line "shader <name>" names its shader (default Standard).</summary>
        internal static Material FromText(string text, string name)
        {
            var m = new Material(Shader.Find("Standard"));
            foreach (var line in text.Split('\n'))
                if (line.Trim().StartsWith("shader ")) m.shader = Shader.Find(line.Trim().Substring(7).Trim());
            m.name = name;
            return m;
        }
        public Material(Material source) { shader = source.shader; renderQueue = source.renderQueue; m_props = new Dictionary<string, object>(source.m_props); name = source.name; }
        internal override Object CloneAsset() { var m = (Material)base.CloneAsset(); m.m_props = new Dictionary<string, object>(m_props); return m; }
        T Get<T>(string n, T def) => m_props.TryGetValue(n, out var v) && v is T t ? t : def;
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => Get("_MainTex_ST_offset", Vector2.zero); set => m_props["_MainTex_ST_offset"] = value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetFloat(string n, float v) => m_props[n] = v;
        public float GetFloat(string n) => Get(n, 0f);
        public void SetInt(string n, int v) => m_props[n] = (float)v;
        public int GetInt(string n) => (int)Get(n, 0f);
        public void SetColor(string n, Color v) => m_props[n] = v;
        public Color GetColor(string n) => Get(n, Color.white);
        public void SetMatrix(string n, Matrix4x4 v) => m_props[n] = v;
        public void SetTexture(string n, Texture v) => m_props[n] = v;
        public Texture GetTexture(string n) => Get<Texture>(n, null);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] bool m_instanced;
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
        public Matrix4x4 localToWorldMatrix => transform.localToWorldMatrix;
        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set => m_Materials = new[] { value }; }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = value ?? new Material[0]; }
        /// <summary>Like Unity: the first access gives this renderer its own copies of the materials.</summary>
        public Material[] materials
        {
            get
            {
                if (!m_instanced) { m_instanced = true; for (int i = 0; i < m_Materials.Length; i++) if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" }; }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = value ?? new Material[0]; m_instanced = true; }
        }
        public Material material { get { var m = materials; return m.Length > 0 ? m[0] : null; } set => materials = new[] { value }; }
    }
    public class MeshRenderer : Renderer { }
    public sealed class MeshFilter : Component { }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
    public sealed class Light : Behaviour
    {
        public LightType type = LightType.Directional;
        public Color color = Color.white;
        public float range = 10f;
    }

    public static class RenderSettings
    {
        public static Rendering.AmbientMode ambientMode { get; set; } = Rendering.AmbientMode.Skybox;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static float ambientIntensity { get; set; } = 1f;
    }
}
