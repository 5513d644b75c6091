/*
 * Loads the display resource for one of this game's Vuforia image targets. _LoadRes reuses an
 * already loaded m_resGo directly. Otherwise a coroutine shows a loading picture, waits for its
 * fade, asks the current PapaDianGame's AR component for the trackable's resource path, and loads
 * that path through AssetLoader2 with a callback. Every outcome ends in FinishLoadRes or
 * LoadResFail. The _OnResLoaded and _OnResLoadFail overrides hide the loading picture, and the
 * failure override also shows an alert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.UI;
using SolroRel.ABSystem;
using SolroRel.Core;
using Cyvezo.ARFramework.Qualcomm;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;


namespace Assets.Scripts.Logicals.Games.PapaDian
{
    /// <summary>
    /// 基于Vuforia图像识别的模板
    /// </summary>
    [AddComponentMenu("Games/苏州主题爬爬垫/TEH组件")]
    public class PapaDianTEH: VuforiaImageTEH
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

        /// <summary>
        /// 当识别物被找到时运行
        /// </summary>
        protected override void _OnTrackingFound()
        {
        }

        /// <summary>
        /// 当识别物丢失时运行
        /// </summary>
        protected override void _OnTrackingLost()
        {
            
        }

        /// <summary>
        /// 当执行Ress加载时应被运行，在这个方法里完成加载逻辑
        /// </summary>
        protected override void _LoadRes()
        {
            // A resource already held skips both the loading picture and the load.
            if (m_resGo != null)
            {
                FinishLoadRes(m_resGo);
            }
            else
            {
                StartCoroutine(LoadResCoroutine());  
            }  
        }

        protected override void _OnClearRes()
        {
        }

        private IEnumerator LoadResCoroutine()
        {
            LoadingPicModule loadingPic = Singleton<LoadingPicModule>.Instance;
            loadingPic.SetText("加载中...");
            loadingPic.Show(true);
            // Waiting for the fade length lets the loading picture finish appearing before the
            // load starts.
            yield return new WaitForSeconds(loadingPic.FadeLength);


            // This requires the running game to be a PapaDianGame, and it looks up the path by
            // this handler's TrackableName.
            string resPath = GameUtils.GetCurrentGame<PapaDianGame>().AR.GetResPath(TrackableName);
            // A missing path ends the coroutine through LoadResFail instead of attempting a load.
            if (string.IsNullOrEmpty(resPath))
            {
                LogError("LoadRes() - 错误：资源路径为null");
                LoadResFail();
                yield break;
            }

            AssetLoader2.Instance.Load(resPath, delegate(UnityEngine.Object asset)
            {
                if (asset == null)
                {
                    LogError("加载回调后，结果=null，失败");
                    LoadResFail();
                }
                else
                {
                    // A non-null asset that is not a GameObject is treated as a failure, the same
                    // as a null asset.
                    GameObject go = asset as GameObject;
                    if (go == null)
                    {
                        LogError("加载回调后，结果不是一个GameObject，失败");
                        LoadResFail();
                    }
                    else
                    {
                        FinishLoadRes(go);
                    }                   
                }
            });
        }

        protected override void _OnResLoaded()
        {
            base._OnResLoaded();
            // Runs after the base handling and hides the loading picture shown by
            // LoadResCoroutine.
            Singleton<LoadingPicModule>.Instance.Show(false);
        }

        protected override void _OnResLoadFail()
        {
            base._OnResLoadFail();
            // The loading picture is hidden before the failure alert is shown.
            Singleton<LoadingPicModule>.Instance.Show(false);

            Singleton<AlertModule>.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50);
            Singleton<AlertModule>.Instance.Show("资源加载失败", 3);
        }
    }
}
