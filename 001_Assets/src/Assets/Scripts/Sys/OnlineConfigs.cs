/*
 * Holds the single set of online configuration readers and exposes them statically. The
 * constructor registers itself as the one instance, throwing on a second construction, and creates
 * the review lock and version hint with their configuration keys. Init then initializes both. The
 * static properties read through that instance, so the constructor must have run before they are
 * used.
 */
using SolroRel;
using Assets.Scripts.Sys.OnlineConfig;
using System;

namespace Assets.Scripts.Sys
{
    public class OnlineConfigs
    {

        const string PARAMKEY_REVIEWLOCK = "iOSReviewLock";

        const string PARAMKEY_VERSION = "version";

        static OnlineConfigs s_instance;

        ReviewLock m_reviewLock;

        VersionHint m_versionHint;

        public OnlineConfigs()
        {
            if (s_instance != null)
            {
                throw new Exception("OnlineConfigs不可以实例化两次");
            }
            s_instance = this;
            m_reviewLock = new ReviewLock(PARAMKEY_REVIEWLOCK);
            m_versionHint = new VersionHint(PARAMKEY_VERSION);
        }

        public void Init()
        {
            m_reviewLock.Init();
            m_versionHint.Init();
        }

        public static ReviewLock ReviewLock
        {
            get
            {
                return s_instance.m_reviewLock;

            }
        }

        public static VersionHint VersionHint
        {
            get
            {
                return s_instance.m_versionHint;
            }
        }
    }
}
