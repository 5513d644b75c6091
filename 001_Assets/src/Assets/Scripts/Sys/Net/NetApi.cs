/*
 * Base for the app's network APIs. RpcCall sends a request through HttpRpcManager, and for any
 * TokenRequest with an empty token it first fills in the logged-in user's token. When a token is
 * needed but NetManager, the logon or the user is missing, it logs an error and returns false
 * without sending.
 */
using SolroRel.Net.HttpRpc;
using SolroRel.Net.HttpRpc.Model;
using Protocol;
using Cyvezo.Common;
using System;

namespace Assets.Scripts.Sys.Net
{
    public abstract class NetApi : global::Common.Net.NetAPI
    {
        public NetApi(string name, Logger logger)
            : base(name, logger)
        {
        }

        protected bool RpcCall<T>(short methodCode, object parameters, ResponseCallback<T> callback, object userData = null)
            where T : class
        {
            // A token already set on the request is sent as is.
            if (parameters is TokenRequest)
            {
                TokenRequest tr = parameters as TokenRequest;
                if (String.IsNullOrEmpty(tr.token))
                {
                    if (!NetManager.HasInstance)
                    {
                        LogError("发出的请求是需要token的，但NetManager没有实例");
                        return false;
                    }
                    var netMgr = NetManager.Instance;

                    if (!netMgr.AuthApi.HasLogon)
                    {
                        LogError("发出的请求是需要token的，但尚未登录");
                        return false;
                    }

                    if (netMgr.UserApi == null || netMgr.UserApi.User == null)
                    {
                        LogError("发出的请求是需要token的，UserApi=null或UserApi.User=null");
                        return false;
                    }

                    // The token is taken from UserApi's User, not from AuthApi's.
                    tr.token = netMgr.UserApi.User.Token;
                }
            }

            return HttpRpcManager.Instance.Call(methodCode, parameters, callback, userData);
        }
    }
}
