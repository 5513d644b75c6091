/*
 * A two-button prompt panel. Either button hides it and sets the INTRO option to true, so both
 * answers are recorded. Only the yes button also starts PlayMovie, which plays a bundled
 * full-screen movie on mobile platforms, logs a warning on other platforms, and then waits one
 * second.
 */
using UnityEngine;
using Cyvezo.NGUI;
using Assets.Scripts.Sys;
using System.Collections;
using Cyvezo.Common;

namespace Assets.Scripts.Logicals.Hub.UI
{
    class CheckFirstPanel : UIPanelMonoAbstract
    {
        public GameObject m_yesBtnGo, m_noBtnGo;
 

        protected override void onAwake()
        {
            base.onAwake();
            AddClickHandler(m_yesBtnGo, YesBtnClick);
            AddClickHandler(m_noBtnGo, NoBtnClick);

        }

        private void YesBtnClick(GameObject go)
        {
            Show(false);
            Options.Instance.SetBool(Option.INTRO, true);
            // The coroutine runs on the shared MainThread instance rather than on this panel, so
            // it does not depend on the panel staying active after Show(false).
            MainThread.Instance.StartCoroutine(PlayMovie());
            
        }
        
        private void NoBtnClick(GameObject go)
        {
            Show(false);
            Options.Instance.SetBool(Option.INTRO, true);

        }
        protected IEnumerator PlayMovie()
        {

            if (Application.isMobilePlatform)
            {
                Handheld.PlayFullScreenMovie("Movie/introduces.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);

            }
            else
            {
                CyvezoDebug.LogWarning("CheckFirstPanel: can't play movie because it isn't mobile platform");
            }

            yield return new WaitForSeconds(1f);
        }


    }
}
