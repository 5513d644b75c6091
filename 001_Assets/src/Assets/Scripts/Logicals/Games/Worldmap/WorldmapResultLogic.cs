/*
 * Plays the Chinese or English pronunciation for a recognized world map result. When its resources
 * are loaded, it finds audio sources on the child nodes named chinese and english and turns off
 * their play-on-awake and looping. The two play methods then keep at most one language sounding.
 */
using UnityEngine;

using Cyvezo.ARFramework;

namespace Assets.Scripts.Logicals.Games.Worldmap
{
    /// <summary>
    /// 挂在ResultObject上，负责中英文发音的播放
    /// </summary>
    public class WorldmapResultLogic : TrackableResultLogicAbstract
    {
        private class Names
        {
            public const string ENGLISH_GO = "english";
            public const string CHINESE_GO = "chinese";
        }

        AudioSource m_chineseAudio;
        AudioSource m_englishAudio;

        protected override void OnResLoaded()
        {
            base.OnResLoaded();
            InitAudio();
        }

        /// <summary>
        /// Either source may be missing. Every use below checks for null, so a result without one
        /// language stays silent for that language.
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
        }

        /// <summary>
        /// Example: while Chinese is playing, PlayEnglish starts English and stops Chinese. A
        /// second press while English is still playing does nothing, so the clip is not restarted.
        /// </summary>
        public void PlayEnglish()
        {
            if (m_englishAudio != null && !m_englishAudio.isPlaying)
            {
                m_englishAudio.Play();
            }
            if (m_chineseAudio != null && m_chineseAudio.isPlaying)
            {
                m_chineseAudio.Stop();
            }
        }

        public void PlayChinese()
        {
            if (m_chineseAudio != null && !m_chineseAudio.isPlaying)
            {
                m_chineseAudio.Play();
            }
            if (m_englishAudio != null && m_englishAudio.isPlaying)
            {
                m_englishAudio.Stop();
            }
        }
    }
}
