/*
 * Runs the card AR game. Init takes the product code as its startup parameter, loads the product's
 * dep.all dependency file, starts a CardAR on the product's AR database and sets the display data.
 * When the AR start callback reports success, it pushes the scan UI, subscribes to tracking
 * events, loads the sounds and marks loading finished. A missing code, a failed dependency load or
 * an AR start error each shows an alert and exits to the Hub. While the game runs, only the five
 * most recently loaded card resources stay in memory. UnInit undoes these steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Logicals.ARplay.UI;
using Assets.Scripts.Logicals.Games.Game_Card.UI;
using Assets.Scripts.Logicals.Products;
using Assets.Scripts.Logicals.Products.Model;
using Assets.Scripts.Sys;
using Assets.Scripts.UI;
using SolroRel.ABSystem;
using SolroRel.Core;
using Common.Assets;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using Cyvezo.NGUI;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Logicals.Games.Game_Card
{
	public class CardGame : Game, IARGame //启动参数：productCode
	{
		#region SubClass

		public class Product
		{
			public int packageId;
			public string productCode;
			public bool needTrialPreview;
			public string productBuyUrl;
			public string obtainUrl;
			public string tips;
		}
		#endregion

		/// <summary>
		/// Handlers whose resources are loaded, oldest first; OnResFileLoad evicts from the front
		/// once the count goes above five.
		/// </summary>
		private List<TrackableEventHandlerAbstract> m_loadedResList;

		private ARPlayUIView m_view;

		private PhotographUIView m_photoView;

		private ConfirmPhotoView m_confirmView;

        private TrialPanel m_trialPanel;

	    private VoiceBtnUI m_voiceBtnPanel;

	    private CardAR m_ar;
	    /// <summary>
	    /// Set only by a successful AR start callback, so UnInit pops the scan UI and leaves
	    /// entertainment time only when they were actually entered.
	    /// </summary>
	    private bool m_scanUIPushed;
	    private string _depFilePath;
	    /// <summary>
	    /// Product model looked up from the product code; its paths locate dep.all and the AR
	    /// database.
	    /// </summary>
	    private Assets.Scripts.Logicals.Products.Model.Product _product;

	    public CardGame()
		{
			m_loadedResList = new List<TrackableEventHandlerAbstract>();
		}

		public override string Name
		{
			get { return "card"; }
		}

		public IARComponent AR
		{
			get { return m_ar; }
		}

		public CardProductData Data { get; private set; }

	    public override void Init(object param)
	    {
	        // A parameter that is not a string becomes null through the as cast and is handled
	        // like a missing code.
	        string productCode = param as string;
            if (string.IsNullOrEmpty(productCode))
            {
                
                LogError("参数无效，必须提供productcode作为启动参数");
                AlertModule am = Singleton<AlertModule>.Instance;
                am.SetPosition(AlertModule.ScreenPosition.Center, 50);
                am.Show("游戏启动失败，返回主界面", 5);
                GameUtils.ExitGame();
                return;
            }
            _product = Singleton<ProductManager>.Instance.GetProduct(productCode);

            //加载dep.all
            _depFilePath = _product.GetAbsolutePath("dep.all");
            // A failed load throws; the exception is caught here and leads to the same
            // alert-and-exit path as a missing code.
            try
            {
                Singleton<AssetLoader2>.Instance.LoadDepFile(_depFilePath);
            }
            catch(Exception ex)
            {
                LogError("加载dep.all失败,ex={0}", ex.ToString());
                var am = Singleton<AlertModule>.Instance;
                am.SetPosition(AlertModule.ScreenPosition.Center, 50);
                am.Show("游戏启动失败，返回主界面", 5);
                GameUtils.ExitGame();
                return;
            }


            //AR初始化
            string databasePath = Path.Combine(_product.ResRootDir, "ardb.bytes");
            // The handler is attached before Start, so the result is not missed if it arrives
            // during Start. On this path only that callback calls LoadFinish.
            m_ar = new CardAR(databasePath);
            m_ar.OnARInitCallback += OnARInitCallback;
            m_ar.Start();

            Data = new CardProductData
            {
                obtainUrl = "http://www.cardshop.example/cards/",
                tips = "将卡片放置在框内",
            };
        }

	    public override void UnInit()
		{
			// Listeners are removed first so that no tracking event reaches this game during
			// teardown.
			UnsubscribeEvents();

            // Unloads the same dep.all path that Init loaded.
            Singleton<AssetLoader2>.Instance.UnloadDepFile(_depFilePath);
            _product = null;

			// m_ar is already null when the AR start failed, because the callback stops the
			// component and clears it.
			if (m_ar != null)
			{
				m_ar.Stop();
				m_ar = null;
			}

			if (m_scanUIPushed)
			{
				Singleton<NGUIManager>.Instance.Pop();
				m_scanUIPushed = false;
				Singleton<TimeRestrictionModule>.Instance.OnLeaveEntertainment();
			}
			// Destroys each UI view that exists and skips those that were never created.
			DestroyUI();


            Singleton<PlayUISoundModule>.Instance.Unload(PlayUISoundModule.SoundType.TakePhoto);
            Singleton<PlayUISoundModule>.Instance.Unload(PlayUISoundModule.SoundType.Click); 
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();
			// The AR component is driven from the game's update, which GameScene calls each frame.
			if (m_ar != null)
			{
				m_ar.Update();
			}
		}

        #region TEH及资源卸载
		/// <summary>
		/// 资源加载完成
		/// </summary>
		public void OnResFileLoad(TrackableEventHandlerAbstract handler)
		{
			//记录加载好的资源，并控制内存中同时驻留的数量
			if (!m_loadedResList.Contains(handler))
			{
				// A duplicate is ignored, so a card that reports ready again keeps its original
				// place in the eviction order.
				m_loadedResList.Add(handler);
			}
			    
			// Example: with five handlers loaded, a sixth makes the count 6, so the handler at
			// index 0 has its resources cleared and is removed, which leaves five.
			if (m_loadedResList.Count > 5)
			{
				//暂时控制5个，有必要的时候，可以从配置中取
				TrackableEventHandlerAbstract tehForClear = m_loadedResList[0];
					
				//卸载已扫描过的识别图的资源
				tehForClear.ClearRes();
				m_loadedResList.RemoveAt(0);
				Log("移除 {0} 的已加载的资源，节省内存", tehForClear.name);
					
				//主动清掉一下公共的资源
				AssetCache.ClearUnusedCaches();
			}
		}

		/// <summary>
		/// ARcomponent已启动时的操作
		/// </summary>
		private void OnARInitCallback(object sender, ITaskResult result, object userData)
		{
		    // A non-zero ErrorCode means failure: the AR component is stopped and dropped, and the
		    // game exits with an alert.
		    if (result.ErrorCode != 0)
		    {
		        LogError("AR启动失败:" + result.Msg);
                m_ar.Stop();
                m_ar = null;
                AlertModule am = Singleton<AlertModule>.Instance;
                am.SetPosition(AlertModule.ScreenPosition.Center, 50);
                am.Show("AR摄像头启动失败，返回主界面", 5);
                GameUtils.ExitGame();
                return;
            }
            Log("AR启动成功");            

            // This push is paired with the pop in UnInit through m_scanUIPushed, and so is the
            // entertainment enter and leave call.
            Singleton<NGUIManager>.Instance.Push<CardScanUI>("Prefabs/UI/Card/CardScanUI");
            m_scanUIPushed = true;
            Singleton<TimeRestrictionModule>.Instance.OnEnterEntertainment();

			SubscribeEvents();
            Singleton<PlayUISoundModule>.Instance.Load(PlayUISoundModule.SoundType.Click);
            Singleton<PlayUISoundModule>.Instance.Load(PlayUISoundModule.SoundType.TakePhoto);
            // LoadFinish comes last, after the UI, the event listeners and the sounds are set up.
            LoadFinish();
		}
        #endregion

        /// <summary>
        /// If the main view fails to load, the other two views are not created. The photo view and
        /// the confirm view start hidden.
        /// </summary>
        private void CreateUIView()
		{
            m_view = Singleton<AssetLoader>.Instance.LoadResourceGo<ARPlayUIView>("UI/ARPlay/ARPlay_MainUI");
            if (m_view == null)
            {
                LogError("CreateMainView()加载资源失败，path={0}", "UI/ARPlay/ARPlay_MainUI");
                return;
            }
			m_photoView = Singleton<AssetLoader>.Instance.LoadResourceGo<PhotographUIView>("UI/ARPlay/ARPlay_Photograph");
			m_photoView.Show(false);

            m_confirmView = Singleton<AssetLoader>.Instance.LoadResourceGo<ConfirmPhotoView>("Prefabs/UI/Card/PhotoConfirmUI");
			m_confirmView.Show(false);
		}

		private void DestroyUI()
		{
			if (m_view != null)
			{
				Object.Destroy(m_view.gameObject);
				m_view = null;
			}

			if (m_photoView != null)
			{
				Object.Destroy(m_photoView.gameObject);
				m_photoView = null;
			}

			if (m_confirmView != null)
			{
				Object.Destroy(m_confirmView.gameObject);
				m_confirmView = null;
			}

		    if (m_voiceBtnPanel != null)
		    {
                Object.Destroy(m_voiceBtnPanel.gameObject);
                m_voiceBtnPanel = null;
		    }
		}

        #region 事件处理函数

        /// <summary>
        /// Listeners are keyed by event name strings, so UnsubscribeEvents must pass the same names
        /// and handlers to remove them.
        /// </summary>
        private void SubscribeEvents()
		{
			EventDispatcher.AddEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_FOUND", OnTrackingFound);
			EventDispatcher.AddEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_LOST", OnTrackingLost);
			EventDispatcher.AddEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_RES_READY", OnTrackingResReady);
		}

		private void UnsubscribeEvents()
		{
			EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_FOUND", OnTrackingFound);
			EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_LOST", OnTrackingLost);
			EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract>("EVT_TRACKING_RES_READY", OnTrackingResReady);
		}

		private void OnTrackingFound(TrackableEventHandlerAbstract sender)
		{
		}

		private void OnTrackingLost(TrackableEventHandlerAbstract sender)
		{

		}

		/// <summary>
		/// Of the three events, only the resource-ready event does any work: it feeds the eviction
		/// list.
		/// </summary>
		private void OnTrackingResReady(TrackableEventHandlerAbstract sender)
		{
			OnResFileLoad(sender);
		}
		#endregion



		#region IARGame相关接口

		/// <summary>
		/// This needs m_view to have been created by CreateUIView.
		/// </summary>
		public UnityEngine.GameObject GetViewFoundRoot()
		{
			return m_view.m_foundRoot;
		}

		public void EnterPhotoMode()
		{
			m_view.EnterPhotoMode();
		}

		public void LeavePhotoMode()
		{
			// Leaving photo mode goes through the photo view's back button handler, with no
			// sender.
			m_photoView.BackBtnClick(null);
		}

		public PhotographUIView GetPhotoView()
		{
			return m_photoView;
		}

		public ConfirmPhotoView GetConfirmView()
		{
			return m_confirmView;
		}

        public VoiceBtnUI GetVoiceBtnUI()
        {
            // The voice panel is loaded on the first request and then reused. A failed load
            // returns null, and the next call tries to load it again.
            if (m_voiceBtnPanel == null)
            {
                m_voiceBtnPanel = Singleton<AssetLoader>.Instance.LoadResourceGo<VoiceBtnUI>("UI/Card/VoiceBtnPanel");
                if (m_voiceBtnPanel == null)
                {
                    LogError("资源加载失败：VoiceBtnUI，path={0}", "UI/Card/VoiceBtnPanel");
                    return null;
                }
            }

            return m_voiceBtnPanel;
        }

		#endregion
    }

    
}
