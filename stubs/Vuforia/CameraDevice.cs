// Stand-in for Vuforia 6.x's CameraDevice, Image and VuforiaRenderer (the Vuforia SDK and a camera are not available
// here). The camera keeps its state (init/start, direction, video mode, focus, torch, requested frame formats); what it
// sees is the picture at UnityEngine.EngineHost.CameraImagePath, decoded with the engine's Texture2D.LoadImage (a
// blank grey 640x480 frame when no picture is set or it cannot be read). GetCameraImage returns that frame only while
// the camera runs and the format was requested with SetFrameFormat. The renderer keeps the video background config
// (mirroring) and gives the current frame as VideoBackgroundTexture; nothing is drawn.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Vuforia
{
    public class CameraDevice
    {
        public enum CameraDirection { CAMERA_DEFAULT, CAMERA_BACK, CAMERA_FRONT }
        public enum CameraDeviceMode { MODE_DEFAULT = -1, MODE_OPTIMIZE_SPEED = -2, MODE_OPTIMIZE_QUALITY = -3 }
        public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO, FOCUS_MODE_INFINITY, FOCUS_MODE_MACRO }

        public static CameraDevice Instance { get; } = new CameraDevice();

        private bool m_inited;
        private CameraDirection m_direction;
        private CameraDeviceMode m_mode = CameraDeviceMode.MODE_DEFAULT;
        private FocusMode m_focus;
        private bool m_torch;
        private readonly HashSet<Image.PIXEL_FORMAT> m_formats = new HashSet<Image.PIXEL_FORMAT>();
        private bool m_started;
        /// <summary>Running, and Vuforia is still up (its behaviour may be gone after EngineHost.Reset).</summary>
        internal bool IsStarted { get => m_started && VuforiaManager.Instance.Initialized; private set => m_started = value; }

        internal void Reset()
        {
            m_inited = IsStarted = m_torch = false;
            m_mode = CameraDeviceMode.MODE_DEFAULT;
            m_focus = FocusMode.FOCUS_MODE_NORMAL;
            m_formats.Clear();
        }

        public bool Init(CameraDirection direction)
        {
            if (m_inited) return false;
            m_inited = true;
            m_direction = direction;
            return true;
        }

        public bool Deinit()
        {
            if (!m_inited) return false;
            Stop();
            m_inited = false;
            return true;
        }

        public bool Start()
        {
            if (!m_inited) return false;
            if (m_started) return true;
            IsStarted = true;
            TrackerManager.Instance.GetStateManager().UpdateStatuses();
            return true;
        }

        public bool Stop()
        {
            if (!m_started) return false;
            IsStarted = m_torch = false;
            return true;
        }

        public CameraDirection GetCameraDirection() => m_direction;

        public bool SelectVideoMode(CameraDeviceMode mode)
        {
            if (!m_inited) return false;
            m_mode = mode;
            return true;
        }

        public bool GetSelectedVideoMode(out CameraDeviceMode mode)
        {
            mode = m_mode;
            return m_inited;
        }

        public bool SetFocusMode(FocusMode mode)
        {
            if (!m_inited) return false;
            m_focus = mode;
            return true;
        }

        /// <summary>The front camera has no torch.</summary>
        public bool SetFlashTorchMode(bool on)
        {
            if (!IsStarted || m_direction == CameraDirection.CAMERA_FRONT) return false;
            m_torch = on;
            return true;
        }

        public bool SetFrameFormat(Image.PIXEL_FORMAT format, bool enabled)
        {
            if (format != Image.PIXEL_FORMAT.RGB888) return false;
            if (enabled) m_formats.Add(format); else m_formats.Remove(format);
            return true;
        }

        public Image GetCameraImage(Image.PIXEL_FORMAT format)
        {
            if (!IsStarted || !m_formats.Contains(format)) return null;
            return Image.Current();
        }
    }

    public class Image
    {
        public enum PIXEL_FORMAT { UNKNOWN_FORMAT, RGB888 }

        private readonly Color32[] m_colors;   // texture order: bottom row first, as Texture2D.GetPixels32 gives

        private Image(int width, int height, Color32[] colors)
        {
            Width = width; Height = height; m_colors = colors;
            Pixels = new byte[width * height * 3];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var c = colors[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 3;
                    Pixels[i] = c.r; Pixels[i + 1] = c.g; Pixels[i + 2] = c.b;
                }
        }

        public int Width { get; }
        public int Height { get; }
        public PIXEL_FORMAT PixelFormat => PIXEL_FORMAT.RGB888;
        /// <summary>RGB888, top row first.</summary>
        public byte[] Pixels { get; }
        public bool IsValid() => Width > 0 && Height > 0 && Pixels != null;

        public void CopyToTexture(Texture2D texture)
        {
            if (texture.width != Width || texture.height != Height) texture.Resize(Width, Height);
            texture.SetPixels32((Color32[])m_colors.Clone());
        }

        private static string s_path;
        private static System.DateTime s_stamp;
        private static Image s_image;

        /// <summary>The frame the camera sees now (decoded again only when the presented file changes).</summary>
        internal static Image Current()
        {
            string path = EngineHost.CameraImagePath;
            var stamp = path != null && File.Exists(path) ? File.GetLastWriteTimeUtc(path) : default;
            if (s_image != null && path == s_path && stamp == s_stamp) return s_image;
            s_path = path; s_stamp = stamp;
            s_image = null;
            if (path != null)
            {
                var tex = new Texture2D(2, 2);
                if (File.Exists(path) && tex.LoadImage(File.ReadAllBytes(path)))
                    s_image = new Image(tex.width, tex.height, tex.GetPixels32());
                else
                    Debug.LogWarning("Vuforia stand-in: cannot read camera picture '" + path + "', the camera sees grey");
            }
            if (s_image == null)
            {
                var grey = new Color32[640 * 480];
                for (int i = 0; i < grey.Length; i++) grey[i] = new Color32(128, 128, 128, 255);
                s_image = new Image(640, 480, grey);
            }
            return s_image;
        }
    }

    public class VuforiaRenderer
    {
        public enum VideoBackgroundReflection { DEFAULT, ON, OFF }
        public struct Vec2I { public int x, y; public Vec2I(int x, int y) { this.x = x; this.y = y; } }
        public struct VideoBGCfgData { public VideoBackgroundReflection reflection; }
        public struct VideoTextureInfo { public Vec2I textureSize, imageSize; }

        public static VuforiaRenderer Instance { get; } = new VuforiaRenderer();

        private VideoBGCfgData m_config;
        private Texture2D m_texture, m_ownTexture;

        internal void Reset(VideoBackgroundReflection reflection)
        {
            m_config = new VideoBGCfgData { reflection = reflection };
            m_texture = null;
        }

        public VideoBGCfgData GetVideoBackgroundConfig() => m_config;

        public void SetVideoBackgroundConfig(VideoBGCfgData config)
        {
            m_config = config;
            VuforiaManager.Instance.Owner?.NotifyVideoBgChanged();
        }

        public bool IsVideoBackgroundInfoAvailable() => VuforiaManager.Instance.Initialized && CameraDevice.Instance.IsStarted;

        public VideoTextureInfo GetVideoTextureInfo()
        {
            var img = Image.Current();
            return new VideoTextureInfo { imageSize = new Vec2I(img.Width, img.Height), textureSize = new Vec2I(Pow2(img.Width), Pow2(img.Height)) };
        }

        /// <summary>Null (or a negative id) gives the video back to the renderer's own texture.</summary>
        public bool SetVideoBackgroundTexture(Texture2D texture, int nativeTextureID)
        {
            m_texture = nativeTextureID < 0 ? null : texture;
            return true;
        }

        /// <summary>The texture the video goes into, holding the current frame while the camera runs.</summary>
        public Texture2D VideoBackgroundTexture
        {
            get
            {
                var tex = m_texture != null ? m_texture : (m_ownTexture != null ? m_ownTexture : (m_ownTexture = new Texture2D(2, 2)));
                if (CameraDevice.Instance.IsStarted) Image.Current().CopyToTexture(tex);
                return tex;
            }
        }

        private static int Pow2(int v) { int p = 1; while (p < v) p <<= 1; return p; }
    }
}
