/*
 * Methods pairs each RPC method code with a URL from SystemVars.GetHttpRpcUri, and the
 * MethodDescriptor classes pass each pair on together. TokenRequest is the base for requests that
 * need a logged-in user: its token field, sent as "token", is filled by NetApi.RpcCall when empty.
 */
using Assets.Scripts.Defines;

namespace Protocol
{
    public class Methods
    {
        public Methods()
        {

        }

        /// <summary>
        /// 注册或登录的METHOD码
        /// </summary>
        public const short REG_OR_LOGIN = 0;
        /// <summary>
        /// 发送短信验证码的METHOD码
        /// </summary>
        public const short SEND_SMS = 1;
        /// <summary>
        /// 激活产品的METHOD码
        /// </summary>
        public const short PRODUCT_ACTIVE = 2;
        /// <summary>
        /// 刷新UserData数据的请求METHOD码
        /// </summary>
        public const short USER_REFRESH_USER_DATA = 3;
        /// <summary>
        /// 更新用户昵称的METHOD码
        /// </summary>
        public const short USER_NICKNAME_UPDATE = 4;
        /// <summary>
        /// 刷新配置信息
        /// </summary>
        public const short ONLINECONFIG_UPDATE = 5;

        /// <summary>
        /// These URLs are static fields, not constants; they are computed once, when Methods is
        /// first used.
        /// </summary>
        public static string Auth_Login = SystemVars.GetHttpRpcUri("user/registerOrLogin");
        public static string Auth_SendSms = SystemVars.GetHttpRpcUri("user/sendRegisterSms");
        public static string Product_Active = SystemVars.GetHttpRpcUri("activation/activate");
        public static string User_RefreshAll = SystemVars.GetHttpRpcUri("user/refresh");
        public static string User_UpdateNickName = SystemVars.GetHttpRpcUri("user/updateNickName");
        public static string OnlineConfig_Update = SystemVars.GetHttpRpcUri("config/updateOnlineConfig");

        # region 用于下载器

        /// <summary>
        /// Used by the updater, with no method code here.
        /// </summary>
        public static string Updater_App = SystemVars.GetHttpRpcUri("version/check");
        public static string Updater_Prodcut = SystemVars.GetHttpRpcUri("product/checkVersion");

        #endregion
    }

    public class TokenRequest
    {
        [SolroRel.Net.HttpRpc.HttpMember("token")]
        public string token;
    }
}
