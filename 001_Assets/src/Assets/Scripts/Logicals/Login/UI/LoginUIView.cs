/*
 * Login view that first sends an SMS code to a phone number and then logs in with that code.
 * Enabling resets the form: the code field and countdown label are hidden, the send button is
 * enabled, and a cooldown still running in AuthenticationAPI resumes as a visible countdown.
 * OnClickSendSms checks the number and the cooldown before calling SendSmsCodeRequest. The outcome
 * arrives through OnSmsSendSuccess or OnSmsSendError, and success reveals the code field and
 * starts a new countdown. OnClickLogon validates both fields and calls Login, with the result
 * shown through OnLoginFail or OnLoggedIn.
 */
using System.Collections;
using System.Collections.Generic;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;
using Assets.Scripts.Sys.Net;

namespace Assets.Scripts.Logicals.Login.UI
{
    public class LoginUIView : UIPanelMonoAbstract, ILoginResultView
    {
        /// <summary>
        /// 手机号输入组件
        /// </summary>
        public UIInput m_mobileInput;
        /// <summary>
        /// 发送验证码按钮
        /// </summary>
        public GameObject m_sendSmsBtnGo;
        /// <summary>
        /// 下次发送验证码剩余的秒数标签
        /// </summary>
        public UILabel m_sendSmsLeftSecondsLabel;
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
        /// 用户协议按钮
        /// </summary>
        public GameObject m_userAgreementBtnGo;
        /// <summary>
        /// 用户协议的网站地址
        /// </summary>
        public string m_userAgreementUrl;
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
        /// 当获得验证码时，短信输入框的Y坐标偏移
        /// </summary>
        public float m_smsInputBtmDelta;

        /// <summary>
        /// 发送验证码按钮
        /// </summary>
        private UIButton m_sendSmsBtn;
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
            // The cooldown in LeftSecondsToSendSms is kept on the shared API, not in this view.
            m_authAPI = Singleton<NetManager>.Instance.AuthApi;

            m_sendSmsBtn = m_sendSmsBtnGo.GetComponent<UIButton>();
            // After awake, only Clear and WaitNextSmsSend change the send button's enabled state.
            m_sendSmsBtn.isEnabled = true;

            m_logonBtn = m_logonBtnGo.GetComponent<UIButton>();
            m_logonBtn.isEnabled = true;

            AddClickHandler(m_sendSmsBtnGo, OnClickSendSms);
            AddClickHandler(m_logonBtnGo, OnClickLogon);
            AddClickHandler(m_userAgreementBtnGo, OnClickUserAgreement);
            AddClickHandler(m_clearBtnGo, OnClickClear);

            m_mobileInput.selectAllTextOnFocus = true;
            m_mobileInput.defaultText = "输入您的手机号码";
            m_mobileInput.hideInput = false;

            m_smsInput.hideInput = false;

            EventDelegate.Add(m_mobileInput.onChange, OnMobileInputChange);
            EventDelegate.Add(m_smsInput.onChange, OnSmsInputChange);

            AddClickHandler(m_cancelBtnGo, OnClickCancel);
        }
    


        protected override void onEnable()
        {
            base.onEnable();

            // Clear must run before the cooldown check. It re-enables the send button and hides
            // the label, which WaitNextSmsSend then disables and shows.
            Clear();

            float leftSeconds = m_authAPI.LeftSecondsToSendSms;
            if (leftSeconds > 0)
            {
                StartCoroutine(WaitNextSmsSend(leftSeconds));
            }

            UICamera.selectedObject = m_mobileInput.gameObject;
        }



        protected override void onDestroy()
        {
            base.onDestroy();
        }




        /// <summary>
        /// Moves this whole panel so that target lands at screenPos. The anchor camera turns the
        /// screen point into a world point. The offset from target, with z dropped, is taken into
        /// camera-local space and added to this panel's local position.
        /// </summary>
        private void SetTransInScreenPos(Transform target, Vector2 screenPos)
        {
            Vector2 deltaPos = Vector2.zero;
            deltaPos.x = Screen.width / 2f - screenPos.x;
            deltaPos.y = Screen.height / 2f - screenPos.y;

            Camera camera = Panel.anchorCamera;
            Vector3 viewPortPoint = camera.ScreenToWorldPoint(screenPos);
            // z is zeroed on both points, so only the x and y offset moves the panel.
            viewPortPoint.z = 0;

            Vector3 viewPos = target.position;
            viewPos.z = 0;

            Vector3 targetDistance = camera.transform.InverseTransformVector(viewPortPoint - viewPos);
            targetDistance.z = 0;
            this.Log("把一个Widget移动到屏幕坐标:{0},需进行UI的位移:{1}", screenPos, targetDistance);

            mTrans.localPosition += targetDistance;
        }

