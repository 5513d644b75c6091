/*
 * HTTP request outcome codes, where None (zero) means no error occurred.
 */
namespace SolroRel.Net.Http
{
    public enum HttpError : int
    {
        None = 0,

        // 网络连接不可用
        NetworkUnavailable = 1,

        // Url未提供或不合法
        UrlNotValid = 2,

        // 服务器出错，没有服务
        ResultError = 3
    }
}
