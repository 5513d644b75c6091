/*
 * Stores a list of records of type T as one JSON file and reloads it. Save serialises the whole
 * list with Newtonsoft.Json, creating the target directory if needed. Load reads the file
 * asynchronously through AssetLoader.LoadFile, decodes the bytes to text and parses them back into
 * the list, reporting the outcome to a DbfLoadCallback. Subclasses pick the file through the
 * protected constructors and may supply JSON settings by overriding GetJsonSettings.
 */
using System.Collections.Generic;
using Common.Assets;
using System.IO;
using Cyvezo.Common;
using System;
using Newtonsoft.Json;

namespace Common.DB
{
    public class Dbf<T>
    {
        public const string FILE_EXTENSION = "bytes";
        private string m_name;                              // 文件名名称
        private List<T> m_list;
        private string m_filePath;        // 完整文件路径

        /// <summary>
        /// Every constructor chains here, so Records is never null.
        /// </summary>
        private Dbf()
        {
            m_list = new List<T>();
        }
        protected Dbf(string nameWithExtension, string path)
            : this()
        {
            m_name = nameWithExtension;
            // Directory and name are joined, e.g. path "Data" and name "items.bytes" give
            // "Data/items.bytes" with the platform separator.
            m_filePath = Path.Combine(path, m_name);
        }
        protected Dbf(string filePath)
            : this()
        {
            m_filePath = filePath;
            // The name is taken from the last path segment, so SaveInDirectory can write the same
            // file name elsewhere.
            m_name = Path.GetFileName(filePath);
        }

        public string FilePath
        {
            get { return m_filePath; }
        }

        //设置序列化Json的属性
        protected virtual Newtonsoft.Json.JsonSerializerSettings GetJsonSettings()
        {
            // Null means Newtonsoft.Json's default settings, used for both saving and loading.
            return null;
        }


        public void Clear()
        {
            // Clears only the in-memory records; the file stays as it is until Save.
            m_list.Clear();
        }
        /// <summary>
        /// 保存DBF
        /// </summary>
        public bool Save()
        {
            return Save(m_filePath);
        }
        // 会自动取设置的文件名(把完整路径文件名改为只有名字)，写到dir目录下
        public bool SaveInDirectory(string dir)
        {
            // GetDirectoryName drops the last segment, so the argument must point inside the
            // target folder or end with a separator: "Out/Tables/" gives "Out/Tables", but
            // "Out/Tables" gives "Out".
            dir = Path.GetDirectoryName(dir);//去掉最后一级目录
            string path = Path.Combine(dir, m_name);
            return Save(path);
        }
        /// <summary>
        /// 保存DBF
        /// </summary>
        /// <param name="path">完整路径</param>
        public bool Save(string path)
        {
            try
            {
                // Formatting.None writes the whole list as one compact JSON array.
                string jsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(m_list, Formatting.None, GetJsonSettings());

                string dir = System.IO.Path.GetDirectoryName(path);
                if (!Directory.Exists(dir))
                {
                    CyvezoDebug.Log(string.Format("不存在目录{0},尝试创建一下", dir));
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllText(path, jsonStr);
                CyvezoDebug.Log("dbf保存路径 = {0}", path);
            }
            catch (Exception e)
            {
                // Any error while serialising, creating the directory or writing is logged and
                // turned into a false return instead of being thrown.
                CyvezoDebug.LogWarning(string.Format("保存dbf时错误：" +
                    "path={0},exception={1}", path, e.ToString()));
                return false;
            }

            return true;
        }
        /// <summary>
        /// 读取Dbf
        /// </summary>
        public void Load(DbfLoadCallback callback)
        {
            // The callback travels as user data and is recovered in LoadCallback, so the result
            // arrives after the file read finishes.
            AssetLoader.Instance.LoadFile(m_filePath, LoadCallback, callback);
        }

        public List<T> Records { get { return m_list; } }


        private void LoadCallback(string path, bool success, byte[] bytes, object callbackData)
        {
            DbfLoadCallback callback = callbackData as DbfLoadCallback;


            if (!success)
            {
                CyvezoDebug.LogWarning("DBF {0} 加载失败： path={1}", m_name, m_filePath);
                if (callback != null)
                {
                    callback(false, "读取失败");
                }
                return;
            }

            string content = string.Empty;
            // StreamReader decodes as UTF-8 by default and honours a byte-order mark if present.
            using (var stream = new MemoryStream(bytes))
            {
                using (var sr = new StreamReader(stream))
                {
                    content = sr.ReadToEnd();
                }
            }

            // Empty text or invalid JSON is reported with the same failure message as a failed
            // read.
            if (!Read(content))
            {
                if (callback != null)
                {
                    callback(false, "读取失败");
                }
                return;
            }

            if (callback != null)
            {
                callback(true, null);
            }
        }

        /// <summary>
        /// 从文本中解析
        /// </summary>
        private bool Read(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                CyvezoDebug.LogWarning("DBF {0} 读取的文件内容为空", m_name);
                return false;
            }
            List<T> list = null;
            try
            {
                // Parsing goes into a separate list so a failure leaves the current records
                // untouched.
                list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<T>>(content, GetJsonSettings());
            }
            catch (Exception e)
            {
                CyvezoDebug.LogWarning("DBF {0} 解析Json时错误：path={1}, content = {2} ,exception={3}", 
                    m_name, m_filePath, content, e.ToString());
                return false;
            }
            //打印信息： 请勿删除
            if (list != null)
            {
                m_list.Clear();
                m_list.AddRange(list);
                CyvezoDebug.Log("DBF {0} 读取成功，共{1}行, path={2}", m_name, m_list.Count, m_filePath);
            }
            // Also reached when the content parses to null, in which case the previous records are
            // kept yet the load still reports success.
            return true;
        }

    }
}
