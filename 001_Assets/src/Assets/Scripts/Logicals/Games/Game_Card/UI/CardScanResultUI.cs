/*
 * Overlays the AR view once a card's resources are ready. It offers back, help, reset, camera flip
 * and photo buttons, plus a voice button panel when the tracked result is a CardVoiceObject. While
 * enabled it listens for the separation-mode event: entering that mode enables the reset button
 * and puts the card result into photo mode, and leaving it does the reverse. Reset leaves
 * separation mode and pops this panel. The photo button pauses separation control and pushes
 * CardConfirmPhotoUI, and back pops the panel and exits the game.
 */
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Sys;
using Common.Assets;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Game_Card.UI
{
    /// <summary>
    /// 【AR扫描结果UI】
    /// 主要用于进行减法分割模式的游戏
    /// </summary>
    internal class CardScanResultUI : UIPanelMonoAbstract
    {
        /// <summary>
        /// Child node names resolved through GetNode in onAwake. A missing node leaves its button
        /// unwired.
        /// </summary>
        private class Names
        {
            public const string backBtn = "_backBtn";
            public const string cameraReverseBtn = "_camReverseBtn";
            public const string resetBtn = "_resetBtn";
            public const string takePicBtn = "_takePicBtn";
            public const string helpBtn = "_helpBtn";
            public const string helpContainer = "_helpContainer";
            public const string helpMask = "_helpMask";
            public const string voiceBtnAnchor = "_voiceBtnRoot";
        }

        private UIButton m_resetBtn;
        private GameObject m_helpContainer;
        //语音按钮
        private VoiceBtnUI m_voiceBtnUI;
        /// <summary>
        /// Parent for the voice panel. When it is absent, the panel is parented to this object
        /// instead.
        /// </summary>
        private GameObject m_voiceBtnRoot;

        protected override void onAwake()
        {
            base.onAwake();

            Transform backBtn = GetNode(Names.backBtn);
            if (backBtn != null)
            {
                AddClickHandler(backBtn.gameObject, OnBackBtnClick);
            }

            //帮助按钮
            Transform helpBtn = GetNode(Names.helpBtn);
            if (helpBtn != null)
            {
                AddClickHandler(helpBtn.gameObject, OnClickHelpButton);
            }
            //帮助遮罩
            Transform helpMask = GetNode(Names.helpMask);
            if (helpMask != null)
            {
                AddClickHandler(helpMask.gameObject, OnClickCloseHelpButton);
            }
            //帮助容器
            Transform helpContainer = GetNode(Names.helpContainer);
            if (helpContainer != null)
            {
                m_helpContainer = helpContainer.gameObject;
                EnableHelpView(false);
            }

            m_resetBtn = this.GetNode<UIButton>(Names.resetBtn);
            if (m_resetBtn != null)
            {
                AddClickHandler(m_resetBtn.gameObject, OnClickResetButton);
                // The reset button starts disabled and is enabled only by a separation-mode event
                // carrying true.
                m_resetBtn.isEnabled = false;
            }

            Transform camReverseBtn = GetNode(Names.cameraReverseBtn);
            if (camReverseBtn != null)
            {
                AddClickHandler(camReverseBtn.gameObject, OnClickCameraReverseButton);
            }

            Transform takePicBtn = GetNode(Names.takePicBtn);
            if (takePicBtn != null)
            {
                AddClickHandler(takePicBtn.gameObject, OnClickTakePicButton);
            }

            Transform anchor = GetNode(Names.voiceBtnAnchor);
            if (anchor != null)
            {
                m_voiceBtnRoot = anchor.gameObject;
            }
        }

        protected override void onEnable()
        {
            base.onEnable();
            // Listens only while enabled; onDisable removes the same listener.
            Subscribe();

            var ro = GameUtils.GetCurrentGame<IARGame>().AR.Current.ResultObject;
            // The voice panel is shown only when the current result object is a CardVoiceObject.
            if (ro is CardVoiceObject)
            {
                // Loaded once and reused on later enables. Its click events are hooked only at
                // load, so each handler is attached once. If loading fails the field stays null
                // and the next enable tries again.
                if (m_voiceBtnUI == null)
                {
                    m_voiceBtnUI = Singleton<AssetLoader>.Instance.LoadResourceGo<VoiceBtnUI>("UI/Card/VoiceBtnPanel", true, false);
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

                    // Re-parented on every enable before it is shown.
                    NGUIManager.SetParent(m_voiceBtnUI.gameObject, parent);
                    m_voiceBtnUI.Show(true);
                }
            }
        }

        protected override void onDisable()
        {
            base.onDisable();
            UnSubscribe();

            if (m_voiceBtnUI != null)
            {
                // Only hidden, not destroyed, so the next enable can show it again.
                m_voiceBtnUI.Show(false);
            }
        }

        private void OnBackBtnClick(GameObject go)
        {
            Log("OnClickBackButton");
            // Pops this panel before exiting the game.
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
            // Leaves separation mode, then closes this panel.
            GameUtils.GetCurrentGame<IARGame>().AR.ResetSeperationMode();
            Singleton<NGUIManager>.Instance.Pop();
        }

        private void OnClickCameraReverseButton(GameObject go)
        {
            Log("OnClickCameraReverseButton");
            var game = GameUtils.GetCurrentGame<IARGame>();
            // ToggleCameraDirection reports failure by returning false, which is only logged.
            if (!game.AR.ToggleCameraDirection())
            {
                LogError("摄像机翻转失败");
            }
        }

        private void OnClickTakePicButton(GameObject go)
        {
            Log("OnClickTakePicButton");

            GameUtils.GetCurrentGame<IARGame>().AR.PauseSeperationControl(true);
            // Separation control stays paused until CardConfirmPhotoUI's exit or save releases it.
            Singleton<NGUIManager>.Instance.Push<CardConfirmPhotoUI>("Prefabs/UI/Card/PhotoConfirmUI", null);
        }

        void m_voiceBtnUI_OnPoetryClick()
        {
            var game = GameUtils.GetCurrentGame<IARGame>();
            // These handlers are hooked only when the result object was a CardVoiceObject, and
            // each casts it again at click time.
            var resObj = game.AR.Current.ResultObject as CardVoiceObject;
            resObj.PlayPoetry();
        }

        void m_voiceBtnUI_OnEnglishClick()
        {
            var game = GameUtils.GetCurrentGame<IARGame>();
            var resObj = game.AR.Current.ResultObject as CardVoiceObject;
            resObj.PlayEnglish();
        }

        void m_voiceBtnUI_OnChineseClick()
        {
            var game = GameUtils.GetCurrentGame<IARGame>();
            var resObj = game.AR.Current.ResultObject as CardVoiceObject;
            resObj.PlayChinese();
        }

        private void EnableHelpView(bool enable)
        {
            // m_helpContainer is set only when the help container node exists in onAwake.
            m_helpContainer.SetActive(enable);
        }

        private void Subscribe()
        {
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract, bool>("EVENT_SEPERATION_MODE", OnSeperationModeCallback);
        }

        private void UnSubscribe()
        {
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract, bool>("EVENT_SEPERATION_MODE", OnSeperationModeCallback);
        }

        /// <summary>
        /// 进入分割模式回调
        /// </summary>
        private void OnSeperationModeCallback(TrackableEventHandlerAbstract target, bool status)
        {
            // A status of true means separation mode was entered, so reset is enabled and the card
            // result enters photo mode; false reverses both. A result object that is not a
            // CardResultObject only changes the button.
            m_resetBtn.isEnabled = status;

            var ro = target.ResultObject as CardResultObject;
            if (ro != null)
            {
                if (status)
                {
                    ro.OnEnterPhotoMode();
                }
                else
                {
                    ro.OnLeavePhotoMode();
                }
            }
        }
    }
}
