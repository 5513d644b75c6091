/*
 * A plain record for one parsed table row. DBReader fills it, and DBFile later rewrites the art
 * bundle path in place.
 */
namespace Assets.Scripts.Logicals.Games.Game_Card.Model
{
    public class DBRow
    {
        public string name;
        public string trackableName;
        public string trackAsset_BundleName;
        public string art_BundleName;
        public string groupName;
        public string groupDir;
        public string dataset;
        public bool trial;
    }
}
