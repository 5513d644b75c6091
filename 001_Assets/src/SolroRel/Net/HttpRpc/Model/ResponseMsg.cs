/*
 * Reply shapes for an RPC call: a result code, a message, and a payload map held either as a JSON
 * object or as a typed T.
 */
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace SolroRel.Net.HttpRpc.Model
{
    public class ResponseMsg
    {
        public int resultCode;
        public String resultMsg;
        public JObject resultMap;
    }

    public class ResponseMsg<T>
    {
        public int resultCode;
        public String resultMsg;
        public T resultMap;
    }
}
