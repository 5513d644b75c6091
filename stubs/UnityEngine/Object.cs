// Stand-in for Unity's UnityEngine.Object (the engine is not available here): identity, name, Unity's
// "destroyed == null" comparison, Instantiate/Destroy/DontDestroyOnLoad/FindObjectOfType (work done by Engine).
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    [Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Object
    {
        static int s_nextId;
        internal int m_id = Interlocked.Increment(ref s_nextId);
        internal volatile bool m_destroyed;
        string m_name;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_name ?? "";
        internal virtual void SetName(string v) => m_name = v;
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => m_id;

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.m_destroyed, bn = (object)b == null || b.m_destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => (object)o != null && !o.m_destroyed;
        public override bool Equals(object o) => o is Object u ? this == u : (o == null && m_destroyed);
        public override int GetHashCode() => m_id;
        public override string ToString() => (object)this == null ? "null" : GetName() + " (" + GetType().FullName + ")";

        /// <summary>Shallow copy used when instantiating a non-GameObject asset (material, texture...).</summary>
        internal virtual Object CloneAsset() { var o = (Object)MemberwiseClone(); o.m_id = Interlocked.Increment(ref s_nextId); o.m_destroyed = false; return o; }

        public static Object Instantiate(Object original) => Engine.Instantiate(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Engine.Instantiate(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Engine.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Instantiate(original, null, false, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Engine.Instantiate(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Instantiate(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Instantiate(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Instantiate(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Instantiate(original, parent, true, position, rotation);

        public static void Destroy(Object obj) => Engine.Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyImmediate(obj);
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyImmediate(obj);
        public static void DontDestroyOnLoad(Object target) => Engine.DontDestroyOnLoad(target);

        public static Object FindObjectOfType(Type type) { foreach (var o in Engine.FindObjects(type)) return o; return null; }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object[] FindObjectsOfType(Type type) => new List<Object>(Engine.FindObjects(type)).ToArray();
        public static T[] FindObjectsOfType<T>() where T : Object { var l = new List<T>(); foreach (var o in Engine.FindObjects(typeof(T))) l.Add((T)o); return l.ToArray(); }
    }
}
