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

        protected bool TryGet(out string val)
        {
            return Singleton<OnlineConfigModule>.Instance.TryGet(m_configKey, out val);
        }

        protected Logger Logger
        {
            get { return OnlineConfigModule.Logger; }
        }
    }
}
