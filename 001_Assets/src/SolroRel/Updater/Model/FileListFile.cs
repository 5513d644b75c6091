/*
 * file_list.bytes: CSV without header, one row per file, "relative/path,md5".
 */
using System;
using System.Collections.Generic;
using SolroRel.Files;

namespace SolroRel.Updater.Model
{
    public class FileListFile
    {
        public class Entry
        {
            public string path;
            public string checksum;
        }

        public FileListFile(string fullName)
        {
            FullName = fullName;
            Entris = new List<Entry>();
        }

        public string FullName { get; private set; }

        public List<Entry> Entris { get; private set; }

        public int Count
        {
            get { return Entris.Count; }
        }

        /// <summary>
        /// 读取文件列表，格式错误时抛出异常
        /// </summary>
        public void ReadCsv(string path, int skipRows)
        {
            var entries = new List<Entry>();
            using (var csv = new CsvFile(path, skipRows))
            {
                foreach (var line in csv.Lines)
                {
                    entries.Add(ToEntry(line.rowValues, path));
                }
            }
            Entris = entries;
        }

        internal static Entry ToEntry(List<string> row, string fileName)
        {
            if (row.Count < 2 || string.IsNullOrEmpty(row[0].Trim()))
            {
                throw new FormatException(string.Format("文件列表格式错误:file={0},row={1}", fileName, string.Join(",", row)));
            }
            return new Entry() { path = row[0].Trim().Replace('\\', '/'), checksum = row[1].Trim() };
        }
    }
}
