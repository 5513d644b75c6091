/*
 * A CSV file read at once from a local path, in CsvReader's dialect (UTF-8, comma, "..." quoting
 * with "" escapes, quoted cells over several lines). The one-argument constructor skips one header
 * row; pass 0 for files without a header. Blank lines give no row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SolroRel.Core;

namespace SolroRel.Files
{
    public class CsvFile : IDisposable
    {
        public const int DEFAULT_SKIP_ROWS = 1;

        public class Entry
        {
            public List<string> rowValues;
        }

        public CsvFile(string path) : this(path, DEFAULT_SKIP_ROWS)
        {
        }

        /// <summary>
        /// 同步读取，文件不存在或无法读取时抛出异常
        /// </summary>
        public CsvFile(string path, int skipRows)
        {
            Lines = new List<Entry>();
            using (var sr = new StreamReader(path, CsvReader.DEFAULT_ENCODING, true))
            {
                var reader = new CsvReader();
                reader.Load(sr, (object sender, ITaskResult<List<List<string>>> result, object userData) =>
                {
                    foreach (var row in result.Result)
                    {
                        if (row.Count > 0)
                            Lines.Add(new Entry() { rowValues = row });
                    }
                }, skipRows);
            }
        }

        public List<Entry> Lines { get; private set; }

        public int Count
        {
            get { return Lines.Count; }
        }

        public void Dispose()
        {
            Lines = new List<Entry>();
        }
    }
}
