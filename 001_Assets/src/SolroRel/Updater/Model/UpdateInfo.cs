namespace SolroRel.Updater.Model
{
    /// <summary>
    /// 服务器返回的更新信息
    /// </summary>
    public class UpdateInfo
    {
        public string version;
        public int resVersion;
        public string versionDescription;
        public string fileListFileUri;
        public string fileListFileChecksum;
    }
}
