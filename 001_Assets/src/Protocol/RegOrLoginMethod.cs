/*
 * Binds the register-or-login URL to code REG_OR_LOGIN, sent as a POST.
 */
using SolroRel.Net.HttpRpc;

namespace Protocol
{
    /// <summary>
    /// 注册和登录用户
    /// </summary>
    public class RegOrLoginMethod : MethodDescriptor
    {
        public RegOrLoginMethod()
            : base(Methods.Auth_Login, Methods.REG_OR_LOGIN, Method.POST)
        {
        }
    }
}
