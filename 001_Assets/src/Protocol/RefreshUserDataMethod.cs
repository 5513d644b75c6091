/*
 * Binds the user refresh URL to code USER_REFRESH_USER_DATA, sent as a POST.
 */
using SolroRel.Net.HttpRpc;

namespace Protocol
{
    /// <summary>
    /// 刷新用户数据
    /// </summary>
    public class RefreshUserDataMethod : MethodDescriptor
    {
        public RefreshUserDataMethod()
            : base(Methods.User_RefreshAll, Methods.USER_REFRESH_USER_DATA, Method.POST)
        {
        }
    }
}
