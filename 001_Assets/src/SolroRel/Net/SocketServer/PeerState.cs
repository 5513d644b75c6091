/*
 * Connection states of the server channel; the numeric values are fixed and not contiguous.
 */
namespace SolroRel.Net.SocketServer
{
    public enum PeerState : int
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 3,
        Disconnecting = 4,
        InitializingApplication = 10
    }
}
