/*
 * Plays and stops the app's AudioSources and owns the app's AudioListener: one object kept across
 * scenes ("SoundManager", MonoTrans) that UI sounds are parented to. SwitchListener hands the
 * listening over to another listener (the AR camera's), RecoverListener takes it back.
 */
using Cyvezo.Common;
using UnityEngine;

namespace Assets.Scripts.Sys
{
    public class SoundManager : Singleton<SoundManager>
    {
        private GameObject m_go;
        private AudioListener m_listener;
        private AudioListener m_switchedListener;

        private SoundManager()
        {
        }

        protected override void OnInit()
        {
            base.OnInit();
            SetLogger(Debugs.Log.Sound);
        }

        protected override void OnInit(object param)
        {
            base.OnInit(param);
            GetMono();
        }

        protected override void OnDestroyInstance()
        {
            if (m_go != null)
            {
                Object.Destroy(m_go);
            }
            m_go = null;
            m_listener = null;
            m_switchedListener = null;
            base.OnDestroyInstance();
        }

        /// <summary>
        /// 声音管理对象的Transform，UI音效挂在其下
        /// </summary>
        public Transform MonoTrans
        {
            get { return GetMono().transform; }
        }

        public void Play(AudioSource audio)
        {
            if (audio == null)
            {
                LogWarning("Play(): AudioSource为null");
                return;
            }
            audio.Play();
        }

        public void Stop(AudioSource audio)
        {
            if (audio == null)
            {
                return;
            }
            audio.Stop();
        }

        /// <summary>
        /// 改由listener收听(如AR摄像机上的AudioListener)
        /// </summary>
        public void SwitchListener(AudioListener listener)
        {
            if (listener == null)
            {
                LogWarning("SwitchListener(): listener为null");
                return;
            }
            GetMono();
            m_listener.enabled = false;
            listener.enabled = true;
            m_switchedListener = listener;
        }

        public void RecoverListener()
        {
            if (m_switchedListener != null)
            {
                m_switchedListener.enabled = false;
            }
            m_switchedListener = null;
            GetMono();
            m_listener.enabled = true;
        }

        private GameObject GetMono()
        {
            if (m_go == null)
            {
                m_go = new GameObject("SoundManager");
                Object.DontDestroyOnLoad(m_go);
                m_listener = m_go.AddComponent<AudioListener>();
            }
            return m_go;
        }
    }
}
