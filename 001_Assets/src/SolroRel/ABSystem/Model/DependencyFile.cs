/*
 * Wraps a pack table and a short-name table supplied by the caller, exposes them through interface
 * views, and empties them on Clear. It keeps the given dictionaries by reference, so it shares
 * them with whoever built them.
 */
using System.Collections.Generic;
using Cyvezo.Common;

namespace SolroRel.ABSystem.Model
{
    /// <summary>
    /// 依赖文件
    /// </summary>
    public class DependencyFile
    {
        private Dictionary<string, AssetBundleData> _infoMap;

        /// <summary>
        /// shortName=>完整的名字（相对于DependencyRootDir的路径），以DependencyRootDir中的结构为例，返回结果相当于DependencyRootDir的一个子路径
        /// 用shortName找自身的无路径的名称+相对于DepenencyRootDir原始路径
        /// </summary>
        private Dictionary<string, string> _shortToFullNameMap;


        private List<string> _ignoredInfoName = new List<string>();
        private List<string> _ignoredShortName = new List<string>();

        /// <summary>
        /// No copy is made, and null is accepted; Map and ShortToFullNameMap then return null.
        /// </summary>
        public DependencyFile(Dictionary<string, AssetBundleData> infoMap, Dictionary<string, string> shortToFullNameMap)
        {
            _infoMap = infoMap;
            _shortToFullNameMap = shortToFullNameMap;
        }




        public IDictionary<string, AssetBundleData> Map
        {
            get
            {
                return _infoMap;
            }
        }

        public IDictionary<string, string> ShortToFullNameMap
        {
            get
            {
                return _shortToFullNameMap;
            }
        }

        public void IgnoreInfo(string path)
        {
        }

        public void IgnoreShortName(string shortName)
        {
        }

        /// <summary>
        /// Clear empties the shared dictionaries before dropping its references, so every other
        /// holder of the same instances sees them empty. Afterwards both properties return null,
        /// and a second Clear does nothing.
        /// </summary>
        public void Clear()
        {
            if (_infoMap != null)
            {
                _infoMap.Clear();
                _infoMap = null;
            }
            if (_shortToFullNameMap != null)
            {
                _shortToFullNameMap.Clear();
                _shortToFullNameMap = null;
            }
        }
    }
}
