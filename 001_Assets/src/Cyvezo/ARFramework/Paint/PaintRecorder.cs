/*
 * Stores painting results per trackable name. Each RecordData (texture file name, scale, matrix)
 * lives in a JSON-backed Dbf, and each painted image is a JPG file in the given directory. Init
 * loads the Dbf asynchronously and indexes its records by trackable name in m_dic. GetTexture
 * serves textures from the m_texDic cache, or reads the file and caches the decoded Texture2D.
 * Save writes the image, drops any cached texture, registers new records and saves the Dbf. UnInit
 * clears all of this and destroys the cached textures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.DB;
using Newtonsoft.Json;
using Cyvezo.Common;
using Cyvezo.Common.Files;
using Cyvezo.Common.Utils;
using UnityEngine;

namespace Cyvezo.ARFramework.Paint
{
    public class PaintRecorder : IPaintRecorder
    {
        /// <summary>
        /// 内部使用的DBF
        /// </summary>
        public class RecordDbf : Dbf<RecordData>
        {
            public RecordDbf(string name, string path) : base(name, path)
            {

            }
            protected override JsonSerializerSettings GetJsonSettings()
            {
                JsonSerializerSettings set = new JsonSerializerSettings();
                // Properties that loop back to an object already being serialized are skipped
                // instead of throwing.
                set.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                // [Serializable] types (RecordData, Vector2, Matrix4x4) go by their fields, as Unity
                // serializes them: their computed properties (normalized, inverse...) never end.
                set.ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver { IgnoreSerializableAttribute = false };
                return set;
            }
        }


        RecordDbf m_dbf;
        Dictionary<string, RecordData> m_dic;
        /// <summary>
        /// Decoded textures by trackable name; this class owns them and destroys them in UnInit.
        /// </summary>
        Dictionary<string, Texture2D> m_texDic;
        string _dbfName;
        string _dir;

        public PaintRecorder(string dbfName, string dir)
        {
            _dbfName = dbfName;
            _dir = dir;
            // The Dbf is only created here; its records are read later, in Init.
            m_dbf = new RecordDbf(_dbfName, _dir);
            m_dic = new Dictionary<string, RecordData>();
            m_texDic = new Dictionary<string, Texture2D>();
        }

        public void Init()
        {
            // Loading is asynchronous; records reach m_dic only in DbfLoadCallback.
            m_dbf.Load(DbfLoadCallback);
        }
        public void UnInit()
        {
            m_dbf.Clear(); m_dbf = null;
            m_dic.Clear(); m_dic = null;
            foreach (var item in m_texDic)
            {
                // Textures are Unity objects, so they are destroyed explicitly instead of being
                // left to garbage collection.
                if (item.Value != null) GameObject.Destroy(item.Value);
            }
            m_texDic.Clear(); m_texDic = null;
        }

        
        public bool HasRecord(string trackableName)
        {
            return (m_dic.ContainsKey(trackableName));
        }
        public RecordData GetRecord(string trackableName)
        {
            RecordData result = null;
            m_dic.TryGetValue(trackableName, out result);
            return result;
        }
        public bool GetTexture(string trackableName, TextureRequestCallback callback)
        {
            Texture2D tex = null;
            // A cached texture is handed to the callback synchronously, before GetTexture returns.
            if (m_texDic.TryGetValue(trackableName, out tex))
            {
                //内存中已加载
                callback(tex);
                return true;
            }
            else
            {
                //尝试从文件加载
                RecordData record = GetRecord(trackableName);
                // Without a record there is no file to read, so false is returned and the callback
                // is never invoked.
                if (record == null) return false;
                //存储路径
                string texAbsolutePath = GetTexAbsolutePath(record.texturePath);
                // The listener carries the trackable name and the caller's callback through the
                // asynchronous read to TextureLoadCallback.
                TextureLoadedListener cal = new TextureLoadedListener();
                cal.trackableName = trackableName;
                cal.Callback = callback;
                FileUtils.Read(texAbsolutePath, this.TextureLoadCallback, cal);
                return true;
            }
        }

        public bool Save(string trackableName, Texture2D texture, Vector2 scale, Matrix4x4 mvpMatrix)
        {
            RecordData record = GetRecord(trackableName);
            bool isEdit = false;
            if (record == null)
            {
                record = new RecordData();
                record.trackableName = trackableName;
                // A new record gets a fresh GUID file name with a .jpg extension, relative to the
                // recorder directory. Edits keep that name, so saving again overwrites the same
                // file.
                record.texturePath = string.Format("{0}.jpg", System.Guid.NewGuid().ToString());
            }
            else
            {
                isEdit = true;
            }
            // The record object is the one held in m_dic, so an existing record is updated in
            // memory here even if the file write below fails.
            record.mvpMatrix = mvpMatrix;
            record.scale = scale;

            //保存texture
            byte[] data = texture.EncodeToJPG();
            string texAbsolutePath = GetTexAbsolutePath(record.texturePath);

            string dir = Path.GetDirectoryName(texAbsolutePath);
            
            try
            {
                // The directory is created on demand, so the first save also works on a fresh
                // install.
                if(!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllBytes(texAbsolutePath, data);
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("涂色记录 - 图片写入错误：trackableName = {0}, target path = {1}, ex = {2}", trackableName, texAbsolutePath, ex.ToString());
                return false;
            }

            // A cached texture holds the old painting; dropping it makes the next request read the
            // new file.
            m_texDic.Remove(trackableName);

            // Only new records are added; an edited record is already in both the Dbf list and
            // m_dic.
            if (!isEdit)
            {
                m_dbf.Records.Add(record);
                m_dic.Add(trackableName, record);
            }

            // The result of the Dbf save becomes the result of Save.
            return m_dbf.Save();
        }

        string GetTexAbsolutePath(string texPath)
        {
            // Joins the recorder directory with the relative file name; for example, directory
            // 'paint' and 'a.jpg' give 'paint/a.jpg', using the platform's separator.
            return Path.Combine(_dir, texPath);
        }



        void DbfLoadCallback(bool success, string err)
        {
            // On a failed load m_dic stays as it was, and nothing is logged here.
            if (!success) return;
            foreach (RecordData item in m_dbf.Records)
            {
                // With duplicate trackable names the first record wins; later ones are logged and
                // left out of m_dic.
                if (m_dic.ContainsKey(item.trackableName))
                {
                    //错误：trackablename不唯一
                    Debug.LogErrorFormat("读取涂色记录dbf错误:存在重复的trackableName key {0}", item.trackableName);
                }
                else
                {
                    m_dic.Add(item.trackableName, item);
                    Debug.LogFormat("读取涂色记录:增加记录 - trackableName = {0} ,texPath = {1}", item.trackableName, item.texturePath);
                }
            }

            Debug.LogFormat("读取涂色记录dbf完成");
        }

        void TextureLoadCallback(FileReadResult result)
        {
            TextureLoadedListener callback = result.UserData as TextureLoadedListener;
            // A failed read passes null to the caller's callback.
            if (!result.Success)
            {
                callback.Fire(null);
                return;
            }
            Texture2D tex = null;
            // If two requests for one name both read the file, the later read finds the texture
            // cached by the earlier one and reuses it, so no duplicate key is added.
            if (m_texDic.TryGetValue(callback.trackableName, out tex))
            {
                //如果已经加入，直接返回
                callback.Fire(tex);
                return;
            }

            // LoadImage resizes the texture to the decoded image, so the initial 2x2 size doesn't
            // limit the result.
            tex = new Texture2D(2, 2, TextureFormat.RGB24, false);
            tex.wrapMode = TextureWrapMode.Repeat;
            tex.filterMode = FilterMode.Bilinear;
            tex.LoadImage(result.ReadAllFromStream());

            // The new texture is stored in m_texDic, so later requests reuse it and UnInit
            // destroys it.
            m_texDic.Add(callback.trackableName, tex);
            callback.Fire(tex);
        }

        /// <summary>
        /// 用于读取纹理后回调
        /// </summary>
        class TextureLoadedListener : EventListener<TextureRequestCallback>
        {
            public string trackableName;

            public void Fire(Texture2D tex)
            {
                m_callback(tex);
            }
        }
    }
}
