/*
 * Keeps the AR setting data as JSON in an IStorage under the ARSettings key. Initialize stores the
 * SDK and the storage, then loads the data. Loading parses the stored string; when the key is
 * missing, empty or can't be parsed, it falls back to a fresh ARSettingData and writes that back
 * at once. Save writes only while the changed flag is set, and Reset is what raises it. Initialize
 * must run before Save, since both loading and saving go through the stored storage.
 */
using Cyvezo.ARFramework.Domain;
using Cyvezo.Common.Storages;
using Cyvezo.Common;
using System;
using Newtonsoft.Json;

namespace Cyvezo.ARFramework
{
    public class ARSettings
    {
        private bool mChanged = false;
        private IStorage mStorage = null;
        private ARSettingData mData = null;
        private ARSdk mSdk = null;

        internal ARSettings() { }

        public void Initialize(ARSdk sdk, IStorage storage)
        {
            this.mSdk = sdk;
             
            this.mStorage = storage;
            load();
        }

        public void Uninitialize()
        {
            this.mSdk = null;
            this.mStorage = null;
        }

        public void Save()
        {
            // Without a pending change nothing is written, so repeated calls cause no storage
            // writes.
            if (!mChanged)
                return;

            string data = serialize();
            // serialize returns an empty string when JsonConvert throws, so a failed serialization
            // removes the stored entry instead of writing an empty value.
            if (string.IsNullOrEmpty(data))
                mStorage.RemoveItem(ARConstants.ARSETTING_STORAGE_KEY);
            else
                mStorage.SetItem(ARConstants.ARSETTING_STORAGE_KEY, data);
            mStorage.Save();
            // The flag is cleared only after the storage has been saved.
            mChanged = false;
        }

        public void Reset()
        {
            mChanged = true;
        }

        private void load()
        {
            string data = string.Empty;
            if (mStorage.TryGetStrItem(ARConstants.ARSETTING_STORAGE_KEY, out data))
            {
                if (!string.IsNullOrEmpty(data))
                {
                    // 反序列化失败的话,继续下面的操作
                    try
                    {
                        this.mData = JsonConvert.DeserializeObject<ARSettingData>(data);
                        // A successful parse returns here and skips the default fallback below.
                        return;
                    }
                    catch (Exception ex)
                    {
                        CyvezoDebug.LogError("反序列化ARSetting失败:" + ex.ToString());
                    }
                }
            }

            // 没有数据，使用默认设置
            this.mData = new ARSettingData();
            // Reset marks the data as changed so that the Save below actually writes the defaults.
            Reset();
            Save();
            CyvezoDebug.Log("使用默认ArSetting配置");
        }

        private string serialize()
        {
            string dataStr = string.Empty;
            try
            {
                dataStr = JsonConvert.SerializeObject(mData);
            }
            catch (Exception ex)
            {
                CyvezoDebug.LogError("序列化ARSetting失败:" + ex.ToString());
            }

            return dataStr;
        }

        private void deSerialize(string data)
        {
            try
            {
                this.mData = JsonConvert.DeserializeObject<ARSettingData>(data);
            }
            catch (Exception ex)
            {
                CyvezoDebug.LogError("反序列化ARSetting失败:" + ex.ToString());
            }
        }
    }
}
