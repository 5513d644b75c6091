/*
 * Shows a three-state popup for an activation request. Showing it resets it to the waiting node. A
 * caller then reports the outcome through OnSuccess or OnFail, which swap the waiting node for the
 * success or failure node. Either OK button hides the panel again.
 */
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;
using Assets.Scripts.Sys;
using Assets.Scripts.Sys.Net;

namespace Assets.Scripts.Logicals.Hub.UI
{
    public class RequestActiveProductUIView : UIPanelMonoAbstract
    {
        /// <summary>
        /// 等待子节点的根对象
        /// </summary>
        public GameObject m_waitGo;
        /// <summary>
        /// 失败时信息展示的根节点
        /// </summary>
        public GameObject m_failRoot;
        /// <summary>
        /// 失败时信息展示的文字节点
        /// </summary>
        public GameObject m_failTextGo;
        /// <summary>
        /// 失败时knowW的节点
        /// </summary>
        public GameObject m_failOkBtnGo;
        /// <summary>
        /// 成功时信息展示的根节点
        /// </summary>
        public GameObject m_successRoot;
        /// <summary>
        /// 成功时knowW节点
        /// </summary>
        public GameObject m_successOkBtnGo;

        /// <summary>
        /// 失败时信息的文字组件
        /// </summary>
        private UILabel m_failLabel;

        /// <summary>
        /// Both OK buttons share one handler. The failure label is cached here, so OnFail must not
        /// be called before this has run.
        /// </summary>
        protected override void onAwake()
        {
            base.onAwake();

            AddClickHandler(m_failOkBtnGo, OnOKBtnClick);
            AddClickHandler(m_successOkBtnGo, OnOKBtnClick);

            m_failLabel = m_failTextGo.GetComponent<UILabel>();
        }

        protected override void OnShow(bool show)
        {
            base.OnShow(show);

            // Only the show case resets the nodes, so a reopened panel never keeps the previous
            // request's result on screen.
            if(show)
            {
                m_waitGo.SetActive(true);
                m_failRoot.SetActive(false);
                m_successRoot.SetActive(false);
            }
        }

        public void OnSuccess()
        {
            m_waitGo.SetActive(false);
            m_successRoot.SetActive(true);
        }

        public void OnFail(string error)
        {
            m_waitGo.SetActive(false);
            m_failRoot.SetActive(true);
            m_failLabel.text = error;
        }

        private void OnOKBtnClick(GameObject go)
        {
            this.Show(false);
        }
    }
}
