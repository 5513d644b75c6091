/*
 * Test entry for TimeRestrictionModule. onStart caps the frame rate at m_fps and sets up logging,
 * the asset loader and the asset path map. It then enables the module and subscribes to
 * OnRestrictionReached, which only logs. OnGUI polls the module every pass. In rest state it shows
 * the rest time left; otherwise it shows the play time left and a toggle that reports entering or
 * leaving entertainment. m_isInPlayState tracks which of the two calls is due next.
 */
using Assets.Scripts.Debugs;
using Assets.Scripts.Sys;
using Assets.Scripts.Sys.Assets;
using Common;
using Cyvezo.Common;
using Common.Assets;
using UnityEngine;

namespace Assets.Scripts.Test.TimeRestrictionTest
{
    public class TimeRestrictionTestEntry : MainThread
    {
        /// <summary>
        /// Applied to Application.targetFrameRate once, in onStart.
        /// </summary>
        public int m_fps = 30;
        private TimeRestrictionModule m_trModule;

        /// <summary>
        /// A local flag that is not read back from the module, so the first press in a run always
        /// calls OnEnterEntertainment.
        /// </summary>
        private bool m_isInPlayState = false;

        protected override void onStart()
        {
            base.onStart();
            Application.targetFrameRate = m_fps;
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

            m_trModule = TimeRestrictionModule.Instance;
            m_trModule.SetEnable(true);
            m_trModule.OnRestrictionReached += OnRestrictionReached;
        }

        private void OnRestrictionReached()
        {
            Log("时间限制到");
        }

        void OnGUI()
        {
            // In rest state the toggle is not drawn, so m_isInPlayState keeps its value until rest
            // ends.
            if(m_trModule.GetIsInRestState())
            {
                float f = m_trModule.GetLeftRestSeconds();
                GUILayout.Label("当前在休息状态");
                // Shows the seconds and the same value divided by 60 without rounding. For
                // example, f = 90 shows 90 seconds, which is 1.5 minutes.
                GUILayout.Label(string.Format("剩余的休息时间：{0}秒，即{1}分", f, f / 60f));
            }
            else
            {
                float f = m_trModule.LeftPlaySeconds;

                GUILayout.Label("当前不在休息状态");
                GUILayout.Label(string.Format("还可以娱乐{0}秒，即{1}分", f, f / 60f));

                // 添加测试按钮：第二个逻辑表示一次游戏打开结束
                if(m_isInPlayState)
                {
                    if(GUILayout.Button("离开娱乐"))
                    {
                        m_isInPlayState = false;
                        m_trModule.OnLeaveEntertainment();
                    }
                }
                else
                {
                    if(GUILayout.Button("进入娱乐"))
                    {
                        m_isInPlayState = true;
                        m_trModule.OnEnterEntertainment();
                    }
                }
            }
        }
    }
}
