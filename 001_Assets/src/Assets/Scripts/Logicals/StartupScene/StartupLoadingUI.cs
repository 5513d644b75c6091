/*
 * Startup loading panel that shows a status text, a percentage and one to three cycling dots,
 * redrawn whenever the text or progress changes and by a repeating coroutine. Showing simply
 * activates the object, while hiding plays the attached alpha tween and destroys the object when
 * it finishes.
 */
using Cyvezo;
using Cyvezo.Common;
using Cyvezo.NGUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Logicals.StartupScene
{
    class StartupLoadingUI : UIPanelMonoAbstract
    {
        private TweenAlpha m_tween;

        private UIInput m_input;

        private UILabel _textLabel;
        private float _progress;

        /// <summary>
        /// Number of trailing dots, cycling from 1 to _maxCount.
        /// </summary>
        private int _count;

        private string _text = "启动中";

        private int _maxCount = 3;
        /// <summary>
        /// Seconds between dot steps.
        /// </summary>
        private float _progresDelay = 0.8f;


        protected override void onAwake()
        {
            base.onAwake();
            m_tween = GetComponent<TweenAlpha>();
            m_input = GetComponentInChildren<UIInput>();
            if (m_input!=null)
            {
                Log("找到input");
                EventDelegate.Add(m_input.onChange, new EventDelegate.Callback(InputOnChange));
            }
            // If no child with this name exists, the label stays null, every label update is
            // skipped and the dot coroutine never starts.
            _textLabel = this.GetNode<UILabel>(Names.Label_text);
        }

        protected override void onStart()
        {
            base.onStart();
            if (_textLabel != null)
            {
                _textLabel.text = string.Empty;
                StartCoroutine(ProgressCoroutine());
            }
        }

        protected override void OnShow(bool show)
        {
            if (show)
            {
                gameObject.SetActive(true);
            }
            else
            {
                // Hiding fades the panel out and destroys it when the tween finishes; showing does
                // not replay the tween in reverse.
                m_tween.SetOnFinished(OnHideFinish);
                m_tween.PlayForward();
            }
        }

        public void SetText(string content)
        {
            _text = content;
            UpdateLabel();
        }

        public void UpdateProgress(float progress)
        {
            _progress = progress;
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            if (_textLabel != null)
            {
                string point = string.Empty;
                for (int i = 0; i < _count; i++)
                {
                    point += ".";
                }
                // Progress 0.5 with _count 2 renders as the text, three spaces, "50%" and "..".
                _textLabel.text = string.Format("{0}   {1}%{2}", _text, _progress * 100, point);
            }
        }

        public void FatalError(string err)
        {
            Singleton<AlertModule>.Instance.SetPosition(AlertModule.ScreenPosition.Bottom, 150);
            Singleton<AlertModule>.Instance.Show(string.Format("发生致命错误:{0},\r\n请重启app后尝试。", err), 99);
        }

        IEnumerator ProgressCoroutine()
        {
            while (true)
            {
                // With _maxCount 3, the dots step 1, 2, 3, 1 and so on, one step every
                // _progresDelay seconds.
                _count++;
                if (_count>_maxCount)
                {
                    _count = 1;
                }
                UpdateLabel();
                yield return new WaitForSeconds(_progresDelay);
            }
        }

        void OnHideFinish()
        {
            gameObject.SetActive(false);
            // Runs as the tween's finish callback, so the panel object is gone once the fade-out
            // completes.
            Destroy(gameObject);
        }

        void InputOnChange()
        {
            // Only logs the input's new value; it changes no other state.
            Log("改变输入："+m_input.value);
        }

        private class Names {
            public const string Label_text = "_text";
        }
    }

}
