// Stand-in for the WeChat share SDK (the SDK and the WeChat app are not available here): SharePicture "shares" a
// picture to a WeChat scene by writing it (PNG, Texture2D.EncodeToPNG) and its title to
// <Application.persistentDataPath>/Shared/<scene>/share_<n>.png and .txt (n = the next free number), logs one line and
// answers success; with no picture it answers failure.
using System;
using System.IO;
using UnityEngine;

namespace WeChat
{
    public static class WeChatShare
    {
        public enum Scene { Session, Timeline, Favorite }

        public static void SharePicture(Scene scene, Texture2D picture, string title, Action<bool, string> callback)
        {
            if (picture == null)
            {
                Debug.Log("WeChat stand-in: nothing shared to " + scene + ": no picture");
                callback(false, "no picture");
                return;
            }
            string dir = Path.Combine(Application.persistentDataPath, "Shared", scene.ToString());
            Directory.CreateDirectory(dir);
            int n = Directory.GetFiles(dir, "*.png").Length + 1;
            string path = Path.Combine(dir, "share_" + n + ".png");
            File.WriteAllBytes(path, picture.EncodeToPNG());
            File.WriteAllText(Path.ChangeExtension(path, ".txt"), title ?? string.Empty);
            Debug.Log("WeChat stand-in: shared picture '" + title + "' to " + scene + ": " + path);
            callback(true, string.Empty);
        }
    }
}
