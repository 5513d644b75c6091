/*
 * Decides whether the running client build should be treated as under store review, using a JSON
 * value from the online configuration with a time-based fallback. The constructor fills in
 * defaults at once, so InReview works even if Init never runs. Init reads the configuration only
 * in the editor or on an iOS player; elsewhere, or when the key is absent or the JSON fails to
 * parse, the defaults stand. InReview is true only on those platforms, only with the review flag
 * set, and only when the configured version equals the current client version.
 */
using Assets.Scripts.Defines;
using Cyvezo.Common;
using System;
using UnityEngine;
using Newtonsoft.Json;

namespace Assets.Scripts.Sys.OnlineConfig
{
    public class ReviewLock : OnlineConfigAbstract
    {
        private const bool DEFAULT_VAL = false;

        Data m_data;

        public ReviewLock(string configKey) : base(configKey)
        {
            DefaultValue();
        }

        public void Init()
        {
            if (!Application.isEditor && Application.platform != RuntimePlatform.IPhonePlayer)
            {
                Logger.PrintDebug("ReviewLock.Init() : 不在iOS环境下，Init()直接跳过");
                return;
            }
            string json = string.Empty;
            if (!TryGet(out json))
            {
                DefaultValue();
                return;
            }
            try
            {
                m_data = JsonConvert.DeserializeObject<Data>(json);
            }catch(Exception ex)
            {
                Logger.PrintError("ReviewLock.Init() : Json转换失败:ex={0}", ex.ToString());
                DefaultValue();
            }
        }

        private void DefaultValue()
        {
            if(m_data == null)
            {
                m_data = new Data();
            }

            // Days counts whole days, so 4 days 23 hours after PUBLISH_TIME still gives 4 and
            // keeps the review default on; from 5 days on, the default turns review off.
            bool expire = (DateTime.Now.ToUniversalTime() - SystemVars.PUBLISH_TIME).Days >= 5;
            if(expire)
            {
                m_data.appVerison = -1;
                m_data.inReview = false;
            }else
            {
                m_data.appVerison = Singleton<ApplicationBase>.Instance.ClientVersion;
                m_data.inReview = true;
            }
        }

        /// <summary>
        /// 版本是否处于审核状态
        /// </summary>
        /// <returns></returns>
        public bool InReview()
        {

            if (!Application.isEditor && Application.platform != RuntimePlatform.IPhonePlayer)
            {
                return false;
            }
            if(!m_data.inReview)
            {
                return false;
            }
            int oriVersion = Singleton<ApplicationBase>.Instance.ClientVersion;
            int cfgVersion = m_data.appVerison;
            return oriVersion == cfgVersion;
        }

        [Serializable]
        public class Data
        {
            public bool inReview;
            public int appVerison;
        }

    }

}
