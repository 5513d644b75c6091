/*
 * Shows a just-taken photo with a flash effect and lets the user leave, share it or save it to the
 * device gallery. The photo arrives as the init parameter, and its Texture2D form is kept in
 * m_createdPhoto. The share and save paths read that texture, and the exit button and the save
 * callback destroy it. Sharing sets m_sharing, which blocks saving until ShareCallback clears it,
 * and a successful share then starts the same save coroutine. Saving shows a loading overlay,
 * waits for its fade and asks the device to save; SavePhotoCallback then shows the result,
 * releases the photo, closes the panel and restarts the camera.
 */
using UnityEngine;
using System.Collections;
using Cyvezo.NGUI;
using Cyvezo.Common;
using Cyvezo.ARFramework;
using Cyvezo.Mobile;
using Assets.Scripts.UI;
using Assets.Scripts.Sys;
using Assets.Scripts.Sys.Sns;

namespace Assets.Scripts.Logicals.Games.Paint.UI
{
    class PaintTakePicCompletelyUIPanel : UIPanelMonoAbstract
    {
        const string EXIT_BUTTON = "exit_btn";
        const string SHARE_BUTTON = "share_btn";
        const string SAVE_BUTTON = "save_btn";
        const string MSG_TXT = "msg_txt";
        const string PIC = "pic_texture";

        UILabel _msgTxt = null;
        UITexture _picTexture = null;
        /// <summary>
        /// The flash object must carry a TweenAlpha, which TakePicEffect drives from alpha 0 to 1
        /// over m_flashDuration seconds, shaped by m_flashCurve.
        /// </summary>
        [SerializeField, Header("闪光相关")]
        GameObject m_photoFlash;
        [SerializeField]
        AnimationCurve m_flashCurve;
        [SerializeField]
        float m_flashDuration = 1f;
        TweenAlpha m_tween_flash;

        /// <summary>
        /// Owned by this panel once set: it is destroyed on exit or after a save attempt, and it is
        /// null whenever the init parameter was not a Texture2D.
        /// </summary>
        Texture2D m_createdPhoto = null;

        /// <summary>
        /// True from a share request until ShareCallback runs; while it is set, the save button is
        /// ignored.
        /// </summary>
        bool m_sharing = false;

        protected override void onAwake()
        {
            base.onAwake();

            var exitBtn = GetNode(EXIT_BUTTON);
            if (exitBtn == null)
            {
                LogError("PaintTakePicOverUIPanel can't find exit button");
            }
            else
            {
                AddClickHandler(exitBtn.gameObject, OnClickExitButton);
            }

            var shareBtn = GetNode(SHARE_BUTTON);
            if (shareBtn == null)
            {
                LogError("PaintTakePicOverUIPanel can't find share button");
            }
            else
            {
                AddClickHandler(shareBtn.gameObject, OnClickShareButton);
            }

            var saveBtn = GetNode(SAVE_BUTTON);
            if (saveBtn == null)
            {
                LogError("PaintTakePicOverUIPanel can't find save button");
            }
            else
            {
                AddClickHandler(saveBtn.gameObject, OnClickSaveButton);
            }

            _msgTxt = GetNode<UILabel>(MSG_TXT);
            if (_msgTxt == null)
            {
                LogError(string.Format("PaintTakePicOverUIPanel can't find UILabel compont name: {0}", MSG_TXT));
            }

            _picTexture = GetNode<UITexture>(PIC);
            if (_picTexture == null)
            {
                LogError(string.Format("PaintTakePicOverUIPanel can't find UISprite compont name: {0}", PIC));
            }
            else
            {
                // The picture stays hidden until OnInitWithParam supplies a texture.
                _picTexture.gameObject.SetActive(false);
            }
        }

        protected override void OnInitWithParam(object param)
        {
            base.OnInitWithParam(param);

            // The panel is shown and the flash starts before the parameter is checked, so both
            // happen even when no photo is passed.
            _picTexture.gameObject.SetActive(true);

            TakePicEffect();

            Texture photo = param as Texture;
            if (photo == null)
            {
                LogError("PaintTakePicOverUIPanel OnInitWithParam : Texture is null ");
            }
            // A Texture that is not a Texture2D still displays, but m_createdPhoto is then null
            // for sharing and saving.
            m_createdPhoto = param as Texture2D;
            _picTexture.mainTexture = photo;
        }

        protected override void onEnable()
        {
            base.onEnable();

            Subscribe();
        }

        protected override void onDisable()
        {
            UnSubscribe();

            base.onDisable();
        }

        protected override void onDestroy()
        {
            UnSubscribe();

            base.onDestroy();
        }

        protected void Subscribe()
        {
            // Both handlers listen on the same event name, so one EVENT_SHARE_CALLBACK with a bool
            // runs the save-label update and the share log together; the subscription lives only
            // while the panel is enabled.
            EventDispatcher.AddEventListener<bool>("EVENT_SHARE_CALLBACK", OnSavePicCallback);
            EventDispatcher.AddEventListener<bool>("EVENT_SHARE_CALLBACK", OnShareCallback);
        }

