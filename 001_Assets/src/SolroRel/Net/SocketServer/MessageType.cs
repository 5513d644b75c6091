/*
 * Separates server messages that are events from those that are responses.
 */
namespace SolroRel.Net.SocketServer
{
    public enum MessageType : int
    {
        MT_EVENT,
        MT_RESPONSE
    }
}
