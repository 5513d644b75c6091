namespace SolroRel.Updater
{
	/// <summary>
	/// 执行流水线作业过程中的错误码
	/// </summary>
	public enum UpdateError : short
	{
		Ok = 0,

        // 恢复上次中断点任务失败
		ProcessPreviousBreakPointError,

        // 获取服务器更新版本失败
        GetServerVersionError,

        // 下载资源文件列表失败
		ListFile_DownloadError,

        // 读取资源文件列表失败
		ListFile_ReadError,

        // 读取资源包目录文件失败
        ResInfoFile_ReadError,

        // 资源包目录文件分析执行出错
        ResInfoFile_AnalyzeError,

        // 资源包下载出错
        ResourceFileDownloadError,
		
		// 解压缩出错
		UnzipError,

        // 执行操作出错
        OperationError
	}
}
