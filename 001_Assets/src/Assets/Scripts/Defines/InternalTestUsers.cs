/*
 * Internal test accounts: a number listed here would skip the SMS and the server login
 * (AuthenticationAPI). This build lists none: every login goes through the server's SMS check
 * (no test account may be added to pass the login gate).
 */
using Protocol.User;

namespace Assets.Scripts.Defines
{
    public static class InternalTestUsers
    {
        /// <summary>
        /// 是否是内部测试用户的手机号
        /// </summary>
        public static bool IsTestUserMobile(string mobile)
        {
            return false;
        }

        /// <summary>
        /// 手机号和验证码是否是内部测试用户的
        /// </summary>
        public static bool IsTestUser(string mobile, string smsCode)
        {
            return false;
        }

        /// <summary>
        /// 内部测试用户的数据，没有则为null
        /// </summary>
        public static UserTotal GetTestUserData(string mobile)
        {
            return null;
        }
    }
}
