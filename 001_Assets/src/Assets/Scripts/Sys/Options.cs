/*
 * The app's options (Option keys) over LocalOptions, stored as one JSON object in PlayerPrefs under
 * PlayerPrefsVars.LOCAL_OPTION. A stored key is the Option's name (LocalOptions maps stored keys back
 * by name); an option never set answers its OptionDataTables default. Listeners registered for an
 * option hear each change of its value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Assets.Scripts.Defines;
using Cyvezo.Common;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Sys
{
    public class Options : Singleton<Options>
    {
        public delegate void ChangedCallback(Option option, object prevValue, bool existed, object userData);

        private class ChangedListener : EventListener<ChangedCallback>
        {
            public void Fire(Option option, object prevValue, bool existed)
            {
                m_callback(option, prevValue, existed, m_userData);
            }
        }

        /// <summary>
        /// PlayerPrefs中的存储：一个JSON对象，值都以字符串保存
        /// </summary>
        public class PlayerPrefsStorage : LocalOptions.IStorage
        {
            public bool Load(out Dictionary<string, string> options)
            {
                options = null;
                string json = PlayerPrefs.GetString(PlayerPrefsVars.LOCAL_OPTION, string.Empty);
                if (string.IsNullOrEmpty(json))
                    return true;
                try
                {
                    options = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                    return true;
                }
                catch (Exception ex)
                {
                    CyvezoDebug.LogError("Options 读取失败: {0}", ex.Message);
                    return false;
                }
            }

            public bool Save(List<string> keys, List<object> values)
            {
                var dic = new Dictionary<string, string>();
                for (int i = 0; i < keys.Count; i++)
                    dic[keys[i]] = Convert.ToString(values[i], CultureInfo.InvariantCulture);
                PlayerPrefs.SetString(PlayerPrefsVars.LOCAL_OPTION, JsonConvert.SerializeObject(dic));
                PlayerPrefs.Save();
                return true;
            }
        }

        private readonly Dictionary<Option, List<ChangedListener>> m_listeners = new Dictionary<Option, List<ChangedListener>>();
        private LocalOptions m_local;

        protected override void OnInit()
        {
            base.OnInit();
            // LocalOptions读取存储(只做一次)
            m_local = LocalOptions.Instance;
            if (m_local.Storage == null)
            {
                m_local.Storage = new PlayerPrefsStorage();
                m_local.Init();
            }
        }

        public bool GetBool(Option option) { return (bool)Get(option); }
        public int GetInt(Option option) { return (int)Get(option); }
        public string GetString(Option option) { return (string)Get(option); }

        public void SetBool(Option option, bool val) { Set(option, val); }

        public T GetEnum<T>(Option option)
        {
            return (T)Enum.ToObject(typeof(T), GetInt(option));
        }

        public void SetEnum<T>(Option option, T val)
        {
            Set(option, Convert.ToInt32(val));
        }

        public object Get(Option option)
        {
            string key = option.ToString();
            return m_local.Has(key) ? m_local.Get<object>(key) : OptionDataTables.GetDefault(option);
        }

        public void Set(Option option, object val)
        {
            string key = option.ToString();
            bool existed = m_local.Has(key);
            object prev = Get(option);
            m_local.Set(key, val);
            if (Equals(prev, val))
                return;
            List<ChangedListener> list;
            if (m_listeners.TryGetValue(option, out list))
            {
                foreach (var l in list.ToArray())
                    l.Fire(option, prev, existed);
            }
        }

        public bool RegisterChangedListener(Option option, ChangedCallback callback, object userData = null)
        {
            var listener = new ChangedListener() { Callback = callback, UserData = userData };
            List<ChangedListener> list;
            if (!m_listeners.TryGetValue(option, out list))
                m_listeners[option] = list = new List<ChangedListener>();
            if (list.Contains(listener))
                return false;
            list.Add(listener);
            return true;
        }

        public bool UnregisterChangedListener(Option option, ChangedCallback callback, object userData = null)
        {
            List<ChangedListener> list;
            return m_listeners.TryGetValue(option, out list) && list.Remove(new ChangedListener() { Callback = callback, UserData = userData });
        }
    }
}
