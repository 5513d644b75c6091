/*
 * Runs the paint flow for one Vuforia image target. When the target is found, PaintUtils places
 * the tip box and the reference plane, and a coroutine polls the subclass's CheckConditions once
 * per frame. On success it runs the subclass's OnQualified, grabs one camera frame into a reused
 * texture, derives an aspect scale and an MVP matrix from the reference plane, records them and
 * hands them to the result object. It then shows the resources or starts loading them. Capture()
 * repeats the grab later, and tracking loss stops both coroutines and clears the qualified flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vuforia;
using Cyvezo.Common;
using Cyvezo.ARFramework.Qualcomm;

namespace Cyvezo.ARFramework.Paint
{
    public abstract class PaintTEHAbstract : VuforiaImageTEH
    {
        /// <summary>
        /// Outer coroutine (CheckOk, Editor_CheckOk or CaptureTexture), kept so tracking loss or a
        /// resource clear can stop it.
        /// </summary>
        private Coroutine m_checkCoroutine;
        /// <summary>
        /// Inner coroutine that the outer one started and waits on; stopping the outer one in Unity
        /// does not stop it, so it is stopped separately.
        /// </summary>
        private Coroutine m_nestedCoroutine;
        /// <summary>
        /// Capture target, created on the first grab at that frame's size and reused by later grabs
        /// until _OnClearRes destroys it.
        /// </summary>
        private Texture2D m_createdTex;
        /// <summary>
        /// Gates Capture(); the check coroutines set it and tracking loss clears it.
        /// </summary>
        private bool _qualified;    //是否已达标

        /// <summary>
        /// 检查条件是否满足
        /// </summary>
        /// <returns>true满足，否则不满足</returns>
        protected abstract bool CheckConditions();

        /// <summary>
        /// 如果在TEH的prefab里面设置了资源URL，框架会自动下载
        /// 如果url为空则应该调用该方法进行资源的加载
        /// </summary>
        protected abstract void PaintLoadRes();

        /// <summary>
        /// The cast gives null if the base result object is not a PaintResultObject.
        /// </summary>
        public PaintResultObject ResultObject
        {
            get { return base.ResultObject as PaintResultObject; }
        }

        /// <summary>
        /// Sealed and empty, so subclasses cannot load here; loading happens at the end of the
        /// check coroutines through FinishLoadRes or PaintLoadRes.
        /// </summary>
        protected sealed override void _LoadRes()
        {
        }

        protected override void onAwake()
        {
            base.onAwake();
            // Set after base.onAwake, so it wins over anything the base assigned.
            debug = true;
        }

        /// <summary>
        /// 执行捕获
        /// </summary>
        public void Capture()
        {
            // The plane is placed again before the grab because DoOnCamTextureReady hid and
            // unparented it after the previous grab, and GetMVP reads its matrix.
            if (IsTrackingFound && _qualified)
            {
                PaintUtils.InitRefPlane(Trans, Size);
                m_checkCoroutine = StartCoroutine(CaptureTexture());
            }
        }

        protected override void _OnTrackingFound()
        {
            // The tip box and plane are positioned before any condition check runs.
            PaintUtils.OnTrackingFound(Trans, Size);
            EventDispatcher.TriggerEvent<PaintState>("EVT_PAINT_STATE_CHANGE", PaintState.Found);
            Log("发现");

            // In editor test mode the condition poll and the camera grab are both skipped.
            if (!InEditorTestMode)
            {
                m_checkCoroutine = StartCoroutine(CheckOk());
            }
            else
            {
                m_checkCoroutine = StartCoroutine(Editor_CheckOk());
            }
        }

        protected override void _OnTrackingLost()
        {
            if (m_checkCoroutine != null)
            {
                StopCoroutine(m_checkCoroutine);
                m_checkCoroutine = null;
            }
            // A running inner coroutine may be GetTexture2 with frame capture switched on, so on a
            // device the RGB888 format is switched off here.
            if (m_nestedCoroutine != null)
            {
                StopCoroutine(m_nestedCoroutine);
                m_nestedCoroutine = null;
                if (!Application.isEditor)
                {
                    CameraDevice.Instance.SetFrameFormat(Vuforia.Image.PIXEL_FORMAT.RGB888, false);
                }
            }
            // Capture() is refused until the next check succeeds.
            _qualified = false;

            PaintUtils.OnTrackingLost();
            Log("丢失");
            EventDispatcher.TriggerEvent<PaintState>("EVT_PAINT_STATE_CHANGE", PaintState.Lost);
        }

        protected override void _OnClearRes()
        {
            if (m_createdTex != null)
            {
                Destroy(m_createdTex);
                m_createdTex = null;
            }
            if (m_checkCoroutine != null)
            {
                StopCoroutine(m_checkCoroutine);
                m_checkCoroutine = null;
            }
        }

        protected override void _OnResLoaded()
        {
            base._OnResLoaded();
            Log("资源加载完毕");
            // While not tracked nothing is shown; CheckOk shows the loaded resources after the
            // next qualification through IsResReady.
            if (IsTrackingFound)
            {
                ResultObject.Show();
                EventDispatcher.TriggerEvent<PaintState>("EVT_PAINT_STATE_CHANGE", PaintState.ResReady);
            }
        }

        /// <summary>
        /// Subclass hook that runs after qualification; the camera grab waits until it finishes.
        /// </summary>
        protected virtual IEnumerator OnQualified()
        {
            yield break;
        }

        /// <summary>
        /// Subclass hook that runs after the grab, once ResultObject.Init has received the texture.
        /// </summary>
        protected virtual void OnCamTextureReady()
        {
        }

        /// <summary>
        /// Waits one frame, then calls CheckConditions each frame with no timeout. It ends only on
        /// success or when tracking loss stops it.
        /// </summary>
        private IEnumerator CheckOk()
        {
            yield return 1;
            while (true)
            {
                if (CheckConditions())
                {
                    break;
                }
                yield return 1;
            }
            Log("符合要求");
            EventDispatcher.TriggerEvent<PaintState>("EVT_PAINT_STATE_CHANGE", PaintState.Qualified);
            _qualified = true;
            PaintUtils.DoOnQualified();

            // Stored so that tracking loss can stop it as well.
            m_nestedCoroutine = StartCoroutine(OnQualified());
            yield return m_nestedCoroutine;

            // The editor copies the rendered video background, while a device reads the raw camera
            // frame.
            if (Application.isEditor)
            {
                m_nestedCoroutine = StartCoroutine(GetTexture());
            }
            else
            {
                m_nestedCoroutine = StartCoroutine(GetTexture2());
            }
            yield return m_nestedCoroutine;
            m_nestedCoroutine = null;
            PaintUtils.DoOnCamTextureReady();
            OnCamTextureReady();

            // Shows resources that are already loaded; otherwise it finishes a prepared m_resGo,
            // or asks the subclass to load when none exists.
            if (IsResReady)
            {
                ResultObject.Show();
                Log("资源加载完毕");
                EventDispatcher.TriggerEvent<PaintState>("EVT_PAINT_STATE_CHANGE", PaintState.ResReady);
            }
            else
            {
                if (m_resGo != null)
                {
                    FinishLoadRes(m_resGo);
                }
                else
                {
                    PaintLoadRes();
                }
            }
        }

        /// <summary>
        /// Editor path: it qualifies at once and grabs no frame, so ResultObject.Init is not called
        /// from here.
        /// </summary>
        private IEnumerator Editor_CheckOk()
        {
            EventDispatcher.TriggerEvent<PaintState>("EVT_PAINT_STATE_CHANGE", PaintState.Qualified);
            _qualified = true;
            PaintUtils.DoOnQualified();

            yield return StartCoroutine(OnQualified());
            PaintUtils.DoOnCamTextureReady();
            OnCamTextureReady();

            if (IsResReady)
            {
                ResultObject.Show();
                Log("资源加载完毕");
                EventDispatcher.TriggerEvent<PaintState>("EVT_PAINT_STATE_CHANGE", PaintState.ResReady);
            }
            else
            {
                if (m_resGo != null)
                {
                    FinishLoadRes(m_resGo);
                }
                else
                {
                    PaintLoadRes();
                }
            }
        }
        
        /// <summary>
        /// Recapture started by Capture(); unlike CheckOk it does not call OnCamTextureReady or
        /// start resource loading.
        /// </summary>
        private IEnumerator CaptureTexture()
        {
            if (Application.isEditor)
            {
                m_nestedCoroutine = StartCoroutine(GetTexture());
            }
            else
            {
                m_nestedCoroutine = StartCoroutine(GetTexture2());
            }
            yield return m_nestedCoroutine;
            m_nestedCoroutine = null;
            PaintUtils.DoOnCamTextureReady();

            if (IsResReady)
            {
                ResultObject.Show();
            }
        }

        /// <summary>
        /// Product of the GPU-adjusted camera projection, the camera view and the reference plane's
        /// local-to-world matrix, mapping plane points to clip space. The reference plane must
        /// exist, because RefPlaneLocalToWorld reads it without a check.
        /// </summary>
        private Matrix4x4 GetMVP()
        {
            var camera = Singleton<ARManager>.Instance.Sdk.Camera;

            var p = GL.GetGPUProjectionMatrix(camera.projectionMatrix, false);
            var v = camera.worldToCameraMatrix;
            var m = PaintUtils.RefPlaneLocalToWorld;       //用平面算MVP
            var mvp = p * v * m;

            return mvp;
        }

        /// <summary>
        /// Divides the smaller aspect by the larger on the axis where the texture is relatively
        /// wider and gives 1 on the other. Example: a 1280x720 texture (1.778) on a 1080x1920
        /// screen (0.5625) gives x ≈ 0.316 and y = 1, and a 640x480 texture (1.333) on a 1920x1080
        /// screen gives x = 1 and y = 0.75.
        /// </summary>
        private void GetScale(int texWidth, int texHeight, out float x, out float y)
        {
            float realScaleX = 1f;
            float realScaleY = 1f;
            float videoTexRatio = texWidth * 1f / texHeight;
            float screenRatio = Screen.width * 1f / Screen.height;
            if (videoTexRatio > screenRatio)
            {
                realScaleX = screenRatio / videoTexRatio;
                realScaleY = 1;
            }
            else
            {
                realScaleX = 1;
                realScaleY = videoTexRatio / screenRatio;
            }

            x = realScaleX;
            y = realScaleY;
        }
            
        /// <summary>
        /// Editor grab: copies the video background by encoding it to JPEG and loading the bytes,
        /// and LoadImage resizes m_createdTex to the decoded image.
        /// </summary>
        private IEnumerator GetTexture()
        {
            Texture2D videoTex = VuforiaRenderer.Instance.VideoBackgroundTexture;
            float xScale;
            float yScale;
            GetScale(videoTex.width, videoTex.height, out xScale, out yScale);

            // 创建图片
            if (m_createdTex == null)
            {
                m_createdTex = new Texture2D(videoTex.width, videoTex.height, TextureFormat.RGB24, false);
                m_createdTex.wrapMode = TextureWrapMode.Clamp;
                m_createdTex.filterMode = FilterMode.Bilinear;
            }

            var bytes = videoTex.EncodeToJPG();
            m_createdTex.LoadImage(bytes);
            m_createdTex.Apply();

            Log("after copy tex size is :" + m_createdTex.width + " * " + m_createdTex.height);

            //获取MVP
            var mvp = GetMVP();

            //记录
            IPaintRecorder recorder = PaintUtils.Recorder;
            if (recorder != null)
            {
                // The recorder is optional and saves the capture before it is applied.
                recorder.Save(TrackableName, m_createdTex, new Vector2(xScale, yScale), mvp);
            }

            // 应用
            ResultObject.Init(m_createdTex, xScale, yScale, mvp);
            yield break;
        }

        /// <summary>
        /// Device grab: it switches on RGB888 frame capture, waits frame by frame for an image,
        /// switches capture off, copies the image into m_createdTex and logs the time taken by the
        /// copy and by Apply.
        /// </summary>
        private IEnumerator GetTexture2()
        {
            // 开启截图功能
            var pixelFormat = Vuforia.Image.PIXEL_FORMAT.RGB888;
            // If enabling fails, this ends without calling Init, and the caller still goes on as
            // if the texture were ready.
            if (!CameraDevice.Instance.SetFrameFormat(pixelFormat, true))
            {
                LogError("无法打开Camera采样：CameraDevice.SetFrameFormat返回falsse");
                yield break;
            }

            Vuforia.Image cameraImage = null;
            // Polls once per frame with no timeout.
            while (cameraImage == null)
            {
                cameraImage = CameraDevice.Instance.GetCameraImage(pixelFormat);
                Log("image 还没有就绪，等待1帧");
                yield return 1;
            }

            while (!cameraImage.IsValid())
            {
                Log("Image.IsValid = false，等待一帧");
                yield return 1;
            }

            // 关闭截图功能
            if (!CameraDevice.Instance.SetFrameFormat(pixelFormat, false))
            {
                LogError("关闭Camera采样失败：CameraDevice.SetFrameFormat返回falsse");
            }

            //计算缩放值
            float xScale;
            float yScale;
            GetScale(cameraImage.Width, cameraImage.Height, out xScale, out yScale);

            // 创建图片
            if (m_createdTex == null)
            {
                m_createdTex = new Texture2D(cameraImage.Width, cameraImage.Height, TextureFormat.RGB24, false);
                m_createdTex.wrapMode = TextureWrapMode.Clamp;
                m_createdTex.filterMode = FilterMode.Bilinear;
            }

            // 复制图像
            float oldTime = Time.realtimeSinceStartup;
            cameraImage.CopyToTexture(m_createdTex);
            float latency = Time.realtimeSinceStartup - oldTime;
            Log("CameraImage.CopyToTexture耗时 {0} 秒", latency);

            oldTime = Time.realtimeSinceStartup;
            // Apply uploads the copied pixels to the GPU.
            m_createdTex.Apply();
            latency = Time.realtimeSinceStartup - oldTime;
            Log("ApplyTexture耗时 {0} 秒", latency);

            Log("after copy tex size is :" + m_createdTex.width + " * " + m_createdTex.height);

            //获取MVP
            var mvp = GetMVP();

            //记录
            IPaintRecorder recorder = PaintUtils.Recorder;
            if (recorder != null)
            {
                recorder.Save(TrackableName, m_createdTex, new Vector2(xScale, yScale), mvp);
            }
            
            // 应用
            ResultObject.Init(m_createdTex, xScale, yScale, mvp);
        }
    }
}
