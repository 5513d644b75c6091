// Stand-in for DOTween Pro's DOTweenPath component (DG.Tweening; DOTween is not available here): a path set by its
// fields (a prefab sets them): it starts at the object's position (localPosition if isLocal) and runs through the
// waypoints `wps` (offsets from the start if relative; back to the start if isClosedPath), straight (Linear) or as
// a Catmull-Rom curve (CatmullRom). GetTween() gives its path tween (made on first use or at Start), for
// PathLength/PathGetPoint (points at a fraction of the length, evenly spaced by distance). If autoPlay, Start plays
// it: the object moves along the path in `duration` seconds of game time (with delay, easeType, loops, loopType,
// autoKill). The path's geometry stays readable after the tween is killed. OnDestroy kills the tween.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenPath : MonoBehaviour
    {
        public float delay;
        public float duration = 1f;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public bool autoPlay = true;
        public bool autoKill = true;
        public bool relative;
        public bool isLocal;
        public bool isClosedPath;
        public PathType pathType;
        public PathMode pathMode = PathMode.Full3D;
        /// <summary>Waypoints after the start point.</summary>
        public List<Vector3> wps = new List<Vector3>();
        [NonSerialized] Tween m_tween;

        public Tween GetTween()
        {
            if (m_tween == null)
            {
                var start = isLocal ? transform.localPosition : transform.position;
                var pts = new List<Vector3> { start };
                foreach (var w in wps) pts.Add(relative ? start + w : w);
                if (isClosedPath && pts.Count > 1) pts.Add(start);
                m_tween = new PathTween(transform, new TweenPath(pts, pathType), isLocal)
                {
                    target = transform, m_duration = duration, m_delay = delay, m_loops = loops, m_loopType = loopType,
                    m_ease = easeType == Ease.Unset ? Ease.OutQuad : easeType, m_autoKill = autoKill,
                };
            }
            return m_tween;
        }

        void Start() { var t = GetTween(); if (autoPlay) t.Play(); }
        void OnDestroy() { if (m_tween != null) m_tween.Kill(); }
    }

    /// <summary>Stand-in helper: a tween moving a transform along a TweenPath.</summary>
    internal sealed class PathTween : Tweener
    {
        internal readonly TweenPath Path;
        readonly Transform m_transform;
        readonly bool m_local;
        internal PathTween(Transform transform, TweenPath path, bool local) { m_transform = transform; Path = path; m_local = local; }
        internal override void Apply(float t)
        {
            if (m_transform == null) return;
            if (m_local) m_transform.localPosition = Path.GetPoint(t); else m_transform.position = Path.GetPoint(t);
        }
    }

    /// <summary>Stand-in helper: a polyline sampled from the path points, with cumulative distances.</summary>
    internal sealed class TweenPath
    {
        const int CurveSteps = 16;
        readonly List<Vector3> m_pts = new List<Vector3>();
        readonly List<float> m_dist = new List<float>();
        internal float Length => m_dist[m_dist.Count - 1];

        internal TweenPath(List<Vector3> pts, PathType type)
        {
            int n = pts.Count;
            for (int i = 0; i < n - 1; i++)
            {
                if (type == PathType.Linear) { m_pts.Add(pts[i]); continue; }
                Vector3 p0 = pts[i > 0 ? i - 1 : i], p1 = pts[i], p2 = pts[i + 1], p3 = pts[i + 2 < n ? i + 2 : i + 1];
                for (int k = 0; k < CurveSteps; k++) m_pts.Add(CatmullRom(p0, p1, p2, p3, k / (float)CurveSteps));
            }
            m_pts.Add(pts[n - 1]);
            m_dist.Add(0f);
            for (int i = 1; i < m_pts.Count; i++) m_dist.Add(m_dist[i - 1] + Vector3.Distance(m_pts[i - 1], m_pts[i]));
        }

        static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t, t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }

        internal Vector3 GetPoint(float perc)
        {
            float d = Mathf.Clamp01(perc) * Length;
            int lo = 0, hi = m_pts.Count - 1;
            if (hi == 0 || Length <= 0f) return m_pts[0];
            while (hi - lo > 1) { int mid = (lo + hi) / 2; if (m_dist[mid] <= d) lo = mid; else hi = mid; }
            float seg = m_dist[hi] - m_dist[lo];
            return Vector3.Lerp(m_pts[lo], m_pts[hi], seg > 0f ? (d - m_dist[lo]) / seg : 0f);
        }
    }
}
