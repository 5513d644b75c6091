/*
 * Shows a help overlay whose background node, "Texture", acts as a close button. A click pops this
 * panel off the NGUI manager's stack, and a missing background button is logged in onAwake.
 */
using Assets.Scripts.Debugs;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Paint.UI
{
    /// <summary>
    /// 涂涂乐AR界面
    /// </summary>
    class PaintARHelpUIPanel : UIPanelMonoAbstract
    {
        const string BG_BUTTON = "Texture";

        protected override void onAwake()
        {
            base.onAwake();

            var bgBtn = this.GetNode<UIButton>(BG_BUTTON);
            if (bgBtn == null)
            {
                CyvezoDebug.LogError("PaintARUI can't find bg uibutton compont");
            }
            AddClickHandler(bgBtn.gameObject, OnClickCloseButton);
        }

        protected void OnClickCloseButton(GameObject go)
        {
            Singleton<NGUIManager>.Instance.Pop();
        }
    }
}
