/*
 * Compares the file rows of the local resinfo (the installed package) with those of the downloaded
 * one (at the root of the unzipped folder). Files that are new or whose md5 changed are copied from
 * the unzipped folder into the local resinfo's folder; files the remote list no longer has are
 * removed there. Paths that leave either folder, or a listed file missing from the unzipped folder,
 * fail the analysis.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SolroRel.Operations;
using SolroRel.Updater.Model;
using SolroRel.Utils;
using Cyvezo.Common;

namespace SolroRel.Updater
{
    public class BTUpdateAnalyzer : IUpdateAnalyzer
    {
        public bool AnalyzeResInfoFile(ResInfoFile localResInfoFile, ResInfoFile remoteResInfoFile, out List<IOperation> operationsAfterDownload)
        {
            operationsAfterDownload = new List<IOperation>();
            string localDir = Path.GetDirectoryName(Path.GetFullPath(localResInfoFile.FullName));
            string remoteDir = Path.GetDirectoryName(Path.GetFullPath(remoteResInfoFile.FullName));

            var localFiles = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (var entry in localResInfoFile.Entries)
            {
                localFiles[entry.path] = entry.checksum;
            }
            var remoteFiles = new HashSet<string>(StringComparer.Ordinal);
            foreach (var entry in remoteResInfoFile.Entries)
            {
                remoteFiles.Add(entry.path);
            }

            foreach (var entry in localResInfoFile.Entries)
            {
                if (remoteFiles.Contains(entry.path))
                {
                    continue;
                }
                string dst = PathUtils.CombineInside(localDir, entry.path);
                if (dst == null)
                {
                    CyvezoDebug.LogError("BTUpdateAnalyzer: 本地资源描述文件中的路径不合法,path={0}", entry.path);
                    return false;
                }
                operationsAfterDownload.Add(new RemoveFile(dst));
            }

            foreach (var entry in remoteResInfoFile.Entries)
            {
                string checksum;
                if (localFiles.TryGetValue(entry.path, out checksum) && string.Equals(checksum, entry.checksum, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string src = PathUtils.CombineInside(remoteDir, entry.path);
                string dst = PathUtils.CombineInside(localDir, entry.path);
                if (src == null || dst == null)
                {
                    CyvezoDebug.LogError("BTUpdateAnalyzer: 下载的资源描述文件中的路径不合法,path={0}", entry.path);
                    return false;
                }
                if (!File.Exists(src))
                {
                    CyvezoDebug.LogError("BTUpdateAnalyzer: 解压后的文件不存在,path={0}", src);
                    return false;
                }
                operationsAfterDownload.Add(new CopyFile(src, dst));
            }
            return true;
        }
    }
}
