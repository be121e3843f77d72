/*
 * Game client used by a test bot: the main request interface plus account, token in hex, client
 * and device ids, and a method that advances it.
 */
using System;
using SolreTec.Common.Internal.Client;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.TestBots
{
    public interface ITestBotGameClient : IGameClientMainRequester, IDisposable
    {
        int AccountId { get; }
        string TokenHex { get; }
        PClient ClientId { get; }
        ulong DeviceId { get; }
        void UpdateThis();
    }
}
