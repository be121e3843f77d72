/*
 * A websocket requester for web module traffic. It packs requests and unpacks pushed events with
 * simple protobuf packers, and hands each received event to OnReceiveResponse.
 */
using System;
using org.ElvoMex.Game;
using org.ElvoMex.Internal;
using org.ElvoMex.Internal.Tools;
using org.ElvoMex.Internal.Transports;
using SolreTec.Internal.Proto.GalleNo;
using UniRx;
using Google.Protobuf;
using SolreTec.Internal.Proto.StellarPilot;

namespace SolreTec.WebInternal
{
    public class WebTcpClient : ClientRequester<PWebModuleRequest, PWebModuleEvent>
    {
        public Action<PWebModuleEvent> OnReceiveResponse { get; set; }
        
        private Func<PWebModuleRequest> _pingRequestFunc;

        public WebTcpClient(Func<PWebModuleRequest> pingRequestFunc = null) : base(new SimplePacker<PWebModuleRequest>(), new SimpleUnPacker<PWebModuleEvent>(), new WebsocketTransport())
        {
            _pingRequestFunc = pingRequestFunc;
            OnReceive = UnpackResponse;
        }

        /// <summary>
        /// Trx must be GUID text, as HttpWebClient.Prepare writes it. It is sent as the GUID's 16
        /// raw bytes, and Guid.Parse throws on any other format.
        /// </summary>
        protected override ByteString GetTrx(PWebModuleRequest request)
        {
            return ByteString.CopyFrom(Guid.Parse(request.Trx).ToByteArray());
        }

        /// <summary>
        /// Pushed events report no transaction id to the base class.
        /// </summary>
        protected override ByteString GetTrx(PWebModuleEvent response)
        {
            return null;
        }

        protected override void SetExpiredStatus(PWebModuleEvent response)
        {
        }

        /// <summary>
        /// Null when no factory was passed, as in WebGameClientModule, which constructs the client
        /// without one.
        /// </summary>
        protected override PWebModuleRequest PingRequest => _pingRequestFunc?.Invoke();
        
        public IObservable<PWebModuleEvent> Send(PWebModuleRequest request)
        {
            return ObservableSend(request);
        }
        
        
        private void UnpackResponse(PWebModuleEvent response)
        {
            OnReceiveResponse?.Invoke(response);
        }
    }
}
