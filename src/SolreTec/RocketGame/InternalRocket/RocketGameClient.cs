/*
 * Sends rocket actions through the main requester and folds rocket responses into a DynamicModel.
 * Request wraps an action, place, bet and AutoTakeKf into a subscribe request for this client's
 * module. ResponseHandle first passes every response to each GameClientRocketModule. For rocket
 * responses it then publishes maintenance flags to the global model, and jackpots and a merged
 * State to the local model. The last state and bet list are kept between responses so that partial
 * updates can be merged into them.
 */
using System;
using System.Collections.Generic;
using RocketGame.Game;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.RocketGame.InternalRocket
{
    public class RocketGameClient : IGameClientHandler
    {
        private readonly DynamicModel _model;
        private readonly IGameClientMainRequester _client;
        private readonly PModule _module;
        private readonly List<GameClientRocketModule> _modules;
        private MwRocketState _state = new MwRocketState();
        private List<MwBet> _bets = new List<MwBet>();

        public MiddlewareConverter Converter { get; }

        public RocketGameClient(DynamicModel model, IGameClientMainRequester client, MiddlewareConverterRocket converter,
            PModule module, List<GameClientRocketModule> modules = null)
        {
            _model = model;
            _client = client;
            Converter = converter;
            _module = module;
            // With no modules given, a single GameClientRocketModule over the same model is used,
            // so the list is never null.
            _modules = modules ?? new List<GameClientRocketModule> { new GameClientRocketModule(model) };
        }

        public IObservable<MwResponse> Request(PRocketAction action, int place = 0, long bet = 0, long autoTakeKf = 0)
        {
            return _client.Request(new MwRocketRequest
            {
                Module = _module,
                Referrer = GlobalModelFields.ReferrerId,
                Connection = new PConnection { Type = PRequestType.Subscribe, Modules = { _module } },
                Action = action,
                Place = place,
                Bet = bet,
                AutoTakeKf = autoTakeKf
            });
        }

        public void ResponseHandle(MwResponse response)
        {
            _modules.ForEach(module => module.OnResponseHandler(response));
            if (response is not MwRocketResponse rocket)
            {
                return;
            }

            // BlockDevice and MobileClientDisable are read with .Value here, so they must arrive
            // together with Maintenance. The translated messages are stored alongside them.
            if (rocket.Maintenance.HasValue)
            {
                Settings.GlobalModel.Set("Maintenance", rocket.Maintenance.Value);
                Settings.GlobalModel.Set("BlockDevice", rocket.BlockDevice.Value);
                Settings.GlobalModel.Set("MobileClientDisable", rocket.MobileClientDisable.Value);
                Settings.GlobalModel.Set("MaintenanceMessage", Text.Get("app.rocket_mobile.maintenance"));
                Settings.GlobalModel.Set("BlockDeviceMessage", Text.Get("app.rocket_mobile.block_device"));
                Settings.GlobalModel.Set("MobileClientDisableMessage", Text.Get("app.rocket_mobile.mobile_client_disable"));
            }

            if (rocket.Jackpots != null)
            {
                _model.Set("Jackpots", rocket.Jackpots);
            }

            // A response with neither state nor bets leaves the stored state and the model
            // untouched.
            if (rocket.State == null && rocket.Bets == null)
            {
                return;
            }

            var state = rocket.State ?? _state;
            // Bets sent by the server win. Otherwise the old bets are kept only while the round is
            // unchanged, compared against _state before it is replaced. For example, a state for
            // round 7 arriving after round 6 clears the list.
            _bets = rocket.Bets ?? (state.Round == _state.Round ? _bets : new List<MwBet>());
            _state = state;
            // A new MwRocketState is built from the merged status, round and Kf, carrying the
            // current bet list.
            _model.Set("State", new MwRocketState { Status = _state.Status, Round = _state.Round, Kf = _state.Kf, Bets = _bets });
        }
    }
}
