namespace SolroRel.Net.HttpRpc
{
    public enum RpcError : int
    {
        /// <summary>
        /// 成功，没有错误
        /// </summary>
        None = 0,

        /// <summary>
        /// 网络不可用
        /// </summary>
        NetworkUnavailable,

        /// <summary>
        /// 服务器处理出错
        /// </summary>
        RequestError,

        /// <summary>
        /// 方法找不到
        /// </summary>
        MethodNotFound,

        /// <summary>
        /// 传入的参数错误，无法解析出响应的参数
        /// </summary>
        ParamError,

        /// <summary>
        /// 未知的错误
        /// </summary>
        Unknown
    }
}
