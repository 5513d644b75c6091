// Stand-in for Unity's UnityEngine.GameObject (the engine is not available here): a node of the scene tree holding
// components; activation (with OnEnable/OnDisable propagation), component lookup, messages, Find by name/tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public sealed class GameObject : Object
    {
        internal Transform m_transform;
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true, m_asset, m_dontDestroy;
        public int layer;
        string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) { Engine.InitGameObject(this, name); }
        public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }
        internal GameObject(string name, bool asset) { m_asset = asset; Engine.InitGameObject(this, name); }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public string tag { get => m_tag; set => m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        public bool CompareTag(string t) => m_tag == t;
        public bool isStatic { get; set; }
        public bool activeSelf => m_activeSelf;
        /// <summary>Active self and all parents active, ignoring the asset flag (used for lookups on prefab templates).</summary>
        internal bool ActiveChain { get { for (var t = m_transform; t != null; t = t.m_parent) if (!t.m_go.m_activeSelf) return false; return true; } }
        public bool activeInHierarchy => !m_destroyed && !Root.m_asset && ActiveChain;
        internal GameObject Root { get { var t = m_transform; while (t.m_parent != null) t = t.m_parent; return t.m_go; } }
        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }
        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed) return;
            bool before = activeInHierarchy; m_activeSelf = value; bool after = activeInHierarchy;
            if (!before && after) Engine.ActivateTree(this); else if (before && !after) Engine.DeactivateTree(this);
        }
        [Obsolete] public void SetActiveRecursively(bool state) { foreach (var t in m_transform.m_children.ToArray()) t.m_go.SetActiveRecursively(state); SetActive(state); }

        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);
        public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T));

        public Component GetComponent(Type type) { foreach (var c in m_components) if (type.IsInstanceOfType(c)) return c; return null; }
        public T GetComponent<T>() { foreach (var c in m_components) if (c is T t) return t; return default; }
        public Component GetComponent(string type) { foreach (var c in m_components) if (c.GetType().Name == type) return c; return null; }
        public Component[] GetComponents(Type type) => m_components.FindAll(type.IsInstanceOfType).ToArray();
        public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); foreach (var c in m_components) if (c is T t) results.Add(t); }

        internal void Walk(bool includeInactive, Func<GameObject, bool> visit)
        {
            if (!includeInactive && !ActiveChain) return;
            var stack = new Stack<GameObject>(); stack.Push(this);
            while (stack.Count > 0)
            {
                var g = stack.Pop(); if (!visit(g)) return;
                var ch = g.m_transform.m_children;
                for (int i = ch.Count - 1; i >= 0; i--) if (includeInactive || ch[i].m_go.m_activeSelf) stack.Push(ch[i].m_go);
            }
        }
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component r = null; Walk(includeInactive, g => (r = g.GetComponent(type)) == null); return r;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { T r = default; bool found = false; Walk(includeInactive, g => { foreach (var c in g.m_components) if (c is T t) { r = t; found = true; return false; } return true; }); return found ? r : default; }
        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { var l = new List<Component>(); Walk(includeInactive, g => { foreach (var c in g.m_components) if (type.IsInstanceOfType(c)) l.Add(c); return true; }); return l.ToArray(); }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); Walk(includeInactive, g => { foreach (var c in g.m_components) if (c is T t) results.Add(t); return true; }); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public Component GetComponentInParent(Type type) { for (var t = m_transform; t != null; t = t.m_parent) if (t.m_go.ActiveChain) { var c = t.m_go.GetComponent(type); if (c != null) return c; } return null; }
        public T GetComponentInParent<T>() { for (var t = m_transform; t != null; t = t.m_parent) if (t.m_go.ActiveChain) foreach (var c in t.m_go.m_components) if (c is T r) return r; return default; }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) { var l = new List<Component>(); for (var t = m_transform; t != null; t = t.m_parent) if (includeInactive || t.m_go.ActiveChain) l.AddRange(t.m_go.GetComponents(type)); return l.ToArray(); }
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) { var l = new List<T>(); for (var t = m_transform; t != null; t = t.m_parent) if (includeInactive || t.m_go.ActiveChain) foreach (var c in t.m_go.m_components) if (c is T r) l.Add(r); return l.ToArray(); }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false; for (var t = m_transform; t != null; t = t.m_parent) any |= Engine.SendMessage(t.m_go, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object value) => BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false; Walk(false, g => { any |= Engine.SendMessage(g, methodName, value); return true; });
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        /// <summary>Finds an active GameObject by name, or by path ("a/b/c"; a leading "/" anchors at a root).</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') >= 0)
            {
                var path = name.TrimStart('/'); int i = path.IndexOf('/'); string first = i < 0 ? path : path.Substring(0, i);
                foreach (var r in Engine.Roots())
                {
                    if (r.name != first || !r.activeInHierarchy) continue;
                    if (i < 0) return r;
                    var t = r.transform.Find(path.Substring(i + 1)); if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                if (name.StartsWith("/")) return null;
            }
            GameObject found = null;
            foreach (var r in Engine.Roots()) { r.Walk(false, g => { if (g.name == name) { found = g; return false; } return true; }); if (found != null) return found; }
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag) { var a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[0] : null; }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>(); foreach (var r in Engine.Roots()) r.Walk(false, g => { if (g.m_tag == tag) l.Add(g); return true; });
            return l.ToArray();
        }
        /// <summary>A named object with a MeshFilter, MeshRenderer (default material) and a fitting collider.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var g = new GameObject(type.ToString());
            g.AddComponent<MeshFilter>(); g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            if (type == PrimitiveType.Sphere) g.AddComponent<SphereCollider>(); else if (type == PrimitiveType.Capsule) g.AddComponent<CapsuleCollider>();
            else if (type == PrimitiveType.Plane || type == PrimitiveType.Quad) g.AddComponent<MeshCollider>(); else g.AddComponent<BoxCollider>();
            return g;
        }
    }
}
