/*
 * Singleton that owns the main menu view and the views it opens, and links them to the
 * authentication and user APIs. The constructor loads the main and info views at once. The
 * request-active view and the two activation dialogs are loaded lazily by their getters and
 * cached. When user data refreshes, OnUserTotalRefreshed re-locks or unlocks the play button and
 * refreshes the info panel. OnDestroyInstance destroys every view that was loaded and detaches
 * every handler this class may have added.
 */
using UnityEngine;
using Cyvezo.NGUI;
using Cyvezo.Common;
using Common.Assets;
using Protocol.Products;
using Assets.Scripts.Debugs;
using Assets.Scripts.Sys.Net;
using Assets.Scripts.Sys.Net.Model;
using Assets.Scripts.Sys;

namespace Assets.Scripts.Logicals.Hub.UI
{
    /// <summary>
    /// 主界面UI模块
    /// </summary>
    public class MainUIModule:Singleton<MainUIModule>
    {
        private const string PREFAB_PATH = "UI/MainUI";
        private const string INFO_UIVIEW = "UI/InfoUI";
        private const string REQUEST_ACTIVE_UIVIEW = "UI/RequestActiveUI";

        private const string ACTIVEPRODUCT_0_POPUI= "UI/ActiveProduct/ActiveProduct_0_PopupUI";
        private const string ACTIVEPRODUCT_0_HASCODE_UI = "UI/ActiveProduct/ActiveProduct_0_HasCodeUI";


        private MainUIView m_view;
        private InfoUIView m_infoView;

        private RequestActiveProductUIView m_requestActiveView;
        private ActiveProduct_0_PopupUI m_activeProduct_0_PopupUI;
        private ActiveProduct_0_HasCodeUI m_activeProduct_0_HasCodeUI;
        private AuthenticationAPI m_authAPI;
        private UserAPI m_userAPI;


        #region 生命周期
        /// <summary>
        /// The API references are captured before Init, because Init and the handlers it wires read
        /// them.
        /// </summary>
        public MainUIModule()
        {
            m_authAPI = NetManager.Instance.AuthApi;
            m_userAPI = NetManager.Instance.UserApi;
            Init();
        }

        /// <summary>
        /// If either view fails to load, Init returns early. The user-data subscription and the
        /// initial refresh are then skipped, and the fields after the failure stay null.
        /// </summary>
        private void Init()
        {
            SetLogger(Debugs.Log.MainUIModule);

            //创建主界面
            m_view = AssetLoader.Instance.LoadResourceGo<MainUIView>(PREFAB_PATH);
            if(m_view==null)
            {
                LogError("Init():加载MainUIView资源失败");
                return;
            }
            //创建10000_InfoUIView
            m_infoView = AssetLoader.Instance.LoadResourceGo<InfoUIView>(INFO_UIVIEW);
            if (m_infoView == null)
            {
                LogError("Init():加载InfoUIView资源失败");
                return;
            }
            m_infoView.Show(false);

            // When a session already exists, the UI is filled immediately instead of waiting for
            // the next OnUserDataRefreshed event.
            if (m_authAPI.HasLogon)
            {
                m_authAPI_OnLogon();
                OnUserTotalRefreshed();
            }

            m_userAPI.OnUserDataRefreshed += OnUserTotalRefreshed;
        }

        protected override void OnDestroyInstance()
        {
            if (m_view != null)
            {
                Object.Destroy(m_view.gameObject);
                m_view = null;
            }

            if (m_infoView != null)
            {
                Object.Destroy(m_infoView.gameObject);
                m_infoView = null;
            }

            if (m_requestActiveView != null)
            {
                Object.Destroy(m_requestActiveView.gameObject);
                m_requestActiveView = null;
            }
            if (m_activeProduct_0_PopupUI != null)
            {
                Object.Destroy(m_activeProduct_0_PopupUI.gameObject);
                m_activeProduct_0_PopupUI = null;
            }
            if (m_activeProduct_0_HasCodeUI != null)
            {
                Object.Destroy(m_activeProduct_0_HasCodeUI.gameObject);
                m_activeProduct_0_HasCodeUI = null;
            }
            // Removing a delegate that was never added is a no-op in C#, so these unsubscribes are
            // harmless even if the matching subscription was never made.
            m_userAPI.OnUserDataRefreshed-=OnUserTotalRefreshed;
            m_userAPI = null;
            m_authAPI.OnLogon -= m_authAPI_OnLogon;
            m_authAPI.OnLogon -= m_authAPI_OnLogon_ShowInfo;
            m_authAPI.OnLoginCanceled -= m_authAPI_OnCanceled_ShowInfo;
            m_authAPI = null;

            base.OnDestroyInstance();
        }
#endregion

        /// <summary>
        /// 显示/隐藏
        /// </summary>
        /// <param name="show"></param>
        public void Show(bool show)
        {
            // Each time the menu is shown, the play button's lock state is recomputed for product
            // code 10000.
            if (m_view != null)
            {
                m_view.Show(show);
                if (show)
                {
                    bool lockIt=!CheckAvailable("10000");
                    m_view.LockPlayBtn(lockIt);
                }
            }
        }

