/*
 * A test-bot game client that reaches the server through a web module instead of a socket.
 * Requests are converted by the handler's converter, and responses and pushed events are converted
 * back the same way. The constructor makes a random session id, stores the token in the bot's
 * model and in hex, writes billing and single-player settings to the global model, and creates the
 * module with the host from the test settings. ClientHandler must be assigned before Request runs
 * or an event arrives, since both read its converter. Reconnect, reset and ping members do
 * nothing, and Connected is always true.
 */
using System;
using Google.Protobuf;
using log4net;
using org.ElvoMex.Core.Model;
using static org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.GameStats;
using SolreTec.Internal.Proto.GalleNo;
using SolreTec.WebInternal;
using ZalmeNo.Internal.Proto.Stellar;
using UniRx;
using UnityEngine;

namespace SolreTec.TestBots {
    public class TestBotWebGameClient : ITestBotGameClient, IGameClientMainRequester {
        private string _urlDebug => TestCfg.Settings.Host;
        private bool _isMultiBalances = false;
        private string _testBilling = "demobill";
        private IWebGameClient _client;
        private string _session;
        private FastLogger _logger;
        private DynamicModel _model;
        private ILog _log = LogManager.GetLogger("Internal");

        public ByteString Token { get; private set; }
        public string TokenHex { get; private set; }
        public PClient ClientId { get; private set; }
        public ulong DeviceId { get; private set; }

        public bool Connected => true;
        public int AccountId { get; }
        public bool IsFirstRequestAfterConnect { get; set; }
        public void ResetConnect() {
        }

        public void FullReset() {
        }

        public IGameClientHandler ClientHandler { get; set; }

        public void UpdatePings(bool loadBestData = false, bool force = false) {
        }

        public TestBotWebGameClient(int accId, ByteString token, FastLogger logger, DynamicModel model) {
            _model = model;
            _logger = logger;
            _session = System.Guid.NewGuid().ToString();
            AccountId = accId;
            Token = token;
            TokenHex = KeyGenUtils.ToKeyString(Token);
            model.Set("Token", Token);
            // These go to GlobalModel, so every bot instance writes the same shared values.
            GlobalModel.Set("BillingName", _testBilling);
            GlobalModel.Set("SinglePlayerMode", !_isMultiBalances);
            _client = new WebGameClientModule(TokenHex, OnReceiveCallback, _urlDebug, _session);
        }

        public void Reconnect() {
        }

        public void UpdateThis() {
            _client.Update(Time.deltaTime);
        }

        public IObservable<MwResponse> Request(MwRequest request, ByteString trx = null) {
            var serverRequest = ClientHandler.Converter.MwWebConverter.ToRequest(request);
            
            // Matches the constructor's setting: with multi-balances off, SinglePlayerMode is true
            // and IsMultiPlace is false.
            serverRequest.IsMultiPlace = _isMultiBalances;
            
            return _client.Request(serverRequest)
                .ObserveOnMainThread()
                .Select(res => {
                    // Any status other than 200 becomes an exception carrying the code and error
                    // text, which reaches subscribers as an error instead of a response.
                    if (res.Code != 200) {
                        throw new GameTcpException<int>((int)res.Code, res.Error);
                    }
                    return ClientHandler.Converter.MwWebConverter.ToResponse(res, serverRequest);
                });
        }

        private void OnReceiveCallback(PWebModuleEvent moduleEvent) {
            ClientHandler.ResponseHandle(ClientHandler.Converter.MwWebConverter.EventToResponse(moduleEvent));
        }

        public TcpStats TcpStats { get; }
        public GameStats.GameStats Stats { get; set; }

        public void Dispose() {
            _log.Debug("Destroy TestBotGameClient");
            _client.Dispose();
            // Clears the global main-client reference as part of disposal.
            GlobalModelFields.MainGameClient = null;
        }
    }
}
