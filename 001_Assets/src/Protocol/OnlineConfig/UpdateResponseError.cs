using SolroRel.Net.HttpRpc.Serialization;
using Newtonsoft.Json.Linq;
using Cyvezo.Common.Constants;

namespace Protocol.OnlineConfig
{
    public enum UpdateResponseError : int
    {
        OK = 0,
    }

}
