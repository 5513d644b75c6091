/*
 * Records a voice message for a scanned sticker inside a popup panel. onAwake finds the child
 * nodes and wires the buttons, and OnInitWithParam reads the screen name, the trackable name and
 * the recording length. Pressing record switches the buttons, starts a countdown coroutine that
 * drains the CD sprite, and starts StickerRecorder with a callback. On success that callback pops
 * the top panel and pushes a listening panel, whose save button stores the clip and raises
 * EVENT_RECORD_ACCOMPLISHED. On failure it shows an alert. The close button pops the panel and
 * runs the callback registered through SetCloseCallback.
 */
using Assets.Scripts.Logicals.ARplay;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using Cyvezo.NGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Assets.Scripts.Common.EventBus.EventKeys;

namespace Assets.Scripts.Logicals.Games.Sticker.UI
{
    class RecordingUIPanel : UIPanelMonoAbstract
    {
        /// <summary>
        /// Child node names that onAwake passes to GetNode.
        /// </summary>
        private class Names
        {
            public const string MESSAGE = "Message";
            public const string RIGHT_BTN = "RightBtn";
            public const string LEFT_BTN = "LeftBtn";
            public const string CLOSE = "Close";

            public const string CD = "cd";

            public const string SOUND_WAVE_1 = "sound_wave1";
            public const string SOUND_WAVE_2 = "sound_wave2";
            public const string SOUND_WAVE_3 = "sound_wave3";
        }

        private UILabel _lbMsg;
        private UISprite _spriteCD;
        private Transform _btn_stop;
        private Transform _btn_record;
        private UISprite _btn_close;

        /// <summary>
        /// Starting value only: OnInitWithParam replaces it with StickerRecorder's Length, and
        /// DoCountDown divides by it and uses it as the loop limit.
        /// </summary>
        private float _recordingDuration = 30.0f;
        /// <summary>
        /// Seconds elapsed in the current recording; DoCountDown updates it each frame and
        /// SwitchToRecordingButton sets it back to 0.
        /// </summary>
        private float _currentDuration;

        private Transform _tweenWave1;
        private Transform _tweenWave2;
        private Transform _tweenWave3;

        /// <summary>
        /// Clip returned by a successful StartRecord; it is sent with EVENT_RECORD_ACCOMPLISHED
        /// when the user saves.
        /// </summary>
        private AudioClip _clip;
        private string _trackableName;
        private string _screenName;

        /// <summary>
        /// Because these alert texts are public fields, Unity serializes them, so a prefab can
        /// override them.
        /// </summary>
        public string RecordError = "开启录音失败";
        public string SaveSuccessful = "保存成功";

        /// <summary>
        /// Runs only from the close button, after the pop.
        /// </summary>
        private Action _onCloseCallback;


        protected override void onAwake()
        {
            base.onAwake();

            _lbMsg = GetNode<UILabel>(Names.MESSAGE);
            _spriteCD = GetNode<UISprite>(Names.CD);
            _btn_record = GetNode(Names.RIGHT_BTN);
            _btn_stop = GetNode(Names.LEFT_BTN);
            _btn_close = GetNode<UISprite>(Names.CLOSE);

            // The close node is optional when the handler is attached, but the record and stop
            // nodes are used directly, so the prefab has to provide them.
            if (_btn_close != null)
            {
                AddClickHandler(_btn_close.gameObject, OnClickCloseBtn);
            }

            // The panel opens idle: record visible, stop hidden.
            _btn_record.gameObject.SetActive(true);
            _btn_stop.gameObject.SetActive(false);

            _tweenWave1 = GetNode(Names.SOUND_WAVE_1);
            _tweenWave2 = GetNode(Names.SOUND_WAVE_2);
            _tweenWave3 = GetNode(Names.SOUND_WAVE_3);
            AddClickHandler(_btn_record.gameObject, OnRecordBtnClick);
            AddClickHandler(_btn_stop.gameObject, OnStopBtnClick);

            Show((true));
        }

        protected override void OnInit()
        {
            base.OnInit();

            _spriteCD.fillAmount = 1;
            WinData.Mode = UIWindowShowMode.DoNothing;
            WinData.Type = UIWindowType.Popup;
        }

        /// <summary>
        /// Expects a Dictionary&lt;string,string&gt;. The "msg" value becomes the screen name used
        /// in every prompt, and "trackableName" is the key SaveRecord stores the clip under. If
        /// "msg" is missing, the label stays empty.
        /// </summary>
        protected override void OnInitWithParam(object param)
        {
            base.OnInitWithParam(param);

            _lbMsg.text = string.Empty;
            _recordingDuration = Singleton<StickerRecorder>.Instance.Length;

            var dictionary = param as Dictionary<string, string>;

            if (dictionary.ContainsKey("msg"))
            {
                _screenName = dictionary["msg"];

                _lbMsg.text = "点击播放按钮进入<" + _screenName + ">的录音";
            }
            if (dictionary.ContainsKey("trackableName"))
            {
                _trackableName = dictionary["trackableName"];
            }




        }

        /// <summary>
        /// Hides both the stop and record buttons; only onAwake or SwitchToRecordingButton(false)
        /// shows record again.
        /// </summary>
        public override void ResetWindow()
        {
            base.ResetWindow();
            NGUITools.SetActive(_btn_stop.gameObject, false);
            NGUITools.SetActive(_btn_record.gameObject, false);
        }

