/*
 * Goto child that starts a black camera fade on its first OnGoto call. It keeps returning running
 * until the time it has added up passes Duration plus half of SecondsToWait. Then it clears its
 * counters so it can run again.
 */
using UnityEngine;
using Cyvezo.Common;
using Assets.Scripts.UI;

namespace Assets.Scripts.Sys.Storyboard.Actions
{
    public class GotoFade : GotoAction
    {
        float _duration = 0;
        bool _bInit = false;

        public float Duration
        {
            get;
            set;
        }

        public float SecondsToWait
        {
            get;
            set;
        }

        public override ActionStatus OnGoto()
        {
            if (!_bInit)
            {
                Singleton<CameraFader>.Instance.FadeInOut(Color.black, Duration, SecondsToWait);
                _bInit = true;
            }

            _duration += Time.deltaTime;
            // Example: with Duration 1 and SecondsToWait 2, the step ends after 2 seconds of
            // summed deltaTime.
            if (_duration < Duration + (SecondsToWait / 2))
            {
                return ActionStatus.AS_RUNNING;
            }

            // The fields are cleared here because GotoFlag calls OnGoto directly rather than
            // through OnUpdate and OnReset.
            _duration = 0;
            _bInit = false;

            return ActionStatus.AS_END;
        }
    }
}
