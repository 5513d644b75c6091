/*
 * An animation-event handler that uses the base class's event matching and routes each matching
 * event to play; it exposes a Light field for the inspector.
 */
using UnityEngine;
using Cyvezo;
using Cyvezo.Common;
using Cyvezo.Common.Scripts;
namespace Common.Scripts.Animators
{
    [AddComponentMenu("Cyvezo/AnimationEvent处理器/Light")]
    public class AniEvt_Light : AniEvtHandlerBase
    {
        public Light m_light;

        #region unity function

        #endregion

        protected override void OnFire()
        {
            play();
        }

        void play()
        {
        }
    }
}
