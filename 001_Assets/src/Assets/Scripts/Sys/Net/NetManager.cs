/*
 * Singleton that owns the AuthenticationAPI and UserAPI. OnInit sets the Net logger and creates
 * both APIs. It then initializes UserAPI and hooks AuthenticationAPI.OnLogon before initializing
 * AuthenticationAPI, so a login restored from prefs during that Init already reaches UserAPI.
 */
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Net
{
    /// <summary>
    /// 网络管理类。
    /// 使用前，需要初始化：Init();
    /// 
    /// </summary>
    public class NetManager : Singleton<NetManager>
    {
        private AuthenticationAPI m_authApi;
        private UserAPI m_userApi;

        public NetManager()
        {
        }

        protected override void OnInit(object param)
        {
            base.OnInit(param);

            //设置log的输出

            Cyvezo.Common.Logger logger = global::Assets.Scripts.Debugs.Log.Net;
            SetLogger(logger);

            m_authApi = new AuthenticationAPI();
            m_userApi = new UserAPI();

            m_userApi.Init();
            m_authApi.OnLogon += m_authAPI_OnLogon;
            m_authApi.Init();
        }

        protected override void OnUnInit()
        {
            m_authApi = null;
            m_userApi = null;
            base.OnUnInit();
        }

        public AuthenticationAPI AuthApi
        {
            get
            {
                return m_authApi;
            }
        }

        public UserAPI UserApi
        {
            get
            {
                return m_userApi;
            }
        }

        /// <summary>
        /// Hands the user who has just logged on to UserAPI.
        /// </summary>
        private void m_authAPI_OnLogon()
        {
            m_userApi.OnLogon(m_authApi.User);
        }
    }
}
