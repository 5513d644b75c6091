namespace SolroRel.Core
{
    /// <summary>
    /// A task that also reports its source URL and the final path of the saved file.
    /// </summary>
    public interface IDownloadTask: ITask
    {
        /// <summary>
        /// 下载的请求的地址
        /// </summary>
        string FullUrl { get;}

        /// <summary>
        /// 下载完成后保存的文件完整路径
        /// </summary>
        string SavedFilePath { get; }

    }
}
