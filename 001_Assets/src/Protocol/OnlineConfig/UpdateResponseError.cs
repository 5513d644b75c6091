/*
 * Result codes for the online config update response; the service treats only OK, zero, as
 * success.
 */
using Newtonsoft.Json.Linq;

namespace Protocol.OnlineConfig
{
    public enum UpdateResponseError : int
    {
        OK = 0,
    }

}
