/*
 * Passes the database file name straight to ARComponentImpl and adds nothing else.
 */
using Assets.Scripts.Logicals.ARplay;

namespace Assets.Scripts.Logicals.Games.Worldmap
{
    internal class WorldmapAR : ARComponentImpl
    {
        public WorldmapAR(string dbfileName) : base(dbfileName)
        {
        }
    }
}
