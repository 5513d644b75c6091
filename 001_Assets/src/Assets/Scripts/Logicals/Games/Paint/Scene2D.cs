/*
 * Routes audio to the 2D scene camera while the scene is enabled. onAwake finds the child
 * Scene2DCamera and gives it an AudioListener if it has none; onEnable switches SoundManager to
 * that listener and onDisable has SoundManager recover its previous one.
 */
using Assets.Scripts.Logicals.Products.Model;
using Assets.Scripts.Sys;
using Assets.Scripts.UI;

using Cyvezo.Common;
using Cyvezo.Common.Platform;

using UnityEngine;


using SolroRel.ABSystem;
using SolroRel.Core;

using Cyvezo.ARFramework.Paint;
namespace Assets.Scripts.Logicals.Games.Paint
{
    public class Scene2D : MonoAbstract
    {
        public float m_horizontalMin;
        public float m_horizontalMax = 10;

        private Scene2DCamera m_cam;

        private AudioListener m_audioListener;
        // Unity events
        protected override void onAwake()
        {
            base.onAwake();

            m_cam = GetComponentInChildren<Scene2DCamera>();
            if(m_cam == null)
            {
                LogError("在孩子中未找到Scene2DCamera！！");
                // Returning here leaves m_audioListener null, so onEnable skips the switch,
                // although onDisable still calls RecoverListener.
                return;
            }
            m_audioListener = m_cam.GetComponent<AudioListener>();
            if(m_audioListener == null)
            {
                m_audioListener = m_cam.gameObject.AddComponent<AudioListener>();
            }

            //6.5.8版本开始，AR场景SDK将占有摄像头和声音监听器，并在每帧销毁。
            // 如果游戏需要多个摄像头或声音监听器，应该禁用掉多余的组件。目前AR 3D 2D场景共存于一个Scene，所以有AR相机和2D场景相机
            // 现在AR 场景未启动，则2D相机使用打开的声音监听器。如果启动了AR，会自动销毁2D相机的听众，当AR退出之后，再重新启用之前2D相机的听众。
            // 如果Scene2D使用的是AudioListener的话，那么不需要更改AR SDK的随销毁情况下恢复声音监听的代码了。
        }

        protected override void onEnable()
        {
            base.onEnable();

            if (m_audioListener != null)
            {
                // The switch runs on every enable and is undone by RecoverListener in onDisable.
                Singleton<SoundManager>.Instance.SwitchListener(m_audioListener);
            }
        }

        protected override void onDisable()
        {
            Singleton<SoundManager>.Instance.RecoverListener();
            base.onDisable();
        }
    }
}
