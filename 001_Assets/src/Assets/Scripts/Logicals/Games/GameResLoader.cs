/*
 * Base class for per-product resource loaders. The constructor resolves the product's resource
 * root once, and the path helpers build absolute paths under that root by joining the parts with a
 * forward slash.
 */
using System;
using System.IO;
using Assets.Scripts.Defines;
using Cyvezo.Common;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Logicals.Games
{
    /// <summary>
    /// 资源加载器的基类，主要提供了资源加载的所需的成员变量
    /// </summary>
    public abstract class GameResLoader
    {
        /// <summary>
        /// 产品代码
        /// </summary>
        private string m_productCode;

        /// <summary>
        /// 本产品的资源文件夹的绝对根路径，由构造函数进行赋值
        /// </summary>
        private string m_rootPath;

        /// <summary>
        /// game的资源加载器的基类构造函数，主要做些简单赋值
        /// </summary>
        public GameResLoader(string productCode)
        {
            m_productCode = productCode;
            // The root is fixed when the loader is constructed and is never resolved again, so
            // each loader serves one product code.
            m_rootPath = Defines.PersistentPathVars.GetProductResPath(productCode);
        }

        public GameObject Load(string name) {
            return null;
        }

        /// <summary>
        /// 获得指定ar数据集的完整绝对路径
        /// </summary>
        public string GetARDatasetPath(string dataset)
        {
            // Example: root "/data/p1" and dataset "cards" give "/data/p1/cards".
            return string.Format("{0}/{1}", m_rootPath, dataset);
        }

        /// <summary>
        /// 检查本产品资源目录下指定的assetbundle文件是否存在
        /// </summary>
        protected void PrewarmAssetBundle(string assetBundleName)
        {
            // Asset bundle files sit directly under the root with the .asb extension, so "scene"
            // maps to "<root>/scene.asb".
            string fullPath = string.Format("{0}/{1}{2}", m_rootPath, assetBundleName, ".asb");
            if (!File.Exists(fullPath))
            {
                return;
            }
        }

        protected void UnloadAssetBundle(string assetBundleName)
        {
           
        }
    }
}
