/*
 * Runs the paint game's AR component. Start builds the tip box, publishes it through PaintUtils,
 * shows the loading screen and delays base.Start by one second in a coroutine on MainThread. Stop
 * tears down the tip box, clears PaintUtils and hides the loading picture.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Assets.Scripts.Defines;
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.UI;

using SolroRel.ABSystem;
using SolroRel.Core;
using SolroRel.Security;

using Cyvezo.ARFramework.Paint;
using Cyvezo.Common;

using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Paint
{
    class PaintAR : ARComponentImpl
    {
        private TipBox _tipBox;

        public PaintAR(string dbfileName)
            : base(dbfileName)
        {
        }

        /// <summary>
        /// Hides the base Current and yields null whenever the current handler is not a PaintTEH.
        /// </summary>
        public new PaintTEH Current
        {
            get { return base.Current as PaintTEH; }
        }

        public override void Start()
        {
            // 创建提示框
            _tipBox = new TipBox(PaintRes.TipBoxPrefab);
            _tipBox.OkColor = PaintVars.TIP_OK_COLOR;
            _tipBox.ErrorColor = PaintVars.TIP_ERROR_COLOR;
            PaintUtils.Tipbox = _tipBox;
            // If Start runs again within the second, it replaces _tipBox, so the earlier coroutine
            // also returns and only the latest start goes on.
            TipBox startedTipBox = _tipBox;

            // base.Start runs only after a one-second wait behind the loading screen, and never if
            // Stop ran meanwhile or the AR config fails to load.
            MainThread.Instance.StartCoroutine(WaitToARMode(() =>
            {
                //vuforia初始化可能需要的等待时间
                if (_tipBox != startedTipBox)
                {
                    return;
                }
                if (!LoadARConfig())
                {
                    return;
                }
                base.Start();
            }));
        }

        public override void Stop()
        {
            base.Stop();

            // 销毁提示框
            if (_tipBox != null)
            {
                _tipBox.Destroy();
                _tipBox = null;
            }
            PaintUtils.Tipbox = null;

            PaintUtils.Clear();

            if (Singleton<LoadingPicModule>.HasInstance)
            {
                Singleton<LoadingPicModule>.Instance.Show(false);
            }
        }

        private IEnumerator WaitToARMode(Action action)
        {
            Singleton<LoadingScreenModule>.Instance.ShowLoading();
            // WaitForSeconds counts scaled game time, so Time.timeScale stretches or shrinks this
            // wait.
            yield return new WaitForSeconds(1.0f);
            action();
        }
    }
}
