/*
 * For each middleware response, every game event is raised as "OnGameEvent" through the model's
 * event manager. After that, balances are written into the model unless the status is Expired.
 * Both steps are virtual, so a subclass can replace either one while OnResponseHandler keeps the
 * order.
 */
using System.Collections.Generic;
using Google.Protobuf.Collections;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Model;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.RocketGame.InternalRocket
{
    public class GameClientRocketModule : AGameClientModule
    {
        protected DynamicModel Model { get; }

        public GameClientRocketModule(DynamicModel model)
        {
            Model = model;
        }

        public override void OnResponseHandler(MwResponse response)
        {
            HandleEvents(response.Events);
            HandleBalance(response.Balances, response.Status == MwResponseGameStatus.Expired);
        }

        protected virtual void HandleEvents(List<MwGameEvent> gameEvents)
        {
            gameEvents.ForEach(ev => Model.EventManager.Invoke("OnGameEvent", ev));
        }

        protected virtual void HandleBalance(RepeatedField<PBalance> balances, bool isExpired)
        {
            if (isExpired)
            {
                return;
            }

            foreach (var balance in balances)
            {
                UpdatePlayerBalance(balance);
            }
        }

        protected void UpdatePlayerBalance(PBalance balance)
        {
            // The number of places is the count of the "playerfsms" list, or 1 when that list is
            // missing. Every place gets the same value: with two FSMs, places 1 and 2 both receive
            // it. With several balances in one response, the last one wins for every place.
            for (var place = 1; place <= (Model.GetList<FSM>("playerfsms")?.Count ?? 1); place++)
            {
                Model.Set(CommonUtils.Field(place, "BalanceReal"), balance.Value);
            }
        }
    }
}
