/*
 * Loads the whole contents of a local file or a web address into memory and reports the outcome
 * through a callback that receives the reader, a success flag and the caller's data. Read picks
 * the route with FileUtils.IsUrl. Web addresses are fetched by a coroutine started on
 * MainThread.Instance, so the callback runs on a later frame. Disk paths are read at once, so the
 * callback fires before Read returns. The static Read helpers wrap the callback so the reader is
 * disposed right after it runs, which means Bytes is only usable inside the callback.
 */
using System.Collections;
using Cyvezo.Common.Utils;
using UnityEngine;

namespace Cyvezo.Common.Files
{
    public class FileReader
    {
        /// <summary>
        /// Bytes on source holds data only when success is true; userData is the object given at
        /// creation and may be null.
        /// </summary>
        public delegate void ReadResultCallback(FileReader source, bool success, object userData);

        public static void Read(string path, ReadResultCallback callback)
        {
            Read(path, callback, null);
        }

        public static void Read(string path, ReadResultCallback callback, object userData)
        {
            // The wrapper runs Dispose after the caller's callback, so Bytes is null afterwards
            // and a caller that needs the data must keep the array inside its callback; a null
            // callback is allowed and the reader is still disposed.
            ReadResultCallback cb = (reader, success, _userData) =>
            {
                if (callback != null)
                {
                    callback(reader, success, _userData);
                }
                reader.Dispose();
            };
            FileReader reader2 = new FileReader(path, cb, userData);
            reader2.Read();
        }

        public FileReader(string path, ReadResultCallback callback) : this(path, callback, null)
        {
        }

        public FileReader(string path, ReadResultCallback callback, object userData)
        {
            m_path = path;
            m_callback = callback;
            m_userData = userData;
        }

        private string m_path;
        private ReadResultCallback m_callback;

        /// <summary>
        /// Stays null until a load succeeds.
        /// </summary>
        private byte[] m_bytes = null;
        private object m_userData;

        public byte[] Bytes
        {
            get { return m_bytes; }
        }

        public string Path
        {
            get { return m_path; }
        }

        /// <summary>
        /// Drops every reference so the loaded array can be collected once the callback is done;
        /// after this Bytes and Path return null.
        /// </summary>
        public void Dispose()
        {
            m_bytes = null;
            m_callback = null;
            m_path = null;
            m_userData = null;
        }

        public void Read()
        {
            if (FileUtils.IsUrl(m_path))
            {
                MainThread.Instance.StartCoroutine(Load_WWW(m_path));
            }
            else
            {
                Load_File(m_path);
            }
        }

        IEnumerator Load_WWW(string path)
        {
            WWW www = new WWW(path);
            // Yielding the WWW object suspends the coroutine until the download finishes or fails.
            yield return www;
            // A non-empty error string means failure, and m_bytes stays null in that case.
            if (!string.IsNullOrEmpty(www.error))
            {
                CyvezoDebug.LogError("FileReader.Load_WWW()失败，path= {0}, error= {1}", path, www.error);
                if (m_callback != null)
                {
                    m_callback(this, false, m_userData);
                }
            }
            else
            {
                m_bytes = www.bytes;
                if (m_callback != null)
                {
                    m_callback(this, true, m_userData);
                }
            }
            www.Dispose();
            yield break;
        }

        void Load_File(string path)
        {
            // A missing file is reported as a failure instead of throwing.
            if (!System.IO.File.Exists(path))
            {
                CyvezoDebug.LogWarning("FileReader.Load_File()失败:文件不存在，path= {0}", path);
                if (m_callback != null)
                {
                    m_callback(this, false, m_userData);
                }
                return;
            }
            // Read errors are logged and reported as failure rather than thrown to the caller.
            try
            {
                m_bytes = System.IO.File.ReadAllBytes(path);
            }
            catch (System.Exception ex)
            {
                CyvezoDebug.LogWarning("FileReader.Load_File()失败:ReadAllBytes时异常，path= {0}, ex= {1}", path, ex.ToString());
                if (m_callback != null)
                {
                    m_callback(this, false, m_userData);
                }
                return;
            }
            // This call sits outside the try block, so an exception thrown by the callback reaches
            // the caller of Read instead of being reported as a failed read.
            if (m_callback != null)
            {
                m_callback(this, true, m_userData);
            }
        }
    }
}
