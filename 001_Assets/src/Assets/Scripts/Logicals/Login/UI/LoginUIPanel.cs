/*
 * Popup login form that takes a phone number and a 4-digit SMS code. The logon button validates
 * both fields, registers this panel as the result view on the shared AuthenticationAPI, and calls
 * Login. The outcome then arrives through the ILoginResultView callbacks, which show alerts and
 * hide the panel on success. Disabling the panel hands it back through ClearResultView. The
 * forget-password and register buttons push further panels, and cancel calls Cancel on the API and
 * pops this panel.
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
    class LoginUIPanel : UIPanelMonoAbstract, ILoginResultView
    {
        /// <summary>
        /// 手机号输入组件
        /// </summary>
        public UIInput m_mobileInput;
        /// <summary>
        /// 验证码输入组件
        /// </summary>
        public UIInput m_smsInput;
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
        /// 忘记密码按钮
        /// </summary>
        public GameObject m_forgetPswBtn;

        /// <summary>
        /// 注册按钮
        /// </summary>
        public GameObject m_registerBtn;
        /// <summary>
        /// 当获得验证码时，手机号输入框的Y坐标偏移
        /// </summary>
        public float m_mobileInputBtmDelta;
        /// <summary>
        /// 当获得验证码时，短信输入框的Y坐标偏移
        /// </summary>
        public float m_smsInputBtmDelta;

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
            // Same AuthApi instance as the other login panels, so the SMS cooldown and the result
            // view slot are shared.
            m_authAPI = Singleton<NetManager>.Instance.AuthApi;

            m_logonBtn = m_logonBtnGo.GetComponent<UIButton>();
            m_logonBtn.isEnabled = true;

            AddClickHandler(m_logonBtnGo, OnClickLogon);
            AddClickHandler(m_clearBtnGo, OnClickClear);
            AddClickHandler(m_forgetPswBtn, OnClickForgetPassword);
            AddClickHandler(m_registerBtn, OnClickRegister);

            m_mobileInput.selectAllTextOnFocus = true;
            m_mobileInput.defaultText = "输入您的手机号码";
            m_mobileInput.hideInput = false;

            m_smsInput.hideInput = false;

            // The mobile handler only logs and the SMS handler is empty, so typing changes no
            // other state.
            EventDelegate.Add(m_mobileInput.onChange, OnMobileInputChange);
            EventDelegate.Add(m_smsInput.onChange, OnSmsInputChange);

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
            // The cooldown is read from the API on every enable, so reopening resumes a wait begun
            // earlier. The wait in this class updates no UI.
            float leftSeconds = m_authAPI.LeftSecondsToSendSms;
            if(leftSeconds > 0)
            {
                StartCoroutine(WaitNextSmsSend(leftSeconds));
            }

            UICamera.selectedObject = m_mobileInput.gameObject;
        }

        protected override void onDisable()
        {
            // m_authAPI stays null until onAwake has fetched it.
            if (m_authAPI != null)
            {
                // Counterpart of the SetResultView call in OnClickLogon, run on every disable of
                // this panel.
                m_authAPI.ClearResultView(this);
            }
            base.onDisable();
        }

        protected override void onDestroy()
        {
            base.onDestroy();
        }

        public void Clear()
        {
            // The placeholder becomes the actual value, so a logon straight after opening sends
            // that text to the number format check.
            m_mobileInput.value = m_mobileInput.defaultText;
            m_smsInput.value = string.Empty;
        }

        private string GetMobile()
        {
            return m_mobileInput.value;
        }

        public void SetMobile(string mobile)
        {
            ChangeMobile(mobile);
        }

        public string GetSmsCode()
        {
            return m_smsInput.value;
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
            // Makes sure the code field is visible once a code has been sent.
            m_smsInput.gameObject.SetActive(true);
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
            // Real-time wait: 30 seconds from realtimeSinceStartup 100 ends on the first frame at
            // or after 130, plus one more frame, and nothing is updated while it runs.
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
            if(m_mobileInput.value == mobile)
            {
                return;
            }
            // A new number makes any code typed for the old one meaningless, so the code field is
            // emptied first.
            m_smsInput.value = string.Empty;

            m_mobileInput.value = mobile;
        }

        private void OnMobileInputChange()
        {
            this.Log("手机输入框内容改变：{0}", GetMobile());
        }

        private void OnSmsInputChange()
        {
        }

        /// <summary>
        /// A valid code is exactly 4 digits. "0042" passes. "-123", "12a4" and "" fail.
        /// </summary>
        private bool CheckSmsCode()
        {
            string smsCode = m_smsInput.value;
            if (string.IsNullOrEmpty(smsCode))
            {
                return false;
            }
            // Checked before parsing, so a 5-digit entry fails without reaching TryParse. The
            // parsed number itself is never used.
            if(smsCode.Length != 4)
            {
                return false;
            }

            int smsCodeInt = 0;
            // NumberStyles.None accepts digits only, so a sign or padding spaces fail here.
            if(!int.TryParse(smsCode, System.Globalization.NumberStyles.None, null, out smsCodeInt))
            {
                this.LogWarning("验证码不是4位整数");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 点击登陆按钮
        /// </summary>
        private void OnClickLogon(GameObject go)
        {
            // The number is checked first, so an invalid number gives that alert even when the
            // code is also wrong.
            if (!GeneralUtils.IsMobile(m_mobileInput.value))
            {
                ShowAlert("手机号码格式错误", 2f);
                return;
            }
            if(!CheckSmsCode())
            {
                ShowAlert("短信验证码格式错误", 2f);
                return;
            }
            // The 99 second hold outlasts a normal request; the result callbacks then show their
            // own alerts.
            ShowAlert("登录请求中...", 99f);

            // Set here rather than on enable, so the result still comes back here after the
            // register popup, opened over this panel, closes and clears its own.
            m_authAPI.SetResultView(this);
            // The getters return the same field values that were just validated.
            m_authAPI.Login(GetMobile(), GetSmsCode());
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
            // Cancel goes to the shared API before Pop removes the panel from the NGUIManager
            // stack.
            m_authAPI.Cancel();
            Singleton<NGUIManager>.Instance.Pop();
        }

        /// <summary>
        /// 忘记密码
        /// </summary>
        private void OnClickForgetPassword(GameObject go)
        {
            // Opens the recovery popup above this panel; that popup's own cancel pops back to it.
            Singleton<NGUIManager>.Instance.Push<ForgetPasswordUIPanel>("Prefabs/UI/Forget_PasswordUI");
        }

        /// <summary>
        /// 注册
        /// </summary>
        private void OnClickRegister(GameObject go)
        {
            Singleton<NGUIManager>.Instance.Push<RegisterUIPanel>("Prefabs/UI/RegisterUIPanel");
        }

        public void ShowAlert(string content, float holdDuration)
        {
            // AlertModule is shared, so the anchor is set again before every message.
            Singleton<AlertModule>.Instance.SetPositionRef(m_alertRef);
            Singleton<AlertModule>.Instance.Show(content, holdDuration);
        }
    }
}
