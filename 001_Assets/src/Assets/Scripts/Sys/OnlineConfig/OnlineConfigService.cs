/*
 * Fetches the online configuration through an HTTP RPC call and hands it to a caller's delegate as
 * a string dictionary. Update sends an empty request and passes the caller's delegate as the
 * call's user data. OnUpdateCallback recovers that delegate and reports failure for a transport
 * error or a non-OK result code. Otherwise it copies every entry of the response map, converting
 * each value to its string form.
 */
using SolroRel;
using SolroRel.Net.HttpRpc;
using SolroRel.Net.HttpRpc.Model;
using Newtonsoft.Json.Linq;
using Assets.Scripts.Defines;
using System.Collections.Generic;

namespace Assets.Scripts.Sys.OnlineConfig
{
    class OnlineConfigService : WebService
    {

        public OnlineConfigService() : base("OnlineConfig")
        {

        }

        public void Update(RpcResultDelegate<Dictionary<string, string>> callback)
        {
            Protocol.OnlineConfig.UpdateRequest updateReqest = new Protocol.OnlineConfig.UpdateRequest();
            // The caller's delegate travels as user data, so the service stores no per-call state
            // and overlapping calls each reach their own callback.
            Cyvezo.Common.Singleton<HttpRpcManager>.Instance.Call(5, updateReqest, OnUpdateCallback, callback);
        }

        private void OnUpdateCallback(RpcError rpcError, ResponseMsg msg, object userData)
        {
            var callback = userData as RpcResultDelegate<Dictionary<string, string>>;
            if (rpcError != RpcError.None)
            {
                LogError("rpc请求错误:" + rpcError.ToString());
                callback(false, "请求错误", null);
                return;
            }
            // Any result code other than OK counts as failure, with the same message as a
            // transport error and a null dictionary.
            var errorCode = (Protocol.OnlineConfig.UpdateResponseError)msg.resultCode;
            if (errorCode != Protocol.OnlineConfig.UpdateResponseError.OK)
            {
                callback(false, "请求错误", null);
                return;
            }
            var dict = new Dictionary<string, string>();
            foreach (var pair in msg.resultMap)
            {
                dict.Add(pair.Key, pair.Value.ToString());
            }
            callback(true, null, dict);
        }

    }
}
