/*
 * Supplies a Unity Texture2D that Vuforia draws the camera image into, for subclasses to display.
 * Init registers it with the VuforiaBehaviour for video background events. Each config change then
 * restarts a MainThread coroutine that waits for background info, replaces the texture, registers
 * its native id with VuforiaRenderer, stores the texture info and calls onTextureChanged. Deinit
 * unregisters, stops a pending wait and clears the background texture. Init and Deinit both need
 * QualcommManager.Instance with its VuforiaBehaviour set.
 */
using UnityEngine;
using System.Collections;
using Vuforia;
using Cyvezo.Common;

namespace Cyvezo.ARFramework.Qualcomm
{
    public class VideoBgRenderer : Vuforia.IVideoBackgroundEventHandler, IVideoBgRenderer
    {
        private bool mVideoBgConfigChanged;
        private Texture2D mTexture;
        private Vuforia.VuforiaRenderer.VideoTextureInfo mTextureInfo;
        private IEnumerator mWaitCoroutine;

        #region Video Background

        /// <summary>
        /// IViedoBackgroundEventHandler methods
        /// </summary>
        void Vuforia.IVideoBackgroundEventHandler.OnVideoBackgroundConfigChanged()
        {
            mVideoBgConfigChanged = true;

            // Only the latest config change is handled. An earlier wait still pending is stopped,
            // so it cannot create a second texture.
            if (mWaitCoroutine != null)
            {
                MainThread.Instance.StopCoroutine(mWaitCoroutine);
            }

            MainThread.Instance.StartCoroutine(mWaitCoroutine = WaitVideoBGInfoAvailable());
        }

        public virtual void Init()
        {
            QualcommManager.Instance.VuforiaBehavior.RegisterVideoBgEventHandler(this);
        }

        public virtual void Deinit()
        {
            QualcommManager.Instance.VuforiaBehavior.UnregisterVideoBgEventHandler(this);

            if (mWaitCoroutine != null)
            {
                MainThread.Instance.StopCoroutine(mWaitCoroutine);
                mWaitCoroutine = null;
            }

            VuforiaRenderer.Instance.SetVideoBackgroundTexture(null, -1);
        }

        /// <summary>
        /// Texture format
        /// </summary>
        protected virtual TextureFormat GetTexFormat()
        {
            return TextureFormat.RGB24;
        }

        ///<summary>
        /// 当纹理改变时被调用<b>注意：此函数中必须调用VideoBgRenderer：GetTexture()来获取纹理</b>
        ///</summary>
        protected virtual void onTextureChanged()
        {
        }

        public Texture GetTexture()
        {
            return mTexture;
        }

        /// <summary>
        /// The fraction of the texture the camera image fills. For example, a 640-wide image in a
        /// 1024-wide texture gives 0.625.
        /// </summary>
        private float GetScaleFactorX()
        {
            return (float)mTextureInfo.imageSize.x / (float)mTextureInfo.textureSize.x;
        }

        private float GetScaleFactorY()
        {
            return (float)mTextureInfo.imageSize.y / (float)mTextureInfo.textureSize.y;
        }

        protected bool Mirrored
        {
            get
            {
                VuforiaRenderer.VideoBackgroundReflection reflInfo = QualcommManager.Instance.VuforiaBehavior.VideoBackGroundMirrored;
                return reflInfo == VuforiaRenderer.VideoBackgroundReflection.ON;
            }
        }
        #endregion

        /// <summary>
        /// 新建texture并设置之
        /// </summary>
        private void CreateAndSetVideoTexture()
        {
            // Created at zero size, with the size left to Vuforia once it renders into it through
            // the native id. Bilinear filtering and clamping are set before registration.
            mTexture = new Texture2D(0, 0, this.GetTexFormat(), false);
            mTexture.filterMode = FilterMode.Bilinear;
            mTexture.wrapMode = TextureWrapMode.Clamp;

            if (!VuforiaRenderer.Instance.SetVideoBackgroundTexture(mTexture, mTexture.GetNativeTextureID()))
            {
                Debug.LogError("无法设置VideoBGTexture，其NativeId=" + mTexture.GetNativeTextureID());
            }
            else
            {
                Debug.Log("Successfully setVideoBackgroundTexture,其NativeId=" + mTexture.GetNativeTextureID());
            }
        }

        private IEnumerator WaitVideoBGInfoAvailable()
        {
            VuforiaRenderer arRenderer = VuforiaRenderer.Instance;
            // Polls once per frame until VuforiaRenderer reports the background info as available.
            while (!arRenderer.IsVideoBackgroundInfoAvailable())
            {
                yield return 1;
            }

            // 释放旧的，创建新的texture
            if (mTexture != null)
            {
                // The old texture is destroyed before the new one replaces it, so each config
                // change leaves only one live video texture.
                Object.Destroy(mTexture);
            }
            CreateAndSetVideoTexture();

            mTextureInfo = arRenderer.GetVideoTextureInfo();
            Debug.Log(string.Format("VideoTextureInfo改变,texSize= {0},{1} imageSize= {2},{3}"
                      , mTextureInfo.textureSize.x
                      , mTextureInfo.textureSize.y
                      , mTextureInfo.imageSize.x
                      , mTextureInfo.imageSize.y));
            mVideoBgConfigChanged = false;
            onTextureChanged();
        }
    }
}
