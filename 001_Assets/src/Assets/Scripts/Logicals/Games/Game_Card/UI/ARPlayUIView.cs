/*
 * Drives the card game's AR play screen. It switches between a "lost" panel while scanning and a
 * "found" panel once a target is tracked, and it shows each one-time tutorial help panel the first
 * time that state is reached. Tracking callbacks (OnTrackFound, OnTrackLost and the two
 * resource-stage methods) are called from outside and only toggle the two root objects. Taking a
 * photo hides this view and stops tracking, and closing the photo view undoes both and resets the
 * UI to the scanning state. The tips text and the obtain link are read from the current CardGame's
 * data.
 */
using Assets.Scripts.Defines;
using Assets.Scripts.Logicals.ARplay.UI;
using Assets.Scripts.Sys;
using Assets.Scripts.Sys.Sns;
using Assets.Scripts.Sys.Tutorial;
using Assets.Scripts.UI;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using Common.Assets;
using Cyvezo.Common.Utilities;
using Cyvezo.Mobile;
using Cyvezo.NGUI;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Game_Card.UI
{
    /// <summary>
    /// AR主界面
    /// </summary>
    public class ARPlayUIView : UIPanelMonoAbstract
    {
        //【右下角拍照按钮】
        public GameObject m_takePhotoBtn;
        //【左下角退出按钮】
        public GameObject m_backToMainBtn;
        //【顶部帮助按钮】
        public GameObject m_questionBtn;
        //【右上角摄像头翻转按钮】
        public GameObject m_camReverseBtn;

        //【重置按钮】
        public GameObject m_resetBtnGo;
        //【底板】
        [Header("识别之后的相关")]
        public GameObject m_foundRoot;
        //【底板二】
        [Header("丢失之后的相关")]
        public GameObject m_lostRoot;
        //【提示气泡】
        public GameObject m_tipsGo;
        //【提示气泡UILabel】
        private UILabel m_tipsLabel;

        //帮助界面
        [Header("其他")]
        public GameObject m_helpPanel_Scanning;
        public GameObject m_helpPanel_Scanning_ClickReceiver;
        public GameObject m_helpPanel_Found;
        public GameObject m_helpPanel_Found_ClickReceiver;

        //【加载GetCardTipsUI的容器】
        public GameObject m_cardObtainUI;
        /// <summary>
        /// Component on m_cardObtainUI. It stays null if that container is unset or lacks the
        /// component, and then the obtain tips are skipped.
        /// </summary>
        private GetCardTipsUI m_tipsUI;
        /// <summary>
        /// Raised by the back button. This view only forwards the click and leaves any screen
        /// change to subscribers.
        /// </summary>
        public event System.Action OnBackToMainClick;


        protected override void onAwake()
        {
            base.onAwake();

            if (m_cardObtainUI != null)
            {
                m_tipsUI = m_cardObtainUI.GetComponent<GetCardTipsUI>();

            }
            // The tips UI starts hidden and is shown only when the current game supplies a
            // non-empty obtain link.
            if (m_tipsUI != null)
            {
                m_tipsUI.Show(false);
                if (!string.IsNullOrEmpty(this.Game.Data.obtainUrl))
                {
                    m_tipsUI.Init(this.Game.Data.obtainUrl);
                    m_tipsUI.Show(true);
                }

            }
            AddClickHandler(m_takePhotoBtn, TakePhotoClick);
            AddClickHandler(m_backToMainBtn, BackToMainClick);
            AddClickHandler(m_questionBtn, onHelpBtnClick);
            AddClickHandler(m_helpPanel_Scanning_ClickReceiver, onHelpPanel_Scanning_ClickReceiverClick);
            AddClickHandler(m_helpPanel_Found_ClickReceiver, onHelpPanel_Found_ClickReceiverClick);
            AddClickHandler(m_camReverseBtn, CamReverseClick);

            // Puts the screen in its scanning state at startup, which can also show the scanning
            // tutorial panel.
            ResetUI();
        }
        protected override void onStart()
        {
            base.onStart();
        }

        /// <summary>
        /// Looked up on every access rather than cached, so it follows whichever CardGame is
        /// current at the time.
        /// </summary>
        private CardGame Game
        {
            get
            {
                return GameUtils.GetCurrentGame<CardGame>();
            }
        }



        private void ResetUI()
        {
            this.m_helpPanel_Scanning.SetActive(false);
            this.m_helpPanel_Found.SetActive(false);

            m_foundRoot.SetActive(false);
            m_lostRoot.SetActive(true);
            // The label is fetched only once. After the first call m_tipsLabel is set, so the tips
            // text comes from Game.Data.tips on that call only and later resets leave it as it is.
            if (m_tipsLabel == null)
            {
                //提示文字
                m_tipsLabel = m_tipsGo.GetComponent<UILabel>();
                if (m_tipsLabel != null)
                {
                    m_tipsLabel.text = Game.Data.tips;
                }
            }
            this.CheckToShowHelp_NotFound();
        }

        /// <summary>
        /// Hides the lost panel without showing the found panel, so neither is visible while the
        /// target's resources load. OnTrackFoundAndResReady then shows the found panel.
        /// </summary>
        public void OnTrackFoundAndLoadingRes()
        {
            m_lostRoot.SetActive(false);
        }

        public void OnTrackFoundAndResReady()
        {
            m_foundRoot.SetActive(true);
            m_lostRoot.SetActive(false);
            this.CheckToShowHelp_Found();

        }

        public void OnTrackFound()
        {
            m_foundRoot.SetActive(true);
            m_lostRoot.SetActive(false);
            this.CheckToShowHelp_Found();
        }

        public void OnTrackLost()
        {
            m_foundRoot.SetActive(false);
            m_lostRoot.SetActive(true);
        }

        public void EnterPhotoMode()
        {
            // TakePhotoClick does not use its argument, so null is passed.
            TakePhotoClick(null);
        }

        private void CheckToShowHelp_NotFound()
        {
            var module = Singleton<TutorialModule>.Instance;
            // IsNotFinish followed by Finish makes the help panel appear once; later calls see the
            // step finished and do nothing.
            if (module.IsNotFinish(TutorialProgress.ARView_NotFound))
            {
                this.m_helpPanel_Scanning.SetActive(true);
                module.Finish(TutorialProgress.ARView_NotFound);
            }
        }

        private void CheckToShowHelp_Found()
        {
            var module = Singleton<TutorialModule>.Instance;
            if (module.IsNotFinish(TutorialProgress.ARView_Found))
            {
                this.m_helpPanel_Found.SetActive(true);
                module.Finish(TutorialProgress.ARView_Found);
            }
        }

        private void BackToMainClick(GameObject go)
        {
            if (OnBackToMainClick != null)
            {
                OnBackToMainClick();
            }
        }

        /// <summary>
        /// 翻转摄像头
        /// </summary>
        /// <param name="go"></param>
        private void CamReverseClick(GameObject go)
        {
            ARUtils.ToggleCameraDirection();
        }

        private void TakePhotoClick(GameObject go)
        {
            Log("拍照按钮点击==1");
            CardGame game = this.Game;

            // Needs the current trackable handler to be a CardTEH. With none, the click is logged
            // and ignored before any UI or tracking state changes.
            var teh = game.AR.Current as CardTEH;
            if (teh == null)
            {
                LogError("点击拍照按钮的时候，竟然没有当前的TrackableEventHandler");
                return;
            }

            teh.JumpResultObjectLostEvent();
            var resObj = teh.ResultObject as CardResultObject;
            this.Show(false);
            // Tracking stays stopped while the photo view is open; takePhotoUI_OnClose restarts
            // it.
            Singleton<ARManager>.Instance.Sdk.StopTrack();
            var takePhotoUI = this.Game.GetPhotoView();
            if (takePhotoUI == null)
            {
                LogError("PhotographUIView不存在！！");
                return;
            }
            // Subscribed on each click and removed again in takePhotoUI_OnClose, so repeated photo
            // sessions keep one handler attached.
            takePhotoUI.OnClose += takePhotoUI_OnClose;
            takePhotoUI.Show(true);
            takePhotoUI.SetTarget(resObj);

            resObj.OnEnterPhotoMode();
            Log("拍照按钮点击==2");
        }

        void takePhotoUI_OnClose()
        {
            Log("PhotographUIView onClose==1");

            var takePhotoUI = this.Game.GetPhotoView();

            takePhotoUI.OnClose -= takePhotoUI_OnClose;
            // Returns the roots to the lost state before tracking restarts, so the found panel
            // comes back only on a new track event.
            OnTrackLost();
            Singleton<ARManager>.Instance.Sdk.StartTrack();
            this.Show(true);
            // Also re-runs the scanning tutorial check, which does nothing once that step is
            // finished.
            this.ResetUI();


            ARUtils.EnableTapToFocus = true;
            Log("PhotographUIView onClose==2");
        }

        void onHelpBtnClick(GameObject go)
        {
        }

        void onHelpPanel_Scanning_ClickReceiverClick(GameObject go)
        {
            this.m_helpPanel_Scanning.SetActive(false);
        }

        void onHelpPanel_Found_ClickReceiverClick(GameObject go)
        {
            this.m_helpPanel_Found.SetActive(false);
        }
    }
}
