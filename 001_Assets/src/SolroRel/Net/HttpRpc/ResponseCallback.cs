using SolroRel.Net.HttpRpc.Model;

namespace SolroRel.Net.HttpRpc
{
    // 对HTTP请求的响应回调
    public delegate void ResponseCallback(
        RpcError error,
        ResponseMsg msg,
        object userData);

    // 返回类型为泛型的回调
    public delegate void ResponseCallback<T>(
        RpcError error,
        ResponseMsg<T> msg,
        object userData);
}
