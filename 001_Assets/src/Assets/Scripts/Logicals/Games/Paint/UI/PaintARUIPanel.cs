/*
 * Runs the main in-AR screen of the paint game. onAwake finds the buttons and help nodes by name,
 * wires their click handlers and logs any that are missing. OnInit shows the reset button disabled
 * and sets the story button. While the panel is enabled, separation-mode events turn reset on or
 * off, and the ResReady paint state refreshes the story button. Button actions go to the current
 * PaintGame's AR object: flip the camera, reset separation mode, take a screenshot, play the story
 * voice, or leave behind a loading screen.
 */
using System.Collections;
using Assets.Scripts.Defines;
using Assets.Scripts.UI;
using Cyvezo.ARFramework;
using Cyvezo.ARFramework.Paint;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;
using EventDispatcher = Cyvezo.Common.EventDispatcher;

namespace Assets.Scripts.Logicals.Games.Paint.UI
{
    /// <summary>
    /// 涂涂乐AR界面
    /// </summary>
    class PaintARUIPanel : UIPanelMonoAbstract
    {
        /// <summary>
        /// These are node names looked up under this panel by GetNode.
        /// </summary>
        private class Names
        {
            public const string BACK_BUTTON = "back_btn";
            public const string HELP_BUTTON = "help_btn";
            public const string CAMERA_BUTTON = "camera_btn";
            public const string RESET_BUTTON = "reset_btn";
            public const string TAKE_PIC_BUTTON = "take_pic_btn";
            public const string HELP_CONTAINER = "help_container";
            public const string LOCK_TEXTURE = "lock_texture";
            public const string TELL_STORY = "tell_story_btn";
        }

        Transform _cameraButton;
        Transform _resetButtonTrans;
        UIButton _resetBtn;
        Transform _tHelpContainer;
        Transform _tLockTexture;
        Transform _tellStoryButton;

        protected override void onAwake()
        {
            base.onAwake();

            var backBtnTrans = GetNode(Names.BACK_BUTTON);
            if (backBtnTrans == null)
            {
                CyvezoDebug.LogError("PaintARUI can't find back button");
            }
            else
            {
                AddClickHandler(backBtnTrans.gameObject, OnClickBackButton);
            }

            var helpBtnTrans = GetNode(Names.HELP_BUTTON);
            if (helpBtnTrans == null)
            {
                CyvezoDebug.LogError("PaintARUI can't find help button");
            }
            else
            {
                AddClickHandler(helpBtnTrans.gameObject, OnClickHelpButton);
            }

            _cameraButton = GetNode(Names.CAMERA_BUTTON);
            if (_cameraButton == null)
            {
                CyvezoDebug.LogError("PaintARUI can't find camera button");
            }
            else
            {
                AddClickHandler(_cameraButton.gameObject, OnClickCameraButton);
            }

            _resetButtonTrans = GetNode(Names.RESET_BUTTON);
            if (_resetButtonTrans == null)
            {
                CyvezoDebug.LogError("PaintARUI can't find reset button");
            }
            else
            {
                // The UIButton is kept so that separation-mode events can toggle its isEnabled.
                _resetBtn = _resetButtonTrans.GetComponent<UIButton>();
                if (_resetBtn == null)
                {
                    LogError("重置按钮没有UIButton组件");
                }
                AddClickHandler(_resetButtonTrans.gameObject, OnClickResetButton);
            }

            var takePicBtnTrans = GetNode(Names.TAKE_PIC_BUTTON);
            if (takePicBtnTrans == null)
            {
                CyvezoDebug.LogError("PaintARUI can't find take pic button");
            }
            else
            {
                AddClickHandler(takePicBtnTrans.gameObject, OnClickTackPicButton);
            }

            _tHelpContainer = GetNode(Names.HELP_CONTAINER);
            if (_tHelpContainer == null)
            {

                CyvezoDebug.LogError("PaintScanningUI can't find HELP_CONTAINER compont");
            }
            else
            {
                // The help view starts hidden. Only the help button opens it, and the lock texture
                // closes it.
                OnEnableHelpView(false);
            }

            _tLockTexture = GetNode(Names.LOCK_TEXTURE);
            if (_tLockTexture == null)
            {

                CyvezoDebug.LogError("PaintScanningUI can't find Lock_Texture compont");
            }
            else
            {
                AddClickHandler(_tLockTexture.gameObject, OnClickCloseHelpButton);
            }

            _tellStoryButton = GetNode(Names.TELL_STORY);
            if (_tellStoryButton == null)
            {
                CyvezoDebug.LogError("PaintScanningUI can't find TELL_STORY compont");
            }
            else
            {
                AddClickHandler(_tellStoryButton.gameObject, OnClickTellStoryButton);
            }
        }

        /// <summary>
        /// Reset starts visible but disabled. It becomes clickable only when
        /// OnSeperationModeCallback reports status true.
        /// </summary>
        protected override void OnInit()
        {
            base.OnInit();
            _resetButtonTrans.gameObject.SetActive(true);
            _resetBtn.isEnabled = false;

            Refresh();
        }

