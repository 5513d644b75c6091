/*
 * Keeps the story voice of an AR result object. After resources load, it looks up an AudioSource
 * node named by Names.storyVoice and reports whether one was found. It plays that clip on request,
 * and on clear it stops and drops the clip before the base class releases its resources.
 */
using Assets.Scripts.Sys.Sounds;
using Assets.Scripts.UI;
using Cyvezo.ARFramework;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Paint
{
    /// <summary>
    /// 涂涂乐
    /// </summary>
    public class FenlelixResultLogic : TrackableResultLogicAbstract
    {
        private class Names
        {
            public const string storyVoice = "(Vo)Story";   //图标对应的语音
        }

        AudioSource m_storyVoice;
        /// <summary>
        /// This is false until OnResLoaded finds the node, and false again after OnClearRes.
        /// PaintARUIPanel reads it to decide whether to show the story button.
        /// </summary>
        public bool HasStory { get { return m_storyVoice != null; } }

        protected override void OnResLoaded()
        {
            base.OnResLoaded();
            m_storyVoice = SearchNode<AudioSource>(Names.storyVoice);
        }

        protected override void OnClearRes()
        {
            if (m_storyVoice != null)
            {
                SoundUtils.Stop(m_storyVoice);
                m_storyVoice = null;
            }

            base.OnClearRes();
        }

        public void PlayStoryVoice()
        {
            SoundUtils.Play(m_storyVoice);
        }
    }
}
