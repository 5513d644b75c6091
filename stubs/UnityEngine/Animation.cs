// Stand-in for Unity's animation types (the engine is not available here). Clips (`.anim`) and Animator controllers
// (`.controller`) are plain text read by Resources and asset bundles (AnimationClip/RuntimeAnimatorController.FromText).
// Animator: enters the controller's default state on enable; each frame (after Update) its state time advances by
// deltaTime*speed, the clip events passed are sent to the object's receivers (parameter: the AnimationEvent, its string
// or its int), OnStateUpdate, then trigger and exit-time transitions; StateMachineBehaviours (own instances per
// Animator) get OnStateEnter/Update/Exit; Play/CrossFade switch states (a cross-fade lasts a fraction of the current
// state's length). Legacy Animation keeps clip states on game time and fires their clips' events the same way. Logs
// `ANIM <go> <state>` on every state entered, `ANIMEVT <go> <clip> <function> <string>` on every event. AnimationCurve
// evaluates its keys; ParticleSystem keeps play state. Nothing moves.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Engine.NewInstance(type);
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Keyframe> m_keys = new List<Keyframe>();
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { m_keys.AddRange(keys); Sort(); }
        void Sort() => m_keys.Sort((a, b) => a.time.CompareTo(b.time));
        public Keyframe[] keys { get => m_keys.ToArray(); set { m_keys = new List<Keyframe>(value); Sort(); } }
        public int length => m_keys.Count;
        public int AddKey(Keyframe k) { m_keys.Add(k); Sort(); return m_keys.IndexOf(k); }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) { float s = (v1 - v0) / (t1 - t0); return new AnimationCurve(new Keyframe(t0, v0, 0, s), new Keyframe(t1, v1, s, 0)); }
        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        /// <summary>Hermite interpolation between the keys around t (clamped outside the key range).</summary>
        public float Evaluate(float t)
        {
            if (m_keys.Count == 0) return 0f;
            if (t <= m_keys[0].time) return m_keys[0].value;
            var last = m_keys[m_keys.Count - 1]; if (t >= last.time) return last.value;
            for (int i = 1; i < m_keys.Count; i++)
            {
                var a = m_keys[i - 1]; var b = m_keys[i]; if (t > b.time) continue;
                float dt = b.time - a.time; if (dt <= 0f) return b.value;
                float u = (t - a.time) / dt, u2 = u * u, u3 = u2 * u;
                return (2 * u3 - 3 * u2 + 1) * a.value + (u3 - 2 * u2 + u) * a.outTangent * dt + (-2 * u3 + 3 * u2) * b.value + (u3 - u2) * b.inTangent * dt;
            }
            return last.value;
        }
    }

    public sealed class AnimationEvent
    {
        public string functionName = "", stringParameter = "";
        public float time;
        public int intParameter;
        public AnimationState animationState { get; internal set; }
        public AnimatorStateInfo animatorStateInfo { get; internal set; }
        public AnimatorClipInfo animatorClipInfo { get; internal set; }
        public bool isFiredByLegacy => animationState != null;
        public bool isFiredByAnimator { get; internal set; }
    }

    /// <summary>Reading of the plain animation assets and delivery of clip events.</summary>
    internal static class AnimText
    {
        /// <summary>The words of a line up to a `#` comment; "quoted strings" and [..]/(..) groups stay one word.</summary>
        internal static List<string> Words(string line)
        {
            var l = new List<string>(); var sb = new System.Text.StringBuilder(); bool q = false; int d = 0;
            foreach (char c in line)
            {
                if (!q && d == 0 && c == '#') break;
                if (c == '"') q = !q; else if (!q && (c == '[' || c == '(')) d++; else if (!q && (c == ']' || c == ')') && d > 0) d--;
                if (char.IsWhiteSpace(c) && !q && d == 0) { if (sb.Length > 0) { l.Add(sb.ToString()); sb.Clear(); } } else sb.Append(c);
            }
            if (sb.Length > 0) l.Add(sb.ToString());
            return l;
        }
        internal static float Num(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
        internal static void Err(string src, int line, string msg) => Debug.LogError("Animation asset " + src + "(" + line + "): " + msg);

        /// <summary>Sends a clip event to the receivers of that name on the object (as Unity does) and logs it.</summary>
        internal static void Fire(GameObject g, AnimationClip clip, AnimationEvent proto, AnimationState legacy, AnimatorStateInfo info)
        {
            var e = new AnimationEvent { functionName = proto.functionName, stringParameter = proto.stringParameter, intParameter = proto.intParameter, time = proto.time, animationState = legacy };
            if (legacy == null) { e.isFiredByAnimator = true; e.animatorStateInfo = info; e.animatorClipInfo = new AnimatorClipInfo { m_clip = clip, m_weight = 1f }; }
            Debug.Log("ANIMEVT " + g.name + " " + clip.name + " " + e.functionName + " " + e.stringParameter);
            bool any = false;
            foreach (var c in g.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.m_destroyed) continue;
                var m = LifeCycle.FindMessage(c.GetType(), e.functionName, 1); if (m == null) continue;
                var ps = m.GetParameters(); var pt = ps.Length == 1 ? ps[0].ParameterType : null; any = true;
                object arg = pt == null ? null : pt.IsInstanceOfType(e) ? e : pt == typeof(string) ? e.stringParameter : pt == typeof(int) ? e.intParameter
                    : pt == typeof(float) ? (object)0f : pt.IsValueType ? Activator.CreateInstance(pt) : null;
                Engine.Call(mb, m, arg, pt != null);
            }
            if (!any) Debug.LogWarning("'" + g.name + "' AnimationEvent '" + e.functionName + "' on clip '" + clip.name + "' has no receiver!");
        }
        /// <summary>Fires the clip's events whose time lies in (from, to] of the state's own time (wrapped for looping clips).</summary>
        internal static void FireBetween(GameObject g, AnimationClip clip, float from, float to, bool loop, AnimationState legacy, Func<AnimatorStateInfo> info, Func<bool> alive)
        {
            if (clip == null || clip.m_events.Count == 0 || to <= from) return;
            float len = clip.length;
            foreach (var ev in clip.m_events.ToArray())
            {
                if (loop && len > 0f)
                    for (double k = Math.Max(0, Math.Floor((from - ev.time) / len) + 1); ev.time + k * len <= to && alive(); k++) Fire(g, clip, ev, legacy, info());
                else if (from < ev.time && ev.time <= to && alive()) Fire(g, clip, ev, legacy, info());
            }
        }
        internal static bool Loops(AnimationClip c, WrapMode w) => w == WrapMode.Loop || w == WrapMode.PingPong || c != null && (c.wrapMode == WrapMode.Loop || c.wrapMode == WrapMode.PingPong) && w == WrapMode.Default;

        /// <summary>Animation step of a frame (after Update, before LateUpdate): every active Animator and legacy Animation.</summary>
        internal static void Tick(List<Component> comps)
        {
            foreach (var c in comps.ToArray())
            {
                if (c.m_destroyed || !(c is Behaviour b) || !b.isActiveAndEnabled) continue;
                if (c is Animator a) a.Tick(Time.deltaTime); else if (c is Animation an) an.Tick();
            }
        }
    }

    public sealed class AnimationClip : Object
    {
        public float length = 1f, frameRate = 30f;
        public WrapMode wrapMode;
        public bool legacy;
        [NonSerialized] internal List<AnimationEvent> m_events = new List<AnimationEvent>();
        public AnimationEvent[] events { get => m_events.ToArray(); set => m_events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); }
        public void SampleAnimation(GameObject go, float time) { }

        /// <summary>`length <s>`, `wrap <WrapMode>`, `event <time> <function> ["string" [int]]` lines; `#` comments.</summary>
        internal static AnimationClip FromText(string text, string name, string source)
        {
            var clip = new AnimationClip { name = name }; var lines = text.Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                var w = AnimText.Words(lines[i]); if (w.Count == 0) continue;
                try
                {
                    if (w[0] == "length" && w.Count == 2) clip.length = AnimText.Num(w[1]);
                    else if (w[0] == "wrap" && w.Count == 2) clip.wrapMode = (WrapMode)Enum.Parse(typeof(WrapMode), w[1], true);
                    else if (w[0] == "event" && w.Count >= 3 && w.Count <= 5)
                        clip.m_events.Add(new AnimationEvent { time = AnimText.Num(w[1]), functionName = w[2], stringParameter = w.Count > 3 ? PrefabReader.Unquote(w[3]) : "", intParameter = w.Count > 4 ? int.Parse(w[4]) : 0 });
                    else AnimText.Err(source, i + 1, "expected `length <s>`, `wrap <mode>` or `event <time> <function> [\"string\" [int]]`");
                }
                catch (FormatException e) { AnimText.Err(source, i + 1, e.Message); }
                catch (ArgumentException e) { AnimText.Err(source, i + 1, e.Message); }
            }
            clip.m_events.Sort((a, b) => a.time.CompareTo(b.time));
            return clip;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        internal sealed class State { public string name; public AnimationClip clip; public readonly List<(Type type, List<string> fields, string src, int line)> behaviours = new List<(Type, List<string>, string, int)>(); }
        internal sealed class Transition { public string from, to, trigger; }
        [NonSerialized] internal AnimationClip[] m_clips = new AnimationClip[0];
        [NonSerialized] internal List<State> m_states = new List<State>();
        [NonSerialized] internal List<Transition> m_transitions = new List<Transition>();
        public AnimationClip[] animationClips => (AnimationClip[])m_clips.Clone();
        internal State StateOf(string name) => m_states.Find(s => s.name == name);

        /// <summary>`state <name> [clip path]` (the first is the default), indented `behaviour <class> field=value…` under a
        /// state, `transition <from> <to> [trigger=<name>]` (no trigger: at the end of the from state's clip).</summary>
        internal static RuntimeAnimatorController FromText(string text, string name, string source)
        {
            var rc = new RuntimeAnimatorController { name = name }; var lines = text.Replace("\r\n", "\n").Split('\n'); var clips = new List<AnimationClip>();
            for (int i = 0; i < lines.Length; i++)
            {
                var w = AnimText.Words(lines[i]); if (w.Count == 0) continue;
                if (w[0] == "state" && (w.Count == 2 || w.Count == 3))
                {
                    var st = new State { name = PrefabReader.Unquote(w[1]) };
                    if (w.Count == 3 && (st.clip = Resources.Load<AnimationClip>(PrefabReader.Unquote(w[2]))) != null && !clips.Contains(st.clip)) clips.Add(st.clip);
                    rc.m_states.Add(st);
                }
                else if (w[0] == "behaviour" && w.Count >= 2 && rc.m_states.Count > 0)
                {
                    var t = PrefabReader.ResolveType(w[1], typeof(StateMachineBehaviour));
                    if (t == null) AnimText.Err(source, i + 1, "no StateMachineBehaviour class '" + w[1] + "'");
                    else rc.m_states[rc.m_states.Count - 1].behaviours.Add((t, w.GetRange(2, w.Count - 2), source, i + 1));
                }
                else if (w[0] == "transition" && (w.Count == 3 || w.Count == 4 && w[3].StartsWith("trigger=")))
                    rc.m_transitions.Add(new Transition { from = PrefabReader.Unquote(w[1]), to = PrefabReader.Unquote(w[2]), trigger = w.Count == 4 ? PrefabReader.Unquote(w[3].Substring(8)) : null });
                else AnimText.Err(source, i + 1, "expected `state <name> [clip]`, `behaviour <class> field=value…` under a state or `transition <from> <to> [trigger=<name>]`");
            }
            rc.m_clips = clips.ToArray();
            return rc;
        }
        internal static StateMachineBehaviour NewBehaviour((Type type, List<string> fields, string src, int line) d)
        {
            var b = (StateMachineBehaviour)Engine.NewInstance(d.type);
            foreach (var fv in d.fields)
            {
                int eq = fv.IndexOf('=');
                if (eq <= 0) AnimText.Err(d.src, d.line, "expected field=value, not '" + fv + "'");
                else PrefabReader.Apply(null, new PrefabReader.Assign { target = b, field = fv.Substring(0, eq), value = fv.Substring(eq + 1), line = d.line }, d.src);
            }
            return b;
        }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_clip; internal float m_weight;
        public AnimationClip clip => m_clip;
        public float weight => m_weight;
    }

    public struct AnimatorStateInfo
    {
        internal string m_name; internal float m_time, m_length, m_speed; internal bool m_loop;
        public int fullPathHash => Animator.StringToHash("Base Layer." + m_name);
        public float normalizedTime => m_length > 0 ? m_time / m_length : 0f;
        public float length => m_length;
        public float speed => m_speed;
        public bool loop => m_loop;
        public bool IsName(string name) => name == m_name || name == "Base Layer." + m_name;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        /// <summary>Setting another controller drops the state; an active Animator enters the new default state.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set { if (ReferenceEquals(m_Controller, value)) return; m_Controller = value; m_cur = m_next = null; m_behaviours = null; if (isActiveAndEnabled) OnEngineEnableChanged(true); }
        }
        public float speed = 1f;
        [NonSerialized] readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
        sealed class Playing { public string name; public AnimationClip clip; public float time, from; }
        [NonSerialized] Playing m_cur, m_next; [NonSerialized] float m_fade, m_fadeLen;
        [NonSerialized] Dictionary<string, StateMachineBehaviour[]> m_behaviours;

        static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();
        /// <summary>CRC32 of the name; the names hashed are remembered so a state played by hash keeps its name.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in System.Text.Encoding.UTF8.GetBytes(name ?? "")) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1)); }
            int h = (int)~crc; lock (s_names) s_names[h] = name ?? "";
            return h;
        }
        static string NameOf(int hash) { string n; lock (s_names) if (!s_names.TryGetValue(hash, out n)) n = "#" + hash; return n.StartsWith("Base Layer.") ? n.Substring(11) : n; }
        /// <summary>The state's clip, else the controller's clip named like the state.</summary>
        AnimationClip ClipOf(string state)
        {
            var rc = runtimeAnimatorController; if (rc == null) return null;
            var st = rc.StateOf(state); if (st?.clip != null) return st.clip;
            foreach (var c in rc.m_clips) if (c != null && c.name == state) return c;
            return null;
        }
        static float Len(Playing p) => p.clip != null ? p.clip.length : 1f;
        AnimatorStateInfo Info(Playing p) => p == null ? new AnimatorStateInfo { m_name = "", m_length = 1f, m_speed = speed }
            : new AnimatorStateInfo { m_name = p.name, m_time = p.time, m_length = Len(p), m_speed = speed, m_loop = AnimText.Loops(p.clip, WrapMode.Default) };
        StateMachineBehaviour[] Behaviours(string state)
        {
            var st = runtimeAnimatorController?.StateOf(state); if (st == null || st.behaviours.Count == 0) return Array.Empty<StateMachineBehaviour>();
            m_behaviours ??= new Dictionary<string, StateMachineBehaviour[]>();
            if (!m_behaviours.TryGetValue(state, out var bs)) m_behaviours[state] = bs = st.behaviours.ConvertAll(RuntimeAnimatorController.NewBehaviour).ToArray();
            return bs;
        }
        void Notify(Playing p, int which)
        {
            foreach (var b in Behaviours(p.name))
                try { if (which == 0) b.OnStateEnter(this, Info(p), 0); else if (which == 1) b.OnStateUpdate(this, Info(p), 0); else b.OnStateExit(this, Info(p), 0); }
                catch (Exception e) { Debug.LogException(e, this); if (EngineHost.ThrowOnException) throw; }
        }
        Playing Enter(string state, float normalizedTime)
        {
            var p = new Playing { name = state ?? "", clip = ClipOf(state) };
            p.time = (float.IsInfinity(normalizedTime) ? 0f : normalizedTime) * Len(p); p.from = p.time - 1e-5f;
            Debug.Log("ANIM " + name + " " + p.name);
            return p;
        }
        void Switch(string state, float normalizedTime)
        {
            var old = m_cur; m_next = null;
            m_cur = Enter(state, normalizedTime);
            if (old != null) Notify(old, 2);
            Notify(m_cur, 0);
        }
        internal override bool EngineTracked => true;
        internal override void OnEngineEnableChanged(bool on)
        {
            if (!on) { m_cur = m_next = null; return; }
            var rc = runtimeAnimatorController;
            if (m_cur == null && rc != null && rc.m_states.Count > 0) Switch(rc.m_states[0].name, 0f);
        }
        /// <summary>One frame: state time, clip events, behaviours' OnStateUpdate, the end of a cross-fade, transitions.</summary>
        internal void Tick(float dt)
        {
            if (m_cur == null) return;
            float d = dt * speed;
            foreach (var p in m_next == null ? new[] { m_cur } : new[] { m_cur, m_next })
            {
                float from = p.from; p.time += d; p.from = p.time;
                AnimText.FireBetween(gameObject, p.clip, from, p.time, AnimText.Loops(p.clip, WrapMode.Default), null, () => Info(p), () => isActiveAndEnabled);
            }
            if (m_cur == null) return;
            if (m_next != null && (m_fade += d) >= m_fadeLen) { var old = m_cur; m_cur = m_next; m_next = null; Notify(old, 2); }
            Notify(m_cur, 1);
            var rc = runtimeAnimatorController; if (rc == null || m_next != null || m_cur == null) return;
            foreach (var t in rc.m_transitions)
                if (t.from == m_cur.name && t.trigger != null && m_params.TryGetValue(StringToHash(t.trigger), out var v) && v is bool b && b)
                { m_params.Remove(StringToHash(t.trigger)); Switch(t.to, 0f); return; }
            foreach (var t in rc.m_transitions)
                if (t.from == m_cur.name && t.trigger == null && m_cur.time >= Len(m_cur)) { Switch(t.to, 0f); return; }
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => Info(m_cur);
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => m_next == null ? default : Info(m_next);
        public bool IsInTransition(int layerIndex) => m_next != null;
        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => Switch(stateName, normalizedTime);
        public void CrossFade(string stateName, float transitionDuration) => CrossFade(stateName, transitionDuration, -1, 0f);
        public void CrossFade(int stateNameHash, float transitionDuration) => CrossFade(NameOf(stateNameHash), transitionDuration, -1, 0f);
        public void CrossFade(string stateName, float transitionDuration, int layer) => CrossFade(stateName, transitionDuration, layer, 0f);
        /// <summary>The next state starts now (OnStateEnter); the current one leaves after transitionDuration × its length.</summary>
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime)
        {
            if (transitionDuration <= 0f || m_cur == null) { Play(stateName, layer, normalizedTime); return; }
            if (m_next != null) { var old = m_cur; m_cur = m_next; Notify(old, 2); }
            m_next = Enter(stateName, normalizedTime); m_fade = 0f; m_fadeLen = transitionDuration * Len(m_cur);
            Notify(m_next, 0);
        }
        public void SetTrigger(string name) => m_params[StringToHash(name)] = true;
        public void SetTrigger(int id) => m_params[id] = true;
        public void SetBool(string name, bool v) => m_params[StringToHash(name)] = v;
        public void SetBool(int id, bool v) => m_params[id] = v;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_params.TryGetValue(id, out var v) && v is bool b && b;
        public void SetFloat(string name, float v) => m_params[StringToHash(name)] = v;
        public float GetFloat(string name) => m_params.TryGetValue(StringToHash(name), out var v) && v is float f ? f : 0f;
    }

    public sealed class AnimationState
    {
        internal Animation m_owner; internal double m_start = -1; internal float m_pausedTime, m_from;
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;
        internal bool Ends => wrapMode == WrapMode.Once || wrapMode == WrapMode.Default;
        public bool enabled
        {
            get { if (m_start < 0) return false; if (Ends && time >= length) { m_start = -1; return false; } return true; }
            set { if (value && m_start < 0) Start(0f); else if (!value) m_start = -1; }
        }
        internal void Start(float at) { m_start = Time.s_time - at / Math.Max(0.0001f, speed); m_from = at - 1e-5f; }
        public float time
        {
            get => m_start < 0 ? m_pausedTime : (float)((Time.s_time - m_start) * speed);
            set { if (m_start >= 0) Start(value); else m_pausedTime = value; }
        }
        public float normalizedTime { get => length > 0 ? time / length : 0f; set => time = value * length; }
        [System.NonSerialized] internal List<Transform> m_mixing = new List<Transform>();
        public void AddMixingTransform(Transform mix) => AddMixingTransform(mix, true);
        public void AddMixingTransform(Transform mix, bool recursive) { if (!m_mixing.Contains(mix)) m_mixing.Add(mix); }
        public void RemoveMixingTransform(Transform mix) => m_mixing.Remove(mix);
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        [SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        [NonSerialized] Dictionary<string, AnimationState> m_states;
        Dictionary<string, AnimationState> States
        {
            get
            {
                if (m_states != null) return m_states;
                m_states = new Dictionary<string, AnimationState>();
                foreach (var c in m_Animations) if (c != null) AddClip(c, c.name);
                if (clip != null && !m_states.ContainsKey(clip.name)) AddClip(clip, clip.name);
                return m_states;
            }
        }
        public AnimationState this[string name] => States.TryGetValue(name, out var s) ? s : null;
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public void AddClip(AnimationClip c, string newName) { States[newName] = new AnimationState { m_owner = this, clip = c, name = newName, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode }; }
        public bool isPlaying { get { foreach (var s in States.Values) if (s.enabled) return true; return false; } }
        public bool IsPlaying(string name) => this[name]?.enabled ?? false;
        public bool Play() => clip != null && Play(clip.name);
        public bool Play(PlayMode mode) => Play();
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
        public bool Play(string animation, PlayMode mode)
        {
            var st = this[animation]; if (st == null) return false;
            foreach (var s in States.Values) if (s != st) s.enabled = false;
            st.Start(0f); return true;
        }
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public void CrossFade(string animation, float fadeLength, PlayMode mode) => Play(animation);
        public void Stop() { foreach (var s in States.Values) s.enabled = false; }
        public void Stop(string name) { var s = this[name]; if (s != null) s.enabled = false; }
        public void Sample() { }
        public IEnumerator GetEnumerator() => new List<AnimationState>(States.Values).GetEnumerator();
        internal override bool EngineTracked => true;
        internal override void OnEngineEnableChanged(bool on) { if (on && playAutomatically && clip != null) Play(); }
        /// <summary>One frame: each playing state fires its clip's events passed since the last frame; a Once state ends.</summary>
        internal void Tick()
        {
            foreach (var s in new List<AnimationState>(States.Values))
            {
                if (s.m_start < 0) continue;
                float from = s.m_from, to = s.time; s.m_from = to;
                AnimText.FireBetween(gameObject, s.clip, from, to, AnimText.Loops(s.clip, s.wrapMode), s, () => default, () => isActiveAndEnabled && s.m_start >= 0);
                if (s.Ends && s.time >= s.length) s.m_start = -1;
            }
        }
    }

    public sealed class ParticleSystem : Component
    {
        public float duration = 5f;
        public bool loop = true, playOnAwake = true;
        public float startLifetime = 5f;
        [NonSerialized] double m_start = -1; [NonSerialized] bool m_paused; [NonSerialized] float m_pausedAt;
        internal override bool EngineTracked => true;
        internal override void OnEngineEnableChanged(bool on) { if (on && playOnAwake) Play(false); else if (!on) Stop(false); }
        public bool isPlaying => m_start >= 0 && !m_paused && (loop || time < duration);
        public float time { get => m_start < 0 ? 0f : m_paused ? m_pausedAt : (float)(Time.s_time - m_start); set { if (m_start >= 0) m_start = Time.s_time - value; } }
        IEnumerable<ParticleSystem> Targets(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Targets(withChildren)) { if (p.m_paused) { p.m_start = Time.s_time - p.m_pausedAt; p.m_paused = false; } else if (!p.isPlaying) p.m_start = Time.s_time; } }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { foreach (var p in Targets(withChildren)) { p.m_start = -1; p.m_paused = false; } }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (var p in Targets(withChildren)) if (p.m_start >= 0 && !p.m_paused) { p.m_pausedAt = p.time; p.m_paused = true; } }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { }
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren) { foreach (var p in Targets(withChildren)) if (p.isPlaying || p.m_start >= 0 && p.time < p.duration + p.startLifetime) return true; return false; }
    }
}
