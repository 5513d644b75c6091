/*
 * Int enum of three HTTP failure reasons, numbered from zero in order.
 */
namespace SolroRel.Net.Http
{
    public enum Errors : int
    {
        // 网络连接不可用
        NetworkUnavailable = 0,

        // 用户取消
        UserCanceled,

        // 服务器处理出错
        ServerError
    }
}
