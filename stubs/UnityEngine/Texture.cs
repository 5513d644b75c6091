// Stand-in for Unity's UnityEngine.Texture/Texture2D/Sprite (the engine is not available here): an RGBA32
// pixel store (bottom row first, like Unity) with get/set pixels, Resize, ReadPixels from the simulated screen (blank or
// EngineHost.CameraImagePath scaled), LoadImage via StbImageSharp and EncodeToPNG/JPG via StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, BGRA32 = 14, DXT1 = 10, DXT5 = 12, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public class Texture : Object
    {
        internal int m_w, m_h;
        public virtual int width { get => m_w; set => m_w = value; }
        public virtual int height { get => m_h; set => m_h = value; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int GetNativeTextureID() => m_id;
    }

    public class Texture2D : Texture
    {
        internal Color32[] m_px;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Alloc(width, height); this.format = format; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }
        void Alloc(int w, int h) { m_w = Math.Max(0, w); m_h = Math.Max(0, h); m_px = new Color32[m_w * m_h]; }
        internal override Object CloneAsset() { var t = (Texture2D)base.CloneAsset(); t.m_px = (Color32[])m_px.Clone(); return t; }
        /// <summary>The blank placeholder used for art no file holds: 4x4 white.</summary>
        internal static Texture2D Blank() { var t = new Texture2D(4, 4); var c = new Color32(255, 255, 255, 255); for (int i = 0; i < t.m_px.Length; i++) t.m_px[i] = c; return t; }

        public Color GetPixel(int x, int y) { if (m_w == 0 || m_h == 0) return Color.clear; x = Mathf.Clamp(x, 0, m_w - 1); y = Mathf.Clamp(y, 0, m_h - 1); return m_px[y * m_w + x]; }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_w && y < m_h) m_px[y * m_w + x] = c; }
        public Color[] GetPixels() { var r = new Color[m_px.Length]; for (int i = 0; i < r.Length; i++) r[i] = m_px[i]; return r; }
        public void SetPixels(Color[] colors) { for (int i = 0; i < m_px.Length && i < colors.Length; i++) m_px[i] = colors[i]; }
        public Color32[] GetPixels32() => (Color32[])m_px.Clone();
        public void SetPixels32(Color32[] colors) { for (int i = 0; i < m_px.Length && i < colors.Length; i++) m_px[i] = colors[i]; }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height) { Alloc(width, height); return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; Alloc(width, height); return true; }

        /// <summary>Copies a block of the current "screen" (blank, or the camera image scaled to the screen).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var screen = Screen_();
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    Color32 c = screen == null ? new Color32(0, 0, 0, 255) : screen.SampleScaled(sx, sy, Screen.width, Screen.height);
                    int dx = destX + x, dy = destY + y; if (dx >= 0 && dy >= 0 && dx < m_w && dy < m_h) m_px[dy * m_w + dx] = c;
                }
        }
        static string s_screenPath; static Texture2D s_screen;
        static Texture2D Screen_()
        {
            var p = EngineHost.CameraImagePath;
            if (p == null || !File.Exists(p)) return null;
            if (p != s_screenPath) { s_screenPath = p; s_screen = new Texture2D(2, 2); if (!s_screen.LoadImage(File.ReadAllBytes(p))) s_screen = null; }
            return s_screen;
        }
        internal Color32 SampleScaled(int x, int y, int w, int h) => m_px[Mathf.Clamp(y * m_h / Math.Max(1, h), 0, m_h - 1) * m_w + Mathf.Clamp(x * m_w / Math.Max(1, w), 0, m_w - 1)];

        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            try
            {
                var img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                Alloc(img.Width, img.Height);
                for (int y = 0; y < m_h; y++)
                    for (int x = 0; x < m_w; x++)
                    {
                        int s = ((m_h - 1 - y) * m_w + x) * 4; // stb rows run top-down, Unity's bottom-up
                        m_px[y * m_w + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                    }
                format = TextureFormat.RGBA32;
                return true;
            }
            catch (Exception) { Alloc(8, 8); return false; }
        }
        byte[] TopDownRgba()
        {
            var b = new byte[m_w * m_h * 4];
            for (int y = 0; y < m_h; y++) for (int x = 0; x < m_w; x++) { var c = m_px[y * m_w + x]; int d = ((m_h - 1 - y) * m_w + x) * 4; b[d] = c.r; b[d + 1] = c.g; b[d + 2] = c.b; b[d + 3] = c.a; }
            return b;
        }
        public byte[] EncodeToPNG()
        {
            using var ms = new MemoryStream();
            new ImageWriter().WritePng(TopDownRgba(), m_w, m_h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }
        public byte[] EncodeToJPG() => EncodeToJPG(75);
        public byte[] EncodeToJPG(int quality)
        {
            using var ms = new MemoryStream();
            new ImageWriter().WriteJpg(TopDownRgba(), m_w, m_h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
            return ms.ToArray();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
    }
}
