/*
 * Contracts between game logic and the server link: a main requester sends middleware requests and
 * exposes a handler for responses, the handler owns the converter between middleware and wire
 * messages, and client modules receive each response.
 */
using System;
using Google.Protobuf;
using SolreTec.Common.Internal.Middleware;

namespace SolreTec.Common.Internal.Client
{
    public interface IGameClientMainRequester
    {
        bool Connected { get; }
        bool IsFirstRequestAfterConnect { get; set; }
        IGameClientHandler ClientHandler { get; set; }
        void Reconnect();
        /// <summary>
        /// trx lets a caller supply a transaction id; GameTcpClient makes a new one when it is
        /// null.
        /// </summary>
        IObservable<MwResponse> Request(MwRequest request, ByteString trx = null);
    }

    public interface IGameClientHandler
    {
        MiddlewareConverter Converter { get; }
        void ResponseHandle(MwResponse response);
    }

    public abstract class AGameClientModule
    {
        public abstract void OnResponseHandler(MwResponse response);
    }
}
