// Stand-in for the Android Native plug-in's AndroidCamera and GallerySaveResult (no Android gallery here):
// SaveImageToGallery writes the texture as PNG (Texture2D.EncodeToPNG) to
// <Application.persistentDataPath>/Gallery/<name>_<n>.png (n = the next free number) and reports the result to
// OnImageSaved on the next frame. The instance lives on a DontDestroyOnLoad GameObject (made again after it was destroyed).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GallerySaveResult
{
    public GallerySaveResult(bool succeeded, string path) { IsSucceeded = succeeded; imagePath = path; }
    public string imagePath;
    public bool IsSucceeded { get; }
    public bool IsFailed => !IsSucceeded;
}

public class AndroidCamera : MonoBehaviour
{
    public event Action<GallerySaveResult> OnImageSaved;

    private static AndroidCamera s_instance;
    private readonly List<(int frame, GallerySaveResult result)> m_pending = new List<(int, GallerySaveResult)>();

    public static AndroidCamera instance
    {
        get
        {
            if (s_instance == null)
            {
                var go = new GameObject("AndroidCamera");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<AndroidCamera>();
            }
            return s_instance;
        }
    }

    public void SaveImageToGallery(Texture2D image, string name)
    {
        GallerySaveResult result;
        try
        {
            string dir = Path.Combine(Application.persistentDataPath, "Gallery");
            Directory.CreateDirectory(dir);
            string path;
            int n = 1;
            while (File.Exists(path = Path.Combine(dir, name + "_" + n + ".png"))) n++;
            File.WriteAllBytes(path, image.EncodeToPNG());
            result = new GallerySaveResult(true, path);
            Debug.Log("AndroidNative stand-in: image saved to " + path);
        }
        catch (Exception e)
        {
            Debug.LogError("AndroidNative stand-in: saving to the gallery failed: " + e.Message);
            result = new GallerySaveResult(false, null);
        }
        m_pending.Add((Time.frameCount, result));
    }

    private void Update()
    {
        foreach (var p in m_pending.ToArray())
        {
            if (p.frame >= Time.frameCount) continue;
            m_pending.Remove(p);
            OnImageSaved?.Invoke(p.result);
        }
    }
}
