using Cyvezo.Common;

namespace SolroRel.Net.HttpRpc
{
    // RPC执行完毕的结果回调
    public delegate void WebRPCContentDelegate(AsyncCallResult<string> result, object userData);
}
