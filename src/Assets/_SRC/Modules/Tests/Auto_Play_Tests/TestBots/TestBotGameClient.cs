/*
 * TCP game client for one test bot. Its host and port come from TestCfg.Settings, with a 5 s send
 * timeout and a 2 s ping loop. The token is kept as a hex string and is also stored in the model
 * as "Token". UpdateThis advances the underlying client by Unity's frame delta.
 */
using Google.Protobuf;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Internal;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.TcpClient;
using UnityEngine;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.TestBots
{
    public class TestBotGameClient : GameTcpClient, ITestBotGameClient
    {
        public int AccountId { get; }
        public string TokenHex { get; }
        public PClient ClientId { get; }
        public ulong DeviceId { get; }

        public TestBotGameClient(int accId, ByteString token, FastLogger logger, DynamicModel model)
            : base(new TcpConfig { Host = TestCfg.Settings.TcpHost, Port = TestCfg.Settings.TcpPort, SendTimeoutMs = 5000, PingTimeLoopMs = 2000 }, token)
        {
            AccountId = accId;
            TokenHex = KeyGenUtils.ToKeyString(token);
            model.Set("Token", token);
        }

        public void UpdateThis()
        {
            Update(Time.deltaTime);
        }
    }
}
