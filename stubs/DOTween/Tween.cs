// Stand-in for DOTween's tween core (DG.Tweening; DOTween is not available here): Tween/Tweener, the Ease,
// LoopType, PathType and PathMode enums, TweenCallback, and the TweenExtensions the repo calls (PathLength,
// PathGetPoint) plus Play/Kill/IsPlaying. A playing tween advances over GAME time (Time.deltaTime) in one hidden
// updater component on a "[DOTween]" object (made on the first Play, DontDestroyOnLoad): after its delay it
// applies the eased progress each frame and calls onUpdate; at the end of each loop onStepComplete (Yoyo runs
// every other loop backwards; loops -1 = forever); after the last loop onComplete, then it is killed (onKill) if
// autoKill. EngineHost.Reset drops all tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic }
    public enum LoopType { Restart, Yoyo }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        public TweenCallback onUpdate, onStepComplete, onComplete, onKill;
        /// <summary>What the tween moves (a destroyed Unity object kills the tween).</summary>
        public object target;
        internal float m_duration, m_delay, m_elapsed, m_delayElapsed;
        internal int m_loops = 1, m_completedLoops;
        internal LoopType m_loopType;
        internal Ease m_ease = Ease.OutQuad;
        internal bool m_playing, m_active = true, m_autoKill = true;

        /// <summary>Sets the target to the state at eased progress t (0 = start, 1 = end).</summary>
        internal abstract void Apply(float t);

        internal void Advance(float dt)
        {
            if (!m_active || !m_playing) return;
            if (m_delayElapsed < m_delay)
            {
                m_delayElapsed += dt;
                if (m_delayElapsed < m_delay) return;
                dt = m_delayElapsed - m_delay;
            }
            m_elapsed += dt;
            while (true)
            {
                if (m_duration > 0 && m_elapsed < m_duration) { ApplyAt(m_elapsed / m_duration); onUpdate?.Invoke(); return; }
                ApplyAt(1f);
                m_elapsed = m_duration > 0 ? m_elapsed - m_duration : 0;
                m_completedLoops++;
                if (m_loops >= 0 && m_completedLoops >= m_loops)
                {
                    m_playing = false;
                    onUpdate?.Invoke(); onStepComplete?.Invoke(); onComplete?.Invoke();
                    if (m_autoKill) this.Kill();
                    return;
                }
                onStepComplete?.Invoke();
                if (m_duration <= 0) { onUpdate?.Invoke(); return; }
            }
        }

        void ApplyAt(float p)
        {
            // the loop just played is m_completedLoops (0-based); Yoyo plays odd loops backwards
            if (m_loopType == LoopType.Yoyo && (m_completedLoops & 1) == 1) p = 1f - p;
            Apply(Evaluate(m_ease, p));
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float HalfPi = Mathf.PI / 2;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * HalfPi);
                case Ease.OutSine: return Mathf.Sin(t * HalfPi);
                case Ease.InOutSine: return (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) * (2f - 2f * t) / 2f;
                default: return 1f - (1f - t) * (1f - t); // OutQuad, DOTween's default
            }
        }
    }

    public abstract class Tweener : Tween { }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.m_active && !t.m_playing) { t.m_playing = true; TweenManager.Add(t); }
            return t;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.m_active) return;
            if (complete) { t.Apply(Tween.Evaluate(t.m_ease, 1f)); t.onComplete?.Invoke(); }
            t.m_active = false; t.m_playing = false;
            t.onKill?.Invoke();
        }

        public static bool IsPlaying(this Tween t) => t != null && t.m_active && t.m_playing;

        /// <summary>Length of a path tween's path (-1 for other tweens).</summary>
        public static float PathLength(this Tween t)
        {
            if (t is PathTween p) return p.Path.Length;
            Debug.LogWarning("DOTween: PathLength called on a tween that is not a path tween");
            return -1f;
        }

        /// <summary>The point at that fraction (0-1) of a path tween's length, in the path's space.</summary>
        public static Vector3 PathGetPoint(this Tween t, float pathPercentage)
        {
            if (t is PathTween p) return p.Path.GetPoint(pathPercentage);
            Debug.LogWarning("DOTween: PathGetPoint called on a tween that is not a path tween");
            return Vector3.zero;
        }
    }

    /// <summary>Stand-in helper: the playing tweens, advanced once a frame by the hidden updater.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> s_tweens = new List<Tween>();
        static TweenUpdater s_updater;

        static TweenManager() { EngineHost.OnReset += () => { s_tweens.Clear(); s_updater = null; }; }

        internal static void Add(Tween t)
        {
            if (!s_tweens.Contains(t)) s_tweens.Add(t);
            if (s_updater == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_updater = go.AddComponent<TweenUpdater>();
            }
        }

        internal static void Update(float dt)
        {
            foreach (var t in s_tweens.ToArray())
            {
                if (t.m_active && t.target is UnityEngine.Object o && o == null) t.Kill();
                try { t.Advance(dt); }
                catch (Exception e) { Debug.LogError("DOTween: a tween callback threw: " + e); }
            }
            s_tweens.RemoveAll(t => !t.m_active || !t.m_playing);
        }

        internal static void Clear() => s_tweens.Clear();
    }

    internal sealed class TweenUpdater : MonoBehaviour
    {
        void Update() => TweenManager.Update(Time.deltaTime);
        void OnDestroy() => TweenManager.Clear();
    }
}
