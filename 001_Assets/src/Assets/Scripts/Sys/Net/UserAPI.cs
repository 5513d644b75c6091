/*
 * Wraps the user-related web service calls and holds the logged-in user record. OnLogon stores the
 * user. Public methods such as ActiveProduct, RefreshAllData and UpdateNickName call WS_ methods,
 * which build a request from the user's token, send it with RpcCall and pass the caller's delegate
 * as userData. Each response handler casts userData back to that delegate and turns transport
 * errors and result codes into messages. On success m_user is updated and OnUserDataRefreshed is
 * raised. The WS_ methods read m_user directly, so they need OnLogon to have run first.
 */
using System;

using SolroRel.Net.HttpRpc;
using SolroRel.Net.HttpRpc.Model;

using Protocol;

using Assets.Scripts.Debugs;
using Assets.Scripts.Logicals.OnlineConfig;

using Newtonsoft.Json;

using Cyvezo.Common;
using Cyvezo.NGUI;

using Protocol.Products;
using Protocol.User;

namespace Assets.Scripts.Sys.Net
{
    public class UserAPI : NetApi
    {
        public UserAPI()
            : base("User", Log.Net)
        {
        }

        public override void Init()
        {
            base.Init();
        }

        public override void UnInit()
        {
            base.UnInit();
        }

        public global::Assets.Scripts.Sys.Net.Model.User User
        {
            get
            {
                return m_user;
            }
        }

        /// <summary>
        /// 用户是否是内部测试用户
        /// </summary>
        public bool IsInternalTestUser
        {
            get
            {
                if (m_user == null)
                    return false;

                // Test status is decided only by the user's mobile number.
                return Defines.InternalTestUsers.IsTestUserMobile(m_user.Mobile);
            }
        }

        internal void OnLogon(global::Assets.Scripts.Sys.Net.Model.User user)
        {
            m_user = user;

            // Subscribers are notified after the new user is stored, so they read the new data.
            TriggerUserDataRefresh();
        }

        #region 用户资料刷新

        public delegate void UserDataRefreshHandler();
        /// <summary>
        /// Raised after logon, a successful activation, a refresh or a nickname change, and when
        /// activation is asked for a product that is already active.
        /// </summary>
        public event Action OnUserDataRefreshed;

        private void TriggerUserDataRefresh()
        {
            // Checked for null because invoking an event with no subscribers would throw.
            if (OnUserDataRefreshed != null)
                OnUserDataRefreshed();
        }
        #endregion

        #region 对客户端暴露的接口

        public bool IsProductActive(string productCode)
        {
            // 审核版，则任何产品都可以使用
            if (OnlineConfigs.ReviewLock.InReview())
                return true;

            if (m_user == null)
            {
                LogError("用户数据为null，所有产品都认为未激活");
                return false;
            }

            return m_user.IsProductActive(productCode);
        }

        public ActivationCodeData FindAvailableActiveCodeByProduct(string productCode)
        {
            return m_user.FindAvailableActiveCodeByProduct(productCode);
        }

        public void ActiveProduct(string productCode, string qrCode, RpcResultDelegate callback)
        {
            // A product that is already active, including every product during review, gets a
            // success callback and a refresh event without any request.
            if (IsProductActive(productCode))
            {
                LogWarning("ActiveProduct(qrcode) - 产品编号 {0} 已经激活，不需要再进行激活操作", productCode);
                callback(true, string.Empty);

                // 触发用户数据刷新
                TriggerUserDataRefresh();
            }
            else
                WS_ActiveProduct(qrCode, productCode, callback);
        }

        public void UpdateNickName(string newName)
        {
            WS_UpdateUserNickName(newName, UpdateUserNickNameCallback);
        }

        public void RefreshAllData()
        {
            WS_RefreshAllData(OnRefreshAllDataCallback);
        }
        private void OnRefreshAllDataCallback(bool success, string error, UserTotal data)
        {
            // The position is set before either outcome, so both messages use it.
            Singleton<AlertModule>.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50);
            if (!success)
            {
                Singleton<AlertModule>.Instance.Show("刷新失败!" + error, 2);
                return;
            }
            // The refreshed data replaces the user's fields before subscribers are notified, and
            // then the success alert shows.
            m_user.Refresh(data);
            TriggerUserDataRefresh();
            Singleton<AlertModule>.Instance.Show("刷新成功!", 2);
        }

        private void UpdateUserNickNameCallback(bool success, string error, string newName)
        {
            // Failures are dropped here with no message; the response handler has already logged
            // them.
            if (!success)
                return;

            // Uses the name returned by the server, not the one that was requested.
            m_user.NickName = newName;

            // 触发用户数据刷新
            TriggerUserDataRefresh();
        }

        #endregion

        #region Web Service 请求
        private global::Assets.Scripts.Sys.Net.Model.User m_user = null;

        #region 激活产品
        private void WS_ActiveProduct(string qcodeValue, string productCode, RpcResultDelegate callback)
        {
            ActiveProductRequest req = new ActiveProductRequest();
            req.token = m_user.Token;
            req.qcodeValue = qcodeValue;
            req.productCode = productCode;
            req.deviceId = m_user.DeviceId;
            req.platform = CreatePlatform();

            // The caller's delegate travels as userData and is recovered in
            // OnWS_ActiveProductCallback.
            RpcCall<ActiveProductResponse>(2, req, OnWS_ActiveProductCallback, callback);
        }

