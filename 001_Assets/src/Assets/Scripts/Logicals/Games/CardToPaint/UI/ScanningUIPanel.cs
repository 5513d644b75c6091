/*
 * Runs a scanning screen. On awake it looks up optional child nodes by name and wires click
 * handlers for back, help, help closing, camera flip and video background reflection. It then
 * hides the scan notice, the help view and the preview button, and shows itself. While enabled it
 * listens for paint state changes, and when resources are ready it pushes a result panel onto the
 * NGUI stack. The preview button stays hidden until OnInitWithParam runs with any parameter other
 * than the string "auth", and null counts as such a parameter.
 */
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;
using Cyvezo.ARFramework;
using Cyvezo.ARFramework.Paint;

namespace Assets.Scripts.Logicals.Games.CardToPaint.UI
{
  internal class ScanningUIPanel : UIPanelMonoAbstract
  {
    private UISprite _outerBorder;
    private Transform _tScanResultNotice;
    private Transform _tHelpContainer;
    private Transform _tLockTexture;
    private Transform _previewButton;
    private UIButton _btn_CameraRevert;
    private UIButton _btn_videoBgReflection;

    protected override void onAwake()
    {
      base.onAwake();
      _btn_CameraRevert = GetNode<UIButton>("btn_camera");
      if (_btn_CameraRevert != null) AddClickHandler(_btn_CameraRevert.gameObject, OnCameraRevertBtnClick);
      _btn_videoBgReflection = GetNode<UIButton>("btn_videoBgReflection");
      if (_btn_videoBgReflection != null) AddClickHandler(_btn_videoBgReflection.gameObject, OnVideoBgReflectionBtnClick);
      var backBtn = GetNode(Names.BACK_BUTTON);
      if (backBtn != null)
        AddClickHandler(backBtn.gameObject, OnClickBackButton);
      var helpBtn = GetNode(Names.HELP_BUTTON);
      if (helpBtn != null)
        AddClickHandler(helpBtn.gameObject, OnClickHelpButton);
      _outerBorder = GetNode<UISprite>(Names.OUTER_BORDER);
      _tScanResultNotice = GetNode(Names.SCAN_SUCCESS_NOTICE);
      if (_tScanResultNotice != null)
      {
        _tScanResultNotice.gameObject.SetActive(false);
      }

      _tHelpContainer = GetNode(Names.HELP_CONTAINER);
      if (_tHelpContainer != null)
      {
        // Help starts closed. The call sits inside the null check because OnEnableHelpView uses
        // the container without checking it.
        OnEnableHelpView(false);
      }

      _tLockTexture = GetNode(Names.LOCK_TEXTURE);
      if (_tLockTexture != null)
      {
        // Tapping the lock texture closes the help view.
        AddClickHandler(_tLockTexture.gameObject, OnClickCloseHelpButton);
      }

      _previewButton = GetNode(Names.PREVIEW_BUTTON);
      if (_previewButton != null)
      {
        _previewButton.gameObject.SetActive(false);
      }

      // The panel makes itself visible as soon as its nodes are wired, without waiting for an init
      // call.
      Show(true);
    }

    protected override void OnInitWithParam(object param)
    {
      base.OnInitWithParam(param);

      var text = param as string;
      // Any parameter that is not the string "auth" reveals the preview button and wires its
      // click. That includes null and any non-string object, because the as cast yields null for
      // those.
      if (text == null || text != "auth")
      {
        _previewButton.gameObject.SetActive(true);
        // The preview click handler is attached here rather than in onAwake, so a preview click
        // does nothing until this branch has run.
        var previewBtn = GetNode(Names.PREVIEW_BUTTON);
        if (previewBtn != null)
          AddClickHandler(previewBtn.gameObject, OnClickPreviewButton);
      }
    }

    protected override void onEnable()
    {
      base.onEnable();
      // Listening is tied to enablement, so a disabled panel does not react to paint state
      // changes.
      Subscribe();
    }

    protected override void onDisable()
    {
      UnSubscribe();
      base.onDisable();
    }

    protected override void onDestroy()
    {
      // Destroy removes the paint state listener as well, matching onDisable.
      UnSubscribe();
      base.onDestroy();
    }

    protected void Subscribe()
    {
      EventDispatcher.AddEventListener<PaintState>("EVT_PAINT_STATE_CHANGE", OnPaintStateChange);
    }

    protected void UnSubscribe()
    {
      EventDispatcher.RemoveEventListener<PaintState>("EVT_PAINT_STATE_CHANGE", OnPaintStateChange);
    }

    protected void OnClickBackButton(GameObject go)
    {
      Log("PaintScanningUI OnClickBackButton");
      // Pops this panel off the NGUI stack before leaving the game.
      Singleton<NGUIManager>.Instance.Pop();
      GameUtils.ExitGame();
    }

    protected void OnClickHelpButton(GameObject go)
    {
      Log("PaintScanningUI OnClickHelpButton");
      OnEnableHelpView(true);
    }

    protected void OnClickCloseHelpButton(GameObject go)
    {
      Log("PaintScanningUI OnClickCloseHelpButton");
      OnEnableHelpView(false);
    }

    protected void OnClickPreviewButton(GameObject go)
    {
      // Only logs; a preview click has no other effect.
      Log("PaintScanningUI OnClickPreviewButton");
    }

    private void OnCameraRevertBtnClick(GameObject go)
    {
      ARUtils.ToggleCameraDirection();
    }

    private void OnVideoBgReflectionBtnClick(GameObject go)
    {
      Singleton<ARManager>.Instance.Sdk.ToggleVideoBgReflection();
    }
    
    protected void OnEnableHelpView(bool enable)
    {
      _tHelpContainer.gameObject.SetActive(enable);
    }

    protected void OnPaintStateChange(PaintState state)
    {
      // Only ResReady acts, by pushing the result panel from its prefab path. Found, Qualified,
      // Lost and any other state are ignored.
      switch (state)
      {
        case PaintState.Found:
          break;
        case PaintState.Qualified:
          break;
        case PaintState.ResReady:

          Singleton<NGUIManager>.Instance.Push<ARResultPanel>("Prefabs/UI/CardToPaint/ResultPanel");
          break;
        case PaintState.Lost:
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Child node names passed to GetNode; a node renamed in the prefab needs its constant changed
    /// here.
    /// </summary>
    private class Names
    {
      public const string BACK_BUTTON = "back_btn";
      public const string HELP_BUTTON = "help_btn";
      public const string PREVIEW_BUTTON = "preview_btn";
      public const string OUTER_BORDER = "outer_border";
      public const string SCAN_SUCCESS_NOTICE = "scan_success_notice";
      public const string HELP_CONTAINER = "help_container";
      public const string LOCK_TEXTURE = "lock_texture";
      public const string BTN_CAMERA_REVERT = "btn_camera";
      public const string BTN_VideoBgReflection = "btn_videoBgReflection";
    }
  }
}