        /// <summary>
        /// Loads on first call and caches the result. On load failure it logs, returns null and
        /// leaves the field null, so the next call tries again.
        /// </summary>
        public ActiveProduct_0_PopupUI GetActiveProduct_0_PopupUI()
        {
            if (m_activeProduct_0_PopupUI == null)
            {
                m_activeProduct_0_PopupUI = AssetLoader.Instance.LoadResourceGo<ActiveProduct_0_PopupUI>(ACTIVEPRODUCT_0_POPUI);
                if (m_activeProduct_0_PopupUI == null)
                {
                    LogError("加载ActiveProduct_0_PopupUI资源失败");
                    return null;
                }
            }
            return m_activeProduct_0_PopupUI;
        }
        public ActiveProduct_0_HasCodeUI GetActiveProduct_0_HasCodeUI()
        {
            if (m_activeProduct_0_HasCodeUI == null)
            {
                m_activeProduct_0_HasCodeUI = AssetLoader.Instance.LoadResourceGo<ActiveProduct_0_HasCodeUI>(ACTIVEPRODUCT_0_HASCODE_UI);
                if (m_activeProduct_0_HasCodeUI == null)
                {
                    LogError("加载ActiveProduct_0_HasCodeUI资源失败");
                    return null;
                }
            }
            return m_activeProduct_0_HasCodeUI;
        }

        public RequestActiveProductUIView GetRequestActiveView()
        {
            if (m_requestActiveView == null )
            {
                //创建10000_RequestActiveUIView
                m_requestActiveView = AssetLoader.Instance.LoadResourceGo<RequestActiveProductUIView>(REQUEST_ACTIVE_UIVIEW);
                if (m_requestActiveView == null)
                {
                    LogError("Init():加载RequestActiveProductUIView资源失败");
                    return null;
                }
            }
            return m_requestActiveView;
        }


        /// <summary>
        /// 激活配置检查
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns></returns>
        public bool CheckAvailable(string productCode)
        {
            if (ApplicationMgr.IsTryVersion())
            {
                //在试运行的包中，无条件激活
                return true;
            }

            return m_userAPI.IsProductActive(productCode);
        }

        /// <summary>
        /// 点击【手机客】按钮
        /// </summary>
        public void OnShouJiKeClick()
        {
        }

        /// <summary>
        /// 点击【活善会本】按钮
        /// </summary>
        public void OnHuoShanHuiBenClick()
        {

        }
        //进入AR游戏
        public void EnterARGame(string productCode)
        {
            // Returns without doing anything while the time restriction module reports a rest
            // state.
            if (TimeRestrictionModule.Instance.GetIsInRestState())
            {
                return;
            }

            bool mustActive = true;
            if (ApplicationMgr.IsTryVersion())
            {
                mustActive = false;
            }
            else
            {
                mustActive = !m_userAPI.IsProductActive(productCode);
            }
        }

        /// <summary>
        /// When no session exists, this does not show the panel. It arms one-shot logon and cancel
        /// handlers, and the panel opens only if logon succeeds. Each handler is removed before it
        /// is added, so repeated calls leave at most one copy subscribed.
        /// </summary>
        public void ShowInfoUI(bool show)
        {
            if (show)
            {
                if (!m_authAPI.HasLogon)
                {
                    m_authAPI.OnLogon -= m_authAPI_OnLogon_ShowInfo;
                    m_authAPI.OnLoginCanceled -= m_authAPI_OnCanceled_ShowInfo;
                    m_authAPI.OnLogon += m_authAPI_OnLogon_ShowInfo;
                    m_authAPI.OnLoginCanceled += m_authAPI_OnCanceled_ShowInfo;
                }
                else
                {
                    m_infoView.Show(true);
                }
            }
            else
            {
                m_infoView.Show(false);
            }
        }

        /// <summary>
        /// Removes itself from OnLogon. Init calls it directly when a session already exists.
        /// </summary>
        private void m_authAPI_OnLogon()
        {
            m_authAPI.OnLogon -= m_authAPI_OnLogon;
        }
        private void m_authAPI_OnCanceled()
        {
            m_authAPI.OnLogon -= m_authAPI_OnLogon;
        }

        /// <summary>
        /// Runs once per ShowInfoUI arm. It detaches both one-shot handlers before opening the info
        /// panel.
        /// </summary>
        private void m_authAPI_OnLogon_ShowInfo()
        {
            m_authAPI.OnLogon -= m_authAPI_OnLogon_ShowInfo;
            m_authAPI.OnLoginCanceled -= m_authAPI_OnCanceled_ShowInfo;
            m_infoView.Show(true);
        }
        /// <summary>
        /// Cancelling the login only disarms the pair of handlers, so the info panel stays hidden.
        /// </summary>
        private void m_authAPI_OnCanceled_ShowInfo()
        {
            m_authAPI.OnLogon -= m_authAPI_OnLogon_ShowInfo;
            m_authAPI.OnLoginCanceled -= m_authAPI_OnCanceled_ShowInfo;
        }


        private bool LoggedIn
        {
            get
            {
                return m_authAPI.HasLogon;
            }
        }

        /// <summary>
        /// The play button lock is updated before the user null check, so it still changes when the
        /// user record is missing; only the info panel refresh is skipped.
        /// </summary>
        private void OnUserTotalRefreshed()
        {
            LogDebug("用户账户信息更新");

            bool active = m_userAPI.IsProductActive("10000");
            LogDebug($"产品激活与否={active}");
            m_view.LockPlayBtn(!active);

            User info = m_userAPI.User;
            if (info == null)
            {
                LogError("竟然UserTotal=null");
                return;
            }
            m_infoView.Refresh(info);
        }
    }
}
