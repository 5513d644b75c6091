/*
 * Fetches online configuration as string key/value pairs through the HTTP RPC manager. Update
 * sends an empty UpdateRequest under the method code given at construction. It passes the caller's
 * callback along as user data, and OnUpdateCallback casts that back. A transport error or a result
 * code other than OK reports failure with a null map; otherwise each entry of the JSON result map
 * is converted to its string form.
 */
using SolroRel.Net.HttpRpc;
using SolroRel.Net.HttpRpc.Model;
using Cyvezo.Common;
using System.Collections.Generic;
using UnityEngine;

namespace SolroRel.OnlineConfig
{
    class OnlineConfigService : WebService
    {
        private short _methodCode;

        public OnlineConfigService(short methodCode) : base("OnlineConfig")
        {
            _methodCode = methodCode;
        }

        public void Update(RpcResultDelegate<Dictionary<string, string>> callback)
        {
            UpdateRequest request = new UpdateRequest();

            Singleton<HttpRpcManager>.Instance.Call(_methodCode, request, OnUpdateCallback, callback);
        }

        private void OnUpdateCallback(RpcError rpcError, ResponseMsg msg, object userData)
        {
            RpcResultDelegate<Dictionary<string, string>> callback = userData as RpcResultDelegate<Dictionary<string, string>>;

            if (rpcError != RpcError.None)
            {
                LogError("rpc请求错误:" + rpcError.ToString());
                callback(false, "请求错误", null);
                return;
            }

            UpdateResponseError errorCode = (UpdateResponseError)msg.resultCode;
            if (errorCode != UpdateResponseError.OK)
            {
                callback(false, "请求错误", null);
                return;
            }

            Dictionary<string, string> valueMap = new Dictionary<string, string>();

            foreach (var pair in msg.resultMap)
            {
                // Plain values become their plain text, while nested objects or arrays arrive as
                // their JSON text rather than as flattened keys.
                valueMap.Add(pair.Key, pair.Value.ToString());
            }

            callback(true, null, valueMap);
        }
    }
}
