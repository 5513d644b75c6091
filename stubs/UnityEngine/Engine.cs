// Stand-in for Unity's native engine core (the engine is not available here): scene roots, component creation,
// the MonoBehaviour life cycle (found by reflection, cached per type), activation, Destroy, Instantiate (deep copy
// of serialized fields with references remapped), coroutines, Invoke, SendMessage and the frame loop run by EngineHost
// (the animation step comes after the coroutines, before LateUpdate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class LifeCycle
    {
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause, OnApplicationFocus, OnGUI;
        static readonly Dictionary<Type, LifeCycle> s_cache = new Dictionary<Type, LifeCycle>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_msgCache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static LifeCycle Of(Type t)
        {
            lock (s_cache)
            {
                if (s_cache.TryGetValue(t, out var lc)) return lc;
                lc = new LifeCycle
                {
                    Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), Start = Find(t, "Start"), Update = Find(t, "Update"),
                    LateUpdate = Find(t, "LateUpdate"), FixedUpdate = Find(t, "FixedUpdate"), OnDisable = Find(t, "OnDisable"),
                    OnDestroy = Find(t, "OnDestroy"), OnApplicationQuit = Find(t, "OnApplicationQuit"), OnGUI = Find(t, "OnGUI"),
                    OnApplicationPause = Find(t, "OnApplicationPause", typeof(bool)), OnApplicationFocus = Find(t, "OnApplicationFocus", typeof(bool)),
                };
                return s_cache[t] = lc;
            }
        }
        static MethodInfo Find(Type t, string name, params Type[] args)
        {
            for (var k = t; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
            {
                var m = k.GetMethod(name, F, null, args, null);
                if (m != null && !m.IsAbstract && !m.ContainsGenericParameters) return m;
            }
            return null;
        }
        /// <summary>A message receiver: a method of that name with no parameter or one (preferring the given arity).</summary>
        public static MethodInfo FindMessage(Type t, string name, int arity)
        {
            lock (s_msgCache)
            {
                if (s_msgCache.TryGetValue((t, name, arity), out var r)) return r;
                MethodInfo best = null;
                for (var k = t; k != null && k != typeof(object) && best == null; k = k.BaseType)
                    foreach (var m in k.GetMethods(F))
                    {
                        if (m.Name != name || m.ContainsGenericParameters) continue; int n = m.GetParameters().Length;
                        if (n == arity) { best = m; break; }
                        if (n <= 1 && best == null) best = m;
                    }
                return s_msgCache[(t, name, arity)] = best;
            }
        }
    }

    internal static class Engine
    {
        internal static GameObject s_ctorGo;
        internal static readonly List<GameObject> s_roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<Component> s_engineComps = new List<Component>();
        sealed class InvokeEntry { public MonoBehaviour mb; public string name; public double due; public float rate; }
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, double due)> s_pendingDestroy = new List<(Object, double)>();
        internal static bool s_inFrame;
        internal static int s_phase; // 0 outside, 1 fixed, 2 update, 3 coroutines, 4 late, 5 gui, 6 end of frame
        internal static string s_pendingScene;
        internal static List<AsyncOperation> s_pendingSceneOps = new List<AsyncOperation>();

        // ---------- objects ----------
        internal static void InitGameObject(GameObject g, string name)
        {
            g.name = name;
            s_ctorGo = g; var t = new Transform(); s_ctorGo = null;
            t.m_go = g; g.m_transform = t; g.m_components.Add(t);
            if (!g.m_asset) s_roots.Add(g);
        }
        internal static IEnumerable<GameObject> Roots() => s_roots.ToArray();
        internal static int RootIndex(GameObject g) => IndexOfRef(s_roots, g);
        /// <summary>Reference lookups: Unity's Equals makes all destroyed objects equal, so List.Remove/IndexOf could hit the wrong one.</summary>
        internal static int IndexOfRef<T>(List<T> l, T item) where T : class { for (int i = 0; i < l.Count; i++) if (ReferenceEquals(l[i], item)) return i; return -1; }
        internal static bool RemoveRef<T>(List<T> l, T item) where T : class { int i = IndexOfRef(l, item); if (i < 0) return false; l.RemoveAt(i); return true; }

        internal static Component AddComponent(GameObject g, Type t)
        {
            if (g == null || g.m_destroyed) throw new NullReferenceException("AddComponent on a destroyed GameObject");
            if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface)
            { Debug.LogError("AddComponent: " + t + " is not a non-abstract Component type"); return null; }
            if (t == typeof(Transform)) return g.m_transform;
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && !rc.m_Type0.IsAbstract && g.GetComponent(rc.m_Type0) == null) AddComponent(g, rc.m_Type0);
            var c = Create(g, t);
            if (g.activeInHierarchy) AwakeAndEnable(c);
            return c;
        }
        static Component Create(GameObject g, Type t)
        {
            var prev = s_ctorGo; s_ctorGo = g;
            Component c;
            try { c = (Component)Activator.CreateInstance(t, true); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { s_ctorGo = prev; }
            c.m_go = g; g.m_components.Add(c);
            return c;
        }

        internal static void Call(MonoBehaviour mb, MethodInfo m, object arg = null, bool hasArg = false)
        {
            if (m == null) return;
            try
            {
                var r = m.Invoke(mb, hasArg ? new[] { arg } : null);
                if (r is IEnumerator e && mb.isActiveAndEnabled) StartCoroutine(mb, e, m.Name);
            }
            catch (TargetInvocationException e) { Report(e, mb); }
        }
        static void Report(TargetInvocationException e, Object ctx)
        {
            var inner = e.InnerException ?? e; Debug.LogException(inner, ctx);
            if (EngineHost.ThrowOnException) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(inner).Throw();
        }
        static void AwakeAndEnable(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (!mb.m_awoken) { mb.m_awoken = true; s_behaviours.Add(mb); Call(mb, mb.LC.Awake); }
                if (!mb.m_destroyed && mb.m_Enabled && !mb.m_enabledCalled && mb.m_go.activeInHierarchy) { mb.m_enabledCalled = true; Call(mb, mb.LC.OnEnable); }
            }
            else if (c.EngineTracked && !(c is Behaviour b && !b.m_Enabled) && !c.m_destroyed && IndexOfRef(s_engineComps, c) < 0)
            {
                s_engineComps.Add(c); c.OnEngineEnableChanged(true);
            }
        }
        static void Disable(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_enabledCalled) { mb.m_enabledCalled = false; Call(mb, mb.LC.OnDisable); }
            }
            else if (RemoveRef(s_engineComps, c)) c.OnEngineEnableChanged(false);
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_go == null || !b.m_go.activeInHierarchy) return;
            if (b.m_Enabled) AwakeAndEnable(b); else Disable(b);
        }
        internal static void ActivateTree(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var c in g.m_components.ToArray()) { if (!c.m_destroyed && g.activeInHierarchy) AwakeAndEnable(c); }
            foreach (var ch in g.m_transform.m_children.ToArray()) if (ch.m_go.m_activeSelf) ActivateTree(ch.m_go);
        }
        internal static void DeactivateTree(GameObject g)
        {
            foreach (var c in g.m_components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb) StopCoroutines(mb, _ => true);
            }
            foreach (var ch in g.m_transform.m_children.ToArray()) if (ch.m_go.m_activeSelf) DeactivateTree(ch.m_go);
        }

        internal static void SetParent(Transform t, Transform p, bool worldStays)
        {
            if (ReferenceEquals(p, t.m_parent)) return;
            if (p != null && p.IsChildOf(t)) { Debug.LogError("SetParent: a transform cannot be parented to its own child"); return; }
            var g = t.m_go; bool before = g.activeInHierarchy;
            Vector3 wp = t.position, ws = t.lossyScale; Quaternion wr = t.rotation;
            if (t.m_parent != null) RemoveRef(t.m_parent.m_children, t); else RemoveRef(s_roots, g);
            t.m_parent = p;
            if (p != null) p.m_children.Add(t); else if (!g.m_asset) s_roots.Add(g);
            if (worldStays)
            {
                t.position = wp; t.rotation = wr;
                var ps = p != null ? p.lossyScale : Vector3.one;
                t.m_ls = new Vector3(ps.x != 0 ? ws.x / ps.x : ws.x, ps.y != 0 ? ws.y / ps.y : ws.y, ps.z != 0 ? ws.z / ps.z : ws.z);
            }
            bool after = g.activeInHierarchy;
            if (!before && after) ActivateTree(g); else if (before && !after) DeactivateTree(g);
        }

        internal static void DontDestroyOnLoad(Object o)
        {
            var g = o as GameObject ?? (o as Component)?.m_go;
            if (g != null) g.Root.m_dontDestroy = true;
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (var r in Roots())
            {
                var found = new List<Object>();
                r.Walk(false, g =>
                {
                    if (type.IsInstanceOfType(g)) found.Add(g);
                    foreach (var c in g.m_components) if (type.IsInstanceOfType(c)) found.Add(c);
                    return true;
                });
                foreach (var o in found) yield return o;
            }
        }

        // ---------- destroy ----------
        internal static void Destroy(Object o, float t)
        {
            if ((object)o == null || o.m_destroyed) return;
            s_pendingDestroy.Add((o, Time.s_time + Math.Max(0f, t)));
        }
        internal static void DestroyImmediate(Object o)
        {
            if ((object)o == null || o.m_destroyed) return;
            if (o is GameObject g) DestroyGameObject(g);
            else if (o is Transform tr) { Debug.LogError("Can't remove Transform from a GameObject; destroy the GameObject instead."); }
            else if (o is Component c) DestroyComponent(c);
            else o.m_destroyed = true;
        }
        static void DestroyGameObject(GameObject g)
        {
            if (g.m_destroyed) return;
            if (g.activeInHierarchy) DeactivateTree(g);
            DestroyTree(g);
            var t = g.m_transform;
            if (t.m_parent != null) { RemoveRef(t.m_parent.m_children, t); t.m_parent = null; } else RemoveRef(s_roots, g);
        }
        static void DestroyTree(GameObject g)
        {
            foreach (var c in g.m_components.ToArray()) if (!(c is Transform)) DestroyComponentCore(c);
            foreach (var ch in g.m_transform.m_children.ToArray()) DestroyTree(ch.m_go);
            g.m_transform.m_destroyed = true; g.m_destroyed = true;
        }
        static void DestroyComponent(Component c)
        {
            Disable(c);
            DestroyComponentCore(c);
            if (c.m_go != null) RemoveRef(c.m_go.m_components, c);
        }
        static void DestroyComponentCore(Component c)
        {
            if (c.m_destroyed) return;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, _ => true); CancelInvoke(mb, null);
                if (mb.m_enabledCalled) { mb.m_enabledCalled = false; Call(mb, mb.LC.OnDisable); }
                if (mb.m_awoken) Call(mb, mb.LC.OnDestroy);
            }
            else if (RemoveRef(s_engineComps, c)) c.OnEngineEnableChanged(false);
            c.m_destroyed = true;
        }

        // ---------- instantiate ----------
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if ((object)original == null || original.m_destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject g) return CloneTree(g, parent, worldStays, pos, rot);
            if (original is Component c)
            {
                var root = CloneTree(c.m_go, parent, worldStays, pos, rot, out var map);
                return map.TryGetValue(c, out var cc) ? cc : root.GetComponent(c.GetType());
            }
            var o = original.CloneAsset(); o.name = original.name + "(Clone)"; return o;
        }
        static GameObject CloneTree(GameObject src, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot) => CloneTree(src, parent, worldStays, pos, rot, out _);
        static GameObject CloneTree(GameObject src, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = CloneNode(src, map, pairs, true);
            foreach (var (s, d) in pairs) CopySerialized(s, d, map);
            root.name = src.name + "(Clone)";
            var t = root.m_transform; var st = src.m_transform;
            if (parent != null)
            {
                t.m_parent = parent; parent.m_children.Add(t);
                if (worldStays && pos == null) { t.position = st.position; t.rotation = st.rotation; }
            }
            else { s_roots.Add(root); if (pos == null) { t.m_lp = st.position; t.m_lr = st.rotation; } }
            if (pos != null) t.position = pos.Value;
            if (rot != null) t.rotation = rot.Value;
            if (root.activeInHierarchy) ActivateTree(root);
            return root;
        }
        static GameObject CloneNode(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs, bool isRoot)
        {
            var g = new GameObject(src.name, true) { layer = src.layer, tag = src.tag, m_activeSelf = src.m_activeSelf, isStatic = src.isStatic };
            map[src] = g; var t = g.m_transform; var st = src.m_transform; map[st] = t;
            t.m_lp = st.m_lp; t.m_lr = st.m_lr; t.m_ls = st.m_ls;
            foreach (var c in src.m_components)
            {
                if (c is Transform) continue;
                var d = Create(g, c.GetType()); map[c] = d; pairs.Add((c, d));
            }
            foreach (var ch in st.m_children)
            {
                var cg = CloneNode(ch.m_go, map, pairs, false);
                cg.m_transform.m_parent = t; t.m_children.Add(cg.m_transform);
            }
            g.m_asset = false;
            return g;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_serFields = new Dictionary<Type, FieldInfo[]>();
        /// <summary>The fields Unity would serialize: public or [SerializeField], not static/readonly/[NonSerialized]; for the
        /// engine stand-in's own component types (namespace UnityEngine) all fields not marked [NonSerialized].</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_serFields)
            {
                if (s_serFields.TryGetValue(type, out var fs)) return fs;
                var l = new List<FieldInfo>();
                for (var k = type; k != null && k != typeof(Component) && k != typeof(Object) && k != typeof(object); k = k.BaseType)
                    foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))) continue;
                        bool own = k.Namespace == "UnityEngine" || k.Namespace == "UnityEngine.UI";
                        if (!(f.IsPublic || own || f.IsDefined(typeof(SerializeField), true))) continue;
                        if (!own && !IsSerializableType(f.FieldType)) continue;
                        l.Add(f);
                    }
                return s_serFields[type] = l.ToArray();
            }
        }
        static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElem(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElem(t.GetGenericArguments()[0]);
            return IsSerializableElem(t);
        }
        static bool IsSerializableElem(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType && !t.IsValueType) return false;
            return t.IsValueType ? (t.Namespace == "UnityEngine" || t.IsSerializable) : t.IsSerializable;
        }
        static void CopySerialized(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    {
                        var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                        return r;
                    }
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    {
                        var r = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) r.Add(CopyValue(e, map, depth));
                        return r;
                    }
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || depth > 8 || !t.IsSerializable || typeof(Delegate).IsAssignableFrom(t) || (t.IsValueType && t.Namespace == "UnityEngine")) return v;
            object copy = t.IsValueType ? System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(v) : NewInstance(t);
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType))
                    f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
            return copy;
        }

        internal static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        // ---------- messages ----------
        internal static bool SendMessage(GameObject g, string name, object value)
        {
            bool any = false;
            foreach (var c in g.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.m_destroyed) continue;
                var m = LifeCycle.FindMessage(c.GetType(), name, value != null ? 1 : 0);
                if (m == null) continue;
                any = true;
                var ps = m.GetParameters();
                object arg = ps.Length == 1 ? (value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null)) : null;
                try { m.Invoke(mb, ps.Length == 1 ? new[] { arg } : null); }
                catch (TargetInvocationException e) { Report(e, mb); }
            }
            return any;
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (mb.m_destroyed || mb.m_go == null || !mb.m_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = mb, m_routine = routine, m_method = method };
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }
        internal static void Advance(Coroutine co)
        {
            if (co.m_done) return;
            co.m_wait = null; co.m_waitKind = 0;
            bool more;
            try { more = co.m_routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e, co.m_owner); more = false; if (EngineHost.ThrowOnException) { Finish(co); throw; } }
            if (co.m_done) return;
            if (!more) { Finish(co); return; }
            SetWait(co, co.m_routine.Current);
        }
        static void SetWait(Coroutine co, object y)
        {
            int f = Time.frameCount;
            co.m_readyFrame = f + 1; co.m_wait = y; co.m_waitKind = 1;
            switch (y)
            {
                case WaitForSeconds w: co.m_waitKind = 2; co.m_until = Time.s_time + w.m_Seconds; break;
                case WaitForEndOfFrame _: co.m_waitKind = 3; if (s_inFrame && s_phase < 6) co.m_readyFrame = f; break;
                case Coroutine c:
                    if (!c.m_done) { co.m_waitKind = 4; c.m_waiters.Add(co); }
                    break;
                case AsyncOperation _: case CustomYieldInstruction _: co.m_waitKind = 5; break;
                case IEnumerator e:
                    {
                        var child = StartCoroutine(co.m_owner, e, null);
                        if (child != null && !child.m_done) { co.m_wait = child; co.m_waitKind = 4; child.m_waiters.Add(co); }
                        break;
                    }
            }
        }
        static bool Ready(Coroutine co)
        {
            if (Time.frameCount < co.m_readyFrame) return false;
            switch (co.m_waitKind)
            {
                case 2: return Time.s_time >= co.m_until - 1e-5;
                case 3: return false;
                case 4: return ((Coroutine)co.m_wait).m_done;
                case 5: return co.m_wait is AsyncOperation op ? op.isDone : !((CustomYieldInstruction)co.m_wait).keepWaiting;
                default: return true;
            }
        }
        static void Finish(Coroutine co)
        {
            co.m_done = true; s_coroutines.Remove(co);
            var ws = co.m_waiters.ToArray(); co.m_waiters.Clear();
            foreach (var w in ws) if (!w.m_done && w.m_wait == co) Advance(w);
        }
        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
        {
            foreach (var co in s_coroutines.ToArray())
                if (ReferenceEquals(co.m_owner, mb) && !co.m_done && which(co)) { co.m_done = true; s_coroutines.Remove(co); }
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_coroutines.ToArray())
            {
                if (co.m_done) continue;
                if (co.m_owner.m_destroyed || !co.m_owner.m_go.activeInHierarchy) { co.m_done = true; s_coroutines.Remove(co); continue; }
                bool ready = endOfFrame ? co.m_waitKind == 3 && co.m_readyFrame <= Time.frameCount : Ready(co);
                if (ready) Advance(co);
            }
        }

        // ---------- invoke ----------
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
        {
            if (LifeCycle.FindMessage(mb.GetType(), name, 0) == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called."); return; }
            s_invokes.Add(new InvokeEntry { mb = mb, name = name, due = Time.s_time + Math.Max(0f, time), rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string name) => s_invokes.RemoveAll(i => ReferenceEquals(i.mb, mb) && (name == null || i.name == name));
        internal static bool IsInvoking(MonoBehaviour mb, string name) => s_invokes.Exists(i => ReferenceEquals(i.mb, mb) && (name == null || i.name == name));
        static void RunInvokes()
        {
            foreach (var i in s_invokes.ToArray())
            {
                if (i.mb.m_destroyed) { s_invokes.Remove(i); continue; }
                if (Time.s_time < i.due - 1e-5 || !i.mb.m_go.activeInHierarchy) continue;
                if (i.rate > 0f) i.due += i.rate; else s_invokes.Remove(i);
                Call(i.mb, LifeCycle.FindMessage(i.mb.GetType(), i.name, 0));
            }
        }

        // ---------- frame ----------
        static MonoBehaviour[] Live() { s_behaviours.RemoveAll(b => b.m_destroyed); return s_behaviours.ToArray(); }
        static void RunStarts()
        {
            foreach (var mb in Live())
                if (!mb.m_started && !mb.m_destroyed && mb.isActiveAndEnabled) { mb.m_started = true; Call(mb, mb.LC.Start); }
        }
        static void CallAll(Func<LifeCycle, MethodInfo> which)
        {
            foreach (var mb in Live())
                if (mb.m_started && !mb.m_destroyed && mb.isActiveAndEnabled) { var m = which(mb.LC); if (m != null) Call(mb, m); }
        }
        internal static void Step()
        {
            if (s_inFrame) throw new InvalidOperationException("EngineHost.Step called from inside a frame");
            s_inFrame = true;
            try
            {
                Time.Advance(EngineHost.FrameTime);
                Microphone.Hear();
                Application.DeliverOffThreadLogs();
                Input.BeginFrame();
                RunStarts();
                s_phase = 1;
                while (Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time + 1e-6) { Time.s_fixedTime += Time.fixedDeltaTime; Time.s_inFixed = true; CallAll(l => l.FixedUpdate); Time.s_inFixed = false; }
                RunStarts();
                s_phase = 2; CallAll(l => l.Update);
                s_phase = 3; RunInvokes(); RunCoroutines(false); AnimText.Tick(s_engineComps);
                s_phase = 4; CallAll(l => l.LateUpdate);
                s_phase = 5; GUI.BeginPass(); CallAll(l => l.OnGUI); GUI.EndPass();
                s_phase = 6; RunCoroutines(true);
                RunDestroys();
                if (s_pendingScene != null) { var n = s_pendingScene; s_pendingScene = null; LoadSceneNow(n); }
            }
            finally { s_inFrame = false; s_phase = 0; Time.s_inFixed = false; }
        }
        static void RunDestroys()
        {
            for (int guard = 0; guard < 8 && s_pendingDestroy.Count > 0; guard++)
            {
                var due = s_pendingDestroy.FindAll(p => p.due <= Time.s_time + 1e-5);
                if (due.Count == 0) break;
                s_pendingDestroy.RemoveAll(p => p.due <= Time.s_time + 1e-5);
                foreach (var p in due) DestroyImmediate(p.obj);
            }
        }
        internal static void LoadScene(string name)
        {
            if (s_inFrame) s_pendingScene = name; else LoadSceneNow(name);
        }
        static void LoadSceneNow(string name)
        {
            foreach (var r in Roots()) if (!r.m_dontDestroy) DestroyImmediate(r);
            Application.s_loadedLevelName = name;
            bool ok = EngineHost.SceneLoader != null && EngineHost.SceneLoader(name);
            if (!ok) Debug.LogError("Scene '" + name + "' couldn't be loaded (no such scene in EngineHost.SceneLoader).");
            foreach (var op in s_pendingSceneOps) op.Complete();
            s_pendingSceneOps.Clear();
        }
        internal static void Broadcast(Func<LifeCycle, MethodInfo> which, object arg, bool hasArg)
        {
            foreach (var mb in Live()) if (!mb.m_destroyed && mb.m_go.activeInHierarchy) { var m = which(mb.LC); if (m != null) Call(mb, m, arg, hasArg); }
        }
        internal static void Reset()
        {
            for (int k = 0; k < 5 && s_roots.Count > 0; k++) foreach (var r in Roots()) DestroyImmediate(r); // OnDestroy may create objects
            foreach (var r in Roots()) r.m_destroyed = true;
            s_roots.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_pendingDestroy.Clear(); s_engineComps.Clear();
            s_pendingScene = null; s_pendingSceneOps.Clear();
        }
    }
}
