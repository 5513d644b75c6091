/*
 * Confirms a freshly taken screenshot. Each time the panel is enabled it waits a frame, plays a
 * flash, blanks the UI cameras and captures the screen, then restores the UI and shows the
 * captured texture. While the photo is shown the AR camera is stopped. Exit, save, or a successful
 * share followed by a save destroys the texture, pops this panel, restarts the camera and releases
 * the separation-control pause set by CardScanResultUI. Sharing sets m_sharing until its callback
 * runs, and saving is refused while that flag is set.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Defines;
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Sys;
using Assets.Scripts.Sys.Sns;
using Assets.Scripts.UI;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using Cyvezo.Common.Utilities;
using Cyvezo.Mobile;
using Cyvezo.NGUI;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Game_Card.UI
{
    /// <summary>
    /// 【照片确认界面】
    /// </summary>
    internal class CardConfirmPhotoUI : UIPanelMonoAbstract
    {
        /// <summary>
        /// Child node names resolved through GetNode in onAwake.
        /// </summary>
        private class Names
        {
            public const string exitBtn = "exit_btn";
            public const string shareBtn = "share_btn";
            public const string saveBtn = "save_btn";
            public const string pic = "pic_texture";
        }

        [SerializeField]
        private GameObject m_photoFlash;

        [SerializeField]
        private float m_flashDuration = 1;

        [SerializeField]
        private AnimationCurve m_flashCurve;

        private TweenAlpha m_tween_flash;
        /// <summary>
        /// Owned by this panel once the screenshot succeeds. It is destroyed explicitly because a
        /// Texture2D is a Unity object that garbage collection alone does not release.
        /// </summary>
        private Texture2D m_createdPhoto;
        private bool m_sharing;
        /// <summary>
        /// Holds each UI camera's original culling mask while it is blanked for the screenshot.
        /// ShowUILayer restores the masks and empties the map.
        /// </summary>
        private Dictionary<UICamera, int> m_savedCamCullingMaskDic = new Dictionary<UICamera, int>();
        private UITexture m_picTexture;

        protected override void onAwake()
        {
            base.onAwake();
            //退出按钮
            Transform exitBtn = GetNode(Names.exitBtn);
            if (exitBtn != null)
            {
                AddClickHandler(exitBtn.gameObject, OnClickExitButton);
            }
            //分享按钮
            Transform shareBtn = GetNode(Names.shareBtn);
            if (shareBtn != null)
            {
                AddClickHandler(shareBtn.gameObject, OnClickShareButton);
            }
            //保存按钮
            Transform saveBtn = GetNode(Names.saveBtn);
            if (saveBtn != null)
            {
                AddClickHandler(saveBtn.gameObject, OnClickSaveButton);
            }
            m_picTexture = this.GetNode<UITexture>(Names.pic);
            if (m_picTexture != null)
            {
                // The picture stays hidden until WaitPhotoCreateCallback has a texture to show.
                m_picTexture.gameObject.SetActive(false);
            }
        }

        protected override void onEnable()
        {
            base.onEnable();
            // Runs on every enable, so each push of this panel makes a new capture.
            StartCoroutine(Do());
        }

        private IEnumerator Do()
        {
            // Yielding a plain value makes Unity wait one frame before the capture begins.
            yield return 1;
            TakePicEffect();
            HideUILayer();
            Utility.CreateScreenshot(WaitPhotoCreateCallback);
        }

        private void TakePicEffect()
        {
            // The tween is set to go from alpha 0 to 1 with the serialized curve and duration,
            // then replayed from the start, so every capture shows the same flash.
            m_tween_flash = m_photoFlash.GetComponent<TweenAlpha>();
            m_tween_flash.enabled = false;
            m_tween_flash.value = 0;
            m_tween_flash.from = 0;
            m_tween_flash.to = 1;
            m_tween_flash.animationCurve = m_flashCurve;
            m_tween_flash.duration = m_flashDuration;
            m_tween_flash.ResetToBeginning();
            m_tween_flash.PlayForward();
        }

        /// <summary>
        /// 点击退出按钮响应
        /// </summary>
        /// <param name="go"></param>
        private void OnClickExitButton(GameObject go)
        {
            Log("OnClickExitButton");
            if (m_createdPhoto != null)
            {
                // Frees the captured texture before the panel is popped.
                Destroy(m_createdPhoto);
                m_createdPhoto = null;
            }
            Singleton<NGUIManager>.Instance.Pop();

            // Restarts the camera stopped when the photo was shown, then resumes the separation
            // control that was paused when this panel opened.
            Singleton<ARManager>.Instance.Sdk.StartCamera();

            GameUtils.GetCurrentGame<IARGame>().AR.PauseSeperationControl(false);
        }

        /// <summary>
        /// 点击分享按钮响应
        /// </summary>
        /// <param name="go"></param>
        private void OnClickShareButton(GameObject go)
        {
            Log("OnClickShareButton");
            // Sharing is attempted only on mobile platforms; elsewhere the click is logged and
            // ignored.
            if (!Application.isMobilePlatform)
            {
                LogError("当前不是移动平台，无法进行分享");
                return;
            }

            // Blocks the save button until ShareCallback clears the flag.
            m_sharing = true;
            var content = new SharePicContent();
            content.title = "豌豆星球";
            Singleton<SocialManager>.Instance.OpenShareMenu_Pic(
                new SocialPlatform[] { SocialPlatform.WeChatSession, SocialPlatform.WeChatTimeline },
                m_createdPhoto, content, ShareCallback);
        }

        /// <summary>
        /// 点击保存按钮响应
        /// </summary>
        /// <param name="go"></param>
        private void OnClickSaveButton(GameObject go)
        {
            Log("OnClickSaveButton");

            if (m_sharing)
            {
                LogError("当前在分享状态，怎么会点击了Ok按钮");
                return;
            }

            StartCoroutine(SaveTextureToGalleryCoroutine());
        }

        private IEnumerator SaveTextureToGalleryCoroutine()
        {
            //保存图片到相册，此时应该出现加载动画
            var loadingPic = Singleton<LoadingPicModule>.Instance;
            loadingPic.SetText("保存相册中...");
            loadingPic.Show(true);
            // Waits for the loading picture's fade so it is fully shown before the save call
            // starts.
            yield return new WaitForSeconds(loadingPic.FadeLength);

            Singleton<MobileDevice>.Instance.SaveTextureToGallery(m_createdPhoto, SavePhotoCallback,
                "Screenshot");
        }

        private void SavePhotoCallback(bool success)
        {
            string s = string.Empty;
            if (success)
            {
                s = "保存相册成功！";
            }
            else
            {
                s = "保存相册失败！";
            }

            //退出加载动画，显示弱提示
            Singleton<LoadingPicModule>.Instance.Show(false);
            Singleton<AlertModule>.Instance.Show(s, 2);
            // Same teardown as the exit button, run whether the save succeeded or failed.
            if (m_createdPhoto != null)
            {
                Destroy(m_createdPhoto);
                m_createdPhoto = null;
            }
            Singleton<NGUIManager>.Instance.Pop();

            Singleton<ARManager>.Instance.Sdk.StartCamera();
            GameUtils.GetCurrentGame<IARGame>().AR.PauseSeperationControl(false);
        }

        private void ShareCallback(bool success, string errorMsg, SocialPlatform platform)
        {
            m_sharing = false;

            string message = string.Empty;
            if (success)
            {
                message = "分享成功！";
            }
            else
            {
                message = "分享失败：" + errorMsg;
                // The prefix is five characters, so only the first five characters of errorMsg
                // remain. For example, an error of "network timeout" gives "分享失败：netwo...".
                if (message.Length > 10)
                {
                    message = message.Substring(0, 10) + "...";
                }
            }

            Singleton<AlertModule>.Instance.Show(message, 2f);

            // A successful share also saves the photo to the gallery, and that save's callback
            // closes the panel.
            if (success)
            {
                StartCoroutine(SaveTextureToGalleryCoroutine());
            }
        }

        /// <summary>
        /// 隐藏所有UI层次
        /// </summary>
        private void HideUILayer()
        {
            //UI所在摄像机剔除标记设置
            m_savedCamCullingMaskDic.Clear();

            for (int i = 0; i < UICamera.list.size; i++)
            {
                UICamera cam = UICamera.list.buffer[i];
                int layer = cam.gameObject.layer;
                // Only cameras on the two UI layers are blanked. A culling mask of 0 makes them
                // render nothing, so the screenshot holds only the scene.
                if (layer == LayerManager.UI_2DLayer || layer == LayerManager.UI_3DLayer)
                {
                    m_savedCamCullingMaskDic.Add(cam, cam.cachedCamera.cullingMask);
                    cam.cachedCamera.cullingMask = 0;
                }
            }
        }

        private void ShowUILayer()
        {
            foreach (var kvp in m_savedCamCullingMaskDic)
            {
                kvp.Key.cachedCamera.cullingMask = kvp.Value;
            }
            m_savedCamCullingMaskDic.Clear();
        }

        private void WaitPhotoCreateCallback(AsyncCallResult<Texture2D> result)
        {
            // The UI cameras are restored first, on both success and failure.
            ShowUILayer();

            // On failure the panel just hides. The camera keeps running, no photo is kept and
            // separation control goes on.
            if (!result.Success)
            {
                this.Show(false);
                GameUtils.GetCurrentGame<IARGame>().AR.PauseSeperationControl(false);
                LogError(string.Format("拍照失败:{0}", result.Error));
            }
            else
            {
                m_createdPhoto = result.Data;
                m_picTexture.mainTexture = m_createdPhoto;
                m_picTexture.gameObject.SetActive(true);
                // Freezes the AR camera while the photo is reviewed; exit or save restarts it.
                Singleton<ARManager>.Instance.Sdk.StopCamera();
            }
        }
    }

}
