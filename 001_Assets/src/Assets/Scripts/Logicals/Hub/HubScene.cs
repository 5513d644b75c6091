/*
 * Runs the hub scene. On start it loads the 2D and 3D hub panels. It shows a first-run panel when
 * arriving from startup with the INTRO option off, and it finishes loading either at once or,
 * after a game, through a cleanup coroutine. EnterGame decides whether a product may be played: it
 * refuses during rest time and waits for login through a one-shot logon listener. It then starts
 * the game or opens one of two activation panels. Those panels and the request-progress view are
 * created on first use by getters that the panels call back into through SceneMgr.Current, and
 * DestroyUIs removes them all on unload.
 */
using Common.Assets;
using Cyvezo.Common;
using Cyvezo.NGUI;
using System.Collections;
using UnityEngine;
using Assets.Scripts.Sys.Net;
using Assets.Scripts.UI;
using Assets.Scripts.Logicals.Hub.UI;
using Assets.Scripts.Sys;
using Assets.Scripts.Logicals.Products;
using Protocol.Products;
using Assets.Scripts.Logicals.Games;
using Assets.Scripts.Logicals.OnlineConfig;

namespace Assets.Scripts.Logicals.Hub
{
	// 展馆场景
	class HubScene : Scene
	{
	    /// <summary>
	    /// The 2D and 3D hub panels are created in onStart only if their resources load, so either
	    /// may stay null; OnUnload destroys whichever exist.
	    /// </summary>
	    private HubUIPanel m_panel;
	    private Hub3DUIPanel m_panel3D;

        /// <summary>
        /// Fraction from 0 to 1 shown on the loading screen; WaitFinishLoad sets it to 0.8 and then
        /// to 1.
        /// </summary>
        private float m_progress = 0;//场景加载完成的进度

        /// <summary>
        /// Both APIs are taken from NetManager in onAwake and set to null in onDestroy, so
        /// EnterGame depends on being called between the two.
        /// </summary>
        private AuthenticationAPI m_authAPI;
        private UserAPI m_userAPI;

        /// <summary>
        /// 产品详情ui
        /// </summary>
        private ProductDetailUIPanel m_detailPanel;
        private CheckFirstPanel m_checkFirstPanel;
        /// <summary>
        /// This view and the two activation panels below are loaded on first request by their
        /// getters and reused afterwards; DestroyUIs destroys them and resets the fields, so the
        /// next request loads them again.
        /// </summary>
        private RequestActiveProductUIView m_requestActiveView;//正在请求激活码的ui进度面板

        private ActiveProduct_0_PopupUI m_activeProduct_0_PopupUI;//对应产品没有激活码，但支持试用或是激活
        private ActiveProduct_0_HasCodeUI m_activeProduct_0_HasCodeUI;//对应产品没有激活，还有可用激活码次数时的确认面板

		/// <summary>
		/// Preloads the click and enter-AR sounds; OnUnload unloads the same two.
		/// </summary>
		protected override void onAwake ()
        {
			base.onAwake ();
            Singleton<PlayUISoundModule>.Instance.Load(PlayUISoundModule.SoundType.Click);
            Singleton<PlayUISoundModule>.Instance.Load(PlayUISoundModule.SoundType.EnterAR);
            m_authAPI = Singleton<NetManager>.Instance.AuthApi;
            m_userAPI = Singleton<NetManager>.Instance.UserApi;
        }

        protected override void onStart ()
        {
			base.onStart ();

			// 加载UI
            GameObject ui = null;
            ui = Singleton<AssetLoader>.Instance.LoadResourceGo("UI/Hub/HubUI", true, false);
            if (ui != null)
            {
	            m_panel = ui.AddComponent<HubUIPanel>();
	            m_panel.Show(true);
            }
	        ui = Singleton<AssetLoader>.Instance.LoadResourceGo("UI/Hub/Hub3DUI", true, false);
	        if (ui != null)
	        {
		        m_panel3D = ui.AddComponent<Hub3DUIPanel>();
		        m_panel3D.Show(true);
	        }

	        // The previous scene mode decides two things: arriving from Startup with INTRO false
	        // shows the first-run panel, and arriving from Game takes the slower load path.
	        SceneMgr.Mode mode = Singleton<SceneMgr>.Instance.GetPrevMode ();
	        if(mode == SceneMgr.Mode.Startup && !Singleton<Assets.Scripts.Sys.Options>.Instance.GetBool(Option.INTRO))
	        {
	            ShowCheckFirstPanel();
	        }

            if (mode == SceneMgr.Mode.Game)
            {
                // wait more
                StartCoroutine(WaitFinishLoad());
            }
            else
            {
                // Speed up
                LoadFinish();
            }

            // Only logs the remaining time. For example, 90 seconds left is logged as 90 seconds,
            // that is 1.5 minutes.
            if(Singleton<TimeRestrictionModule>.Instance.IsEnable)
            {
                if(Singleton<TimeRestrictionModule>.Instance.GetIsInRestState())
                {
                    float leftRest = Singleton<TimeRestrictionModule>.Instance.GetLeftRestSeconds();
                    Debug.LogFormat("当前在休息状态，还需休息{0}秒,即{1}分", leftRest, leftRest/60f);
                }
                else
                {
                    float leftRest = Singleton<TimeRestrictionModule>.Instance.LeftPlaySeconds;
                    Debug.LogFormat("还可以娱乐{0}秒,即{1}分", leftRest, leftRest/60f);
                }
            }
        }

