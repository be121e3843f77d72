/*
 * Checks the network layer in pieces. MiddlewareConverter and its web converter map between
 * protobuf messages and MwRequest or MwResponse. ClientRequester matches replies by transaction id
 * over a fake transport. Real round trips run through a started GameServer.Server for the TCP
 * client and for the web module. The live tests wait with Pump, which calls the given update until
 * its condition holds and fails the test if the limit of 10 passed to SceneTest.Frames runs out.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;
using Google.Protobuf;
using org.ElvoMex.Game;
using org.ElvoMex.Internal;
using org.ElvoMex.Internal.Tools;
using org.ElvoMex.Internal.Transports;
using SolreTec.Common.GameComponents.GameEvent;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Common.Internal.TcpClient;
using SolreTec.Internal.Proto.GalleNo;
using SolreTec.WebInternal;
using static org.ElvoMex.Core.Settings;
using Xunit;
using ZalmeNo.Internal.Proto.Stellar;

namespace Tests
{
    public class NetTests
    {
        private static void Pump(Action<float> update, Func<bool> done) => Assert.True(SceneTest.Frames(update, done, 10));

        [Fact]
        public void MiddlewareConverterMapsRequestAndResponse()
        {
            // Request fields and the token must pass through unchanged.
            var converter = new MiddlewareConverter();
            var token = ByteString.CopyFromUtf8("tok");
            var request = converter.ToRequest(new MwRequest
            {
                Module = PModule.PGamesPiggy,
                PlayersCount = new PPlayersCount { PlayerCount = 2 },
                Referrer = 7,
                Connection = new PConnection { Type = PRequestType.Subscribe, Modules = { PModule.PGamesUnknownOrAll } }
            }, token);
            Assert.Equal(PModule.PGamesPiggy, request.Module);
            Assert.Equal(2u, request.PlayersCount.PlayerCount);
            Assert.Equal(7, request.Referrer);
            Assert.Equal(token, request.Token);
            Assert.Equal(PRequestType.Subscribe, request.Connection.Type);

            // An Error status keeps its description, and a CashOut event keeps its negative amount
            // and its token.
            var response = converter.ToResponse(new PResponse
            {
                Status = PStatus.Error,
                StatusDescription = "record not found",
                Device = new PDevice { Otp = new PMobileOTP { ExpiresAt = 9 } },
                Balances = { new PBalance { Value = 150, Referrer = 7 } },
                Events = { new PEvent { Type = PEventType.CashOut, Amount = -5, AdditionalId = 7, Token = token } }
            });
            Assert.Equal(MwResponseGameStatus.Error, response.Status);
            Assert.Equal("record not found", response.StatusDescription);
            Assert.Equal(9, response.Device.Otp.ExpiresAt);
            Assert.Equal(150, response.Balances[0].Value);
            Assert.Equal(EGameEventType.CashOut, response.Events[0].Type);
            Assert.Equal(-5, response.Events[0].Amount);
            Assert.Equal(token, response.Events[0].Token);
        }

        [Fact]
        public void MwWebConverterMapsRequestResponseAndEvent()
        {
            // Player count 3 given to the web converter becomes place count 3.
            var converter = new MiddlewareConverter().MwWebConverter;
            var request = converter.ToRequest(new MwRequest { PlayersCount = new PPlayersCount { PlayerCount = 3 } });
            Assert.Equal(3u, request.PlaceCount);

            // Code 200 counts as Ok, and the balance's credits and currency fill the first
            // balance.
            var ok = converter.ToResponse(new PWebModuleResponse { Code = 200, Balance = new PWebBalance { Credits = 42, Currency = "FUN", Place = 1 } }, request);
            Assert.Equal(MwResponseGameStatus.Ok, ok.Status);
            Assert.Equal(42, ok.Balances[0].Value);
            Assert.Equal("FUN", ok.Balances[0].Currency);

            // 401 maps to Error, with the error text as the description.
            var failed = converter.ToResponse(new PWebModuleResponse { Code = 401, Error = "token required" }, request);
            Assert.Equal(MwResponseGameStatus.Error, failed.Status);
            Assert.Equal("token required", failed.StatusDescription);

            // A billing event becomes a BalanceChanged event with its amount and place.
            var ev = converter.EventToResponse(new PWebModuleEvent { Place = 2, BillingEvent = new PBillingWebEvent { Amount = 300 } });
            Assert.Equal(EGameEventType.BalanceChanged, ev.Events[0].Type);
            Assert.Equal(300, ev.Events[0].Amount);
            Assert.Equal(2, ev.Events[0].Place);
        }

        /// <summary>
        /// Sent records every request decoded back into a PRequest. Receive keeps the callback from
        /// Connect so the test can push raw bytes as if they came from the server.
        /// </summary>
        private class FakeTransport : ITransport
        {
            public readonly List<PRequest> Sent = new List<PRequest>();
            public Action<byte[]> Receive;
            public bool IsConnected => true;

            public void Connect(TcpConfig config, Action<byte[]> onReceive)
            {
                Receive = onReceive;
            }

            public void Send(byte[] data)
            {
                Sent.Add(PRequest.Parser.ParseFrom(data));
            }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Supplies what the generic requester needs: how to read the transaction id, how to mark a
        /// timed-out response and what a ping looks like.
        /// </summary>
        private class Requester : ClientRequester<PRequest, PResponse>
        {
            public Requester(ITransport transport) : base(new SimplePacker<PRequest>(), new SimpleUnPacker<PResponse>(), transport)
            {
            }

            protected override ByteString GetTrx(PRequest request) => request.Trx;
            /// <summary>
            /// An empty Trx gives null, so a response without one is not matched to any request.
            /// </summary>
            protected override ByteString GetTrx(PResponse response) => response.Trx.IsEmpty ? null : response.Trx;
            protected override void SetExpiredStatus(PResponse response) => response.Status = PStatus.Expired;
            protected override PRequest PingRequest => new PRequest { Trx = ByteString.CopyFromUtf8("ping"), Ping = new PPing { Time = 1 } };
            /// <summary>
            /// Exposes the protected send to the test.
            /// </summary>
            public IObservable<PResponse> Send(PRequest request) => ObservableSend(request);
        }

        [Fact]
        public void ClientRequesterMatchesByTrxTimesOutAndPings()
        {
            var transport = new FakeTransport();
            var requester = new Requester(transport);
            var unsolicited = new List<PResponse>();
            requester.OnReceive = unsolicited.Add;
            // Requests expire after 200 ms and pings loop every 100 ms.
            requester.Init(new TcpConfig { SendTimeoutMs = 200, PingTimeLoopMs = 100 }, null);

            PResponse first = null, second = null, late = null;
            requester.Send(new PRequest { Trx = ByteString.CopyFromUtf8("a") }).Subscribe(r => first = r);
            requester.Send(new PRequest { Trx = ByteString.CopyFromUtf8("b") }).Subscribe(r => second = r);
            requester.Send(new PRequest { Trx = ByteString.CopyFromUtf8("c") }).Subscribe(r => late = r);

            // Replies arrive out of order, b before a, plus one with no Trx.
            transport.Receive(new PResponse { Trx = ByteString.CopyFromUtf8("b"), StatusDescription = "B" }.ToByteArray());
            transport.Receive(new PResponse { Trx = ByteString.CopyFromUtf8("a"), StatusDescription = "A" }.ToByteArray());
            transport.Receive(new PResponse { StatusDescription = "event" }.ToByteArray());
            requester.Update(0.01f);

            // Each reply reached its own request by Trx, the one without a Trx went to OnReceive,
            // and c is still waiting.
            Assert.Equal("A", first.StatusDescription);
            Assert.Equal("B", second.StatusDescription);
            Assert.Equal("event", Assert.Single(unsolicited).StatusDescription);
            Assert.Null(late);

            // Sleeping past the 200 ms timeout and then updating must give c an Expired response.
            Thread.Sleep(250);
            requester.Update(0.1f);
            Assert.Equal(PStatus.Expired, late.Status);
            // The latest send is the ping request, with time 1.
            Assert.Equal(1ul, transport.Sent[^1].Ping.Time);
        }

        private class Handler : IGameClientHandler
        {
            /// <summary>
            /// Written under a lock on the list itself.
            /// </summary>
            public readonly List<MwResponse> Pushed = new List<MwResponse>();
            public MiddlewareConverter Converter { get; } = new MiddlewareConverter();

            public void ResponseHandle(MwResponse response)
            {
                lock (Pushed)
                {
                    Pushed.Add(response);
                }
            }
        }

        [Fact]
        public void TcpMainClientRequestsAndReceivesPushedEvent()
        {
            using var server = new GameServer.Server();
            server.Start();
            // Deposits are keyed by this token's key string.
            var token = ByteString.CopyFrom(1, 2, 3, 4);
            var handler = new Handler();
            using var client = new GameTcpClient(new TcpConfig { Host = server.Host, Port = server.TcpPort, SendTimeoutMs = 5000 }, token)
            {
                ClientHandler = handler
            };
            // True before any request goes out.
            Assert.True(client.IsFirstRequestAfterConnect);

            MwResponse response = null;
            client.Request(new MwRequest
            {
                Referrer = 1001,
                Connection = new PConnection { Type = PRequestType.Subscribe, Modules = { PModule.PGamesUnknownOrAll } }
            }).Subscribe(r => response = r);
            // Updates until the reply comes. Then the client is connected and the flag is cleared.
            Pump(client.Update, () => response != null);
            Assert.True(client.Connected);
            Assert.False(client.IsFirstRequestAfterConnect);
            // A new token's wallet starts at 0.
            Assert.Equal(0, response.Balances[0].Value);

            // A deposit on the server is pushed to the handler with no request, and both the
            // change and the new balance are 700.
            server.Deposit(KeyGenUtils.ToKeyString(token), 700);
            Pump(client.Update, () => handler.Pushed.Count > 0);
            var ev = handler.Pushed[0].Events[0];
            Assert.Equal(EGameEventType.BalanceChanged, ev.Type);
            Assert.Equal(700, ev.Amount);
            Assert.Equal(700, handler.Pushed[0].Balances[0].Value);
        }
    
        [Fact]
        public void WebModuleGetsWalletBalanceAndDepositEvent()
        {
            using var server = new GameServer.Server();
            server.Start();
            // Global settings are set before the module is created.
            GlobalModel.Set("BillingName", "demobill");
            GlobalModel.Set("GameModule", "wallet");
            GlobalModel.Set("GameSlug", "rocket");
            GlobalModel.Set("IsDebugMode", false);
            const string token = "0a0b0c";
            // Funded before the first request, so the reply must show 250.
            server.Deposit(token, 250);
            var events = new List<PWebModuleEvent>();
            var module = new WebGameClientModule(token, events.Add, server.BaseUrl);
            try
            {
                var request = new PWebModuleRequest { Place = 1 };
                // Blocks up to 10 s for the first answer; Timeout makes Wait throw if none comes.
                var answer = module.Request(request).Timeout(TimeSpan.FromSeconds(10)).Wait();
                var response = new MiddlewareConverter().MwWebConverter.ToResponse(answer, request);
                Assert.Equal(MwResponseGameStatus.Ok, response.Status);
                Assert.Equal(250, response.Balances[0].Value);

                // Waits until the server has a subscriber for this token, so the next deposit's
                // event is not sent before anyone listens.
                Pump(module.Update, () => server.SubscriberCount(token) > 0);
                server.Deposit(token, 100);
                Pump(module.Update, () => events.Count > 0);
                var ev = new MiddlewareConverter().MwWebConverter.EventToResponse(events[0]).Events[0];
                Assert.Equal(EGameEventType.BalanceChanged, ev.Type);
                // The event carries the deposited 100, not the 350 total.
                Assert.Equal(100, ev.Amount);
            }
            finally
            {
                // Disposed even when an assertion fails.
                module.Dispose();
            }
        }
    }
}
