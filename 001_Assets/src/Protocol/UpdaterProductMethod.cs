using SolroRel.Net.HttpRpc;

namespace Protocol
{
    /// <summary>
    /// 产品的版本检查(BTUpdater, GetServerVersionRequest, data=产品编码)
    /// </summary>
    public class UpdaterProductMethod : MethodDescriptor
    {
        public UpdaterProductMethod()
            : base(Methods.Updater_Prodcut, (short)MethodId.Updater_Product, Method.POST)
        {
        }
    }
}
