/*
 * Declares a manifest of downloadable files, each entry holding a file name, hash, version and the
 * client version it applies to. Load runs the local step before the server step. As shown,
 * Contains answers false for every path and GetFile returns null, so callers must treat each file
 * as unknown.
 */
namespace Common.Assets
{
    /// <summary>
    /// 用于整理哪些文件是需要下载的，存储的版本和客户端应用的版本的比较
    /// </summary>
    class DownloadManifest
    {
        /// <param name="httpUrl">http的下载地址</param>
        /// <param name="clientVersion">客户端当前版本</param>
        public DownloadManifest(string httpUrl, int clientVersion)
        {

        }
        /// <summary>
        /// 加载本地和服务器的情况
        /// </summary>
        public void Load()
        {
            LoadLocal();
            GetServerManifest();
        }
        /// <summary>
        /// 是否包含了这个文件的信息
        /// </summary>
        public bool Contains(string filePath)
        {
            return false;
        }

        /// <summary>
        /// 获取一个文件的信息
        /// </summary>
        /// <param name="fileName">文件路径，如 Assets/ar/b.ab</param>
        public File GetFile(string fileName)
        {
            return null;
        }
        
        void LoadLocal()
        {

        }

        void GetServerManifest()
        {

        }


        public class File
        {
            public string fileName;
            public string hash;
            public int version;
            public int applyToClientVersion;
        }

        
    }
}
