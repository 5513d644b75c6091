/*
 * Serves as the on-screen controls shown while a scanned sticker is displayed. onAwake looks up
 * optional nodes and attaches click handlers. OnInitWithParam takes a StickerScanInfo, keeps its
 * handler and screen name, and ResetButton picks the visible buttons by sticker type. Event-bus
 * listeners are added in onEnable and removed in onDisable, so they react only while the panel is
 * enabled. Recording is delegated to RecordingUIPanel, whose save and cancel come back as
 * EVENT_RECORD_ACCOMPLISHED and EVENT_RECORD_CANCEL. Deleting goes through a confirm panel. A
 * different tracked target sends the UI back to the scan panel.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Logicals.Games.Paint.UI;
using Assets.Scripts.Logicals.Games.Sticker.ResultObjects;
using Cyvezo;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using Cyvezo.Common.Utilities;
using Cyvezo.NGUI;
using UnityEngine;
using static Assets.Scripts.Common.EventBus.EventKeys;

namespace Assets.Scripts.Logicals.Games.Sticker.UI
{
    internal class StickerScanResultUIPanel : UIPanelMonoAbstract
    {
        private enum ScanResult
        {
            NORMAL,
            SUCCESS,
            FAILURE,
            NONE
        }

        private class Names
        {
            public const string BACK_BUTTON = "back_btn";
            public const string HELP_BUTTON = "help_btn";
            public const string CAMERA_BUTTON = "camera_btn";
            public const string RESET_BUTTON = "reset_btn";
            public const string TAKE_PIC_BUTTON = "take_pic_btn";
            public const string HELP_CONTAINER = "help_container";
            public const string LOCK_TEXTURE = "lock_texturee";
            public const string SPEAK_EN_BTN = "speak_en_btn";
            public const string SPEAK_CN_BTN = "speak_cn_btn";
            public const string RECORD_BTN = "record_btn";
            public const string RECORD_DEL_BTN = "record_over_btn";
            public const string SPEAK_BTN = "speak_btn";

            public const string PIC = "pic_texture";
        }

        private Transform _cameraButton;
        private UIButton _resetButton;
        private Transform _tHelpContainer;
        private Transform _tLockTexture;
        private UITexture _picTexture;
        private UIButton _recordButton;
        private Transform _recordDelButton;
        private UIButton _speakButton;

        private GameObject _speakCnBtn;
        private GameObject _speakEnBtn;

        /// <summary>
        /// Handler the panel was opened for. Button handlers cast its ResultObject to the habit or
        /// cognition result type, and OnTrackingFound compares incoming handlers with it by
        /// reference.
        /// </summary>
        private StickerTEH _current;

        private bool _bRecord;

        /// <summary>
        /// Forwarded to RecordingUIPanel as "msg".
        /// </summary>
        string _screenName;

        /// <summary>
        /// Public, so Unity serializes it and a prefab can override the alert text.
        /// </summary>
        public string DelSuccessfully = "删除成功";

        /// <summary>
        /// Every lookup here is null-checked, so a prefab may omit nodes. The help container and
        /// picture start hidden, and the record and delete buttons stay hidden until ResetButton
        /// decides.
        /// </summary>
        protected override void onAwake()
        {
            base.onAwake();

            var backBtn = GetNode(Names.BACK_BUTTON);
            if (backBtn != null)
            {
                AddClickHandler(backBtn.gameObject, OnClickBackButton);
            }

            //帮助btn
            var btnHelp = GetNode(Names.HELP_BUTTON);
            if (btnHelp != null)
            {
                AddClickHandler(btnHelp.gameObject, OnHelpBtnClick);
            }

            //camera
            _cameraButton = GetNode(Names.CAMERA_BUTTON);
            if (_cameraButton != null)
            {
                AddClickHandler(_cameraButton.gameObject, OnClickCameraButton);
            }

            _resetButton = GetNode<UIButton>(Names.RESET_BUTTON);
            if (_resetButton != null)
            {
                AddClickHandler(_resetButton.gameObject, OnClickResetButton);
            }

            var takePicBtn = GetNode(Names.TAKE_PIC_BUTTON);
            if (takePicBtn != null)
            {
                AddClickHandler(takePicBtn.gameObject, OnClickTackPicButton);
            }


            var speakEn = GetNode(Names.SPEAK_EN_BTN);
            if (speakEn != null)
            {
                _speakEnBtn = speakEn.gameObject;
                AddClickHandler(_speakEnBtn, OnSpeakEnClick);
            }

            var speakCn = GetNode(Names.SPEAK_CN_BTN);
            if (speakCn != null)
            {
                _speakCnBtn = speakCn.gameObject;
                AddClickHandler(_speakCnBtn, OnSpeakCnClick);
            }

            //heper text
            _tHelpContainer = GetNode(Names.HELP_CONTAINER);
            if (_tHelpContainer != null)
            {
                SetHelpBtnEnable(false);
            }

            //lock texture
            _tLockTexture = GetNode(Names.LOCK_TEXTURE);
            if (_tLockTexture != null)
            {
                AddClickHandler(_tLockTexture.gameObject, OnClickCloseHelpButton);
            }

            //pic
            _picTexture = GetNode<UITexture>(Names.PIC);
            if (_picTexture != null)
            {
                _picTexture.gameObject.SetActive(false);
            }
            _recordButton = GetNode<UIButton>(Names.RECORD_BTN);
            if (_recordButton != null)
            {
                // Showing false only hides record; the delete button is hidden by its own block
                // below.
                SetRecordBtnActive(false);
                AddClickHandler(_recordButton.gameObject, OnRecordClick);
            }


            _recordDelButton = GetNode(Names.RECORD_DEL_BTN);
            if (_recordDelButton != null)
            {
                SetDelRecordBtnActive(false);
                AddClickHandler(_recordDelButton.gameObject, OnRecordDelClick);
            }

            _speakButton = GetNode<UIButton>(Names.SPEAK_BTN);
            if (_speakButton != null)
            {
                AddClickHandler(_speakButton.gameObject, OnSpeakClick);
            }
        }

        protected override void OnInit()
        {
            base.OnInit();

            // The reset button stays disabled until OnSeperationModeCallback enables it.
            _resetButton.isEnabled = false;
        }

        protected override void OnInitWithParam(object param)
        {
            base.OnInitWithParam(param);

            
            // The param has to be a StickerScanInfo, since ResetData reads its fields directly.
            var info = param as StickerScanInfo;
            ResetData(info);
        }

        protected override void onEnable()
        {
            base.onEnable();

            Subscribe();
        }

        protected override void onDisable()
        {
            // Removes listeners before the base disable, mirroring Subscribe.
            UnSubscribe();

            base.onDisable();
        }

        protected override void onDestroy()
        {
            base.onDestroy();
        }


        #region private methods

        void SetDelRecordBtnActive(bool bret)
        {
            _recordDelButton.gameObject.SetActive(bret);
        }

        /// <summary>
        /// Showing the record button also hides delete. A caller that wants both visible must
        /// enable delete afterwards.
        /// </summary>
        void SetRecordBtnActive(bool bret)
        {
            _recordButton.gameObject.SetActive(bret);

            if (bret)
            {
                _recordDelButton.gameObject.SetActive(false);
            }
        }

        void SetHelpBtnEnable(bool enable)
        {
            _tHelpContainer.gameObject.SetActive(enable);
        }

        void SetSpeakBtnActive(bool bret)
        {
            _speakButton.gameObject.SetActive(bret);
        }

        /// <summary>
        /// Only BEHAVIOR and COGNITION change the buttons; any other type leaves them as they are.
        /// </summary>
        void ResetData(StickerScanInfo info)
        {
            _current = info.current;

            _screenName = info.screenName;

            if (info.type == StickerType.BEHAVIOR)
            {
                ResetButton(StickerType.BEHAVIOR, info.trackableName);

                Log("是一个行为习惯");
            }
            else if (info.type == StickerType.COGNITION)
            {
                Log("是一个认知类");

                ResetButton(StickerType.COGNITION, info.trackableName);
            }


        }

        /// <summary>
        /// Keys and handler types here must match those in UnSubscribe exactly, or the listeners
        /// would not be removed.
        /// </summary>
        protected void Subscribe()
        {
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract, bool>("EVENT_SEPERATION_MODE", OnSeperationModeCallback);
            EventDispatcher.AddEventListener<AudioClip>(EVENT_RECORD_ACCOMPLISHED, OnRecordSuccessCallback);
            EventDispatcher.AddEventListener("EVENT_RECORD_CANCEL", OnRecordCancelCallback);
            EventDispatcher.AddEventListener("EVENT_WAITUSERVOICE_SHOW", OnShow_WaitUserVoicePanel);
            EventDispatcher.AddEventListener("EVENT_WAITUSERVOICE_HIDE", OnHide_WaitUserVoicePanel);
            EventDispatcher.AddEventListener<Action<bool>>("EVENT_LISTEN_RECORDED_VOICE_AGAIN_SHOW", OnShow_ListenAgainPanel);

            EventDispatcher.AddEventListener<Cyvezo.ARFramework.TrackableEventHandlerAbstract>("EVT_TRACKING_FOUND", OnTrackingFound);
        }

        protected void UnSubscribe()
        {
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract, bool>("EVENT_SEPERATION_MODE", OnSeperationModeCallback);

            EventDispatcher.RemoveEventListener<AudioClip>(EVENT_RECORD_ACCOMPLISHED, OnRecordSuccessCallback);
            EventDispatcher.RemoveEventListener("EVENT_RECORD_CANCEL", OnRecordCancelCallback);
            EventDispatcher.RemoveEventListener("EVENT_WAITUSERVOICE_SHOW", OnShow_WaitUserVoicePanel);
            EventDispatcher.RemoveEventListener("EVENT_WAITUSERVOICE_HIDE", OnHide_WaitUserVoicePanel);
            EventDispatcher.RemoveEventListener<Action<bool>>("EVENT_LISTEN_RECORDED_VOICE_AGAIN_SHOW", OnShow_ListenAgainPanel);

            EventDispatcher.RemoveEventListener<Cyvezo.ARFramework.TrackableEventHandlerAbstract>("EVT_TRACKING_FOUND", OnTrackingFound);
        }

        /// <summary>
        /// For COGNITION, the speak and record buttons show and the language buttons hide. For
        /// BEHAVIOR, all record, delete and speak buttons hide. UNKNOWN changes nothing.
        /// </summary>
        void ResetButton(StickerType type, string trackableName)
        {
            switch (type)
            {
                case StickerType.UNKNOWN:
                    break;
                case StickerType.COGNITION:
                    SetSpeakBtnActive(true);
                    _speakCnBtn.SetActive(false);
                    _speakEnBtn.SetActive(false);

                    // Record is shown before delete because showing record hides delete. With an
                    // existing record, both end up visible; without one, only record does.
                    if (Singleton<StickerRecorder>.Instance.HasRecord(trackableName))
                    {
                        SetRecordBtnActive(true);
                        SetDelRecordBtnActive(true);
                    }
                    else
                    {
                        SetRecordBtnActive(true);
                    }

                    break;
                case StickerType.BEHAVIOR:
                    SetDelRecordBtnActive(false);
                    SetRecordBtnActive(false);

                    SetSpeakBtnActive(false);
                    _speakCnBtn.SetActive(false);
                    _speakEnBtn.SetActive(false);
                    break;
            }

        }

        #endregion

        #region button event
        //右上角按钮，返回主场景
        protected void OnClickBackButton(GameObject go)
        {
            Log("OnClickBackButton");

            Singleton<NGUIManager>.Instance.Pop();


            GameUtils.ExitGame();
        }

        protected void OnHelpBtnClick(GameObject go)
        {
            Log("OnClickHelpButton");

            SetHelpBtnEnable(true);

        }

        protected void OnClickCloseHelpButton(GameObject go)
        {
            Log("OnClickCloseHelpButton");

            SetHelpBtnEnable(false);

        }

        //右上角按钮，切换前后摄像头
        protected void OnClickCameraButton(GameObject go)
        {
            Log("OnClickCameraButton");

            GameUtils.GetCurrentGame<StickerGame>().AR.ToggleCameraDirection();
        }

        /// <summary>
        /// Clears separation mode on the current AR game and pops this panel.
        /// </summary>
        protected void OnClickResetButton(GameObject go)
        {
            Log("OnClickResetButton");

            GameUtils.GetCurrentGame<IARGame>().AR.ResetSeperationMode();

            Singleton<NGUIManager>.Instance.Pop();

        }

        /// <summary>
        /// Hides the panel before capture. It is shown again only if the capture fails.
        /// </summary>
        protected void OnClickTackPicButton(GameObject go)
        {
            Log("OnClickTackPicButton");

            Show(false);
            Utility.CreateScreenshot(WaitPhotoCreateCallback);
        }

        protected void OnSpeakEnClick(GameObject go)
        {
            Log("OnSpeakEnButton");

            // The language buttons assume a habit result object.
            var current = _current.ResultObject as Sticker_HabitResultObj;

            current.PlayEn();
        }

        protected void OnSpeakCnClick(GameObject go)
        {
            Log("OnSpeakCnButton");

            var current = _current.ResultObject as Sticker_HabitResultObj;

            current.PlayCn();
        }

        protected void OnRecordClick(GameObject go)
        {
            Log("OnRecordButton");

            // RecordingUIPanel expects these two keys: "msg" for the screen name and
            // "trackableName" for the storage key.
            var dictionary = new Dictionary<string, string>();
            dictionary.Add("msg", _screenName);

            dictionary.Add("trackableName", _current.TrackableName);

            var panel = Singleton<NGUIManager>.Instance.Push<RecordingUIPanel>("Prefabs/UI/Sticker/RecordingUI", (dictionary));
            // Runs when the recording panel's close button is used: ends the record on the result
            // object and stops the recorder.
            panel.SetCloseCallback(() => {

                var current = _current.ResultObject as Sticker_CognitionResultObj;

                current.EndRecord();

                Singleton<StickerRecorder>.Instance.StopRecord();
            });

            // The result object is told to start recording after the recording panel is pushed.
            var current1 = _current.ResultObject as Sticker_CognitionResultObj;

            current1.StartRecord();
        }

        protected void OnRecordDelClick(GameObject go)
        {
            // Close just pops. The left button plays the stored record, and the right button
            // deletes it.
            var panel = Singleton<NGUIManager>.Instance.Push<RecordConfirmUIPanel>("Prefabs/UI/Sticker/RecordConfirmUI", null);
            panel.SetCloseCallBack((a) =>
            {
                Singleton<NGUIManager>.Instance.Pop();
            });

            panel.SetLeftBtnCallBack((a) =>
            {

                var current = _current.ResultObject as Sticker_CognitionResultObj;

                current.PlayRecord();

                Singleton<NGUIManager>.Instance.Pop();

            });
            panel.SetRightBtnCallBack((a) =>
            {
                // Deleting raises EVENT_DELETED_RECORD with true, removes the stored record for
                // this trackable and pops the confirm panel. It then shows record again, which
                // also hides delete, and ends the record on the result object.
                EventDispatcher.TriggerEvent("EVENT_DELETED_RECORD", true);

                Singleton<StickerRecorder>.Instance.DelRecord(_current.TrackableName);

                Singleton<AlertModule>.Instance.Show(DelSuccessfully, 1.0f);

                Singleton<NGUIManager>.Instance.Pop();

                OnRecordDelCallback();

                var current = _current.ResultObject as Sticker_CognitionResultObj;

                current.EndRecord();
            });
        }

        protected void OnSpeakClick(GameObject go)
        {
            var current = _current.ResultObject as Sticker_CognitionResultObj;

            current.PlayRead();
        }

        #endregion


        #region event callback

        private void OnTrackingFound(TrackableEventHandlerAbstract teh)
        {
            /*
             * 现发我们也是通过AR框架的事件退出当前界面，而不是直接pop,
             * 原因：因为AR框架的UI界面显示内容与对象是追踪对象有关，退出当前界面也是由某些追踪对象所致的，所以这里默认为退出之后，
             * 由AR发起切换行为到扫描界面
            */
            if (teh !=_current)                
            {
                // Only a handler other than _current triggers this; seeing the same target again
                // keeps this panel.
                Singleton<NGUIManager>.Instance.Navigate<StickerScanUIPanel>("Prefabs/UI/Sticker/StickerScanUI", null);
            }
        }
    

        //隔离/展示模式下调用
        protected void OnSeperationModeCallback(TrackableEventHandlerAbstract target, bool status)
        {
            // Separation mode status directly sets whether reset can be pressed.
            _resetButton.isEnabled = status;
        }

        //拍照失败/成功的回调
        void WaitPhotoCreateCallback(AsyncCallResult<Texture2D> result)
        {

            // On failure, the panel reappears and the error is logged. On success, the AR camera
            // stops and the texture goes to the photo panel while this panel stays hidden.
            if (!result.Success)
            {
                Show(true);
                LogError(string.Format("拍照失败:{0}", result.Error));
                return;
            }

            Singleton<ARManager>.Instance.Sdk.StopCamera();

            Singleton<NGUIManager>.Instance.Push<PaintTakePicCompletelyUIPanel>("Prefabs/UI/Paint/PaintTakePicCompletelyUI", result.Data);
        }

        void OnShow_WaitUserVoicePanel()
        {
            Singleton<NGUIManager>.Instance.Push<WaitUserSoundPanel>("Prefabs/UI/Sticker/WaitUserSoundUI", null);
        }

        void OnHide_WaitUserVoicePanel()
        {
            // Pops whatever panel is on top, which is the wait panel only if nothing was pushed
            // after it.
            Singleton<NGUIManager>.Instance.Pop();
        }

        /// <summary>
        /// Raised after RecordingUIPanel saves a clip. The delete button appears, and the record
        /// plays back on the result object.
        /// </summary>
        void OnRecordSuccessCallback(AudioClip clip)
        {
            Log("Save successfully");

            SetDelRecordBtnActive(true);

            var current = _current.ResultObject as Sticker_CognitionResultObj;

            current.PlayRecord();
        }

        /// <summary>
        /// Raised when the listening panel is closed without saving.
        /// </summary>
        void OnRecordCancelCallback()
        {
            var current = _current.ResultObject as Sticker_CognitionResultObj;

            current.EndRecord();
        }

        void OnRecordDelCallback()
        {
            Log("Del success");

            // Showing record also hides the delete button, so the panel returns to the no-record
            // layout.
            SetRecordBtnActive(true);
        }

        /// <summary>
        /// The caller gets true only from the left button. Close and the right button both report
        /// false and end the record: close ends it before popping, the right button after.
        /// </summary>
        void OnShow_ListenAgainPanel(Action<bool> callback)
        {
            var panel = Singleton<NGUIManager>.Instance.Push<ListeningAgainBoxUIPanel>("Prefabs/UI/Sticker/ListeningAgainBoxUI", null);
            panel.SetCloseCallBack((a) =>
            {
                callback(false);

                var current = _current.ResultObject as Sticker_CognitionResultObj;

                current.EndRecord();

                Singleton<NGUIManager>.Instance.Pop();
            });
            panel.SetLeftBtnCallBack((a) =>
            {
                callback(true);

                Singleton<NGUIManager>.Instance.Pop();
            });
            panel.SetRightBtnCallBack((a) =>
            {
                callback(false);

                Singleton<NGUIManager>.Instance.Pop();

                var current = _current.ResultObject as Sticker_CognitionResultObj;

                current.EndRecord();
            });
        }
        #endregion
    }
}
