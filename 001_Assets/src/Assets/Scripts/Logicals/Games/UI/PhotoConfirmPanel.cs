/*
 * Shows a photo of the AR scene and lets the user save or share it. Each enable starts a coroutine
 * that, one frame later, plays a flash tween, blanks the UI cameras and requests an asynchronous
 * screenshot. The callback restores the cameras, then either shows the photo and stops the AR
 * camera or, on failure, hides the panel. Exit and the end of a save both destroy the photo
 * texture, pop the panel, restart the camera and resume separation control, which ScanResultUI
 * pauses before pushing this panel. A successful share chains into the same gallery save, and
 * m_sharing blocks a direct save while a share is pending.
 */
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Sys;
using Assets.Scripts.Sys.Sns;
using Assets.Scripts.UI;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using Cyvezo.Common.Utilities;
using Cyvezo.Mobile;
using Cyvezo.NGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Assets.Scripts.Defines;

namespace Assets.Scripts.Logicals.Games.UI
{
  class PhotoConfirmPanel : UIPanelMonoAbstract
  {
    /// <summary>
    /// Seconds the flash tween runs; copied onto the tween at every capture.
    /// </summary>
    [SerializeField]
    private float m_flashDuration = 1f;

    [SerializeField]
    private GameObject m_photoFlash;

    [SerializeField]
    private AnimationCurve m_flashCurve;
    private TweenAlpha m_tween_flash;

    private Texture2D m_createdPhoto;
    /// <summary>
    /// Set when the share menu opens and cleared in ShareCallback; while it is true, save clicks
    /// are rejected.
    /// </summary>
    private bool m_sharing;
    private UITexture m_picTexture;

    /// <summary>
    /// Original culling masks of the UI cameras that HideUILayer blanks, keyed by camera, so
    /// ShowUILayer can restore each one.
    /// </summary>
    private Dictionary<UICamera, int> m_savedCamCullingMaskDic = new Dictionary<UICamera, int>();

    protected override void onAwake()
    {
      base.onAwake();
      var exitBtn = GetNode(Names.exitBtn);
      if (exitBtn != null)
        AddClickHandler(exitBtn.gameObject, OnClickExitButton);

      var shareBtn = GetNode(Names.shareBtn);
      if (shareBtn != null)
        AddClickHandler(shareBtn.gameObject, OnClickShareButton);

      var saveBtn = GetNode(Names.saveBtn);
      if (saveBtn != null)
        AddClickHandler(saveBtn.gameObject, OnClickSaveButton);

      m_picTexture = GetNode<UITexture>(Names.pic);
      if (m_picTexture != null)
        m_picTexture.gameObject.SetActive(false);
    }

    protected override void onEnable()
    {
      base.onEnable();

      this.StartCoroutine(Do());
    }

    private IEnumerator Do()
    {
      // Yielding a plain value makes Unity resume on the next frame, giving the panel one frame
      // before the capture sequence starts.
      yield return 1;

      TakePicEffect();

      // UI cameras are blanked before the screenshot is requested, and WaitPhotoCreateCallback
      // restores them.
      HideUILayer();

      Utility.CreateScreenshot(new AsyncCallback<Texture2D>(WaitPhotoCreateCallback));
    }

    /// <summary>
    /// 隐藏画面上除了BG的所有UI对象
    /// </summary>
    private void HideUILayer()
    {
      // Clearing first drops masks left from an earlier capture; Dictionary.Add would throw if a
      // camera were already a key.
      m_savedCamCullingMaskDic.Clear();
      foreach (var cam in UICamera.list)
      {
        var _layer = cam.gameObject.layer;
        if (_layer == LayerManager.UI_2DLayer || _layer == LayerManager.UI_3DLayer)
        {
          m_savedCamCullingMaskDic.Add(cam, cam.cachedCamera.cullingMask);
          // A culling mask of 0 renders no layers. Only cameras whose own GameObject is on the 2D
          // or 3D UI layer are changed.
          cam.cachedCamera.cullingMask = 0;
        }
      }
    }

    /// <summary>
    /// 恢复显示
    /// </summary>
    private void ShowUILayer()
    {
      foreach (var kvp in m_savedCamCullingMaskDic)
      {
        kvp.Key.cachedCamera.cullingMask = kvp.Value;
      }
      // Emptied after restoring, so a second call changes nothing.
      m_savedCamCullingMaskDic.Clear();
    }

    private void WaitPhotoCreateCallback(AsyncCallResult<Texture2D> result)
    {
      // Masks are restored before the result is checked, so the UI comes back whether or not the
      // capture worked.
      ShowUILayer();

      if (!result.Success)
      {
        // With no photo to save or share, the panel hides itself and hands separation control
        // back.
        Show(false);
        GameUtils.GetCurrentGame<IARGame>().AR.PauseSeperationControl(false);
        LogError(string.Format("拍照失败:{0}", result.Error));
        return;
      }
      m_createdPhoto = result.Data;

      m_picTexture.mainTexture = m_createdPhoto;
      m_picTexture.gameObject.SetActive(true);

      // 停止摄像头
      Singleton<ARManager>.Instance.Sdk.StopCamera();
    }

