/*
 * Keeps the lobby subscribed to server updates for the current referrer and reports connection
 * health through the model. It supplies the base updater's overrides: it builds the subscribe
 * request, clears ConnectingMessage on success, sets that flag or switches to the Update scene on
 * status errors, allows updates only while the app is not paused and a referrer is known, and
 * reconnects when responses stop. It also turns cash-in and cash-out events for the current
 * referrer into notification messages. Dispose unbinds its two event handlers.
 */
using System;
using System.Linq;
using SolreTec.Common;
using SolreTec.Common.GameComponents.GameEvent;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.RocketGameMobile.Lobby
{
    public class MobileLobbyUpdater : GameUpdater
    {
        /// <summary>
        /// Read from the model on every use, so a referrer change applies to the next request and
        /// the next event check.
        /// </summary>
        private long ReferrerId => Model.GetLong("ReferrerId");
        
        /// <summary>
        /// Time of the last reconnect attempt; it keeps attempts at least 7 seconds apart.
        /// </summary>
        private DateTime _reconnectTime;
        protected MobileLobbyGameClient LobbyClient => Model.Get<MobileLobbyGameClient>("LobbyGameClient");

        public MobileLobbyUpdater(DynamicModel model, IGameClientMainRequester gameClient, bool needGoToDisconnect = true) 
            : base(model, gameClient, needGoToDisconnect)
        {
            // One-off call that hides the connecting message shortly after start.
            AddOne(UpdateStartBalance, 1);

            model.EventManager.Bind<MwGameEvent>("OnGameEvent", OnGameEvent);
            model.EventManager.Bind("OnApplicationPauseChanged", OnApplicationPause);
        }
        
        private void UpdateStartBalance()
        {
            Model.Set("ConnectingMessage", false);
        }

        public override void Dispose()
        {
            base.Dispose();
            
            Model.EventManager.UnBind<MwGameEvent>("OnGameEvent", OnGameEvent);
            Model.EventManager.UnBind("OnApplicationPauseChanged", OnApplicationPause);
        }
        
        /// <summary>
        /// False while the app is paused; CheckAvailableBalanceUpdate returns false during that
        /// time.
        /// </summary>
        private bool _isNotPaused = true;
        private void OnApplicationPause()
        {
            _isNotPaused = !Model.GetBool("ApplicationPause");
            // Pausing stamps ResponseLastTime, the time from which CheckDisconnect measures the
            // silence.
            if (!_isNotPaused)
                ResponseLastTime = DateTime.Now;
        }

        /// <summary>
        /// A subscribe-type connection for all game modules, tagged with the current referrer id.
        /// </summary>
        protected override IObservable<MwResponse> Request()
        {
            var request = new MwRequest
            {
                Module = PModule.PGamesUnknownOrAll,
                PlayersCount = new PPlayersCount { PlayerCount = 1 },
                Referrer = ReferrerId,
                
                Connection = new PConnection
                {
                    Type = PRequestType.Subscribe,
                    Modules = { PModule.PGamesUnknownOrAll }
                }
            };
            
            return LobbyClient.Request(request);
        }
        
        protected override void ApplyResponse(MwResponse res)
        {
            Model.Set("ConnectingMessage", false);
        }
        
        protected override void ApplyError(Exception err)
        {
            base.ApplyError(err);
            
            // Only game-status errors are handled here; other errors get only the base handling.
            if (err is GameTcpException<MwResponseGameStatus> ex) 
            {
                // An outdated client is detected by the message text and sent to the Update scene.
                // Any other status error shows the connecting message.
                if (ex.Message.Contains("client version is too old"))
                {
                    SceneLogger.ChangeScene("Update");
                }
                else
                {
                    Model.Set("ConnectingMessage", true);
                }
            }
        }

        protected override void PingLog()
        {
        }
        
        protected override bool CheckAvailableBalanceUpdate()
        {
            return _isNotPaused && ReferrerId != 0;
        }
        
        protected override void CheckDisconnect()
        {
            // Example: with the last response at t=0 and a check at t=8 s, the connection counts
            // as lost. LobbyDisconnect then turns off the ready screen's reset and balance
            // buttons, and a reconnect starts if the previous attempt was at least 7 s ago.
            var lostConnection = DateTime.Now.Subtract(ResponseLastTime) >= TimeSpan.FromSeconds(7);
            Model.Set("LobbyDisconnect", lostConnection);
            
            if (lostConnection)
            {
                if (DateTime.Now.Subtract(_reconnectTime).TotalSeconds >= 7)
                {
                    _reconnectTime = DateTime.Now;
                    GameClient.Reconnect();
                }
            }
        }
        
        protected void OnGameEvent(MwGameEvent gameEvent)
        {
            // Events for other referrers are ignored.
            if (gameEvent.AdditionalId != ReferrerId)
                return;
            
            if (gameEvent.Type != EGameEventType.CashIn 
                && gameEvent.Type != EGameEventType.CashOut)
                return;

            // The matching balance supplies the value format and currency; if none matches,
            // FormatValue receives nulls for both.
            var balance = Model.GetList<PBalance>("AllBalances")?.FirstOrDefault(b => (long)b.Referrer == ReferrerId);
            
            switch (gameEvent.Type)
            {
                case EGameEventType.CashIn:
                    Model.EventManager.Invoke("OnMessageNotify", 1, Text.Get("app.rocket_mobile.notify.cash_in", 
                        GameUtils.FormatValue(gameEvent.Amount, balance?.ValueFormat, balance?.Currency)));
                  break;
                case EGameEventType.CashOut:
                    // Cash-out amounts are shown unsigned through Math.Abs; for example, -50 is
                    // shown as 50. The first Invoke argument is 1 for cash-in and 2 for cash-out.
                    Model.EventManager.Invoke("OnMessageNotify", 2, Text.Get("app.rocket_mobile.notify.cash_out", 
                        GameUtils.FormatValue(Math.Abs(gameEvent.Amount), balance?.ValueFormat, balance?.Currency)));
                    break;
            }
        }
    }
}
