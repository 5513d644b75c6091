/*
 * Server message model: byte code, optional sub-code and callback ID (null when absent), message
 * type, and byte-keyed parameters.
 */
using System;
using System.Collections.Generic;

namespace SolroRel.Net.SocketServer
{
    // Game Server的消息抽象模型
    public interface IMessage
    {
        byte Code { get; }
        int? SubCode { get; }
        int? CallbackID { get; }
        MessageType Type { get; }
        Dictionary<byte, object> Parameters { get; }
    }
}
