namespace SolroRel.Core
{
    /// <summary>
    /// 文件集合的下载任务：所有文件下载完成才算完成
    /// </summary>
    public interface IMultiDownloadTask : ITask
    {
    }
}
