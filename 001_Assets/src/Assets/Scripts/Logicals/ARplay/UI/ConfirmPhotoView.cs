/*
 * Shows a freshly captured photo with a fading-in flash, then lets the user discard it, save it to
 * the device gallery, or share it and then save it. Init must run after onAwake, because it reuses
 * the flash tween that onAwake looks up. From Init on, the view holds the photo texture until
 * either the back button or the save callback destroys it. Both paths then call Finish, which
 * hides the panel and raises OnFinish. m_sharing stays set from a share tap until ShareCallback,
 * and a successful share starts the same save coroutine, so that path also ends in
 * SavePhotoCallback and closes the panel.
 */
using System;
using System.Collections;
using UnityEngine;
using Cyvezo.Common;
using Assets.Scripts.UI;
using Cyvezo.NGUI;
using Cyvezo.Mobile;
using Assets.Scripts.Sys.Sns;
using Assets.Scripts.Sys;

namespace Assets.Scripts.Logicals.ARplay.UI
{
    public class ConfirmPhotoView : UIPanelMonoAbstract
    {

        public GameObject m_root;
        public GameObject m_backBtn;
        public GameObject m_okBtn;

        public GameObject m_shareBtn;
     
        public UITexture m_photoTexture;

        /********闪光*********/
        [SerializeField, Header("闪光相关")]
        GameObject m_photoFlash;
        [SerializeField]
        AnimationCurve m_flashCurve;
        [SerializeField]
        float m_flashDuration = 1f;

        public Transform m_alertRef;

        /// <summary>
        /// Raised after the panel hides, on both the back path and the save path; PhotographUIView
        /// subscribes once per capture and removes its handler when this fires.
        /// </summary>
        public event Action OnFinish;
        Texture2D m_createdPhoto;
        TweenAlpha m_tween_flash;

        /// <summary>
        /// Set by ShareBtnClick and cleared only in ShareCallback; while it is set, OkBtnClick logs
        /// an error and does nothing.
        /// </summary>
        bool m_sharing;

        protected override void onAwake()
        {
            base.onAwake();
            AddClickHandler(m_okBtn, OkBtnClick);
            AddClickHandler(m_backBtn, OnBackClick);

            m_shareBtn.SetActive(true);
            AddClickHandler(m_shareBtn, ShareBtnClick);

            // The flash tween is cached and parked at alpha 0, so the overlay stays invisible
            // until Init plays it.
            m_tween_flash = m_photoFlash.GetComponent<TweenAlpha>();
            m_tween_flash.enabled = false;
            m_tween_flash.value = 0f;
        }

        public void Init(Texture2D photo)
        {
            m_tween_flash.enabled = false;
            m_tween_flash.value = 0f;

            m_tween_flash.from = 0f;
            m_tween_flash.to = 1f;
            m_tween_flash.animationCurve = m_flashCurve;
            m_tween_flash.duration = m_flashDuration;
            // Resetting before PlayForward makes a second Init restart the flash from alpha 0
            // instead of resuming where the last one stopped.
            m_tween_flash.ResetToBeginning();
            m_tween_flash.PlayForward();

            // Keep the texture so save and share can read it; back and the save callback destroy it.
            m_createdPhoto = photo;
            m_photoTexture.mainTexture = photo;
        }

        private void Finish()
        {
            Show(false);
            OnFinish?.Invoke();
        }

        private void OnBackClick(GameObject go)
        {
            // The back path and the save callback destroy the texture before closing the panel.
            if (m_createdPhoto != null)
            {
                Destroy(m_createdPhoto);
                m_createdPhoto = null;
            }
            Finish();
        }

        void OkBtnClick(GameObject go)
        {
            if (m_sharing) { LogError("当前在分享状态，怎么会点击了Ok按钮"); return; }

            Log("点击了保存");
            StartCoroutine(SaveTextureToGalleryCoroutine());
        }

        void ShareBtnClick(GameObject go)
        {
            // Off mobile this returns before m_sharing is set, so the save button stays usable.
            if (!Application.isMobilePlatform)
            {
                LogError("当前不是移动平台，无法进行分享");
                return;
            }

            m_sharing = true;

            var shareContent = new SharePicContent
            {
                title = "豌豆星球",
            };

            Singleton<SocialManager>.Instance.OpenShareMenu_Pic(
                new[] { SocialPlatform.WeChatSession, SocialPlatform.WeChatTimeline },
                m_createdPhoto,
                shareContent,
                ShareCallback);
        }

        /// <summary>
        /// 保存到系统相册协程
        /// </summary>
        /// <returns></returns>
        IEnumerator SaveTextureToGalleryCoroutine()
        {
            var loadingPic = Singleton<LoadingPicModule>.Instance;
            loadingPic.SetText("保存相册中...");
            loadingPic.Show(true);
            // Waits for the loading overlay to finish fading in before the save call starts.
            yield return new WaitForSeconds(loadingPic.FadeLength);
            Singleton<MobileDevice>.Instance.SaveTextureToGallery(m_createdPhoto, SavePhotoCallback, "Screenshot");
        }

        void SavePhotoCallback(bool success)
        {
            string prompt = string.Empty;
            if (success)
            {
                prompt = "保存相册成功！";
            }
            else
            {
                prompt = "保存相册失败！";
            }
            Singleton<LoadingPicModule>.Instance.Show(false);
            Singleton<AlertModule>.Instance.SetPositionRef(m_alertRef);
            Singleton<AlertModule>.Instance.Show(prompt, 2f);
            if (m_createdPhoto != null)
            {
                Destroy(m_createdPhoto);
                m_createdPhoto = null;
            }
            Finish();
        }

        void ShareCallback(bool success, string errorMsg, SocialPlatform platform)
        {
            m_sharing = false;

            string prompt = string.Empty;
            if (success)
            {
                prompt = "分享成功！";
            }
            else
            {
                prompt = "分享失败：" + errorMsg;
                // The fixed prefix is five characters, so only the first five characters of
                // errorMsg survive; a 15-character error gives a 20-character prompt, which is cut
                // to 10 plus an ellipsis.
                if (prompt.Length > 10) { prompt = prompt.Substring(0, 10) + "..."; }
            }

            Singleton<AlertModule>.Instance.SetPositionRef(m_alertRef);
            Singleton<AlertModule>.Instance.Show(prompt, 2f);

            // After a failed share nothing closes the panel, so the user can still retry or save.
            if (success)
            {
                //成功分享保存到相册
                StartCoroutine(SaveTextureToGalleryCoroutine());
            }
        }
    }
}
