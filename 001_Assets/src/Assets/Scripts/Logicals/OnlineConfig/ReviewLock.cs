/*
 * Decides whether the app should behave as if it is under store review. The value comes from a
 * remote string of comma-separated key:value pairs, parsed only in the editor or on iOS. When that
 * value is missing or invalid, it falls back to a default based on SystemVars.PUBLISH_TIME.
 */
#region

using System;
using Assets.Scripts.Defines;
using Assets.Scripts.Sys.OnlineConfig;
using Cyvezo.Common;

#endregion

namespace Assets.Scripts.Logicals.OnlineConfig
{
    public class ReviewLock : OnlineConfigAbstract
    {
        private const bool DEFAULT_VAL = false;
        private Data m_data;

        public ReviewLock(string configKey) : base(configKey)
        {
            DefaultValue();
        }

        protected override void OnDataUpdated(string newData)
        {
            // On other platforms the update is ignored and the current values stay in place.
            if (!UnityEngine.Application.isEditor && UnityEngine.Application.platform != UnityEngine.RuntimePlatform.IPhonePlayer)
            {
                Logger.PrintDebug("ReviewLock.OnDataUpdated() : 不在iOS环境下，Init()直接跳过");
                return;
            }

            // The expected form is like "inReview:true,appVerison:42"; unknown keys are skipped
            // and missing keys keep their previous values. A pair without exactly one colon, or a
            // value that fails bool.Parse or int.Parse, throws; the defaults are then restored,
            // discarding any pairs already applied.
            string[] parts = newData.Split(',');
            try
            {
                for (int index = 0; index < parts.Length; index++)
                {
                    string str = parts[index];
                    string[] kv = str.Split(':');
                    if (kv.Length != 2)
                        throw new Exception("以:分割的内容，必须含有2部分");

                    if (kv[0] == "inReview")
                    {
                        m_data.inReview = bool.Parse(kv[1]);
                    }
                    else if (kv[0] == "appVerison")
                    {
                        m_data.appVerison = int.Parse(kv[1]);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.PrintError("ReviewLock.OnDataUpdated() : 数据转换失败:ex={0}", ex.ToString());
                DefaultValue();
            }
        }

        private void DefaultValue()
        {
            if (m_data == null)
                m_data = new Data();
            // Within five whole days of PUBLISH_TIME (UTC), the default is in review for the
            // current client version; from day five on it is not in review and the version is -1.
            // For example, 4 days 23 hours gives Days of 4, so review mode stays on.
            if ((DateTime.Now.ToUniversalTime() - SystemVars.PUBLISH_TIME).Days >= 5)
            {
                m_data.appVerison = -1;
                m_data.inReview = false;
            }
            else
            {
                m_data.appVerison = ApplicationBase.Instance.ClientVersion;
                m_data.inReview = true;
            }
        }

        public bool InReview()
        {
            if (!UnityEngine.Application.isEditor && UnityEngine.Application.platform != UnityEngine.RuntimePlatform.IPhonePlayer)
                return false;

            if (!m_data.inReview)
                return false;

            int verionInt = ApplicationBase.Instance.ClientVersion;

            // InReview is true only when the flag is set and the stored version equals the running
            // client version.
            return verionInt == m_data.appVerison;
        }

        public class Data
        {
            public bool inReview;
            public int appVerison;
        }
    }
}
