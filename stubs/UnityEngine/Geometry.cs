// Stand-in for Unity's UnityEngine.Rect/Ray/Bounds (the engine is not available here): plain geometry values.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        float m_x, m_y, m_w, m_h;
        public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_w = width; m_h = height; }
        public Rect(Vector2 pos, Vector2 size) : this(pos.x, pos.y, size.x, size.y) { }
        public Rect(Rect r) : this(r.x, r.y, r.width, r.height) { }
        public static Rect zero => new Rect(0, 0, 0, 0);
        public float x { get => m_x; set => m_x = value; }
        public float y { get => m_y; set => m_y = value; }
        public float width { get => m_w; set => m_w = value; }
        public float height { get => m_h; set => m_h = value; }
        public Vector2 position { get => new Vector2(m_x, m_y); set { m_x = value.x; m_y = value.y; } }
        public Vector2 size { get => new Vector2(m_w, m_h); set { m_w = value.x; m_h = value.y; } }
        public Vector2 center { get => new Vector2(m_x + m_w / 2f, m_y + m_h / 2f); set { m_x = value.x - m_w / 2f; m_y = value.y - m_h / 2f; } }
        public Vector2 min => new Vector2(xMin, yMin);
        public Vector2 max => new Vector2(xMax, yMax);
        public float xMin { get => Mathf.Min(m_x, m_x + m_w); set { float o = xMax; m_x = value; m_w = o - m_x; } }
        public float yMin { get => Mathf.Min(m_y, m_y + m_h); set { float o = yMax; m_y = value; m_h = o - m_y; } }
        public float xMax { get => Mathf.Max(m_x, m_x + m_w); set => m_w = value - m_x; }
        public float yMax { get => Mathf.Max(m_y, m_y + m_h); set => m_h = value - m_y; }
        public void Set(float x, float y, float w, float h) { m_x = x; m_y = y; m_w = w; m_h = h; }
        public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
        public bool Contains(Vector3 p) => Contains((Vector2)p);
        public static bool operator ==(Rect a, Rect b) => a.m_x == b.m_x && a.m_y == b.m_y && a.m_w == b.m_w && a.m_h == b.m_h;
        public static bool operator !=(Rect a, Rect b) => !(a == b);
        public bool Equals(Rect o) => this == o;
        public override bool Equals(object o) => o is Rect r && this == r;
        public override int GetHashCode() => m_x.GetHashCode() ^ (m_w.GetHashCode() << 2) ^ (m_y.GetHashCode() >> 2) ^ (m_h.GetHashCode() >> 1);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_w, m_h);
    }

    public struct Ray
    {
        Vector3 m_origin, m_dir;
        public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_dir = direction.normalized; }
        public Vector3 origin { get => m_origin; set => m_origin = value; }
        public Vector3 direction { get => m_dir; set => m_dir = value.normalized; }
        public Vector3 GetPoint(float d) => m_origin + m_dir * d;
        public override string ToString() => $"Origin: {m_origin}, Dir: {m_dir}";
    }

    [Serializable]
    public struct Bounds
    {
        Vector3 m_center, m_extents;
        public Bounds(Vector3 center, Vector3 size) { m_center = center; m_extents = size * 0.5f; }
        public Vector3 center { get => m_center; set => m_center = value; }
        public Vector3 size { get => m_extents * 2f; set => m_extents = value * 0.5f; }
        public Vector3 min { get => m_center - m_extents; set => SetMinMax(value, max); }
        public Vector3 max { get => m_center + m_extents; set => SetMinMax(min, value); }
        public void SetMinMax(Vector3 mn, Vector3 mx) { m_extents = (mx - mn) * 0.5f; m_center = mn + m_extents; }
        public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
        public bool Contains(Vector3 p) { var a = min; var b = max; return p.x >= a.x && p.y >= a.y && p.z >= a.z && p.x <= b.x && p.y <= b.y && p.z <= b.z; }
        public bool IntersectRay(Ray r, out float dist)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; var a = min; var b = max; dist = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(r.direction[i]) < 1E-9f) { if (r.origin[i] < a[i] || r.origin[i] > b[i]) return false; continue; }
                float t1 = (a[i] - r.origin[i]) / r.direction[i], t2 = (b[i] - r.origin[i]) / r.direction[i];
                tmin = Mathf.Max(tmin, Mathf.Min(t1, t2)); tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
            }
            if (tmax < Mathf.Max(tmin, 0f)) return false; dist = Mathf.Max(tmin, 0f); return true;
        }
        public override string ToString() => $"Center: {m_center}, Extents: {m_extents}";
    }
}