        private string CreatePlatform()
        {
            // Any platform other than Android and iPhone, including the editor, is reported as
            // "PC".
            UnityEngine.RuntimePlatform platform = UnityEngine.Application.platform;
            if (platform == UnityEngine.RuntimePlatform.Android)
                return "Android";
            else if (platform == UnityEngine.RuntimePlatform.IPhonePlayer)
                return "iOS";
            else
                return "PC";
        }

        private void OnWS_ActiveProductCallback(RpcError requestError, ResponseMsg<ActiveProductResponse> msg, object userData)
        {
            // The cast relies on WS_ActiveProduct having passed an RpcResultDelegate as userData.
            RpcResultDelegate callback = userData as RpcResultDelegate;

            string error = null;
            if (requestError != RpcError.None)
            {
                callback(false, "请求失败:" + requestError.ToString());
                return;
            }

            // resultCode is read as the response's own Errors enum.
            ActiveProductResponse.Errors errorCode = (ActiveProductResponse.Errors)msg.resultCode;
            if (errorCode != ActiveProductResponse.Errors.OK)
            {
                LogError("激活产品失败，error={0},errorMsg = {1}", errorCode.ToString(), msg.resultMsg);
                // WrongActiveCode and ActiveCodeUserUnsuit show the same text; a code not listed
                // here leaves error null.
                switch (errorCode)
                {
                    case ActiveProductResponse.Errors.OK:
                        break;
                    case ActiveProductResponse.Errors.WrongActiveCode:
                        error = "激活码无效";
                        break;
                    case ActiveProductResponse.Errors.UsedActiveCode:
                        error = "激活码已被使用";
                        break;
                    case ActiveProductResponse.Errors.ActiveCodeProductUnsuit:
                        error = "此激活码与当前要激活的产品不符";
                        break;
                    case ActiveProductResponse.Errors.ActiveAlready:
                        error = "当前产品已激活，无法重复激活";
                        break;
                    case ActiveProductResponse.Errors.ActiveCodeUserUnsuit:
                        error = "激活码无效";
                        break;
                }

                callback(false, error);
                return;
            }

            LogDebug("激活产品成功");

            // The user record takes the returned activation code before the event and the success
            // callback, so the caller already sees the product as active.
            m_user.OnActivateProductSuccess(msg.resultMap.activateCode);

            TriggerUserDataRefresh();

            callback(true, null);
        }
        #endregion

        #region 刷新所有资料
        private void WS_RefreshAllData(RpcResultDelegate<UserTotal> callback)
        {
            RefreshUserDataRequest req = new RefreshUserDataRequest();
            req.token = m_user.Token;

            RpcCall<RefreshUserDataResponse>(3, req, OnWS_RefreshAllDataCallback, callback);
        }

        private void OnWS_RefreshAllDataCallback(RpcError rpcError, ResponseMsg<RefreshUserDataResponse> msg, object userData)
        {
            RpcResultDelegate<UserTotal> callback = userData as RpcResultDelegate<UserTotal>;

            if (rpcError != RpcError.None)
            {
                LogError("刷新用户数据请求失败:" + rpcError.ToString());
                // Transport errors get their user-facing text from RpcErrorStringTable, and the
                // data argument is null on every failure.
                callback(false, RpcErrorStringTable.GetRpcError(rpcError), null);
                return;
            }

            // Any non-zero resultCode counts as failure and gets a fixed message instead of
            // resultMsg.
            if (msg.resultCode != 0)
            {
                LogError("刷新用户数据请求失败:" + msg.resultMsg);
                callback(false, "错误", null);
                return;
            }

            LogDebug("刷新用户资料:成功，准备进行回调");

            // Only the user, owned activation codes and activated products are copied into the
            // UserTotal passed on.
            UserTotal total = new UserTotal();
            total.user = msg.resultMap.user;
            total.ownedActivationCodes = msg.resultMap.ownedActivationCodes;
            total.activatedProducts = msg.resultMap.activatedProducts;

            callback(true, null, total);
        }
        #endregion
        #region 更新用户昵称
        private void WS_UpdateUserNickName(string nickName, RpcResultDelegate<string> callback)
        {
            UpdateUserNickNameRequest req = new UpdateUserNickNameRequest();
            req.token = m_user.Token;
            req.nickName = nickName;

            RpcCall<UpdateUserNickNameResponse>(4, req, OnWS_UpdateUserNickNameCallback, callback);
        }

        private void OnWS_UpdateUserNickNameCallback(RpcError rpcError, ResponseMsg<UpdateUserNickNameResponse> msg, object userData)
        {
            RpcResultDelegate<string> callback = userData as RpcResultDelegate<string>;

            if (rpcError != RpcError.None)
            {
                LogError("更新用户昵称请求失败:" + rpcError.ToString());
                callback(false, RpcErrorStringTable.GetRpcError(rpcError), null);
                return;
            }

            // Same two-stage check as the refresh call: transport error first, then result code.
            // On success only the server's nickName is passed on.
            UpdateUserNickNameResponse.Errors errorCode = (UpdateUserNickNameResponse.Errors)msg.resultCode;
            if (errorCode != UpdateUserNickNameResponse.Errors.OK)
            {
                LogError("更新用户昵称回调失败，error={0},errorMsg = {1}", errorCode, msg.resultMsg);
                callback(false, "错误", null);
                return;
            }

            LogDebug("更新用户昵称:成功，准备进行回调");

            callback(true, null, msg.resultMap.nickName);
        }
        #endregion

        #endregion
    }
}
