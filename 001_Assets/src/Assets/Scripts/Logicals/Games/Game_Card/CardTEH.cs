/*
 * Trackable handler for a card image. When the base asks it to load resources, it reuses an object
 * that is already loaded. Otherwise it starts a coroutine that shows the loading picture, waits
 * for the fade, and asks the current IARGame's AR component for the card's resource path. It then
 * loads that path through AssetLoader2. The loaded object or the failure goes back to the base
 * through FinishLoadRes or LoadResFail. The result hooks then hide the loading picture and add an
 * alert on failure.
 */
using System.Collections;
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Logicals.ARplay.UI;
using Assets.Scripts.UI;
using SolroRel.ABSystem;
using SolroRel.Core;
using Cyvezo.ARFramework.Qualcomm;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Game_Card
{
	[AddComponentMenu("Games/星球探索卡/卡片TEH")]
	public class CardTEH : VuforiaImageTEH
	{
	    protected override void onAwake()
	    {
	        base.onAwake();
	    }

	    protected override void onStart()
	    {
	        base.onStart();
	    }

	    protected override void onDestroy()
	    {
	        base.onDestroy();
	    }

        protected override void _OnClearRes()
        {
            

        }

        protected override void _OnTrackingFound()
        {
        }

        protected override void _OnTrackingLost()
        {
        }

        protected override void _LoadRes()
        {
            // A resource kept from an earlier load is handed back at once, without showing the
            // loading picture.
            if (m_resGo != null)
            {
                FinishLoadRes(m_resGo);
                return;
            }

            StartCoroutine(LoadResCoroutine());
        }

        private IEnumerator LoadResCoroutine()
        {
            LoadingPicModule loadingPic = Singleton<LoadingPicModule>.Instance;
            loadingPic.SetText("加载中...");
            loadingPic.Show(true);
            yield return new WaitForSeconds(loadingPic.FadeLength); //等遮罩渐出
            // This line assumes that the current game implements IARGame and that its AR component
            // is set.
            string resPath = GameUtils.GetCurrentGame<IARGame>().AR.GetResPath(TrackableName);
            if (string.IsNullOrEmpty(resPath))
            {
                LogError("LoadRes() - 错误：资源路径为null");
                LoadResFail();
                yield break;
            }
            
            // Loading completes in the callback. A null result and a result that is not a
            // GameObject both end in LoadResFail.
            Singleton<AssetLoader2>.Instance.Load(resPath, delegate(UnityEngine.Object asset)
            {
                if (asset == null)
                {
                    LogError("加载回调后，结果=null，失败");
                    LoadResFail();
                    return;
                }
                GameObject go = asset as GameObject;
                if (go == null)
                {
                    LogError("加载回调后，结果不是一个GameObject，失败");
                    LoadResFail();
                    return;
                }
                FinishLoadRes(go);
            });
        }

        protected override void _OnResLoaded()
	    {
	        base._OnResLoaded();
	        Singleton<LoadingPicModule>.Instance.Show(false);
	    }

	    protected override void _OnResLoadFail()
	    {
	        base._OnResLoadFail();
            Singleton<LoadingPicModule>.Instance.Show(false);
	        
            AlertModule am = Singleton<AlertModule>.Instance;
	        am.SetPosition(AlertModule.ScreenPosition.Center, 50);
	        am.Show("资源加载失败", 3);
	    }
	}
}
