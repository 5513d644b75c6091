/*
 * Abstract result base with code and message; the generic layer adds a typed payload, and
 * JsonObjectResult fixes that payload to a JSON object.
 */
using System;
using Newtonsoft.Json.Linq;
using Cyvezo.Common;

namespace SolroRel.Net.HttpRpc
{
    public abstract class CommonResult
    {
        public int resultCode;
        public String resultMsg;
    }

    public abstract class CommonResult<T> : CommonResult
    {
        public T resultMap;
    }

    public class JsonObjectResult : CommonResult<JObject>
    {
    }

}
