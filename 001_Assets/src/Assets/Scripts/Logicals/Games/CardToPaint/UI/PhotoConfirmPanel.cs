/*
 * Captures and handles a photo of the AR view. Each time the panel is enabled, it waits one frame,
 * plays a white-flash alpha tween, zeroes the culling masks of the UI-layer cameras and requests a
 * screenshot. The screenshot callback restores those masks, shows the image and stops the AR
 * camera. Exit, and the end of a save, destroy the texture, pop the panel, restart the camera and
 * resume the separation control that ARResultPanel paused. Sharing is allowed only on mobile, and
 * a successful share goes on to save to the gallery. The m_sharing flag blocks a direct save while
 * a share is pending.
 */
using Assets.Scripts.Defines;
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Sys;
using Common.Assets;
using Cyvezo.Common.Utilities;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using Cyvezo.Mobile;
using Cyvezo.NGUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.UI;

namespace Assets.Scripts.Logicals.Games.CardToPaint.UI
{
    internal class PhotoConfirmPanel : UIPanelMonoAbstract
    {
        private class Names 
        {
            public const string exitBtn = "exit_btn";
            public const string shareBtn = "share_btn";
            public const string saveBtn = "save_btn";
            public const string pic = "pic_texture";
        }
        /// <summary>
        /// Original culling masks of the UI cameras that HideUILayer blanked. ShowUILayer must
        /// follow each hide, or the UI stays invisible.
        /// </summary>
        private Dictionary<UICamera, int> m_savedCamCullingMaskDic = new Dictionary<UICamera, int>();

        /// <summary>
        /// Must carry a TweenAlpha, which TakePicEffect configures on each capture.
        /// </summary>
        [SerializeField]
        private GameObject m_photoFlash;

        [SerializeField]
        private AnimationCurve m_flashCurve;

        [SerializeField]
        private float m_flashDuration = 1f;

        private TweenAlpha m_tween_flash;

        /// <summary>
        /// The screenshot owned by this panel; it is destroyed on exit or after a save finishes.
        /// </summary>
        private Texture2D m_createdPhoto;

        /// <summary>
        /// Set when the share menu opens and cleared in ShareCallback; while it is set, the save
        /// button is refused.
        /// </summary>
        private bool m_sharing;

        private UITexture m_picTexture;

        protected override void onAwake()
        {
            base.onAwake();

            Transform exitBtn = GetNode(Names.exitBtn);
            if (exitBtn != null)
            {
                AddClickHandler(exitBtn.gameObject, OnClickExitButton);
            }

            Transform shareBtn = GetNode(Names.shareBtn);
            if (shareBtn != null)
            {
                AddClickHandler(shareBtn.gameObject, OnClickShareButton);
            }
            
            Transform saveBtn = GetNode(Names.saveBtn);
            if (saveBtn != null)
            {
                AddClickHandler(saveBtn.gameObject, OnClickSaveButton);
            }

            m_picTexture = this.GetNode<UITexture>(Names.pic);
            if (m_picTexture != null)
            {
                // The picture stays hidden until a screenshot arrives.
                m_picTexture.gameObject.SetActive(false);
            }

        }

        protected override void onEnable()
        {
            base.onEnable();
            // The capture sequence runs again every time the panel is enabled.
            StartCoroutine(Do());
        }

        IEnumerator Do()
        {
            // Yielding a plain value resumes on the next frame, so the flash and capture start one
            // frame after enabling.
            yield return 1;
            TakePicEffect();
            //先隐藏UI层，捕捉当前屏幕/拍照
            HideUILayer();
            //获取当前截屏
            Utility.CreateScreenshot(WaitPhotoCreateCallback);
        }

        private void HideUILayer()
        {
            // Clearing first avoids Dictionary.Add throwing on a camera kept from an earlier
            // capture.
            m_savedCamCullingMaskDic.Clear();
            foreach (var cam in UICamera.list)
            {
                int layer = cam.gameObject.layer;
                if (layer == LayerManager.UI_2DLayer || layer == LayerManager.UI_3DLayer)
                {
                    m_savedCamCullingMaskDic.Add(cam, cam.cachedCamera.cullingMask);
                    // A culling mask of 0 renders nothing, so the screenshot contains the scene
                    // without any 2D or 3D UI.
                    cam.cachedCamera.cullingMask = 0;
                }
            }
        }

        private void ShowUILayer()
        {
            foreach (var cam in m_savedCamCullingMaskDic)
            {
                cam.Key.cachedCamera.cullingMask = cam.Value;
            }
            m_savedCamCullingMaskDic.Clear();
        }

