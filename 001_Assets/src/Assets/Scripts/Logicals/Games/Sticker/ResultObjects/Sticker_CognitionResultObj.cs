/*
 * Plays a sticker's cognition content by switching among PlayMaker avatars found on this
 * GameObject, each named after an FSM node for startup, reading, microphone playback or touch.
 * Only one FSM GameObject is meant to be active at a time: ActivePM switches off the previous
 * current avatar, and losing tracking, StopAll or StartRecord switch them all off. Voice methods
 * play a clip and start a coroutine that waits for that clip's length before sending an event to
 * the current FSM or moving to the touch node. Audio sources and the balloon are found by node
 * name once resources load. Recorded clips come from StickerRecorder or from the
 * record-accomplished event.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Sys;
using Assets.Scripts.UI;
using SolroRel.ABSystem;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using Assets.Scripts.Sys.Sounds;
using Cyvezo.NGUI;
using UnityEngine;
using SolroRel.Core;
using Common.DB;
using Assets.Scripts.Common.EventBus;

namespace Assets.Scripts.Logicals.Games.Sticker.ResultObjects
{
    /// <summary>
    /// 认知类结果
    /// </summary>
    [AddComponentMenu("Games/魔法贴纸/认知类结果表现")]
    public class Sticker_CognitionResultObj : TrackableResultObject
    {
        #region  名称定义
        /// <summary>
        /// Node names searched for in the loaded resource, and FSM names matched against each
        /// avatar's m_fsmOrGoName.
        /// </summary>
        private class Names
        {
            public const string startupFsmNode = "_startup";
            public const string readFsmNode = "_read";
            public const string micFsmNode = "_mic";
            public const string touchFsmNode = "_touch";

            public const string micAudioSource = "_micAudio";
            public const string educationVoice = "_教育说明配音";
            public const string wordVoice = "_一起念-词汇配音";
            public const string word_before_voice = "(Voice)一起念";
            public const string balloon = "气球";
        }

        private class PMVars
        {
            public const string mic_Clip = "_micClip";
        }

        private class PMEvents
        {
            /// <summary>
            /// Two constants share one event string; which FSM receives it decides what it means.
            /// </summary>
            public const string startup_voiceFinish = "VOICE FINISH";

            public const string readTogether = "read";
            public const string read_getUserVoice = "GOT VOICE";

            public const string mic_voiceFinish = "VOICE FINISH";
            public const string mic_playAgain = "EVT0";
            public const string mic_notPlayAgain = "EVT1";
        }
        #endregion

        /// <summary>
        /// All PlayMakerAvatar components on this GameObject, gathered in onAwake; GetAvatar
        /// searches them by name and Idle uses element 0.
        /// </summary>
        private PlayMakerAvatar[] m_avatars;
        private Transform _balloon;
        private AudioClip m_recordClip;
        /// <summary>
        /// The avatar most recently activated by ActivePM; coroutine events and the listen-again
        /// choice are sent to it.
        /// </summary>
        private PlayMakerAvatar m_currentPM;

        #region 音源

        private AudioSource m_educationVoice;
        /// <summary>
        /// Captured once at resource load, so lowering and restoring the volume always work from
        /// this value instead of compounding.
        /// </summary>
        private float m_educationVoiceOriginalVolume;
        private AudioSource m_wordVoice;
        private AudioSource m_wordBeforeVoice;
        private AudioSource m_recordVoice;

        #endregion

        //标识：是否正在朗读
        private bool isSpeaking = false;
        #region 生命周期函数

        protected override void onAwake()
        {
            base.onAwake();
            // Gathered in onAwake so that DeactiveAllPM in onStart already has them.
            m_avatars = GetComponents<PlayMakerAvatar>();
        }

        protected override void onStart()
        {
            base.onStart();
            // All FSMs start inactive until tracking finds the target with its resources ready.
            DeactiveAllPM();
        }

        protected override void onEnable()
        {
            base.onEnable();
            // While enabled, m_recordClip follows each finished recording; onDisable removes the
            // same listener.
            EventDispatcher.AddEventListener<AudioClip>(EventKeys.EVENT_RECORD_ACCOMPLISHED, OnRecordSuccessCallback);
        }


        protected override void onDisable()
        {
            base.onDisable();
            EventDispatcher.RemoveEventListener<AudioClip>(EventKeys.EVENT_RECORD_ACCOMPLISHED, OnRecordSuccessCallback);
        }
        #endregion

        #region 重写方法
        protected override void _OnTrackingFound()
        {
            base._OnTrackingFound();
            // Without loaded resources the startup FSM is not started on this find.
            if (IsResReady)
                Decide();
        }

        protected override void _OnTrackingLost()
        {
            base._OnTrackingLost();
            DeactiveAllPM();
        }

        protected override void _ResLoaded()
        {
            base._ResLoaded();
            // Each lookup leaves its field null if the node is absent from the loaded resource.
            m_educationVoice = this.SearchNode<AudioSource>(Names.educationVoice);
            if (m_educationVoice != null)
            {
                m_educationVoiceOriginalVolume = m_educationVoice.volume;
            }
            m_wordVoice = this.SearchNode<AudioSource>(Names.wordVoice);
            m_wordBeforeVoice = this.SearchNode<AudioSource>(Names.word_before_voice);
            m_recordVoice = this.SearchNode<AudioSource>(Names.micAudioSource);
            _balloon = SearchNode(Names.balloon);
        }
        #endregion

        protected StickerTEH TEH
        {
            get { return base.TEH as StickerTEH; }
        }
        private void OnRecordSuccessCallback(AudioClip clip)
        {
            m_recordClip = clip;
        }

        #region 内部逻辑

        private void Decide()
        {
            // Starts the startup FSM, then shows the balloon node if one was found.
            ActivePM(Names.startupFsmNode);
            if (_balloon)
            {
                _balloon.gameObject.SetActive(true);
            }
        }
        #endregion

        #region 公共接口
        public void StopAll()
        {
            // Coroutines are stopped first so a pending wait cannot reactivate an FSM after
            // everything is switched off.
            StopAllCoroutines();
            isSpeaking = false;
            DeactiveAllPM();
            Idle();
            StopAudios();
        }

        /// <summary>
        /// 朗读命令
        /// </summary>
        public void PlayRead()
        {
            // isSpeaking blocks a second read while one runs; WaitWordVoiceEnd, StopAll and
            // StartRecord clear it.
            if (!isSpeaking)
            {
                StopAudios();
                ActivePM(Names.readFsmNode);
                // Waits for as long as the lead-in clip lasts, then plays the word voice.
                StartCoroutine(WaitWordBeforeEnd());
                isSpeaking = true;
            }
        }

        /// <summary>
        /// 开始录音
        /// </summary>
        /// <returns></returns>
        public void StartRecord()
        {
            //关闭所有pm，播放待机动画，停止已有的音频
            StopAllCoroutines();
            // Same reset as StopAll, so no FSM, coroutine or voice is running while recording.
            isSpeaking = false;
            DeactiveAllPM();
            Idle();
            StopAudios();
        }

        /// <summary>
        /// 停止录音
        /// </summary>
        public void EndRecord()
        {
            // Recording has ended, so control goes to the touch FSM.
            ActivePM(Names.touchFsmNode);
        }

        /// <summary>
        /// 是否显示播放录音
        /// </summary>
        /// <returns></returns>
        public bool PlayRecord()
        {
            StopAudios();
            StickerRecorder recorder = Singleton<StickerRecorder>.Instance;
            // Reloads the saved clip by trackable name, replacing any clip received by event; null
            // means nothing was saved, and the caller gets false.
            m_recordClip = recorder.GetRecordClip(TEH.TrackableName);
            if (m_recordClip == null)
            {
                Log("PlayRecord: {0}不含有录音内容", TEH.TrackableName);
                return false;
            }
            // The mic FSM is started only when a clip exists.
            ActivePM(Names.micFsmNode);
            return true;
        }
        #endregion

        #region FSM内事件调用

        void PM_PlayEducationVoice()
        {
            SoundUtils.Play(m_educationVoice);
            StartCoroutine(WaitEduVoiceEnd());
        }

        void PM_OnEducationInteraction()
        {
            if (m_educationVoice != null)
            {
                // Example: an original volume of 0.8 drops to 0.4 during the interaction and
                // returns to 0.8 when PM_OnEducationInteractionEnd runs.
                m_educationVoice.volume = m_educationVoiceOriginalVolume * 0.5f;
            }
        }

        void PM_OnEducationInteractionEnd()
        {
            if (m_educationVoice != null)
            {
                m_educationVoice.volume = m_educationVoiceOriginalVolume;
            }
        }

        void PlayRecordedVoice()
        {
            // Plays the last known recorded clip; after its length, WaitRecordedVoiceFinish tells
            // the current FSM that playback is finished.
            m_recordVoice.clip = m_recordClip;
            SoundUtils.Play(m_recordVoice);
            StartCoroutine(WaitRecordedVoiceFinish());
        }

        void OnShowChoice()
        {
            // A callback is passed with the event so the side that shows the choice can report
            // back through ChooseListenAgainCallback.
            EventDispatcher.TriggerEvent(EventKeys.EVENT_LISTEN_RECORDED_VOICE_AGAIN_SHOW, new System.Action<bool>(ChooseListenAgainCallback));
        }

        void ChooseListenAgainCallback(bool again)
        {
            // Example: again = true sends mic_playAgain (EVT0) to the current FSM; false sends
            // mic_notPlayAgain (EVT1).
            m_currentPM.Event(again ? PMEvents.mic_playAgain : PMEvents.mic_notPlayAgain);
        }

        void PlayWord()
        {
            SoundUtils.Play(m_wordVoice);
            StartCoroutine(WaitWordVoiceEnd());
        }

        #endregion

        #region 私有函数

        void Idle()
        {
            // Uses the first avatar's Animator and crossfades it to the idle state over 0.1.
            m_avatars[0].Avatar.GetComponent<Animator>().CrossFade("待机", 0.1f);
        }

        void StopAudios()
        {
            SoundUtils.Stop(m_educationVoice);
            SoundUtils.Stop(m_wordVoice);
            SoundUtils.Stop(m_recordVoice);
        }
        private void DeactiveAllPM()
        {
            if (m_avatars != null)
            {
                foreach (var avatar in m_avatars)
                {
                    // Switches off every FSM GameObject but leaves m_currentPM set.
                    avatar.Fsm.gameObject.SetActive(false);
                }
            }
        }

        private void DeactivePM(string pmName)
        {
            PlayMakerAvatar pm = GetAvatar(pmName);

            if (pm != null)
            {
                pm.Fsm.gameObject.SetActive(false);
            }
        }

        private void ActivePM(string pmName)
        {
            PlayMakerAvatar pm = GetAvatar(pmName);

            if (pm != null)
            {
                // Reactivating the current avatar does not switch it off first; any other previous
                // avatar is deactivated.
                if (m_currentPM != null && m_currentPM != pm)
                {
                    m_currentPM.Fsm.gameObject.SetActive(false);
                }
                m_currentPM = pm;
                pm.Fsm.gameObject.SetActive(true);
            }
        }
        #endregion

        #region 协程函数

        IEnumerator WaitWordBeforeEnd()
        {
            yield return new WaitForSeconds(m_wordBeforeVoice.clip.length);
            PlayWord();
        }


        private IEnumerator WaitEduVoiceEnd()
        {
            // After the education voice finishes, control moves to touch and the first avatar
            // crossfades to its education idle state.
            yield return new WaitForSeconds(m_educationVoice.clip.length);
            ActivePM(Names.touchFsmNode);
            m_avatars[0].Avatar.GetComponent<Animator>().CrossFade("教育待机", 0.1f);

        }

        IEnumerator WaitWordVoiceEnd()
        {
            // Timing: wait for the word clip, show the waiting-for-user prompt for 2 seconds, send
            // the got-voice event, wait 3 more seconds, then return to touch and allow reading
            // again. Example: a 1.5-second word clip ends the read 6.5 seconds after the word
            // starts.
            yield return new WaitForSeconds(m_wordVoice.clip.length);
            EventDispatcher.TriggerEvent(EventKeys.EVENT_WAITUSERVOICE_SHOW);
            yield return new WaitForSeconds(2f);
            EventDispatcher.TriggerEvent(EventKeys.EVENT_WAITUSERVOICE_HIDE);
            m_currentPM.Event(PMEvents.read_getUserVoice);
            yield return new WaitForSeconds(3f);
            ActivePM(Names.touchFsmNode);
            isSpeaking = false;
        }

        IEnumerator WaitRecordedVoiceFinish()
        {
            // Waits for the recorded clip's length before telling the mic FSM that the voice has
            // finished.
            yield return new WaitForSeconds(m_recordClip.length);
            m_currentPM.Event(PMEvents.mic_voiceFinish);
        }

        IEnumerator NextFrame()
        {
            yield return new WaitForEndOfFrame();
            Init();
        }

        private void Init()
        {
          
        }
        #endregion

        #region 工具方法
        private PlayMakerAvatar GetAvatar(string name)
        {
            // Linear search: the first avatar whose m_fsmOrGoName equals name is returned, or null
            // if none matches.
            foreach (var avatar in m_avatars)
            {
                if (avatar.m_fsmOrGoName == name)
                {
                    return avatar;
                }
            }
            return null;
        }

        #endregion
    }
}
