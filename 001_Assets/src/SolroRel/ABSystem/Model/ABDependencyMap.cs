/*
 * Holds the pack index as two lookups filled through the internal Add methods: normalised full
 * path to pack record, and short name to full name. Every full-path call passes its argument
 * through PathUtils.UnifiedPath before touching the table, so stored and queried keys get the same
 * normalisation. Short-name calls skip that step: the short-name table is used as stored, and
 * GetFullName only lowercases the query.
 */
using System.Collections.Generic;
using SolroRel.Utils;
using UnityEngine;

namespace SolroRel.ABSystem.Model
{

    /// <summary>
    /// 资源包依赖映射表
    /// </summary>
    public class ABDependencyMap
    {
        /// <summary>
        /// Key is the UnifiedPath form of the pack's full path; the value is the pack's record.
        /// </summary>
        private Dictionary<string, AssetBundleData> _infoMap = new Dictionary<string, AssetBundleData>();
        /// <summary>
        /// Keys are compared exactly, so GetFullName finds only entries whose short name was stored
        /// in lowercase.
        /// </summary>
        private Dictionary<string, string> _shortToFullNameMap = new Dictionary<string, string>();

        /// <summary>
        /// 是否包含该路径（会统一转换路径名，请使用小写）
        /// </summary>
        /// <param name="assetBundlePath"></param>
        /// <returns></returns>
        public bool Contains(string assetBundlePath)
        {
            assetBundlePath = PathUtils.UnifiedPath(assetBundlePath);
            return _infoMap.ContainsKey(assetBundlePath);
        }

        internal void Add(string filePath, AssetBundleData data)
        {
            filePath = PathUtils.UnifiedPath(filePath);
            // Dictionary.Add throws ArgumentException when the normalised path is already present,
            // so a pack can be added again only after Remove.
            _infoMap.Add(filePath, data);
        }

        internal void Remove(string filePath)
        {
            filePath = PathUtils.UnifiedPath(filePath);
            _infoMap.Remove(filePath);
        }

        public bool ContainsShortName(string shortName)
        {
            return _shortToFullNameMap.ContainsKey(shortName);
        }

        internal void AddShortNameMap(string shortName, string fullName)
        {
            // Throws on a repeated short name; ContainsShortName lets a caller check first.
            _shortToFullNameMap.Add(shortName, fullName);
        }

        internal void RemoveShortName(string shortName)
        {
            _shortToFullNameMap.Remove(shortName);
        }

        /// <summary>
        /// 根据shortname获取完整名称
        /// 每次转换为小写
        /// </summary>
        /// <param name="shortName"></param>
        /// <returns></returns>
        public string GetFullName(string shortName)
        {
            if (shortName == null)
            {
                return null;
            }
            // A query for "UI_Main" finds an entry stored as "ui_main", but never one stored with
            // capitals.
            shortName = shortName.ToLower();
            string fullName = null;
            _shortToFullNameMap.TryGetValue(shortName, out fullName);
            return fullName;   //如果已经初始化ABdatamap 则返回完整的ab路径
        }

        public AssetBundleData GetAssetBundleByShortName(string shortName)
        {
            string fullPath = GetFullName(shortName);
            if (string.IsNullOrEmpty(fullPath))
            {
                return null;
            }

            AssetBundleData abData = null;
            // The full name from the short-name table is used as the key without UnifiedPath, so a
            // record is found only when that name was stored in the same form Add produces.
            _infoMap.TryGetValue(fullPath, out abData);
            
            return abData;
        }

        /// <summary>
        /// fullname
        /// </summary>
        /// <param name="fullName"></param>
        /// <returns></returns>
        public AssetBundleData GetAssetBundleInfo(string fullName)
        {
            // Null and empty names return null without a lookup.
            if (string.IsNullOrEmpty(fullName))
            {
                return null;
            }

            fullName = PathUtils.UnifiedPath(fullName);
            AssetBundleData data = null;
            _infoMap.TryGetValue(fullName, out data);
            return data;
        }
    }
}
