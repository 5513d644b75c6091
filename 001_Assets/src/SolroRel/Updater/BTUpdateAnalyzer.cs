/*
 * Compares the file rows of the local resinfo (the installed package) with those of the downloaded
 * one (at the root of the unzipped folder). Files that are new or whose md5 changed are copied from
 * the unzipped folder into the local resinfo's folder; files the remote list no longer has are
 * removed there. A listed file missing from the unzipped folder fails the analysis.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SolroRel.Operations;
using SolroRel.Updater.Model;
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
                operationsAfterDownload.Add(new RemoveFile(Path.Combine(localDir, entry.path)));
            }

            foreach (var entry in remoteResInfoFile.Entries)
            {
                string checksum;
                if (localFiles.TryGetValue(entry.path, out checksum) && string.Equals(checksum, entry.checksum, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string src = Path.Combine(remoteDir, entry.path);
                string dst = Path.Combine(localDir, entry.path);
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
