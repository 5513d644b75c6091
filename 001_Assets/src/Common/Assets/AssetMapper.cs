/*
 * Holds the record linking a full asset name to the bundle that contains it and to its name inside
 * that bundle, plus helpers that swap a material's texture through the asset loader. Each
 * SetTexture first reports the texture currently in the slot to AssetCache as no longer used, then
 * loads the replacement by name through AssetLoader.Instance.
 */
using Cyvezo.Common;
using UnityEngine;

using Common.Assets;

using System;
using System.Xml.Serialization;
using Cyvezo.Common.Utils;
using ICSharpCode.SharpZipLib.Zip;

namespace Common.Assets
{
    internal class AssetMapInfo
    {
    }

    [Serializable]
    public sealed class AssetMapper
    {
        // 完整资源name,如 Assets/Resources/Sound/a.mp3
        public string assetName;
        // 包含该asset的assetbundle的名称如 Sound/a.ab
        public string bundlePath;
        // 在AssetBundle内的名字，如 Assets/Resource/Sound/a.mp3
        public string assetNameInBundle;
    }

    public static class AssetUtils
    {
        public static void SetTexture(Material targetMaterial, string textureAssetName)
        {
            Texture tex = targetMaterial.mainTexture;
            if (tex != null)
            {
                AssetCache.UnUsed(AssetFamily.Texture, tex);
            }
            // If LoadTexture fails it returns null, so the slot ends up empty instead of keeping
            // the old texture.
            targetMaterial.mainTexture = AssetLoader.Instance.LoadTexture(textureAssetName);
        }

        public static void SetTexture(Material targetMaterial, string texPropertyName, string textureAssetName)
        {
            Texture tex = targetMaterial.GetTexture(texPropertyName);
            if (tex != null)
            {
                AssetCache.UnUsed(AssetFamily.Texture, tex);
            }
            targetMaterial.SetTexture(texPropertyName, AssetLoader.Instance.LoadTexture(textureAssetName));
        }
    }
}
