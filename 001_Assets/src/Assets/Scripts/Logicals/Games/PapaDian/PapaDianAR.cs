/*
 * Declares an AR component whose constructor only passes its database file name to
 * ARComponentImpl.
 */
namespace Assets.Scripts.Logicals.Games.PapaDian
{
    /// <summary>
    /// 爬爬点AR实现
    /// </summary>
    class PapaDianAR : Assets.Scripts.Logicals.ARplay.ARComponentImpl
    {
        public PapaDianAR(string dbfileName)
            : base(dbfileName)
        {
        }
    }
}
