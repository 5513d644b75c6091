using SolroRel.Net.HttpRpc;

namespace SolroRel.Updater.Protocol
{
    /// <summary>
    /// 版本检查请求(app: data为空; 产品: data为产品编码)
    /// </summary>
    public class GetServerVersionRequest
    {
        public enum Platform
        {
            Android,
            iOS,
            WinStandalone
        }

        [HttpMember(Required = false)]
        public string data;

        [HttpMember]
        public string clientVersion;

        [HttpMember]
        public int resVersion;

        [HttpMember]
        public Platform platform;
    }
}
