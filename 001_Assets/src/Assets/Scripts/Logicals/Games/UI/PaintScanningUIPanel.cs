/*
 * Scanning panel for the paint game, built on ScanUI, that adds camera flip and video background
 * reflection buttons. It overrides SubscribeEvents and UnsuscribeEvents without calling the base
 * versions, so ScanUI's tracking found, lost and resource-ready listeners are not registered here.
 * The paint state event takes their place. On ResReady it pushes a PaintARResultPanel from the
 * result path in the UIRes that ScanUI.OnInitWithParam stored. The same UIRes is passed on so the
 * result panel can later find its photo confirm path.
 */
using Cyvezo.ARFramework;
using Cyvezo.ARFramework.Paint;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.UI
{
    class PaintScanningUIPanel : ScanUI
    {
        private UIButton _btn_CameraRevert;
        private UIButton _btn_videoBgReflection;

        protected override void onAwake()
        {
            base.onAwake();

            _btn_CameraRevert = GetNode<UIButton>("btn_camera");
            if(_btn_CameraRevert != null)
                AddClickHandler(_btn_CameraRevert.gameObject, OnCameraRevertBtnClick);

            _btn_videoBgReflection = GetNode<UIButton>("btn_videoBgReflection");
            if (_btn_videoBgReflection != null)
                AddClickHandler(_btn_videoBgReflection.gameObject, OnVideoBgReflectionBtnClick);
        }   





        protected override void SubscribeEvents()
        {
            // This override replaces ScanUI's tracking subscriptions, so the result panel is
            // pushed only through the paint state event.
            EventDispatcher.AddEventListener<PaintState>("EVT_PAINT_STATE_CHANGE", OnPaintStateChange);
        }

        protected override void UnsuscribeEvents()
        {
            EventDispatcher.RemoveEventListener<PaintState>("EVT_PAINT_STATE_CHANGE", OnPaintStateChange);
        }
        private void OnCameraRevertBtnClick(GameObject go)
        {
            ARUtils.ToggleCameraDirection();
        }

        private void OnVideoBgReflectionBtnClick(GameObject go)
        {
            Singleton<ARManager>.Instance.Sdk.ToggleVideoBgReflection();
        }
        protected void OnPaintStateChange(PaintState state)
        {
            switch (state)
            {
                case PaintState.Found:
                    break;
                case PaintState.Qualified:
                    break;
                case PaintState.ResReady:
                    // _resPath holds a value only if this panel was initialised with a UIRes.
                    // Passing it as the init parameter lets ScanResultUI.OnInitWithParam store it
                    // for the take-photo button.
                    Singleton<NGUIManager>.Instance.Push<PaintARResultPanel>(_resPath.result, _resPath);
                    break;
                case PaintState.Lost:
                    break;
                default:
                    break;
            }
        }

        private class Names
        {
            public const string BTN_CAMERA_REVERT = "btn_camera";
            public const string BTN_VideoBgReflection = "btn_videoBgReflection";
        }
    }
}
