using System;
using System.Collections.Generic;

namespace SolroRel.Net.SocketServer
{
    /// <summary>
    /// 访问服务器的接口
    /// </summary>
    public interface IServerProxy
    {
        /// <summary>
        /// 服务通道状态
        /// </summary>
        PeerState PeerState { get; }

        /// <summary>
        /// 连接到指定IP服务器
        /// </summary>
        /// <returns><c>true</c> if this instance connect to ip; otherwise, <c>false</c>.</returns>
        bool ConnectTo(string ip, string name);

        /// <summary>
        /// 远程方法调用
        /// </summary>
        /// <returns><c>true</c>, if the call was sent, <c>false</c> otherwise.</returns>
        bool RpcCall(byte methodCode, Dictionary<byte, object> customOpParameters, ResponseCallback action);
        bool RpcCall(byte methodCode, Dictionary<byte, object> customOpParameters, bool sendReliable);
        bool RpcCall(byte methodCode, Dictionary<byte, object> customOpParameters, bool sendReliable, byte channel);

        /// <summary>
        /// 向服务器广播事件
        /// </summary>
        /// <returns><c>true</c>, if event was raised, <c>false</c> otherwise.</returns>
        /// <param name="eventCode">Event code.</param>
        /// <param name="customEventContent">Custom event content.</param>
        /// <param name="sendReliable">如果<c>sendReliable</c>为<c>true</c>
        /// 则消息可靠送达；否则，消息送达不可靠</param>
        bool RaiseEvent(byte eventCode, Dictionary<byte, object> customEventContent, bool sendReliable);

        /// <summary>
        /// Sends an operation request to join a named Realm on the server.
        /// </summary>
        /// <returns>True if operation could be queued for sending.</returns>
        /// <param name="gameName">Name of the realm.</param>
        bool OperationJoin(String gameName);

        /// <summary>
        /// Sends an operation request to leave the current Realm.
        /// </summary>
        bool OperationLeave();

        /// <summary>
        /// 查询realm里其它user的属性
        /// </summary>
        /// <returns><c>true</c>, if properties of actor was sent, <c>false</c> otherwise.</returns>
        /// <param name="actorNrList">Actor nr list.</param>
        bool GetPropertiesOfActor(int[] actorNrList, byte[] properties, byte channelId);

        void Loop();
    }
}