    private void TakePicEffect()
    {
      // The tween is rebuilt at every capture: disabled, set to alpha 0, pointed from 0 to 1 over
      // m_flashDuration using m_flashCurve, then reset and played. This restarts it from 0 even if
      // an earlier flash had not finished.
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

    #region Click events

    void  OnClickExitButton(GameObject go)
    {
        Log("OnClickExitButton");

        // The photo texture is destroyed here and in SavePhotoCallback, before the panel is popped.
        if (m_createdPhoto != null)
        {
          GameObject.Destroy(m_createdPhoto);
          m_createdPhoto = null;
        }
        Singleton<NGUIManager>.Instance.Pop();

        Singleton<ARManager>.Instance.Sdk.StartCamera();
        GameUtils.GetCurrentGame<IARGame>().AR.PauseSeperationControl(false);
    }

    void OnClickShareButton(GameObject go)
    {
        Log("OnClickShareButton");

        // Sharing is refused off mobile platforms, and m_sharing is left unchanged.
        if (!Application.isMobilePlatform)
        {
          LogError("当前不是移动平台，无法进行分享");
          return;
        }

        // Raised before the menu opens, so a save click during the share is ignored until
        // ShareCallback runs.
        m_sharing = true;

        var content = new SharePicContent();
        content.title= "豌豆星球";

        // Offers the two WeChat targets with the captured texture; ShareCallback receives the
        // outcome.
        Singleton<SocialManager>.Instance.OpenShareMenu_Pic(
          new SocialPlatform[] { SocialPlatform.WeChatSession, SocialPlatform.WeChatTimeline },
          m_createdPhoto, content, ShareCallback);
    }

    void OnClickSaveButton(GameObject go)
    {
        Log("OnClickSaveButton");

        // A save click while a share is pending is logged and ignored; a successful share starts
        // its own save.
        if (m_sharing)
        {
          LogError("当前在分享状态，怎么会点击了Ok按钮");
          return;
        }

        this.StartCoroutine(SaveTextureToGalleryCoroutine());
    }

    IEnumerator SaveTextureToGalleryCoroutine()
    {
        var loadingPic = Singleton<LoadingPicModule>.Instance;
        loadingPic.SetText("保存相册中...");
        loadingPic.Show(true);
        // Waits FadeLength seconds after showing the loading overlay before the save starts.
        yield return new WaitForSeconds(loadingPic.FadeLength);

        // The outcome arrives in SavePhotoCallback, which also closes this panel.
        Singleton<MobileDevice>.Instance.SaveTextureToGallery(m_createdPhoto, SavePhotoCallback, "Screenshot");
    }

    void SavePhotoCallback(bool success)
    {
        var msg = string.Empty;
        if (success)
        {
          msg = "保存相册成功！";
        }
        else
        {
          msg = "保存相册失败！";
        }

        // The loading overlay shown by SaveTextureToGalleryCoroutine is hidden before the
        // two-second result alert appears.
        Singleton<LoadingPicModule>.Instance.Show(false);

        Singleton<AlertModule>.Instance.Show(msg, 2f);
        // Pops this panel, restarts the camera and, as exit does, resumes separation control
        // whether the save worked or not.
        if (m_createdPhoto != null)
        {
          GameObject.Destroy(m_createdPhoto);
          m_createdPhoto = null;
        }
        Singleton<NGUIManager>.Instance.Pop();

        Singleton<ARManager>.Instance.Sdk.StartCamera();
        GameUtils.GetCurrentGame<IARGame>().AR.PauseSeperationControl(false);
    }

    /// <summary>
    /// 分享回调
    /// </summary>
    /// <param name="success"></param>
    /// <param name="platform"></param>
    void ShareCallback(bool success, string errorMsg, SocialPlatform platform)
    {
        // Cleared first, so save clicks work again whatever the share outcome.
        m_sharing = false;

        var msg = string.Empty;
        if (success)
        {
            msg = "分享成功！";
        }
        else
        {
          msg = "分享失败：" + errorMsg;
          // Failure text is cut to its first 10 characters plus "...". The prefix is 5 characters,
          // so a 12-character error gives a 17-character message that is shortened to the prefix
          // and the error's first 5 characters.
          if (msg.Length > 10)
          {
            msg = msg.Substring(0, 10) + "...";
          }
        }

      Singleton<AlertModule>.Instance.Show(msg, 2f);
       
      if (success)
        {
          // Only a successful share goes on to save the photo, and that save then closes the panel
          // through SavePhotoCallback. After a failed share the panel stays open.
          this.StartCoroutine(SaveTextureToGalleryCoroutine());
        }
    }

    #endregion

    #region Property

    private class Names
    {
      public const string exitBtn = "exit_btn";
      public const string shareBtn = "share_btn";
      public const string saveBtn = "save_btn";
      public const string pic = "pic_texture";
    }
    #endregion
  }
}