        protected void UnSubscribe()
        {
            EventDispatcher.RemoveEventListener<bool>("EVENT_SHARE_CALLBACK", OnSavePicCallback);
            EventDispatcher.RemoveEventListener<bool>("EVENT_SHARE_CALLBACK", OnShareCallback);
        }

        // 点击返回按钮
        protected void OnClickExitButton(GameObject go)
        {
            Log("PaintTakePicOverUIPanel OnClickExitButton");

            // Releases the photo texture before the panel pops. The ?. resumes separation control
            // only when a PaintGame is current.
            if (m_createdPhoto != null)
            {
                Destroy(m_createdPhoto);
                m_createdPhoto = null;
            }

            NGUIManager.Instance.Pop();
            ARManager.Instance.Sdk.StartCamera();
            GameUtils.GetCurrentGame<PaintGame>()?.AR.PauseSeperationControl(false);
        }

        // 点击分享按钮
        protected void OnClickShareButton(GameObject go)
        {
            Log("PaintTakePicOverUIPanel OnClickShareButton");

            if (!Application.isMobilePlatform)
            {
                LogError("当前不是移动平台，无法进行分享");
                return;
            }

            // Set before the share menu opens and cleared only in ShareCallback.
            m_sharing = true;

            SharePicContent content = new SharePicContent();
            content.title = "豌豆星球";

            SocialManager.Instance.OpenShareMenu_Pic(new[] { SocialPlatform.WeChatSession, SocialPlatform.WeChatTimeline},
                m_createdPhoto, 
                content, 
                ShareCallback);
        }

        // 点击保存按钮
        protected void OnClickSaveButton(GameObject go)
        {
            Log("PaintTakePicOverUIPanel OnClickSaveButton");

            // Saving is refused while a share is pending, since a successful share saves the photo
            // itself.
            if (m_sharing == true)
            {
                LogError("当前在分享状态，怎么会点击了Ok按钮");
                return;
            }

            StartCoroutine(SaveTextureToGalleryCoroutine());
        }

        protected void OnSavePicCallback(bool ret)
        {
            Log(string.Format("PaintTakePicOverUIPanel OnSavePicCallback result:{0}", ret));
            if (ret)
            {
                _msgTxt.text = "save successfully";
            }
            else
            {
                _msgTxt.text = "save unsuccessfully";
            }
        }

        protected void OnShareCallback(bool ret)
        {
            Log("PaintTakePicOverUIPanel OnShareCallback");
        }

        void TakePicEffect()
        {
            // Disables the tween while it is reconfigured, then resets it to the beginning, so a
            // repeated call replays the flash from alpha 0.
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

            // Hides the overlay shown by SaveTextureToGalleryCoroutine and shows the result for 2
            // seconds. It then runs the same teardown as the exit button: release the photo, pop
            // the panel, restart the camera.
            Singleton<LoadingPicModule>.Instance.Show(false);

            Singleton<AlertModule>.Instance.Show(msg, 2.0f);
            if (m_createdPhoto != null)
            {
                Destroy(m_createdPhoto);
                m_createdPhoto = null;
            }
            Singleton<NGUIManager>.Instance.Pop();
            ARManager.Instance.Sdk.StartCamera();
            GameUtils.GetCurrentGame<PaintGame>()?.AR.PauseSeperationControl(false);
        }

        private void ShareCallback(bool success, string errorMsg, SocialPlatform platform)
        {
            m_sharing = false;

            string text;
            if(success)
            {
                text = "分享成功！";
            }
            else
            {
                text = "分享失败：" + errorMsg;
                // Failure text is cut to 10 characters plus an ellipsis. The prefix is 5
                // characters, so an error of "network timeout" gives 20 characters, shown as the
                // prefix, then "netwo", then "...".
                if(text.Length > 10)
                {
                    text = text.Substring(0, 10) + "...";
                }
            }
            Singleton<AlertModule>.Instance.Show( text, 2.0f);

            // A successful share also saves the photo, and that save ends with SavePhotoCallback
            // closing the panel.
            if(success)
            {
                StartCoroutine(SaveTextureToGalleryCoroutine());
            }
        }

        #region 截图操作

        IEnumerator SaveTextureToGalleryCoroutine()
        {
            LoadingPicModule loadingPic = Singleton<LoadingPicModule>.Instance;
            loadingPic.SetText("保存相册中...");
            loadingPic.Show(true);
            // Waits the overlay's fade time so it is fully shown before the save call, which
            // reports back through SavePhotoCallback.
            yield return new WaitForSeconds(loadingPic.FadeLength);

            Singleton<MobileDevice>.Instance.SaveTextureToGallery(m_createdPhoto, SavePhotoCallback, "Screenshot");
        }
       

        #endregion

    }
}
