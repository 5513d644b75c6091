/*
 * Loads the result resource for a recognized world map marker. _LoadRes reuses a resource that is
 * already loaded. Otherwise a coroutine shows the loading picture, waits for its fade, asks the
 * current AR game for this trackable's resource path, and loads the asset asynchronously. The
 * callback passes a GameObject to FinishLoadRes, or reports failure for a null or non-GameObject
 * asset. Both the success and failure overrides hide the loading picture, and failure also shows
 * an alert.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Common.Assets;
using Cyvezo.Common;
using Cyvezo.NGUI;

using Cyvezo.ARFramework.Qualcomm;

using Assets.Scripts.UI;
using Assets.Scripts.Logicals.ARplay;

namespace Assets.Scripts.Logicals.Games.Worldmap
{
    /// <summary>
    /// 识别到地图标记后，加载对应的结果资源
    /// </summary>
    [AddComponentMenu("Games/奥光地图/TEH")]
    public class WorldmapTEH : VuforiaImageTEH
    {
        protected override void _OnTrackingFound()
        {}

        protected override void _OnTrackingLost()
        {}

        protected override void _LoadRes()
        {
            if (m_resGo != null)
            {//资源已经加载过
                // Finishes at once with the cached object, so no loading picture is shown and no
                // new load starts.
                FinishLoadRes(m_resGo);
                return;
            }

            StartCoroutine(LoadResCoroutine());
        }

        protected override void _OnClearRes()
        {}

        private IEnumerator LoadResCoroutine()
        {
            LoadingPicModule loadingPic = LoadingPicModule.Instance;
            loadingPic.SetText("加载中...");
            loadingPic.Show(true);
            // Waits out the fade so the loading picture is fully visible before the load begins.
            yield return new WaitForSeconds(loadingPic.FadeLength);

            string resPath = GameUtils.GetCurrentGame<IARGame>().AR.GetResPath(TrackableName);
            // A null or empty path fails before any load is attempted.
            if (string.IsNullOrEmpty(resPath))
            {
                LogError("LoadRes() - 错误：得到的资源路径为null");
                LoadResFail();
                yield break;
            }

            // The callback can run after this coroutine has ended. Each of its outcomes ends in
            // either FinishLoadRes or LoadResFail.
            SolroRel.ABSystem.AssetLoader2.Instance.Load(resPath, (Object asset) =>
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
            LoadingPicModule.Instance.Show(false);
        }

        protected override void _OnResLoadFail()
        {
            base._OnResLoadFail();
            LoadingPicModule.Instance.Show(false);
            AlertModule.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50f);
            AlertModule.Instance.Show("资源加载失败", 3f);
        }
    }
}
