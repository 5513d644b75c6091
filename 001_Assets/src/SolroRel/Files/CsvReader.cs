/*
 * Parses CSV text into rows of cell strings and reports them to a callback. Every Load overload
 * ends in _Load. The path overload first reads the file asynchronously through FileReader and
 * decodes its bytes with the current Encoding, the byte overload decodes directly, and the stream
 * overload uses the given reader. _Load clears the rows, skips raw lines and gathers logical rows
 * with ReadRow up to an optional limit. It then passes the list to the latest listener and
 * disposes the reader, so each instance serves one load and Rows is null afterwards.
 */
using SolroRel.Core;
using Cyvezo.Common;
using Cyvezo.Common.Files;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SolroRel.Files
{
    /// <summary>
    /// CSV读取器
    /// </summary>
    public class  CsvReader:IDisposable
    {

        public const string DEFAULT_EXTENSION = ".csv";

        /// <summary>
        /// Shared and writable; the constructor reads its current value, so a change only affects
        /// readers created later.
        /// </summary>
        public static Encoding DEFAULT_ENCODING = Encoding.UTF8;

        List<List<string>> _rows;

        Encoding _encoding;

        /// <summary>
        /// Holds the callback and user data of the most recent Load; a new Load replaces them.
        /// </summary>
        EventListener<TaskDelegate<List<List<string>>>> _listener;

        int _skipRowCount;

        bool _disposed;

        /// <summary>
        /// Kept in fields, with -1 meaning no limit, because the path overload uses them later
        /// inside the file-read callback.
        /// </summary>
        int _rowCountToRead = -1;

        #region ===生命周期===

        public CsvReader()
        {
            _rows = new List<List<string>>();
            _encoding = DEFAULT_ENCODING;
        }

        void IDisposable.Dispose()
        {
            Dispose(true);
        }

        #endregion

        #region ===公共行为===

        public Encoding Encoding
        {
            get { return _encoding; }
            set { _encoding = value; }
        }

        public List<List<string>> Rows
        {
            get { return _rows; }
        }

        public ITask<List<List<string>>> Load(string path, int skipRowCount = 0, int rowCount = -1)
        {
            AsyncTask<List<List<string>>> task = new AsyncTask<List<List<string>>>();

            // Adapts the callback form to a task: any non-zero error code becomes a failure with
            // code 1 and the original message.
            this.Load(path, (object sender, ITaskResult<List<List<string>>> result,object userData2)=> {
                if (result.ErrorCode != 0)
                {
                    task.Fail(1, result.Msg);
                }
                else
                {
                    task.Success(result.Result);
                }
                return;
            }, skipRowCount, rowCount);

            return task;

        }



        public void Load(string path, TaskDelegate<List<List<string>>> callback, int skipRowCount = 0, int rowCount = -1, object userData = null)
        {
            _skipRowCount = skipRowCount;

            _rowCountToRead = rowCount;

            _listener = new EventListener<TaskDelegate<List<List<string>>>>(callback, userData);


            FileReader.Read(path, delegate (FileReader sender, bool success, object userData2) {
                if (!success)
                {
                    // A failed file read is reported as code 1 with a null message, and the reader
                    // is not disposed.
                    _listener.Callback(this, TaskResult.Fail<List<List<string>>>(1, null), _listener.UserData);
                    return;
                }
                using (MemoryStream ms = new MemoryStream(sender.Bytes))
                {
                    using (StreamReader sr = new StreamReader(ms, _encoding))
                    {
                        _Load(sr, _skipRowCount, _rowCountToRead);
                    }
                }
            });
        }

        /// <summary>
        /// 使用流来加载
        /// </summary>
        /// <param name="reader"></param>
        public void Load(StreamReader reader, TaskDelegate<List<List<string>>> callback, int skipRowCount = 0, int rowCount = -1, object userData = null)
        {
            _listener = new EventListener<TaskDelegate<List<List<string>>>>(callback,userData);
            // Runs synchronously, so the callback fires before this returns; the given reader is
            // not closed here.
            _Load(reader, skipRowCount, rowCount);
        }

        /// <summary>
        /// 使用byte数组加载
        /// </summary>
        /// <param name="bytes"></param>
        public void Load(byte[] bytes, TaskDelegate<List<List<string>>> callback, int skipRowCount = 0, int rowCount = -1, object userData = null)
        {
            _listener = new EventListener<TaskDelegate<List<List<string>>>>(callback, userData);
            using(MemoryStream ms = new MemoryStream(bytes))
            {
                using(StreamReader sr = new StreamReader(ms, _encoding))
                {
                    _Load(sr, skipRowCount, rowCount);
                }
            }
        }
        #endregion

        #region  ===私有方法===

        void OnFileReadCallback(FileReader source, bool success, object userData)
        {
            if (!success)
            {
                _listener.Callback(this, TaskResult.Fail<List<List<string>>>(1, null), _listener.UserData);
                return;
            }

            using (MemoryStream ms = new MemoryStream(source.Bytes))
            {
                using (StreamReader sr = new StreamReader(ms, _encoding))
                {
                    _Load(sr, _skipRowCount, _rowCountToRead);
                }
            }

        }

        void _Load(StreamReader reader, int skipRowCount = 0, int rowCount = -1)
        {
            _rows.Clear();

            List<string> lineValues = null;

            int i;
            // Skipping counts physical lines, so a quoted cell spanning two lines uses up two of
            // the skipped lines.
            for (i = 0; i < skipRowCount;i++)
            {
                reader.ReadLine();
            }
            int readRowCount = 0;
            while (true)
            {
                lineValues = ReadRow(reader);
                readRowCount++;
                if (lineValues == null)
                {
                    break;
                }
                _rows.Add(lineValues);
                CyvezoDebug.Log("csv读到一行");
                for (int j = 0; j < lineValues.Count; j++)
                {
                    CyvezoDebug.Log("列{0}:{1}", j, lineValues[j]);
                }
                // A positive rowCount caps the result: with 3, the loop stops right after the
                // third row is added. Zero or a negative value reads to the end.
                if (rowCount > 0 && readRowCount >= rowCount)
                {
                    break;
                }
            }

            CyvezoDebug.Log("csv读取结束");

            // The callback gets the same list object that Dispose then unlinks from _rows, so the
            // callback's list stays filled while Rows turns null.
            _listener.Callback(this, TaskResult.Success(_rows), _listener.UserData);

            Dispose(true);

        }


        /// <summary>
        /// Returns one logical row, reading further physical lines while a quoted cell is still
        /// open, or null when the stream has no more lines. A literal backslash followed by n
        /// becomes a newline, and a line break inside quotes is kept as one newline. Traced on
        /// a,"b,""c""",d: the first comma yields a and the quote opens a cell at index 3. The
        /// doubled quotes are stepped over, the closing quote before the comma yields b,"c" after
        /// unescaping, and the tail yields d.
        /// </summary>
        List<string> ReadRow(StreamReader sr)
        {
            List<string> result = new List<string>();
            string line = string.Empty;
            bool inQuote = false;

            int startIndex = 0;

            string lineBuff;
            while ((lineBuff = sr.ReadLine()) != null) {
                if (inQuote) {
                    lineBuff = lineBuff.Replace("\\n", "\n");
                    // Scanning restarts at startIndex on the joined text while the quote is still
                    // open, so the earlier part is rescanned the same way.
                    line += "\n" + lineBuff;
                } else {
                    line = lineBuff;
                    line = line.Replace("\\n", "\n");
                    startIndex = 0;
                }
                int len = line.Length;
                for (int i = startIndex; i < len; i++) {
                    char c = line[i];
                    if (c == ',') {
                        if (!inQuote) {
                            result.Add(line.Substring(startIndex, i - startIndex));
                            startIndex = i + 1;
                            // A comma at the very end of the line adds an empty last cell: a,b,
                            // gives a, b and an empty string.
                            if (startIndex >= len) {
                                result.Add(string.Empty);
                                return result;
                            }
                        }
                    } else if (c == '"') {
                        if (inQuote) {
                            if (i + 1 >= len) {
                                result.Add(line.Substring(startIndex, i - startIndex).Replace("\"\"", "\""));
                                return result;
                            } else if (line[i + 1] != '"') {
                                result.Add(line.Substring(startIndex, i - startIndex).Replace("\"\"", "\""));
                                inQuote = false;
                                if (line[i + 1] == ',') {
                                    // Steps past the comma that follows the closing quote so the
                                    // next cell starts after it.
                                    i++;
                                    startIndex = i + 1;
                                    if (startIndex >= len) {
                                        result.Add(string.Empty);
                                        return result;
                                    }
                                }
                            } else {
                                // A doubled quote inside a quoted cell is an escaped quote; both
                                // characters are skipped here and collapsed to one when the cell
                                // is cut out.
                                i++;
                            }
                        } else {
                            startIndex = i + 1;
                            inQuote = true;
                        }
                    }

                }
                // Text after the last comma becomes the final cell; an empty line adds nothing and
                // so returns a row with no cells, which _Load still keeps.
                if (startIndex < line.Length) {
                    if (inQuote) {
                        // An open quote at line end means the cell continues on the next physical
                        // line.
                        continue;
                    }
                    result.Add(line.Substring(startIndex, line.Length - startIndex));
                }
                return result;
            }
            return null;
        }



        #endregion

        #region ===保护方法===

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                _rows = null;
                _listener = null;
                _encoding = null;
            }

            _disposed = true;

        }

        #endregion
    }

}
