/*
 * Settings for a single file; an empty pathToSave falls back to the default download directory,
 * and a directory path gets the URL's file name appended.
 */
namespace SolroRel.Downloader.Model
{
    public class TaskParam
    {
        //url地址
        public string url;
        //版本号
        public int version;
        //检验md5,null则不进行检验
        public string checksum;
        //存储名字，null则使用服务器的名字
        public string pathToSave;
        //=false强制重新下载，true，则从本地或刷新检查
        public bool tryUseCache;
        //重试次数
        public int retryCount = 3;
    }
}
