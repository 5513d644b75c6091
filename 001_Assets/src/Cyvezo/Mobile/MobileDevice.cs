/*
 * Wraps device services. AndroidHelper reaches the Unity player activity through JNI for UI-thread
 * work, the package name and the storage path, and reads the back key. MobileDevice, a singleton,
 * saves a texture to the gallery through the AndroidCamera plugin and reports the outcome to
 * callers. Pending callbacks wait in a first-in-first-out queue and are matched one by one to the
 * plugin's save-completed events.
 */
using Cyvezo.Common;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Cyvezo.Mobile
{
    public static class AndroidHelper
    {
        /// <summary>
        /// 获取主线程Activity
        /// </summary>
        private static AndroidJavaObject s_unityActivity = null;
        /// <summary>
        /// The activity is looked up once and cached, so later calls return the same object without
        /// another JNI query.
        /// </summary>
        public static AndroidJavaObject GetUnityActivity()
        {
            if (s_unityActivity == null)
            {
                s_unityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            }
            return s_unityActivity;
        }

        public static void Run(Action action)
        {
            var activity = GetUnityActivity();
            // The action is wrapped in a Java Runnable and passed to the activity's runOnUiThread,
            // so it executes on the Android UI thread.
            activity.Call("runOnUiThread", new AndroidJavaRunnable(action.Invoke));
        }

        private static string GetExternalStorageDir()
        {
            AndroidJavaClass cls = new AndroidJavaClass("android.os.Environment");
            AndroidJavaObject dir = cls.CallStatic<AndroidJavaObject>("getExternalStorageDirectory");
            string path = dir.Call<string>("getAbsolutePath");
            return path;
        }

        public static string GetPackageName()
        {
            return GetUnityActivity().Call<string>("getPackageName");
        }

        public static string Test()
        {
            // Returns <root>/Android/data/<package>/files/ with a trailing slash, where <root> is
            // the external storage directory.
            return GetExternalStorageDir() + "/Android/data/" + GetPackageName() + "/files/";
        }

        /// <summary>
        /// True only during the frame in which Escape goes down; Unity reports the Android back
        /// button as Escape.
        /// </summary>
        public static bool ReturnBtnClicked
        {
            get
            {
                // 当用户点击返回按钮时触发
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    return true;
                }
                return false;
            }
        }
    }
    public class MobileDevice : Singleton<MobileDevice>
    {
        public delegate void ResultCallback(bool success);

        public MobileDevice() { }

        protected override void OnInit()
        {
            base.OnInit();
        }

        protected override void OnInit(object param)
        {
            base.OnInit(param);
        }

        protected override void OnUnInit()
        {
            base.OnUnInit();
            // Drops the stored callback so it cannot be invoked after uninit.
            mSaveToGalleryCallback = null;
        }

        protected override void OnDestroyInstance()
        {
            base.OnDestroyInstance();
        }

        /// <summary>
        /// Holds only the most recent callback; the iOS save handler reads it, whereas the Android
        /// path uses the queue below.
        /// </summary>
        private ResultCallback mSaveToGalleryCallback;
        private readonly Queue<ResultCallback> mPendingGalleryCallbacks = new Queue<ResultCallback>();
        /// <summary>
        /// 将纹理存储到相册中
        /// </summary>
        public void SaveTextureToGallery(Texture2D texture, ResultCallback callback, string name = "Screenshot")
        {
            // A null texture reports failure at once and queues nothing.
            if (texture == null)
            {
                UnityEngine.Debug.LogErrorFormat("保存到相册错误，提供的texture参数=null");
                if (callback != null) callback(false);
                return;
            }
            // Callbacks are queued so each save's result reaches its own caller, in order.
            mSaveToGalleryCallback = callback;
            mPendingGalleryCallbacks.Enqueue(callback);
            AndroidCamera ac = AndroidCamera.instance;
            // One subscription serves all pending saves; the handler removes it when none remain.
            if (mPendingGalleryCallbacks.Count == 1) ac.OnImageSaved += onImageSaved_Android;
            ac.SaveImageToGallery(texture, name);
        }

        private void onImageSaved_Android(GallerySaveResult result)
        {
            // Each completion takes the oldest callback. Example: saves A then B are queued; the
            // first completion goes to A and keeps the subscription, the second goes to B and
            // unsubscribes. A completion with nothing queued is only logged.
            ResultCallback pending = mPendingGalleryCallbacks.Count > 0 ? mPendingGalleryCallbacks.Dequeue() : null;
            if (mPendingGalleryCallbacks.Count == 0) AndroidCamera.instance.OnImageSaved -= onImageSaved_Android;
            if (result.IsFailed)
            {
                CyvezoDebug.LogError("图片保存到相册失败");
            }
            else
            {
                CyvezoDebug.Log("图片保存到相册成功,path=" + result.imagePath);
            }
            if (pending != null) pending(result.IsSucceeded);
        }

        private void onImageSaved_IOS(ISN_Result result)
        {
            // Unsubscribes on the first result, so one subscription serves one save.
            IOSCamera.Instance.OnImageSaved -= onImageSaved_IOS;
            if (result.IsFailed)
            {
                CyvezoDebug.LogError("图片保存到相册失败");
            }
            else
            {
                CyvezoDebug.Log("图片保存到相册成功");
            }
            if (mSaveToGalleryCallback != null) mSaveToGalleryCallback(result.IsSucceeded);
        }

        private void PlatformNotImplementError(string functionDescription)
        {
            // Logs the current platform together with the missing feature's description.
            UnityEngine.Debug.LogError(string.Format("平台[{0}]下未实现<{1}>功能", Application.platform, functionDescription));
        }
    }
}
