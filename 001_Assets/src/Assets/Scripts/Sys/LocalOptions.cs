/*
 * Keeps typed local option values in memory and loads and saves them through a pluggable IStorage.
 * OnInit(param) reads raw strings and removes the stored client version entry, passing the values
 * to the updater when that version differs from AppContext.ClientVersion. It then maps each
 * remaining key to the Option enum and converts its value to the type OptionDataTables gives for
 * that option. m_options holds the values, and m_sortedKeys holds the same keys in
 * case-insensitive order. Any Set or Delete that changes something marks m_dirty and saves at
 * once. Storage must be assigned before OnInit(param) runs, and the parameterless OnInit must
 * already have created both containers.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Cyvezo.Common;
using Cyvezo.Common.Utils;
using AppContext = Cyvezo.Common.AppContext;

namespace Assets.Scripts.Sys
{
    public class LocalOptions : Singleton<LocalOptions>
    {
        protected override void OnInit()
        {
            base.OnInit();

            m_options = new Dictionary<string, object>();
            m_sortedKeys = new List<string>();
        }

        protected override void OnInit(object param)
        {
            base.OnInit(param);

            // Clear also resets m_dirty, so a reload starts from an empty, unchanged state.
            Clear();

            m_loadResult = LoadResult.INVALID;

            bool updated = false;
            Dictionary<string, string> values = null;
            if(!m_storage.Load(out values))
            {
                // On a failed read the options stay empty after Clear, and State reports FAIL.
                m_loadResult = LoadResult.FAIL;
                return;
            }

            if (values != null)
            {
                // 检查客户端版本号
                string key = ClientOption.ClientVersion.ToString();
                string val;
                if (values.TryGetValue(key, out val))
                {
                    int intVal = GeneralUtils.ForceInt(val);
                    // Only a stored version that differs triggers the updater; a missing version
                    // entry counts as no change. The updater gets the same dictionary and may
                    // rewrite it before the parsing below.
                    if (intVal != AppContext.ClientVersion)
                    {
                        Log("发现客户端版本有更新，对ClientOptions的数据进行更新");
                        if (m_updater != null)
                            m_updater.Update(intVal, AppContext.ClientVersion, values);
                        updated = true;
                    }
                }
                // The version entry is removed so it is not parsed as an Option; Save appends it
                // again on every write.
                values.Remove(key);

                foreach (var pair in values)
                {
                    key = pair.Key;
                    val = pair.Value;
                    object savedValue = null;

                    Option option = Option.INVALID;
                    try
                    {
                        // Matching ignores case, but m_options keeps the key exactly as stored and
                        // uses the default case-sensitive comparer, so later Get calls must use
                        // the same spelling.
                        option = EnumUtils.GetEnum<Option>(key, StringComparison.OrdinalIgnoreCase);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogErrorFormat("LocalOptions中load到的key {0} 无法匹配到Option枚举.ex= {1}", key, ex.ToString());
                        // An unknown key is dropped and forces a rewrite, which removes it from
                        // storage.
                        updated = true;
                        continue;
                    }

                    Type type = OptionDataTables.GetType(option);
                    if (type == typeof(bool))
                        savedValue = GeneralUtils.ForceBool(val);
                    else if (type == typeof(int))
                        savedValue = GeneralUtils.ForceInt(val);
                    else if (type == typeof(long))
                        savedValue = GeneralUtils.ForceLong(val);
                    else if (type == typeof(float))
                        savedValue = GeneralUtils.ForceFloat(val);
                    else if (type == typeof(string))
                        savedValue = val;
                    else
                    {
                        Debug.LogErrorFormat("LocalOptions中load到的key {0} 是不支持的类型 {1} ，只能支持bool、int、long、float、string的类型", key, type.ToString());
                        // An unsupported type is skipped without forcing a rewrite, so the raw
                        // entry stays in storage until the next save, which writes only m_options.
                        continue;
                    }
                    m_options[key] = savedValue;
                }
            }

            // 添加key到排序表
            foreach (string key in m_options.Keys)
                m_sortedKeys.Add(key);
            // 对列表进行排序
            SortKeys();

            // A successful read that returned null values still counts as SUCCESS with no options.
            m_loadResult = LoadResult.SUCCESS;

            // 如果有了更新，则写入
            if (updated)
            {
                m_dirty = true;
                // m_dirty is set by hand because nothing above went through Set; without it Save
                // would return at once.
                Save();
            }
        }

        #region 接口

        public enum LoadResult
        { 
            /// <summary>
            /// 未知或无效
            /// </summary>
            INVALID = 0,
            /// <summary>
            /// 成功
            /// </summary>
            SUCCESS,
            /// <summary>
            /// 读取保存的数据失败
            /// </summary>
            FAIL,
        }
        public LoadResult State { get { return m_loadResult; } }

        /// <summary>
        /// 存储介质
        /// </summary>
        public interface IStorage
        {
            /// <summary>
            /// 读取数据
            /// </summary>
            /// <param name="options"></param>
            /// <returns></returns>
            bool Load(out Dictionary<string, string> options);
            /// <summary>
            /// 保存数据
            /// </summary>
            /// <param name="keys"></param>
            /// <param name="values"></param>
            /// <returns></returns>
            bool Save(List<string> keys, List<object> values);
        }
        public IStorage Storage { get { return m_storage; } set { m_storage = value; } }

        /// <summary>
        /// ClientOption刷新器
        /// </summary>
        public IClientOptionVersionUpdater Updater { get { return m_updater; } set { m_updater = value; } }

        /// <summary>
        /// A missing key gives default(T), e.g. 0 for int and null for string. A key holding a
        /// different type makes the unboxing cast throw, e.g. Get&lt;long&gt; on a stored int.
        /// </summary>
        public T Get<T>(string key)
        {
            object val;
            if (!m_options.TryGetValue(key, out val))
                return default(T);
            return (T)val;
        }

        public bool GetBool(string key)
        {
            return Get<bool>(key);
        }

        public float GetFloat(string key)
        {
            return Get<float>(key);
        }

        public int GetInt(string key)
        {
            return Get<int>(key);
        }

        public long GetLong(string key)
        {
            return Get<long>(key);
        }

        public string GetString(string key)
        {
            return Get<string>(key);
        }

        public bool Has(string key)
        {
            return m_options.ContainsKey(key);
        }

        public void Set(string key, object val)
        {
            object curVal;
            // A new key is added to m_sortedKeys and the list is sorted again, so Save keeps
            // writing in key order.
            if (m_options.TryGetValue(key, out curVal))
            {
                // Reference equality covers the same object, and also null stored over null.
                // Equals covers boxed values: a stored boxed 5 and a newly boxed 5 are different
                // objects but equal, so nothing is saved.
                if (curVal == val)
                    return;
                if (curVal != null && curVal.Equals(val))
                    return;
            }
            else
            {
                // 添加key到排序表
                m_sortedKeys.Add(key);
                // 对列表进行排序
                SortKeys();
            }
            // Any real change, including null stored over a value, is saved immediately.
            m_options[key] = val;
            m_dirty = true;

            Save();
        }

        public void Delete(string key)
        {
            // Only a key that existed causes a save; deleting an absent key does nothing.
            if (m_options.Remove(key))
            {
                // 移除在排序列表中的key
                m_sortedKeys.Remove(key);
                m_dirty = true;

                Save();
            }
        }

        public void Clear()
        {
            // Clear writes nothing, so storage is unchanged until another change calls Save, which
            // then writes only what is present.
            m_dirty = false;
            m_options.Clear();
            m_sortedKeys.Clear();
        }

        #endregion

        /// <summary>
        /// 根据Key进行排序
        /// </summary>
        private void SortKeys()
        {
            // The whole list is re-sorted after each insertion.
            m_sortedKeys.Sort(KeyComparison);
        }
        /// <summary>
        /// Key字符串比较函数
        /// </summary>
        /// <param name="key1"></param>
        /// <param name="key2"></param>
        /// <returns></returns>
        private int KeyComparison(string key1, string key2)
        {
            // Uses a case-insensitive comparison that depends on the current culture, as
            // string.Compare(string, string, bool) does.
            return string.Compare(key1, key2, true);
        }

        private bool Save()
        {
            // 没改动不需要写入
            if (!m_dirty)
                return true;

            // 按照key顺序生成列表
            var ks = new List<string>(m_sortedKeys);
            // vs is filled in m_sortedKeys order so that ks[i] and vs[i] always pair up.
            var vs = new List<object>();
            for (int i = 0; i < m_sortedKeys.Count; i++)
            {
                // key自然存在
                object val = m_options[m_sortedKeys[i]];
                vs.Add(val);
            }

            // 写入客户端版本信息
            ks.Add(ClientOption.ClientVersion.ToString());
            // The client version goes last, outside the sorted order, so the next load can compare
            // it.
            vs.Add(AppContext.ClientVersion);

            // On failure m_dirty stays true, so the next change retries the full write.
            if (!m_storage.Save(ks, vs))
                return false;

            // 清除脏标志
            m_dirty = false;

            return true;
        }

        /// <summary>
        /// INVALID while loading, then SUCCESS or FAIL; exposed through State.
        /// </summary>
        private LoadResult m_loadResult;

        private Dictionary<string, object> m_options;
        private List<string> m_sortedKeys;
        private IStorage m_storage;
        private IClientOptionVersionUpdater m_updater;

        /// <summary>
        /// True only between a change and a successful write.
        /// </summary>
        private bool m_dirty;
    }
}
