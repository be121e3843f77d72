using System;
using Google.Protobuf;
using org.ElvoMex.Core.Model;
using SolreTec.TestBots;

namespace SolreTec.RocketGameWL
{
    public class TestBotMainRocketWeb : TestBotMainRocket
    {
        protected override TestBotDevice CreateDevice(ByteString token, int index, int accountId, FastLogger logger, Func<int, DynamicModel, ITestBotGameClient, FastLogger, TestBotPlayer> playerFactory)
        {
            return new TestBotDeviceRocketWeb(token, index, accountId, logger, playerFactory);
        }
    }
}
