/*
 * Runs the AR result screen's UI. On awake it finds its buttons by node name, wires click handlers
 * for those present, hides the help view and remembers an anchor for the voice buttons. Refresh
 * runs on init and whenever the paint state reaches ResReady. If the current result object carries
 * CardToPaint_CardVoiceLogic, Refresh loads a voice-button panel once and shows it; otherwise it
 * hides that panel. The panel's three clicks go to the play methods of whichever card is tracked
 * at click time. Separation-mode events enable the reset button, and the photo button pauses
 * separation control before pushing PhotoConfirmPanel.
 */
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Logicals.Games.Game_Card.UI;
using Cyvezo.ARFramework;
using Cyvezo.ARFramework.Paint;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.CardToPaint.UI
{
    internal class ARResultPanel : UIPanelMonoAbstract
    {
        /// <summary>
        /// Node names looked up in onAwake. A missing button is skipped, so its feature is not
        /// wired, but no error is raised.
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
            public const string voiceBtnAnchor = "_voiceBtnRoot";
            public const string Btn_Capture = "btn_capture";
            public const string BTN_VideoBgReflection = "btn_videoBgReflection";
        }

        private Transform _cameraButton;
        private UIButton _resetBtn;
        private Transform _tHelpContainer;
        private Transform _tLockTexture;

        private VoiceBtnUI m_voiceBtnUI;
        private GameObject m_voiceBtnRoot;
        private UIButton _btn_capture;
        private UIButton _btn_videoBgReflection;
         
        protected override void onAwake()
        {
            base.onAwake();
            _btn_capture = GetNode<UIButton>(Names.Btn_Capture);
            if (_btn_capture != null)
            {
                AddClickHandler(_btn_capture.gameObject, OnCaptureBtnClick); 
            }
            _btn_videoBgReflection = GetNode<UIButton>(Names.BTN_VideoBgReflection);
            if (_btn_videoBgReflection != null)
            {
                AddClickHandler(_btn_videoBgReflection.gameObject, OnVideoBgReflectionBtnClick);
            }
            Transform tmp = GetNode(Names.BACK_BUTTON);
            if (tmp != null)
            {
                AddClickHandler(tmp.gameObject, OnClickBackButton);
            }

            tmp = GetNode(Names.HELP_BUTTON);
            if (tmp != null)
            {
                AddClickHandler(tmp.gameObject, OnClickHelpButton);
            }

            _cameraButton = GetNode(Names.CAMERA_BUTTON);
            if (_cameraButton != null)
            {
                AddClickHandler(_cameraButton.gameObject, OnClickCameraButton);
            }

            _resetBtn = GetNode<UIButton>(Names.RESET_BUTTON);
            if (_resetBtn != null)
            {
                AddClickHandler(_resetBtn.gameObject, OnClickResetButton);
            }

            tmp = GetNode(Names.TAKE_PIC_BUTTON);
            if (tmp != null)
            {
                AddClickHandler(tmp.gameObject, OnClickTakePicButton);
            }

            _tHelpContainer = GetNode(Names.HELP_CONTAINER);
            if (_tHelpContainer != null)
            {
                // The help view starts hidden. It is shown only by the help button and closed by
                // tapping the lock texture.
                OnEnableHelpView(false);
            }

            _tLockTexture = GetNode(Names.LOCK_TEXTURE);
            if (_tLockTexture != null)
            {
                AddClickHandler(_tLockTexture.gameObject, OnClickCloseHelpButton);
            }
            tmp = GetNode(Names.voiceBtnAnchor);
            if (tmp!=null)
            {
               // When this anchor is absent, Refresh parents the voice buttons to the panel's own
               // object instead.
               m_voiceBtnRoot =  tmp.gameObject;
            }

        }

        protected override void OnInit()
        {
            base.OnInit();
            // The reset button is visible but disabled until a separation-mode event with a true
            // status enables it.
            _resetBtn.gameObject.SetActive(true);
            _resetBtn.isEnabled = false;
            // Refreshing here shows the voice buttons for a card whose resources are already
            // ready; later ResReady events refresh again for newly tracked cards.
            Refresh();
        }

        protected override void OnInitWithParam(object param)
        {
            base.OnInitWithParam(param);

            string name = param as string;
            // Only the exact string "auth" keeps the camera-flip button. Any other value,
            // including null or a non-string such as 5 (which "as string" turns into null), hides
            // it.
            if (name == null || name != "auth")
            {
               _cameraButton.gameObject.SetActive(false);
            }
        }

        protected override void onEnable()
        {
            base.onEnable();
            // Subscriptions follow enable and disable; onDestroy also unsubscribes.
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

        void Refresh()
        {
            // Uses the result object of the currently tracked target. When there is none, nothing
            // changes, and an already loaded voice panel keeps its current visibility.
            TrackableResultObject ro = GameUtils.GetCurrentGame<IARGame>().AR.Current.ResultObject;
            if (ro == null)
            {
                return;
            }
            Logicals.Games.CardToPaint.CardToPaint_CardVoiceLogic voiceLogic =  ro.gameObject.GetComponent<Logicals.Games.CardToPaint.CardToPaint_CardVoiceLogic>();
            if (voiceLogic != null)
            {
                // The voice panel is loaded and its click events subscribed only once. Later
                // refreshes reuse it, so a handler is never attached twice.
                if (m_voiceBtnUI == null)
                {
                    m_voiceBtnUI = Singleton<global::Common.Assets.AssetLoader>.Instance.LoadResourceGo<VoiceBtnUI>("UI/Card/VoiceBtnPanel", true, false);
                    if (m_voiceBtnUI == null)
                    {
                        LogError("资源加载失败：VoiceBtnUI，path={0}", "UI/Card/VoiceBtnPanel");
                    }
                    else
                    {
                        m_voiceBtnUI.OnChineseClick += m_voiceBtnUI_OnChineseClick;
                        m_voiceBtnUI.OnEnglishClick += m_voiceBtnUI_OnEnglishClick;
                        m_voiceBtnUI.OnPoetryClick += m_voiceBtnUI_OnPoetryClick;
                    }
                }
                if (m_voiceBtnUI != null)
                {
                    GameObject parent = m_voiceBtnRoot;
                    if (parent == null)
                    {
                        parent = gameObject;
                    }
                    // The panel is reparented on every refresh, so it always sits under the
                    // anchor, or under this panel when there is no anchor.
                    NGUIManager.SetParent(m_voiceBtnUI.gameObject, parent);
                    m_voiceBtnUI.Show(true);
                }
            }
            else if (m_voiceBtnUI != null)
            {
                m_voiceBtnUI.Show(false);
            }
                    
        }

        protected void Subscribe()
        {
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract, bool>("EVENT_SEPERATION_MODE", OnSeperationModeCallback);
            EventDispatcher.AddEventListener<PaintState>("EVT_PAINT_STATE_CHANGE", OnPaintStateChange);
        } 
        protected void UnSubscribe()
        {
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract, bool>("EVENT_SEPERATION_MODE", OnSeperationModeCallback);
            EventDispatcher.RemoveEventListener<PaintState>("EVT_PAINT_STATE_CHANGE", OnPaintStateChange);
        }


        /// <summary>
        /// Looks up the tracked result object at click time rather than at load time. After the
        /// user switches cards, the same buttons drive the new card's audio.
        /// </summary>
        void m_voiceBtnUI_OnPoetryClick() 
             { 
                    GameUtils.GetCurrentGame<IARGame>().AR.Current.ResultObject.gameObject.GetComponent<CardToPaint_CardVoiceLogic>().PlayPoetry();
           }

        void m_voiceBtnUI_OnEnglishClick()
        {
            GameUtils.GetCurrentGame<IARGame>().AR.Current.ResultObject.gameObject.GetComponent<CardToPaint_CardVoiceLogic>().PlayEnglish();
            }

        void m_voiceBtnUI_OnChineseClick()
             {
                 GameUtils.GetCurrentGame<IARGame>().AR.Current.ResultObject.gameObject.GetComponent<CardToPaint_CardVoiceLogic>().PlayChinese();
        }

        protected void OnClickBackButton(GameObject go)
        {
            Log("PaintARUI OnClickBackButton");
            
            // This panel is popped before the game exits.
            NGUIManager.Instance.Pop();
            GameUtils.ExitGame();

        }

        protected void OnClickHelpButton(GameObject go)
        {
            CyvezoDebug.Log("PaintARUI OnClickHelpButton");
            OnEnableHelpView(true);
        }

        protected void OnClickCloseHelpButton(GameObject go)
        {
            Log("PaintARUI OnClickCloseHelpButton");
            OnEnableHelpView(false);
        }

        protected void OnClickCameraButton(GameObject go)
        {
            Log("PaintARUI OnClickCameraButton");
            bool ret = GameUtils.GetCurrentGame<IARGame>().AR.ToggleCameraDirection();
            // ToggleCameraDirection reports failure by returning false; a failure is only logged
            // and the UI stays as it was.
            if (!ret)
            {
                LogError("摄像机翻转失败");
            }
        }

        protected void OnClickResetButton(GameObject go)
        {
            Log("PaintARUI OnClickResetButton");
            // Separation mode is reset first, and then this panel is popped.
            GameUtils.GetCurrentGame<IARGame>().AR.ResetSeperationMode();
            NGUIManager.Instance.Pop();
        } 

        protected void OnClickTakePicButton(GameObject go)
        {
            Log("PaintARUI OnClickTackPicButton"); 
            // Separation control stays paused while the photo is reviewed. PhotoConfirmPanel
            // resumes it on exit, after saving, or when capture fails.
            GameUtils.GetCurrentGame<IARGame>().AR.PauseSeperationControl(true);
            
            NGUIManager.Instance.Push<PhotoConfirmPanel>("Prefabs/UI/CardToPaint/PhotoConfirmPanel", null);
        }

        private void OnCaptureBtnClick(GameObject go)
        {
            CardToPaintTEH teh = GameUtils.GetCurrentGame<IARGame>().AR.Current as CardToPaintTEH;
            teh.ToggleRealtimeCapture();
        }
        private void OnVideoBgReflectionBtnClick(GameObject go)
        {
            Singleton<ARManager>.Instance.Sdk.ToggleVideoBgReflection();
        }
        protected void OnSeperationModeCallback(TrackableEventHandlerAbstract target, bool status)
        {
            // Unlike the voice logic, this handler ignores the target, so the event from any card
            // toggles the reset button.
            _resetBtn.isEnabled = status;
        }

        protected void OnPaintStateChange(PaintState status)
        {
            // Only ResReady acts, by rebuilding the voice buttons for the newly ready card; the
            // other states do nothing here.
            switch (status)
            {
                case PaintState.Found:
                   
                    break;

                case PaintState.Qualified:
                  
                    break;

                case PaintState.ResReady:
                    Refresh();
                    break;

                case PaintState.Lost:
                   
                    break;
            } 
        }

        protected void OnEnableHelpView(bool enable)
        {
            _tHelpContainer.gameObject.SetActive(enable);
        }
    }
}
