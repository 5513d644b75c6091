/*
 * Drives a popup that logs a user in with a mobile number and an SMS code. Buttons and input
 * events are wired once in onAwake. Each time the panel is enabled it resets its fields, resumes
 * any SMS cooldown that AuthenticationAPI still reports, and registers itself as the API's result
 * view; it unregisters on disable. Sending a code and logging in are checked locally and then
 * handed to AuthenticationAPI, which answers through the ILoginResultView callbacks. Those
 * callbacks show alerts, reveal the code box after a successful send, start the resend countdown
 * and hide the panel once logged in.
 */
#region

using System;
using System.Collections;
using Assets.Scripts.Debugs;
using Assets.Scripts.Sys.Net;
using Cyvezo;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;

#endregion

namespace Assets.Scripts.Logicals.Login.UI
{
    class RegisterUIPanel : UIPanelMonoAbstract, ILoginResultView
    {
        public UIInput m_mobileInput;
        public GameObject m_sendSmsBtnGo;
        public UILabel m_sendSmsLeftSecondsLabel;
        public UIInput m_smsInput;
        public GameObject m_logonBtnGo;
        public Transform m_alertRef;
        public GameObject m_userAgreementBtnGo;
        public string m_userAgreementUrl;
        public GameObject m_cancelBtnGo;
        public GameObject m_clearBtnGo;

        public float m_mobileInputBtmDelta;
        public float m_smsInputBtmDelta;

        private UIButton m_sendSmsBtn;
        private UIButton m_logonBtn;
        private AuthenticationAPI m_authAPI;

        private float m_originalY;

        protected override void onAwake()
        {
            base.onAwake();

            m_originalY = mTrans.position.y;

            // The API is fetched once here and kept for the panel's lifetime; onEnable, the click
            // handlers and the result callbacks all use this reference.
            m_authAPI = Singleton<NetManager>.Instance.AuthApi;

            m_sendSmsBtn = m_sendSmsBtnGo.GetComponent<UIButton>();
            m_sendSmsBtn.isEnabled = true;

            m_logonBtn = m_logonBtnGo.GetComponent<UIButton>();
            m_logonBtn.isEnabled = true;

            AddClickHandler(m_sendSmsBtnGo, OnClickSendSms);

            AddClickHandler(m_logonBtnGo, OnClickLogon);

            AddClickHandler(m_userAgreementBtnGo, OnClickUserAgreement);

            AddClickHandler(m_clearBtnGo, OnClickClear);

            // Clear stores the placeholder text as the actual value, and selecting all on focus
            // means typing replaces that text instead of appending to it.
            m_mobileInput.selectAllTextOnFocus = true;
            m_mobileInput.defaultText = "输入您的手机号码";
            m_mobileInput.hideInput = false;
            m_smsInput.hideInput = false;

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

            // Clear runs before the cooldown check, so if a cooldown is still pending, the send
            // button that Clear re-enabled is disabled again by WaitNextSmsSend.
            Clear();

            // The cooldown is kept by AuthenticationAPI, not by this panel, so closing and
            // reopening the panel mid-countdown resumes the remaining seconds instead of allowing
            // an early resend.
            float leftSeconds = m_authAPI.LeftSecondsToSendSms;
            if (leftSeconds > 0)
            {
                StartCoroutine(WaitNextSmsSend(leftSeconds));
            }

            UICamera.selectedObject = m_mobileInput.gameObject;

            // While open, this panel gets the SMS and login results of AuthenticationAPI.
            m_authAPI.SetResultView(this);
        }

