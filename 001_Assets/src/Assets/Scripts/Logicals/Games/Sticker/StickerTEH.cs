/*
 * Supplies the content for one image target without reacting to tracking itself: the found, lost
 * and clear hooks are empty, so the base class drives everything else. When asked to load, it
 * reuses m_resGo if it is already set. Otherwise it shows the loading picture, asks the current
 * StickerGame's AR for the path tied to TrackableName and loads that path through AssetLoader2.
 * Success and failure both hide the loading picture, and failure also shows a centered alert for
 * three seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Assets.Scripts.Logicals.Games.Sticker
{
    using Cyvezo.Common;
    using Cyvezo.NGUI;
    using Cyvezo.ARFramework.Qualcomm;
    using Vuforia;
    using Cyvezo.ARFramework;
    using SolroRel.ABSystem;
    using Assets.Scripts.UI;

    /// <summary>
    /// 仅作为加载容器，不用作逻辑操作，变换
    /// </summary>
    [AddComponentMenu("Games/魔法贴纸/贴纸TEH")]
    public class StickerTEH : VuforiaImageTEH
    {
        protected override void _OnTrackingFound()
        {
        }

        protected override void _OnTrackingLost()
        {
        }

        protected override void _LoadRes()
        {
            // An object that is already held completes the load at once, with no loading picture
            // and no path lookup.
            if (m_resGo != null)
            {
                FinishLoadRes(m_resGo);
                return;
            }

            StartCoroutine(LoadResCoroutine());
        }

        protected override void _OnClearRes()
        {
        }

        IEnumerator LoadResCoroutine()
        {
            var loadingPic = Singleton<LoadingPicModule>.Instance;
            loadingPic.SetText("加载中...");
            loadingPic.Show(true);
            // The path lookup and the load start only after the loading picture's fade length has
            // passed.
            yield return new WaitForSeconds(loadingPic.FadeLength);

            string respath = GameUtils.GetCurrentGame<StickerGame>().AR.GetResPath(TrackableName);
            // A null or empty path fails the load before any request is made to AssetLoader2.
            if (string.IsNullOrEmpty(respath))
            {
                LogError("LoadRes() - 错误：得到的资源路径为null");
                LoadResFail();
                yield break;
            }

            // The callback fails through LoadResFail on a null asset and on an asset that is not a
            // GameObject, so both cases end in _OnResLoadFail.
            Singleton<AssetLoader2>.Instance.Load(respath, (asset) =>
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
            // The base handling runs first, and the loading picture is hidden afterwards.
            base._OnResLoaded();
            Singleton<LoadingPicModule>.Instance.Show(false);
        }

        protected override void _OnResLoadFail()
        {
            base._OnResLoadFail();
            var loadingPic = Singleton<LoadingPicModule>.Instance;
            loadingPic.Show(false);

            var alert = Singleton<AlertModule>.Instance;
            alert.SetPosition(AlertModule.ScreenPosition.Center, 50);
            alert.Show("资源加载失败", 3.0f);
        }
    }
}