        /// <summary>
        /// Starts the coroutine only while the behaviour is enabled; the log line is written either
        /// way.
        /// </summary>
        private void StartCountDown(float _duration)
        {
            if (enabled)
            {
                StartCoroutine(DoCountDown(_duration));
            }
            Log("cd start");
        }

        /// <summary>
        /// StopAllCoroutines stops every coroutine on this behaviour, and in this class the only
        /// one is DoCountDown.
        /// </summary>
        private void StopCountDown()
        {
            if (enabled)
            {
                StopAllCoroutines();
            }
        }

        /// <summary>
        /// Drains the sprite as time passes. With a 30 s length, the fill is (30-0)/30 = 1 at the
        /// start and (30-15)/30 = 0.5 after 15 s. The loop exits once elapsed time reaches 30, so
        /// the last frame drawn is just above 0.
        /// </summary>
        private IEnumerator DoCountDown(float currTime)
        {
            var spellTime = currTime;
            do
            {
                if (_spriteCD != null)
                {
                    _spriteCD.fillAmount = (_recordingDuration - spellTime) / _recordingDuration;

                    Log("cd, spellTime:" + spellTime + "; fillAmount:" + _spriteCD.fillAmount);
                }

                // Waits a frame before adding Time.deltaTime, so the first frame always shows the
                // starting fill.
                yield return null;

                spellTime += Time.deltaTime;
                _currentDuration = spellTime;

            } while (spellTime < _recordingDuration);
        }

        private void OnInitCountDown()
        {

        }

        private void OnShowCountDown(float currentTime, float totalTime)
        {
            if (_spriteCD != null)
                _spriteCD.fillAmount = (totalTime - currentTime) / totalTime;
        }

        private void OnEndCountDown()
        {

        }

        /// <summary>
        /// Pops the top panel and then notifies the opener. StickerScanResultUIPanel uses this hook
        /// to end the record on its result object and stop the recorder.
        /// </summary>
        void OnClickCloseBtn(GameObject go)
        {
            Singleton<NGUIManager>.Instance.Pop();

            if (_onCloseCallback != null)
            {
                _onCloseCallback();
            }
        }

        void OnRecordBtnClick(GameObject go)
        {
            SwitchToRecordingButton(true);

            _lbMsg.text = "正在对<" + _screenName + ">进行录音留言";

            // The callback gets the clip and an error code, where 0 means success. Either way it
            // first pops the top panel.
            Singleton<StickerRecorder>.Instance.StartRecord((clip, error) =>
            {

                Singleton<NGUIManager>.Instance.Pop();

                if (error == 0)
                {
                    _clip = clip;

                    var dictionary = new Dictionary<string, object>();
                    dictionary.Add("msg", "将要植入<" + _screenName + ">的语音录制成功，请您进行确认后进行保存");
                    dictionary.Add("clip", clip);

                    // The listening panel receives its prompt and the clip through a
                    // string-to-object dictionary.
                    var panel = Singleton<NGUIManager>.Instance.Push<ListeningUIPanel>("Prefabs/UI/Sticker/ListeningMessageBoxUI", (dictionary));

                    UIAtlas atlas = null;
                    string name = string.Empty;
                    string value = string.Empty;

                    // Closing the listening panel raises EVENT_RECORD_CANCEL, and
                    // StickerScanResultUIPanel answers it by calling EndRecord.
                    panel.SetCloseCallback(() =>
                    {
                        EventDispatcher.TriggerEvent("EVENT_RECORD_CANCEL");

                    });

                    // Saving stores the clip under the trackable name and then raises
                    // EVENT_RECORD_ACCOMPLISHED. The scan result panel answers by showing its
                    // delete button and playing the record.
                    panel.SetLeftBtnCallBack(atlas, name, (a) =>
                    {
                        Singleton<StickerRecorder>.Instance.SaveRecord(clip, _trackableName);

                        EventDispatcher.TriggerEvent<AudioClip>(EVENT_RECORD_ACCOMPLISHED, _clip);

                        Singleton<AlertModule>.Instance.Show(SaveSuccessful, 1.0f);

                        Singleton<NGUIManager>.Instance.Pop();
                    });

                    panel.SetRightBtnCallBack(atlas, value, (a) =>
                    {

                    });


                    SwitchToRecordingButton(false);

                    

                    return;
                }
                else
                {
                    // Puts the buttons and countdown back to idle before the error alert shows for
                    // 1 second.
                    SwitchToRecordingButton(false);

                    Singleton<AlertModule>.Instance.Show(RecordError, 1.0f);
                }

            });


        }

        public void SetCloseCallback(Action callback)
        {
            _onCloseCallback = callback;
        }

        /// <summary>
        /// Stops the recorder and returns the buttons and countdown to idle.
        /// </summary>
        void OnStopBtnClick(GameObject go)
        {
            Singleton<StickerRecorder>.Instance.StopRecord();

            SwitchToRecordingButton(false);
        }

        /// <summary>
        /// true enters recording: stop shown, record and close hidden, countdown started from 0.
        /// false reverses the buttons, refills the sprite to 1 and stops the coroutine.
        /// </summary>
        void SwitchToRecordingButton(bool bret)
        {
            _btn_record.gameObject.SetActive(!bret);
            _btn_stop.gameObject.SetActive(bret);

            _btn_close.gameObject.SetActive(!bret);

            if (bret)
            {
                _currentDuration = 0;
                StartCountDown(_currentDuration);
            }
            else
            {
                _currentDuration = 0;
                _spriteCD.fillAmount = 1;
                StopCountDown();
            }
        }
    }
}
