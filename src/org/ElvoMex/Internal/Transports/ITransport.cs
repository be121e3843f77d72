/*
 * A contract for a connection that carries whole binary messages: connect once with a receive
 * callback, then send.
 */
using System;

namespace org.ElvoMex.Internal.Transports
{
    public interface ITransport : IDisposable
    {
        bool IsConnected { get; }
        void Connect(TcpConfig config, Action<byte[]> onReceive);
        void Send(byte[] data);
    }
}
