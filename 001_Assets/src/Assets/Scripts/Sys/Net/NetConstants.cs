/*
 * Network constants; here, only the interval for refreshing user data automatically after login.
 */
namespace Assets.Scripts.Sys.Net
{
    public class NetConstants
    {
        /// <summary>
        /// 当登录成功后，自动刷新用户数据的时间间隔
        /// </summary>
        public const float REFRESH_USERDATA_INTERVAL = 60f;
    }
}
