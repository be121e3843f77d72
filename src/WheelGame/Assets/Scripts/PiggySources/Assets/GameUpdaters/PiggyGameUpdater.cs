/*
 * Builds and sends the piggy game module request through a client stored in the model. Request
 * asks for current bets, jackpot info and state with a ping timestamp. It wraps that in a module
 * request carrying the player count, lets the base class insert metrics, and sends both through
 * the client.
 */
using System;
using SolreTec.Common;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Logic;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Common.Tools;
using SolreTec.Piggy.Utils;
using ZalmeNo.Internal.Proto.Stellar;
using UnityEngine;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;

namespace SolreTec.Piggy.Updaters
{
    public class PiggyGameUpdater : GameUpdater
    {
        /// <summary>
        /// The client is looked up under PiggyGameClient on every access, so each request uses
        /// whatever client the model holds at that moment.
        /// </summary>
        protected IGameClientRequester<MwPiggyRequest> Client => Model.Get<IGameClientRequester<MwPiggyRequest>>("PiggyGameClient");

        public PiggyGameUpdater(DynamicModel model, IGameClientMainRequester gameClient, bool needGoToDisconnect = true) 
            : base(model, gameClient, needGoToDisconnect)
        {
        }
        
        protected override IObservable<MwResponse> Request()
        {
            // The ping time is local time as a Windows file time, counted in 100-nanosecond ticks
            // since 1601 and cast to ulong.
            var gameRequest = new MwPiggyRequest()
            {
                GamePing = new PPing() { Time = (ulong)DateTime.Now.ToFileTime() },
                RequestCurrentBets = true,
                RequestJackpotsInfo = true,
                RequestState = true
            };
            
            var request = new MwRequest()
            {
                Module = PModule.PGamesPiggy,
                PlayersCount = new PPlayersCount { PlayerCount = (uint)Model.GetInt("PlayersCount") },
                SkipFormats = true
            };
            
            // Metrics are inserted before sending so they go out with this request.
            InsertMetric(request);
            
            return Client.Request(gameRequest, request);
        }

        protected override void ApplyResponse(MwResponse res)
        {
        }
        
        protected override void CheckDisconnect()
        {
        }
    }
}
