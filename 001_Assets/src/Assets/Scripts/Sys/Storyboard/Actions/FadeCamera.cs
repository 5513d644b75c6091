/*
 * Storyboard step that starts a black camera fade through the CameraFader singleton when it
 * begins. It ends on that same update, so later steps run while the fade is still playing.
 */
using System;
using UnityEngine;
using Assets.Scripts.UI;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard.Actions
{
    public class FadeCamera : Action
    {

        public enum FadeType
        {
            FadeInOut = 0,
            FadeIn,
            FadeOut,
        }


        public float Duration
        {
            get;
            set;
        }

        public FadeType Type
        {
            get;
            set;
        }

        public float SecondsToWait
        {
            get;
            set;
        }

        protected override void OnBegin()
        {
            base.OnBegin();

            // Duration and SecondsToWait go straight to FadeInOut. A step that must wait for the
            // fade needs a Timer or similar after this one.
            Singleton<CameraFader>.Instance.FadeInOut(Color.black, Duration, SecondsToWait);
        }

        protected override ActionStatus Behaviour()
        {
            return ActionStatus.AS_END;
        }


    }
}
