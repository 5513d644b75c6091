/*
 * Trackable handler for card-to-paint, built on PaintTEHAbstract. It qualifies a target only when
 * the card is fully on screen inside a 5% margin and the camera faces it within 30 degrees. On
 * qualification it shows a loading overlay. It loads the target's resource through AssetLoader2 at
 * the path the current game's AR component gives for TrackableName. The overlay is hidden on load
 * success or failure, on tracking loss, and when the camera texture is ready with resources
 * already loaded. An optional coroutine calls Capture every 0.5 s until it is stopped or tracking
 * is lost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyvezo.ARFramework;
using Cyvezo.ARFramework.Paint;
using UnityEngine;
using Cyvezo.Common;
using Assets.Scripts.UI;
using Assets.Scripts.Logicals.ARplay;
using Common.Assets;
using Cyvezo.NGUI;
using Assets.Scripts.Logicals.Products.Model;
using SolroRel.ABSystem;

namespace Assets.Scripts.Logicals.Games.CardToPaint
{
    [AddComponentMenu("Games/卡片转涂涂乐/TEH组件")]
    public class CardToPaintTEH : PaintTEHAbstract
    {
        /// <summary>
        /// Seconds between captures in the realtime capture loop.
        /// </summary>
        private const float INTERVAL = 0.5f;

        /// <summary>
        /// Flag and coroutine handle are kept together. The flag stops a second loop from starting
        /// and makes Stop do nothing when no loop is running.
        /// </summary>
        private bool _realtimeCapture;
        private Coroutine _realtimeCaptureCoroutine;

        public CardToPaintTEH()
        {
        }

        private CardToPaintGame Game
        {
            get
            {
                return GameUtils.GetCurrentGame<CardToPaintGame>();
            }
        }

        public void ToggleRealtimeCapture()
        {
            if (_realtimeCapture)
            {
                StopRealtimeCapture();
            }
            else
            {
                StartRealtimeCapture();
            }
        }

        public void StartRealtimeCapture()
        {
            if (_realtimeCapture)
            {
                return;
            }

            _realtimeCapture = true;
            _realtimeCaptureCoroutine = StartCoroutine(RealtimeCapture());
        }

        public void StopRealtimeCapture()
        {
            if (!_realtimeCapture)
            {
                return;
            }

            _realtimeCapture = false;

            if (_realtimeCaptureCoroutine != null)
            {
                StopCoroutine(_realtimeCaptureCoroutine);
                _realtimeCaptureCoroutine = null;
            }
        }

        /// <summary>
        /// Loops until StopCoroutine is called. It waits before each capture, so the first capture
        /// comes 0.5 s after starting.
        /// </summary>
        private IEnumerator RealtimeCapture()
        {
            while (true)
            {
                yield return new WaitForSeconds(INTERVAL);

                Capture();
            }
        }

        protected override void _OnTrackingLost()
        {
            // The base stops the condition check, clears the qualified flag and resets the tip box.
            base._OnTrackingLost();

            // Hides the overlay only if the loading module already exists. The other callbacks use
            // Instance directly.
            if (Singleton<LoadingPicModule>.HasInstance)
            {
                Singleton<LoadingPicModule>.Instance.Show(false);
            }

            StopRealtimeCapture();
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

            Singleton<AlertModule>.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50f);
            // Centred alert shown for 3 seconds after the overlay is hidden.
            Singleton<AlertModule>.Instance.Show("资源加载失败", 3f);
        }

        protected override bool CheckConditions()
        {
            // The && short-circuits, so the angle is checked only once all four corners are in
            // view.
            return TotalInViewCondition() && AngleCondition();
        }

        protected override IEnumerator OnQualified()
        {
            // Shows the overlay with a processing text, then waits one fade length. WaitForSeconds
            // counts scaled time.
            LoadingPicModule loadingPic = Singleton<LoadingPicModule>.Instance;
            loadingPic.SetText("处理中...");
            loadingPic.Show(true);
            float time_showLoading = Time.realtimeSinceStartup;

            yield return new WaitForSeconds(loadingPic.FadeLength);
        }

        protected override void OnCamTextureReady()
        {
            base.OnCamTextureReady();

            // Hides the overlay only when resources are already loaded. Otherwise _OnResLoaded
            // hides it later.
            if (IsResReady)
            {
                Singleton<LoadingPicModule>.Instance.Show(false);
            }
        }

        protected override void PaintLoadRes()
        {
            // Looks up the current CardToPaintGame on every call and asks its AR component for
            // this target's resource path.
            string resPath = Game.AR.GetResPath(TrackableName);

            Singleton<AssetLoader2>.Instance.Load(resPath, delegate (UnityEngine.Object asset)
            {
                // A null result and a non-GameObject result both end in LoadResFail. Only a
                // GameObject reaches FinishLoadRes.
                if (asset == null)
                {
                    LogError("加载回调后，结果=null，失败");
                    LoadResFail();
                    return;
                }

                GameObject res_go = asset as GameObject;
                if (res_go == null)
                {
                    LogError("加载回调后，结果不是一个GameObject，失败");
                    LoadResFail();
                    return;
                }

                FinishLoadRes(res_go);
            });
        }

        #region 检验条件
        /// <summary>
        /// 扫描图与相机朝向条件检测
        /// </summary>
        /// <returns></returns>
        private bool AngleCondition()
        {
            Camera cam = Singleton<Cyvezo.ARFramework.ARManager>.Instance.Sdk.Camera;
            float angle = 0f;
            // The negated camera forward points back toward the camera. Take a card whose up is
            // (0,1,0) and a camera looking straight down with forward (0,-1,0): dirScan is
            // (0,1,0), the angle is 0° and the check passes. At 45° of tilt it fails.
            Vector3 dirScan = -cam.transform.forward;  //相机视线方向
            Vector3 dirRef = Trans.up;                 //图片法向量
            angle = Vector3.Angle(dirRef, dirScan);
            if (angle <= 30f)
            {
                Log("达到角度要求，当前={0}", angle);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 扫描图全部在可视范围检测
        /// </summary>
        /// <returns></returns>
        private bool TotalInViewCondition()
        {
            // The reference plane's corners are taken at ±0.5 in local x and y with z = 0, then
            // mapped to world space and projected to screen.
            Transform trans = PaintUtils.GetRefPlane();
            Camera cam = Singleton<ARManager>.Instance.Sdk.Camera;
            Matrix4x4 localToWorld = trans.localToWorldMatrix;

            // On a 1920×1080 screen the margins are 96 and 54 px, so each corner needs 96 < x <
            // 1824 and 54 < y < 1026.
            const float ratio = 0.05f;
            float widthBoder = Screen.width * ratio;
            float heightBorder = Screen.height * ratio;

            //计算扫描平面四个边角对于当前视角的屏幕坐标
            Vector3 v = new Vector3(-0.5f, 0.5f, 0f);  //左上角
            // Corners are checked top-left, bottom-left, bottom-right, then top-right by changing
            // v in place. The first corner out of view returns false.
            Vector3 v_screenpos = cam.WorldToScreenPoint(localToWorld.MultiplyPoint3x4(v));
            if (!InScreen(v_screenpos, widthBoder, heightBorder))
            {
                return false;
            }

            v.y = -0.5f;  //左下角
            v_screenpos = cam.WorldToScreenPoint(localToWorld.MultiplyPoint3x4(v));
            if (!InScreen(v_screenpos, widthBoder, heightBorder))
            {
                return false;
            }

            v.x = 0.5f;   //右下角
            v_screenpos = cam.WorldToScreenPoint(localToWorld.MultiplyPoint3x4(v));
            if (!InScreen(v_screenpos, widthBoder, heightBorder))
            {
                return false;
            }

            v.y = 0.5f;   //右上角
            v_screenpos = cam.WorldToScreenPoint(localToWorld.MultiplyPoint3x4(v));
            if (!InScreen(v_screenpos, widthBoder, heightBorder))
            {
                return false;
            }

            return true;
        }

        private bool InScreen(Vector3 screenPos, float widthBorder, float heightBorder)
        {
            // The inequalities are strict, so a point exactly on a margin line counts as out of
            // view.
            return screenPos.x > widthBorder && screenPos.x < Screen.width - widthBorder && screenPos.y > heightBorder && screenPos.y < Screen.height - heightBorder;
        }
        #endregion
    }
}
