/*
 * Wraps the main requester for the mobile lobby. Request adds a subscription block when needed,
 * sends the request, moves the reply to the main thread and passes each reply to every registered
 * module before handing it on. Here the only module is a single MobileLobbyClientModule sharing
 * the model. RequestReconnect goes through the same path, while RequestPin calls the requester
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.RocketGameMobile._SRC.MobileLobby.Internal;
using ZalmeNo.Internal.Client;
using ZalmeNo.Internal.Proto;
using ZalmeNo.Internal.Proto.Stellar;
using UniRx;
using Logger = ZalmeNo.Internal.Client.Logger;

namespace SolreTec.RocketGameMobile
{
    public class MobileLobbyGameClient : IGameClientHandler
    {
        private readonly List<AGameClientModule> _modules;

        private DynamicModel _model;
        public IGameClientMainRequester Client { get; set; }
        public MiddlewareConverter Converter { get; }

        public MobileLobbyGameClient(DynamicModel model, IGameClientMainRequester client)
        {
            Client = client;
            Converter = new MiddlewareConverter();

            _model = model;
            _modules = new List<AGameClientModule>()
            {
                new MobileLobbyClientModule(model)
            };
        }

        public IObservable<MwResponse> Request(MwRequest request = null, bool addConnection = true,
            bool forceSubscribe = true)
        {
            if (request == null)
            {
                request = new MwRequest();
            }

            PModule[] subscribeModules = addConnection ? new[] { PModule.PGamesUnknownOrAll } : null;

            // Subscription is added only when addConnection is set and one of three conditions
            // holds: this is the first request after connecting, forceSubscribe is true (its
            // default), or the NeedGameSubscribe model flag is set; the flag is then cleared.
            if (subscribeModules != null &&
                (Client.IsFirstRequestAfterConnect || forceSubscribe ||
                 _model.GetBool("NeedGameSubscribe")))
            {
                // ??= keeps any Connection the caller already set.
                request.Connection ??= new PConnection { Type = PRequestType.Subscribe, Modules = { subscribeModules } };

                _model.Set("NeedGameSubscribe", false);
                Log.Warn("Subscribe to events");
            }

            // Select runs inside the observable, so modules see a reply only once someone
            // subscribes, and they see it once per subscription.
            return Client.Request(request)
                .ObserveOnMainThread()
                .Select((res) =>
                {
                    ResponseHandle(res);
                    return res;
                });
        }

        public void ResponseHandle(MwResponse clientResponse)
        {
            _modules.ForEach((m) => { m.OnResponseHandler(clientResponse); });
        }

        public IObservable<MwResponse> RequestReconnect()
        {
            return Request(new MwRequest
            {
                MobileOtp = new PMobileOTP()
            });
        }

        public IObservable<MwResponse> RequestPin()
        {
            // This bypasses Request, so no subscription block is added and modules never see this
            // reply.
            return Client.Request(new MwRequest(){Module = PModule.PGamesUnknownOrAll});
        }

        public string LogResponse(MwResponse res)
        {
            return "";
        }
    }
}
