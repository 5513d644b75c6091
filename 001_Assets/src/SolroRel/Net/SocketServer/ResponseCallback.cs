/*
 * Receives the ResponseMessage for an IServerProxy.RpcCall that was given this callback.
 */
namespace SolroRel.Net.SocketServer
{
    public delegate void ResponseCallback(ResponseMessage response);
}
