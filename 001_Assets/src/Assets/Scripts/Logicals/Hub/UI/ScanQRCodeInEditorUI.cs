/*
 * Lets a code be typed in place of a camera scan. OK passes the entered text to OnResult
 * subscribers with true, and Cancel passes false with an empty string. Both hide the panel before
 * raising the result.
 */
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;

namespace Assets.Scripts.Logicals.Hub.UI
{
    public class ScanQRCodeInEditorUI : UIPanelMonoAbstract
    {
        /// <summary>
        /// 输入框节点
        /// </summary>
        public GameObject m_inputGo;
        /// <summary>
        /// Ok按钮节点
        /// </summary>
        public GameObject m_okBtnGo;
        /// <summary>
        /// Cancel按钮节点
        /// </summary>
        public GameObject m_cancelBtnGo;
        /// <summary>
        /// 输入框组件
        /// </summary>
        private UIInput m_input;

        public event ScanQRCodeModule.ScanRequestDelegate OnResult;

        protected override void onAwake()
        {
            base.onAwake();

            m_input = m_inputGo.GetComponent<UIInput>();
            AddClickHandler(m_okBtnGo, OnOkClick);
            AddClickHandler(m_cancelBtnGo, OnCancelClick);
        }

        protected override void onDestroy()
        {
            // Drops every subscriber, so a destroyed panel keeps no references to the handlers
            // that listened to it.
            OnResult = null;
            base.onDestroy();
        }

        private void OnOkClick(GameObject go)
        {
            string code = m_input.value;
            // An empty entry keeps the panel open and raises no result, so a listener only ever
            // gets true together with a non-empty code.
            if(string.IsNullOrEmpty(code))
            {
                this.Log("输入的code为null");
                return;
            }

            this.Show(false);
            if(OnResult != null)
            {
                OnResult(true, code);
            }
        }

        private void OnCancelClick(GameObject go)
        {
            this.Show(false);
            if(OnResult != null)
            {
                OnResult(false, string.Empty);
            }
        }
    }
}
