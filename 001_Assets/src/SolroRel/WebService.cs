using Cyvezo.Common;

namespace SolroRel
{
    /// <summary>
    /// Web服务的基类，提供带服务名的日志
    /// </summary>
    public abstract class WebService
    {
        private string m_name;

        protected WebService(string name)
        {
            m_name = name;
        }

        protected void LogError(string message)
        {
            CyvezoDebug.LogError("WebService[{0}] {1}", m_name, message);
        }
    }
}
