/*
 * Builds, once in the static constructor, a map from each asset family to the path pattern used to
 * locate its assets; callers only read FamilyInfo.
 */
using Common.Assets;
using System.Collections.Generic;
namespace Assets.Scripts.Sys.Assets
{
    public class AssetPathInfo
    {
        public static readonly System.Collections.Generic.Dictionary<global::Common.Assets.AssetFamily, global::Common.Assets.AssetFamilyPathInfo> FamilyInfo;

        public AssetPathInfo() { }

        static AssetPathInfo()
        {
            // The map is filled before being published, so FamilyInfo is never seen half-built; if
            // filling throws, the type fails to initialize.
            System.Collections.Generic.Dictionary<global::Common.Assets.AssetFamily, global::Common.Assets.AssetFamilyPathInfo> map = new System.Collections.Generic.Dictionary<global::Common.Assets.AssetFamily, global::Common.Assets.AssetFamilyPathInfo>();
            init_resources(map);
            FamilyInfo = map;
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each family can be registered only once
        /// here.
        /// </summary>
        private static void init_resources(System.Collections.Generic.Dictionary<global::Common.Assets.AssetFamily, global::Common.Assets.AssetFamilyPathInfo> map)
        {
            global::Common.Assets.AssetFamilyPathInfo info;

            info = new global::Common.Assets.AssetFamilyPathInfo();
            // The {0} slot takes the asset name: formatting with Hero gives Prefabs/Hero.
            info.format = "Prefabs/{0}";
            info.sourceDir = string.Empty;
            info.exts = new string[] { };
            map.Add(global::Common.Assets.AssetFamily.GameObject, info);

            info = new global::Common.Assets.AssetFamilyPathInfo();
            info.format = "Bytes/{0}";
            info.sourceDir = string.Empty;
            info.exts = new string[] { };
            map.Add(global::Common.Assets.AssetFamily.Bytes, info);
            
            info = new global::Common.Assets.AssetFamilyPathInfo();
            info.format = "Textures/{0}";
            info.sourceDir = string.Empty;
            info.exts = new string[] { };
            map.Add(global::Common.Assets.AssetFamily.Texture, info);

            info = new global::Common.Assets.AssetFamilyPathInfo();
            // Resources_Go shares the Prefabs folder with GameObject, so both families resolve the
            // same name to the same path.
            info.format = "Prefabs/{0}";
            info.sourceDir = string.Empty;
            info.exts = new string[] { };
            map.Add(global::Common.Assets.AssetFamily.Resources_Go, info);            
        }

    }
}
