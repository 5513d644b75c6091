/*
 * Writes rows of strings as CSV text to a file or stream through a StreamWriter the instance owns.
 * Write builds the whole text in memory, writes it in one call and flushes, so each call's output
 * is complete on return. Dispose closes the writer, after which Write can no longer be used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;

namespace SolroRel.Files
{
    public class CsvWriter:IDisposable
    {
        public const string DEFAULT_EXTENSION = ".csv";

        private static Encoding DEFAULT_ENCODING = Encoding.UTF8;

        bool _disposed;

        StreamWriter _stream;

        #region ===生命周期===

        public CsvWriter(string path) : this(path, DEFAULT_ENCODING)
        {
        }

        public CsvWriter(string path, Encoding encoding) : this(path, false, encoding)
        {
        }

        /// <summary>
        /// With append false, an existing file is overwritten.
        /// </summary>
        public CsvWriter(string path, bool append, Encoding encoding)
        {
            _stream = new StreamWriter(path, append, encoding);
        }

        public CsvWriter(Stream stream) : this(stream, DEFAULT_ENCODING)
        {
        }

        public CsvWriter(Stream stream, Encoding encoding)
        {
            // Disposing this writer also closes the passed stream, since a StreamWriter closes the
            // stream it wraps.
            _stream = new StreamWriter(stream, encoding);
        }

        void IDisposable.Dispose()
        {
            Dispose(true);
        }

        #endregion

        #region ===公共行为===

        public Encoding Encoding
        {
            get { return _stream.Encoding; }
        }

        public void Write(List<List<string>> rowList)
        {
            StringBuilder stream = new StringBuilder();

            for (int i = 0; i < rowList.Count; i++)
            {
                var row = rowList[i];
                for (int j = 0; j < row.Count; j++)
                {
                    var cell = row[j];
                    cell = cell.Replace("\"", "\"\"");
                    // Quotes are doubled first, then any cell with a comma, quote, carriage return
                    // or line feed is wrapped in quotes: say "hi" becomes "say ""hi""", while abc
                    // stays unquoted. Every cell must be non-null for Replace to work.
                    if (cell.Contains(',') || cell.Contains('"') || cell.Contains('\r') || cell.Contains('\n'))
                    {
                        cell = String.Format("\"{0}\"", cell);
                    }
                    stream.Append(cell);
                    if (j < row.Count - 1)
                    {
                        stream.Append(",");
                    }
                }
                // Each row ends with the platform newline from AppendLine, and no comma follows
                // the last cell.
                stream.AppendLine();
            }
            _stream.Write(stream.ToString());
            _stream.Flush();

        }

        #endregion

        #region ===保护方法===

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if(_stream != null)
            {
                _stream.Dispose();
                _stream = null;
            }

            _disposed = true;

        }

        #endregion
    }
}
