/*
 * Holds two remote configuration entries as a singleton: a ReviewLock bound to the iOSReviewLock
 * key and a VersionHint bound to the version key, both created in the private constructor. Update
 * refreshes both through their base class and logs the current review state. Callers reach them
 * through the static ReviewLock and VersionHint properties.
 */
#region

using SolroRel.Net.HttpRpc;
using Assets.Scripts.Sys;
using Newtonsoft.Json;
using Cyvezo.Common;
using Singleton = Cyvezo.Common.Singleton<Assets.Scripts.Logicals.OnlineConfig.OnlineConfigs>;

#endregion

namespace Assets.Scripts.Logicals.OnlineConfig
{
    /// <summary>
    ///     所有参数目前支持的数据类型：
    ///     1、boolean;
    ///     2、number;
    ///     3、string;
    ///     列表:
    ///     参数1: iOS审核锁 iOSReviewLock
    ///     参数2: 版本提示 version
    /// </summary>
    public class OnlineConfigs : Singleton
    {
        private const string PARAMKEY_REVIEWLOCK = "iOSReviewLock";
        private const string PARAMKEY_VERSION = "version";

        private ReviewLock m_reviewLock;
        private VersionHint m_versionHint;

        private OnlineConfigModule _module;

        private OnlineConfigs()
        {
            m_reviewLock = new ReviewLock(PARAMKEY_REVIEWLOCK);
            m_versionHint = new VersionHint(PARAMKEY_VERSION);
        }

        protected override void OnInit(object param)
        {
            base.OnInit(param);

            _module = Singleton<OnlineConfigModule>.Instance;
        }

        public void Update()
        {
            m_reviewLock.Update();
            m_versionHint.Update();

            Log("是否在审核状态=" + m_reviewLock.InReview());
        }

        /// <summary>
        /// These static accessors resolve the singleton instance on each call, so callers need no
        /// held reference.
        /// </summary>
        public static ReviewLock ReviewLock { get { return Singleton.Instance.m_reviewLock; } }

        public static VersionHint VersionHint { get { return Singleton.Instance.m_versionHint; } }
    }
}
