/*
 * Connection settings for a game client. InsertLengthToPacket, 4 by default, is the byte count of
 * the big-endian length prefix that TcpTransport puts before each packet.
 */
namespace org.ElvoMex.Internal
{
    public class TcpConfig
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string WebSocketPath { get; set; }
        public string WebSocketDebugUrl { get; set; }
        public int PingTimeLoopMs { get; set; }
        public int SendTimeoutMs { get; set; }
        public int InsertLengthToPacket { get; set; } = 4;
        public bool DebugMode { get; set; }
    }
}
