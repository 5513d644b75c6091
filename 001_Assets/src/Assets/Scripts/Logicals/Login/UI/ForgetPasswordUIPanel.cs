/*
 * Popup that takes a phone number for password recovery. Enabling it resets the input, starts a
 * wait if the SMS cooldown kept by AuthenticationAPI is still running, and focuses the number
 * field. The logon button checks the number format and then pushes the register panel. Cancel
 * calls Cancel on the API and pops this panel. The SMS and login callbacks only show alerts
 * through the shared AlertModule, anchored at m_alertRef, and a successful login also hides the
 * panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;
using Assets.Scripts.Sys.Net;

namespace Assets.Scripts.Logicals.Login.UI
{
    class ForgetPasswordUIPanel : UIPanelMonoAbstract
    {
        /// <summary>
        /// 手机号输入组件
        /// </summary>
        public UIInput m_mobileInput;
        /// <summary>
        /// 登陆按钮
        /// </summary>
        public GameObject m_logonBtnGo;
        /// <summary>
        /// 警告框引用
        /// </summary>
        public Transform m_alertRef;
        /// <summary>
        /// 归还界面按钮
        /// </summary>
        public GameObject m_cancelBtnGo;
        /// <summary>
        /// 清楚手机按钮
        /// </summary>
        public GameObject m_clearBtnGo;
        /// <summary>
        /// 当获得验证码时，手机号输入框的Y坐标偏移
        /// </summary>
        public float m_mobileInputBtmDelta;

        /// <summary>
        /// 登陆按钮
        /// </summary>
        private UIButton m_logonBtn;
        /// <summary>
        /// 负责授权及认证逻辑交互的接口
        /// </summary>
        private AuthenticationAPI m_authAPI;
        /// <summary>
        /// 记录的最初的位置Y偏移量
        /// </summary>
        private float m_originalY;


        protected override void onAwake()
        {
            base.onAwake();

            m_originalY = mTrans.position.y;
            // Same AuthApi instance the login panels fetch, so the cooldown and Cancel act on
            // shared state.
            m_authAPI = Singleton<NetManager>.Instance.AuthApi;

            m_logonBtn = m_logonBtnGo.GetComponent<UIButton>();
            m_logonBtn.isEnabled = true;

            AddClickHandler(m_logonBtnGo, OnClickLogon);
            AddClickHandler(m_clearBtnGo, OnClickClear);

            // Clear writes the placeholder text into the value, so selecting all on focus lets the
            // first keystroke replace it.
            m_mobileInput.selectAllTextOnFocus = true;
            m_mobileInput.defaultText = "输入您的手机号码";
            m_mobileInput.hideInput = false;

            EventDelegate.Add(m_mobileInput.onChange, OnMobileInputChange);

            AddClickHandler(m_cancelBtnGo, OnClickCancel);
        }

        protected override void OnInit()
        {
            base.OnInit();

            WinData.Mode = UIWindowShowMode.DoNothing;
            WinData.Type = UIWindowType.Popup;
        }   

        protected override void onEnable()
        {
            base.onEnable();
            Clear();
            // The remaining seconds come from the API, not this panel, so a cooldown from an
            // earlier send carries over when the panel is reopened.
            float leftSeconds = m_authAPI.LeftSecondsToSendSms;
            if(leftSeconds > 0)
            {
                StartCoroutine(WaitNextSmsSend(leftSeconds));
            }

            // Gives NGUI input focus to the number field as soon as the panel is enabled.
            UICamera.selectedObject = m_mobileInput.gameObject;
        }

        protected override void onDestroy()
        {
            base.onDestroy();
        }

        public void Clear()
        {
            // The placeholder becomes the real value, so until it is edited the field's value
            // equals the placeholder text.
            m_mobileInput.value = m_mobileInput.defaultText;
        }

        private string GetMobile()
        {
            return m_mobileInput.value;
        }

        public void SetMobile(string mobile)
        {
            ChangeMobile(mobile);
        }

        //短信发送出错
        public void OnSmsSendError(string error)
        {
            ShowAlert("短信发送失败!" + error, 3f);
        }

        //短信发送出功
        public void OnSmsSendSuccess()
        {
            ShowAlert("短信发送成功!", 2f);
            




            // The cooldown is read again after the send, so the wait spans the full new interval.
            StartCoroutine(WaitNextSmsSend(m_authAPI.LeftSecondsToSendSms));
        }

        //登陆失败
        public void OnLoginFail(string error)
        {
            ShowAlert("登录失败:" + error, 3f);
        }

        //登陆成功
        public void OnLoggedIn()
        {
            ShowAlert("登录成功!", 2f);
            Show(false);
        }

        /// <summary>
        /// 等待下一次短信发送
        /// </summary>
        private IEnumerator WaitNextSmsSend(float seconds)
        {
            // Uses real time, so Time.timeScale does not stretch the wait. It yields one frame per
            // loop and re-measures each time: 30 seconds started at 100 ends on the first frame at
            // or after 130, then waits one more frame.
            float start = Time.realtimeSinceStartup;
            float end = start + seconds;
            float delta = seconds;

            while (delta > 0)
            {
                yield return 1;
                delta = end - Time.realtimeSinceStartup;
            }
            yield return 1;
        }

        /// <summary>
        /// 更换了手机号
        /// </summary>
        private void ChangeMobile(string mobile)
        {
            // An equal value returns early, so setting the same number leaves the field untouched.
            if(m_mobileInput.value == mobile)
            {
                return;
            }
            m_mobileInput.value = mobile;
        }

        private void OnMobileInputChange()
        {
            this.Log("手机输入框内容改变：{0}", GetMobile());
        }

        /// <summary>
        /// 点击登陆按钮
        /// </summary>
        private void OnClickLogon(GameObject go)
        {
            if (!GeneralUtils.IsMobile(m_mobileInput.value))
            {
                ShowAlert("手机号码格式错误", 2f);
                return;
            }
            // The 99 second hold is far longer than the 2 and 3 second result alerts; the register
            // panel is pushed right after.
            ShowAlert("登录请求中...", 99f);

            Singleton<NGUIManager>.Instance.Push<RegisterUIPanel>("Prefabs/UI/RegisterUIPanel");
        }

        /// <summary>
        /// 清除手机号输入框
        /// </summary>
        private void OnClickClear(GameObject go)
        {
            if (m_mobileInput != null)
            {
                m_mobileInput.value = string.Empty;
            }
        }

        /// <summary>
        /// 归还界面
        /// </summary>
        private void OnClickCancel(GameObject go)
        {
            // Tells the shared API to cancel before this panel leaves the stack.
            m_authAPI.Cancel();
            Singleton<NGUIManager>.Instance.Pop();
        }

        public void ShowAlert(string content, float holdDuration)
        {
            // The shared AlertModule is re-anchored on every call, since each panel passes its own
            // m_alertRef.
            Singleton<AlertModule>.Instance.SetPositionRef(m_alertRef);
            Singleton<AlertModule>.Instance.Show(content, holdDuration);
        }
    }
}
