/*
 * Sits in front of the settings panel: one of three shape hints is shown, and the user must press
 * the button for that shape. Model holds the current answer (0 triangle, 1 quads, 2 circle), and
 * RandomAnswer picks one that differs from the last; ViewModel ties each answer to its hint sprite
 * and button. onAwake builds these links and shows the first hint. A correct press pops this panel
 * and pushes SettingsPanel, a wrong press draws a new answer and refreshes the hint, and the close
 * button and the mask only pop the panel.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Cyvezo.Common;
using Cyvezo.NGUI;

namespace Assets.Scripts.Logicals.Hub.UI
{
    public class ParentProvingUIPanel : UIPanelMonoAbstract
    {
        private class Names
        {
            public const string CLOSE_BUTTON                = "_close_btn";
            public const string TRIANGLE_BUTTON             = "_triangle_btn";
            public const string QUADS_BUTTON                = "_quads_btn";
            public const string CIRCLE_BUTTON               = "_circle_btn";

            public const string TRIANGLE_SPRITE             = "_question_triangle";
            public const string QUADS_SPRITE                = "_question_quads";
            public const string CIRCLE_SPRITE               = "_question_circle";

            public const string MASK                        = "_mask";

        }

        private Transform _closeButton;
        /// <summary>
        /// Not assigned anywhere in the shown methods.
        /// </summary>
        private Transform _confirmButton;
        private Transform _triangleButton;
        private Transform _quadsButton;
        private Transform _circleButton;
        private Transform _triangleSprite;
        private Transform _quadsSprite;
        private Transform _circleSprite;
        private Transform _mask;

        private Model _mathModel;

        /// <summary>
        /// Maps a pressed button back to its view model; clicks from objects not in the map are
        /// ignored.
        /// </summary>
        private Dictionary<GameObject, ViewModel> _btnAnswerDic = new Dictionary<GameObject, ViewModel>();
        /// <summary>
        /// Indexed by answer value, so each entry's position must equal its Answer, because
        /// RefreshUI reads it with CurrentAnswer.
        /// </summary>
        private List<ViewModel> _viewModelList = new List<ViewModel>();

        public ParentProvingUIPanel() : base()
        {
        }

        private class ViewModel
        {
            public ViewModel(int answer, GameObject tipGo, GameObject btnGo)
            {
                this.Answer = answer;
                this.Btn = btnGo;
                this.Tip = tipGo;
            }

            public int Answer { get; private set; }

            public GameObject Btn { get; private set; }

            public GameObject Tip { get; private set; }
        }

        private class Model
        {
            /// <summary>
            /// -1 until the first RandomAnswer call.
            /// </summary>
            private int _answer;
            private List<int> _questions = new List<int>();
            public Model() : base()
            {
                _questions.AddRange(new List<int>(){0, 1, 2});
                _answer = -1;
            }

            public int CurrentAnswer
            {
                get { return _answer; }
            }

            /// <summary>
            /// Scratch list reused by every call and cleared afterwards, so each call starts from
            /// an empty list.
            /// </summary>
            private List<int> _tmp = new List<int>();
            /// <summary>
            /// Copies the questions, removes the current answer and picks one of the rest at
            /// random. On the first call -1 is not in the list, so any of 3 can be chosen; later
            /// calls choose between 2. For example, answer 1 leaves {0, 2}, Random.Range(0, 2)
            /// returns index 0 or 1, and the new answer is 0 or 2, never 1 again.
            /// </summary>
            public int RandomAnswer()
            {
                _tmp.AddRange(this._questions);
                _tmp.Remove(_answer);

                _answer = (_tmp[UnityEngine.Random.Range(0, _tmp.Count)]);
                
                _tmp.Clear();

                return _answer;
            }
        }

        protected override void onAwake()
        {
            base.onAwake();

            _closeButton = GetNode(Names.CLOSE_BUTTON);
            // Buttons and the mask get handlers only when found; all three choice buttons share
            // one handler and are told apart by _btnAnswerDic.
            if(_closeButton != null)
            {
                AddClickHandler(_closeButton.gameObject, OnClickCloseButton);
            }

            _triangleButton = GetNode(Names.TRIANGLE_BUTTON);
            if (_triangleButton != null)
            {
                AddClickHandler(_triangleButton.gameObject, OnClickChoiceButton);
            }
            _quadsButton = GetNode(Names.QUADS_BUTTON);
            if (_quadsButton != null)
            {
                AddClickHandler(_quadsButton.gameObject, OnClickChoiceButton);
            }
            _circleButton = GetNode(Names.CIRCLE_BUTTON);
            if (_circleButton != null)
            {
                AddClickHandler(_circleButton.gameObject, OnClickChoiceButton);
            }

            _mask = GetNode(Names.MASK);
            if(_mask != null)
            {
                AddClickHandler(_mask.gameObject, OnClickMask);
            }

            // All three hints start hidden; RefreshUI later shows only the one matching the
            // answer.
            _triangleSprite = GetNode(Names.TRIANGLE_SPRITE);
            _triangleSprite.gameObject.SetActive(false);
            _quadsSprite = GetNode(Names.QUADS_SPRITE);
            _quadsSprite.gameObject.SetActive(false);
            _circleSprite = GetNode(Names.CIRCLE_SPRITE);
            _circleSprite.gameObject.SetActive(false);


            // Must run before RefreshUI, because with the initial -1 answer RefreshUI would index
            // the view model list with -1.
            _mathModel = new Model();
            _mathModel.RandomAnswer();

            // Answers 0, 1 and 2 match the values in Model._questions, and each view model is
            // added at the list position equal to its answer.
            var vm0 = new ViewModel(0, _triangleSprite.gameObject, _triangleButton.gameObject);
            _viewModelList.Add(vm0);
            _viewModelList.Add(new ViewModel(1, _quadsSprite.gameObject, _quadsButton.gameObject));
            _viewModelList.Add(new ViewModel(2, _circleSprite.gameObject, _circleButton.gameObject  ));

            _btnAnswerDic.Add(_triangleButton.gameObject, _viewModelList[0]);
            _btnAnswerDic.Add(_quadsButton.gameObject, _viewModelList[1]);
            _btnAnswerDic.Add(_circleButton.gameObject, _viewModelList[2]);

            RefreshUI();
        }

        protected override void OnInit()
        {
            base.OnInit();

            // Configured in OnInit as a popup window with the DoNothing show mode.
            WinData.Mode = UIWindowShowMode.DoNothing;
            WinData.Type = UIWindowType.Popup;
        }

        protected override void OnInitWithParam(object param)
        {
            base.OnInitWithParam(param);

        }

        private void OnClickChoiceButton(GameObject go)
        {
            ViewModel answer = null;
            if (!_btnAnswerDic.TryGetValue(go, out answer))
            {
                return;
            }

            // Compares the pressed button's fixed answer with the model's current random one.
            if(answer.Answer == _mathModel.CurrentAnswer)
            {
                OnAnswerSuccess();
            }
            else
            {
                OnAnswerFail();
            }
        }

        private void OnClickCloseButton(GameObject go)
        {
            NGUIManager.Instance.Pop();
        }

        private void OnClickMask(GameObject go)
        {
            NGUIManager.Instance.Pop();
        }

        private void OnAnswerSuccess()
        {
            // Pops first so that SettingsPanel replaces this panel instead of being pushed on top
            // of it.
            NGUIManager.Instance.Pop();
            NGUIManager.Instance.Push<SettingsPanel>("Prefabs/UI/Hub/Settings/SettingsPanel");
        }

        private void OnAnswerFail()
        {
            // A miss always changes the shown shape, because RandomAnswer excludes the current
            // answer.
            _mathModel.RandomAnswer();
            RefreshUI();
        }

        private void RefreshUI()
        {
            // Hides all three hints first, so exactly one is visible after each refresh.
            _triangleSprite.gameObject.SetActive(false);
            _quadsSprite.gameObject.SetActive(false);
            _circleSprite.gameObject.SetActive(false);

            _viewModelList[_mathModel.CurrentAnswer].Tip.SetActive(true);
        }

    }
}
