/*
 * Base of the app's network API classes (Assets.Scripts.Sys.Net.NetApi and its AuthenticationAPI /
 * UserAPI): a name and a Logger for the API's log lines, and the Init/UnInit pair that NetManager
 * calls. Lines go to the given Logger.
 */
using Cyvezo.Common;

namespace Common.Net
{
    public abstract class NetAPI
    {
        private readonly string m_name;
        private Logger m_logger;
        private bool m_inited;

        protected NetAPI(string name, Logger logger)
        {
            m_name = name;
            m_logger = logger;
        }

        public virtual void Init()
        {
            if (m_inited)
            {
                LogWarning("Init() - 已经初始化过");
            }
            m_inited = true;
        }

        public virtual void UnInit()
        {
            m_inited = false;
        }

        protected void LogDebug(string format, params object[] args)
        {
            m_logger.PrintDebug(GetContent(format, args));
        }

        protected void LogInfo(string format, params object[] args)
        {
            m_logger.PrintInfo(GetContent(format, args));
        }

        protected void LogWarning(string format, params object[] args)
        {
            m_logger.PrintWarning(GetContent(format, args));
        }

        protected void LogError(string format, params object[] args)
        {
            m_logger.PrintError(GetContent(format, args));
        }

        private string GetContent(string format, object[] args)
        {
            // The text is formatted here, so braces in an already built message (no args) stay as
            // they are.
            return string.Format("API[{0}] {1}", m_name, GeneralUtils.SafeFormat(format, args));
        }
    }
}
