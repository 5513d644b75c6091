/*
 * Singleton that plays short UI sounds by type. A static table maps each SoundType to a resource
 * path. Load instantiates that resource once, parents it under the sound manager's transform and
 * caches the AudioSource. Play hands the cached source to the sound manager and loads it on first
 * use. Types that fail to load are remembered and never retried, and OnUnInit destroys every
 * cached source. OnInit must run before Load or Play, since both use the sound manager it fetches.
 */
using Assets.Scripts.Sys;
using Common.Assets;
using Cyvezo.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.UI
{
    class PlayUISoundModule : Singleton<PlayUISoundModule>
    {
        public enum SoundType
        {
            Click,
            EnterAR,
            TakePhoto
        }
        /// <summary>
        /// Shared by all instances. A type missing from this table counts as a load failure.
        /// </summary>
        private static Dictionary<SoundType, string> s_resourceDic;
        static PlayUISoundModule()
        {
            s_resourceDic = new Dictionary<SoundType, string>();
            s_resourceDic.Add(SoundType.Click, "Sounds/Click");
            s_resourceDic.Add(SoundType.EnterAR, "Sounds/EnterAR");
            s_resourceDic.Add(SoundType.TakePhoto, "Sounds/TakePhoto");

        }

        /// <summary>
        /// Null until OnInit and again after OnUnInit.
        /// </summary>
        private SoundManager m_soundManager;
        // 已经加载的音效资源和其类型
        private Dictionary<SoundType, AudioSource> m_soundDic;
        // 加载失败的音效类别
        private List<SoundType> m_resourceErrorList;

        private PlayUISoundModule() : base()
        {
            m_soundDic = new Dictionary<SoundType, AudioSource>();
        }

        protected override void OnInit(object param)
        {
            base.OnInit(param);
            m_soundManager = Singleton<SoundManager>.Instance;
        }

        protected override void OnUnInit()
        {
            base.OnUnInit();
            m_soundManager = null;
            foreach (var item in m_soundDic)
            {
                if(item.Value != null)
                {
                    UnityEngine.Object.Destroy(item.Value.gameObject);
                }
            }
            // The error list is not cleared here, so failed types stay blocked after a later
            // OnInit.
            m_soundDic.Clear();

        }

        /// <summary>
        ///  加载音效资源
        /// </summary>
        /// <param name="sound"></param>
        /// <returns>是否加载成功</returns>
        public bool Load(SoundType sound)
        {
            // A type that is already loaded returns true at once, so repeated calls never create a
            // second instance.
            if (m_soundDic.ContainsKey(sound))
            {
                return true;
            }
            // A type that failed before returns false with no new load attempt and no log.
            if (HasError(sound))
            {
                return false;
            }
            string path = string.Empty;
            if (!s_resourceDic.TryGetValue(sound, out path))
            {
                LogError("UI音效类型为{0}的资源路径未配置", sound.ToString());
                SetError(sound);
                return false;
            }
            var audioPrefab = AssetLoader.Instance.LoadResourceGo<AudioSource>(path, true, false);
            if (audioPrefab == null)
            {
                LogError("UI音效类型为{0}的资源加载失败，其path={1}", sound, path);
                SetError(sound);
                return false;
            }
            // Keeps the new instance from playing as soon as it is created.
            audioPrefab.playOnAwake = false;
            audioPrefab.transform.parent = m_soundManager.MonoTrans;
            audioPrefab.transform.localPosition = Vector3.zero;
            m_soundDic[sound] = audioPrefab;
            return true;
        }

        /// <summary>
        ///  卸载音效资源
        /// </summary>
        /// <param name="sound"></param>
        public void Unload(SoundType sound)
        {
            AudioSource audio = null;
            if(!m_soundDic.TryGetValue(sound, out audio))
            {
                //已卸载
                return;
            }
            // The entry is removed before the object is destroyed, so a later Load creates a fresh
            // instance.
            m_soundDic.Remove(sound);
            if (audio != null)
            {
                UnityEngine.Object.Destroy(audio.gameObject);
            }
        }

        /// <summary>
        /// 播放本地音效
        /// </summary>
        /// <param name="sound">音效类型</param>
        public void Play(SoundType sound)
        {
            AudioSource audio = null;
            if (!m_soundDic.TryGetValue(sound, out audio))
            {
                if (HasError(sound))
                {
                    return;
                }
                LogWarning("UI音效类型为{0}的音效资源尚未加载，尝试加载，请尽量在逻辑层把需要的资源在Play()前进行加载", sound.ToString());
                if (!Load(sound))
                {
                    return;
                }
                // Load succeeded, so the cache now holds the source for this type.
                m_soundDic.TryGetValue(sound, out audio);
            }
            m_soundManager.Play(audio);

        }

        private bool HasError(SoundType sound)
        {
            // The list is created on the first failure, so null means nothing has failed yet.
            if(m_resourceErrorList == null)
            {
                return false;
            }
            return m_resourceErrorList.Contains(sound);
        }

        private void SetError(SoundType sound)
        {
            if(m_resourceErrorList == null)
            {
                m_resourceErrorList = new List<SoundType>();
            }
            if(!m_resourceErrorList.Contains(sound))
            {
                m_resourceErrorList.Add(sound);
            }
        }
    }
}