        protected override void onDisable()
        {
            if (m_authAPI != null)
            {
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
            // The mobile field is reset to its placeholder text, and the code box stays hidden
            // until OnSmsSendSuccess shows it again.
            m_mobileInput.value = m_mobileInput.defaultText;
            m_smsInput.gameObject.SetActive(false);
            m_smsInput.value = string.Empty;

            m_sendSmsBtn.isEnabled = true;
            m_sendSmsLeftSecondsLabel.cachedGameObject.SetActive(false); //2017-11-15 15:34 隐藏倒数秒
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

        /// <summary>
        /// AuthenticationAPI calls this group of callbacks while this panel is its result view, and
        /// each one shows a new alert with its own hold time.
        /// </summary>
        public void OnSmsSendError(string error)
        {
            ShowAlert("短信发送失败!" + error, 3.0f);
        }

        public void OnSmsSendSuccess()
        {
            ShowAlert("短信发送成功!", 2.0f);

            m_smsInput.gameObject.SetActive(true);
            // The cooldown is read from the API again rather than using a fixed length, so the
            // countdown matches the API's own send limit.
            StartCoroutine(WaitNextSmsSend(m_authAPI.LeftSecondsToSendSms));
        }

        public void OnLoginFail(string error)
        {
            ShowAlert("登录失败:" + error, 3.0f);
        }

        public void OnLoggedIn()
        {
            ShowAlert("登录成功!", 2.0f);

            Show(false);
        }

        /// <summary>
        /// 等待下一次短信的发送，seconds是按照秒来计算的
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        private IEnumerator WaitNextSmsSend(float seconds)
        {
            m_sendSmsBtn.isEnabled = false;

            // Real time since startup is used, so the countdown is unaffected by Time.timeScale.
            // The end time is fixed once and each frame recomputes the remainder from it; for 59.2
            // seconds the label starts at (60秒) and drops to (59秒) once less than 59 seconds
            // remain.
            float start = Time.realtimeSinceStartup;
            float end = start + seconds;
            float delta = seconds;

            m_sendSmsLeftSecondsLabel.text = string.Format("({0}秒)", Mathf.CeilToInt(delta));
            m_sendSmsLeftSecondsLabel.cachedGameObject.SetActive(true);

            while (delta > 0)
            {
                yield return 1;
                delta = end - Time.realtimeSinceStartup;
                // On the last pass delta is at or below zero, so the label can briefly read (0秒)
                // before it is hidden below.
                m_sendSmsLeftSecondsLabel.text = string.Format("({0}秒)", Mathf.CeilToInt(delta));
            }

            m_sendSmsBtn.isEnabled = true;
            // The label stays for one more frame after the button is re-enabled, then it is
            // hidden.
            yield return 1;

            m_sendSmsLeftSecondsLabel.cachedGameObject.SetActive(false); //2017-11-15 15:34 隐藏倒数秒
        }

        private void ChangeMobile(string mobile)
        {
            // Setting the same number again keeps the code box and any typed code. A different
            // number hides the box and erases the code, so a code typed for the old number is not
            // submitted with the new one.
            if (m_mobileInput.value == mobile)
            {
                return;
            }

            m_smsInput.gameObject.SetActive(false);
            m_smsInput.value = string.Empty;

            m_mobileInput.value = mobile;
        }

        private void OnMobileInputChange()
        {
            Log("手机输入框内容改变：{0}", GetMobile());
        }

        private void OnSmsInputChange()
        {
        }

        /// <summary>
        /// Accepts only exactly four digits. With the length check first, "12345" is rejected for
        /// its length before any parsing.
        /// </summary>
        private bool CheckSmsCode()
        {
            string code = m_smsInput.value;
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }

            if (code.Length != 4)
            {
                return false;
            }

            int val = 0;
            // NumberStyles.None allows digits only, so four-character strings such as "+123", "
            // 123" or "12.3" fail here even though they pass the length test.
            if (!int.TryParse(code, System.Globalization.NumberStyles.None, null, out val))
            {
                LogWarning("验证码不是4位整数");
                return false;
            }

            return true;
        }

        private void OnClickSendSms(GameObject go)
        {
            string mobile = m_mobileInput.value;
            // GeneralUtils.IsMobile decides which number formats are accepted; an invalid number
            // stops here before the cooldown is consulted.
            if (!GeneralUtils.IsMobile(m_mobileInput.value))
            {
                ShowAlert("手机号码格式错误", 2f);

                return;
            }

            float leftSeconds = m_authAPI.LeftSecondsToSendSms;
            // The button is normally disabled during the cooldown; this check handles a click that
            // still arrives, and the alert shows the remaining seconds as the raw float.
            if (leftSeconds > 0.0f)
            {
                LogError("还剩 {0}秒 才可以发送短信验证码", leftSeconds);
                ShowAlert(string.Format("还剩 {0}秒才可以发送短信验证码哦~", leftSeconds), 1.0f);
                return;
            }

            // The 99-second hold keeps this message up while the request is pending;
            // OnSmsSendSuccess or OnSmsSendError then show the outcome.
            ShowAlert("短信验证发送中...", 99f);
            m_authAPI.SendSmsCodeRequest(GetMobile());
        }

        private void OnClickLogon(GameObject go)
        {
            if (!GeneralUtils.IsMobile(m_mobileInput.value))
            {
                ShowAlert("手机号码格式错误", 2f);

                return;
            }

            if (!CheckSmsCode())
            {
                ShowAlert("短信验证码格式错误", 2f);

                return;
            }

            // This uses the same long-held waiting alert as sending; OnLoggedIn or OnLoginFail
            // report the outcome.
            ShowAlert("登录请求中...", 99f);

            m_authAPI.Login(GetMobile(), GetSmsCode());
        }

        private void OnClickClear(GameObject go)
        {
            if (m_mobileInput != null)
            {
                // Unlike ChangeMobile, this empties the field directly, so a visible code box and
                // its code are left as they are. The field also ends up empty rather than holding
                // the placeholder text that Clear puts there.
                m_mobileInput.value = string.Empty;
            }
        }

        private void OnClickUserAgreement(GameObject go)
        {
            Application.OpenURL(m_userAgreementUrl);
        }

        private void OnClickCancel(GameObject go)
        {
            // AuthenticationAPI is told to cancel before the panel is popped from NGUIManager's
            // stack.
            m_authAPI.Cancel();
            Singleton<NGUIManager>.Instance.Pop();
        }

        public void ShowAlert(string content, float holdDuration)
        {
            // AlertModule is shared, so its anchor is set to this panel's m_alertRef before each
            // Show rather than relying on an earlier caller's anchor.
            Singleton<AlertModule>.Instance.SetPositionRef(m_alertRef);
            Singleton<AlertModule>.Instance.Show(content, holdDuration);
        }
    }
}
