/*
 * Loading panel that animates a fill ring and an arrow every frame while it is visible, and fades
 * in and out with a TweenAlpha. onAwake prepares a disabled alpha tween from 0 to 1. OnShow(true)
 * activates the object, resets the ring through LoadingInit and plays the tween forward.
 * OnShow(false) plays the tween in reverse and deactivates the object when it ends. SetProgress(1)
 * starts that hide.
 */
using UnityEngine;
using Cyvezo.NGUI;

namespace Assets.Scripts.UI
{
    public class LoadingPicUI : UIPanelMonoAbstract
    {
        public UISprite m_loadingRound;
        public UISprite m_loadingArrow;
        public UILabel m_label;
        public float rotatePeriod = 3f;
        private float fillAmount = 1;
        bool invert = true;
        public float m_fadeLength = .3f;
        TweenAlpha m_tween;

        protected override void onAwake()
        {
            base.onAwake();
            // The tween is disabled and reset so the panel does not fade on wake. It ignores time
            // scale so the fade still runs when the game's time scale is 0.
            m_tween = TweenAlpha.Begin(gameObject, m_fadeLength, 0);
            m_tween.style = UITweener.Style.Once;
            m_tween.from = 0;
            m_tween.to = 1;
            m_tween.enabled = false;
            m_tween.ResetToBeginning();
            m_tween.ignoreTimeScale = true;
        }

        protected override void onUpdate()
        {
            base.onUpdate();
            if (!HiddenSelf)
                LoadingRound();
        }

        private void LoadingInit()
        {
            // A positive rotatePeriod starts empty and inverted, and a negative one starts full
            // and not inverted. The ring fill is the square of fillAmount, so it speeds up as it
            // goes.
            invert = rotatePeriod > 0;
            fillAmount = invert ? 0 : 1;
            m_loadingRound.fillAmount = fillAmount * fillAmount;
            // The arrow sits at plus or minus 360 times the fill, plus 90 degrees, so it follows
            // the edge of the ring. Fill 0 gives 90 degrees.
            m_loadingArrow.transform.localEulerAngles = Vector3.forward * ((!invert ? 360 : -360) * m_loadingRound.fillAmount + 90);
            m_loadingRound.invert = invert;

            m_tween.PlayForward();
        }

        private void LoadingRound()
        {
            // With rotatePeriod 3, one sweep takes 3 seconds. From LoadingInit the first frame
            // pushes the value below 0, which clamps it to 0 and flips the direction to filling.
            // From then on it fills and empties in turn, and each flip also flips the sprite's
            // invert.
            fillAmount += (!invert ? 1 : -1) * Time.deltaTime / rotatePeriod;
            if (fillAmount > 1)
            {
                fillAmount = 1;
                invert = !invert;
                m_loadingRound.invert = invert;
            }
            else if (fillAmount < 0)
            {
                fillAmount = 0;
                invert = !invert;
                m_loadingRound.invert = invert;
            }
            m_loadingRound.fillAmount = fillAmount * fillAmount;
            m_loadingArrow.transform.localEulerAngles = Vector3.forward * ((!invert ? 360 : -360) * m_loadingRound.fillAmount + 90);
        }

        public string Text
        {
            get
            {
                return m_label.text;
            }
            set
            {
                m_label.text = value;
            }
        }

        protected override void OnShow(bool show)
        {
            if(show == true)
            {
                gameObject.SetActive(true);
                m_tween.RemoveOnFinished(new EventDelegate(fadeoutFinish));
                LoadingInit();
            }
            else
            {
                // The handler is one-shot, and a show during the fade takes it out again, so the
                // deactivation runs only at the end of this hide and not when a show plays the
                // tween forward.
                EventDelegate onfinish = new EventDelegate(fadeoutFinish);
                onfinish.oneShot = true;
                m_tween.AddOnFinished(onfinish);
                m_tween.PlayReverse();
            }
        }
        #region 提供的公共接口
        public void SetProgress(float progress)
        {
            // Only an exact 1 hides the panel, and any other value is ignored.
            if(progress == 1)
            {
                Show(false);
            }
        }
        #endregion

        private void fadeoutFinish()
        {
            gameObject.SetActive(false);
        }

        private class Names
        {
            public const string mask = "Mask";
        }
    }
}
