/*
 * Update analysis takes the local and remote ResInfoFile. It returns a success flag and outputs,
 * through an out list, the IOperation steps to run once downloading finishes.
 */
using Cyvezo.Common;
using SolroRel.Operations;
using SolroRel.Updater.Model;
using System.Collections.Generic;

namespace SolroRel.Updater
{
	public interface IUpdateAnalyzer
	{
		/// <summary>
		/// 比较远程和本地资源包目录文件变化。
        /// </summary>
        bool AnalyzeResInfoFile(
            ResInfoFile localResInfoFile,
            ResInfoFile remoteResInfoFile,
            out List<IOperation> operationsAfterDownload);
	}
}
