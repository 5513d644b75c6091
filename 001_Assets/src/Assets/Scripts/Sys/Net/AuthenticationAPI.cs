/*
 * Handles phone-number login. It asks the server for an SMS code, then sends the mobile number and
 * code to log in. It keeps the logged-in User and a logon flag, and saves that user as JSON under
 * the PlayerPrefs key "_AUTH_" so the next start logs in without the network. Init subscribes to
 * UserApi's refresh event, then either marks a trial build as logged on or restores the saved
 * user. Every successful login, whether from the server, a test user or saved prefs, goes through
 * TriggerOnLogon, which raises OnLogon and then the AddLogonListener listeners. SMS and login
 * results go to the popup set through SetResultView, else to the login view built from the
 * RegisterUI prefab.
 */
using Assets.Scripts.Debugs;
using Assets.Scripts.Defines;
using Assets.Scripts.Logicals.Login.UI;
using Assets.Scripts.Sys.Net.Model;
using SolroRel.Net.HttpRpc;
using SolroRel.Net.HttpRpc.Model;
using Common.Assets;
using Protocol;
using Protocol.User;
using Cyvezo.Common;
using Cyvezo.Common.Utils;
using Cyvezo.NGUI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Sys.Net
{
    public class AuthenticationAPI : NetApi
    {
        /// <summary>
        /// Seconds that must pass after an SMS request is sent before another is allowed;
        /// LeftSecondsToSendSms counts down from this.
        /// </summary>
        private const int SMS_INTERVAL = 60;

        /// <summary>
        /// Resources path of the prefab that GetView loads as the LoginUIView; the view is created
        /// once and cached in m_view.
        /// </summary>
        private const string UIPrefabPath = "UI/RegisterUI";

        private LoginUIView m_view;

        /// <summary>
        /// The login popup that set itself to get the SMS and login results (RegisterUIPanel while
        /// it is open); when none, the results go to m_view.
        /// </summary>
        private ILoginResultView m_resultView;

        /// <summary>
        /// The user set by a server login, a test login or LoadPrefs; Logout sets it back to null,
        /// and SavePrefs serializes it.
        /// </summary>
        private User m_user;
        /// <summary>
        /// True once logged on by any path, trial build included; while set, Login and
        /// SendSmsCodeRequest refuse to run.
        /// </summary>
        private bool m_logon;

        /// <summary>
        /// realtimeSinceStartup when the last SMS request was sent. Starting at float.MinValue
        /// makes the remaining time hugely negative, so the first SMS may be sent at once.
        /// </summary>
        private float m_sentSmsTime;

        /// <summary>
        /// True only while OnLogon handlers run, so a user-data refresh they raise in the same call
        /// does not re-save prefs; UserApi_OnUserDataRefreshed reads it.
        /// </summary>
        private bool m_ignoreUserApiEvent_UserDataRefreshed;

        public delegate void LogonDelegate(object userData);
        /// <summary>
        /// Pairs a LogonDelegate with the userData handed back to it when Fire runs; m_callback and
        /// m_userData come from EventListener.
        /// </summary>
        private class LogonListener : EventListener<LogonDelegate>
        {
            public void Fire()
            {
                m_callback(m_userData);
            }
        }
        /// <summary>
        /// Listeners for a finished logon, kept in the order added; FireLogonEvent calls them after
        /// the OnLogon event.
        /// </summary>
        private List<LogonListener> m_logonListeners = new List<LogonListener>();


        /// <summary>
        /// 登录成功的事件
        /// </summary>
        public event Action OnLogon;

        /// <summary>
        /// Callback from the latest ShowLoginCanvas call; Cancel runs it before OnLoginCanceled.
        /// Logout leaves it null.
        /// </summary>
        private Action m_loginCancelCallback;
        /// <summary>
        /// 取消登录的事件
        /// </summary>
        public event Action OnLoginCanceled;

        private class LoginCancelListener : EventListener<Action>
        {
            public void Fire()
            {
                m_callback();
            }
        }

        /// <summary>
        /// Only passes the API name and the Net logger to NetApi; nothing is loaded or sent until
        /// Init.
        /// </summary>
        public AuthenticationAPI()
            : base("Authentication", Log.Net)
        {
            //初始假设没有登录
            m_logon = false;
            //初始化属性
            m_sentSmsTime = float.MinValue;
        }

        public bool HasLogon
        {
            get
            {
                return m_logon;
            }
        }

        public User User
        {
            get
            {
                return m_user;
            }
        }

        /// <summary>
        /// 距离下次允许发送验证码短信还剩余多少秒
        /// </summary>
        public float LeftSecondsToSendSms
        {
            get
            {
                // Example: an SMS sent at t=100 s leaves 60 - 30 = 30 seconds at t=130 s; at t=175
                // s the result is -15, so CanSendSms is true.
                float timeSpan = Time.realtimeSinceStartup - m_sentSmsTime;
                float leftSec = SMS_INTERVAL - timeSpan;
                return leftSec;
            }
        }

        /// <summary>
        /// 是否能发送验证码短信
        /// </summary>
        public bool CanSendSms
        {
            get
            {
                // Zero or less means the interval has passed, so exactly 60 seconds after sending
                // already allows a new SMS.
                return LeftSecondsToSendSms <= 0;
            }
        }

        /// <summary>
        /// Reads NetManager.Instance.UserApi, so UserApi must already exist. OnLogon handlers must
        /// be attached before this call, because LoadPrefs can raise OnLogon here.
        /// </summary>
        public override void Init()
        {
            base.Init();

            NetManager.Instance.UserApi.OnUserDataRefreshed += UserApi_OnUserDataRefreshed;

            // A trial build counts as logged on with m_user left null; no OnLogon event is raised
            // and nothing is saved.
            if (ApplicationMgr.IsTryVersion())
            {
                LogInfo("试用版，直接认为登录成功");
                m_logon = true;
            }
            else
            {
                //尝试自动登录
                LoadPrefs();
            }
        }

        /// <summary>
        /// 发送登录访问网络时的验证码
        /// </summary>
        /// <param name="mobile"></param>
        public void SendSmsCodeRequest(string mobile)
        {
            // While logged on nothing is sent and no SMS result reaches the view.
            if (m_logon)
            {
                LogError("已经登录，不允许发送短信验证码请求");
            }
            else if (InternalTestUsers.IsTestUserMobile(mobile))
            {
                LogInfo("是测试用户，直接跳过短信验证码的发送");
                _OnSmsCallback(true, null);
            }
            else
            {
                // The timer starts when the request goes out, not when the server answers, so a
                // failed request still blocks a resend for SMS_INTERVAL seconds.
                WS_SendSms(mobile, _OnSmsCallback);
                m_sentSmsTime = Time.realtimeSinceStartup;
            }
        }

        /// <summary>
        /// Clears the login state and the saved "_AUTH_" entry, so the next Init will not log in
        /// from prefs. It then shows a centered notice and reopens the login canvas with no cancel
        /// callback; no event is raised for the logout.
        /// </summary>
        public void Logout()
        {
            m_logon = false;
            m_user = null;

            //清除本地保存的数据
            PlayerPrefs.DeleteKey("_AUTH_");

            AlertModule.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50);
            AlertModule.Instance.Show("登出成功", 1f);
            LogDebug("登出成功");
            ShowLoginCanvas(null);

        }

        /// <summary>
        /// 登录到网络服务器
        /// </summary>
        /// <param name="mobile">手机号</param>
        /// <param name="smsCode">短信验证码</param>
        public void Login(string mobile, string smsCode)
        {
            // A second login is rejected with only a logged error; Logout has to come first.
            if (m_logon)
            {
                LogError("Login() - 已经是登录状态，不能再登录，请先登出");
                return;
            }

            // Test mobiles never reach the server. A matching code logs in with the built-in test
            // user data, and any other code reports a wrong SMS code to the result view.
            if (InternalTestUsers.IsTestUserMobile(mobile))
            {
                if (InternalTestUsers.IsTestUser(mobile, smsCode))
                {
                    LogInfo("是测试用户，直接跳过网络认证");
                    _OnLoginCallback(true, null, InternalTestUsers.GetTestUserData(mobile));
                } 
                else
                {
                    ReportLoginFail("短信验证码错误");
                }
            }
            else
            {
                // The normal path: the server reply comes back through OnWS_LogonCallback into
                // _OnLoginCallback.
                WS_Login(mobile, smsCode, _OnLoginCallback);
            }
        }

        #region 网络服务
       
        /// <summary>
        /// 取消登录
        /// </summary>
        public void Cancel()
        {
            // Order: hide the view, run the ShowLoginCanvas callback, then raise OnLoginCanceled.
            // The callback is not cleared here, so it runs on every Cancel until ShowLoginCanvas
            // replaces it.
            if (m_view != null)
            {
                m_view.Show(false);
            }
            if (m_loginCancelCallback != null)
            {
                m_loginCancelCallback();
            }
            if (OnLoginCanceled != null)
            {
                OnLoginCanceled();
            }
        }

        public void ShowLoginCanvas(Action onCancelCallback)
        {
            // Replaces any earlier cancel callback, a null one included.
            m_loginCancelCallback = onCancelCallback;

            //显示登录注册界面
            LoginUIView view = GetView();
            // Null when the prefab failed to load; GetView has already logged that.
            if (view != null)
            {
                view.Show(true);
            }

        }

        /// <summary>
        /// A login popup opened through NGUIManager sets itself here to get the SMS and login
        /// results while it is open.
        /// </summary>
        public void SetResultView(ILoginResultView view)
        {
            m_resultView = view;
        }

        /// <summary>
        /// Clears only when the given view is the current one, so a popup closing after another
        /// took its place does not remove the newer one.
        /// </summary>
        public void ClearResultView(ILoginResultView view)
        {
            if (m_resultView == view)
            {
                m_resultView = null;
            }
        }

        #endregion Public functions

        #region 事件

        /// <summary>
        /// Same as passing null userData; removal must then also pass null to match.
        /// </summary>
        public void AddLogonListener(LogonDelegate callback)
        {
            AddLogonListener(callback, null);
        }

        /// <summary>
        /// The listener is added only if List.Contains, which compares with the listener's Equals,
        /// finds no match.
        /// </summary>
        public void AddLogonListener(LogonDelegate callback, object userData)
        {
            var listener = new LogonListener();
            listener.Callback = callback;
            listener.UserData = userData;

            if (!m_logonListeners.Contains(listener))
            {
                m_logonListeners.Add(listener);
            }
        }

        public bool RemoveLogonListener(LogonDelegate callback)
        {
            return RemoveLogonListener(callback, null);
        }

        /// <summary>
        /// Builds a new listener with the same callback and userData and hands it to List.Remove,
        /// which matches by Equals; returns whether one was removed.
        /// </summary>
        public bool RemoveLogonListener(LogonDelegate callback, object userData)
        {
            var listener = new LogonListener();
            listener.Callback = callback;
            listener.UserData = userData;
            return m_logonListeners.Remove(listener);
        }

        private void FireLogonEvent()
        {
            // Iterates over a copy, so a listener that adds or removes listeners while firing does
            // not break the loop.
            var listeners = m_logonListeners.ToArray();
            foreach (var _listener in listeners)
            {
                _listener.Fire();
            }
        }

        #endregion 事件

        #region Private functions

        /// <summary>
        /// Saves the refreshed user to prefs, except for refreshes raised while OnLogon handlers
        /// are running.
        /// </summary>
        private void UserApi_OnUserDataRefreshed()
        {
            //说明是登录成功后自动刷新的userdata，是需要重新保存本地数据的
            if (!m_ignoreUserApiEvent_UserDataRefreshed)
            {
                SavePrefs();
            }
        }

        /// <summary>
        /// 保存账户信息到本地
        /// </summary>
        private void SavePrefs()
        {
            // Nothing is written without a user, or when serialization gives null or empty; any
            // earlier saved entry then stays.
            if (m_user == null)
            {
                return;
            }

            String json = m_user.GetSerializedString();
            if (String.IsNullOrEmpty(json))
            {
                return;
            }

            PlayerPrefs.SetString("_AUTH_", json);
            LogDebug("SavePrefs,保存用户账号信息成功");
        }

        /// <summary>
        /// 从本地加载账户信息。如果本地有数据，会直接登录
        /// </summary>
        private void LoadPrefs()
        {
            // When "_AUTH_" holds a JSON string that cannot become a User, the entry is deleted so
            // later starts skip it. On success the user counts as logged on and OnLogon fires
            // during Init.
            String json = PlayerPrefs.GetString("_AUTH_", String.Empty);
            if (!String.IsNullOrEmpty(json))
            {
                m_user = User.ReadFromString(json);
                if (m_user == null)
                {
                    LogError("LoadPrefs()失败，无法转换成User对象");
                    PlayerPrefs.DeleteKey("_AUTH_");
                    return;
                }

                m_logon = true;
                LogDebug("从本地登录成功:{0}", m_user.Id);

                TriggerOnLogon();
            }
            else
            {
                LogDebug("LoadPrefs():无数据，本地登录跳过");
            }

        }

        /// <summary>
        /// 通知登录成功，可以正常登录后续操作了
        /// </summary>
        private void TriggerOnLogon()
        {
            //只要登录成功，就去刷新加载一次userdata
            m_ignoreUserApiEvent_UserDataRefreshed = true;
            // OnLogon handlers run with the flag set. The flag is cleared before the
            // AddLogonListener listeners run, so refreshes they raise do save.
            if (OnLogon != null)
            {
                OnLogon();
            }
            m_ignoreUserApiEvent_UserDataRefreshed = false;

            // The listeners of AddLogonListener (e.g. the hub's "enter the game after login") run
            // after OnLogon, when UserApi already holds the new user.
            FireLogonEvent();
        }

        // 登录回调
        private void _OnLoginCallback(bool success, string error, UserTotal userTotal)
        {
            // Order: store the user, save prefs, tell the result view, then raise the logon
            // events. A view's OnLoggedIn therefore runs before any OnLogon handler.
            if (success)
            {
                m_user = new User(userTotal);
                m_logon = true;

                SavePrefs();

                ILoginResultView view = GetResultView();
                if (view != null)
                {
                    view.OnLoggedIn();
                }
                TriggerOnLogon();
            }
            else
            {
                ReportLoginFail(error);
            }
        }

        /// <summary>
        /// With no popup and no login view, the error is only logged as a warning.
        /// </summary>
        private void ReportLoginFail(string error)
        {
            ILoginResultView view = GetResultView();
            if (view != null)
            {
                view.OnLoginFail(error);
            }
            else
            {
                LogWarning("登录失败，但没有登录界面显示结果:{0}", error);
            }
        }

        //发送短信访问回调
        private void _OnSmsCallback(bool success, string error)
        {
            // The popup set through SetResultView takes the result first, then the login view;
            // with neither, the result is only logged.
            ILoginResultView view = GetResultView();
            if (view == null)
            {
                LogWarning("短信发送结果没有登录界面显示:success={0},error={1}", success, error);
            }
            else if (success)
            {
                view.OnSmsSendSuccess();
            }
            else
            {
                view.OnSmsSendError(error);
            }
        }

        /// <summary>
        /// The popup that set itself, else the login view (null when neither exists).
        /// </summary>
        private ILoginResultView GetResultView()
        {
            if (m_resultView != null)
            {
                return m_resultView;
            }
            if (m_view != null)
            {
                return m_view;
            }
            return null;
        }

        #endregion Private functions

        #region Private functions - UI

        /// <summary>
        /// Loads the prefab once and caches the view. A failed load leaves m_view null, so the next
        /// call tries to load it again.
        /// </summary>
        private LoginUIView GetView()
        {
            if (m_view != null)
            {
                return m_view;
            }

            //登录界面的UICanvas ，需要先加载解析布局信息再生成UI

            m_view = AssetLoader.Instance.LoadResourceGo<LoginUIView>(UIPrefabPath, true, false);
            if (m_view == null)
            {
                LogError("GetView() - 加载LoginUIView ui资源失败");
                return null;
            }
         
            return m_view;

        }

        #endregion Private functions - UI

        #region Private functions - 网络服务

        private void WS_Login(string mobile, string smsCode, RpcResultDelegate<UserTotal> callback)
        {
            // Without a callback nothing is sent.
            if (callback == null)
            {
                LogError("Login() - 必须提供回调函数");
                return;
            }

            var request = CreateLogonRequest(mobile, smsCode);

            // The result callback travels as the RPC userData and is read back in
            // OnWS_LogonCallback.
            RpcCall<LogonResponse>(Methods.REG_OR_LOGIN, request, OnWS_LogonCallback, callback);

            LogDebug("发出登录请求：手机号,{0}", mobile);
        }

        private void OnWS_LogonCallback(RpcError rpcError, ResponseMsg<LogonResponse> msg, object userData)
        {
            // userData is the RpcResultDelegate given to WS_Login.
            RpcResultDelegate<UserTotal> callback = userData as RpcResultDelegate<UserTotal>;

            // Transport errors reach the callback with a null message.
            if (rpcError != RpcError.None)
            {
                LogError("登录请求失败:" + rpcError);
                callback(false, null, null);
                return;
            }

            // resultCode is read as LogonResponse.Errors. Only WrongSmsCode gets a message; any
            // other non-OK code passes null.
            var error = (LogonResponse.Errors)msg.resultCode;
            if (error != LogonResponse.Errors.OK)
            {
                LogError("登录回调错误：error={0},errorMsg = {1}", error, msg.resultMsg);
                String message = null;
                switch (error)
                {
                    case LogonResponse.Errors.WrongSmsCode:
                        message = "错误的短信验证码";
                        break;
                }
                callback(false, message, null);
                return;
            }
            
            LogDebug("登录成功");

            // Copies the four response fields into a UserTotal, the form that User and the saved
            // prefs use.
            UserTotal userTotal = new UserTotal();
            userTotal.user = msg.resultMap.user;
            userTotal.auth = msg.resultMap.auth;
            userTotal.activatedProducts = msg.resultMap.activatedProducts;
            userTotal.ownedActivationCodes = msg.resultMap.ownedActivationCodes;

            LogDebug(userTotal.user != null ? userTotal.user.ToString() : String.Empty);

            callback(true, null, userTotal);
        }

        private LogonRequest CreateLogonRequest(string mobile, string smsCode)
        {
            LogonRequest request = new LogonRequest();
            request.mobile = mobile;
            request.smsCode = smsCode;
            // The same SystemInfo id that User stores as DeviceId and that IsProductActive
            // compares against.
            request.deviceId = SystemInfo.deviceUniqueIdentifier;
            request.deviceName = SystemInfo.deviceName;

            // Android and iPhone players map to "Android" and "iOS"; every other runtime, editors
            // included, is sent as "PC".
            var platform = Application.platform;
            if (platform == RuntimePlatform.Android)
            {
                request.platform = "Android";
            }
            else if (platform == RuntimePlatform.IPhonePlayer)
            {
                request.platform = "iOS";
            }
            else
            {
                request.platform = "PC";
            }

            // Device model followed by a semicolon.
            request.userAgent = SystemInfo.deviceModel + ";";
            request.version = Application.version;

            return request;
        }

        private void WS_SendSms(string mobile, RpcResultDelegate callback)
        {
            // Without a callback nothing is sent.
            if (callback == null)
            {
                LogError("SendSmsRequest() - 必须提供回调函数");
                return;
            }

            var request = new SmsCodeRequest();
            request.mobile = mobile;

            LogDebug("准备向手机号 {0} 发送短信验证码请求", mobile);
            RpcCall<SmsCodeResponse>(Methods.SEND_SMS, request, OnWS_SendSmsCallback, callback);
        }

        private void OnWS_SendSmsCallback(RpcError rpcError, ResponseMsg<SmsCodeResponse> response, object userData)
        {
            if (rpcError != RpcError.None)
            {
                // A transport error maps to a fixed "request failed" message for the view.
                RpcResultDelegate callback = userData as RpcResultDelegate;
                callback(false, "请求失败");
                LogError("发送短信的请求失败:" + rpcError);
            }
            else
            {
                // Only SERVER_ERROR and TOO_SHORT get a message; any other non-OK code passes
                // null.
                var code = (SmsCodeResponse.Errors)response.resultCode;
                RpcResultDelegate callback = userData as RpcResultDelegate;
                if (code != SmsCodeResponse.Errors.OK)
                {
                    LogError("发送验证码回调失败，error={0},errorMsg = {1}", code, response.resultMsg);
                    String errorMsg = null;

                    switch (code)
                    {
                        case SmsCodeResponse.Errors.SERVER_ERROR:
                            errorMsg = "服务器未知错误";
                            break;

                        case SmsCodeResponse.Errors.TOO_SHORT:
                            errorMsg = "发送间隔太短";
                            break;

                    }

                    callback(false, errorMsg);
                }
                else
                {
                    LogDebug("发送短信验证码请求的反馈成功");
                    callback(true, null);
                }
            }
        }

        #endregion Private functions - 网络服务

    }
}
