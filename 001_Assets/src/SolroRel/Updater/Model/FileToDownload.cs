namespace SolroRel.Updater.Model
{
    /// <summary>
    /// 一个需要下载的文件：相对路径、下载地址、校验值、保存的完整路径
    /// </summary>
    public class FileToDownload
    {
        public string localPath;
        public string uri;
        public string checksum;
        public string fullName;
    }
}
