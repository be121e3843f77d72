/*
 * Routes rocket game client traffic to a mobile balance handler, which is built with
 * UpdatePlayerBalance as its callback. Event batches reach the base module first and then the
 * handler, while balance lists skip the base handling entirely.
 */
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf.Collections;
using org.ElvoMex.Core.Model;
using SolreTec.Common.Internal.Middleware;
using SolreTec.RocketGame.InternalRocket;
using SolreTec.RocketGameMobile._SRC.MobileLobby.Internal;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.RocketGameMobile
{
    public class MobileGameClientRocketModule : GameClientRocketModule
    {
        private MobileBalanceHandler _mobileBalanceHandler;
        public MobileGameClientRocketModule(DynamicModel model) : base(model)
        {
            _mobileBalanceHandler =
                new MobileBalanceHandler(model, UpdatePlayerBalance);
        }
        
        protected override void HandleEvents(List<MwGameEvent> gameEvents)
        {
            base.HandleEvents(gameEvents);
            _mobileBalanceHandler.HandleEvents(gameEvents);
        }
        
        protected override void HandleBalance(RepeatedField<PBalance> balances, bool isExpired)
        {
            // Nothing is forwarded when the list is empty or marked expired. Otherwise a List copy
            // of the balances goes to the handler.
            if (balances.Count == 0 | isExpired)
                return;
            
            _mobileBalanceHandler.SinglePlayerBalanceUpdate(balances.ToList());
        }
    }
}