        protected override void onDestroy()
        {
            m_userAPI = null;
            m_authAPI = null;
            base.onDestroy();
        }

        protected override void OnUnload()
        {
            // The order is popups first, then hub panels, sounds and the base unload; UnloadFinish
            // runs last so its notice follows all teardown.
            DestroyUIs();
            if(m_panel != null)
            {
                GameObject.Destroy(m_panel.gameObject);
                m_panel = null;
            }
            if (m_panel3D != null)
            {
                GameObject.Destroy(m_panel3D.gameObject);
                m_panel3D = null;
            }
            Singleton<PlayUISoundModule>.Instance.Unload(PlayUISoundModule.SoundType.Click);
            Singleton<PlayUISoundModule>.Instance.Unload(PlayUISoundModule.SoundType.EnterAR);

			base.OnUnload ();

			// [Post the message]
			UnloadFinish ();
		}

        /// <summary>
        /// Waits one frame and sets progress to 0.8. It then collects garbage and unloads unused
        /// resources, waits for the time SetProgress returned, and finally calls LoadFinish and
        /// sets progress to 1.
        /// </summary>
        IEnumerator WaitFinishLoad()
        {
            yield return 1;
            float t = SetProgress(0.8f);

            // recycle
            System.GC.Collect();
            //asset
            Resources.UnloadUnusedAssets();

            yield return new WaitForSeconds(t);

            // [Post the message]
            LoadFinish();
            t = SetProgress(1);
        }

        void AddProgress(float delta)
        {
            m_progress += delta;
            Singleton<LoadingScreenModule>.Instance.SetProgress(m_progress);
        }

        float SetProgress(float p)
        {
            // Returns the loading screen's result for the new value, which WaitFinishLoad uses as
            // the number of seconds to wait.
            m_progress = p;
            return Singleton<LoadingScreenModule>.Instance.SetProgress(m_progress);
        }

        public void EnterGame(string productCode)
        {
            // Rest state is checked first and blocks entry even for a logged-in user with an
            // active product.
            if(Singleton<TimeRestrictionModule>.Instance.GetIsInRestState())
            {
                LogError("还在休息状态，不能进入游戏");
                return;
            }
            // Login is skipped while ReviewLock reports review. Otherwise productCode rides along
            // as listener user data so the logon handler can retry; the callback given to
            // ShowLoginCanvas removes that listener, so a later logon does not start this game.
            if(!m_authAPI.HasLogon && !Logicals.OnlineConfig.OnlineConfigs.ReviewLock.InReview())
            {
                m_authAPI.AddLogonListener(m_authAPI_OnLogon_ThenEnterGame, productCode);
                m_authAPI.ShowLoginCanvas(() =>
                {
                    m_authAPI.RemoveLogonListener(m_authAPI_OnLogon_ThenEnterGame, productCode);
                });
            }
            else
            {
                // The product is looked up before the activation check because both the trial path
                // and the active path start it.
                Logicals.Products.Model.Product product = Singleton<ProductManager>.Instance.GetProduct(productCode);
                if (!m_userAPI.IsProductActive(productCode))
                {
                    // A null result means no usable code remains, so the popup offers trial, scan
                    // activation or purchase, and its trial button starts the game without
                    // activation. Otherwise the has-code panel offers to redeem that code's value,
                    // showing its remaining count.
                    ActivationCodeData data = m_userAPI.FindAvailableActiveCodeByProduct(productCode);
                    if (data == null)
                    {
                        Log("进入游戏：产品未激活或激活码用完，显示激活确认面板");
                        ActiveProduct_0_PopupUI ui = GetActiveProduct_0_PopupUI();
                        ui.Init(productCode, () =>
                        {
                            _StartGame(product);
                        });
                        ui.Show(true);
                    }
                    else
                    {
                        Log("进入游戏：激活码还有{0}次可用，显示有剩余次数的激活面板", data.LeftActiveCount);
                        ActiveProduct_0_HasCodeUI ui = GetActiveProduct_0_HasCodeUI();
                        ui.Init(productCode, data.LeftActiveCount, data.value);
                        ui.Show(true);
                    }
                }
                else
                {
                    _StartGame(product);
                }
            }
        }

        private void _StartGame(Logicals.Products.Model.Product product)
        {
            // GameUtils.StartGame reports whether the launch worked; success plays the enter-AR
            // sound and failure shows an alert instead.
            string gameName = product.GameName;
            if (GameUtils.StartGame(gameName, product.Code))
            {
                Singleton<PlayUISoundModule>.Instance.Play(PlayUISoundModule.SoundType.EnterAR);
            }
            else
            {
                Singleton<AlertModule>.Instance.Show("游戏启动失败!", 3);
            }
        }

