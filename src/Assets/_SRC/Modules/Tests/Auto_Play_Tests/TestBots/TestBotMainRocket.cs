/*
 * Plugs rocket-specific players and devices into the generic test bot runner by overriding its two
 * factory methods. CreatePlayer builds a TestBotPlayerRocket for the given place. CreateDevice
 * passes the token, index, account, logger and player factory through to TestBotDeviceRocket
 * unchanged.
 */
using System;
using org.ElvoMex.Core.Model;
using Google.Protobuf;
using UnityEngine;

namespace SolreTec.TestBots
{
    public class TestBotMainRocket : TestBotMain
    {
        protected override TestBotPlayer CreatePlayer(int place, DynamicModel model, ITestBotGameClient gameClient, FastLogger logger)
        {
            return new TestBotPlayerRocket(place, model, gameClient, logger);
        }
        
        protected override TestBotDevice CreateDevice(ByteString token, int index, int accountId, FastLogger logger, Func<int, DynamicModel, ITestBotGameClient, FastLogger, TestBotPlayer> playerFactory)
        {
            return new TestBotDeviceRocket(token, index, accountId, logger, playerFactory);
        }
    }
}
