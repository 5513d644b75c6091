/*
 * Test scene component that runs ARUtils.TapFocusCheck on every frame after the base update.
 */
using Cyvezo.ARFramework;
using Cyvezo.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Logicals.ARplay
{
    /// <summary>
    /// 测试场景
    /// </summary>
    public class TestARDatasetScene : Cyvezo.Common.MonoAbstract
    {
        public TestARDatasetScene()
        {

        }

        protected override void onUpdate()
        {
            base.onUpdate();
            ARUtils.TapFocusCheck();
        }
    }
}
