// Stand-in for Unity's UnityEngine.Camera/GL (the engine is not available here): perspective/orthographic camera
// math on a 1280x720 screen (projection, view matrix, world<->screen/viewport, rays); nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
        public bool orthographic;
        public int cullingMask = -1;
        public Rect rect = new Rect(0, 0, 1, 1);
        internal override bool EngineTracked => true;
        [NonSerialized] Matrix4x4? m_proj, m_view; [NonSerialized] float? m_aspect;

        static IEnumerable<Camera> Live()
        {
            foreach (var b in Engine.s_engineComps.ToArray()) if (b is Camera c && c.isActiveAndEnabled) yield return c;
        }
        public static Camera main { get { foreach (var c in Live()) if (c.CompareTag("MainCamera")) return c; return null; } }
        public static Camera current => main;
        public static Camera[] allCameras => new List<Camera>(Live()).ToArray();

        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public float aspect { get => m_aspect ?? pixelRect.width / Math.Max(1f, pixelRect.height); set => m_aspect = value; }
        public Matrix4x4 projectionMatrix
        {
            get => m_proj ?? (orthographic ? Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
                                           : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane));
            set => m_proj = value;
        }
        /// <summary>World to camera space (OpenGL convention: the camera looks down -z).</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get => m_view ?? Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
            set => m_view = value;
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var v = worldToCameraMatrix.MultiplyPoint3x4(p); var c = projectionMatrix * new Vector4(v.x, v.y, v.z, 1f);
            float w = c.w == 0f ? 1f : c.w;
            return new Vector3((c.x / w + 1f) * 0.5f, (c.y / w + 1f) * 0.5f, -v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p); var r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            // v.z is the distance in front of the camera
            var inv = (projectionMatrix * worldToCameraMatrix).inverse;
            var near = inv.MultiplyPoint(new Vector3(v.x * 2f - 1f, v.y * 2f - 1f, -1f));
            var far = inv.MultiplyPoint(new Vector3(v.x * 2f - 1f, v.y * 2f - 1f, 1f));
            var fwd = transform.forward; var pos = transform.position;
            float dn = Vector3.Dot(near - pos, fwd), df = Vector3.Dot(far - pos, fwd);
            float t = Math.Abs(df - dn) < 1e-9f ? 0f : (v.z - dn) / (df - dn);
            return near + (far - near) * t;
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Ray ViewportPointToRay(Vector3 v)
        {
            var a = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)); var b = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane + 1f));
            return new Ray(a, b - a);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
    }

    public static class GL
    {
        public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) => proj;
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }
}