        private void WaitPhotoCreateCallback(AsyncCallResult<Texture2D> result)
        {
            // The UI is restored before the result is checked, so it comes back even when capture
            // fails.
            ShowUILayer();

            if (!result.Success)
            {
                // On failure the panel is hidden, not popped, and separation control is resumed,
                // because no photo exists to confirm.
                this.Show(false);
                GameUtils.GetCurrentGame<IARGame>().AR.PauseSeperationControl(false);
                LogError(string.Format("拍照失败:{0}", result.Error));
                return;
            }

            m_createdPhoto = result.Data;
            m_picTexture.mainTexture = m_createdPhoto;
            m_picTexture.gameObject.SetActive(true);
            // The AR camera stays stopped while the photo is shown; exit and save restart it.
            Singleton<ARManager>.Instance.Sdk.StopCamera();

        }

        private void TakePicEffect()
        {
            m_tween_flash = m_photoFlash.GetComponent<TweenAlpha>();

            // The tween is reset to 0 and restarted, so each capture fades 0→1 over
            // m_flashDuration (1 second by default), shaped by m_flashCurve.
            m_tween_flash.enabled = false;
            m_tween_flash.value = 0f;
            m_tween_flash.from = 0f;
            m_tween_flash.to = 1f;
            m_tween_flash.animationCurve = m_flashCurve;
            m_tween_flash.duration = m_flashDuration;
            m_tween_flash.ResetToBeginning();
            m_tween_flash.PlayForward();
        }

        private void OnClickExitButton(GameObject go)
        {
            Log("OnClickExitButton");
            if (m_createdPhoto != null)
            {
                GameObject.Destroy(m_createdPhoto);
                m_createdPhoto = null;
            }
            NGUIManager.Instance.Pop();
            Singleton<ARManager>.Instance.Sdk.StartCamera();
            GameUtils.GetCurrentGame<IARGame>().AR.PauseSeperationControl(false);
        }

        private void OnClickShareButton(GameObject go)
        {
            Log("OnClickShareButton");

            // On a non-mobile platform the method logs and returns before setting m_sharing, so
            // saving stays available.
            if (!Application.isMobilePlatform)
            {
                LogError("当前不是移动平台，无法进行分享");
                return;
            }

            m_sharing = true;

            var picContent = new Assets.Scripts.Sys.Sns.SharePicContent();
            picContent.title = "豌豆星球";
            Singleton<SocialManager>.Instance.OpenShareMenu_Pic
            (
                //指定默认分享的平台入口
                new Assets.Scripts.Sys.Sns.SocialPlatform[]
                { 
                    Assets.Scripts.Sys.Sns.SocialPlatform.WeChatSession,
                    Assets.Scripts.Sys.Sns.SocialPlatform.WeChatTimeline
                },
                //待分享的图片对象
                m_createdPhoto,
                //分享内容
                picContent,
                //分享结果的回调
                ShareCallback
            );
        }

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
            var loadingPic = Singleton<LoadingPicModule>.Instance;
            loadingPic.SetText("保存相册中...");
            loadingPic.Show(true);
            // Waits for the loading overlay's fade so it is fully shown before the save starts.
            yield return new WaitForSeconds(loadingPic.FadeLength);
            Singleton<MobileDevice>.Instance.SaveTextureToGallery
            (
                m_createdPhoto,
                SavePhotoCallback,
                "Screenshot"
            );
        }

        private void SavePhotoCallback(bool success)
        {
            string msg = string.Empty;
            if (success)
            {
                msg = "保存相册成功！";
            }
            else
            {
                msg = "保存相册失败！";
            }
            Singleton<LoadingPicModule>.Instance.Show(false);
            Singleton<AlertModule>.Instance.Show(msg, 2f);
            // A save, whether it succeeds or fails, closes the panel, restarts the camera and, as
            // exit does, resumes separation control.
            if (m_createdPhoto != null)
            {
                GameObject.Destroy(m_createdPhoto);
                m_createdPhoto = null;
            }
            NGUIManager.Instance.Pop();
            Singleton<ARManager>.Instance.Sdk.StartCamera();
            GameUtils.GetCurrentGame<IARGame>().AR.PauseSeperationControl(false);
        }


        

        private void ShareCallback(bool success, string errorMsg, Assets.Scripts.Sys.Sns.SocialPlatform platform)
        {
            m_sharing = false;

            var result = "";
            if (success)
            {
                result = "分享成功！";
            }
            else
            {
                result = "分享失败：" + errorMsg;
                // Keeps alerts short. The prefix is 5 characters, so the error "timeout" gives 12
                // characters, which are cut to the prefix plus "timeo" and then "...".
                if (result.Length > 10)
                {
                    result = result.Substring(0, 10) + "...";
                }
            }
            Singleton<AlertModule>.Instance.Show(result, 2f);

            if (success)
            {
                // A successful share also saves the photo, and the save's callback then closes the
                // panel. A failed share leaves the panel open for another try.
                StartCoroutine(SaveTextureToGalleryCoroutine());
            }
        }

    }
}
