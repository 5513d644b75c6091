/*
 * Editor harness for one AR target. onAwake finds a TrackableEventHandlerAbstract in the scene,
 * and OnGUI buttons switch its state between found and lost through IEditorTEH. While no NGUI
 * touch is active, the mouse wheel zooms the camera and a right-drag turns this object around its
 * up axis. If no handler exists, onAwake disables the component before any loader setup happens.
 */
using Assets.Scripts.Defines;
using Assets.Scripts.Debugs;
using Assets.Scripts.Sys.Assets;
using Common.Assets;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using UnityEngine;

namespace Assets.Scripts.Logicals.ARplay.Test
{
    /// <summary>
    /// 单个AR目标测试测试
    /// </summary>
    public class SingleARTargetTest : MainThread
    {

        /// <summary>
        /// Degrees of turn per unit of the Mouse X axis on each frame while the right button is
        /// held. The Inspector limits it to 1–10.
        /// </summary>
        [Range(1, 10)]
        public float m_surroundSpeed = 2f;

        public Camera m_mainCamera;

        private TrackableEventHandlerAbstract m_handler;
        private GUIStyle m_style;
        private UICamera.MouseOrTouch m_touch;

        public SingleARTargetTest()
        {
        }

        protected override void onAwake()
        {
            base.onAwake();

            m_handler = UnityEngine.Object.FindObjectOfType<TrackableEventHandlerAbstract>();
            // Returning here also skips the logging and loader setup. Setting enabled to false
            // stops onUpdate.
            if (m_handler == null)
            {
                base.LogError("未找到TrackableEventHandler，无法测试");
                enabled = false;
                return;
            }

            Debugs.Log.Init();
            Singleton<AssetLoader>.Instance.SetLogger(Debugs.Log.Assets);
            Singleton<AssetLoader>.Instance.Init(null);

            Asset.Map = AssetPathInfo.FamilyInfo;

            if (m_mainCamera == null)
            {
                // Used only when no camera was assigned in the Inspector. The first object tagged
                // MainCamera is taken.
                m_mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
            }
        }

        protected override void onStart()
        {
            base.onStart();

            if (m_handler != null)
            {
                ((IEditorTEH)m_handler).InitState();
            }
        }

        protected override void onUpdate()
        {
            m_touch = UICamera.currentTouch;

            // While NGUI reports a current touch, the mouse zoom and turn are skipped for that
            // frame.
            if (m_touch != null)
            {
                return;
            }

            Zoom(Input.GetAxis("Mouse ScrollWheel"));

            //右键拖动
            if (Input.GetKey(KeyCode.Mouse1))
            {
                LookAround(Input.GetAxis("Mouse X"));
            }
        }

        private void OnGUI()
        {
            if (m_handler == null)
            {
                GUILayout.Label("错误，未找到TrackableEventHandler");
                return;
            }

            if (m_style == null)
            {
                // The style copies GUI.skin.button, and GUI.skin can only be read inside OnGUI, so
                // it is built lazily here on first draw.
                m_style = new GUIStyle(GUI.skin.button);
            }

            if (!m_handler.IsTrackingFound)
            {
                if (GUILayout.Button("设置为发现", m_style))
                {
                    ((IEditorTEH)m_handler).SetFound();
                }
            }
            else
            {
                if (GUILayout.Button("设置为丢失", m_style))
                {
                    ((IEditorTEH)m_handler).SetLost();
                    // Returns right after marking the target lost, so DrawFoundUI is not drawn in
                    // the same pass.
                    return;
                }

                DrawFoundUI();
            }
        }

        /// <summary>
        /// Hook for subclasses. It is drawn only while the handler reports tracking found.
        /// </summary>
        protected virtual void DrawFoundUI()
        {
            
        }

        private void Zoom(float zoom)
        {
            if (zoom == 0)
                return;

            // Divides the camera's position vector, which scales it toward the world origin. A
            // scroll of 0.1 divides by 1.1, moving the camera about 9% closer. A scroll of -0.1
            // divides by 0.9, moving it about 11% farther away.
            this.m_mainCamera.transform.position /= (zoom + 1);
        }

        /// <summary>
        /// 水平环绕
        /// </summary>
        /// <param name="surround"></param>
        private void LookAround(float surround)
        {
            // Turns this object, not the camera, around its own up axis. A Mouse X of 0.5 with
            // speed 2 turns it 1 degree.
            transform.Rotate(Vector3.up, surround * m_surroundSpeed);
        }
    }
}
