/*
 * Result callbacks with a success flag and error text; the generic one adds a class-typed result.
 */
namespace SolroRel.Net.HttpRpc
{
    public delegate void RpcResultDelegate(bool success, string errorMsg);

    public delegate void RpcResultDelegate<T>(bool success, string errorMsg, T result) where T : class;
}
