/*
 * An alert test panel. onStart sets up logging, the asset loader and the asset path map. It then
 * sets AlertModule's PrefabPath to UI/Alert before calling Init. OnGUI shows an editable text
 * field and buttons that place the alert at the top, the bottom, the centre or m_ref's position,
 * then show the typed text with 3 as the second argument. A last button shows a fixed multi-line
 * message without setting a position.
 */
using Assets.Scripts.Debugs;
using Assets.Scripts.Sys.Assets;
using Common;
using Common.Assets;
using Cyvezo.Common;
using Cyvezo.Common.Files;
using Cyvezo.NGUI;
using UnityEngine;

namespace Assets.Scripts.Test.UI
{
    class TestAlert : MainThread
    {
        public Transform m_ref;
        private string m_content = string.Empty;

        protected override void onStart()
        {
            base.onStart();

            // 日志debug
            Debugs.Log.Init();
            if (ScreenDebugger.HasInstance)
            {
                Debugs.Log.SetScreenDebugger(ScreenDebugger.Instance);
            }

            // assetLoader初始化
            AssetLoader loader = AssetLoader.Instance;
            loader.SetLogger(Debugs.Log.Assets);
            loader.Init(null);

            // pathInfo初始化
            Asset.Map = AssetPathInfo.FamilyInfo;

            // 提示初始化
            AlertModule module = AlertModule.Instance;
            module.PrefabPath = "UI/Alert";
            module.Init(null);
        }

        void OnGUI()
        {
            // TextField returns the edited text each pass, and it must be stored back here or
            // typing would be lost.
            m_content = GUILayout.TextField(m_content);

            if (GUILayout.Button("弹出up", GUILayout.Width(200)))
            {
                AlertModule.Instance.SetPosition(AlertModule.ScreenPosition.Up, 0);
                AlertModule.Instance.Show(m_content, 3);
            }

            if (GUILayout.Button("弹出bottom", GUILayout.Width(200)))
            {
                AlertModule.Instance.SetPosition(AlertModule.ScreenPosition.Bottom, 0);
                AlertModule.Instance.Show(m_content, 3);
            }

            if (GUILayout.Button("弹出center", GUILayout.Width(200)))
            {
                AlertModule.Instance.SetPosition(AlertModule.ScreenPosition.Center, 100);
                AlertModule.Instance.Show(m_content, 3);
            }

            if(GUILayout.Button("设置到ref位置"))
            {
                // m_ref is assigned in the inspector; the alert is placed relative to that
                // transform.
                AlertModule.Instance.SetPositionRef(m_ref);
                AlertModule.Instance.Show(m_content, 3);
            }

            if (GUILayout.Button("喝喝"))
            {
                // No SetPosition call here, so the alert keeps whatever position the last button
                // set. The \r\n pairs split the message into three lines.
                AlertModule.Instance.Show("标注为\"未激活\"的审核专用账号是无法进行激活操作的，\r\n请进行\"试用\"相关的体验，\r\n或使用\"已激活\"的审核专用账号进行登录", 3);
            }

        }
    }

}
