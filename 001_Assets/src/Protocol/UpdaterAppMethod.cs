using SolroRel.Net.HttpRpc;

namespace Protocol
{
    /// <summary>
    /// App的版本检查(BTUpdater, GetServerVersionRequest)
    /// </summary>
    public class UpdaterAppMethod : MethodDescriptor
    {
        public UpdaterAppMethod()
            : base(Methods.Updater_App, (short)MethodId.Updater_App, Method.POST)
        {
        }
    }
}
