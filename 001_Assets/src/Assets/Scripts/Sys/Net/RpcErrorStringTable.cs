/*
 * Maps an RpcError to a Chinese message for display. Values without a case, None among them, give
 * null, so callers must handle a null message.
 */
using SolroRel.Net.HttpRpc;

namespace Assets.Scripts.Sys.Net
{
    public class RpcErrorStringTable
    {
        public static string GetRpcError(RpcError error)
        {
            string ret = null;
            switch (error)
            {
                case RpcError.MethodNotFound:
                    ret = "rpc请求的方法未找到。";
                    break;

                case RpcError.NetworkUnavailable:
                    ret = "网络不可用。";
                    break;

                case RpcError.ParamError:
                    ret = "返回的结果结构错误。";
                    break;

                case RpcError.Unknown:
                    ret = "未知错误";
                    break;
            }
            return ret;
        }
    }
}
