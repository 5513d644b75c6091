namespace SolroRel.Core
{
    /// <summary>
    /// Each call returns a task for tracking progress, errors and the result, and for aborting.
    /// </summary>
    public interface IDownloader
    {
        /// <summary>
        /// 下载指定资源
        /// </summary>
        /// <param name="uri">资源uri</param>
        /// <param name="md5">资源md5值，提供该字段时，下载完成后会自动进行资源的MD5校验</param>
        /// <param name="pathToSave">下载的资源的保存路径。如果包含文件名时则以该文件名保存，否则使用资源的真实名称保存在指定路径下。 </param>
        ITask Download(string uri, string md5, string pathToSave);
        

        /// <summary>
        /// 提供更详细参数的资源下载。
        /// </summary>
        /// <param name="multiTaskParam"></param>
        /// <returns></returns>
        ITask Download(SolroRel.Downloader.Model.MultiTaskParam multiTaskParam);
        
    }
}
