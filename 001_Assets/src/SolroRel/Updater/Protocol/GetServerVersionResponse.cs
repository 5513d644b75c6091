namespace SolroRel.Updater.Protocol
{
    /// <summary>
    /// 版本检查结果，statusCode 即 UpdateState
    /// </summary>
    public class GetServerVersionResponse
    {
        public enum Error
        {
            Ok = 0
        }

        public int statusCode;
        public string serverVersion;
        public int serverResVersion;
        public string serverVersionDescription;
        public string serverResInfoFileUri;
        public string serverResInfoFileMd5;
    }
}
