/*
 * Lets the user preview a trial package's image targets one at a time by stepping through them
 * with buttons instead of scanning them. Init collects the scene's VuforiaImageTEH handlers whose
 * trackable names belong to the package. The main button stops camera tracking and shows the first
 * handler. The left and right buttons leave photo mode and step backwards or forwards, wrapping at
 * either end. Each preview raises a NOT_FOUND→TRACKED change on the handler by hand and listens to
 * its state events. When the handler's resources are ready, the panel enters photo mode, and
 * closing the photo view restores the starting button layout.
 */
using System.Collections.Generic;

using Assets.Scripts.Logicals.ARplay.UI;
using Assets.Scripts.Logicals.Games;
using Assets.Scripts.Logicals.Games.Game_Card;
using Assets.Scripts.Logicals.Games.Game_Card.UI;
using Assets.Scripts.Sys;
using Assets.Scripts.UI;

using SolroRel.ABSystem;
using SolroRel.Core;

using DG.Tweening;


using Cyvezo.ARFramework;
using Cyvezo.ARFramework.Qualcomm;
using Cyvezo.Common;
using Cyvezo.Common.Platform;
using Cyvezo.NGUI;

using UnityEngine;

using Vuforia;

namespace Assets.Scripts.Logicals.ARplay.UI
{
    public class TrialPanel : UIPanelMonoAbstract
    {
        public GameObject m_btnGo;
        public GameObject m_navigationRootGo;
        public GameObject m_leftBtnGo;
        public GameObject m_rightBtnGo;

        /// <summary>
        /// Index into m_trackableHandlers of the handler being previewed; OnBtnClick sets it to -1
        /// so that the first forward step lands on 0.
        /// </summary>
        private int m_index = 0;
        /// <summary>
        /// Filled by Init in the order FindObjectsOfType returns the handlers; every button handler
        /// indexes into it.
        /// </summary>
        private List<VuforiaImageTEH> m_trackableHandlers = new List<VuforiaImageTEH>();

        // Unity events
        protected override void onAwake()
        {
            base.onAwake();

            AddClickHandler(m_btnGo, OnBtnClick);
            AddClickHandler(m_leftBtnGo, OnLeftBtnClick);
            AddClickHandler(m_rightBtnGo, OnRightBtnClick);

            // Starts with only the main button visible; the navigation buttons appear on the first
            // preview.
            ResetUI();
        }

        // Public interfaces

        public void Init(int tryPackageId)
        {
            var pkg = PackageManager.Instance.Get(tryPackageId);
            List<string> allTrackableNames = pkg.GetAllTrackableNames();
            // Searches the whole scene, so handlers must already exist when Init runs.
            var teh = UnityEngine.Object.FindObjectsOfType<VuforiaImageTEH>();
            foreach (var item in teh)
            {
                // Handlers for targets outside the package are ignored.
                if (allTrackableNames.Contains(item.TrackableName))
                {
                    m_trackableHandlers.Add(item);
                }
            }

            Log("试用模块下，发现{0}个对象", m_trackableHandlers.Count);
            foreach (var handler in m_trackableHandlers)
            {
                Log(handler.TrackableName);
            }
        }

        // Private or protected methods
        private void ResetUI()
        {
            m_navigationRootGo.SetActive(false);
            m_btnGo.SetActive(true);
        }

        void OnBtnClick(GameObject go)
        {
            // -1 followed by a forward step gives index 0, so this button always restarts at the
            // first handler.
            m_index = -1;
            Preview(true);

            // Camera tracking stops here, and later previews are driven only by the state changes
            // that next() raises.
            ARManager.Instance.Sdk.StopTrack();
        }

        void OnLeftBtnClick(GameObject go)
        {
            // 返回相机模式
            GameUtils.GetCurrentGame<CardGame>().LeavePhotoMode();

            Preview(false);
        }

        void OnRightBtnClick(GameObject go)
        {
            // 返回相机模式
            GameUtils.GetCurrentGame<CardGame>().LeavePhotoMode();

            Preview(true);
        }

        void Preview(bool right)
        {
            m_btnGo.SetActive(false);
            m_navigationRootGo.SetActive(true);
            next(right);
        }


        void next(bool right)
        {
            // With 3 handlers, index 2 stepping right becomes 3 and wraps to 0, while index 0
            // stepping left becomes -1 and wraps to 2.
            if (right)
            {
                m_index++;
                if(m_index > m_trackableHandlers.Count - 1)
                {
                    m_index = 0;
                }
            }
            else
            {
                m_index--;
                if(m_index < 0)
                {
                    m_index = m_trackableHandlers.Count - 1;
                }
            }

            var handler = m_trackableHandlers[m_index];
            // Subscribes before raising the simulated found change below, so the handler's state
            // reports reach Trackable_OnTrackStateChange.
            handler.OnStateChanged += Trackable_OnTrackStateChange;
            ((ITrackableEventHandler)handler).OnTrackableStateChanged(TrackableBehaviour.Status.NOT_FOUND, TrackableBehaviour.Status.TRACKED);
        }

        private void Trackable_OnTrackStateChange(TrackableEventHandlerAbstract sender, TrackableEventHandlerAbstract.Status status)
        {
            switch (status)
            {
                case TrackableEventHandlerAbstract.Status.NotFound:
                    // 识别丢失，需要移除处理函数方便下次重新识别
                    sender.OnStateChanged -= Trackable_OnTrackStateChange;
                    break;
                // Stays subscribed while resources load and waits for a later report.
                case TrackableEventHandlerAbstract.Status.FoundAndLoadingRes:
                    break;
                case TrackableEventHandlerAbstract.Status.FoundAndResReady:
                    // Unsubscribes first, so the simulated TRACKED→NOT_FOUND change raised after
                    // entering photo mode is not handled here again.
                    sender.OnStateChanged -= Trackable_OnTrackStateChange;
                    // 进入照相机模式
                    GameUtils.GetCurrentGame<CardGame>().EnterPhotoMode();
                    // 监听照相机关闭事件
                    GameUtils.GetCurrentGame<CardGame>().GetPhotoView().OnClose += PhotoView_OnClose;

                    ((ITrackableEventHandler)sender).OnTrackableStateChanged(TrackableBehaviour.Status.TRACKED, TrackableBehaviour.Status.NOT_FOUND);
                    break;
                default:
                    break;
            }
        }
        
        private void PhotoView_OnClose()
        {
            // Detaches so that each photo session restores the UI once.
            GameUtils.GetCurrentGame<CardGame>().GetPhotoView().OnClose -= PhotoView_OnClose;

            ResetUI();
        }
    }
}
