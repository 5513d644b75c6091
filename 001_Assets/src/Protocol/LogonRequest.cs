/*
 * Fields sent to the register-or-login call. deviceName is marked not required, and userAgent and
 * version carry no HttpMember attribute.
 */
using SolroRel.Net.HttpRpc;

namespace Protocol
{
    public sealed class LogonRequest
    {
        [HttpMember]
        public string mobile;

        [HttpMember]
        public string smsCode;

        [HttpMember]
        public string deviceId;

        [HttpMember(Required = false)]
        public string deviceName;

        [HttpMember]
        public string platform;

        public string userAgent;

        public string version;
    }
}
