/*
 * Handles each middleware response for the mobile lobby: balances, when present, go to a
 * MobileBalanceHandler whose callback writes place 1's BalanceReal, then each game event is
 * broadcast as OnGameEvent before the handler processes the same events.
 */
using System.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;

namespace SolreTec.RocketGameMobile._SRC.MobileLobby.Internal
{
    public class MobileLobbyClientModule : AGameClientModule
    {
        private readonly DynamicModel _model;
        private readonly MobileBalanceHandler _balanceHandler;

        public MobileLobbyClientModule(DynamicModel model)
        {
            _model = model;
            // The callback stores the value under place 1 whatever place the balance carries.
            _balanceHandler = new MobileBalanceHandler(model, balance => model.Set(CommonUtils.Field(1, "BalanceReal"), balance.Value));
        }

        public override void OnResponseHandler(MwResponse response)
        {
            if (response.Balances.Count > 0)
            {
                _balanceHandler.SinglePlayerBalanceUpdate(response.Balances.ToList());
            }
            foreach (var gameEvent in response.Events)
            {
                _model.EventManager.Invoke("OnGameEvent", gameEvent);
            }
            // Runs after the broadcast, so OnGameEvent listeners see each event before the balance
            // handler does.
            _balanceHandler.HandleEvents(response.Events);
        }
    }
}
