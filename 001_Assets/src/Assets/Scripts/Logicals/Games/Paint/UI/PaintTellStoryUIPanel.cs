/*
 * Plays a sequence of storyboard scenes, starting at id 10001, with 10006 treated as the last by
 * Check, plus previous/next buttons and a narration box. The FadeCamera coroutine loads each
 * scene: it fades a cover panel in, swaps the old scene object for a newly loaded bundle, builds a
 * Storyboard for mCurrentStoryId, plays it and fades out again. Within a scene the buttons step
 * through the storyboard's tags, and past either end they change mCurrentStoryId and load the
 * neighbouring scene. Storyboard events drive the rest: narration keys show localized text,
 * Paint_SHOW_BUTTON reveals the buttons and sets the mode for the next click, and the finished
 * event hides the text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cyvezo.NGUI;
using Cyvezo.Common;
using Cyvezo.ARFramework;
using DG.Tweening;
using Assets.Scripts.Sys.Storyboard;
using Assets.Scripts.UI;

namespace Assets.Scripts.Logicals.Games.Paint.UI
{
    /// <summary>
    /// 讲故事的界面
    /// </summary>
    class PaintTellStoryUIPanel : UIPanelMonoAbstract
    {
        const string EXIT_BUTTON = "exit_btn";
        const string PRE_BUTTON = "pre_btn";
        const string NEXT_BUTTON = "next_btn";
        const string STORY_CONTENT_BG = "story_content";
        const string STORY_CONTENT_TXT = "story_content_text";
        /// <summary>
        /// The cover panel doubles as a busy flag: while its GameObject is active a scene change is
        /// in progress, and both navigation click handlers return early.
        /// </summary>
        const string CAMERA_FADE_Panel = "_CamFadePanel";
        const float CAMERA_FADE_LENGTH = 1.0f;
        const int FIRST_STORY_ID = 10001;
        UIButton _preButton;
        UIButton _nextButton;
        UILabel _storyContent;
        UISprite _storyContentBG;
        UIPanel _camFadePanel;

        /// <summary>
        /// Set from the Paint_SHOW_BUTTON event and reset to null after every navigation click, so
        /// "NextSection" applies to one click only.
        /// </summary>
        string _param;
        private static bool bStatus = false;
        Storyboard _story = null;
        GameObject _storyGo = null;

        private int mCurrentStoryId = 0;

        /// <summary>
        /// Tags of the current storyboard; _currStoryTagIndex is the tag now playing and is reset
        /// to 0 whenever a scene loads.
        /// </summary>
        private List<string> _storyTags = new List<string>();
        private int _currStoryTagIndex = 0;

        protected override void onAwake()
        {
            base.onAwake();

            var exitBtn = GetNode(EXIT_BUTTON);
            if (exitBtn == null)
            {
                CyvezoDebug.LogError("PaintTellStoryPanel can't find exist button");
            }
            else
            {
                AddClickHandler(exitBtn.gameObject, OnClickExitButton);
            }

            _preButton = GetNode<UIButton>(PRE_BUTTON);
            if (_preButton == null)
            {
                CyvezoDebug.LogError("PaintTellStoryPanel can't find exit button");
            }
            else
            {
                AddClickHandler(_preButton.gameObject, OnClickPreSectionButton);
            }

            _nextButton = GetNode<UIButton>(NEXT_BUTTON);
            if (_nextButton == null)
            {
                CyvezoDebug.LogError("PaintTellStoryPanel can't find next button");
            }
            else
            {
                AddClickHandler(_nextButton.gameObject, OnClickNextSectionButton);
            }


            _storyContent = GetNode<UILabel>(STORY_CONTENT_TXT);
            if (_storyContent == null)
            {
                CyvezoDebug.LogError("PaintTellStoryPanel can't find UILabel of story_content_text");
            }
            else
            {
                _storyContent.text = string.Empty;
            }

            _storyContentBG = GetNode<UISprite>(STORY_CONTENT_BG);
            if (_storyContentBG == null)
            {
                CyvezoDebug.LogError("PaintTellStoryPanel can't find UISprite of story_content");
            }

            // Narration stays hidden until an EVENT_TELL_STORY delivers content.
            OnSetHide();


            _camFadePanel = GetNode<UIPanel>(CAMERA_FADE_Panel);
            // The cover starts invisible and inactive, so clicks are accepted until a fade begins.
            _camFadePanel.alpha = 0;
            _camFadePanel.gameObject.SetActive(false);
        }

        protected override void OnInit()
        {
            base.OnInit();

            OnShow(true);

            // Starts at the first scene; without a Prefab entry in its context, no scene is loaded
            // and the button check is skipped.
            Dictionary<string, object> context = Storyboard.GetStoryContext(FIRST_STORY_ID);
            mCurrentStoryId = FIRST_STORY_ID;
            if (false == context.ContainsKey("Prefab"))
            {
                CyvezoDebug.LogError("can't find context param by name {0}", "Prefab");
                return;
            }
            StartCoroutine(FadeCamera(context));

            Check();
        }

        protected override void onStart()
        {
            base.onStart();
        }

        protected override void onEnable()
        {
            base.onEnable();

            Subscribe();
        }

        protected override void onDisable()
        {
            UnSubscribe();

            base.onDisable();
        }

        protected override void onDestroy()
        {
            UnSubscribe();

            base.onDestroy();
        }

        /// <summary>
        /// 订阅相应事件
        /// </summary>
        protected void Subscribe()
        {
            EventDispatcher.AddEventListener<string>("EVENT_TELL_STORY", OnShowStoryContent);
            EventDispatcher.AddEventListener<string>("Paint_SHOW_BUTTON", OnSetButtonEnable);
            EventDispatcher.AddEventListener("EVENT_TELL_STORY_FINISHED", OnSetHide);
        }

        protected void UnSubscribe()
        {
            EventDispatcher.RemoveEventListener<string>("EVENT_TELL_STORY", OnShowStoryContent);
            EventDispatcher.RemoveEventListener<string>("Paint_SHOW_BUTTON", OnSetButtonEnable);
            EventDispatcher.RemoveEventListener("EVENT_TELL_STORY_FINISHED", OnSetHide);
        }

        protected void OnClickExitButton(GameObject go)
        {
            Log("PaintTellStoryPanel OnClickExitButton");
            // Stops and removes the current scene before navigating back to the main paint panel.
            if (null != _story)
            {
                _story.Stop();
            }

            if(null != _storyGo)
            {
                Destroy(_storyGo);
                _storyGo = null;
            }

            NGUIManager.Instance.Navigate<PaintUIPanel>("Prefabs/UI/Paint/PaintUI");
        }

        protected void OnClickPreSectionButton(GameObject go)
        {
            // Ignores the click while SetEnableButton has disabled the button or while a fade is
            // running.
            if (_preButton.isEnabled == false || _camFadePanel.gameObject.activeSelf)
            {
                return;
            }
            CyvezoDebug.Log("PaintTellStoryPanel OnClickPreButton");

            // At the first tag the previous scene is loaded; otherwise the previous tag plays.
            // Example: with tags [a, b, c] at index 2, a click plays b and leaves the index at 1.
            if(_currStoryTagIndex == 0)
            {
                Dictionary<string, object> context = Storyboard.GetStoryContext(--mCurrentStoryId);
                if (false == context.ContainsKey("Prefab"))
                {
                    CyvezoDebug.LogError("can't find context param by name {0}", "Prefab");
                    return;
                }
                StartCoroutine(FadeCamera(context));
            }
            else
            {
                _story.Play(_storyTags[--_currStoryTagIndex]);
            }

            _param = null;

            Check();
        }

        protected void OnClickNextSectionButton(GameObject go)
        {
            if (_nextButton.isEnabled == false || _camFadePanel.gameObject.activeSelf)
            {
                return;
            }

            CyvezoDebug.Log("PaintTellStoryPanel OnClickNextButton");

            // Tag mode hands the step to the storyboard through Paint_TELL_STORY_NEXT_SECTION and
            // only advances the index here.
            if (_param == "NextSection") // Tag Mode
            {
                _currStoryTagIndex ++;

                EventDispatcher.TriggerEvent("Paint_TELL_STORY_NEXT_SECTION");
            }
            else // Scene Mode [Use Next Button]
            {
                // At or past the last tag the next scene loads: with 3 tags, index 2 passes 2 >=
                // 2. An empty tag list gives Count - 1 = -1, so any index loads the next scene.
                if(_currStoryTagIndex >= _storyTags.Count - 1)
                {
                    Dictionary<string, object> context = Storyboard.GetStoryContext(++mCurrentStoryId);
                    if (false == context.ContainsKey("Prefab"))
                    {
                        CyvezoDebug.LogError("can't find context param by name {0}", "Prefab");
                        return;
                    }
                    StartCoroutine(FadeCamera(context));
                }
                else
                {
                    _story.Play(_storyTags[++_currStoryTagIndex]);
                }
            }

            _param = null;

            Check();
        }

        IEnumerator FadeCamera(Dictionary<string, object> context)
        {
            _camFadePanel.gameObject.SetActive(true);

            // Fades the cover in over CAMERA_FADE_LENGTH seconds, one step per frame. The factor
            // is clamped, so the last frame sets alpha to exactly 1, and the loop ends once t
            // exceeds 1 second, after about 61 frames at 60 fps.
            float t = 0;
            float factor = 0.0f;
            while (true)
            {
                factor = t / CAMERA_FADE_LENGTH;
                if (factor > 1.0f)
                    factor = 1.0f;
                _camFadePanel.alpha = Mathf.Lerp(0.0f, 1.0f, factor);
                if (t > CAMERA_FADE_LENGTH)
                    break;

                yield return 1;
                t += Time.deltaTime;
            } 

            // Only one scene object exists at a time: the old story is stopped and its object
            // destroyed before the new bundle is requested.
            if (_story != null) _story.Stop();
            if ( _storyGo != null )
            {
                Destroy(_storyGo);
                _storyGo = null;
            }
            PaintGame game = GameUtils.GetCurrentGame<PaintGame>();
            // The context's Prefab value is resolved through the current PaintGame's product path
            // into a bundle name, and the load task is polled each frame until it leaves
            // TS_PENDING.
            string resPath = Assets.Scripts.Defines.FileVars.GetBundleName(game.Product.GetAbsolutePath((string)context["Prefab"]));

            var loadingTask = Cyvezo.Common.Singleton<SolroRel.ABSystem.AssetLoader2>.Instance.Load(resPath);
            while( loadingTask.Status == SolroRel.Core.TaskStatus.TS_PENDING) 
            {
                yield return 1;
            }

            if( loadingTask.Status != SolroRel.Core.TaskStatus.TS_FINISHED )
            {
                LogError("加载故事资源失败:path={0},error={1}", resPath, loadingTask.Message);
                // On a failed load the fade panel is hidden again, and the old scene is
                // already gone.
                _camFadePanel.alpha = 0;
                _camFadePanel.gameObject.SetActive(false);
                yield break;
            }

            _storyGo = loadingTask.Result as GameObject;
            _storyGo.name = _storyGo.name.Replace("(Clone)", string.Empty);
            // The Storyboard is built from mCurrentStoryId, which the click handlers have already
            // moved to the target scene.
            _story = Storyboard.Create(mCurrentStoryId);
            if(_storyTags.Count != 0)
            {
                // The previous tag list is emptied before the field takes the new storyboard's
                // tags.
                _storyTags.Clear();
            }
            _storyTags = _story.Tags;
            _currStoryTagIndex = 0;

            _story.Play();

            // Fades the cover back out with the same timing, then deactivates it, which lets
            // navigation clicks through again.
            t = 0;
            while (true)
            {
                factor = t / CAMERA_FADE_LENGTH;
                if (factor > 1.0f)
                    factor = 1.0f;
                _camFadePanel.alpha = Mathf.Lerp(1.0f, 0.0f, factor);
                if (t > CAMERA_FADE_LENGTH)
                    break;

                yield return 1;
                t += Time.deltaTime;
            } 

           _camFadePanel.gameObject.SetActive(false);
        }

        protected void OnSetHide()
        {
            // Runs in onAwake and on EVENT_TELL_STORY_FINISHED.
            _storyContentBG.gameObject.SetActive(false);
            _storyContent.gameObject.SetActive(false);
        }

        protected void OnShowStoryContent(string content)
        {
            if(_storyContent == null)
            {
                CyvezoDebug.LogError("PaintTellStoryPanel can't find UILabel of story_content_text");
                return;
            }

            if (content == null || content.Length <=0)
            {
                CyvezoDebug.Log("story's content is null or size=0");
                return;
            }

            _storyContentBG.gameObject.SetActive(true);
            _storyContent.gameObject.SetActive(true);

            // content is a key looked up in Strings; a null result leaves the box shown with its
            // previous text.
            var displayText = Singleton<Strings>.Instance.Get(content);
            if (null != displayText)
            {
                _storyContent.text = string.Empty;
                _storyContent.text = displayText;
                // ResizeHeight lets the label grow with its text, and the background follows it.
                // The background spans 370 units each side of centre, sits 30 above the bottom,
                // and its top is the label height plus 76, at least 108. Example: a label 20 high
                // gives 108, one 100 high gives 176.
                _storyContent.overflowMethod = UILabel.Overflow.ResizeHeight;

                _storyContentBG.leftAnchor.Set(0.5f, -370);
                _storyContentBG.rightAnchor.Set(0.5f, 370);
                _storyContentBG.topAnchor.Set(0.0f, _storyContent.height < 32 ? 32 + 76 : _storyContent.height + 76);
                _storyContentBG.bottomAnchor.Set(0.0f, 30);
                _storyContentBG.UpdateAnchors();
            }
        }

        protected void OnSetButtonEnable(string param)
        {
            // Revealing the buttons leaves their enabled state alone; Check decides that.
            _param = param;
            _nextButton.gameObject.SetActive(true);
            _preButton.gameObject.SetActive(true);
        }

        #region Tween
        /// <summary>
        /// Swaps two objects' positions: pre moves from prePos to nextPos while next moves from
        /// nextPos to prePos, each after a 0.1 second delay, eased in and out and played once.
        /// </summary>
        void SwitchContent(GameObject pre, Vector3 prePos, float preDuration, GameObject next, Vector3 nextPos, float nextDuration)
        {
            PlayTween(pre, prePos, nextPos, preDuration);
            PlayTween(next, nextPos, prePos, nextDuration);
        }

        /// <summary>
        /// Crossfades by tweening pre to alpha 0 and next to alpha 1.
        /// </summary>
        void SwitchContent(GameObject pre, float preDuration, GameObject next, float nextDuration)
        {
            PlayTween(pre, 0, preDuration);
            PlayTween(next, 1, nextDuration);
        }

        void PlayTween(GameObject go, Vector3 from, Vector3 to, float duration)
        {
            go.transform.localPosition = from;
            var pt = TweenPosition.Begin(go, duration, to);
            pt.delay = 0.1f;
            pt.method = UITweener.Method.EaseInOut;
            pt.style = UITweener.Style.Once;
        }

        void PlayTween(GameObject go, float alpha, float duration)
        {
            var pa = TweenAlpha.Begin(go, duration, alpha);
            pa.delay = 0.1f;
        }
        #endregion

        private void Check()
        {
            /////////////////////////////
            // 讲解控制按钮的显示和隐藏 //
            /////////////////////////////
            if(mCurrentStoryId == FIRST_STORY_ID)
            {
                SetEnableButton(_preButton, false);
                SetEnableButton(_nextButton, true);
            }
            else if(mCurrentStoryId == 10006)
            {
                SetEnableButton(_preButton, true);
                SetEnableButton(_nextButton, false);
            }
            else
            {
                SetEnableButton(_preButton, true);
                SetEnableButton(_nextButton, true);
            }
        }

        private void SetEnableButton(UIButton btn, bool benable)
        {
            // Disabling the UIButton component makes its isEnabled false, which the click handlers
            // check, and SetState with true applies the colour state at once.
            btn.enabled = benable;
            if(benable)
            {
                btn.SetState(UIButtonColor.State.Normal, true);
            }
            else
            {
                btn.SetState(UIButtonColor.State.Disabled, true);
            }

        }
    }
}
