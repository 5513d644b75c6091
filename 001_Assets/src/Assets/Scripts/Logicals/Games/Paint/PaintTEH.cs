/*
 * Image-target handler for the paint game that controls the loading picture and loads the target's
 * paint scene. Its CheckConditions override passes only when the target's reference plane lies
 * fully on screen inside a 5% margin and the camera views it within 30° of its up axis;
 * OnQualified then shows the loading picture and waits for its fade. PaintLoadRes gets the asset
 * path for this trackable from PaintGame's AR and hands the loaded GameObject to FinishLoadRes, or
 * calls LoadResFail. The loading picture is hidden on loss, on load success or failure, and when
 * the camera texture is ready after resources have loaded.
 */
using System.Collections;

using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.UI;

using SolroRel.ABSystem;

using DG.Tweening;

using Cyvezo.ARFramework;
using Cyvezo.ARFramework.Paint;
using Cyvezo.Common;
using Cyvezo.NGUI;

using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Paint
{
    /// <summary>
    /// <para>涂涂乐游戏的识图TEH</para>
    /// </summary>
    [AddComponentMenu("Games/涂涂乐/TEH组件")]
    public class PaintTEH : PaintTEHAbstract
    {
        public PaintResultObject ResultObject { get { return base.ResultObject; } }


        private PaintGame Game
        {
            // Looked up again on every access rather than cached.
            get { return GameUtils.GetCurrentGame<PaintGame>();}
        }

        protected override void _OnTrackingFound()
        {
            base._OnTrackingFound();
        }

        protected override void _OnTrackingLost()
        {
            base._OnTrackingLost();
            if (Singleton<LoadingPicModule>.HasInstance)
            {
                Singleton<LoadingPicModule>.Instance.Show(false);
            }
        }

        #region 资源加载

        protected override void _OnResLoaded()
        {
            base._OnResLoaded();
            Singleton<LoadingPicModule>.Instance.Show(false);
        }

        protected override void _OnResLoadFail()
        {
            base._OnResLoadFail();
            Singleton<LoadingPicModule>.Instance.Show(false);
            AlertModule.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50);
            AlertModule.Instance.Show("资源加载失败", 3);
        }

        #endregion

        #region 满足角度和距离条件

        protected override bool CheckConditions()
        {
            // && short-circuits, so the angle is tested only after all four corners are in view.
            return TotalInViewCondition() && AngleCondition();
        }

        protected override IEnumerator OnQualified()
        {
            LoadingPicModule loadingPic = Singleton<LoadingPicModule>.Instance;
            loadingPic.SetText("处理中...");
            loadingPic.Show(true);
            float time_showLoading = Time.realtimeSinceStartup;
            // Waiting for FadeLength lets the loading picture finish fading in before the
            // coroutine ends.
            yield return new WaitForSeconds(loadingPic.FadeLength);
        }

        #endregion

        #region 渐显效果
        
        protected override void OnCamTextureReady()
        {
            base.OnCamTextureReady();
            
            if (IsResReady)
            {
                // 当这里收到摄像头准备好了的回调时，如果已经加载好了，就可以显示涂色场景了，要手动关掉loading
                Singleton<LoadingPicModule>.Instance.Show(false);
            }
        }
        #endregion

        protected override void PaintLoadRes()
        {
            // The resource path is found from this handler's trackable name.
            var url = Game.AR.GetResPath(TrackableName);
            AssetLoader2.Instance.Load(url, (asset) =>
            {
                if (asset == null)
                {
                    LogError("加载回调后，结果=null，失败");
                    LoadResFail();
                    return;
                }

                // A non-null asset that is not a GameObject also fails here.
                var mapGo = asset as GameObject;
                if (mapGo == null)
                {
                    LogError("加载回调后，结果不是一个GameObject，失败");
                    LoadResFail();
                    return;
                }
                FinishLoadRes(mapGo);
            });
        }

        #region 条件函数
        
        private bool AngleCondition()
        {
            var cam = Singleton<ARManager>.Instance.Sdk.Camera;
            var angle = 0f;
            // Reversing forward gives the direction from the scene back towards the camera, so the
            // angle is 0 when the camera looks straight down the target's up axis; a camera tilted
            // 45° from that gives 45 and fails.
            var camDir = -cam.transform.forward;
            var tehUpDir = Trans.up;
            angle = Vector3.Angle(tehUpDir, camDir);

            if (angle <= 30f)
            {
                Log("达到角度要求，当前={0}",angle);
                return true;
            }
            return false;
        }

        private bool TotalInViewCondition()
        {
            var refPlane = PaintUtils.GetRefPlane();
            var cam = Singleton<ARManager>.Instance.Sdk.Camera;
            var mat = refPlane.localToWorldMatrix;
            // 5% margins: a 1080×1920 screen gives borders of 54 and 96 pixels.
            var widthBorder = Screen.width * 0.05f;
            var heightBorder = Screen.height * 0.05f;

            // Tests the reference plane's four local corners at ±0.5, z 0, in the order
            // (-0.5,0.5), (-0.5,-0.5), (0.5,-0.5), (0.5,0.5), changing one coordinate of p1 each
            // time and stopping at the first corner outside.
            var p1 = new Vector3(-0.5f, 0.5f, 0);
            var screenPos = cam.WorldToScreenPoint(mat.MultiplyPoint3x4(p1));
            if (!InScreen(screenPos, widthBorder, heightBorder))
            {
                return false;
            }
            p1.y = -0.5f;
            screenPos = cam.WorldToScreenPoint(mat.MultiplyPoint3x4(p1));
            if (!InScreen(screenPos, widthBorder, heightBorder))
            {
                return false;
            }
            p1.x = 0.5f;
            screenPos = cam.WorldToScreenPoint(mat.MultiplyPoint3x4(p1));
            if (!InScreen(screenPos, widthBorder, heightBorder))
            {
                return false;
            }
            p1.y = 0.5f;
            screenPos = cam.WorldToScreenPoint(mat.MultiplyPoint3x4(p1));
            if (!InScreen(screenPos, widthBorder, heightBorder))
            {
                return false;
            }
            return true;
        }

        private bool InScreen(Vector3 screenPos, float widthBorder, float heightBorder)
        {
            // Comparisons are strict, so a point exactly on a border counts as outside; z is not
            // checked.
            return screenPos.x > widthBorder && screenPos.x < Screen.width - widthBorder && screenPos.y > heightBorder && screenPos.y < Screen.height - heightBorder;
        }

        #endregion
    }
}
