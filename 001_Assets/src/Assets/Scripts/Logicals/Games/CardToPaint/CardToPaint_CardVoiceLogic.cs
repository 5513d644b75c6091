/*
 * Drives the audio of a tracked card's result object: a looping background track and three
 * one-shot voice clips, each found by child node name once resources are loaded. The music starts
 * when the object is shown and stops when tracking is lost. PlayEnglish, PlayChinese and
 * PlayPoetry are called from the result panel's voice buttons; each starts its own clip and stops
 * the other two. It also listens to separation-mode events, which are raised for any tracked
 * target, and forwards enter and leave events to the required PlayMakerAvatar only when the
 * event's target holds this component's result object.
 */
using Assets.Scripts.Logicals.ARplay;
using Cyvezo.ARFramework;
using Cyvezo.ARFramework.Paint;
using Cyvezo.Common;
using UnityEngine;
using Assets.Scripts.Sys.Sounds;

namespace Assets.Scripts.Logicals.Games.CardToPaint
{
    /// <summary>
    /// The attribute makes Unity add a PlayMakerAvatar when this component is added in the editor;
    /// OnInit still logs an error if none is found.
    /// </summary>
    [RequireComponent(typeof(PlayMakerAvatar))]
    public class CardToPaint_CardVoiceLogic : PaintResultLogicAbstract
    {
        /// <summary>
        /// Child node names searched under the result object, plus the event strings sent to the
        /// avatar. If a prefab node is renamed, its lookup finds nothing, the matching field stays
        /// null, and every method that uses it skips that clip.
        /// </summary>
        class Names 
        {
            public const string BGM_GO = "_BGM_";
            public const string PMEVENT_ENTER_PHOTO = "ENTER PHOTO";
            public const string PMEVENT_LEAVE_PHOTO = "LEAVE PHOTO";

            public const string ENGLISH_GO = "english";
            public const string CHINESE_GO = "chinese";
            public const string POETRY_GO = "poetry";

        }

        /// <summary>
        /// Looping music started by OnShow and stopped by OnTrackingLost.
        /// </summary>
        private AudioSource _bgmAudio;
        private PlayMakerAvatar _pmAvatar;
        /// <summary>
        /// The three voice clips; any of them may be null when its node is absent.
        /// </summary>
        private AudioSource m_chineseAudio;
        private AudioSource m_englishAudio;
        private AudioSource m_poetryAudio;

        protected override void onEnable()
        {
            base.onEnable(); 
            // Registered on enable and removed on disable with the same event name and generic
            // types, so a disabled card gets no separation callbacks.
            EventDispatcher.AddEventListener<TrackableEventHandlerAbstract, bool>("EVENT_SEPERATION_MODE", OnSeperationModeCallback);
        }

        protected override void onDisable()
        {
            base.onDisable();
            EventDispatcher.RemoveEventListener<TrackableEventHandlerAbstract, bool>("EVENT_SEPERATION_MODE", OnSeperationModeCallback);
        }

        protected override void OnInit()
        {
            base.OnInit();

            _pmAvatar = GetComponent<PlayMakerAvatar>();
            if (_pmAvatar == null)
            {
                LogError("没找到PlayMakerAvatar组件");
            }  
        }

        protected override void OnResLoaded()
        {
            base.OnResLoaded();
            InitAudio();
            // The null check covers a card prefab that has no background-music node.
            _bgmAudio = this.SearchNode<AudioSource>(Names.BGM_GO); 
            if (_bgmAudio != null)
            {
                // Disabling playOnAwake makes OnShow the only place the music starts; looping
                // keeps it running until tracking is lost.
                _bgmAudio.playOnAwake = false;
                _bgmAudio.loop = true;
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            // The isPlaying check stops a repeated show from restarting the music from the
            // beginning; nothing plays when the BGM node is absent.
            if (_bgmAudio != null && !_bgmAudio.isPlaying)
            {
                SoundUtils.Play(_bgmAudio);
            }
        }

        protected override void OnTrackingLost()
        {
            base.OnTrackingLost();
            SoundUtils.Stop(_bgmAudio);
        }

        private void OnEnterPhotoMode()
        {
            _pmAvatar.Event(Names.PMEVENT_ENTER_PHOTO);
        }

        private void OnLeavePhotoMode()
        {
            _pmAvatar.Event(Names.PMEVENT_LEAVE_PHOTO);
        }

        /// <summary>
        /// A second tap on English while it is playing does not restart it. Example: Chinese is
        /// playing and English is tapped, so English starts, Chinese stops, and Poetry is left
        /// stopped.
        /// </summary>
        public void PlayEnglish()
        {
            if (m_englishAudio != null)
            {
                if (!m_englishAudio.isPlaying)
                {
                    m_englishAudio.Play();
                }
            }
            if (m_chineseAudio != null)
            {
                if (m_chineseAudio.isPlaying)
                {
                    m_chineseAudio.Stop();
                }
            }
            if (m_poetryAudio != null)
            {
                if (m_poetryAudio.isPlaying)
                {
                    m_poetryAudio.Stop();
                }
            }
        }

        public void PlayChinese()
        {
            if (m_chineseAudio != null)
            {
                if (!m_chineseAudio.isPlaying)
                {
                    m_chineseAudio.Play();
                }
            }
            if (m_englishAudio != null)
            {
                if (m_englishAudio.isPlaying)
                {
                    m_englishAudio.Stop();
                }
            }
            if (m_poetryAudio != null)
            {
                if (m_poetryAudio.isPlaying)
                {
                    m_poetryAudio.Stop();
                }
            }
        }

        public void PlayPoetry()
        {
            if (m_poetryAudio != null)
            {
                if (!m_poetryAudio.isPlaying)
                {
                    m_poetryAudio.Play();
                }
            }
            if (m_chineseAudio != null)
            {
                if (m_chineseAudio.isPlaying)
                {
                    m_chineseAudio.Stop();
                }
            }
            if (m_englishAudio != null)
            {
                if (m_englishAudio.isPlaying)
                {
                    m_englishAudio.Stop();
                }
            }
        }

        /// <summary>
        /// Each clip is optional and set to play once, because the player re-triggers it by tapping
        /// its button again.
        /// </summary>
        private void InitAudio()
        {
            m_chineseAudio = SearchNode<AudioSource>(Names.CHINESE_GO);
            if (m_chineseAudio != null)
            {
                m_chineseAudio.playOnAwake = false;
                m_chineseAudio.loop = false;
            }
            m_englishAudio = SearchNode<AudioSource>(Names.ENGLISH_GO);
            if (m_englishAudio != null)
            {
                m_englishAudio.playOnAwake = false;
                m_englishAudio.loop = false;
            }
            m_poetryAudio = SearchNode<AudioSource>(Names.POETRY_GO);
            if (m_poetryAudio != null)
            {
                m_poetryAudio.playOnAwake = false;
                m_poetryAudio.loop = false;
            }
        }

        private void OnSeperationModeCallback(TrackableEventHandlerAbstract target, bool status)
        {
            // Every card's handler receives every separation event. Comparing result objects makes
            // only the card the event is about send its avatar event; the others return here.
            if (target.ResultObject != ResultObject)
            {
                return;
            }

            // A true status means separation mode was entered, and false means it was left.
            if (status)
            {
                OnEnterPhotoMode();
            }else{
                OnLeavePhotoMode();
            }
        }
    }
}
