/*
 * Main requester over TCP: it wraps a Stellar request/response requester, converts middleware
 * requests to wire messages through the client handler's converter, stamps each with a transaction
 * id, token and client version, and turns non-Ok replies into errors on the returned stream.
 * Replies that arrive through OnReceive are converted and passed to the client handler. Reconnect
 * replaces the underlying requester and marks the next request as the first after connecting, and
 * Update passes frame time on to the requester.
 */
using System;
using System.Reactive.Linq;
using Google.Protobuf;
using log4net;
using org.ElvoMex.Game;
using org.ElvoMex.Internal;
using org.ElvoMex.Internal.Tools;
using org.ElvoMex.Internal.Transports;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.Common.Internal.TcpClient
{
    public class GameTcpClient : IGameClientMainRequester, IDisposable
    {
        /// <summary>
        /// Binds the generic requester to Stellar messages: transaction ids come from the Trx
        /// field, an empty reply Trx counts as none, and expired requests become an Expired reply.
        /// </summary>
        private class StellarRequester : ClientRequester<PRequest, PResponse>
        {
            private readonly ByteString _token;

            public StellarRequester(ByteString token) : base(new SimplePacker<PRequest>(), new SimpleUnPacker<PResponse>(), new TcpTransport())
            {
                _token = token;
            }

            protected override ByteString GetTrx(PRequest request)
            {
                return request.Trx;
            }

            protected override ByteString GetTrx(PResponse response)
            {
                return response.Trx.IsEmpty ? null : response.Trx;
            }

            protected override void SetExpiredStatus(PResponse response)
            {
                response.Status = PStatus.Expired;
                response.StatusDescription = "request expired";
            }

            /// <summary>
            /// Ping request with the token and the current UTC Unix-millisecond time; a fresh
            /// transaction id is made each time it is read.
            /// </summary>
            protected override PRequest PingRequest => new PRequest
            {
                Trx = NewTrx(),
                Token = _token,
                Ping = new PPing { Time = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }
            };

            public IObservable<PResponse> Send(PRequest request)
            {
                return ObservableSend(request);
            }
        }

        private readonly ILog _log = LogManager.GetLogger("Internal");
        private readonly TcpConfig _config;
        private readonly ByteString _token;
        private StellarRequester _requester;

        public bool Connected => _requester.IsConnected();
        public bool IsFirstRequestAfterConnect { get; set; }
        public IGameClientHandler ClientHandler { get; set; }
        public string ClientVersion { get; set; } = "";

        public GameTcpClient(TcpConfig config, ByteString token)
        {
            _config = config;
            _token = token;
            // The constructor connects at once; ClientHandler must be set before the first
            // Request, because Request reads its converter.
            Reconnect();
        }

        public void Reconnect()
        {
            // The old requester is disposed before a new one is created and set up with the same
            // config and token.
            _requester?.Dispose();
            _requester = new StellarRequester(_token) { OnReceive = OnReceive };
            _requester.Init(_config, _log);
            IsFirstRequestAfterConnect = true;
        }

        public IObservable<MwResponse> Request(MwRequest request, ByteString trx = null)
        {
            var serverRequest = ClientHandler.Converter.ToRequest(request, _token);
            // A caller-supplied trx is kept; otherwise a new GUID-based id is made.
            serverRequest.Trx = trx ?? NewTrx();
            serverRequest.ClientVersion = ClientVersion;
            // Cleared as soon as any request is built, before it is sent or answered.
            IsFirstRequestAfterConnect = false;

            return _requester.Send(serverRequest)
                .Select(res =>
                {
                    var response = ClientHandler.Converter.ToResponse(res);
                    // Any status other than Ok becomes a GameTcpException with that status and
                    // description, so callers see failures only through onError.
                    if (response.Status != MwResponseGameStatus.Ok)
                    {
                        throw new GameTcpException<MwResponseGameStatus>(response.Status, response.StatusDescription);
                    }

                    return response;
                });
        }

        public void Update(float deltaTime)
        {
            _requester.Update(deltaTime);
        }

        private void OnReceive(PResponse response)
        {
            // Ignored when no handler is set.
            ClientHandler?.ResponseHandle(ClientHandler.Converter.ToResponse(response));
        }

        private static ByteString NewTrx()
        {
            // The 16 bytes of a new GUID serve as the transaction id.
            return ByteString.CopyFrom(Guid.NewGuid().ToByteArray());
        }

        public void Dispose()
        {
            _requester.Dispose();
        }
    }
}
