/*
 * Activation request. The token comes from TokenRequest, and qcodeValue is sent under the field
 * name "code".
 */
using SolroRel.Net.HttpRpc;

namespace Protocol
{
    public sealed class ActiveProductRequest : TokenRequest
    {
        [HttpMember("code")]
        public string qcodeValue;

        [HttpMember("productCode")]
        public string productCode;

        [HttpMember]
        public string deviceId;

        [HttpMember]
        public string platform;
    }
}
