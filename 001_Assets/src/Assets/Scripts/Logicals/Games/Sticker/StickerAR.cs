/*
 * The sticker game's AR component, built from a recognition database file path.
 */
using SolroRel.Core;
using Cyvezo.ARFramework.Qualcomm;


namespace Assets.Scripts.Logicals.Games.Sticker
{
    public class StickerAR : Logicals.ARplay.ARComponentImpl
    {
        public StickerAR(string dbfileName)
            : base(dbfileName)
        {
            
        }
    }
}