        /// <summary>
        /// 请求进入游戏过程中登录成功
        /// </summary>
        /// <param name="userData"></param>
        private void m_authAPI_OnLogon_ThenEnterGame(object userData)
        {
            // Removes itself before retrying, so it runs once per request. EnterGame then
            // re-checks rest state and activation, now with HasLogon true.
            string productCode = userData as string;
            m_authAPI.RemoveLogonListener(m_authAPI_OnLogon_ThenEnterGame, userData);
            EnterGame(productCode);
        }

        void DestroyUIs()
        {
	        // Every panel is null-checked, so this works whether or not each one was ever created.
	        if(m_checkFirstPanel != null)
	        {
		        GameObject.Destroy(m_checkFirstPanel.gameObject);
		        m_checkFirstPanel = null;
	        }
            if(m_detailPanel != null)
            {
                GameObject.Destroy(m_detailPanel.gameObject);
                m_detailPanel = null;
            }
            if(m_requestActiveView != null)
            {
                GameObject.Destroy(m_requestActiveView.gameObject);
                m_requestActiveView = null;
            }
            if (m_activeProduct_0_PopupUI != null)
            {
                GameObject.Destroy(m_activeProduct_0_PopupUI.gameObject);
                m_activeProduct_0_PopupUI = null;
            }
            if (m_activeProduct_0_HasCodeUI != null)
            {
                GameObject.Destroy(m_activeProduct_0_HasCodeUI.gameObject);
                m_activeProduct_0_HasCodeUI = null;
            }
        }

        void ShowCheckFirstPanel()
        {
            // On success the panel's close event is hooked; if the resource is missing, the path
            // is logged and nothing is shown.
            m_checkFirstPanel = Singleton<AssetLoader>.Instance.LoadResourceGo<CheckFirstPanel>("UI/Hub/CheckFirstPanel", true);
			if(m_checkFirstPanel != null)
			{
				m_checkFirstPanel.OnClosed += CheckFirstPanel_OnClosed;
                m_checkFirstPanel.Show(true);
			}
	        else {
				LogError("CheckFirstPanel的ui资源未找到，请进行检查，其path={0}", "UI/Hub/CheckFirstPanel");
	        }
        }

        private void CheckFirstPanel_OnClosed(UIPanelMonoAbstract panel)
        {
	        // Destroying here and nulling the field keeps DestroyUIs from destroying the same
	        // object a second time.
	        Destroy(m_checkFirstPanel.gameObject);
	        m_checkFirstPanel = null;
        }

        /// <summary>
        /// 显示没有激活码时的激活确认
        /// </summary>
        /// <returns></returns>
        public ActiveProduct_0_PopupUI GetActiveProduct_0_PopupUI()
        {
            // On a load failure this returns null and leaves the field null, so the next call
            // tries loading again.
            if(m_activeProduct_0_PopupUI == null)
            {
                m_activeProduct_0_PopupUI = Singleton<AssetLoader>.Instance.LoadResourceGo<ActiveProduct_0_PopupUI>("UI/ActiveProduct/ActiveProduct_0_PopupUI", true);
                if(m_activeProduct_0_PopupUI == null)
                {
                    LogError("加载ActiveProduct_0_PopupUI资源失败");
                    return null;
                }
            }
            return m_activeProduct_0_PopupUI;
        }

        /// <summary>
        /// 显示有激活码时的确认
        /// </summary>
        /// <returns></returns>
        public ActiveProduct_0_HasCodeUI GetActiveProduct_0_HasCodeUI()
        {
            // Same lazy-load rule as the popup getter: the first successful load is cached, and a
            // failure returns null and retries on the next call.
            if (m_activeProduct_0_HasCodeUI == null)
            {
                m_activeProduct_0_HasCodeUI = Singleton<AssetLoader>.Instance.LoadResourceGo<ActiveProduct_0_HasCodeUI>("UI/ActiveProduct/ActiveProduct_0_HasCodeUI", true);
                if (m_activeProduct_0_HasCodeUI == null)
                {
                    LogError("加载ActiveProduct_0_HasCodeUI资源失败");
                    return null;
                }
            }
            return m_activeProduct_0_HasCodeUI;
        }

        /// <summary>
        /// 获取激活提示面板
        /// </summary>
        /// <returns></returns>
        public RequestActiveProductUIView GetRequestActiveView()
        {
            // Both activation panels fetch this view at request time and again in their callbacks,
            // and get the same cached instance both times.
            if(m_requestActiveView == null)
            {
                m_requestActiveView = Singleton<AssetLoader>.Instance.LoadResourceGo<RequestActiveProductUIView>("UI/RequestActiveUI", true);
                if (m_requestActiveView == null)
                {
                    LogError("Init():加载RequestActiveProductUIView资源失败");
                    return null;
                }
            }
            return m_requestActiveView;
        }
	}
}
