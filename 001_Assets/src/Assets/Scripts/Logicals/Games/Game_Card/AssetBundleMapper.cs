/*
 * Builds the card game's asset name mappings: two entries, "p1Controller" and "p1ResRoot", whose
 * bundle path and in-bundle name are set to string.Empty. Each call returns a new list.
 */
using System.Collections.Generic;
using Common.Assets;

namespace Assets.Scripts.Logicals.Games.Game_Card
{
    static class AssetBundleMapper
    {
        public static List<AssetMapper> GetMaps()
        {
            List<AssetMapper> maps = new List<AssetMapper>();
            AssetMapper m = new AssetMapper();
            m.assetName = "p1Controller";
            m.bundlePath = string.Empty;
            m.assetNameInBundle = string.Empty;
            maps.Add(m);

            m = new AssetMapper();
            m.assetName = "p1ResRoot";
            m.bundlePath = string.Empty;
            m.assetNameInBundle = string.Empty;
            maps.Add(m);

            return maps;
        }
    }
}
