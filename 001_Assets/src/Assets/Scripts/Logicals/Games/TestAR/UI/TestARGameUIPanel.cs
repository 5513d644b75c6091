/*
 * A minimal panel whose only control is a back button: onAwake finds the node by name and binds
 * it, and a click exits the current game and then hides the button.
 */
using UnityEngine;
using DG.Tweening;

using Cyvezo.Common;
using Cyvezo.NGUI;

namespace Assets.Scripts.Logicals.Games.TestAR.UI
{
    internal class TestARGameUIPanel : UIPanelMonoAbstract
    {
        private class Names
        {
            public const string btn = "_backBtn";
        }

        private GameObject m_backBtn;

        protected override void onAwake()
        {
            base.onAwake();
            var t = GetNode(Names.btn);
            m_backBtn = t.gameObject;
            AddClickHandler(m_backBtn, BtnClick);
        }

        private void BtnClick(GameObject go)
        {
            GameUtils.ExitGame();
            m_backBtn.SetActive(false);
        }
    }
}
