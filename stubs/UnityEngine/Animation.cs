// Stand-in for Unity's animation types (the engine is not available here): Animator keeps its parameters and the state
// the code plays (time from game time, length from a clip of the state's name or 1 s); legacy Animation keeps clip
// states; AnimationCurve evaluates its keys; ParticleSystem keeps play state. Nothing moves.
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

    public sealed class AnimationClip : Object
    {
        public float length = 1f, frameRate = 30f;
        public WrapMode wrapMode;
        public bool legacy;
        [NonSerialized] List<AnimationEvent> m_events = new List<AnimationEvent>();
        public AnimationEvent[] events { get => m_events.ToArray(); set => m_events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); }
        public void SampleAnimation(GameObject go, float time) { }
    }

    public class RuntimeAnimatorController : Object
    {
        [NonSerialized] internal AnimationClip[] m_clips = new AnimationClip[0];
        public AnimationClip[] animationClips => (AnimationClip[])m_clips.Clone();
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
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        [NonSerialized] readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
        [NonSerialized] string m_state = "", m_next; [NonSerialized] double m_stateStart, m_fadeEnd;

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
        float LengthOf(string state)
        {
            if (runtimeAnimatorController != null) foreach (var c in runtimeAnimatorController.m_clips) if (c != null && c.name == state) return c.length;
            return 1f;
        }
        AnimatorStateInfo Info(string state, double start) => new AnimatorStateInfo { m_name = state ?? "", m_time = (float)((Time.s_time - start) * speed), m_length = LengthOf(state), m_speed = speed };
        bool FadeDone() { if (m_next != null && Time.s_time >= m_fadeEnd) { m_state = m_next; m_next = null; m_stateStart = m_fadeEnd; } return m_next == null; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { FadeDone(); return Info(m_state, m_stateStart); }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => FadeDone() ? default : Info(m_next, m_fadeEnd);
        public bool IsInTransition(int layerIndex) => !FadeDone();
        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName; m_next = null;
            m_stateStart = Time.s_time - (float.IsInfinity(normalizedTime) ? 0f : normalizedTime) * LengthOf(stateName) / Math.Max(0.0001f, speed);
        }
        public void CrossFade(string stateName, float transitionDuration) => CrossFade(stateName, transitionDuration, -1, 0f);
        public void CrossFade(int stateNameHash, float transitionDuration) => CrossFade(NameOf(stateNameHash), transitionDuration, -1, 0f);
        public void CrossFade(string stateName, float transitionDuration, int layer) => CrossFade(stateName, transitionDuration, layer, 0f);
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime)
        {
            FadeDone();
            if (transitionDuration <= 0f || string.IsNullOrEmpty(m_state)) { Play(stateName, layer, normalizedTime); return; }
            m_next = stateName; m_fadeEnd = Time.s_time + transitionDuration * LengthOf(m_state);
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
        internal Animation m_owner; internal double m_start = -1; internal float m_pausedTime;
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public bool enabled
        {
            get { if (m_start < 0) return false; if ((wrapMode == WrapMode.Once || wrapMode == WrapMode.Default) && time >= length) { m_start = -1; return false; } return true; }
            set { if (value && m_start < 0) m_start = Time.s_time; else if (!value) m_start = -1; }
        }
        public float time
        {
            get => m_start < 0 ? m_pausedTime : (float)((Time.s_time - m_start) * speed);
            set { if (m_start >= 0) m_start = Time.s_time - value / Math.Max(0.0001f, speed); else m_pausedTime = value; }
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
            st.m_start = Time.s_time; return true;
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
