/*
 * Binds the online config update URL to code ONLINECONFIG_UPDATE, sent as a GET.
 */
using SolroRel.Net.HttpRpc;

namespace Protocol.OnlineConfig
{
    public class UpdateMethod : MethodDescriptor
    {
        public UpdateMethod()
            : base(Methods.OnlineConfig_Update, Methods.ONLINECONFIG_UPDATE, Method.GET)
        {
        }
    }
}
