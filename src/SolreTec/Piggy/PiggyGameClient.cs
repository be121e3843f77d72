/*
 * Sends piggy game requests through the main requester and applies every response to the model on
 * the main thread. ResponseHandle first deducts each bet's wins from that place's balance offsets,
 * then writes balances, then applies state, per-bet animation events and place data, and finally
 * forwards game events.
 */
using System;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using SolreTec.Common.GameComponents.BalanceOffsetLogic;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Logic;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Piggy.Base;
using SolreTec.Piggy.Data;
using SolreTec.Piggy.Utils;
using UniRx;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.Piggy
{
    public class PiggyGameClient : IGameClientRequester<MwPiggyRequest>, IGameClientHandler
    {
        private readonly DynamicModel _model;
        private readonly IGameClientMainRequester _client;

        public MiddlewareConverter Converter { get; } = new PiggyMiddlewareConverter();

        public PiggyGameClient(DynamicModel model, IGameClientMainRequester client)
        {
            _model = model;
            _client = client;
        }

        public IObservable<MwResponse> Request(MwPiggyRequest gameRequest, MwRequest request)
        {
            // Tags the shared request with the piggy module and payload; the caller's MwRequest is
            // modified in place.
            request.Module = PModule.PGamesPiggy;
            request.Piggy = gameRequest;
            // ObserveOnMainThread moves handling to Unity's main thread before the model is
            // touched. The handler sits in Select, so it runs only once the returned observable is
            // subscribed.
            return _client.Request(request)
                .ObserveOnMainThread()
                .Select(res =>
                {
                    ResponseHandle(res);
                    return res;
                });
        }

        public void ResponseHandle(MwResponse response)
        {
            var piggy = response.Piggy;
            if (piggy != null)
            {
                foreach (var bet in piggy.Bets)
                {
                    // Offsets change before BalanceReal is written below, so the Refresh that
                    // PiggyGameMain binds to BalanceReal changes already sees them; for example, a
                    // win of 50 adds -50 under BetWin.
                    var balanceOffsets = _model.Get<BalanceOffsetStorage>(CommonUtils.FieldBalance(bet.Place, nameof(BalanceOffsetStorage)));
                    balanceOffsets.ChangeBalanceOffset(EPiggyBalanceReason.BetWin, -bet.Win, bet.Place, false);
                    balanceOffsets.ChangeBalanceOffset(EPiggyBalanceReason.BonusWheel, -bet.BonusWin, bet.Place, false);
                }
            }

            foreach (var balance in response.Balances)
            {
                // Each balance entry's value goes to every place from 1 to PlayersCount, so when
                // several entries arrive, the last one stays.
                for (var place = 1; place <= _model.GetInt("PlayersCount"); place++)
                {
                    _model.Set(CommonUtils.Field(place, "BalanceReal"), balance.Value);
                }
            }

            if (piggy != null)
            {
                ApplyPiggy(piggy);
            }

            foreach (var ev in response.Events)
            {
                _model.EventManager.Invoke("OnGameEvent", ev);
            }
        }

        private void ApplyPiggy(MwPiggyResponse piggy)
        {
            if (piggy.Info != null)
            {
                PiggyUtils.ApplyInfo(_model, piggy.Info);
            }

            PiggyUtils.ApplySettings(_model, piggy.Settings);
            _model.Set("Jackpots", piggy.Jackpots);
            _model.Set("State", piggy.State);

            foreach (var bet in piggy.Bets)
            {
                // Stars are saved for the wheel only on bets with a bonus win, and this happens
                // before HammerHit fires for that place.
                if (bet.BonusWin > 0)
                {
                    _model.EventManager.Invoke(CommonUtils.Event(bet.Place, "SaveStarsForWheelSpin"));
                }

                _model.EventManager.Invoke(CommonUtils.Event(bet.Place, "HammerHit"), bet.Win);
                _model.EventManager.Invoke(CommonUtils.Event(bet.Place, "FlyStarEvent"), bet);
            }

            foreach (var place in piggy.Places)
            {
                // Receiving a place's data also marks its panel as visible.
                _model.Set(CommonUtils.Field(place.Place, "PlayerPanelVisual"), true);
                _model.Set(CommonUtils.Field(place.Place, "Status"), (EPiggyPlayerStateType)place.Status);
                _model.Set(CommonUtils.Field(place.Place, "Energy"), place.Energy);
                _model.Set(CommonUtils.Field(place.Place, "Stars"), place.Stars);
            }
        }
    }
}
