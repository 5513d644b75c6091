/*
 * Socket-server response that carries an operation code, an optional sub-code, a return code and a
 * parameter map keyed by byte; its message type is always MT_RESPONSE.
 */
using System;
using System.Collections.Generic;

namespace SolroRel.Net.SocketServer
{
    public class ResponseMessage : IMessage
    {
        public ResponseMessage(byte code, int? subCode, short returnCode, Dictionary<byte,object> parameters)
        {
            Code=code;
            SubCode = subCode;
            ReturnCode = returnCode;
            // The dictionary is stored by reference, so any later changes the caller makes to it
            // show through Parameters.
            Parameters = parameters;
        }

        public byte Code { get; private set; }
        public int? SubCode { get; private set; }
        public int? CallbackID { get; private set; }
        public short ReturnCode { get; private set; }
        public MessageType Type { get { return MessageType.MT_RESPONSE; } }
        public Dictionary<byte, object> Parameters { get; private set; }
    }
}
