/*
 * Base for config objects that each read a single key from the OnlineConfigModule singleton.
 * Update pulls that key's current value and, when one exists, passes it to the overridable
 * OnDataUpdated.
 */
using Cyvezo.Common;

namespace Assets.Scripts.Sys.OnlineConfig
{
    public class OnlineConfigAbstract
    {
        protected string m_configKey;

        public OnlineConfigAbstract(string configKey)
        {
            m_configKey=configKey;
        }

        /// <summary>
        /// Returns false until the module's first successful update.
        /// </summary>
        protected bool TryGet(out string val)
        {
            return Singleton<OnlineConfigModule>.Instance.TryGet(m_configKey, out val);
        }

        /// <summary>
        /// Hands the fetched value of the key, if any, to OnDataUpdated.
        /// </summary>
        public void Update()
        {
            string val;
            if (TryGet(out val))
                OnDataUpdated(val);
        }

        protected virtual void OnDataUpdated(string newData)
        {
        }

        protected Logger Logger
        {
            get { return OnlineConfigModule.Logger; }
        }
    }
}
