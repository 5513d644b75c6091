/*
 * resinfo.bytes: CSV without header. Row 0 is "version,resVersion" (e.g. "1.2.0,3"); each later row
 * is "relative/path,md5" for one file of the package, relative to the folder holding this file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using SolroRel.Files;

namespace SolroRel.Updater.Model
{
    public class ResInfoFile
    {
        public ResInfoFile(string fullName)
        {
            FullName = fullName;
            Entries = new List<FileListFile.Entry>();
        }

        /// <summary>
        /// 在内存中建立一个没有文件条目的资源描述(不写入磁盘)
        /// </summary>
        public static ResInfoFile Create(string fullName, string version, int resVer)
        {
            var file = new ResInfoFile(fullName);
            file.Version = new ResVersion(version, resVer);
            return file;
        }

        public string FullName { get; private set; }

        public string FileName
        {
            get { return Path.GetFileName(FullName); }
        }

        public ResVersion Version { get; private set; }

        /// <summary>
        /// 资源包内的文件及其md5
        /// </summary>
        public List<FileListFile.Entry> Entries { get; private set; }

        public void ReadCsv()
        {
            ReadCsv(0);
        }

        /// <summary>
        /// 读取文件，文件不存在或格式错误时抛出异常
        /// </summary>
        public void ReadCsv(int skipRows)
        {
            using (var csv = new CsvFile(FullName, skipRows))
            {
                if (csv.Count == 0 || csv.Lines[0].rowValues.Count < 2)
                {
                    throw new FormatException("资源描述文件缺少版本行:" + FullName);
                }
                var head = csv.Lines[0].rowValues;
                var version = new ResVersion(head[0].Trim(), int.Parse(head[1].Trim(), CultureInfo.InvariantCulture));
                var entries = new List<FileListFile.Entry>();
                for (int i = 1; i < csv.Count; ++i)
                {
                    entries.Add(FileListFile.ToEntry(csv.Lines[i].rowValues, FullName));
                }
                Version = version;
                Entries = entries;
            }
        }
    }
}
