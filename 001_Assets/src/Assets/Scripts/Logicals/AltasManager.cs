/*
 * Redirects an NGUI reference atlas to another atlas by setting its replacement property, but only
 * when the drawable quality is HDPI. GetDrawableQuality always returns HDPI, so the HDPI branch is
 * taken on every call. The public overload takes two GameObjects. The private overload loads the
 * reference atlas from a path through AssetLoader, then loads the target using the reference
 * atlas's object name.
 */
using Common.Assets;
using Cyvezo.Common;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Logicals
{
    /// <summary>
    /// 图集管理器
    /// 用于Ref图集的替换
    /// </summary>
    class AltasManager
    {
        /// <summary>
        /// 已经替换过的图集
        /// </summary>
        private List<UIAtlas> _lists = new List<UIAtlas>();

        public AltasManager()
        {

        }

        private void Init()
        {

        }

        /// <summary>
        /// 根据资-前图集的图片分辨率来替换多分辨率图集
        /// </summary>
        public void ReplaceAtlas(GameObject refGo, GameObject go)
        {
            DrawableQuality qua = GetDrawableQuality();
            switch (qua)
            {
                case DrawableQuality.HDPI:
                    // If either GameObject has no UIAtlas, the method returns without changing
                    // anything.
                    UIAtlas refAtlas = refGo.GetComponent<UIAtlas>();
                    if (refAtlas == null)
                    {
                        return;
                    }
                    UIAtlas atlas = go.GetComponent<UIAtlas>();
                    if (atlas == null)
                    {
                        return;
                    }
                    refAtlas.replacement = atlas;
                    break;
            }
        }

        private void ReplaceAtlas(string path)
        {
            string rp = path;
            DrawableQuality qua = GetDrawableQuality();
            switch (qua)
            {
                case DrawableQuality.HDPI:
                    // When the reference atlas cannot be loaded, an error naming the path is
                    // logged and nothing changes.
                    UIAtlas refAtlas = Singleton<AssetLoader>.Instance.LoadGameObject<UIAtlas>(rp, true, false);
                    if (refAtlas == null)
                    {
                        CyvezoDebug.LogError("AtlasManager: can't load Atlas name:{0}", rp);
                        return;
                    }
                    string name = refAtlas.name;
                    // The replacement is loaded using the reference atlas's object name as its
                    // path. A failed load returns silently.
                    UIAtlas target = Singleton<AssetLoader>.Instance.LoadGameObject<UIAtlas>(name, true, false);
                    if (target == null)
                    {
                        return;
                    }

                    refAtlas.replacement = target;

                    break;
            }
        }

        private void SetPath(string name)
        {
        }

        private DrawableQuality GetDrawableQuality()
        {
            // Always HDPI, so the LDPI case never reaches either switch.
            return DrawableQuality.HDPI;
        }

        private enum DrawableQuality
        {
            LDPI = 0,
            HDPI = 1,
        }

        private class Names
        {
            /// <summary>
            /// 用于加载引用ref的图集地址
            /// </summary>
            public const string test = "testRef";
        }

        private class Paths
        {
            public const string test = "test";
        }
    }
}
