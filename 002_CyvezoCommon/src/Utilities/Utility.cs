/*
 * Screen capture and layer masks.
 */
using System.Collections;
using UnityEngine;

namespace Cyvezo.Common.Utilities
{
    public static class Utility
    {
        /// <summary>
        /// Reads the whole screen into a new texture at the end of the current frame and hands it
        /// to the callback.
        /// </summary>
        public static void CreateScreenshot(AsyncCallback<Texture2D> callback)
        {
            MainThread.Instance.StartCoroutine(CaptureScreen(callback));
        }

        private static IEnumerator CaptureScreen(AsyncCallback<Texture2D> callback)
        {
            yield return new WaitForEndOfFrame();
            var result = new AsyncCallResult<Texture2D>();
            try
            {
                var tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
                tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
                tex.Apply();
                result.Data = tex;
                result.Success = true;
            }
            catch (System.Exception ex)
            {
                result.Error = ex.Message;
            }
            callback(result);
        }
    }

    public static class LayerMaskHelper
    {
        public static LayerMask OnlyIncluding(params int[] layers)
        {
            int mask = 0;
            foreach (int layer in layers) mask |= 1 << layer;
            return mask;
        }
    }
}
