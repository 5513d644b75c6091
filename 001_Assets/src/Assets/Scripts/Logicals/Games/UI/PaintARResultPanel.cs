/*
 * Result panel for the paint game that extends ScanResultUI with a video background reflection
 * toggle and a paint state listener. Its Subscribe and UnSubscribe call the base versions first,
 * so the separation mode listener of ScanResultUI stays active alongside EVT_PAINT_STATE_CHANGE.
 * When paint resources become ready it calls Refresh, the same virtual hook ScanResultUI runs on
 * every enable.
 */
using System;
using Assets.Scripts.Logicals.ARplay;
using Cyvezo.ARFramework;
using Cyvezo.ARFramework.Paint;
using Cyvezo.Common;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.UI
{
    internal class PaintARResultPanel : ScanResultUI
    {
        private UIButton _btn_videoBgReflection;


        protected override void onAwake()
        {
            base.onAwake();

            _btn_videoBgReflection = GetNode<UIButton>("btn_videoBgReflection");
            // The reflection button is optional; without it no handler is wired.
            if (_btn_videoBgReflection != null)
                AddClickHandler(_btn_videoBgReflection.gameObject, OnVideoBgReflectionBtnClick);
        }

        protected override void Subscribe()
        {
            base.Subscribe();


            EventDispatcher.AddEventListener<PaintState>("EVT_PAINT_STATE_CHANGE", OnPaintStateChange);

        }

        protected override void UnSubscribe()
        {
            base.UnSubscribe();
            EventDispatcher.RemoveEventListener<PaintState>("EVT_PAINT_STATE_CHANGE", OnPaintStateChange);
        }

        private void OnVideoBgReflectionBtnClick(GameObject go)
        {
            Singleton<ARManager>.Instance.Sdk.ToggleVideoBgReflection();
        }

        /// <summary>
        /// Only ResReady triggers a refresh; every other state, including Lost, leaves the panel as
        /// it is.
        /// </summary>
        protected void OnPaintStateChange(PaintState status)
        {
            switch (status)
            {
                case PaintState.Found:
                    break;
                case PaintState.Qualified:
                    break;
                case PaintState.ResReady:
                    Refresh();
                    break;
                case PaintState.Lost:
                    break;
                default:
                    break;
            }
        }
        private class Names
        {
            public const string BTN_VideoBgReflection = "btn_videoBgReflection";
        }
    }

}
