// Stand-in for the native ZXing.Unity3d.ZXingPlugin scanner bridge (the Android scanner is not available here):
// Scan() "scans" the picture the camera sees (UnityEngine.EngineHost.CameraImagePath): it decodes the image with
// StbImageSharp and looks for a barcode with ZXing.Net's BarcodeReaderGeneric, then on a later frame reports the text
// to OnResult, or calls OnCanceled when there is no picture or nothing could be decoded. The instance lives on a
// DontDestroyOnLoad GameObject (made again after it was destroyed, as by the engine's reset); its listeners belong to
// the plug-in, which lives as long as the process, so they outlast that object. Clear() removes both.
using System;
using System.IO;
using StbImageSharp;
using UnityEngine;

namespace ZXing.Unity3d
{
    public class ZXingPlugin : MonoBehaviour
    {
        public delegate void OnResultHandler(string result);
        private static OnResultHandler s_onResult;
        private static Action s_onCanceled;
        public event OnResultHandler OnResult { add { s_onResult += value; } remove { s_onResult -= value; } }
        public event Action OnCanceled { add { s_onCanceled += value; } remove { s_onCanceled -= value; } }

        private static ZXingPlugin s_instance;
        private bool m_pending;
        private int m_scanFrame;
        private string m_text;

        public static ZXingPlugin Instance
        {
            get
            {
                if (s_instance == null)
                {
                    var go = new GameObject("ZXingPlugin");
                    DontDestroyOnLoad(go);
                    s_instance = go.AddComponent<ZXingPlugin>();
                }
                return s_instance;
            }
        }

        public static void Clear()
        {
            if (s_instance != null) Destroy(s_instance.gameObject);
            s_instance = null;
            s_onResult = null;
            s_onCanceled = null;
        }

        public void Scan()
        {
            m_text = Decode(EngineHost.CameraImagePath);
            Debug.Log("ZXing stand-in: scan " + (m_text != null ? "found '" + m_text + "'" : "found nothing (canceled)"));
            m_pending = true;
            m_scanFrame = Time.frameCount;
        }

        private void Update()
        {
            if (!m_pending || Time.frameCount <= m_scanFrame) return;
            m_pending = false;
            if (m_text != null) s_onResult?.Invoke(m_text); else s_onCanceled?.Invoke();
        }

        private static string Decode(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            try
            {
                var img = ImageResult.FromMemory(File.ReadAllBytes(path), ColorComponents.RedGreenBlue);
                var reader = new BarcodeReaderGeneric();
                reader.Options.TryHarder = true;
                return reader.Decode(new RGBLuminanceSource(img.Data, img.Width, img.Height, RGBLuminanceSource.BitmapFormat.RGB24))?.Text;
            }
            catch (Exception e)
            {
                Debug.LogWarning("ZXing stand-in: cannot read '" + path + "': " + e.Message);
                return null;
            }
        }
    }
}
