/*
 * HTTP verbs an RPC can use: POST is zero and GET is one.
 */
namespace SolroRel.Net.HttpRpc
{
    public enum Method : int
    {
        POST,
        GET
    }
}