        /// <summary>
        /// The camera flip button stays only when the parameter is the string "auth". A null,
        /// non-string or other value hides it: pushing with "auth" keeps the button, and pushing
        /// with no parameter hides it.
        /// </summary>
        protected override void OnInitWithParam(object param)
        {
            base.OnInitWithParam(param);
            var pageType = param as string;
            if (pageType == null || pageType != "auth")
            {
                _cameraButton.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// Listeners are added on enable and removed on disable and on destroy, so events are
        /// handled only while the panel is active.
        /// </summary>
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

        /// <summary>
        /// This reads the result object of the current PaintGame's AR target. The story button
        /// shows only when that object has a FenlelixResultLogic whose story voice node was found.
        /// Objects without the component or the node hide it.
        /// </summary>
        void Refresh()
        {
            //检查是否开启讲故事按钮
            bool parseStory = false;
            var fenlelixLogic = GameUtils.GetCurrentGame<PaintGame>().AR.Current.ResultObject.GetComponent<FenlelixResultLogic>();
            if (fenlelixLogic != null)
                parseStory = fenlelixLogic.HasStory;
            _tellStoryButton.gameObject.SetActive(parseStory);
        }

        #region 与数据层的通信 Methond
        protected void Subscribe()
        {
            // Event names and generic argument types must match exactly what the sender
            // dispatches, or the handlers never run.
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract, bool>("EVENT_SEPERATION_MODE", OnSeperationModeCallback);
            EventDispatcher.AddEventListener<PaintState>("EVT_PAINT_STATE_CHANGE", OnPaintStateChange);
        }

        protected void UnSubscribe()
        {
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract, bool>("EVENT_SEPERATION_MODE", OnSeperationModeCallback);
            EventDispatcher.RemoveEventListener<PaintState>("EVT_PAINT_STATE_CHANGE", OnPaintStateChange);
        }

        protected void OnClickBackButton(GameObject go)
        {
            CyvezoDebug.Log("PaintARUI OnClickBackButton");
            StartCoroutine(WaitBack());
        }

        /// <summary>
        /// Shows the loading screen, waits one second, navigates to the paint UI panel and then
        /// stops AR.
        /// </summary>
        IEnumerator WaitBack()
        {
            Singleton<LoadingScreenModule>.Instance.ShowLoading();
            yield return new WaitForSeconds(1F);
            Singleton<NGUIManager>.Instance.Navigate<PaintUIPanel>("Prefabs/UI/Paint/PaintUI");
            GameUtils.GetCurrentGame<PaintGame>().StopAR();
        }

        protected void OnClickHelpButton(GameObject go)
        {
            CyvezoDebug.Log("PaintARUI OnClickHelpButton");
            OnEnableHelpView(true);
        }

        protected void OnClickCloseHelpButton(GameObject go)
        {
            CyvezoDebug.Log("PaintARUI OnClickCloseHelpButton");
            OnEnableHelpView(false);
        }

        protected void OnClickCameraButton(GameObject go)
        {
            Log("PaintARUI OnClickCameraButton");
            // ToggleCameraDirection reports failure through its return value, and a failure here
            // is only logged.
            bool bret = GameUtils.GetCurrentGame<PaintGame>().AR.ToggleCameraDirection();
            if (!bret)
                LogError("摄像机翻转失败");
        }

        /// <summary>
        /// Resets separation mode on the AR object, then pops the top panel off the NGUI stack.
        /// </summary>
        protected void OnClickResetButton(GameObject go)
        {
            CyvezoDebug.Log("PaintARUI OnClickResetButton");
            GameUtils.GetCurrentGame<PaintGame>().AR.ResetSeperationMode();
            Singleton<NGUIManager>.Instance.Pop();
        }

        /// <summary>
        /// The panel is hidden and separation touch control is paused before the capture starts.
        /// WaitPhotoCreateCallback undoes both only when the capture fails.
        /// </summary>
        protected void OnClickTackPicButton(GameObject go)
        {
            CyvezoDebug.Log("PaintARUI OnClickTackPicButton");

            Show(false);
            GameUtils.GetCurrentGame<PaintGame>().AR.PauseSeperationControl(true);
            Cyvezo.Common.Utilities.Utility.CreateScreenshot(WaitPhotoCreateCallback);
        }

        /// <summary>
        /// Does nothing when the current result object has no FenlelixResultLogic. Otherwise
        /// PlayStoryVoice plays the stored clip.
        /// </summary>
        protected void OnClickTellStoryButton(GameObject go)
        {
            Log("OnClickTellStoryButton");
            var fenlelixLogic = GameUtils.GetCurrentGame<PaintGame>().AR.Current.ResultObject.GetComponent<FenlelixResultLogic>();
            if (fenlelixLogic == null)
                return;

            fenlelixLogic.PlayStoryVoice();
        }

        /// <summary>
        /// The event's status directly enables or disables reset, and the target argument is
        /// ignored.
        /// </summary>
        protected void OnSeperationModeCallback(TrackableEventHandlerAbstract target, bool status)
        {
            _resetBtn.isEnabled = status;
        }

        /// <summary>
        /// Only ResReady is handled. It reruns Refresh so that the story button matches the result
        /// object that is now ready.
        /// </summary>
        protected void OnPaintStateChange(PaintState status)
        {
            switch (status)
            {
                case PaintState.ResReady:
                    {
                        Refresh();
                    }
                    break;
            }
        }

        protected void OnEnableHelpView(bool enable)
        {
            _tHelpContainer.gameObject.SetActive(enable);
        }

        /// <summary>
        /// On failure the panel is shown again and separation control resumes, which restores the
        /// state from before the capture. On success the AR camera stops, and the completion panel
        /// is pushed with the captured texture. This panel stays hidden and control stays paused.
        /// </summary>
        void WaitPhotoCreateCallback(AsyncCallResult<Texture2D> result)
        {
            if (!result.Success)
            {
                Show(true);
                GameUtils.GetCurrentGame<PaintGame>().AR.PauseSeperationControl(false);
                LogError(string.Format("拍照失败:{0}", result.Error));
            }
            else
            {
                Singleton<ARManager>.Instance.Sdk.StopCamera();
                Singleton<NGUIManager>.Instance.Push<PaintTakePicCompletelyUIPanel>("Prefabs/UI/Paint/PaintTakePicCompletelyUI", result.Data);
            }
        }
        #endregion
    }
}