        public void Clear()
        {
            m_mobileInput.value = m_mobileInput.defaultText;
            // The code field stays hidden until a send succeeds, so the form starts with only the
            // number.
            m_smsInput.gameObject.SetActive(false);
            m_smsInput.value = string.Empty;
            m_sendSmsBtn.isEnabled = true;
            // Hidden here; WaitNextSmsSend shows it for a countdown and hides it one frame after
            // the countdown ends.
            m_sendSmsLeftSecondsLabel.cachedGameObject.SetActive(false);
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
            m_smsInput.gameObject.SetActive(true);
            // The API's cooldown is read after the send, so the countdown covers the new interval.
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
            m_sendSmsBtn.isEnabled = false;
            float start = Time.realtimeSinceStartup;
            float end = start + seconds;
            float delta = seconds;

            // The label rounds up: 29.2 seconds left shows (30秒), and it still shows 1 until the
            // time is fully gone.
            m_sendSmsLeftSecondsLabel.text = string.Format("({0}秒)", Mathf.CeilToInt(delta).ToString());
            m_sendSmsLeftSecondsLabel.cachedGameObject.SetActive(true);

            while (delta > 0)
            {
                // Waits one frame per loop on real time, so Time.timeScale does not stretch the
                // countdown.
                yield return 1;
                delta = end - Time.realtimeSinceStartup;
                m_sendSmsLeftSecondsLabel.text = string.Format("({0}秒)", Mathf.CeilToInt(delta).ToString());
            }
            m_sendSmsBtn.isEnabled = true;

            // The send button is already enabled when this extra frame passes; the label is hidden
            // only after it.
            yield return 1;
            m_sendSmsLeftSecondsLabel.cachedGameObject.SetActive(false);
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
            // A new number hides and empties the code field, so CheckSmsCode fails until a code is
            // entered again.
            m_smsInput.gameObject.SetActive(false);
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
        /// A valid code is exactly 4 digits. "0042" passes. "-123" and "12a4" fail.
        /// </summary>
        private bool CheckSmsCode()
        {
            string smsCode = m_smsInput.value;
            if (string.IsNullOrEmpty(smsCode))
            {
                return false;
            }
            // Empty and wrong-length codes fail before parsing. NumberStyles.None then rejects any
            // sign, space or non-digit, and the parsed value is not used.
            if(smsCode.Length != 4)
            {
                return false;
            }

            int smsCodeInt = 0;
            if(!int.TryParse(smsCode, System.Globalization.NumberStyles.None, null, out smsCodeInt))
            {
                this.LogWarning("验证码不是4位整数");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 点击发生验证码按钮
        /// </summary>
        private void OnClickSendSms(GameObject go)
        {
            string mobile = m_mobileInput.value;
            if(!GeneralUtils.IsMobile(m_mobileInput.value))
            {
                ShowAlert("手机号码格式错误", 2f);
                return;
            }
            // Guard on the cooldown: while it is above zero, nothing is sent and the seconds left
            // are shown for 1 second.
            float leftSeconds = m_authAPI.LeftSecondsToSendSms;
            if(leftSeconds > 0)
            {
                this.LogError("还剩 {0}秒 才可以发送短信验证码", leftSeconds);
                ShowAlert(string.Format("还剩 {0}秒才可以发送短信验证码哦~", leftSeconds), 1f);
                return;
            }
            ShowAlert("短信验证发送中...", 99f);

            // The 99 second alert above covers the wait; the outcome comes back through
            // OnSmsSendSuccess or OnSmsSendError.
            m_authAPI.SendSmsCodeRequest(GetMobile());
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
            if(!CheckSmsCode())
            {
                ShowAlert("短信验证码格式错误", 2f);
                return;
            }
            // No SetResultView call is made in this view before Login.
            ShowAlert("登录请求中...", 99f);

            //带有验证登录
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
        /// 打开用户协议页面
        /// </summary>
        private void OnClickUserAgreement(GameObject go)
        {
            // Opens the inspector-set address with the platform's default handler.
            Application.OpenURL(m_userAgreementUrl);
        }

        /// <summary>
        /// 归还界面
        /// </summary>
        private void OnClickCancel(GameObject go)
        {
            // Only cancels the request; unlike the other login panels, this view is not popped or
            // hidden here.
            m_authAPI.Cancel();
        }

        public void ShowAlert(string content, float holdDuration)
        {
            Singleton<AlertModule>.Instance.SetPositionRef(m_alertRef);
            Singleton<AlertModule>.Instance.Show(content, holdDuration);
        }
    }
}
