/*
 * Base panel for the screen shown once a scanned target's resources are ready. On awake it wires
 * optional back, help, help-mask, reset, camera-reverse and take-photo buttons by node name, and
 * it starts with help hidden and reset disabled. While enabled it listens for
 * EVENT_SEPERATION_MODE and enables the reset button according to the event's flag. Subclasses
 * extend Subscribe, UnSubscribe and Refresh. The UIRes passed to OnInitWithParam supplies the
 * photo confirm panel path used by the take-photo button.
 */
using Assets.Scripts.Logicals.ARplay;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.UI
{
  public class ScanResultUI : UIPanelMonoAbstract
  {
    private UIButton m_resetBtn;
    private GameObject m_helpContainer;

    /// <summary>
    /// Follows the current AR game down to its current trackable. It returns null if the game, its
    /// AR object or the current trackable is missing, so callers must handle null.
    /// </summary>
    protected TrackableResultObject ResultObject
    {
      get
      {
        var game = GameUtils.GetCurrentGame<IARGame>();
        if (game == null || game.AR == null || game.AR.Current == null)
        {
          return null;
        }
        return game.AR.Current.ResultObject;
      }
    }

    #region 界面操作

    protected override void onAwake()
    {
      base.onAwake();
      var backBtn = GetNode(Names.backBtn);
      if (backBtn != null)
        AddClickHandler(backBtn.gameObject, OnBackBtnClick);

      var helpBtn = GetNode(Names.helpBtn);
      if (helpBtn != null)
        AddClickHandler(helpBtn.gameObject, OnClickHelpButton);

      var helpMask = GetNode(Names.helpMask);
      if (helpMask != null)
        AddClickHandler(helpMask.gameObject, OnClickCloseHelpButton);

      var trHelpContainer = GetNode(Names.helpContainer);
      if (trHelpContainer != null)
      {
        m_helpContainer = trHelpContainer.gameObject;
        // Help starts hidden, and only when the container exists, because EnableHelpView uses it
        // without a check.
        EnableHelpView(false);
      }

      m_resetBtn = GetNode<UIButton>(Names.resetBtn);
      if (m_resetBtn != null)
      {
        AddClickHandler(m_resetBtn.gameObject, OnClickResetButton);
        // Reset stays disabled until a separation mode event reports true.
        m_resetBtn.isEnabled = false;
      }

      var camReverseBtn = GetNode(Names.cameraReverseBtn);
      if (camReverseBtn != null)
        AddClickHandler(camReverseBtn.gameObject, OnClickCameraReverseButton);

      var takePicBtn = GetNode(Names.takePicBtn);
      if (takePicBtn != null)
        AddClickHandler(takePicBtn.gameObject, OnClickTakePicButton);
    }

    protected override void onEnable()
    {
      base.onEnable();
      Subscribe();
      // Refresh runs after Subscribe on every enable, so subclasses can bring the panel up to date
      // each time it is shown.
      Refresh();
    }

    protected override void onDisable()
    {
      base.onDisable();
      UnSubscribe();
    }

    #endregion

    protected override void OnInit()
    {
      base.OnInit();
      // Initialisation shows the reset button but leaves it disabled, matching onAwake.
      m_resetBtn.gameObject.SetActive(true);
      m_resetBtn.isEnabled = false;
    }

    /// <summary>
    /// Set only from OnInitWithParam; OnClickTakePicButton reads photoConfirm from it.
    /// </summary>
    UIRes _resPath;
    protected override void OnInitWithParam(object param)
    {
      base.OnInitWithParam(param);

      var resPath = param as UIRes;
      // A parameter that is not a UIRes is logged and leaves _resPath as it was.
      if (resPath == null)
      {
        LogError("必须提供UIResPath的参数作为初始化");
        return;
      }
      _resPath = resPath;
    }

    protected virtual void Refresh()
    {

    }


    #region 操作回调

    private void OnBackBtnClick(GameObject go)
    {
      Log("OnClickBackButton");
      Singleton<NGUIManager>.Instance.Pop();
      GameUtils.ExitGame();
    }

    private void OnClickHelpButton(GameObject go)
    {
      Log("OnClickHelpButton");
      EnableHelpView(true);
    }

    private void OnClickCloseHelpButton(GameObject go)
    {
      Log("OnClickCloseHelpButton");
      EnableHelpView(false);
    }

    private void OnClickResetButton(GameObject go)
    {
      Log("OnClickResetButton");
      // Resets separation mode on the current AR game, then closes this panel.
      GameUtils.GetCurrentGame<IARGame>().AR.ResetSeperationMode();
      Singleton<NGUIManager>.Instance.Pop();
    }

    /// <summary>
    /// 点击相机翻转按钮
    /// </summary>
    /// <param name="go"></param>
    private void OnClickCameraReverseButton(GameObject go)
    {
      Log("OnClickCameraReverseButton");

      // ToggleCameraDirection reports failure by returning false, which is only logged.
      if (!GameUtils.GetCurrentGame<IARGame>().AR.ToggleCameraDirection())
        LogError("摄像机翻转失败");
    }

    /// <summary>
    /// 点击拍照按钮
    /// </summary>
    /// <param name="go"></param>
    private void OnClickTakePicButton(GameObject go)
    {
      Log("OnClickTakePicButton");

      // Separation control is paused before the photo panel opens. PhotoConfirmPanel resumes it on
      // exit, after saving, or when the capture fails.
      GameUtils.GetCurrentGame<IARGame>().AR.PauseSeperationControl(true);
      Singleton<NGUIManager>.Instance.Push<PhotoConfirmPanel>(_resPath.photoConfirm);
    }

    private void EnableHelpView(bool enable)
    {
      m_helpContainer.SetActive(enable);
    }

    #endregion

    #region EventCallbacks

    /// <summary>
    /// 注册事件回调
    /// </summary>
    protected virtual void Subscribe()
    {
      EventDispatcher.AddEventListener<TrackableEventHandlerAbstract, bool>("EVENT_SEPERATION_MODE", OnSeperationModeCallback);
    }

    /// <summary>
    /// 取消事件回调
    /// </summary>
    protected virtual void UnSubscribe()
    {
      EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract, bool>("EVENT_SEPERATION_MODE", OnSeperationModeCallback);
    }

    protected virtual void OnSeperationModeCallback(TrackableEventHandlerAbstract target, bool status)
    {
      // The event flag drives the reset button directly: true enables it and false disables it.
      // The target argument is not examined.
      m_resetBtn.isEnabled = status;
    }

    #endregion

    #region 名称

    private class Names
    {
      public const string backBtn = "_backBtn";

      public const string cameraReverseBtn = "_camReverseBtn";

      public const string resetBtn = "_resetBtn";

      public const string takePicBtn = "_takePicBtn";

      public const string helpBtn = "_helpBtn";

      public const string helpContainer = "_helpContainer";

      public const string helpMask = "_helpMask";
    }
    #endregion
  }

}
